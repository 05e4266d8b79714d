using System.Collections;
using App.Contexts;
using App.Events;

namespace Adapters
{
	/// <summary>
	/// Represents a list that notifies you on changing contents.
	/// </summary>
	public class ObservableList :
		ItemCollection,
		ICounter,
		IRecordIndex,
		ICollection,
		IEnumerable
	{
		private RecordEventHandler listChanged;

		/// <summary>
		/// Adds an item to the end of this list.
		/// </summary>
		public virtual int Add (IRecordNotifier parameter)
		{
			int index = Count;
			// The rename handler is attached before the item is stored, so every stored item
			// already has it. Remove and RemoveAt detach it again.
			parameter.AddNoteChanged(new RecordFilterHandler(ReorderItem));
			InsertItem(index, parameter);
			OnInserting(parameter, index);
			return index;
		}

		/// <summary>
		/// Adds an item to the list at the specified index.
		/// </summary>
		public virtual void Insert (int index, IRecordNotifier parameter)
		{
			parameter.AddNoteChanged(new RecordFilterHandler(ReorderItem));
			InsertItem(index, parameter);
			OnInserting(parameter, index);
		}

		/// <summary>
		/// Moves the item located in the first position to the second one.
		/// </summary>
		public virtual void Move (int index1, int index2)
		{
			// A move to the same index is a no-op and raises no event.
			if (index1 != index2) {
				IRecordNotifier parameter = GetIndexed(index1);
				MoveItem(index1, index2);
				RaiseListChanged(parameter, index1, index2);
			}
		}

		/// <summary>
		/// Removes the specified item from the list.
		/// </summary>
		public virtual void Remove (IRecordNotifier parameter)
		{
			int index = base.IndexOfState(parameter);
			if (index >= 0) {
				parameter.RemoveNoteChanged(new RecordFilterHandler(ReorderItem));
				base.RemoveAt2(index);
				OnRemoving(parameter, index);
			}
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		public virtual void RemoveAt(int index)
		{
			IRecordNotifier parameter = GetIndexed(index);
			parameter.RemoveNoteChanged(new RecordFilterHandler(ReorderItem));
			base.RemoveAt2(index);
			OnRemoving(parameter, index);
		}

		/// <summary>
		/// Removes all elements from this collection.
		/// </summary>
		public virtual void Clear()
		{
			if (Count > 0) {
				OnClearing("Clearing the list");
				// Items are removed from the end so that the indices still to be visited stay
				// valid. Each removal raises its own notification between OnClearing and
				// OnCleared.
				for (int i = Count - 1; i >= 0; i--) {
					RemoveAt(i);
				}
				OnCleared();
			}
		}

		/// <summary>
		/// Raises an event when clearing the collection.
		/// </summary>
		protected virtual void OnClearing(string reason)
		{
		}

		/// <summary>
		/// Occurs when the collection was cleared.
		/// </summary>
		protected virtual void OnCleared()
		{
		}

		/// <summary>
		/// Adds a handler of the list change.
		/// </summary>
		public void AddListChangedHandler (RecordEventHandler handler)
		{
			// A lock-free add: the handler is re-applied to the latest delegate until no other
			// thread changed the field in between.
			RecordEventHandler temp = listChanged;
			RecordEventHandler prev;
			do {
				prev = temp;
				RecordEventHandler next = prev + handler;
				temp = System.Threading.Interlocked.CompareExchange (ref listChanged, next, prev);
			} while (!ReferenceEquals(temp, prev));
		}

		/// <summary>
		/// Removes a handler of the list change.
		/// </summary>
		public void RemoveListChangedHandler (RecordEventHandler handler)
		{
			RecordEventHandler temp = listChanged;
			RecordEventHandler prev;
			do {
				prev = temp;
				RecordEventHandler next = prev - handler;
				temp = System.Threading.Interlocked.CompareExchange (ref listChanged, next, prev);
			} while (!ReferenceEquals(temp, prev));
		}

		/// <summary>
		/// Raises the event when the list changes.
		/// </summary>
		protected virtual void RaiseListChanged(IRecordNotifier parameter, int oldIndex, int newIndex)
		{
			// A handler removed on another thread between the null check and the call can leave
			// the field null.
			if (listChanged != null) {
				listChanged(this, CreateChangedArgs(parameter, oldIndex, newIndex));
			}
		}

		/// <summary>
		/// Creates the arguments of the list change event.
		/// </summary>
		protected virtual RangeEventArgs CreateChangedArgs(IRecordNotifier parameter, int oldIndex, int newIndex)
		{
			return new RangeEventArgs(parameter, oldIndex, newIndex);
		}

	}
}
