/*
 * Keeps IRangeSource ranges in a SortedItemCollection at the positions that IndexOfPositioned
 * gives. Insert stores a range at its slot and raises RaiseRangeAdded. RemoveFrom removes a range
 * by index and raises RaiseRangeRemoved. Subclasses hook in through the virtual raise, clearing
 * and cleared methods.
 */
using Adapters;
using App.Contexts;

namespace App.Controls.Base
{
    /// <summary>
    /// A sorted list of ranges that is edited through its report handler: inserts keep the order,
    /// and a clear removes the ranges one by one between its clearing and cleared hooks.
    /// </summary>
    public class RangeListBase : SortedItemCollection, IReportHandler
    {
        public RangeListBase()
        {
        }

        public RangeListBase(int capacity) : base(capacity)
        {
        }

        public int IndexOf(IRangeSource range)
        {
            return IndexOfPositioned(range);
        }

        public void Insert(IRangeSource range)
        {
            int index = IndexOfPositioned(range);
            // A negative result is read as the bitwise complement of the insertion point, as with
            // List.BinarySearch; for example, -3 becomes ~(-3) = 2.
            if (index < 0)
            {
                index = ~index;
            }
            InsertItem(index, range);
            RaiseRangeAdded(range, index);
        }

        public void RemoveFrom(int index)
        {
            IRangeSource range = (IRangeSource)this[index];
            RemoveItemAt(index);
            RaiseRangeRemoved(range, index);
        }

        public void Clear()
        {
            OnClearing("Clearing the range list", false);
            // Removes from the last index down, so each removal leaves the indices still to be
            // visited unchanged. Each removal raises its own removed notification through
            // RemoveFrom.
            for (int index = Count - 1; index >= 0; index--)
            {
                RemoveFrom(index);
            }
            OnCleared();
        }

        protected virtual void RaiseRangeAdded(IRangeSource range, int index)
        {
            OnItemInserted(range, index);
        }

        protected virtual void RaiseRangeRemoved(IRangeSource range, int index)
        {
            OnItemRemoved(range, index);
        }

        protected virtual void OnClearing(string description, bool flag)
        {
        }

        protected virtual void OnResetting(string description)
        {
        }

        protected virtual void OnCleared()
        {
        }
    }
}
