/*
 * Caches a NamePath built from the host's type descriptor and the context's name, and returns it
 * from CreateFormatter. RefreshOwnedPaths rebuilds that path for an owner and stores it on the
 * owner and on each RelationOwner child from CreateRenderer. It also refreshes any LabelState
 * labels and notifies each child's host. LabelState caches a label read from its target's style
 * owner's name.
 */
using global::App.TreeNodes;
using global::Core;
using global::App.Events;
using ModelElement = global::App.Events.ModelElement;

namespace App.Controls.Base;

public abstract class RelationOwner : TrackerBase
{
	private NamePath ownedPath;

	public override NamePath CreateFormatter()
	{
		return ownedPath;
	}

	protected RelationOwner(ModelElement element, IStorageProvider storage)
		: base(element, storage)
	{
		// This runs inside the constructor, so GetHost and GetContext must already work once the
		// base constructor returns.
		ownedPath = BuildOwnedPath();
	}

	private void SetOwnedPath(NamePath path)
	{
		// This is a reference comparison unless NamePath overloads the != operator; only a
		// changed path raises the notice.
		if (ownedPath != path)
		{
			ownedPath = path;
			// A new path is a change of how the node shows.
			OnHidden();
		}
	}

	private NamePath BuildOwnedPath()
	{
		return NamePath.Create(GetHost().GetTypeDescriptor(), GetContext().Name());
	}

	private static void SetOwnedPath(RelationOwner owner, NamePath path)
	{
		owner.SetOwnedPath(path);
	}

	private static void RefreshLabel(LabelState state)
	{
		if (state != null)
		{
			state.RefreshLabel();
		}
	}

	internal static void RefreshOwnedPaths(RelationOwner owner)
	{
		if (owner != null)
		{
			NamePath path = owner.BuildOwnedPath();
			SetOwnedPath(owner, path);
			RefreshLabel(owner.GetCurrentEntry() as LabelState);
			foreach (TreeNode item in owner.CreateRenderer())
			{
				if (item is RelationOwner)
				{
					// Children receive the owner's path object, not one built for themselves; only
					// children get NotifyEntryUpdated.
					SetOwnedPath(item as RelationOwner, path);
					RefreshLabel(item.GetCurrentEntry() as LabelState);
					item.GetHost().NotifyEntryUpdated(item);
				}
			}
		}
	}

	protected abstract class LabelState : global::Adapters.TreeNode.ChildSlot
	{
		private string label;

		public override string Label()
		{
			return label;
		}

		private string BuildLabel()
		{
			return base.Target().CreateStyle().Owner().Name().ToString();
		}

		internal void RefreshLabel()
		{
			SetLabel(BuildLabel());
		}

		private void SetLabel(string value)
		{
			if (label != value)
			{
				// OnLabelChanging fires while the old label is still stored, and OnLabelChanged
				// fires after the new one is in place.
				OnLabelChanging();
				label = value;
				OnLabelChanged();
			}
		}
	}
}
