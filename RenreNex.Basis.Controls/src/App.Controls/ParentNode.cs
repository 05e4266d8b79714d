/*
 * Builds a child node for a storage provider from the container child under that key, asserting
 * that the child exists. While loading, the node removes itself from its context once it is left
 * bare.
 */
#define TRACE
using System.Diagnostics;
using App.TreeNodes;
using App.Events;
using Core;
using Nodes;

namespace App.Controls
{
	/// <summary>
	/// Represents an element node that creates child nodes for its container's elements.
	/// </summary>
	public class ParentNode : ElementNode
	{
		public ParentNode(CacheBase reference, CounterHost host) : base(reference, host)
		{
		}

		protected override TreeNode CreateEntry(IStorageProvider provider)
		{
			TreeNode node = container.GetChildren().GetItemByKey(provider);
			Trace.Assert(node != null, "parent != null");
			return new ChildNode(this, (IndexedCounterHost)(object)node);
		}

		protected override void OnLoading()
		{
			base.OnLoading();
			// All three conditions must hold, so any reference, visibility or remaining child
			// keeps the node attached.
			if (!HasReferences() && !this.IsVisible() && GetChildren().Count == 0)
			{
				context.DetachEntryInternal(this);
			}
		}
	}
}
