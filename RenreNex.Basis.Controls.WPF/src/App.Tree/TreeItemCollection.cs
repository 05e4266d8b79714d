using System;
using System.Collections;

namespace App.Tree
{
    /// <summary>
    /// Represents a list of tree items.
    /// </summary>
    public abstract class TreeItemCollection : System.Collections.ICollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// This one shared, lazily created empty list serves enumeration of every collection that
        /// has no storage yet.
        /// </summary>
        private static ArrayList emptyList = null;
        /// <summary>
        /// The storage is allocated lazily. Null means the list is empty.
        /// </summary>
        private ArrayList items = null;

        /// <summary>
        /// Gets or sets the item at the specified index.
        /// </summary>
        public abstract TreeItem this[int index] { get; set; }

        /// <summary>
        /// Adds the item and returns its position.
        /// </summary>
        public abstract int Add2(TreeItem item);

        /// <summary>
        /// Inserts the item into the specified
        /// position.
        /// </summary>
        public abstract void Insert2(int index, TreeItem item);

        /// <summary>
        /// Moves an item from one position to another.
        /// </summary>
        public abstract void Move(int index1, int index2);

        /// <summary>
        /// Removes the item.
        /// </summary>
        public abstract void Remove(TreeItem item);

        /// <summary>
        /// At the specified position removes the item.
        /// </summary>
        public abstract void RemoveAt2(int index);

        /// <summary>
        /// Clears the list.
        /// </summary>
        public abstract void Clear();
        
        /// <summary>
        /// Creates a list.
        /// </summary>
        protected TreeItemCollection()
        {
            this.items = null;
        }

        /// <summary>
        /// Creates a list with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity of the list.</param>
        protected TreeItemCollection(int capacity)
        {
            // A capacity of 0 allocates nothing. A positive capacity preallocates storage.
            this.items = capacity == 0 ? null : new ArrayList(capacity);
        }
        
        /// <summary>
        /// Gets a value indicating whether access to the System.Collections.ICollection
        /// is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // The list takes no locks. Callers that share it across threads must synchronize.
                return false;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the System.Collections.ICollection.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Gets the number of items in the list.
        /// </summary>
        public int Count
        {
            get
            {
                if (this.items != null)
                {
                    return this.items.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the number of items that the list can contain.
        /// </summary>
        public int GetCapacity()
        {
            if (this.items != null)
            {
                return this.items.Capacity;
            }
            return 0;
        }

        /// <summary>
        /// Sets the number of items that the list can contain.
        /// </summary>
        public void SetCapacity(int value)
        {
            // Setting a capacity of 0 while there is no storage keeps the list unallocated.
            if (this.items != null)
            {
                this.items.Capacity = value;
            }
            else if (value != 0)
            {
                this.items = new ArrayList(value);
            }
        }

        /// <summary>
        /// Copies the items to a one-dimensional array, starting at
        /// the specified array index.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            // An empty list copies nothing and leaves the array untouched.
            if (this.items != null)
            {
                this.items.CopyTo(array, index);
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the list
        /// from the first item to the last.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (this.items == null)
            {
                // No storage is allocated just to enumerate an empty list.
                return TreeItemCollection.GetEmptyList().GetEnumerator();
            }
            return this.items.GetEnumerator();
        }

        /// <summary>
        /// Returns the zero-based index of the specified item in the list.
        /// </summary>
        public virtual int IndexOf(TreeItem item)
        {
            if (this.items == null)
            {
                // An empty list reports -1 without allocating.
                return -1;
            }
            return this.items.IndexOf(item);
        }

        /// <summary>
        /// Returns true if the list contains the specified item.
        /// </summary>
        public virtual bool Contains(TreeItem item)
        {
            if (this.items == null)
            {
                return false;
            }
            return this.items.Contains(item);
        }

        /// <summary>
        /// Returns an internal representation of the list as an array list.
        /// </summary>
        protected ArrayList GetList()
        {
            if (this.items != null)
            {
                return this.items;
            }
            // Derived lists get storage on first use, so callers never receive null.
            return this.items = new ArrayList();
        }

        /// <summary>
        /// Returns an empty array list with capacity 1.
        /// </summary>
        private static ArrayList GetEmptyList()
        {
            if (TreeItemCollection.emptyList != null)
            {
                return TreeItemCollection.emptyList;
            }
            return TreeItemCollection.emptyList = new ArrayList(1);
        }
    }

    /// <summary>
    /// Contains the changed item.
    /// </summary>
    public class ItemEventArgs : System.EventArgs
    {
        private TreeItem item;

        /// <summary>
        /// Returns the item of the event.
        /// </summary>
        public TreeItem GetItem()
        {
            return this.item;
        }

        /// <summary>
        /// Creates arguments for the changed item.
        /// </summary>
        public ItemEventArgs(TreeItem item)
        {
            this.item = item;
        }
    }
}
