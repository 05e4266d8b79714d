using global::System;

using global::System.Collections;

using global::System.Linq;

using global::System.Collections.Generic;

using global::System.Runtime.CompilerServices;

using global::Core2;

using global::CodeDomAdapters;

using global::Microsoft.FSharp.Core;

using global::Microsoft.FSharp.Collections;

namespace App.Expressions;

/// <summary>
/// Forwards every lifecycle and change notification to the owner in unitKey after the base class
/// has done its own work.
/// </summary>
public abstract class NodeBase : global::CodeDomAdapters.LinkedUnit
{
    internal NodeSource source;

    internal NodeBase previous;

    internal NodeBase next;

    protected NodeBase(global::Core2.ChangeArgs args)
        : base(args)
    {
    }

    /// <summary>
    /// The owner is told before base.Start runs, so it sees the node in the state it had before
    /// starting.
    /// </summary>
    public override void Start()
    {
        unitKey.OnStarting(this);
        base.Start();
    }

    /// <summary>
    /// The owner is told before base.Dispose, while the node is still usable.
    /// </summary>
    public override void Dispose()
    {
        unitKey.OnDisposing(this);
        base.Dispose();
    }

    protected override void RaiseInitialized()
    {
        // Reports after base has finished, so the owner observes the completed state. The same
        // order holds for every override below except Start and Dispose.
        base.RaiseInitialized();
        unitKey.OnInitialized(this);
    }

    protected override void RaiseDisposed()
    {
        base.RaiseDisposed();
        unitKey.OnDisposed(this);
    }

    protected override void RaiseAdded()
    {
        base.RaiseAdded();
        unitKey.OnAdded(this);
    }

    protected override void RaiseRemoved()
    {
        base.RaiseRemoved();
        unitKey.OnRemoved(this);
    }

    protected override void RaiseLinked()
    {
        base.RaiseLinked();
        unitKey.OnLinked(this);
    }

    protected override void RaiseUnlinked()
    {
        base.RaiseUnlinked();
        unitKey.OnUnlinked(this);
    }

    protected override void RaiseBound()
    {
        base.RaiseBound();
        unitKey.OnBound(this);
    }

    protected override void RaiseUnbound()
    {
        base.RaiseUnbound();
        unitKey.OnUnbound(this);
    }

    protected override void RaiseConnected()
    {
        base.RaiseConnected();
        unitKey.OnConnected(this);
    }

    protected override void RaiseDisconnected()
    {
        base.RaiseDisconnected();
        unitKey.OnDisconnected(this);
    }

    protected override void RaiseAttached()
    {
        base.RaiseAttached();
        unitKey.OnAttached(this);
    }

    protected override void RaiseDetached()
    {
        base.RaiseDetached();
        unitKey.OnDetached(this);
    }

    protected override void RaiseEntered()
    {
        base.RaiseEntered();
        unitKey.OnEntered(this);
    }

    protected override void RaiseExited()
    {
        base.RaiseExited();
        unitKey.OnExited(this);
    }

    protected override void OnDirty()
    {
        base.OnDirty();
        unitKey.OnMarked(this);
    }

    protected override void OnClean()
    {
        base.OnClean();
        unitKey.OnUnmarked(this);
    }

    protected override void RaiseItemAdded(object item)
    {
        base.RaiseItemAdded(item);
        unitKey.OnAdded(this, item);
    }

    protected override void RaiseItemRemoved(object item)
    {
        base.RaiseItemRemoved(item);
        unitKey.OnRemoved(this, item);
    }

    protected override void RaiseOpened()
    {
        base.RaiseOpened();
        unitKey.OnOpened(this);
    }

    protected override void RaiseClosed()
    {
        base.RaiseClosed();
        unitKey.OnClosed(this);
    }

    protected override void RaiseShown()
    {
        base.RaiseShown();
        unitKey.OnShown(this);
    }

    protected override void RaiseHidden()
    {
        base.RaiseHidden();
        unitKey.OnHidden(this);
    }

    protected override void RaiseExpanded()
    {
        base.RaiseExpanded();
        unitKey.OnExpanded(this);
    }

    protected override void RaiseChildAdded(global::Core2.DataUnit unit)
    {
        base.RaiseChildAdded(unit);
        // The child is passed first and this node second, the reverse of RaiseItemAdded. The owner
        // tells the two apart by argument order.
        unitKey.OnAdded(unit, this);
    }

    protected override void RaiseChildRemoved(global::Core2.DataUnit unit)
    {
        base.RaiseChildRemoved(unit);
        unitKey.OnRemoved(unit, this);
    }

    protected override void NotifyInput(global::Core2.DataUnit unit)
    {
        base.NotifyInput(unit);
        // Input and output are reported through the same OnAdded and OnRemoved calls used for
        // items, and carry no separate signal.
        unitKey.OnAdded(this, unit);
    }

    protected override void NotifyOutput(global::Core2.DataUnit unit)
    {
        base.NotifyOutput(unit);
        unitKey.OnRemoved(this, unit);
    }

    protected override void NotifyLinked(global::Core2.DataUnit unit)
    {
        base.NotifyLinked(unit);
        unitKey.OnLinked(this, unit);
    }

    protected override void NotifyUnlinked(global::Core2.DataUnit unit)
    {
        base.NotifyUnlinked(unit);
        unitKey.OnUnlinked(this, unit);
    }

    protected override void NotifyBound(global::Core2.DataUnit unit)
    {
        base.NotifyBound(unit);
        unitKey.OnBound(this, unit);
    }

    protected override void NotifyUnbound(global::Core2.DataUnit unit)
    {
        base.NotifyUnbound(unit);
        unitKey.OnUnbound(this, unit);
    }

    protected override void NotifyConnected(global::Core2.DataUnit unit)
    {
        base.NotifyConnected(unit);
        unitKey.OnConnected(this, unit);
    }

    protected override void NotifyDisconnected(global::Core2.DataUnit unit)
    {
        base.NotifyDisconnected(unit);
        unitKey.OnDisconnected(this, unit);
    }

    protected override void RaiseCollapsed()
    {
        base.RaiseCollapsed();
        unitKey.OnCollapsed(this);
    }

    protected override void RaiseRunnableAdded(global::Core2.IRunnable runnable)
    {
        base.RaiseRunnableAdded(runnable);
        unitKey.OnAdded(this, runnable);
    }

    protected override void RaiseRefreshed()
    {
        base.RaiseRefreshed();
        unitKey.OnRefreshed(this);
    }
}

/// <summary>
/// Intrusive doubly linked list. Links live on the units themselves in slot index, so one unit can
/// belong to several collections at once, one per slot.
/// </summary>
internal class NodeCollection : global::CodeDomAdapters.TermContainer, global::Core2.ITermSequence, IEnumerable, ICollection
{
    protected readonly NodeOwner owner;

    protected readonly int index;

    private global::CodeDomAdapters.LinkedUnit head;

    private global::CodeDomAdapters.LinkedUnit tail;

    private int count;

    /// <summary>
    /// Changes on every Add and Remove, so enumerators can detect that the list changed under them.
    /// </summary>
    private int version;

    internal NodeCollection(NodeOwner owner, int index)
    {
        this.owner = owner;
        this.index = index;
    }

    public bool IsSynchronized => false;

    /// <summary>
    /// Reports not synchronized and offers the owner as the lock object. Callers must lock on it
    /// themselves.
    /// </summary>
    public object SyncRoot => owner;

    public int Count => count;

    internal int Version()
    {
        return version;
    }

    internal int Index()
    {
        return index;
    }

    public global::CodeDomAdapters.LinkedUnit Head()
    {
        return head;
    }

    public global::CodeDomAdapters.LinkedUnit Tail()
    {
        return tail;
    }

    public void Add(global::CodeDomAdapters.LinkedUnit unit)
    {
        // Adding a unit that is already here is ignored, so duplicates are never linked twice.
        if (unit.GetOwner(index) == this)
        {
            return;
        }

        if (unit.GetOwner(index) != null)
        {
            // A unit may belong to only one collection per slot. It must be removed from the other
            // collection first.
            throw new InvalidOperationException();
        }

        // The unit's own links are set before the tail is updated, so the list is consistent
        // whichever branch follows.
        unit.SetPrevious(index, tail);
        unit.SetNext(index, null);
        unit.SetOwner(index, this);
        if (tail == null)
        {
            head = unit;
            tail = unit;
        }
        else
        {
            tail.SetNext(index, unit);
            tail = unit;
        }

        count++;
        version++;
    }

    public void Remove(global::CodeDomAdapters.LinkedUnit unit)
    {
        // Also rejects a unit that was already removed, because its owner for this slot is then
        // null.
        if (unit.GetOwner(index) != this)
        {
            throw new InvalidOperationException();
        }

        global::CodeDomAdapters.LinkedUnit previous = unit.GetPrevious(index);
        global::CodeDomAdapters.LinkedUnit next = unit.GetNext(index);
        if (previous == null)
        {
            if (next == null)
            {
                head = null;
                tail = null;
            }
            else
            {
                head = next;
                head.SetPrevious(index, null);
            }
        }
        else if (next == null)
        {
            tail = previous;
            tail.SetNext(index, null);
        }
        else
        {
            previous.SetNext(index, next);
            next.SetPrevious(index, previous);
        }

        // The unit is fully unlinked so it can be added again, here or in another collection.
        unit.SetPrevious(index, null);
        unit.SetNext(index, null);
        unit.SetOwner(index, null);

        count--;
        version++;
    }

    public void Clear()
    {
        // Removes from the head one unit at a time. Each unit's links and owner are reset, unlike
        // simply dropping head and tail.
        while (head != null)
        {
            Remove(head);
        }
    }

    public bool Contains(global::CodeDomAdapters.LinkedUnit unit)
    {
        // Constant time. It checks the owner stored in the unit, and does not walk the list.
        return unit != null && unit.GetOwner(index) == this;
    }

    public void CopyTo(Array array, int arrayIndex)
    {
        global::Core2.ITermEnumerator enumerator = this.GetTermEnumerator();

        try
        {
            while (enumerator.MoveNext())
            {
                global::CodeDomAdapters.LinkedUnit unit = (global::CodeDomAdapters.LinkedUnit)enumerator.Current();

                // Writes past the end of the array throw from Array.SetValue. No bounds check is
                // made up front.
                array.SetValue(unit, arrayIndex++);
            }
        }
        finally
        {
            // The enumerator is disposed even if a write fails.
            IDisposable disposable = enumerator as IDisposable;

            disposable?.Dispose();
        }
    }

    public global::Core2.ITermEnumerator GetTermEnumerator()
    {
        return new global::CodeDomAdapters.NodeEnumerator(this);
    }

    public global::Core2.ITermEnumerator GetEnumerator(global::Core2.TermPredicate predicate)
    {
        return new global::CodeDomAdapters.NodeEnumerator(this, predicate);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return new global::CodeDomAdapters.NodeEnumerator(this);
    }
}
