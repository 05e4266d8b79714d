using System;
using System.Collections;
using Factories;

namespace App.Tree
{
    /// <summary>
    /// Wraps an ArrayList of ListItem objects and raises ItemAdded, ItemRemoved or ItemReplaced
    /// after each change. Changes made through CopyTo or the enumerator raise no event.
    /// </summary>
    public class ObservableList : IList
    {
        private IList _list = new ArrayList();

        public int Count
        {
            get { return _list.Count; }
        }

        public bool IsFixedSize
        {
            get { return _list.IsFixedSize; }
        }

        public bool IsReadOnly
        {
            get { return _list.IsReadOnly; }
        }

        public bool IsSynchronized
        {
            get { return _list.IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return _list.SyncRoot; }
        }

        /// <summary>
        /// Changing the list while this enumerator is in use makes the next MoveNext throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public void CopyTo(Array array, int index)
        {
            _list.CopyTo(array, index);
        }

        public ListItem this[int index]
        {
            get
            {
                return (ListItem)_list[index];
            }
            set
            {
                var oldValue = (ListItem)_list[index];
                // If the new value compares equal to the stored one, nothing is stored and no
                // ItemReplaced is raised.
                if (oldValue != value)
                {
                    _list[index] = value;
                    // Raised after the store, so handlers already see the new item at this index.
                    this.OnItemReplaced(oldValue, value, index);
                }
            }
        }

        /// <summary>
        /// Gets an index of the specified item.
        /// </summary>
        /// <param name="item">Item.</param>
        public int GetItemIndex(ListItem item)
        {
            return _list.IndexOf(item);
        }

        /// <summary>
        /// Determines whether the specified item is contained withing the collection.
        /// </summary>
        /// <param name="item">Item.</param>
        public bool HasItem(ListItem item)
        {
            return _list.Contains(item);
        }

        /// <summary>
        /// Adds a new item to the collection.
        /// </summary>
        /// <param name="item">Item.</param>
        public int AppendItem(ListItem item)
        {
            // ArrayList.Add returns the new item's position, which is always Count - 1 after the
            // add.
            int index = _list.Add(item);
            this.OnItemAdded(item, index);
            return index;
        }

        /// <summary>
        /// Adds an array of items.
        /// </summary>
        /// <param name="items">Items.</param>
        public void AppendRange(ListItem[] items)
        {
            // Each item raises its own ItemAdded. A null array throws before anything is added.
            foreach (ListItem item in items)
            {
                this.AppendItem(item);
            }
        }

        /// <summary>
        /// Add a collection of items.
        /// </summary>
        /// <param name="items">Items</param>
        public void AppendCollection(ICollection items)
        {
            // Each element is cast to ListItem. An element of another type throws
            // InvalidCastException, and the items added before it stay in the list.
            foreach (ListItem item in items)
            {
                this.AppendItem(item);
            }
        }

        /// <summary>
        /// Insert an item at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="item">Item.</param>
        public void InsertItem(int index, ListItem item)
        {
            // The index must be between 0 and Count inclusive, or ArrayList throws
            // ArgumentOutOfRangeException. An index equal to Count appends.
            _list.Insert(index, item);
            this.OnItemAdded(item, index);
        }

        /// <summary>
        /// Removes an item at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        public void RemoveAt(int index)
        {
            // The item is read before removal so the event can still carry it. A bad index throws
            // here, before anything changes.
            var oldItem = (ListItem)_list[index];
            _list.RemoveAt(index);
            this.OnItemRemoved(oldItem, index);
        }

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">Item.</param>
        public void RemoveItem(ListItem item)
        {
            // Only the first matching occurrence is removed, so duplicates remain. An item that is
            // not found is ignored without an event.
            int index = this.GetItemIndex(item);
            if (index >= 0)
            {
                _list.RemoveAt(index);
                this.OnItemRemoved(item, index);
            }
        }

        /// <summary>
        /// Clears all items.
        /// </summary>
        public void Clear()
        {
            // Removing from the end raises one ItemRemoved per item, and each reported index is
            // still valid. With three items, the indices are 2, 1, then 0.
            while (_list.Count > 0)
                RemoveAt(_list.Count - 1);
        }

        /// <summary>
        /// The untyped IList members cast to ListItem, so a value of another type throws
        /// InvalidCastException.
        /// </summary>
        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (ListItem)value; }
        }

        int IList.IndexOf(object item)
        {
            return GetItemIndex((ListItem)item);
        }

        bool IList.Contains(object item)
        {
            return HasItem((ListItem)item);
        }

        int IList.Add(object item)
        {
            return AppendItem((ListItem)item);
        }

        void IList.Insert(int index, object item)
        {
            InsertItem(index, (ListItem)item);
        }

        void IList.Remove(object item)
        {
            RemoveItem((ListItem)item);
        }

        /// <summary>
        /// Occurs after a new item has been added to the collection.
        /// </summary>
        public event GroupChangedHandler ItemAdded;

        /// <summary>
        /// Occurs after an item has been removed from the collection.
        /// </summary>
        public event GroupChangedHandler ItemRemoved;

        /// <summary>
        /// Occurs after an item has been replaced in the collection.
        /// </summary>
        public event PlotChangedHandler ItemReplaced;

        /// <summary>
        /// It allows the ItemAdded to be raised explicitly. 
        /// </summary>
        /// <param name="item">Item</param>
        /// <param name="index">Item index</param>
        protected virtual void OnItemAdded(ListItem item, int index)
        {
            // With no subscribers, no event arguments are created.
            if (this.ItemAdded != null)
                this.ItemAdded(this, CreateAddedArgs(item, index));
        }

        /// <summary>
        /// It allows the ItemRemoved to be raised explicitly. 
        /// </summary>
        /// <param name="item">Item</param>
        /// <param name="index">Item index</param>
        protected virtual void OnItemRemoved(ListItem item, int index)
        {
            if (this.ItemRemoved != null)
                this.ItemRemoved(this, CreateRemovedArgs(item, index));
        }

        /// <summary>
        /// It allows the ItemReplaced to be raised explicitly. 
        /// </summary>
        /// <param name="oldItem">Old item</param>
        /// <param name="newItem">New item</param>
        /// <param name="index">Item index</param>
        protected virtual void OnItemReplaced(ListItem oldItem, ListItem newItem, int index)
        {
            if (this.ItemReplaced != null)
                this.ItemReplaced(this, CreateReplacedArgs(oldItem, newItem, index));
        }

        /// <summary>
        /// Creates a new instance of the event arguments        
        /// holding information about the new item being     
        /// added to the collection.
        /// </summary>
        /// <param name="item">Item</param>
        /// <param name="index">Item index</param>
        /// <returns>Returns a new instance of the event arguments.</returns>
        protected virtual ChangeArgs CreateAddedArgs(ListItem item, int index)
        {
            // Virtual so a subclass can supply a derived argument type for all three events.
            return new ChangeArgs(item, index);
        }

        /// <summary>
        /// Creates a new instance of the event arguments        
        /// holding information about the item       
        /// being removed from the collection
        /// </summary>
        /// <param name="item">Item</param>
        /// <param name="index">Item index</param>
        /// <returns>Returns a new instance of the event arguments.</returns>
        protected virtual ChangeArgs CreateRemovedArgs(ListItem item, int index)
        {
            return new ChangeArgs(item, index);
        }

        /// <summary>
        /// Creates a new instance of the event arguments        
        /// holding information about the item       
        /// being replaced in the collection.
        /// </summary>
        /// <param name="oldItem">Old item</param>
        /// <param name="newItem">New item</param>
        /// <param name="index">Item index</param>
        /// <returns>Returns a new instance of the event arguments.</returns>
        protected virtual PlotEventArgs CreateReplacedArgs(ListItem oldItem, ListItem newItem, int index)
        {
            return new PlotEventArgs(oldItem, newItem, index);
        }
    }
}
