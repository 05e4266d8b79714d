/*
 * Forwards lifecycle and per-link hooks to an ItemNode that is either created for this instance or
 * taken from a template, so several instances can share one. Each hook raises its ItemNode event
 * only when links.Overlay() is this instance, so a shared ItemNode hears from a single source.
 * Four link hooks first test CreateDuplicate() and raise a different event when it is this.
 * DisposeEntry and ReleaseEntry also set and clear each link's pending layout state around the
 * base call, in mirrored order.
 */
using global::System;
using global::App.Controls.Base;
using global::App.TreeNodes;
using global::App.Events;
using ModelElement = global::App.Events.ModelElement;
using global::Core;

namespace App.Controls;

public abstract class TrackedLink : ActiveFlag
{
	/// <summary>
	/// Readonly, so the ItemNode chosen at construction stays for the instance's lifetime.
	/// </summary>
	protected readonly ItemNode links;

	protected TrackedLink(ModelElement element, IStorageProvider storage)
		: base(element, storage)
	{
		links = new ItemNode(this);
	}

	protected TrackedLink(ModelElement element, TrackedLink template)
		: base(element, template.GetContext())
	{
		// Shares the template's ItemNode and passes the template's context where the other
		// constructor takes a storage provider.
		links = template.CreateStyle();
	}

	public override ItemNode CreateStyle()
	{
		return links;
	}

	protected override void OnDeactivated()
	{
		base.OnDeactivated();
		// Instances that share links but are not its overlay still run the base handler and raise
		// nothing.
		if (links.Overlay() == this)
		{
			links.RaiseUpdated();
		}
	}

	protected override void OnDeactivatedAndExit()
	{
		base.OnDeactivatedAndExit();
		if (links.Overlay() == this)
		{
			links.RaiseUpdated();
		}
	}

	protected override void OnLoading()
	{
		base.OnLoading();
		if (links.Overlay() == this)
		{
			links.RaiseRenamed();
		}
	}

	protected override void OnLoaded()
	{
		base.OnLoaded();
		if (links.Overlay() == this)
		{
			links.RaiseMoved();
		}
	}

	protected override void OnUnloading()
	{
		base.OnUnloading();
		if (links.Overlay() == this)
		{
			links.RaiseResized();
		}
	}

	protected override void OnUnloaded()
	{
		base.OnUnloaded();
		if (links.Overlay() == this)
		{
			links.RaiseHidden();
		}
	}

	protected override void OnShowing()
	{
		base.OnShowing();
		if (links.Overlay() == this)
		{
			links.RaiseShown();
		}
	}

	protected override void ShowEntry(TreeItem link)
	{
		base.ShowEntry(link);
		if (links.Overlay() == this)
		{
			links.RaiseLinkAdding(link);
		}
	}

	protected override void DisposeEntry(TreeItem link)
	{
		// The own pending state is set before the event and the base call, so handlers already see
		// the link as pending; the foreign state is set only after the base call.
		AttachOverlay(link);
		// When CreateDuplicate() is this, RaiseLinkInserted fires whatever Overlay() returns;
		// otherwise Overlay() must be this.
		if (CreateDuplicate() == this)
		{
			links.RaiseLinkInserted(link);
		}
		else if (links.Overlay() == this)
		{
			links.RaiseLinkReplacing(link);
		}
		base.DisposeEntry(link);
		AttachForeignOverlay(link);
	}

	protected override void OpenEntry(TreeItem link)
	{
		base.OpenEntry(link);
		if (CreateDuplicate() == this)
		{
			links.RaiseLinkDeleted(link);
		}
		else if (links.Overlay() == this)
		{
			links.RaiseLinkRelinking(link);
		}
	}

	protected override void CloseEntry(TreeItem link)
	{
		if (CreateDuplicate() == this)
		{
			links.RaiseLinkUpdating(link);
		}
		else if (links.Overlay() == this)
		{
			links.RaiseLinkDetaching(link);
		}
		base.CloseEntry(link);
	}

	protected override void ReleaseEntry(TreeItem link)
	{
		// Mirrors DisposeEntry. The foreign state is cleared before the base call and the own
		// state only after the event, so setup and teardown nest in reverse order.
		DetachForeignOverlay(link);
		base.ReleaseEntry(link);
		if (CreateDuplicate() == this)
		{
			links.RaiseLinkUpdated(link);
		}
		else if (links.Overlay() == this)
		{
			links.RaiseLinkReattaching(link);
		}
		DetachOverlay(link);
	}

	protected override void RemoveEntry(TreeItem link)
	{
		// Removal and deactivation raise before the base call; adding, activation and insertion
		// raise after it.
		if (links.Overlay() == this)
		{
			links.RaiseLinkRemoving(link);
		}
		base.RemoveEntry(link);
	}

	protected override void ActivateEntry(TreeItem link)
	{
		base.ActivateEntry(link);
		if (links.Overlay() == this)
		{
			links.RaiseLinkRemoved(link);
		}
	}

	protected override void DeactivateEntry(TreeItem link)
	{
		if (links.Overlay() == this)
		{
			links.RaiseLinkChanged(link);
		}
		base.DeactivateEntry(link);
	}

	protected override void InsertEntry(TreeItem link)
	{
		base.InsertEntry(link);
		if (links.Overlay() == this)
		{
			links.RaiseLinkMoved(link);
		}
	}

	private void AttachOverlay(TreeItem link)
	{
		// The own variant needs this instance to be both overlay and duplicate, and raises only
		// RaiseLoading.
		if (links.Overlay() == this && CreateDuplicate() == this)
		{
			link.CreateLayout().SetPendingState(link);
			link.CreateLayout().RaiseLoading();
		}
	}

	private void DetachOverlay(TreeItem link)
	{
		if (links.Overlay() == this && CreateDuplicate() == this)
		{
			link.CreateLayout().SetPendingState(null);
			link.CreateLayout().RaiseLoading();
		}
	}

	private void AttachForeignOverlay(TreeItem link)
	{
		// The foreign variant applies when this is the overlay but not the duplicate, and it also
		// raises RaiseLoaded.
		if (links.Overlay() == this && CreateDuplicate() != this)
		{
			link.CreateLayout().SetPendingState(link);
			link.CreateLayout().RaiseLoading();
			link.CreateLayout().RaiseLoaded();
		}
	}

	private void DetachForeignOverlay(TreeItem link)
	{
		if (links.Overlay() == this && CreateDuplicate() != this)
		{
			link.CreateLayout().SetPendingState(null);
			link.CreateLayout().RaiseLoading();
			link.CreateLayout().RaiseLoaded();
		}
	}
}
