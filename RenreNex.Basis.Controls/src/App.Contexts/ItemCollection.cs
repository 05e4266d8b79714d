/*
 * Keeps an ordered, lazily created list of IRecordNotifier items that can be found by position, by
 * owner key or by object identity, and lets subscribers attach to three handler chains. Subclasses
 * drive it: they call InsertItem, MoveItem and RemoveAt2 to change the list, and the protected
 * On... methods to notify, which build their arguments through the overridable Create...Args
 * factories. Handler registration is lock-free, but the list itself is not synchronized
 * (IsSynchronized is false). Until the first insert the backing list is null, and the readers
 * treat that as an empty collection.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Threading;
using App.Events;
using Core;

namespace App.Contexts;

using ItemEventArgs = App.Events.ItemEventArgs;

[DefaultMember("Item")]
public class ItemCollection : IRecordIndex, ICollection, IEnumerable
{
    /// <summary>
    /// Shared empty list, used only so GetEnumerator can return an empty enumerator while items is
    /// still null.
    /// </summary>
    private static IList EmptyList = new ArrayList(1);

    /// <summary>
    /// Null until InsertItem first runs; Count, IndexOf, IndexOfState, CopyTo and GetEnumerator
    /// treat null as empty, while GetIndexed, MoveItem and RemoveAt2 need it created.
    /// </summary>
    private IList items;

    private RecordStoredHandler indexChanged;

    private RecordStoredHandler indexAdded;

    private RecordSavedHandler indexRemoved;

    public bool IsSynchronized
    {
        get
        {
            return false;
        }
    }

    public object SyncRoot
    {
        get
        {
            return this;
        }
    }

    public int Count
    {
        get
        {
            if (this.items is null)
            {
                return 0;
            }
            else
            {
                return this.items.Count;
            }
        }
    }

    /// <summary>
    /// Casts the stored element back to IRecordNotifier; index must lie in 0..Count-1.
    /// </summary>
    public IRecordNotifier GetIndexed(int index)
    {
        return (IRecordNotifier)this.items[index];
    }

    /// <summary>
    /// Returns null instead of throwing when no item's Owner() equals key, because IndexOf reports
    /// a miss as a negative number.
    /// </summary>
    public IRecordNotifier GetByKey(VersionedName key)
    {
        int index = this.IndexOf(key);
        if (index < 0)
        {
            return null;
        }
        else
        {
            return this.GetIndexed(index);
        }
    }

    public bool ContainsKey(VersionedName key)
    {
        return this.IndexOf(key) >= 0;
    }

    public bool ContainsState(IRecordNotifier item)
    {
        return this.IndexOfState(item) >= 0;
    }

    /// <summary>
    /// Linear search comparing each item's Owner() to key with the == operator. A miss returns
    /// ~Count, e.g. -4 for three items, or -1 when nothing was ever inserted, so callers test for a
    /// negative result rather than for -1.
    /// </summary>
    public int IndexOf(VersionedName key)
    {
        if (this.items is not null)
        {
            for (int index = 0, count = this.items.Count; index < count; index++)
            {
                if (this.GetIndexed(index).Owner() == key)
                {
                    return index;
                }
            }

            return ~this.items.Count;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Like IndexOf, but matches the exact object by reference, so a different instance that looks
    /// equal is not found; a miss gives ~Count or -1 in the same way.
    /// </summary>
    public int IndexOfState(IRecordNotifier item)
    {
        if (this.items is not null)
        {
            for (int index = 0, count = this.items.Count; index < count; index++)
            {
                if (ReferenceEquals(this.items[index], item))
                {
                    return index;
                }
            }

            return ~this.items.Count;
        }
        else
        {
            return -1;
        }
    }

    public void CopyTo(Array array, int index)
    {
        if (this.items is not null)
        {
            this.items.CopyTo(array, index);
        }
    }

    public IEnumerator GetEnumerator()
    {
        if (this.items is not null)
        {
            return this.items.GetEnumerator();
        }

        return EmptyList.GetEnumerator();
    }

    /// <summary>
    /// Lock-free add: combine the handler into the chain last read and publish it with
    /// CompareExchange. If another thread replaced the chain in between, CompareExchange returns
    /// that newer chain and the loop retries with it, so no concurrent registration is lost.
    /// </summary>
    public void AddIndexChanged(RecordStoredHandler handler)
    {
        RecordStoredHandler current = this.indexChanged;
        RecordStoredHandler previous;
        do
        {
            previous = current;
            var combined = (RecordStoredHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref this.indexChanged, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Same retry loop as AddIndexChanged, but removes the handler from the chain; removing a
    /// handler that is not registered leaves the chain unchanged.
    /// </summary>
    public void RemoveIndexChanged(RecordStoredHandler handler)
    {
        RecordStoredHandler current = this.indexChanged;
        RecordStoredHandler previous;
        do
        {
            previous = current;
            var remaining = (RecordStoredHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref this.indexChanged, remaining, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Same compare-and-swap loop, for the chain that OnRemoving invokes.
    /// </summary>
    public void AddIndexAdded(RecordStoredHandler handler)
    {
        RecordStoredHandler current = this.indexAdded;
        RecordStoredHandler previous;
        do
        {
            previous = current;
            var combined = (RecordStoredHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref this.indexAdded, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    public void RemoveIndexAdded(RecordStoredHandler handler)
    {
        RecordStoredHandler current = this.indexAdded;
        RecordStoredHandler previous;
        do
        {
            previous = current;
            var remaining = (RecordStoredHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref this.indexAdded, remaining, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Same compare-and-swap loop, for the chain that OnMoved invokes.
    /// </summary>
    public void AddIndexRemoved(RecordSavedHandler handler)
    {
        RecordSavedHandler current = this.indexRemoved;
        RecordSavedHandler previous;
        do
        {
            previous = current;
            var combined = (RecordSavedHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref this.indexRemoved, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    public void RemoveIndexRemoved(RecordSavedHandler handler)
    {
        RecordSavedHandler current = this.indexRemoved;
        RecordSavedHandler previous;
        do
        {
            previous = current;
            var remaining = (RecordSavedHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref this.indexRemoved, remaining, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Invokes the handlers registered through AddIndexChanged with a QuantityEventArgs built by
    /// CreateQuantityArgs; with no handlers, no arguments are created.
    /// </summary>
    protected virtual void OnInserting(IRecordNotifier item, int index)
    {
        if (this.indexChanged is not null)
        {
            this.indexChanged(this, this.CreateQuantityArgs(item, index));
        }
    }

    /// <summary>
    /// Invokes the handlers registered through AddIndexAdded with a QuantityEventArgs for the item
    /// and its index.
    /// </summary>
    protected virtual void OnRemoving(IRecordNotifier item, int index)
    {
        if (this.indexAdded is not null)
        {
            this.indexAdded(this, this.CreateQuantityArgs(item, index));
        }
    }

    /// <summary>
    /// Invokes the handlers registered through AddIndexRemoved with a SwapEventArgs carrying both
    /// keys and both indices.
    /// </summary>
    protected virtual void OnMoved(IRecordNotifier item, VersionedName oldKey, VersionedName newKey, int oldIndex, int newIndex)
    {
        if (this.indexRemoved is not null)
        {
            this.indexRemoved(this, this.CreateMoveArgs(item, oldKey, newKey, oldIndex, newIndex));
        }
    }

    /// <summary>
    /// Creates the backing list with capacity 8 on first use; index follows ArrayList.Insert rules,
    /// 0..Count inclusive.
    /// </summary>
    protected void InsertItem(int index, IRecordNotifier item)
    {
        if (this.items is null)
        {
            this.items = new ArrayList(8);
        }

        this.items.Insert(index, item);
    }

    /// <summary>
    /// Moves one item by shifting the items between the two positions by one slot and writing the
    /// item into the gap. Example: on [a,b,c,d], oldIndex 1 and newIndex 3 copy c to 1 and d to 2,
    /// then b to 3, giving [a,c,d,b]; oldIndex 3 and newIndex 1 copy c to 3 and b to 2, then d to
    /// 1, giving [a,d,b,c]. Equal indices only rewrite the item in place. Nothing is raised here.
    /// </summary>
    protected void MoveItem(int oldIndex, int newIndex)
    {
        var item = (IRecordNotifier)this.items[oldIndex];
        if (oldIndex < newIndex)
        {
            for (var index = oldIndex; index <= newIndex - 1; index++)
            {
                this.items[index] = this.items[index + 1];
            }
        }
        else if (oldIndex > newIndex)
        {
            for (var index = oldIndex; index >= newIndex + 1; index -= 1)
            {
                this.items[index] = this.items[index - 1];
            }
        }

        this.items[newIndex] = item;
    }

    protected void RemoveAt2(int index)
    {
        this.items.RemoveAt(index);
    }

    /// <summary>
    /// Handles a key change of a member: finds the changed record by reference and reports it as a
    /// move to the same index, with the old and new keys taken from the event.
    /// </summary>
    protected void ReorderItem(object sender, KeyChangedEventArgs e)
    {
        // The cast to ItemEventArgs reads the base class's Item, which is the record, while e.Item
        // in ReorderItemAt supplies the old key.
        this.ReorderItemAt(sender, e, this.IndexOfState(((ItemEventArgs)e).Item));
    }

    /// <summary>
    /// If the record is not in the collection, index is negative and is passed as both indices.
    /// </summary>
    private void ReorderItemAt(object sender, KeyChangedEventArgs e, int index)
    {
        this.OnMoved(((ItemEventArgs)e).Item, e.Item, e.NewKey, index, index);
    }

    /// <summary>
    /// Overridable so subclasses can supply their own argument objects for insert and remove
    /// notifications.
    /// </summary>
    protected virtual QuantityEventArgs CreateQuantityArgs(IRecordNotifier item, int index)
    {
        return new QuantityEventArgs(item, index);
    }

    protected virtual SwapEventArgs CreateMoveArgs(IRecordNotifier item, VersionedName oldKey, VersionedName newKey, int oldIndex, int newIndex)
    {
        return new SwapEventArgs(item, oldKey, newKey, oldIndex, newIndex);
    }

    /// <summary>
    /// Lists each item's owner through VersionedName.SafeDisplay, separated by ", "; an empty
    /// collection yields an empty string.
    /// </summary>
    public override string ToString()
    {
        var builder = new StringBuilder();
        for (int index = 0; index < this.Count; index++)
        {
            if (index > 0)
            {
                builder.Append(", ");
            }

            builder.Append(VersionedName.SafeDisplay(this.GetIndexed(index).Owner()));
        }

        return builder.ToString();
    }
}
