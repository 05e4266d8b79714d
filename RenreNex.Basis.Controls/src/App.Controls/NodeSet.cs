/*
 * Builds one ModelAdapter for this node set, hands it out through Root, and has every override run
 * its base handler and pass a matching notice on to that adapter. Whether the adapter's
 * CurrentSelection is null decides most relays, and removals clear that selection when it points
 * at a removed item. With no selection, replica add and remove handlers also set or clear each
 * record's active source and raise its refresh. The add and remove handlers for elements, nodes
 * and items relay whatever the selection, sending their -ing notice before the base call and their
 * completed notice after it.
 */
using global::System.Collections;
using global::App.Controls.Base;
using global::App.TreeNodes;
using global::App.Events;
using global::Nodes;
using global::Wrappers;
using global::App.Contexts;

namespace App.Controls;

/// <summary>
/// Relays replica and tracker notices to its child adapter. While a child is selected most notices
/// are held back, and a few are passed through because of overlay or active-source state.
/// </summary>
public abstract class NodeSet : ReplicaTracker
{
	/// <summary>
	/// The adapter is created once and never replaced, and its CurrentSelection is read again on
	/// each notice, so a selection made or cleared between notices changes the very next relay.
	/// </summary>
	protected readonly ModelAdapter children;

	protected NodeSet(IBindingSource source)
		: base(source)
	{
		children = new ModelAdapter(this);
	}

	public override ModelAdapter Root()
	{
		return children;
	}

	/// <summary>
	/// The five Raise overrides share one shape: the base runs first and then at most one
	/// list-level adapter notice follows, so adapter listeners see the state the base left.
	/// </summary>
	protected override void RaiseClosedInternal()
	{
		base.RaiseClosedInternal();
		// List-level notices go out only when the adapter has no current selection.
		if (children.CurrentSelection() == null)
		{
			children.NotifyItemsChanged();
		}
	}

	protected override void RaiseClosed()
	{
		base.RaiseClosed();
		if (children.CurrentSelection() == null)
		{
			children.NotifyRefreshed();
		}
	}

	protected override void RaiseStarted()
	{
		base.RaiseStarted();
		if (children.CurrentSelection() == null)
		{
			children.NotifyFoldersChanged();
		}
	}

	protected override void RaiseStartedInternal()
	{
		base.RaiseStartedInternal();
		if (children.CurrentSelection() == null)
		{
			children.NotifyComponentsChanged();
		}
	}

	protected override void RaiseStopped()
	{
		base.RaiseStopped();
		if (children.CurrentSelection() == null)
		{
			children.NotifyStatusChanged();
		}
	}

	/// <summary>
	/// If the removed item is the current selection, the selection is cleared so that it never
	/// points at a removed item.
	/// </summary>
	protected override void RemoveItem(StorageItem item)
	{
		base.RemoveItem(item);
		// The test compares by reference, so only the selected item itself, not an equal one,
		// clears the selection.
		if (children.CurrentSelection() == item)
		{
			children.ChangeSelection(null);
		}
	}

	protected override void RemoveItems(ICollection items)
	{
		base.RemoveItems(items);
		// The loop ends at the first match. Only one item can be the current selection, so there
		// is nothing left to clear after it.
		if (children.CurrentSelection() != null)
		{
			// Example: removing {a, b, c} while b is selected checks a, matches b, clears the
			// selection and returns without visiting c.
			foreach (StorageItem item in items)
			{
				if (children.CurrentSelection() == item)
				{
					children.ChangeSelection(null);
					return;
				}
			}
		}
	}

	/// <summary>
	/// The element and node handlers from here call base first and relay only when nothing is
	/// selected, unless a branch below says otherwise.
	/// </summary>
	protected override void OnElementRelinking(ModelElement element)
	{
		base.OnElementRelinking(element);
		if (children.CurrentSelection() == null)
		{
			children.RaiseRecordNoted(element);
		}
	}

	protected override void OnReplicaStateChanged(ModelElement element)
	{
		base.OnReplicaStateChanged(element);
		if (children.CurrentSelection() == null)
		{
			children.RaiseRecordCommented(element);
		}
	}

	protected override void LoadEntry(ModelElement element)
	{
		base.LoadEntry(element);
		if (children.CurrentSelection() == null)
		{
			children.RaiseRecordAssigned(element);
		}
	}

	protected override void OnElementDetached(ModelElement element)
	{
		base.OnElementDetached(element);
		if (children.CurrentSelection() == null)
		{
			children.RaiseRecordQueued(element);
		}
		else if (!element.GetRecord().HasActiveSource())
		{
			element.GetRecord().RaiseReordering();
			children.RaiseRecordQueued(element);
		}
	}

	protected override void OnElementReattaching(ModelElement element)
	{
		base.OnElementReattaching(element);
		if (children.CurrentSelection() == null)
		{
			children.RaiseRecordRetried(element);
		}
	}

	protected override void OnReplicaAdded(ModelElement element)
	{
		// With no selection, each added element becomes its record's active source before the add
		// is relayed. Removal clears the active source only after its relay, so the two handlers
		// bracket each other.
		if (children.CurrentSelection() == null)
		{
			element.GetRecord().SetActiveSource(element);
			element.GetRecord().RaiseRefreshing();
		}
		// The created relay goes out whatever the selection, and before the base handler runs, so
		// adapter listeners hear of the replica before the base processes it.
		children.RaiseRecordCreated(element);
		base.OnReplicaAdded(element);
	}

	protected override void OnElementAdded(ModelElement element)
	{
		base.OnElementAdded(element);
		children.RaiseRecordUpdated(element);
	}

	protected override void OnElementRemoving(ModelElement element)
	{
		children.RaiseRecordDeleted(element);
		base.OnElementRemoving(element);
	}

	protected override void OnReplicaRemoved(ModelElement element)
	{
		// The base runs first and the archived relay follows whatever the selection; only after
		// both is the active source cleared and the refresh raised.
		base.OnReplicaRemoved(element);
		children.RaiseRecordArchived(element);
		if (children.CurrentSelection() == null)
		{
			element.GetRecord().SetActiveSource(null);
			element.GetRecord().RaiseRefreshing();
		}
	}

	protected override void OnReplicasAdded(ICollection elements)
	{
		if (children.CurrentSelection() == null)
		{
			// All active sources are set before any refresh is raised, so refresh handlers see a
			// consistent batch.
			foreach (ModelElement item in elements)
			{
				item.GetRecord().SetActiveSource(item);
			}
			foreach (ModelElement item2 in elements)
			{
				item2.GetRecord().RaiseRefreshing();
			}
		}
		// The moved relay is sent whatever the selection, after any active sources and refreshes
		// set above.
		children.RaiseRecordMoved(elements);
		base.OnReplicasAdded(elements);
	}

	protected override void OnElementsAdded(ICollection elements)
	{
		base.OnElementsAdded(elements);
		children.RaiseRecordCopied(elements);
	}

	protected override void OnElementsRemoving(ICollection elements)
	{
		children.RaiseRecordLocked(elements);
		base.OnElementsRemoving(elements);
	}

	protected override void OnReplicasRemoved(ICollection elements)
	{
		base.OnReplicasRemoved(elements);
		children.RaiseRecordUnlocked(elements);
		if (children.CurrentSelection() == null)
		{
			// As on the add path, every active source is cleared before any refresh is raised, so
			// no refresh handler sees a half-cleared batch.
			foreach (ModelElement item in elements)
			{
				item.GetRecord().SetActiveSource(null);
			}
			foreach (ModelElement item2 in elements)
			{
				item2.GetRecord().RaiseRefreshing();
			}
		}
	}

	/// <summary>
	/// The relink, detach and reattach notices for nodes relay only without a selection, each after
	/// its base call.
	/// </summary>
	protected override void OnNodeRelinking(TreeNode entry)
	{
		base.OnNodeRelinking(entry);
		if (children.CurrentSelection() == null)
		{
			children.RaiseItemFlushing(entry);
		}
	}

	protected override void OnNodeRelinked(TreeNode entry)
	{
		base.OnNodeRelinked(entry);
		if (children.CurrentSelection() == null)
		{
			children.RaiseItemFlushed(entry);
		}
	}

	protected override void OnNodeDetaching(TreeNode entry)
	{
		base.OnNodeDetaching(entry);
		if (children.CurrentSelection() == null)
		{
			children.RaiseItemClearing(entry);
		}
	}

	protected override void OnNodeDetached(TreeNode entry)
	{
		base.OnNodeDetached(entry);
		if (children.CurrentSelection() == null)
		{
			children.RaiseItemCleared(entry);
		}
	}

	protected override void OnNodeReattaching(TreeNode entry)
	{
		base.OnNodeReattaching(entry);
		if (children.CurrentSelection() == null)
		{
			children.RaiseItemSetting(entry);
		}
		else if (!entry.CreateStyle().HasOverlay())
		{
			entry.CreateStyle().RaiseShown();
			children.RaiseItemSetting(entry);
			entry.GetHost().GetRecord().RelayItemSwapping(entry);
		}
	}

	/// <summary>
	/// Node, tracker item and pair add and remove notices are relayed regardless of selection,
	/// because they change the adapter's contents.
	/// </summary>
	protected override void OnNodeAdding(TreeNode entry)
	{
		children.RaiseItemAdding(entry);
		base.OnNodeAdding(entry);
	}

	protected override void OnTrackerItemAdded(TreeNode entry)
	{
		base.OnTrackerItemAdded(entry);
		children.RaiseItemAdded(entry);
	}

	protected override void OnNodeRemoving(TreeNode entry)
	{
		children.RaiseItemRemoving(entry);
		base.OnNodeRemoving(entry);
	}

	protected override void OnTrackerItemRemoved(TreeNode entry)
	{
		base.OnTrackerItemRemoved(entry);
		children.RaiseItemRemoved(entry);
	}

	protected override void OnNodesAdding(ICollection entries)
	{
		children.RaiseItemsAdding(entries);
		base.OnNodesAdding(entries);
	}

	protected override void OnTrackerItemsAdded(ICollection entries)
	{
		base.OnTrackerItemsAdded(entries);
		children.RaiseItemsAdded(entries);
	}

	protected override void OnNodesRemoving(ICollection entries)
	{
		children.RaiseItemsRemoving(entries);
		base.OnNodesRemoving(entries);
	}

	protected override void OnTrackerItemsRemoved(ICollection entries)
	{
		base.OnTrackerItemsRemoved(entries);
		children.RaiseItemsRemoved(entries);
	}

	protected override void OnItemPinned(TreeItem link)
	{
		base.OnItemPinned(link);
		if (children.CurrentSelection() == null)
		{
			children.RaisePairClearing(link);
		}
		else if (!link.CreateLayout().HasPendingState())
		{
			link.CreateLayout().RaiseSaved();
			children.RaisePairClearing(link);
			link.GetOwner().GetHost().GetRecord().RelayPairAdding(link);
			link.GetOwner().CreateStyle().RaiseLinkAdding(link);
		}
	}

	/// <summary>
	/// From here on, each pair handler relays with no guard.
	/// </summary>
	protected override void OnItemAdding(TreeItem link)
	{
		children.RaisePairAdding(link);
		base.OnItemAdding(link);
	}

	protected override void OnItemAdded(TreeItem link)
	{
		base.OnItemAdded(link);
		children.RaisePairAdded(link);
	}

	protected override void OnItemRemoving(TreeItem link)
	{
		children.RaisePairRemoving(link);
		base.OnItemRemoving(link);
	}

	protected override void OnItemRemoved(TreeItem link)
	{
		base.OnItemRemoved(link);
		children.RaisePairRemoved(link);
	}

	protected override void OnItemsAdding(ICollection links)
	{
		children.RaisePairsAdding(links);
		base.OnItemsAdding(links);
	}

	protected override void OnItemsAdded(ICollection links)
	{
		base.OnItemsAdded(links);
		children.RaisePairsAdded(links);
	}

	protected override void OnItemsRemoving(ICollection links)
	{
		children.RaisePairsRemoving(links);
		base.OnItemsRemoving(links);
	}

	protected override void OnItemsRemoved(ICollection links)
	{
		base.OnItemsRemoved(links);
		children.RaisePairsRemoved(links);
	}
}
