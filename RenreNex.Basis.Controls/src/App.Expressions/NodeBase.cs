/*
 * Gives expression nodes a hook into a unit tracker and keeps nodes in an intrusive, doubly linked
 * list. NodeBase overrides lifecycle, change and graph-edge callbacks of its base. Most let the
 * base run first and then pass the node, plus any unit, item or runnable argument, to a Forward
 * method on unitKey. NodeCollection stores no array: it threads nodes through link, peer and owner
 * slots held on each node, chosen by its index, so one node can sit in several collections that
 * use different indices.
 */
using global::System;

using global::System.Collections;

using global::System.Linq;

using global::System.Collections.Generic;

using global::System.Runtime.CompilerServices;

using global::ModelGraph;

using global::CodeDomAdapters;

using global::Microsoft.FSharp.Core;

using global::Microsoft.FSharp.Collections;

namespace App.Expressions;

public abstract class NodeBase : global::CodeDomAdapters.NodeBase
{
    internal NodeList source;

    internal NodeBase previous;

    internal NodeBase next;

    protected NodeBase(global::ModelGraph.ChangeArgs args)
        : base(args)
    {
    }

    public override void Start()
    {
        // Registers with the tracker before the base start-up runs, the reverse of the base-first
        // order used by most overrides here.
        unitKey.TrackInTracker(this);
        base.Start();
    }

    public override void Dispose()
    {
        // Untracks before base disposal runs; this and Start are the only overrides here that call
        // unitKey ahead of the base.
        unitKey.ForwardUntrack(this);
        base.Dispose();
    }

    /// <summary>
    /// Initialization forwards to ForwardDetach and disposal to ForwardAttach; each pairing of hook
    /// and Forward method is fixed by these overrides, not by the names, so keep it intact when
    /// renaming either side.
    /// </summary>
    protected override void RaiseInitialized()
    {
        base.RaiseInitialized();
        unitKey.ForwardDetach(this);
    }

    protected override void RaiseDisposed()
    {
        base.RaiseDisposed();
        unitKey.ForwardAttach(this);
    }

    protected override void OnCategoryChanging()
    {
        base.OnCategoryChanging();
        unitKey.ForwardStart(this);
    }

    protected override void OnCategoryChanged()
    {
        base.OnCategoryChanged();
        unitKey.ForwardStop(this);
    }

    protected override void OnStyleChanging()
    {
        base.OnStyleChanging();
        unitKey.ForwardPause(this);
    }

    protected override void OnEnabledChanging()
    {
        base.OnEnabledChanging();
        unitKey.ForwardResume(this);
    }

    protected override void OnStyleChanged()
    {
        base.OnStyleChanged();
        unitKey.ForwardAbort(this);
    }

    protected override void OnEnabledChanged()
    {
        base.OnEnabledChanged();
        unitKey.ForwardRetry(this);
    }

    protected override void OnPriorityChanging()
    {
        base.OnPriorityChanging();
        unitKey.ForwardSkip(this);
    }

    protected override void OnPriorityChanged()
    {
        base.OnPriorityChanged();
        unitKey.ForwardFinish(this);
    }

    protected override void OnLinked()
    {
        base.OnLinked();
        unitKey.ForwardCancel(this);
    }

    protected override void OnKeyRefined()
    {
        base.OnKeyRefined();
        unitKey.ForwardReset(this);
    }

    protected override void OnKeyReleased()
    {
        base.OnKeyReleased();
        unitKey.ForwardJoin(this);
    }

    protected override void OnKeyCreated()
    {
        base.OnKeyCreated();
        unitKey.ForwardWait(this);
    }

    protected override void OnDirty()
    {
        base.OnDirty();
        unitKey.ForwardSignal(this);
    }

    protected override void OnClean()
    {
        base.OnClean();
        unitKey.ForwardNotify(this);
    }

    protected override void OnValue(object item)
    {
        base.OnValue(item);
        unitKey.ForwardWithValue(this, item);
    }

    protected override void RaiseValueCallback(object item)
    {
        base.RaiseValueCallback(item);
        unitKey.ForwardWithState(this, item);
    }

    protected override void OnValueChanging()
    {
        base.OnValueChanging();
        unitKey.ForwardRelease(this);
    }

    protected override void OnFrameChanging()
    {
        base.OnFrameChanging();
        unitKey.ForwardLock(this);
    }

    protected override void OnFrameChanged()
    {
        base.OnFrameChanged();
        unitKey.ForwardUnlock(this);
    }

    protected override void OnValueChanged()
    {
        base.OnValueChanged();
        unitKey.ForwardEmit(this);
    }

    protected override void OnKeyFinished()
    {
        base.OnKeyFinished();
        unitKey.ForwardDrain(this);
    }

    /// <summary>
    /// The two input add and remove callbacks pass the other unit first and this node second; every
    /// other unit-taking override here passes this node first.
    /// </summary>
    protected override void OnInputAdded(global::ModelGraph.DataUnit unit)
    {
        base.OnInputAdded(unit);
        unitKey.ForwardPair(unit, this);
    }

    protected override void OnInputRemoved(global::ModelGraph.DataUnit unit)
    {
        base.OnInputRemoved(unit);
        unitKey.ForwardPairAlt(unit, this);
    }

    protected override void NotifyInput(global::ModelGraph.DataUnit unit)
    {
        base.NotifyInput(unit);
        unitKey.ForwardChain(this, unit);
    }

    protected override void NotifyOutput(global::ModelGraph.DataUnit unit)
    {
        base.NotifyOutput(unit);
        unitKey.ForwardChainAlt(this, unit);
    }

    protected override void OnOutputAdded(global::ModelGraph.DataUnit unit)
    {
        base.OnOutputAdded(unit);
        unitKey.ForwardLink(this, unit);
    }

    protected override void OnOutputRemoved(global::ModelGraph.DataUnit unit)
    {
        base.OnOutputRemoved(unit);
        unitKey.ForwardLinkAlt(this, unit);
    }

    protected override void OnParentAdded(global::ModelGraph.DataUnit unit)
    {
        base.OnParentAdded(unit);
        unitKey.ForwardBind(this, unit);
    }

    protected override void OnParentRemoved(global::ModelGraph.DataUnit unit)
    {
        base.OnParentRemoved(unit);
        unitKey.ForwardBindAlt(this, unit);
    }

    protected override void OnActivationAdded(global::ModelGraph.DataUnit unit)
    {
        base.OnActivationAdded(unit);
        unitKey.ForwardMerge(this, unit);
    }

    protected override void OnActivationRemoved(global::ModelGraph.DataUnit unit)
    {
        base.OnActivationRemoved(unit);
        unitKey.ForwardMergeAlt(this, unit);
    }

    protected override void OnActivating()
    {
        base.OnActivating();
        unitKey.ForwardSplit(this);
    }

    protected override void OnScheduled(global::ModelGraph.IRunnable runnable)
    {
        base.OnScheduled(runnable);
        unitKey.ForwardWithFlags(this, runnable);
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        unitKey.ForwardTrack(this);
    }
}

/// <summary>
/// Appends, removes and tests membership in constant time without list cells: a node's previous and
/// next neighbours are read with GetLink(index) and GetPeer(index), and its membership with
/// GetOwner(index).
/// </summary>
internal class NodeCollection : global::CodeDomAdapters.ModelCollection, global::ModelGraph.ITermSequence, IEnumerable, ICollection
{
    protected readonly ModelingSystem owner;

    /// <summary>
    /// Slot number that selects which link, peer and owner fields on each node belong to this
    /// collection.
    /// </summary>
    protected readonly int index;

    private global::CodeDomAdapters.NodeBase head;

    private global::CodeDomAdapters.NodeBase tail;

    private int count;

    /// <summary>
    /// Rises on every Add that inserts and on every Remove, including each Remove made by Clear; a
    /// duplicate Add leaves it unchanged.
    /// </summary>
    private int version;

    internal NodeCollection(ModelingSystem owner, int index)
    {
        this.owner = owner;
        this.index = index;
    }

    public bool IsSynchronized => false;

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

    public global::CodeDomAdapters.NodeBase Head()
    {
        return head;
    }

    public global::CodeDomAdapters.NodeBase Tail()
    {
        return tail;
    }

    /// <summary>
    /// A node already in this collection is ignored, which keeps count exact; one owned by another
    /// collection at the same index throws InvalidOperationException. Example: on an empty list,
    /// adding A sets head and tail to A; adding B sets B's link to A, A's peer to B and tail to B,
    /// and count becomes 2.
    /// </summary>
    public void Add(global::CodeDomAdapters.NodeBase unit)
    {
        if (unit.GetOwner(index) == this)
        {
            return;
        }

        if (unit.GetOwner(index) != null)
        {
            throw new InvalidOperationException();
        }

        // The previous neighbour becomes the old tail, null on an empty list, and the next
        // neighbour is always null.
        unit.SetLink(index, tail);
        unit.SetPeer(index, null);
        unit.SetOwner(index, this);
        if (tail == null)
        {
            head = unit;
            tail = unit;
        }
        else
        {
            tail.SetPeer(index, unit);
            tail = unit;
        }

        count++;
        version++;
    }

    /// <summary>
    /// Throws InvalidOperationException for a node this collection does not own. Example: for A, B,
    /// C, removing B sets A's peer to C and C's link to A, and count drops from 3 to 2; removing
    /// the only node empties head and tail.
    /// </summary>
    public void Remove(global::CodeDomAdapters.NodeBase unit)
    {
        if (unit.GetOwner(index) != this)
        {
            throw new InvalidOperationException();
        }

        global::CodeDomAdapters.NodeBase previous = unit.GetLink(index);
        global::CodeDomAdapters.NodeBase next = unit.GetPeer(index);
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
                head.SetLink(index, null);
            }
        }
        else if (next == null)
        {
            tail = previous;
            tail.SetPeer(index, null);
        }
        else
        {
            previous.SetPeer(index, next);
            next.SetLink(index, previous);
        }

        // Clearing the node's slots last lets it be added again here or to another collection at
        // this index.
        unit.SetLink(index, null);
        unit.SetPeer(index, null);
        unit.SetOwner(index, null);

        count--;
        version++;
    }

    /// <summary>
    /// Removes from the head one node at a time, so each node's slots are cleared and version rises
    /// once per node.
    /// </summary>
    public void Clear()
    {
        while (head != null)
        {
            Remove(head);
        }
    }

    /// <summary>
    /// Membership comes from the owner slot; null yields false rather than throwing.
    /// </summary>
    public bool Contains(global::CodeDomAdapters.NodeBase unit)
    {
        return unit != null && unit.GetOwner(index) == this;
    }

    /// <summary>
    /// Writes nodes in enumeration order starting at arrayIndex. No bounds check is made here:
    /// Array.SetValue throws IndexOutOfRangeException once the array runs out, after earlier
    /// elements are already written.
    /// </summary>
    public void CopyTo(Array array, int arrayIndex)
    {
        global::ModelGraph.ITermEnumerator enumerator = this.GetTermEnumerator();

        try
        {
            while (enumerator.MoveNext())
            {
                global::CodeDomAdapters.NodeBase unit = (global::CodeDomAdapters.NodeBase)enumerator.Current();

                array.SetValue(unit, arrayIndex++);
            }
        }
        finally
        {
            // Disposes the enumerator only if it implements IDisposable, and does so even when
            // SetValue throws.
            IDisposable disposable = enumerator as IDisposable;

            disposable?.Dispose();
        }
    }

    public global::ModelGraph.ITermEnumerator GetTermEnumerator()
    {
        return new global::CodeDomAdapters.NodeEnumerator(this);
    }

    public global::ModelGraph.ITermEnumerator GetEnumerator(global::ModelGraph.TermPredicate predicate)
    {
        return new global::CodeDomAdapters.NodeEnumerator(this, predicate);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return new global::CodeDomAdapters.NodeEnumerator(this);
    }
}
