using System;
using System.Collections;
using System.Text;

using App.Contexts;
using App.Events;
using Core;

namespace Adapters
{
	/// <summary>
	/// A typed collection of domain properties ordered by priority and qualified symbolic name.
	/// </summary>
	public abstract class SortedItemCollection : App.Contexts.ICursor, IRecordIndex, ICollection, IEnumerable
	{
		/// <summary>
		/// An underlying array list.
		/// </summary>
		private IList items;

		/// <summary>
		/// An event thrown when items are inserted into the collection.
		/// </summary>
		private RecordStoredHandler indexChanged;

		/// <summary>
		/// An event thrown when items are removed from the collection.
		/// </summary>		
		private RecordStoredHandler indexAdded;

		/// <summary>
		/// An event thrown when items are moved within the collection.
		/// </summary>			
		private RecordSavedHandler indexRemoved;

		/// <summary>
		/// An event thrown when the priority of an item changes.
		/// </summary>				
		private RecordItemHandler rangeMoved;

		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		protected SortedItemCollection() : this(0)
		{			
		}

		/// <summary>
		/// Create a collection by the specified initial capacity.
		/// </summary>
		/// <param name="capacity">Initial capacity to create</param>
		protected SortedItemCollection(int capacity)
		{
			// The backing list starts empty, and capacity only sets its initial storage size.
			items = new ArrayList(capacity);
		}

		#region ICollection Members

		/// <summary>
		/// Gets a boolean value indicating whether the access 
		/// to the collection is synchronized (thread-safe)
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				// No internal locking is done, so callers that share the collection across threads
				// must lock on SyncRoot themselves.
				return false;
			}
		}

		/// <summary>
		/// Gets an object for synchronizing access to the collection.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return items.SyncRoot;
			}
		}

		/// <summary>
		/// Gets the collection size.
		/// </summary>
		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		#endregion
		
		#region Indexer

		/// <summary>
		/// Gets a domain property by the integer index.
		/// </summary>
		public IRecordNotifier this[int index]
		{
			get
			{
				return (IRecordNotifier)items[index];
			}
		}
		
		/// <summary>
		/// Gets a domain property by the qualified symbolic name.
		/// </summary>
		public IRecordNotifier this[VersionedName key]
		{
			get
			{
				int index = IndexOf(key);
				if (index < 0)
					return null;
				return (IRecordNotifier)items[index];
			}
		}

		public IRecordNotifier GetIndexed(int index)
		{
			return this[index];
		}

		public IRecordNotifier GetByKey(VersionedName key)
		{
			return this[key];
		}

		#endregion

		#region ICollection Members
		
		/// <summary>
		/// Copies the elements to another array.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			items.CopyTo(array, index);
		}

		#endregion

		#region IEnumerable Members
		
		/// <summary>
		/// Gets an enumerator.
		/// </summary>
		public IEnumerator GetEnumerator()		
		{
			return items.GetEnumerator();
		}

		#endregion

		#region Lookup
		
		/// <summary>
		/// Determines whether the domain property with the specified
		/// qualified symbolic name is contained in the collection.
		/// </summary>
		public bool ContainsKey(VersionedName key)		
		{
			return IndexOf(key) >= 0;
		}

		/// <summary>
		/// Determines whether the specified domain property is contained
		/// in the collection.
		/// </summary>
		public bool ContainsState(IRecordNotifier item)
		{
			return IndexOfState(item) >= 0;
		}

		/// <summary>
		/// Gets an index of the domain property with the specified
		/// qualified symbolic name in the collection.
		/// </summary>
		public int IndexOf(VersionedName key)
		{			
			return IndexOf(key, 0, items.Count - 1);
		}
		
		/// <summary>
		/// Gets an index of the domain property with the specified
		/// qualified symbolic name in the given subrange of the collection.
		/// </summary>
		private int IndexOf(VersionedName key, int start, int end)
		{		
			if (start <= end)
			{
				// Only the two ends of the subrange are read; when they share a priority the whole
				// subrange is taken to be one priority run, which is valid only while the list
				// stays sorted by priority first.
				int startPriority = ((IRangeSource)items[start]).GetLength();
				int endPriority = ((IRangeSource)items[end]).GetLength();
				
				// Inside a single priority run the items are ordered by key alone, so a binary
				// search on the key can finish the lookup.
				if (startPriority == endPriority)
					return SearchByPosition(startPriority, key, start, end);
				
				// The priorities differ, so the range is split in half and each half is searched
				// until it narrows to a single priority run; the second half is tried only when
				// the first half gives a negative result.
				int index = IndexOf(key, start, (start + end) / 2);
				
				if (index < 0)
					index = IndexOf(key, (start + end) / 2 + 1, end);
				
				return index;
			}
			// An empty subrange returns the bitwise complement of its insertion point, so any
			// negative result means "not found". For example, start 3 and end 2 give ~3, which is
			// -4.
			return ~(end + 1);
		}

		/// <summary>
		/// Gets an index of the specified domain property in the collection.
		/// </summary>
		public int IndexOfState(IRecordNotifier item)
		{
			return IndexOfPositioned(item as IRangeSource);
		}

		/// <summary>
		/// Gets an index of the specified domain property in the collection.
		/// </summary>
		public int IndexOfPositioned(IRangeSource item)
		{			
			if (item == null)
				return -1;
			return LocateItem(item.GetLength(), item.Owner(), item);
		}

		/// <summary>
		/// Gets an index of the domain property with the specified
		/// priority and qualified symbolic name in the collection.
		/// </summary>
		protected int SearchByPosition(int priority, VersionedName key)
		{
			return SearchByPosition(priority, key, 0, items.Count - 1);
		}		

		/// <summary>
		/// Gets an index of the domain property with the specified
		/// priority and qualified symbolic name in the given subrange of the collection.
		/// </summary>
		private int SearchByPosition(int priority, VersionedName key, int start, int end)
		{						
			// This is a binary search that returns the index of a match or the bitwise complement
			// of the insertion point. For example, with keys A, C, E and a search for D, middle 1
			// (C) sends the search right, middle 2 (E) is greater and equals start, so the result
			// is ~2, which is -3.
			while (start <= end)
			{
				int middle = (start + end) / 2;
				int order = CompareItem(priority, key, (IRangeSource)items[middle]);
				
				if (order < 0)
				{
					// When middle has reached the lower bound, the key belongs right before it, so
					// the search stops without narrowing further.
					if (middle == start)
						return ~middle;
					
					end = middle - 1;
				}
				else if (order > 0)
				{
					// When middle has reached the upper bound, the key belongs right after it.
					if (middle == end)
						return ~(middle + 1);
					
					start = middle + 1;
				}
				else
				{
					return middle;
				}
			}			
			return ~(end + 1);
		}

		/// <summary>
		/// Gets an index of the specified property with the given priority and
		/// qualified symbolic name in the the collection.
		/// </summary>
		protected int LocateItem(int priority, VersionedName key, IRangeSource item)
		{
			return LocateItem(priority, key, item, 0, items.Count - 1);
		}

		/// <summary>
		/// Gets an index of the specified property with the given priority and
		/// qualified symbolic name in the given subrange of the collection.
		/// </summary>
		private int LocateItem(int priority, VersionedName key, IRangeSource item, int start, int end)
		{						
			// This binary search matches on the item reference rather than on equal keys, because
			// several items may share the same priority and name.
			while (start <= end)
			{
				int index = (start + end) / 2;
				IRangeSource current = (IRangeSource)items[index];
				
				if (item == current)
					return index;
				
				// The position is compared using the supplied priority and key, not the item's
				// current values. A caller can then find an item that still sits where its old
				// values placed it.
				int order = CompareItem(priority, key, current);
				
				if (order < 0)
				{
					if (index == start)
						return ~index;
					
					end = index - 1;
				}
				else if (order > 0)
				{
					if (index == end)
						return ~(index + 1);
					
					start = index + 1;
				}
				else
				{
					// An equal key was found but it is a different item, so neighbours on both
					// sides are scanned while their keys still compare equal.
					int found = index;
					
					for (index = found - 1; index >= 0; index--)
					{
						IRangeSource previous = (IRangeSource)items[index];
						
						if (item == previous)
							return index;
						
						if ((order = CompareItem(priority, key, previous)) > 0)
							break;
					}
					
					for (index = found + 1; index < items.Count; index++)
					{
						IRangeSource next = (IRangeSource)items[index];
						
						if (item == next)
							return index;

						if ((order = CompareItem(priority, key, next)) < 0)
							break;
					}					
					// Equal keys exist but the item is not among them, so the complement of the
					// equal position is returned.
					return ~found;
				}
			}
			return ~(end + 1);
		}						
		
		/// <summary>
		/// Compares a domain property to a pair of priority and qualified 
		/// symbolic name according to the total order for the domain 
		/// property collections.
		/// </summary>
		private int CompareItem(int priority, VersionedName key, IRangeSource item)
		{
			// Priority decides the order first and the key only breaks ties, which gives ascending
			// priority and then ascending name.
			int order = (priority.CompareTo(item.GetLength()));			
			
			if (order == 0)
				order = VersionedName.Compare(key, item.Owner());
			
			return order;
		}

		/// <summary>
		/// Compares two pairs of priority and qualified 
		/// symbolic name according to the total order for the domain 
		/// property collections.
		/// </summary>
		private int CompareKeys(int priority, VersionedName key, int otherPriority, VersionedName otherKey)
		{
			int order = (priority.CompareTo(otherPriority));
			
			if (order == 0)
				order = VersionedName.Compare(key, otherKey);
			
			return order;
		}

		#endregion

		#region Events		

		/// <summary>
		/// Occurs when items are inserted into the collection.
		/// </summary>
		public void AddIndexChanged(RecordStoredHandler value)
		{
			indexChanged = (RecordStoredHandler)Delegate.Combine(indexChanged, value);
		}

		public void RemoveIndexChanged(RecordStoredHandler value)
		{
			indexChanged = (RecordStoredHandler)Delegate.Remove(indexChanged, value);
		}

		/// <summary>
		/// Occurs when items are removed from the collection.
		/// </summary>		
		public void AddIndexAdded(RecordStoredHandler value)
		{
			indexAdded = (RecordStoredHandler)Delegate.Combine(indexAdded, value);
		}

		public void RemoveIndexAdded(RecordStoredHandler value)
		{
			indexAdded = (RecordStoredHandler)Delegate.Remove(indexAdded, value);
		}

		/// <summary>
		/// Occurs when items are moved within the collection.
		/// </summary>		
		public void AddIndexRemoved(RecordSavedHandler value)
		{
			indexRemoved = (RecordSavedHandler)Delegate.Combine(indexRemoved, value);
		}

		public void RemoveIndexRemoved(RecordSavedHandler value)
		{
			indexRemoved = (RecordSavedHandler)Delegate.Remove(indexRemoved, value);
		}

		/// <summary>
		/// Occurs when the priority of an item changes.
		/// </summary>		
		public void AddRangeMovedHandler(RecordItemHandler value)
		{
			rangeMoved = (RecordItemHandler)Delegate.Combine(rangeMoved, value);
		}

		public void RemoveRangeMovedHandler(RecordItemHandler value)
		{
			rangeMoved = (RecordItemHandler)Delegate.Remove(rangeMoved, value);
		}

		#endregion

		#region Event invokers

		/// <summary>
		/// Raises the IndexChanged event.
		/// </summary>
		/// <param name="item">An added property.</param>
		/// <param name="index">An index of the property.</param>
		protected virtual void OnItemInserted(IRangeSource item, int index)
		{
            // The delegate is checked first so that raising the event with no subscribers does
            // nothing.
            if (indexChanged != null)
            {
                indexChanged(this, CreateInsertedArgs(item, index));
            }
		}

		/// <summary>
		/// Raises the IndexAdded event.
		/// </summary>
		/// <param name="item">A removed property.</param>
		/// <param name="index">An index of the property.</param>
		protected virtual void OnItemRemoved(IRangeSource item, int index)
		{
            if (indexAdded != null)
            {
                indexAdded(this, CreateInsertedArgs(item, index));
            }
		}	

		/// <summary>
		/// Raises the IndexRemoved event.  
		/// </summary>
		/// <param name="item">A moved property.</param>
		/// <param name="oldKey">An old qualified symbolic name.</param>
		/// <param name="newKey">A new qualified symbolic name.</param>
		/// <param name="oldIndex">An old index.</param>
		/// <param name="newIndex">A new index.</param>
		protected virtual void OnItemMoved(IRangeSource item, VersionedName oldKey, VersionedName newKey, int oldIndex, int newIndex)
		{
            if (indexRemoved != null)
            {
                indexRemoved(this, CreateMovedArgs(item, oldKey, newKey, oldIndex, newIndex));
            }
		}
		
		/// <summary>
		/// Raises the RangeMoved event.
		/// </summary>
		/// <param name="item">A moved property.</param>
		/// <param name="oldPriority">An old priority.</param>
		/// <param name="newPriority">A new priority.</param>
		/// <param name="oldIndex">An old index.</param>
		/// <param name="newIndex">A new index.</param>
		protected virtual void OnRangeMoved(IRangeSource item, int oldPriority, int newPriority, int oldIndex, int newIndex)
		{
            if (rangeMoved != null)
            {
                rangeMoved(this, CreateRangeMovedArgs(item, oldPriority, newPriority, oldIndex, newIndex));
            }
        }

		#endregion

		/// <summary>
		/// Called when a moved property meets another property with the same
		/// priority and qualified symbolic name.
		/// </summary>
		/// <param name="item">A moved property.</param>
		/// <param name="other">A property with the same priority and name.</param>
		/// <param name="index">An index of the moved property.</param>
		/// <param name="otherIndex">An index of the other property.</param>
		protected virtual void OnItemReplaced(IRangeSource item, IRangeSource other, int index, int otherIndex)
		{
			//The default implementation does not refresh priorities.
		}
		
		/// <summary>
		/// Moves a property after its priority or qualified symbolic name has changed.
		/// </summary>
		private void UpdatePosition(IRangeSource item, int oldPriority, int newPriority, VersionedName oldKey, VersionedName newKey)
		{
			// The item is looked up by its old values because the list has not been reordered yet.
			int oldIndex = LocateItem(oldPriority, oldKey, item);
			int newIndex = oldIndex;
			int equalIndex = -1;
			
			if (oldIndex >= 0)
			{
				// The counters start at 1 and grow over adjacent slots that hold the same
				// reference, so before and after mark the span that the item occupies.
				int before = 1;
				
				// Search for the subrange of properties with the same priority and symbolic name.
				
				while (oldIndex - before >= 0 && item == (IRangeSource)items[oldIndex - before])
					before++;
				
				int after = 1;
				
				while (oldIndex + after < items.Count && item == (IRangeSource)items[oldIndex + after])
					after++;
				
				// Comparing old values with new values decides which direction to move, and a
				// result of zero means no move.
				int order = CompareKeys(oldPriority, oldKey, newPriority, newKey);
				
				if (order < 0)
				{
					// The property moves towards the end of the collection.

					while (newIndex + after < items.Count)
					{
						// Each step swaps the next larger neighbour behind the item, shifting it
						// one place toward the end until it meets a neighbour that is not smaller.
						order = CompareItem(newPriority, newKey, (IRangeSource)items[newIndex + after]);

						if (order > 0)
						{
							items[newIndex - before + 1] = items[newIndex + after];
							items[newIndex + after] = item;
							newIndex++;
						}
						else
						{
							if (order == 0)
								equalIndex = newIndex + after;
							
							break;
						}
					}
				}
				else if (order > 0)
				{
					// The property moves towards the start of the collection.

					while (newIndex - before >= 0)
					{
						// This mirrors the forward loop: the item moves toward the start while the
						// previous neighbour compares greater.
						order = CompareItem(newPriority, newKey, (IRangeSource)items[newIndex - before]);

						if (order < 0)
						{
							items[newIndex + after - 1] = items[newIndex - before];
							items[newIndex - before] = item;
							newIndex--;
						}
						else
						{
							if (order == 0)
								equalIndex = newIndex - before;
							
							break;
						}
					}
				}
			}
			else
			{
				// The item was not found under its old values, so its index is taken from its
				// current values and it is not moved.
				oldIndex = IndexOfPositioned(item);
				newIndex = oldIndex;
			}
			// Only one move event is raised. A priority change takes precedence over a name
			// change.
			if (oldPriority != newPriority)
				OnRangeMoved(item, oldPriority, newPriority, oldIndex, newIndex);
			else
				OnItemMoved(item, oldKey, newKey, oldIndex, newIndex);
			
			// The replacement notice is raised after the move event, and the index stored in
			// equalIndex is still valid because the loops stop as soon as they set it.
			if (equalIndex >= 0)
				OnItemReplaced(item, (IRangeSource)items[equalIndex], newIndex, equalIndex);
		}

		/// <summary>
		/// Handles a change of the priority of a property.
		/// </summary>
		/// <param name="sender">A sender which generates an event.</param>
		/// <param name="e">An event arguments.</param>
		protected void HandleIndexChange(object sender, IndexRangeEventArgs e)
		{
			IRangeSource item = (IRangeSource)((ItemEventArgs)e).Item;
			// The old priority comes from Item and the new one from EndIndex. The key is
			// passed as both the old and new name because it has not changed.
			int oldPriority = e.Item;
			int newPriority = e.EndIndex;

			UpdatePosition(item, oldPriority, newPriority, item.Owner(), item.Owner());
		}

		/// <summary>
		/// Handles a change of the qualified symbolic name of a property.
		/// </summary>
		/// <param name="sender">A sender which generates an event.</param>
		/// <param name="e">An event arguments.</param>
		protected void HandleKeyChange(object sender, KeyChangedEventArgs e)
		{
			IRangeSource item = (IRangeSource)((ItemEventArgs)e).Item;
			// A name change leaves the priority the same, so old and new priority are equal and
			// OnItemMoved is raised rather than OnRangeMoved.
			int oldPriority = item.GetLength();
			int newPriority = item.GetLength();
			VersionedName oldKey = e.Item;
			VersionedName newKey = e.NewKey;

			UpdatePosition(item, oldPriority, newPriority, oldKey, newKey);
		}

		#region Modification

		/// <summary>
		/// Inserts a property into the collection at the specified index.
		/// </summary>
		protected void InsertItem(int index, IRangeSource item)
		{
			// No ordering check is made here, so callers must pass an index that keeps the list
			// sorted by priority and name, such as the complement of a negative search result.
			items.Insert(index, item);
		}

		/// <summary>
		/// Removes a property from the collection 
		/// at the specified index.
		/// </summary>
		protected void RemoveItemAt(int index)
		{
			items.RemoveAt(index);
        }

		#endregion

		/// <summary>
		/// Creates EventArgs for a collection changed event by specifying 
		/// the property and the index.
		/// </summary>
		protected virtual QuantityEventArgs CreateInsertedArgs(IRangeSource item, int index)
		{
			return new QuantityEventArgs(item, index);
		}

		/// <summary>
		/// Creates EventArgs for a collection changed event by specifying 
		/// the property, old and new qualified symbolic names, and old and new indices.
		/// </summary>
		protected virtual SwapEventArgs CreateMovedArgs(IRangeSource item, VersionedName oldKey, VersionedName newKey, int oldIndex, int newIndex)
		{
			return new SwapEventArgs(item, oldKey, newKey, oldIndex, newIndex);
		}

		/// <summary>
		/// Creates EventArgs for a collection changed event by specifying 
		/// the property, old and new priorities, and old and new indices.
		/// </summary>
		protected virtual ReorderEventArgs CreateRangeMovedArgs(IRangeSource item, int oldPriority, int newPriority, int oldIndex, int newIndex)
		{
			return new ReorderEventArgs(item, oldPriority, newPriority, oldIndex, newIndex);
		}

        /// <inheritdoc />
		public override string ToString()
		{
			// An empty collection gives an empty string, and a single item is returned without
			// building a list.
			if (Count == 0)
				return "";

			if (Count == 1)
				return VersionedName.SafeDisplay(this[0].Owner());

			StringBuilder builder = new StringBuilder();
			
			for (int i = 0; i < Count; i++)
			{
				// Names are joined with ", " in collection order, with no separator before the
				// first one.
				if (i > 0)
					builder.Append(", ").Append(VersionedName.SafeDisplay(this[i].Owner()));
				else
					builder.Append(VersionedName.SafeDisplay(this[i].Owner()));
			}
			return builder.ToString();			
		}
	}
}
