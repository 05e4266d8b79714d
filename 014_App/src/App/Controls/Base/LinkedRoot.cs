using global::App.Core2;
using global::App.Events;
using global::Wrappers;

namespace App.Controls.Base;

/// <summary>
/// After a tracker item or replica changes, its derived paths or names are rebuilt.
/// </summary>
public abstract class LinkedRoot : AbstractTracker
{
	protected LinkedRoot(IBindingSource source)
		: base(source)
	{
	}

	protected override void OnTrackerItemChanged(TreeNode entry)
	{
		base.OnTrackerItemChanged(entry);
		// The cast throws if the entry is not a RelationOwner.
		RelationOwner.RefreshOwnedPaths((RelationOwner)entry);
	}

	protected override void OnReplicaChanged(ModelElement element)
	{
		base.OnReplicaChanged(element);
		SectionNaming.RefreshSectionNames((SectionNaming)element);
	}
}
