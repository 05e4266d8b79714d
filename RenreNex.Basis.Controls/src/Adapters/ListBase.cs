using System;
using System.Collections;
using System.Text;
using Core;
using App.Contexts;
using App.Events;

namespace Adapters
{
	/// <summary>
	/// Represents a list of items sorted by their names.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	public class ListBase :
		IRecordIndex,
		ICollection,
		IEnumerable
	{
		/// <summary>
		/// The backing list is created lazily on the first insert. Until then it is null, and Count
		/// reports 0.
		/// </summary>
		private IList items;
		private RecordStoredHandler itemAdded;
		private RecordStoredHandler itemRemoved;
		private RecordSavedHandler itemMoved;

		/// <summary>
		/// Gets a flag indicating whether this list has a synchronized version.
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Gets an object for synchronization.
		/// </summary>
		public object SyncRoot
		{
			get { return this; }
		}

		/// <summary>
		/// Gets amount of elements in this list.
		/// </summary>
		public int Count
		{
			// Entries are kept sorted by Owner. Equal names may sit next to each other.
			get { return (items == null) ? 0 : items.Count; }
		}

		/// <summary>
		/// Gets an element by the specified index.
		/// </summary>
		public IRecordNotifier GetIndexed(int index)
		{
			return (IRecordNotifier)items[index];
		}

		/// <summary>
		/// Gets an element by its descriptor.
		/// </summary>
		public IRecordNotifier GetByKey(VersionedName name)
		{
			int index = IndexOf(name);
			if (index < 0) {
				return null;
			}
			return GetIndexed(index);
		}

		/// <summary>
		/// Tells whether this list contains the element with the specified descriptor.
		/// </summary>
		public bool ContainsKey (VersionedName name)
		{
			return IndexOf(name) >= 0;
		}

		/// <summary>
		/// Tells whether this list contains the specified element.
		/// </summary>
		public bool ContainsState (IRecordNotifier parameter)
		{
			return IndexOfState(parameter) >= 0;
		}

		/// <summary>
		/// Copies the elements of the list to an Array.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			if (items != null) {
				items.CopyTo(array, index);
			}
		}

		/// <summary>
		/// Returns an enumerator that can iterate through a collection.
		/// </summary>
		public IEnumerator GetEnumerator ()
		{
			if (items != null) {
				return items.GetEnumerator();
			} else {
				// This shared empty list lets enumeration work before anything has been inserted.
				return emptyItems.GetEnumerator();
			}
		}

		#region Events

		/// <summary>
		/// This method adds to the itemAdded delegate despite its name. The names of this method
		/// and the next four do not match the fields they change.
		/// </summary>
		public void AddIndexChanged(RecordStoredHandler handler)
		{
			RecordStoredHandler temp = itemAdded;
			RecordStoredHandler prev;
			do {
				prev = temp;
				RecordStoredHandler next = prev + handler;
				// Lock-free update: retried until no concurrent change happened between the read
				// and the swap.
				temp = System.Threading.Interlocked.CompareExchange(ref itemAdded, next, prev);
			} while (!ReferenceEquals(temp, prev));
		}

		public void RemoveIndexChanged(RecordStoredHandler handler)
		{
			RecordStoredHandler temp = itemAdded;
			RecordStoredHandler prev;
			do {
				prev = temp;
				RecordStoredHandler next = prev - handler;
				temp = System.Threading.Interlocked.CompareExchange(ref itemAdded, next, prev);
			} while (!ReferenceEquals(temp, prev));
		}

		public void AddIndexAdded(RecordStoredHandler handler)
		{
			RecordStoredHandler temp = itemRemoved;
			RecordStoredHandler prev;
			do {
				prev = temp;
				RecordStoredHandler next = prev + handler;
				temp = System.Threading.Interlocked.CompareExchange(ref itemRemoved, next, prev);
			} while (!ReferenceEquals(temp, prev));
		}

		public void RemoveIndexAdded(RecordStoredHandler handler)
		{
			RecordStoredHandler temp = itemRemoved;
			RecordStoredHandler prev;
			do {
				prev = temp;
				RecordStoredHandler next = prev - handler;
				temp = System.Threading.Interlocked.CompareExchange(ref itemRemoved, next, prev);
			} while (!ReferenceEquals(temp, prev));
		}

		public void AddIndexRemoved(RecordSavedHandler handler)
		{
			RecordSavedHandler temp = itemMoved;
			RecordSavedHandler prev;
			do {
				prev = temp;
				RecordSavedHandler next = prev + handler;
				temp = System.Threading.Interlocked.CompareExchange(ref itemMoved, next, prev);
			} while (!ReferenceEquals(temp, prev));
		}

		public void RemoveIndexRemoved(RecordSavedHandler handler)
		{
			RecordSavedHandler temp = itemMoved;
			RecordSavedHandler prev;
			do {
				prev = temp;
				RecordSavedHandler next = prev - handler;
				temp = System.Threading.Interlocked.CompareExchange(ref itemMoved, next, prev);
			} while (!ReferenceEquals(temp, prev));
		}

		#endregion

		#region Raising events

		/// <summary>
		/// Raises an event after the parameter was added in the list.
		/// </summary>
		protected virtual void RaiseItemAdded(IRecordNotifier parameter, int index)
		{
			if (itemAdded != null) {
				itemAdded(this, CreateItemArgs(parameter, index));
			}
		}

		/// <summary>
		/// Raises an event after the parameter was removed from the list.
		/// </summary>
		protected virtual void RaiseItemRemoved(IRecordNotifier parameter, int index)
		{
			if (itemRemoved != null) {
				itemRemoved(this, CreateItemArgs(parameter, index));
			}
		}

		/// <summary>
		/// Raises an event after the parameter was moved within the list.
		/// </summary>
		protected virtual void RaiseItemMoved(IRecordNotifier parameter, VersionedName oldName, VersionedName name, int oldIndex, int newIndex)
		{
			if (itemMoved != null) {
				itemMoved(this, CreateItemMovedArgs(parameter, oldName, name, oldIndex, newIndex));
			}
		}

		/// <summary>
		/// Called when the renamed parameter gets the name of another parameter.
		/// </summary>
		protected virtual void OnItemReplaced(IRecordNotifier parameter, IRecordNotifier sameParameter, int index, int sameIndex)
		{
		}

		#endregion

		#region Inner base operations

		/// <summary>
		/// Puts an item to a specified inner index.
		/// </summary>
		protected void InsertItem(int index, IRecordNotifier value)
		{
			if (items == null) {
				items = new System.Collections.ArrayList(8);
			}
			items.Insert(index, value);
		}

		/// <summary>
		/// Removes an item by the specified index.
		/// </summary>
		protected void DeleteItemAt(int index)
		{
			items.RemoveAt(index);
		}

		#endregion

		#region Handling events

		/// <summary>
		/// Processing an event of changement the name of a parameter.
		/// </summary>
		protected void ReorderItem(object sender, KeyChangedEventArgs e)
		{
			// The renamed item is shifted through the sorted array one slot at a time until its
			// new name fits. indexSame records an item that already has the new name.
			int indexOld;
			int indexNew;
			int i;
			IRecordNotifier parameter = ((ItemEventArgs)e).Item;
			VersionedName oldName = e.Item;
			VersionedName name = e.NewKey;
			// The item is looked up under its old name because the list is still sorted by old
			// names at this point.
			indexOld = IndexOfItem(oldName, parameter);
			indexNew = indexOld;
			int indexSame = -1;
			if (indexOld >= 0) {
				i = 1;
				// i and j count consecutive slots that hold this same instance on each side.
				// Normally both stay at 1.
				while (indexOld - i >= 0) {
					if (!ReferenceEquals(parameter, items[indexOld - i])) {
						break;
					}
					i++;
				}
				int j = 1;
				while ((indexOld + j < items.Count) && ReferenceEquals(parameter, items[indexOld + j])) {
					j++;
				}
				int p = VersionedName.Compare(oldName, name);
				if (p < 0) {
					for (; indexNew + j < Count; indexNew++) {
						p = VersionedName.Compare(name, GetIndexed(indexNew + j).Owner());
						if (p > 0) {
							// The neighbour slides back one place and the item moves forward one
							// place. For example, renaming B to D in A,B,C,E gives A,C,B,E, which
							// is A,C,D,E by name.
							items[indexNew - i + 1] = items[indexNew + j];
							items[indexNew + j] = parameter;
						} else if (p == 0) {
							// The search stops next to an item with the same name, so that the
							// duplicate can be reported through OnItemReplaced.
							indexSame = indexNew + j;
							break;
						} else {
							break;
						}
					}
				} else if (p > 0) {
					for (; indexNew - i >= 0; indexNew--) {
						p = VersionedName.Compare(name, GetIndexed(indexNew - i).Owner());
						if (p < 0) {
							items[indexNew + j - 1] = items[indexNew - i];
							items[indexNew - i] = parameter;
						} else if (p == 0) {
							indexSame = indexNew - i;
							break;
						} else {
							break;
						}
					}
				}
			} else {
				// If the item cannot be found under its old name, nothing is moved. The event
				// still fires with its current index, or a negative value if it is absent.
				indexOld = IndexOfState(parameter);
				indexNew = indexOld;
			}
			RaiseItemMoved(parameter, oldName, name, indexOld, indexNew);
			if (indexSame >= 0) {
				OnItemReplaced(parameter, GetIndexed(indexSame), indexNew, indexSame);
			}
		}

		#endregion

		/// <summary>
		/// Returns the inner index of a parameter by its name.
		/// </summary>
		public int IndexOf(VersionedName name)
		{
			// Binary search by name. A miss returns the bitwise complement of the insertion point.
			// For example, ~2 means the name belongs before index 2.
			int i1 = 0;
			int i2 = Count - 1;
			while (i1 <= i2) {
				int index = (i1 + i2) / 2;
				int p = VersionedName.Compare(name, GetIndexed(index).Owner());
				if (p < 0) {
					// Early exit: the name is less than the first candidate, so the insertion
					// point is that index.
					if (index == i1) {
						return ~index;
					}
					i2 = index - 1;
				} else if (p > 0) {
					if (index == i2) {
						return ~(index + 1);
					}
					i1 = index + 1;
				} else {
					return index;
				}
			}
			return ~(i2 + 1);
		}

		/// <summary>
		/// Returns the indux of a parameter instance.
		/// </summary>
		public int IndexOfState(IRecordNotifier parameter)
		{
			return IndexOfItem(parameter.Owner(), parameter);
		}

		/// <summary>
		/// Returns the inner index of the parameter by its descriptor.
		/// </summary>
		private int IndexOfItem(VersionedName name, IRecordNotifier parameter)
		{
			// Binary searching is used to allow duplicating names.
			int i1 = 0;
			// Like IndexOf, but it matches the exact instance. When the name occurs several times,
			// the neighbours with that name are scanned on both sides.
			int i2 = Count - 1;
			while (i1 <= i2) {
				int index = (i1 + i2) / 2;
				// Checking the instance first lets the search succeed even when the item's name is
				// not the name that was passed in.
				if (ReferenceEquals(parameter, GetIndexed(index))) {
					return index;
				}
				int p = VersionedName.Compare(name, GetIndexed(index).Owner());
				if (p < 0) {
					if (index == i1) {
						return ~index;
					}
					i2 = index - 1;
				} else if (p > 0) {
					if (index == i2) {
						return ~(index + 1);
					}
					i1 = index + 1;
				} else {
					int iFound = index;
					// Checking to the left
					index = iFound - 1;
					while (index >= 0)
					{
						if (ReferenceEquals(parameter, GetIndexed(index))) {
							return index;
						}
						p = VersionedName.Compare(name, GetIndexed(index).Owner());
						if (p > 0) {
							break;
						}
						index--;
					}

					// Checking to the right
					index = iFound + 1;
					while (index < Count)
					{
						if (ReferenceEquals(parameter, GetIndexed(index))) {
							return index;
						}
						p = VersionedName.Compare(name, GetIndexed(index).Owner());
						if (p < 0) {
							break;
						}
						index++;
					} // end of while

					// Not found
					return ~iFound;
				}
			}
			return ~(i2 + 1);
		}

		/// <summary>
		/// Creates an instance of the item event arguments.
		/// </summary>
		protected virtual QuantityEventArgs CreateItemArgs(IRecordNotifier parameter, int index)
		{
			return new QuantityEventArgs(parameter, index);
		}

		/// <summary>
		/// Creates an instance of the item move event arguments.
		/// </summary>
		protected virtual SwapEventArgs CreateItemMovedArgs(IRecordNotifier parameter, VersionedName oldName, VersionedName name, int oldIndex, int newIndex)
		{
			return new SwapEventArgs(parameter, oldName, name, oldIndex, newIndex);
		}

		/// <summary>
		/// Lists the names in order, separated by commas.
		/// </summary>
		public override string ToString()
		{
			if (Count == 0) {
				return "";
			}
			if (Count == 1) {
				return VersionedName.SafeDisplay(GetIndexed(0).Owner());
			}
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < Count; i++) {
				if (i > 0) {
					builder.Append(", ").Append(VersionedName.SafeDisplay(GetIndexed(i).Owner()));
				} else {
					builder.Append(VersionedName.SafeDisplay(GetIndexed(i).Owner()));
				}
			}
			return builder.ToString();
		}

		private static IList emptyItems = new System.Collections.ArrayList(1);
	}
}
