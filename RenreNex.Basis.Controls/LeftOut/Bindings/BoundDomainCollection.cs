using System;

using Domains;
using Lists;
using ListNotifications;
using ObservableLists;

namespace Bindings
{
	/// <summary>
	/// Provides data for the ListCleared event of a subdomain collection.
	/// </summary>
	public class DomainNotification: ListClearedArgs
	{
		/// <summary>
		/// Return a subdomain.
		/// </summary>
		public VSDomain Domain
		{
			get { return (VSDomain)Item; }
		}
	}

	/// <summary>
	/// A list of bound items that mirrors a collection of subdomains.
	/// </summary>
	public partial class BoundDomainCollection: ObservableList
	{
		/// <summary>
		/// Create a new bound collection.
		/// </summary>
		public BoundDomainCollection()
		{
			marker = new object();
			// Tracking begins suspended; the first Attach brings the count down to zero.
			suspendCount = 1;
		}

		/// <summary>
		/// Get a bound item at the specified index.
		/// </summary>
		public new BoundDomain this[int index]
		{
			get { return (BoundDomain)base[index]; }
		}

		/// <summary>
		/// Get or set the collection of subdomains.
		/// </summary>
		public DomainCollection Collection
		{
			get { return collection; }
			set {
				if (collection != value) {
					// Clearing detaches from the old collection before the field changes, since
					// Detach removes handlers from the collection the field currently holds.
					OnCleared(EventArgs.Empty);
					collection = value;
					OnPopulated(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the bound items are cleared.
		/// </summary>
		public event EventHandler Cleared;

		/// <summary>
		/// Occurs when the bound items are populated.
		/// </summary>
		public event EventHandler Populated;

		/// <summary>
		/// Occurs when the updating state changes.
		/// </summary>
		public event EventHandler ListChanged;

		/// <summary>
		/// Raises the Cleared event.
		/// </summary>
		protected virtual void OnCleared(EventArgs e)
		{
			if (collection != null) {
				Detach();
				owner = null;
			}
			base.Clear();
			if (Cleared != null) {
				Cleared(this, e);
			}
		}

		/// <summary>
		/// Raises the Populated event.
		/// </summary>
		protected virtual void OnPopulated(EventArgs e)
		{
			if (collection != null) {
				for (int i = 0; i < collection.Count; i++) {
					InsertItem(i, collection[i].Name, collection[i]);
				}
				Attach();
				owner = collection.Owner;
			}
			SetUpdating(false);
			if (Populated != null) {
				Populated(this, e);
			}
		}

		/// <summary>
		/// Rebuild the bound items from the subdomains.
		/// </summary>
		public void Rebuild()
		{
			if (updating) {
				Suspend();
				base.Clear();
				if (collection != null) {
					for (int i = 0; i < collection.Count; i++) {
						InsertItem(i, collection[i].Name, collection[i]);
					}
				}
				EndSuspend();
				SetUpdating(false);
			}
		}

		/// <summary>
		/// Apply the bound items back to the subdomains.
		/// </summary>
		public void Synchronize()
		{
			// The pass runs in three stages: mark the domains still bound, remove the unmarked
			// ones, then insert or apply each bound item in order.
			if (updating && collection != null) {
				Detach();
				for (int i = 0; i < Count; i++) {
					BoundDomain item = this[i];
					if (item.Domain != null) {
						((ISynchronizable)item.Domain).Marks.Add(marker, marker);
					}
				}
				// The loop runs backwards so that removing a domain does not shift the indexes
				// still to be visited.
				for (int i = collection.Count - 1; i >= 0; i--) {
					VSDomain domain = collection[i];
					if (((ISynchronizable)domain).Marks.Contains(marker)) {
						((ISynchronizable)domain).Marks.Remove(marker);
					} else {
						RemoveDomain(i);
					}
				}
				for (int i = 0; i < Count; i++) {
					BoundDomain item = this[i];
					if (item.Domain == null) {
						// A bound item with no domain is new and gets a domain created at this
						// position.
						InsertDomain(i, item);
					} else {
						ApplyItem(i, item);
					}
				}
				Attach();
				SetUpdating(false);
			}
		}

		private void ApplyItem(int index, BoundDomain item)
		{
			VSDomain domain = item.Domain;
			((ISynchronizable)domain).Rename(item.Name);
			DomainView view = item.View;
			if (view != null) {
				// The view's state is stored into the domain's diagram before the view is
				// released.
				DomainView.Store(view, domain.Diagram);
				item.View = null;
				view.Dispose();
			}
			int oldIndex = collection.IndexOf(domain);
			// After the earlier stages, the domain is moved so the collection order matches the
			// bound order.
			if (oldIndex != index) {
				((ObservableList)collection).Move(oldIndex, index);
			}
		}

		private void RemoveDomain(int index)
		{
			collection[index].Clear();
			collection.RemoveAt(index);
		}

		private void Attach()
		{
			collection.ListSorted += OnCollectionItemRenamed;
			collection.ItemRemoved += OnCollectionItemRemoved;
			collection.ItemInserted += OnCollectionItemInserted;
			collection.ItemChanging += OnCollectionItemChanging;
			// Each Attach undoes the Suspend made by a matching Detach, so the two must always be
			// called in pairs.
			EndSuspend();
		}

		private void Detach()
		{
			collection.ListSorted -= OnCollectionItemRenamed;
			collection.ItemRemoved -= OnCollectionItemRemoved;
			collection.ItemInserted -= OnCollectionItemInserted;
			collection.ItemChanging -= OnCollectionItemChanging;
			Suspend();
		}

		private void OnCollectionItemRenamed(object sender, DomainChangeArgs e)
		{
			if (updating) {
				// A pending local edit means the bound list no longer matches the collection, so
				// an outside change at this point is refused.
				throw new InvalidOperationException();
			}
			BoundDomain item = this[e.Index];
			// Suspending stops this local change from marking the list as updating.
			Suspend();
			((ISynchronizable)item).Rename(e.Name);
			EndSuspend();
		}

		private void OnCollectionItemRemoved(object sender, DomainRemovedArgs e)
		{
			if (updating) {
				throw new InvalidOperationException();
			}
			Suspend();
			// Both the index and the count come from the collection's removal, so the bound list
			// has to be in step with the collection.
			base.RemoveRange(e.Index, e.Count);
			EndSuspend();
		}

		private void OnCollectionItemInserted(object sender, DomainInsertedArgs e)
		{
			if (updating) {
				throw new InvalidOperationException();
			}
			Suspend();
			InsertItem(e.Index, e.Domain.Name, e.Domain);
			EndSuspend();
		}

		private void OnCollectionItemChanging(object sender, DomainInsertedArgs e)
		{
			if (updating) {
				throw new InvalidOperationException();
			}
			// Reading the indexer throws when the index is out of range, before the suspend count
			// changes.
			_ = this[e.Index];
			Suspend();
			base.RemoveAt(e.Index);
			EndSuspend();
		}

		/// <summary>
		/// Marks the bound items as changed after a removal.
		/// </summary>
		protected override void OnItemRemoved(ItemRemovedArgs e)
		{
			base.OnItemRemoved(e);
			// Only a removal made while tracking is active, with the count at zero, marks the list
			// as changed.
			BeginUpdate();
		}

		/// <summary>
		/// Returns True if the bound items have changed since they were last applied.
		/// </summary>
		public bool IsUpdating
		{
			get { return updating; }
		}

		/// <summary>
		/// Returns True if changes are tracked.
		/// </summary>
		protected bool CanNotify
		{
			get { return suspendCount == 0; }
		}

		/// <summary>
		/// Raises the ListChanged event.
		/// </summary>
		protected virtual void OnUpdatingChanged(EventArgs e)
		{
			if (ListChanged != null) {
				ListChanged(this, e);
			}
		}

		/// <summary>
		/// Set the updating state.
		/// </summary>
		protected void SetUpdating(bool value)
		{
			if (updating != value) {
				updating = value;
				OnUpdatingChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Mark the bound items as changed unless tracking is suspended.
		/// </summary>
		protected void BeginUpdate()
		{
			if (suspendCount == 0) {
				SetUpdating(true);
			}
		}

		/// <summary>
		/// Resume tracking of changes.
		/// </summary>
		protected void EndSuspend()
		{
			// No lower bound is enforced, so unbalanced calls push the count below zero and stop
			// all change tracking.
			suspendCount--;
		}

		/// <summary>
		/// Suspend tracking of changes.
		/// </summary>
		protected void Suspend()
		{
			suspendCount++;
		}

		/// <summary>
		/// Mark the bound items as changed.
		/// </summary>
		public void Activate()
		{
			SetUpdating(true);
		}

		private DomainCollection collection;
		private VSModel owner;
		private readonly object marker;
		private bool updating;
		private int suspendCount;
	}
}
