/*
 * Keeps records ordered by their Owner() name. Each inserted record gets ReorderItem as a
 * name-change handler so a renamed record moves to its new place. Each removal drops that handler
 * and raises the removed event.
 */
using System;
using System.Collections;
using Adapters;
using App.Contexts;
using App.Events;

namespace App.Rules
{
	public class SortedObservableList :
		ListBase,
		IBatchHandler,
		IRecordIndex,
		ICollection,
		IEnumerable
	{
		// Insert and remove operations keep the list sorted.

		public virtual int InsertSorted(IRecordNotifier parameter)
		{
			int index = base.IndexOf (parameter.Owner());
			if (index < 0) {
				// A missing name comes back as the complement of its insert position, e.g. ~(-3) =
				// 2.
				index = ~index;
			}
			parameter.AddNoteChanged(new RecordFilterHandler(ReorderItem));
			base.InsertItem (index, parameter);
			RaiseItemAdded (parameter, index);
			return index;
		}

		/// <summary>
		/// The index is not checked, so the caller must pick one that keeps names sorted.
		/// </summary>
		protected new virtual void InsertItem(int index, IRecordNotifier parameter)
		{
			parameter.AddNoteChanged(new RecordFilterHandler(ReorderItem));
			base.InsertItem (index, parameter);
			RaiseItemAdded (parameter, index);
		}

		public virtual void RemoveItem(IRecordNotifier parameter)
		{
			int index = IndexOfState(parameter);
			if (index >= 0) {
				parameter.RemoveNoteChanged(new RecordFilterHandler(ReorderItem));
				base.DeleteItemAt (index);
				RaiseItemRemoved (parameter, index);
			}
		}

		public virtual void RemoveAt (int index)
		{
			IRecordNotifier parameter = GetIndexed(index);
			parameter.RemoveNoteChanged(new RecordFilterHandler(ReorderItem));
			base.DeleteItemAt (index);
			RaiseItemRemoved (parameter, index);
		}

		public virtual void Clear ()
		{
			if (Count > 0) {
				OnClearing("Clearing the list");
				// Going from the end keeps each remaining index valid.
				for (int i = Count - 1; i >= 0; i--) {
					RemoveAt(i);
				}
				OnCleared();
			}
		}

		protected virtual void OnClearing (string reason)
		{
		}

		protected virtual void OnCleared ()
		{
		}

	}
}
