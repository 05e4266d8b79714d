/*
 * Keeps a list of BoundItem wrappers in step with a source IShapeCollection, and collects local
 * edits that can later be written back or discarded. AddRange attaches a source: it clears the
 * list, creates one bound item per source item and subscribes to the source's insert, remove and
 * move events, which are then replayed on the list. A suspend counter decides whether a change
 * counts as a local edit. The updating flag is set only by changes made while the count is zero,
 * that is, while a source is hooked and no mirroring step runs. WriteBackToSource pushes the edits
 * to the source and Reload rebuilds the list from it; both clear the flag.
 */
using System;
using System.Collections;
using Abstractions;
using App.Graphing;
using Flows;

namespace App.Graphing
{
	// Creates the items of a bound list.
	public class BoundItemFactory : ItemHolder
    {
		/// <summary>
		/// Returns a new BoundItem on each call; BoundList casts every item it inserts to
		/// BoundItem.
		/// </summary>
		public override IAnimatable GetItem () {
			return new BoundItem ();
		}
    }
}

namespace Flows
{
	// A list whose items mirror the items of a source collection.
	public class BoundList : ObservableList {
		protected BoundItemFactory BoundItemFactory;
		private IShapeCollection source;
		private event EventHandler detaching;
		private event EventHandler attached;
		/// <summary>
		/// Set by an edit to the list or to one of its bound items made while the count is zero,
		/// and cleared by a write-back or reload. The source handlers throw while it is set.
		/// </summary>
		private bool updating;
		private event EventHandler changed;

		public BoundList () : this (new BoundItemFactory ()) {
		}

		/// <summary>
		/// Starts at 1, so nothing counts as an edit until HookSource lowers it to 0; UnhookSource
		/// raises it again.
		/// </summary>
		private int suspendCount = 1;

		public BoundList (BoundItemFactory factory) : base (factory) {
			BoundItemFactory = factory;
		}

		public IShapeCollection GetSource () {
			return source;
		}

		/// <summary>
		/// Replaces the bound source instead of appending to it. Null detaches and leaves the list
		/// empty, and the current source does nothing.
		/// </summary>
		public new void AddRange (IShapeCollection value) {
			if (source != value) {
				OnDetaching (EventArgs.Empty);
				source = value;
				OnAttached (EventArgs.Empty);
			}
		}

		public void AddDetaching (EventHandler handler) {
			detaching += handler;
		}

		public void RemoveDetaching (EventHandler handler) {
			detaching -= handler;
		}

		public void AddAttached (EventHandler handler) {
			attached += handler;
		}

		public void RemoveAttached (EventHandler handler) {
			attached -= handler;
		}

		protected virtual void OnDetaching (EventArgs e) {
			if (source != null) {
				UnhookSource ();
			}
			// Runs while the count is raised, so removing the old bound items is not taken as an
			// edit.
			Clear ();
			if (detaching != null) {
				detaching (this, e);
			}
		}

		protected virtual void OnAttached (EventArgs e) {
			if (source != null) {
				// The items are added before HookSource lowers the count, so filling the list does
				// not set the flag.
				for (int i = 0; i < source.Count; i++) {
					InsertBoundItem (i, source.GetItemAt (i));
				}
				HookSource ();
			}
			SetUpdating (false);
			if (attached != null) {
				attached (this, e);
			}
		}

		public void Reload () {
			// Acts only when edits are pending; the extra suspend keeps the rebuild from setting
			// the flag again.
			if (updating) {
				SuspendUpdate ();
				Clear ();
				if (source != null) {
					for (int i = 0; i < source.Count; i++) {
						InsertBoundItem (i, source.GetItemAt (i));
					}
				}
				ResumeUpdate ();
				SetUpdating (false);
			}
		}

		public void WriteBackToSource () {
			if (updating && source != null) {
				// Unhooked first, because the source changes below would otherwise reach the
				// source handlers, which throw while the flag is set.
				UnhookSource ();
				IList kept = new ArrayList ();
				for (int i = 0; i < Count; i++) {
					BoundItem item = (BoundItem)GetItemAt (i);
					if (item.GetItem () != null) {
						kept.Add (item.GetItem ());
					}
				}
				// Drops the source items that no bound item refers to, walking backwards so the
				// indices still to visit stay valid.
				for (int i = source.Count - 1; i >= 0; i--) {
					IAnimatable item = source.GetItemAt (i);
					if (!kept.Contains (item)) {
						source.RemoveAt (i);
					}
				}
				// Works in list order: an unbound item gets a new source item, and a bound one
				// pushes its values and is moved to the same index. After step i, the first i+1
				// source items therefore match the list.
				for (int i = 0; i < Count; i++) {
					BoundItem item = (BoundItem)GetItemAt (i);
					if (item.GetItem () == null) {
						CreateSourceItem (i, item);
					} else {
						SyncSourceItem (i, item);
					}
				}
				HookSource ();
				SetUpdating (false);
			}
		}

		private void CreateSourceItem (int index, BoundItem item) {
			// The new item takes the bound item's values, and the bound item is then bound to it,
			// so its later changes are tracked.
			IAnimatable created = source.GetItemFactory ().GetItem ();
			created.SetActive (item.GetActive ());
			created.SetFirstValue (item.GetFirstValue ());
			created.SetSecondValue (item.GetSecondValue ());
			item.LoadFrom (created);
			source.InsertItem (index, created);
		}

		private void SyncSourceItem (int index, BoundItem item) {
			item.PushToItem ();
			IAnimatable bound = item.GetItem ();
			int current = source.IndexOfItem (bound);
			if (current != index) {
				source.MoveItem (current, index);
			}
		}

		private void HookSource () {
			source.AddItemInserted (OnSourceItemInserted);
			source.AddItemRemoved (OnSourceItemRemoved);
			source.AddItemMoved (OnSourceItemMoved);
			ResumeUpdate ();
		}

		private void UnhookSource () {
			source.RemoveItemInserted (OnSourceItemInserted);
			source.RemoveItemRemoved (OnSourceItemRemoved);
			source.RemoveItemMoved (OnSourceItemMoved);
			SuspendUpdate ();
		}

		private void OnSourceItemInserted (object sender, ItemIndexEventArgs e) {
			// Mirrors the source insert under a suspend, so it is not taken as a local edit.
			if (!updating) {
				SuspendUpdate ();
				// e.GetItem () gives the index because ItemIndexEventArgs hides the base GetItem;
				// the cast to ItemChangedArgs reaches the item itself.
				InsertBoundItem (e.GetItem (), ((ItemChangedArgs)e).GetItem ());
				ResumeUpdate ();
			} else {
				throw new InvalidOperationException ();
			}
		}

		private void OnSourceItemRemoved (object sender, ItemIndexEventArgs e) {
			if (!updating) {
				SuspendUpdate ();
				RemoveAt (e.GetItem ());
				ResumeUpdate ();
			} else {
				throw new InvalidOperationException ();
			}
		}

		private void OnSourceItemMoved (object sender, ItemMoveEventArgs e) {
			if (!updating) {
				SuspendUpdate ();
				MoveItem (e.GetItem (), e.GetNewIndex ());
				ResumeUpdate ();
			} else {
				throw new InvalidOperationException ();
			}
		}

		protected override void OnItemInserted (ItemIndexEventArgs e) {
			// Every inserted item is cast to BoundItem, so any other type throws
			// InvalidCastException.
			HookItem ((BoundItem)((ItemChangedArgs)e).GetItem ());
			base.OnItemInserted (e);
			CompleteUpdate ();
		}

		protected override void OnItemRemoved (ItemIndexEventArgs e) {
			// LoadFrom (null) unbinds the removed wrapper, so it stops following its source item.
			UnhookItem ((BoundItem)((ItemChangedArgs)e).GetItem ());
			base.OnItemRemoved (e);
			CompleteUpdate ();
		}

		protected override void OnItemMoved (ItemMoveEventArgs e) {
			base.OnItemMoved (e);
			CompleteUpdate ();
		}

		private void HookItem (BoundItem item) {
			item.AddChanged (OnItemChanged);
			item.AddAttached (OnItemAttached);
		}

		private void UnhookItem (BoundItem item) {
			item.RemoveChanged (OnItemChanged);
			item.RemoveAttached (OnItemAttached);
			item.LoadFrom (null);
		}

		private void OnItemChanged (object sender, EventArgs e) {
			// The item raises changed on every flip of its flag; only the flip to updating marks
			// the list.
			if (((BoundItem)sender).IsUpdating ()) {
				CompleteUpdate ();
			}
		}

		private void OnItemAttached (object sender, EventArgs e) {
			CompleteUpdate ();
		}

		protected void InsertBoundItem (int index, IAnimatable value) {
			BoundItem item = (BoundItem)BoundItemFactory.GetItem ();
			item.LoadFrom (value);
			InsertItem (index, item);
		}

		public bool IsUpdating () {
			return updating;
		}

		/// <summary>
		/// True when the count is zero, which is the state in which CompleteUpdate sets the flag.
		/// </summary>
		protected bool IsSuspended () {
			return suspendCount == 0;
		}

		public void AddChanged (EventHandler handler) {
			changed += handler;
		}

		public void RemoveChanged (EventHandler handler) {
			changed -= handler;
		}

		protected virtual void OnChanged (EventArgs e) {
			if (changed != null) {
				changed (this, e);
			}
		}

		protected void SetUpdating (bool value) {
			if (updating != value) {
				updating = value;
				OnChanged (EventArgs.Empty);
			}
		}

		protected void CompleteUpdate () {
			if (suspendCount == 0) {
				SetUpdating (true);
			}
		}

		protected void ResumeUpdate () {
			suspendCount--;
		}

		protected void SuspendUpdate () {
			suspendCount++;
		}
	}
}
