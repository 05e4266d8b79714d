/*
 * Holds an ordered list of IAnimatable items and raises inserted, removed and moved events. Each
 * change goes through InsertItem, RemoveAt or MoveItem, which update the list, log an undoable
 * command when a history is set and recording, and then notify listeners. Clear and AddRange are
 * built from these and add log messages around them. Undo and redo replay the same methods with
 * the history suspended. BoundItem wraps one source item, mirrors its values and tracks local
 * edits with a suspend counter and an updating flag.
 */
using System;
using System.Collections;
using Abstractions;
using App.Graphing;
using App.Layout;
using Arcs;

namespace App.Graphing
{
    public partial class ObservableList : IShapeCollection, ICollection, IEnumerable
    {
        /// <summary>
        /// AddRange uses it to build every copied item.
        /// </summary>
        protected readonly ItemHolder ItemFactory = null;
        private System.Collections.IList items = new System.Collections.ArrayList ();

        private event ApplyHandler itemInserted;
        private event ApplyHandler itemRemoved;
        private event NotifyHandler itemMoved;

        public ObservableList (ItemHolder factory) {
            history = null;
            ItemFactory = factory;
        }

        public ItemHolder GetItemFactory() {
            return ItemFactory;
        }

        public bool IsSynchronized {
            get {
                return false;
            }
        }

        public object SyncRoot {
            get {
                return items.SyncRoot;
            }
        }

        public int Count {
            get {
                return items.Count;
            }
        }

        public IAnimatable GetItemAt (int index) {
			return (IAnimatable)items [index];
        }

        public bool ContainsItem (IAnimatable item) {
            return items.Contains (item);
        }

        public int IndexOfItem (IAnimatable item) {
            return items.IndexOf (item);
        }

        public void CopyTo (Array array, int index) {
            items.CopyTo (array, index);
        }

        public System.Collections.IEnumerator GetEnumerator () {
            return items.GetEnumerator ();
        }

        public void AddItemInserted (ApplyHandler handler)
        {
			itemInserted += handler;
		}
			
        public void RemoveItemInserted (ApplyHandler handler)
        {
			itemInserted -= handler;
		}
			
        public void AddItemRemoved (ApplyHandler handler)
        {
			itemRemoved += handler;
		}
			
        public void RemoveItemRemoved (ApplyHandler handler)
        {
			itemRemoved -= handler;
		}
			
        public void AddItemMoved (NotifyHandler handler)
        {
			itemMoved += handler;
		}
			
        public void RemoveItemMoved (NotifyHandler handler)
        {
			itemMoved -= handler;
		}

        protected virtual void OnItemInserted (ItemIndexEventArgs e) {
			if (itemInserted != null) {
				itemInserted (this, e);
			}
		}

        protected virtual void OnItemRemoved (ItemIndexEventArgs e) {
			if (itemRemoved != null) {
				itemRemoved (this, e);
			}
		}

        protected virtual void OnItemMoved (ItemMoveEventArgs e) {
			if (itemMoved != null) {
				itemMoved (this, e);
			}
		}

        public int AddItem (IAnimatable item) {
			int i = items.Count;
			InsertItem (i, item);
			return i;
		}

        public void InsertItem (int index, IAnimatable item) {
			// The event data is built before the insert, and RemoveAt captures the item before
			// removing it, so the data holds the item and the index it had at that moment.
			ItemIndexEventArgs z = new ItemIndexEventArgs (item, index);
			items.Insert (index, item);
			LogInsert (z);
			OnItemInserted (z);
		}

        public void RemoveItem (IAnimatable item) {
			int i = IndexOfItem (item);
			if (i >= 0) {
				RemoveAt (i);
			}
		}

        public void RemoveAt (int index) {
			ItemIndexEventArgs z = new ItemIndexEventArgs (GetItemAt (index), index);
			items.RemoveAt (index);
			LogRemove (z);
			OnItemRemoved (z);
		}

        public void Clear () {
			OnClearing (System.EventArgs.Empty);
			// Removes from the end so the remaining indices stay valid; each removal logs and
			// raises its own event between the Clearing message and the reset notice.
			for (int i = Count - 1; i >= 0; i--) {
				RemoveAt (i);
			}
			OnCleared (System.EventArgs.Empty);
		}

        /// <summary>
        /// Shifts the items between the two indices by one and places the moved item in the gap:
        /// moving index 1 to 3 in A, B, C, D gives A, C, D, B. Equal indices change nothing but
        /// still log and raise the event.
        /// </summary>
        public void MoveItem (int oldIndex, int newIndex) {
			ItemMoveEventArgs z = new ItemMoveEventArgs (GetItemAt (oldIndex), oldIndex, newIndex);
			if (oldIndex < newIndex) {
				// Move item down.
				for (int i = oldIndex; i < newIndex; i++) {
					items [i] = items [i + 1];
				}
				// The cast calls the base GetItem, which gives the moved item; z.GetItem () would
				// give the old index.
				items [newIndex] = ((ItemChangedArgs)z).GetItem ();
			} else if (oldIndex > newIndex) {
				// move item up.
				for (int i = oldIndex; i > newIndex; i--) {
					items [i] = items [i - 1];
				}
				items [newIndex] = ((ItemChangedArgs)z).GetItem ();
			}
			LogMove (z);
			OnItemMoved (z);
		}

        /// <summary>
        /// Appends copies, not the given items: each copy comes from ItemFactory and takes the
        /// active flag and both values.
        /// </summary>
        public void AddRange (IShapeCollection collection)
        {
			OnImporting (System.EventArgs.Empty);
			foreach (IAnimatable i in collection) {
				IAnimatable temp = ItemFactory.GetItem ();
				temp.SetActive (i.GetActive ());
				temp.SetFirstValue (i.GetFirstValue ());
				temp.SetSecondValue (i.GetSecondValue ());
				AddItem (temp);
			}
			OnImported (System.EventArgs.Empty);
		}

		private void OnImporting (System.EventArgs e)
		{
			if (history != null && history.IsRecording ()) {
				history.Record (new LogMessage ("Importing"));
			}
		}

		private void OnImported (System.EventArgs e)
		{
			if (history != null && history.IsRecording ()) {
				history.Record (new ResetNotice ());
			}
		}

		private void OnClearing (System.EventArgs e)
		{
			if (history != null && history.IsRecording ()) {
				history.Record (new LogMessage ("Clearing"));
			}
		}

		private void OnCleared (System.EventArgs e)
		{
			if (history != null && history.IsRecording ()) {
				history.Record (new ResetNotice ());
			}
		}

		private void LogInsert (ItemIndexEventArgs e)
		{
			if (history != null && history.IsRecording ()) {
				history.Record (new InsertAction (this, ((ItemChangedArgs)e).GetItem (), e.GetItem ()));
			}
		}

		private void LogRemove (ItemIndexEventArgs e)
		{
			if (history != null && history.IsRecording ()) {
				history.Record (new RemoveAction (this, ((ItemChangedArgs)e).GetItem (), e.GetItem ()));
			}
		}

		private void LogMove (ItemMoveEventArgs e)
		{
			if (history != null && history.IsRecording ()) {
				history.Record (new MoveAction (this, ((ItemChangedArgs)e).GetItem (), e.GetItem (), e.GetNewIndex ()));
			}
		}

		/// <summary>
		/// Undo removes at the recorded index and redo inserts again, so both need the list to be
		/// as it was right after the original change.
		/// </summary>
		private class InsertAction : UndoableCommand {
			private ObservableList owner = null;
			private IAnimatable item = null;
			private int index = 0;

			public InsertAction (ObservableList owner, IAnimatable item, int index) {
				this.owner = owner;
				this.item = item;
				this.index = index;
			}

			public override void Undo () {
				base.Undo ();
				// The history is suspended so the replayed change is not recorded as a new action.
				owner.history.Suspend ();
				owner.RemoveAt (index);
				owner.history.Resume ();
			}

			public override void Redo () {
				base.Redo ();
				owner.history.Suspend ();
				owner.InsertItem (index, item);
				owner.history.Resume ();
			}
		}

		private class RemoveAction : UndoableCommand {
			private ObservableList owner = null;
			private IAnimatable item = null;
			private int index = 0;

			public RemoveAction (ObservableList owner, IAnimatable item, int index) {
				this.owner = owner;
				this.item = item;
				this.index = index;
			}

			public override void Undo () {
				base.Undo ();
				owner.history.Suspend ();
				owner.InsertItem (index, item);
				owner.history.Resume ();
			}

			public override void Redo () {
				base.Redo ();
				owner.history.Suspend ();
				owner.RemoveAt (index);
				owner.history.Resume ();
			}
		}

		private class MoveAction : UndoableCommand {
			private ObservableList owner = null;
			private IAnimatable item = null;
			private int oldIndex = 0;
			private int newIndex = 0;

			public MoveAction (ObservableList owner, IAnimatable item, int oldIndex, int newIndex) {
				this.owner = owner;
				this.item = item;
				this.oldIndex = oldIndex;
				this.newIndex = newIndex;
			}

			public override void Undo () {
				base.Undo ();
				owner.history.Suspend ();
				owner.MoveItem (newIndex, oldIndex);
				owner.history.Resume ();
			}

			public override void Redo () {
				base.Redo ();
				owner.history.Suspend ();
				owner.MoveItem (oldIndex, newIndex);
				owner.history.Resume ();
			}
		}
	}
}

namespace Flows
{
	/// <summary>
	/// Mirrors one source item's active flag and two values. A local change sets the updating flag
	/// until PushToItem writes it back or PullFromItem discards it.
	/// </summary>
	public class BoundItem : ObservableShape {
		private IAnimatable item = null;
		
		public IAnimatable GetItem () {
			return item;
		}
		
		/// <summary>
		/// Rebinds only to a different item. The old item is unhooked and the values reset to
		/// active true and NaN, and then the new item's values are copied and it is hooked; null
		/// leaves the wrapper unbound.
		/// </summary>
		public new void LoadFrom (IAnimatable value) {
			if (item != value) {
				OnActiveChanging (System.EventArgs.Empty);
				item = value;
				OnFirstValueChanging (System.EventArgs.Empty);
			}
		}

		private event System.EventHandler detaching;
		private event System.EventHandler attached;
		private bool updating = false;
		private event System.EventHandler changed;

		public void AddDetaching (System.EventHandler handler) {
			detaching += handler;
		}
		public void RemoveDetaching (System.EventHandler handler) {
			detaching -= handler;
		}

		public void AddAttached (System.EventHandler handler)
		{
			attached += handler;
		}
		public void RemoveAttached (System.EventHandler handler)
		{
			attached -= handler;
		}

		protected new virtual void OnActiveChanging (System.EventArgs e) {
			if (item != null) {
				UnhookItem ();
				SetActive (true);
				SetFirstValue (double.NaN);
				SetSecondValue (double.NaN);
			}
			if (detaching != null) {
				detaching (this, e);
			}
		}

		protected new virtual void OnFirstValueChanging (System.EventArgs e) {
			// The values are copied before HookItem lowers the count, so the copy is not taken as
			// an edit.
			if (item != null) {
				SetActive (item.GetActive ());
				SetFirstValue (item.GetFirstValue ());
				SetSecondValue (item.GetSecondValue ());
				HookItem ();
			}
			SetIsUpdating (false);
			if (attached != null) {
				attached (this, e);
			}
		}

		private void HookItem () {
			item.AddActiveChangedHandler (OnItemActiveChanged);
			item.AddFirstValueChangedHandler (OnItemFirstValueChanged);
			item.AddSecondValueChangedHandler (OnItemSecondValueChanged);
			ResumeUpdate ();
		}

		private void UnhookItem () {
			item.RemoveActiveChangedHandler (OnItemActiveChanged);
			item.RemoveFirstValueChangedHandler (OnItemFirstValueChanged);
			item.RemoveSecondValueChangedHandler (OnItemSecondValueChanged);
			SuspendUpdate ();
		}

		private void OnItemActiveChanged (object sender, System.EventArgs e) {
			// Copies the source change under a suspend so it is not an edit; this throws while
			// local edits are pending.
			if (!updating) {
				SuspendUpdate ();
				SetActive (item.GetActive ());
				ResumeUpdate ();
			} else {
				throw new System.InvalidOperationException ();
			}
		}

		private void OnItemFirstValueChanged (object sender, System.EventArgs e) {
			if (!updating) {
				SuspendUpdate ();
				SetFirstValue (item.GetFirstValue ());
				ResumeUpdate ();
			} else {
				throw new System.InvalidOperationException ();
			}
		}

		private void OnItemSecondValueChanged (object sender, System.EventArgs e) {
			if (!updating) {
				SuspendUpdate ();
				SetSecondValue (item.GetSecondValue ());
				ResumeUpdate ();
			} else {
				throw new System.InvalidOperationException ();
			}
		}

		/// <summary>
		/// HasUpdateFlag reads the same flag as IsUpdating, so the copy runs whenever the outer
		/// check passes.
		/// </summary>
		public void PullFromItem () {
			if (IsUpdating ()) {
				SuspendUpdate ();
				if (HasUpdateFlag ()) {
					SetActive (item.GetActive ());
					SetFirstValue (item.GetFirstValue ());
					SetSecondValue (item.GetSecondValue ());
				}
				ResumeUpdate ();
				SetIsUpdating (false);
			}
		}

		public void PushToItem () {
			if (IsUpdating ()) {
				// Unhooked while writing so the source item's events do not reach the handlers
				// above, which throw while the flag is set.
				UnhookItem ();
				if (HasUpdateFlag ()) {
					item.SetActive (GetActive ());
					item.SetFirstValue (GetFirstValue ());
					item.SetSecondValue (GetSecondValue ());
				}
				HookItem ();
				SetIsUpdating (false);
			}
		}

		/// <summary>
		/// A value change made while the count is zero, that is a local edit, sets the flag.
		/// </summary>
		protected override void OnActiveChanged (System.EventArgs e) {
			base.OnActiveChanged (e);
			CompleteUpdate ();
		}

		protected override void OnFirstValueChanged (System.EventArgs e) {
			base.OnFirstValueChanged (e);
			CompleteUpdate ();
		}

		protected override void OnSecondValueChanged (System.EventArgs e) {
			base.OnSecondValueChanged (e);
			CompleteUpdate ();
		}

		public bool IsUpdating () {
			return updating;
		}
		protected bool HasUpdateFlag () {
			return updating;
		}
		protected bool IsSuspended () {
			return suspendCount == 0;
		}

		/// <summary>
		/// Starts at 1, so nothing is an edit until an item is hooked.
		/// </summary>
		private int suspendCount = 1;

		public void AddChanged (System.EventHandler handler) {
			changed += handler;
		}
		public void RemoveChanged (System.EventHandler handler) {
			changed -= handler;
		}

		protected virtual void OnChanged (System.EventArgs e) {
			if (changed != null) {
				changed (this, e);
			}
		}

		/// <summary>
		/// Raises changed; SetIsUpdating calls this on each flip of the flag, and BoundList listens
		/// to it.
		/// </summary>
		protected new virtual void OnSecondValueChanging (System.EventArgs e) {
			OnChanged (e);
		}

		protected void SetIsUpdating (bool value) {
			if (updating != value) {
				updating = value;
				OnSecondValueChanging (System.EventArgs.Empty);
			}
		}

		protected void CompleteUpdate () {
			if (suspendCount == 0)
				SetIsUpdating (true);
		}

		protected void ResumeUpdate () {
			suspendCount--;
		}

		protected void SuspendUpdate () {
			suspendCount++;
		}
	}
}
