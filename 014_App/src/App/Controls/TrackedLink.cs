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

	public override ItemNode CreateStyle()
	{
		return links;
	}

	protected override void OnDeactivated()
	{
		base.OnDeactivated();
		if (links.Overlay() == this)
		{
			links.RaiseClearing();
		}
	}

	protected override void OnDeactivatedAndExit()
	{
		base.OnDeactivatedAndExit();
		if (links.Overlay() == this)
		{
			links.RaiseClearing();
		}
	}

	protected override void OnLoading()
	{
		base.OnLoading();
		if (links.Overlay() == this)
		{
			links.RaiseCleared();
		}
	}

	protected override void OnLoaded()
	{
		base.OnLoaded();
		if (links.Overlay() == this)
		{
			links.RaiseSorting();
		}
	}

	protected override void OnUnloading()
	{
		base.OnUnloading();
		if (links.Overlay() == this)
		{
			links.RaiseSorted();
		}
	}

	protected override void OnUnloaded()
	{
		base.OnUnloaded();
		if (links.Overlay() == this)
		{
			links.RaiseReordering();
		}
	}

	protected override void OnShowing()
	{
		base.OnShowing();
		if (links.Overlay() == this)
		{
			links.RaiseReordered();
		}
	}

	protected override void ShowEntry(TreeItem link)
	{
		base.ShowEntry(link);
		if (links.Overlay() == this)
		{
			links.RelayPairAdding(link);
		}
	}

	/// <summary>
	/// The owner's overlay is set before the relay and the foreign overlay after the base, as in
	/// the node relinking handler.
	/// </summary>
	protected override void DisposeEntry(TreeItem link)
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
		base.DisposeEntry(link);
		AttachForeignOverlay(link);
	}

	protected override void OpenEntry(TreeItem link)
	{
		base.OpenEntry(link);
		if (GetOwner() == this)
		{
			links.RelayPairRemoving(link);
		}
		else if (links.Overlay() == this)
		{
			links.RelayPairMoving(link);
		}
	}

	protected override void CloseEntry(TreeItem link)
	{
		if (GetOwner() == this)
		{
			links.RelayPairRemoved(link);
		}
		else if (links.Overlay() == this)
		{
			links.RelayPairMoved(link);
		}
		base.CloseEntry(link);
	}

	/// <summary>
	/// The order is the reverse of the inserted handler: the foreign overlay comes off first and
	/// the owner's overlay last.
	/// </summary>
	protected override void ReleaseEntry(TreeItem link)
	{
		DetachForeignOverlay(link);
		base.ReleaseEntry(link);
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

	protected override void RemoveEntry(TreeItem link)
	{
		if (links.Overlay() == this)
		{
			links.RelayPairSet(link);
		}
		base.RemoveEntry(link);
	}

	protected override void ActivateEntry(TreeItem link)
	{
		base.ActivateEntry(link);
		if (links.Overlay() == this)
		{
			links.RelayPairReplacing(link);
		}
	}

	protected override void DeactivateEntry(TreeItem link)
	{
		if (links.Overlay() == this)
		{
			links.RelayPairReplaced(link);
		}
		base.DeactivateEntry(link);
	}

	protected override void InsertEntry(TreeItem link)
	{
		base.InsertEntry(link);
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
