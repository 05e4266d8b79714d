/*
 * Relays lifecycle, entry and link hooks of this node to a WrappedCollection that is either
 * created for this node or taken from a template, so several nodes can share one collection. Most
 * relays fire only when relations.ActiveSource() is this node, so a shared collection hears from a
 * single source. Many entry and link hooks first test GetOwner(): the owner raises an add or
 * remove style relay, and a non-owner active source raises a change or move style one. Entry
 * relinking, committing, batch adding and batch deleting also set and clear each entry's style
 * overlay around the base call, in mirrored order.
 */
using global::System;
using global::System.Collections;
using global::App.Controls.Base;
using global::App.TreeNodes;
using global::App.Events;
using global::Nodes;

namespace App.Controls;

public abstract class TrackedNode : SemiReplicaCounter
{
	/// <summary>
	/// Readonly, so the collection chosen at construction stays for the node's lifetime; nodes
	/// built from a template share the template's collection.
	/// </summary>
	protected readonly WrappedCollection relations;

	protected TrackedNode(CacheBase cache, INodeSource source)
		: base(cache, source)
	{
		relations = new WrappedCollection(this);
	}

	protected TrackedNode(CacheBase cache, TrackedNode template)
		: base(cache, template.GetKey())
	{
		// Takes the template's key and collection, so both nodes relay into one WrappedCollection
		// and ActiveSource() decides which of them speaks.
		relations = template.GetRecord();
	}

	public override WrappedCollection GetRecord()
	{
		return relations;
	}

	protected override void OnUpdated()
	{
		base.OnUpdated();
		// Nodes that share the collection without being its active source still run the base
		// handler but relay nothing.
		if (relations.ActiveSource() == this)
		{
			relations.RaiseClearing();
		}
	}

	protected override void RaiseUpdated()
	{
		// This relays the same RaiseClearing as OnUpdated.
		base.RaiseUpdated();
		if (relations.ActiveSource() == this)
		{
			relations.RaiseClearing();
		}
	}

	protected override void OnActivating()
	{
		base.OnActivating();
		if (relations.ActiveSource() == this)
		{
			relations.RaiseCleared();
		}
	}

	protected override void OnDeactivating()
	{
		base.OnDeactivating();
		if (relations.ActiveSource() == this)
		{
			relations.RaiseSorting();
		}
	}

	protected override void OnLoading()
	{
		base.OnLoading();
		if (relations.ActiveSource() == this)
		{
			relations.RaiseSorted();
		}
	}

	protected override void OnUnloading()
	{
		base.OnUnloading();
		if (relations.ActiveSource() == this)
		{
			relations.RaiseReordering();
		}
	}

	protected override void OnExpiring()
	{
		base.OnExpiring();
		if (relations.ActiveSource() == this)
		{
			relations.RaiseReordered();
		}
	}

	/// <summary>
	/// Single-entry add, remove, insert, delete and update hooks relay only through ActiveSource()
	/// and ignore GetOwner().
	/// </summary>
	protected override void OnEntryAdding(TreeNode entry)
	{
		base.OnEntryAdding(entry);
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemClearing(entry);
		}
	}

	protected override void OnEntryRemoving(TreeNode entry)
	{
		base.OnEntryRemoving(entry);
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemCleared(entry);
		}
	}

	protected override void OnEntryInserted(TreeNode entry)
	{
		base.OnEntryInserted(entry);
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemFlushing(entry);
		}
	}

	protected override void OnEntryDeleted(TreeNode entry)
	{
		base.OnEntryDeleted(entry);
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemFlushed(entry);
		}
	}

	protected override void OnEntryUpdating(TreeNode entry)
	{
		base.OnEntryUpdating(entry);
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemSwapping(entry);
		}
	}

	protected override void OnEntryRelinking(TreeNode entry)
	{
		// The own overlay is set before the relay and the base call, so handlers already see it; a
		// foreign overlay is set only after the base handler ran.
		AttachOverlay(entry);
		// GetOwner() is tested without ActiveSource(), so an owner relays RelayItemAdding even
		// when another node is the active source; only the non-owner branch needs ActiveSource().
		if (GetOwner() == this)
		{
			relations.RelayItemAdding(entry);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayItemChanging(entry);
		}
		base.OnEntryRelinking(entry);
		AttachForeignOverlay(entry);
	}

	protected override void OnEntryDetaching(TreeNode entry)
	{
		base.OnEntryDetaching(entry);
		if (GetOwner() == this)
		{
			relations.RelayItemAdded(entry);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayItemChanged(entry);
		}
	}

	protected override void OnEntryReattaching(TreeNode entry)
	{
		if (GetOwner() == this)
		{
			relations.RelayItemRemoving(entry);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayItemMoving(entry);
		}
		base.OnEntryReattaching(entry);
	}

	protected override void OnEntryCommitting(TreeNode entry)
	{
		// Reverses OnEntryRelinking. The foreign overlay is cleared before the base call and the
		// own overlay only after the relay, so setup and teardown nest.
		DetachForeignOverlay(entry);
		base.OnEntryCommitting(entry);
		if (GetOwner() == this)
		{
			relations.RelayItemRemoved(entry);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayItemMoved(entry);
		}
		DetachOverlay(entry);
	}

	protected override void OnEntriesAdding(ICollection entries)
	{
		// Batch form of OnEntryRelinking with the same order; every element of entries must be a
		// TreeNode, because the helpers' foreach loops cast each one.
		AttachOverlays(entries);
		if (GetOwner() == this)
		{
			relations.RelayItemsAdding(entries);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayItemsChanging(entries);
		}
		base.OnEntriesAdding(entries);
		AttachForeignOverlays(entries);
	}

	protected override void OnEntriesRemoving(ICollection entries)
	{
		base.OnEntriesRemoving(entries);
		if (GetOwner() == this)
		{
			relations.RelayItemsAdded(entries);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayItemsChanged(entries);
		}
	}

	protected override void OnEntriesInserted(ICollection entries)
	{
		if (GetOwner() == this)
		{
			relations.RelayItemsRemoving(entries);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayItemsMoving(entries);
		}
		base.OnEntriesInserted(entries);
	}

	protected override void OnEntriesDeleted(ICollection entries)
	{
		// Batch teardown mirrors OnEntriesAdding: foreign overlays are cleared first, own overlays
		// last.
		DetachForeignOverlays(entries);
		base.OnEntriesDeleted(entries);
		if (GetOwner() == this)
		{
			relations.RelayItemsRemoved(entries);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayItemsMoved(entries);
		}
		DetachOverlays(entries);
	}

	/// <summary>
	/// Commit, flush, finish and batch update or replace hooks relay only through ActiveSource();
	/// the relay comes before the base call in the -ing and -ed hooks named Committed and Flushed,
	/// and after it in the others.
	/// </summary>
	protected override void OnEntryCommitted(TreeNode entry)
	{
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemSetting(entry);
		}
		base.OnEntryCommitted(entry);
	}

	protected override void OnEntryFlushing(TreeNode entry)
	{
		base.OnEntryFlushing(entry);
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemSet(entry);
		}
	}

	protected override void OnEntryFlushed(TreeNode entry)
	{
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemReplacing(entry);
		}
		base.OnEntryFlushed(entry);
	}

	protected override void OnEntryFinishing(TreeNode entry)
	{
		base.OnEntryFinishing(entry);
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemReplaced(entry);
		}
	}

	protected override void OnEntriesUpdating(ICollection entries)
	{
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemsSetting(entries);
		}
		base.OnEntriesUpdating(entries);
	}

	protected override void OnEntriesUpdated(ICollection entries)
	{
		base.OnEntriesUpdated(entries);
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemsSet(entries);
		}
	}

	protected override void OnEntriesReplacing(ICollection entries)
	{
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemsReplacing(entries);
		}
		base.OnEntriesReplacing(entries);
	}

	protected override void OnEntriesRelinking(ICollection entries)
	{
		base.OnEntriesRelinking(entries);
		if (relations.ActiveSource() == this)
		{
			relations.RelayItemsReplaced(entries);
		}
	}

	private void AttachOverlay(TreeNode entry)
	{
		// The own overlay needs this node to be both the active source and the owner, and raises
		// only RaiseAttached.
		if (relations.ActiveSource() == this && GetOwner() == this)
		{
			entry.CreateStyle().SetOverlay(entry);
			entry.CreateStyle().RaiseAttached();
		}
	}

	private void AttachOverlays(ICollection entries)
	{
		if (relations.ActiveSource() == this && GetOwner() == this)
		{
			// Two passes: every entry's overlay is set before any RaiseAttached fires, so a
			// handler for the first entry already sees the others' overlays. For entries A and B
			// the order is SetOverlay(A), SetOverlay(B), RaiseAttached(A), RaiseAttached(B).
			foreach (TreeNode item in entries)
			{
				item.CreateStyle().SetOverlay(item);
			}
			foreach (TreeNode item2 in entries)
			{
				item2.CreateStyle().RaiseAttached();
			}
		}
	}

	private void DetachOverlay(TreeNode entry)
	{
		if (relations.ActiveSource() == this && GetOwner() == this)
		{
			// Clearing raises RaiseAttached as well, the same event used when attaching; handlers
			// then find a null overlay.
			entry.CreateStyle().SetOverlay(null);
			entry.CreateStyle().RaiseAttached();
		}
	}

	private void DetachOverlays(ICollection entries)
	{
		if (relations.ActiveSource() == this && GetOwner() == this)
		{
			// Same two-pass order as AttachOverlays: all overlays are cleared before any event
			// fires.
			foreach (TreeNode item in entries)
			{
				item.CreateStyle().SetOverlay(null);
			}
			foreach (TreeNode item2 in entries)
			{
				item2.CreateStyle().RaiseAttached();
			}
		}
	}

	private void AttachForeignOverlay(TreeNode entry)
	{
		// The foreign overlay applies when this node is the active source but not the owner, and
		// it raises RaiseDetached right after RaiseAttached.
		if (relations.ActiveSource() == this && GetOwner() != this)
		{
			entry.CreateStyle().SetOverlay(entry);
			entry.CreateStyle().RaiseAttached();
			entry.CreateStyle().RaiseDetached();
		}
	}

	private void AttachForeignOverlays(ICollection entries)
	{
		if (relations.ActiveSource() == this && GetOwner() != this)
		{
			// Three passes: all overlays, then all RaiseAttached, then all RaiseDetached, so no
			// Detached event fires before every entry has had its Attached.
			foreach (TreeNode item in entries)
			{
				item.CreateStyle().SetOverlay(item);
			}
			foreach (TreeNode item2 in entries)
			{
				item2.CreateStyle().RaiseAttached();
			}
			foreach (TreeNode item3 in entries)
			{
				item3.CreateStyle().RaiseDetached();
			}
		}
	}

	private void DetachForeignOverlay(TreeNode entry)
	{
		if (relations.ActiveSource() == this && GetOwner() != this)
		{
			entry.CreateStyle().SetOverlay(null);
			entry.CreateStyle().RaiseAttached();
			entry.CreateStyle().RaiseDetached();
		}
	}

	private void DetachForeignOverlays(ICollection entries)
	{
		if (relations.ActiveSource() == this && GetOwner() != this)
		{
			// Same three-pass order as AttachForeignOverlays, with each overlay cleared to null.
			foreach (TreeNode item in entries)
			{
				item.CreateStyle().SetOverlay(null);
			}
			foreach (TreeNode item2 in entries)
			{
				item2.CreateStyle().RaiseAttached();
			}
			foreach (TreeNode item3 in entries)
			{
				item3.CreateStyle().RaiseDetached();
			}
		}
	}

	protected override void OnLinkAdding(TreeItem link)
	{
		base.OnLinkAdding(link);
		// Link hooks follow the entry pattern: owners raise pair add or remove relays, and other
		// active sources raise pair change or move relays.
		if (GetOwner() == this)
		{
			relations.RelayPairAdding(link);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayPairChanging(link);
		}
	}

	protected override void OnLinkInserted(TreeItem link)
	{
		if (GetOwner() == this)
		{
			relations.RelayPairAdded(link);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayPairChanged(link);
		}
		base.OnLinkInserted(link);
	}

	protected override void OnLinkDeleted(TreeItem link)
	{
		base.OnLinkDeleted(link);
		if (GetOwner() == this)
		{
			relations.RelayPairRemoving(link);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayPairMoving(link);
		}
	}

	protected override void OnLinkUpdating(TreeItem link)
	{
		if (GetOwner() == this)
		{
			relations.RelayPairRemoved(link);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayPairMoved(link);
		}
		base.OnLinkUpdating(link);
	}

	protected override void OnLinkUpdated(TreeItem link)
	{
		base.OnLinkUpdated(link);
		if (GetOwner() == this)
		{
			// Unlike the other owner branches, the owner here raises RelayPairChanging, and the
			// non-owner active source raises RelayPairSetting.
			relations.RelayPairChanging(link);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayPairSetting(link);
		}
	}

	protected override void OnLinkEntriesAdding(ICollection entries)
	{
		if (GetOwner() == this)
		{
			relations.RelayPairsAdding(entries);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayPairsChanging(entries);
		}
		base.OnLinkEntriesAdding(entries);
	}

	protected override void OnLinkEntriesRemoving(ICollection entries)
	{
		base.OnLinkEntriesRemoving(entries);
		if (GetOwner() == this)
		{
			relations.RelayPairsAdded(entries);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayPairsChanged(entries);
		}
	}

	protected override void OnLinkEntriesInserted(ICollection entries)
	{
		if (GetOwner() == this)
		{
			relations.RelayPairsRemoving(entries);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayPairsMoving(entries);
		}
		base.OnLinkEntriesInserted(entries);
	}

	protected override void OnLinkEntriesDeleted(ICollection entries)
	{
		base.OnLinkEntriesDeleted(entries);
		if (GetOwner() == this)
		{
			relations.RelayPairsRemoved(entries);
		}
		else if (relations.ActiveSource() == this)
		{
			relations.RelayPairsMoved(entries);
		}
	}

	protected override void OnLinkReplacing(TreeItem link)
	{
		// Replace, relink, detach, reattach and batch update or replace link hooks relay only
		// through ActiveSource().
		if (relations.ActiveSource() == this)
		{
			relations.RelayPairSet(link);
		}
		base.OnLinkReplacing(link);
	}

	protected override void OnLinkRelinking(TreeItem link)
	{
		base.OnLinkRelinking(link);
		if (relations.ActiveSource() == this)
		{
			relations.RelayPairReplacing(link);
		}
	}

	protected override void OnLinkDetaching(TreeItem link)
	{
		if (relations.ActiveSource() == this)
		{
			relations.RelayPairReplaced(link);
		}
		base.OnLinkDetaching(link);
	}

	protected override void OnLinkReattaching(TreeItem link)
	{
		base.OnLinkReattaching(link);
		if (relations.ActiveSource() == this)
		{
			relations.RelayPairClearing(link);
		}
	}

	protected override void OnLinkEntriesUpdating(ICollection entries)
	{
		if (relations.ActiveSource() == this)
		{
			relations.RelayPairsSetting(entries);
		}
		base.OnLinkEntriesUpdating(entries);
	}

	protected override void OnLinkEntriesUpdated(ICollection entries)
	{
		base.OnLinkEntriesUpdated(entries);
		if (relations.ActiveSource() == this)
		{
			relations.RelayPairsSet(entries);
		}
	}

	protected override void OnLinkEntriesReplacing(ICollection entries)
	{
		if (relations.ActiveSource() == this)
		{
			relations.RelayPairsReplacing(entries);
		}
		base.OnLinkEntriesReplacing(entries);
	}

	protected override void OnLinkEntriesRelinking(ICollection entries)
	{
		base.OnLinkEntriesRelinking(entries);
		if (relations.ActiveSource() == this)
		{
			relations.RelayPairsReplaced(entries);
		}
	}
}
