using global::System;
using global::App.Controls.Base;
using global::App.Core2;
using global::App.Events;
using ModelElement = global::App.Events.ModelElement;
using global::Core;

namespace App.Controls;

/// <summary>
/// This is the link-level version of the node relay. Here the guard is "this is the overlay"
/// instead of "this is the active source".
/// </summary>
public abstract class TrackedLink : ActiveFlag
{
	protected readonly ItemNode links;

	protected TrackedLink(ModelElement element, IStorageProvider storage)
		: base(element, storage)
	{
		links = new ItemNode(this);
	}

	protected TrackedLink(ModelElement element, TrackedLink template)
		: base(element, template.GetStorageProvider())
	{
		// The copy shares the template's link node rather than owning a new one.
		links = template.Links();
	}

	public override ItemNode Links()
	{
		return links;
	}

	protected override void OnUpdated()
	{
		base.OnUpdated();
		if (links.Overlay() == this)
		{
			links.RaiseClearing();
		}
	}

	protected override void RaiseUpdated()
	{
		base.RaiseUpdated();
		if (links.Overlay() == this)
		{
			links.RaiseClearing();
		}
	}

	protected override void OnActivating()
	{
		base.OnActivating();
		if (links.Overlay() == this)
		{
			links.RaiseCleared();
		}
	}

	protected override void OnDeactivating()
	{
		base.OnDeactivating();
		if (links.Overlay() == this)
		{
			links.RaiseSorting();
		}
	}

	protected override void OnLoading()
	{
		base.OnLoading();
		if (links.Overlay() == this)
		{
			links.RaiseSorted();
		}
	}

	protected override void OnApply()
	{
		base.OnApply();
		if (links.Overlay() == this)
		{
			links.RaiseReordering();
		}
	}

	protected override void OnExpiring()
	{
		base.OnExpiring();
		if (links.Overlay() == this)
		{
			links.RaiseReordered();
		}
	}

	protected override void OnLinkAdding(TreeItem link)
	{
		base.OnLinkAdding(link);
		if (links.Overlay() == this)
		{
			links.RelayPairAdding(link);
		}
	}

	/// <summary>
	/// The owner's overlay is set before the relay and the foreign overlay after the base, as in
	/// the node relinking handler.
	/// </summary>
	protected override void OnLinkInserted(TreeItem link)
	{
		AttachOverlay(link);
		if (GetOwner() == this)
		{
			links.RelayPairAdded(link);
		}
		else if (links.Overlay() == this)
		{
			links.RelayPairChanged(link);
		}
		base.OnLinkInserted(link);
		AttachForeignOverlay(link);
	}

	protected override void OnLinkDeleted(TreeItem link)
	{
		base.OnLinkDeleted(link);
		if (GetOwner() == this)
		{
			links.RelayPairRemoving(link);
		}
		else if (links.Overlay() == this)
		{
			links.RelayPairMoving(link);
		}
	}

	protected override void OnLinkUpdating(TreeItem link)
	{
		if (GetOwner() == this)
		{
			links.RelayPairRemoved(link);
		}
		else if (links.Overlay() == this)
		{
			links.RelayPairMoved(link);
		}
		base.OnLinkUpdating(link);
	}

	/// <summary>
	/// The order is the reverse of the inserted handler: the foreign overlay comes off first and
	/// the owner's overlay last.
	/// </summary>
	protected override void OnLinkUpdated(TreeItem link)
	{
		DetachForeignOverlay(link);
		base.OnLinkUpdated(link);
		if (GetOwner() == this)
		{
			links.RelayPairChanging(link);
		}
		else if (links.Overlay() == this)
		{
			links.RelayPairSetting(link);
		}
		DetachOverlay(link);
	}

	protected override void OnLinkReplacing(TreeItem link)
	{
		if (links.Overlay() == this)
		{
			links.RelayPairSet(link);
		}
		base.OnLinkReplacing(link);
	}

	protected override void OnLinkRelinking(TreeItem link)
	{
		base.OnLinkRelinking(link);
		if (links.Overlay() == this)
		{
			links.RelayPairReplacing(link);
		}
	}

	protected override void OnLinkDetaching(TreeItem link)
	{
		if (links.Overlay() == this)
		{
			links.RelayPairReplaced(link);
		}
		base.OnLinkDetaching(link);
	}

	protected override void OnLinkReattaching(TreeItem link)
	{
		base.OnLinkReattaching(link);
		if (links.Overlay() == this)
		{
			links.RelayPairClearing(link);
		}
	}

	private void AttachOverlay(TreeItem link)
	{
		if (links.Overlay() == this && GetOwner() == this)
		{
			link.Links().SetOverlay(link);
			link.Links().OnAttached();
		}
	}

	private void DetachOverlay(TreeItem link)
	{
		if (links.Overlay() == this && GetOwner() == this)
		{
			// The cast picks the TreeItem overload of SetOverlay for the null argument.
			link.Links().SetOverlay((TreeItem)null);
			link.Links().OnAttached();
		}
	}

	private void AttachForeignOverlay(TreeItem link)
	{
		if (links.Overlay() == this && GetOwner() != this)
		{
			link.Links().SetOverlay(link);
			link.Links().OnAttached();
			// A foreign copy raises both attached and detached, whereas the owner raises attached
			// only.
			link.Links().OnDetached();
		}
	}

	private void DetachForeignOverlay(TreeItem link)
	{
		if (links.Overlay() == this && GetOwner() != this)
		{
			link.Links().SetOverlay((TreeItem)null);
			link.Links().OnAttached();
			link.Links().OnDetached();
		}
	}
}
