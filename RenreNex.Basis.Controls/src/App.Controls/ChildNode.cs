#define TRACE
using System.Diagnostics;
using App.TreeNodes;
using ModelElement = App.Events.ModelElement;

namespace App.Controls
{
	/// <summary>
	/// Represents a content node that belongs to a parent node.
	/// </summary>
	public class ChildNode : ContentNode
	{
		public ChildNode(ParentNode parentNode, IndexedCounterHost host) : base(parentNode, host)
		{
		}

		protected override TreeItem CreateEntry()
		{
			// The owner panel must exist; the assert traces a null.
			TreeItem item = owner.GetCurrentEntry();
			Trace.Assert(item != null, "parent != null");
			return new PartList(this, (DefaultPanel)(object)item);
		}

		protected override void OnUnloaded()
		{
			base.OnUnloaded();
			// A child that is neither referenced nor shown leaves its parent element, and the
			// parent leaves its cache when it is left unreferenced, hidden and childless.
			if (!this.HasActivations() && !this.IsShown())
			{
				ModelElement parent = this.GetHost();
				parent.DetachEntry(this);
				if (!parent.HasReferences() && !parent.IsVisible() && parent.GetChildren().Count == 0)
				{
					parent.GetContext().DetachEntryInternal(parent);
				}
			}
		}
	}
}
