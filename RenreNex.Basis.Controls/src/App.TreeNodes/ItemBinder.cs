/*
 * Builds one change tracker per item node in the source collection's items view, scoped by the
 * given storage item, and sorts each item's before and after nodes into four batches: connected,
 * disconnected, activated and deactivated. Create runs Build at once, so the trackers and batches
 * are fixed when the binder is returned. ApplyChanges sends the batch notifications that come
 * before the change and calls Finish on each tracker. RefreshItems makes each tracker commit its
 * next node as the overlay. RevertChanges sends each tracker's per-item notifications, then the
 * batch notifications in the reverse order of ApplyChanges.
 */
using System;
using System.IO;
using System.Collections;

using App.Adapters;
using Nodes;
using App.Events;

namespace App.TreeNodes {
	internal class ItemBinder {

		private WrappedCollection source;
		private App.Contexts.StorageItem context;

		/// <summary>
		/// Holds one ChangeTracker per item, in the order of the items view; the three public
		/// methods walk it in that order.
		/// </summary>
		private IList trackers;

		/// <summary>
		/// The four batch lists stay null until AddTo first adds to them, so a batch with no items
		/// sends no notification.
		/// </summary>
		private IList connected;
		private IList disconnected;
		private IList activated;		
		private IList deactivated;

		private ItemBinder(WrappedCollection source,  App.Contexts.StorageItem context) {
			this.source = source;
			this.context = context;
		}

		public WrappedCollection Source() {
			return source;
		}
		
		public App.Contexts.StorageItem Context() {
			return context;
		}

		public static ItemBinder Create(WrappedCollection source,  App.Contexts.StorageItem context) {
			
			ItemBinder binder = new ItemBinder(source, context);
			binder.Build();

			return binder;
		}

		private void Build() {

			// The capacity is the item count, because exactly one tracker is added per item.
			trackers = new ArrayList(source.ItemsView().Count);
			TreeNode previous;
			TreeNode next;
			bool isConnected;
			bool isDisconnected;
			bool isActivated;
			bool isDeactivated;

			foreach (ItemNode node in source.ItemsView()) {

				ChangeTracker tracker = ChangeTracker.Create(node, context);
				trackers.Add(tracker);

				previous = tracker.GetPreviousNode();
				next = tracker.GetNextNode();

				// Example: previous null and next shown gives connected and activated; previous
				// shown and next present but not shown gives only deactivated, because the node
				// exists on both sides.
				isConnected = (previous == null ) && (next != null);
				isDisconnected = (previous != null) && (next == null);
				// Activation is tracked apart from connection: IsShown turning true counts as
				// activated, turning false or losing the node counts as deactivated.
				isActivated = (previous == null || !previous.IsShown()) && (next != null && next.IsShown());
				isDeactivated = (previous != null && previous.IsShown()) && (next == null || !next.IsShown());

				if (isConnected) {
					connected = AddTo(connected, next);
				}

				if (isDisconnected) {
					disconnected = AddTo(disconnected, previous);
				}

				if (isActivated) {
					activated = AddTo(activated, next);
				}

				if (isDeactivated) {
					deactivated = AddTo(deactivated, previous);
				}
			}			
		}

		/// <summary>
		/// Creates the list on first use and returns it, so callers must store the result back into
		/// the field.
		/// </summary>
		private static IList AddTo(IList list, TreeNode node) {

			if (list == null) {
				list = new ArrayList();
				list.Add(node);
			} else {
				list.Add(node);
			}

			return list;
		}

		public void ApplyChanges() {

			if (connected != null) {
				source.RelayItemsChanging(connected);
				source.SourceState().RaiseItemsSetting(connected);
			}

			if (disconnected != null) {
				source.RelayItemsMoving(disconnected);
				source.SourceState().RaiseItemsReplacing(disconnected);
			}

			if (activated != null) {
				source.RelayItemsSetting(activated);
				source.SourceState().RaiseItemsChanging(activated);
			}

			if (deactivated != null) {
				source.RelayItemsReplacing(deactivated);
				source.SourceState().RaiseItemsMoving(deactivated);
			}

			// Runs after all four batches have been sent.
			foreach (ChangeTracker tracker in trackers) {
				tracker.Finish();
			}
		}

		public void RefreshItems() {
			foreach (ChangeTracker tracker in trackers) {
				tracker.Commit();
			}
		}

		/// <summary>
		/// Within each batch the SourceState event comes before the relay call, the reverse of
		/// ApplyChanges, where the relay call comes first.
		/// </summary>
		public void RevertChanges() {

			foreach (ChangeTracker tracker in trackers) {
				tracker.Revert();
			}

			if (deactivated != null) {
				source.SourceState().RaiseItemsMoved(deactivated);
				source.RelayItemsReplaced(deactivated);
			}

			if (activated != null) {
				source.SourceState().RaiseItemsChanged(activated);
				source.RelayItemsSet(activated);				
			}

			if (disconnected != null) {
				source.SourceState().RaiseItemsReplaced(disconnected);
				source.RelayItemsMoved(disconnected);
			}

			if (connected != null) {
				source.SourceState().RaiseItemsSet(connected);
				source.RelayItemsChanged(connected);
			}
		}
	}
}
