/*
 * After the base reattach handling, refreshes a node's owned paths or rebuilds an element's tree.
 */
using global::App.TreeNodes;
using global::App.Events;
using global::Wrappers;

namespace App.Controls.Base;

public abstract class LinkedRoot : AbstractTracker
{
	protected LinkedRoot(IBindingSource source)
		: base(source)
	{
	}

	protected override void OnNodeReattaching(TreeNode entry)
	{
		base.OnNodeReattaching(entry);
		// An entry that is not a RelationOwner throws InvalidCastException here.
		RelationOwner.RefreshOwnedPaths((RelationOwner)entry);
	}

	protected override void OnElementReattaching(ModelElement element)
	{
		base.OnElementReattaching(element);
		SectionNaming.RebuildTree((SectionNaming)element);
	}
}
