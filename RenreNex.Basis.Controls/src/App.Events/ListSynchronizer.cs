using System;
using System.Collections;

using App.Contexts;
using Nodes;

namespace App.Events
{
	/// <summary>
	/// Applies and reverts the changes of the items of a model adapter.
	/// </summary>
	class ListSynchronizer
	{
		private ModelAdapter target;
		private StorageItem context;

		IList trackers;

		IList appearedElements, disappearedElements, expandedElements, collapsedElements;

		private ListSynchronizer(ModelAdapter target, StorageItem context)
		{
			this.target = target;
			this.context = context;
		}

		/// <summary>
		/// The adapter whose items are synchronized.
		/// </summary>
		public ModelAdapter Target()
		{
			return this.target;
		}

		/// <summary>
		/// The context used to track the changes of the items.
		/// </summary>
		public StorageItem Context()
		{
			return this.context;
		}

		/// <summary>
		/// Creates a new synchronizer and collects the changes of the items.
		/// </summary>
		public static ListSynchronizer Create(ModelAdapter target, StorageItem context)
		{
			ListSynchronizer synchronizer = new ListSynchronizer(target, context);
			synchronizer.Initialize();
			return synchronizer;
		}

		private void Initialize()
		{
			trackers = new ArrayList(target.ItemList().Count);

			foreach (WrappedCollection item in target.ItemList())
			{
				ChangeTracker tracker = ChangeTracker.Create(item, context);
				trackers.Add(tracker);

				ModelElement original = tracker.GetOriginal();
				ModelElement updated = tracker.GetUpdated();
				// A null element means the item has none on that side; the four flags are checked
				// independently, so one item can land in several lists.
				bool appeared = ((original == null) && (updated != null));
				bool disappeared = ((original != null) && (updated == null));
				// An element that appears already expanded counts as both appeared and expanded,
				// and one that disappears while expanded counts as collapsed.
				bool expanded = ((original == null) || !original.IsExpanded()) && ((updated != null) && updated.IsExpanded());
				bool collapsed = (original != null) && original.IsExpanded() && ((updated == null) || !updated.IsExpanded());

				if (appeared)
				{
					appearedElements = AppendTo(appearedElements, updated);
				}

				if (disappeared)
				{
					disappearedElements = AppendTo(disappearedElements, original);
				}

				if (expanded)
				{
					expandedElements = AppendTo(expandedElements, updated);
				}

				if (collapsed)
				{
					collapsedElements = AppendTo(collapsedElements, original);
				}
			}
		}

		/// <summary>
		/// Lists stay null until their first element, which lets Apply and Revert skip relays for
		/// kinds with no changes.
		/// </summary>
		private static IList AppendTo(IList list, ModelElement element)
		{
			if (list == null)
			{
				list = new ArrayList();
				list.Add(element);
			}
			else
			{
				list.Add(element);
			}

			return list;
		}

		/// <summary>
		/// Applies the collected changes to the adapter.
		/// </summary>
		public void Apply()
		{
			// The relays run before the trackers detach, so detaching cannot affect what the
			// adapter is told.
			if (appearedElements != null)
			{
				target.RaisePairsChanging(appearedElements);
			}

			if (disappearedElements != null)
			{
				target.RaisePairsMoving(disappearedElements);
			}

			if (expandedElements != null)
			{
				target.RaisePairsSetting(expandedElements);
			}

			if (collapsedElements != null)
			{
				target.RaisePairsReplacing(collapsedElements);
			}

			foreach (ChangeTracker tracker in trackers)
			{
				tracker.Detach();
			}
		}

		/// <summary>
		/// Commits the changes of every item.
		/// </summary>
		public void Activate()
		{
			foreach (ChangeTracker tracker in trackers)
			{
				tracker.Commit();
			}
		}

		/// <summary>
		/// Reverts the collected changes in the reverse order.
		/// </summary>
		public void Revert()
		{
			// Trackers apply before any relay, and the relays run in the opposite order to Apply:
			// collapsed, expanded, disappeared, then appeared.
			foreach (ChangeTracker tracker in trackers)
			{
				tracker.Apply();
			}

			// Each call here is the completing counterpart of a call in Apply, for example
			// Replacing then Replaced for collapsed elements.
			if (collapsedElements != null)
			{
				target.RaisePairsReplaced(collapsedElements);
			}

			if (expandedElements != null)
			{
				target.RaisePairsSet(expandedElements);
			}

			if (disappearedElements != null)
			{
				target.RaisePairsMoved(disappearedElements);
			}

			if (appearedElements != null)
			{
				target.RaisePairsChanged(appearedElements);
			}
		}
	}
}
