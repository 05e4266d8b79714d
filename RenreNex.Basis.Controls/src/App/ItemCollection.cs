using System;
using System.Collections;

namespace App
{
	/// <summary>
	/// This is an abstract collection of the diagram elements.
	/// </summary>
	public abstract class ItemCollection: ICollection
	{
		/// <summary>
		/// An empty array list.
		/// </summary>
		private static ArrayList emptyList;

		/// <summary>
		/// Stores the internal array list.
		/// </summary>
		private ArrayList list;

		/// <summary>
		/// Indicates if the collection is synchronized.
		/// </summary>
		public bool IsSynchronized 
		{
		    get {
				return false;
			}			
		}		
		
		/// <summary>
		/// Returns a synchronization root.
		/// </summary>
		public object SyncRoot => this;
		
		/// <summary>
		/// Returns the number of elements in the collection.
		/// </summary>
		public int Count 
		{
		    get {
				// A collection that has never stored an element keeps a null list and reports
				// zero.
				if (list != null) 
				{
				    return list.Count;
				} 
				else 
				{
				    return 0;
				}
			}
		}
		
		/// <summary>
		/// Return or set the element at the specified index.
		/// </summary>
		public abstract PanelItem this[int index]
		{
			get;
			set;
		}
		
		/// <summary>
		/// Returns the capacity of the collection.
		/// </summary>
		public int Capacity()
		{
			if (list != null) 
			{
				return list.Capacity;
			}
			else 
			{
				return 0;
			}
		}

		/// <summary>
		/// Specifies the capacity of the collection.
		/// </summary>
		public void SetCapacity(int value)
		{
			// Setting capacity zero on an unallocated collection keeps the list null instead of
			// allocating.
			if (list != null) 
			{
				list.Capacity = value;
			} 
			else if (value != 0) 
			{
			    list = new ArrayList(value);
			}
		}
		
		/// <summary>
		/// An empty constructor.
		/// </summary>
		protected ItemCollection() {
			list = null;
		}

		/// <summary>
		/// Creates a new collection with the specified capacity.
		/// </summary>
		protected ItemCollection(int capacity) {
			// Capacity zero defers allocation until the first element is stored.
			list = capacity == 0 ? null : new ArrayList(capacity);
		}

		/// <summary>
		/// Returns an enumarator for the collection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// Enumerating an empty collection uses one shared empty list, so no list is allocated
			// per collection.
			if (list == null) 
			{
				return EmptyList().GetEnumerator();
			} 
			else 
			{
				return list.GetEnumerator();
			}
		}

		/// <summary>
		/// Copies this collection into the array.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			// With no list nothing is copied and the array is left as is.
			if (list != null) 
			{
				list.CopyTo(array, index);
			}
		}

		/// <summary>
		/// Returns an index of the specified item.
		/// </summary>
		public virtual int IndexOf(PanelItem item)
		{
			if (list == null) 
			{
				return -1;
			} 
			else 
			{
				return list.IndexOf(item);
			}
		}

		/// <summary>
		/// Returns true if the collection contains a specific diagram element.
		/// </summary>
		public virtual bool Contains(PanelItem item)
		{
			if (list == null) 
			{
				return false;
			} 
			else 
			{
				return list.Contains(item);
			}
		}

		/// <summary>
		/// Return the internal array list.
		/// </summary>
		protected ArrayList EnsureList()
		{
			// Any call here allocates the list, even for a read, so afterwards the collection is
			// never in the null state again.
			if (list != null) 
			{
				return list;
			} 
			else 
			{
				return list = new ArrayList();
			}
		}
		
		/// <summary>
		/// Return an empty collection.
		/// </summary>
		private static ArrayList EmptyList()
		{
			if (emptyList != null) 
			{
				return emptyList;
			} 
			else 
			{
				// Lazily created and shared by all collections; not guarded against concurrent
				// first use.
				return emptyList = new ArrayList(1);
			}
		}

		/// <summary>
		/// Adds a new element and returns its index.
		/// </summary>
		public abstract int Add3(PanelItem item);

		/// <summary>
		/// Inserts a new element at the specified index.
		/// </summary>
		public abstract void InsertAt(int index, PanelItem item);

		/// <summary>
		/// Moves the element to the new location.
		/// </summary>
		public abstract void MoveItem(int oldIndex, int newIndex);

		/// <summary>
		/// Removes an element.
		/// </summary>
		public abstract void Remove(PanelItem item);

		/// <summary>
		/// Removes the element at the specified index.
		/// </summary>
		public abstract void RemoveAt2(int index);

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public abstract void Clear();
	}
}
