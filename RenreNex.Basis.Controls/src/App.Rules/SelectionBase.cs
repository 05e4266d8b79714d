/*
 * Calls AddReference and ReleaseReference as entries with activations come and go, always after
 * the base handler. Relinking or adding such entries calls AddReference once per entry, and
 * committing or deleting them calls ReleaseReference once per entry.
 */
using global::System.Collections;
using global::App.TreeNodes;
using global::Nodes;

namespace App.Rules;

public abstract partial class SelectionBase : SubspaceBase
{
	protected SelectionBase(CacheBase cache, INodeSource source)
		: base(cache, source)
	{
	}

	protected override void OnEntryRelinking(TreeNode entry)
	{
		base.OnEntryRelinking(entry);
		if (entry.HasActivations())
		{
			AddReference();
		}
	}

	protected override void OnEntryCommitting(TreeNode entry)
	{
		base.OnEntryCommitting(entry);
		if (entry.HasActivations())
		{
			ReleaseReference();
		}
	}

	protected override void OnEntriesAdding(ICollection entries)
	{
		base.OnEntriesAdding(entries);
		// Every element must be a TreeNode, because foreach casts each one.
		foreach (TreeNode item in entries)
		{
			if (item.HasActivations())
			{
				AddReference();
			}
		}
	}

	protected override void OnEntriesDeleted(ICollection entries)
	{
		base.OnEntriesDeleted(entries);
		foreach (TreeNode item in entries)
		{
			if (item.HasActivations())
			{
				ReleaseReference();
			}
		}
	}

	protected override void OnEntryDeleted(TreeNode entry)
	{
		base.OnEntryDeleted(entry);
		// OnEntryDeleted always makes one call: AddReference when the entry HasActivations,
		// ReleaseReference otherwise.
		if (entry.HasActivations())
		{
			AddReference();
		}
		else
		{
			ReleaseReference();
		}
	}
}
