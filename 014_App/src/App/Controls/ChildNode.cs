#define TRACE
using System.Diagnostics;
using App.Core2;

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
			TreeItem item = owner.GetPanel();
			Trace.Assert(item != null, "parent != null");
			return new PartList(this, (DefaultPanel)(object)item);
		}

		protected override void OnUnloaded()
		{
			base.OnUnloaded();
			// A held child that cannot add a reference detaches, and may then unload its parent if
			// it was the last child.
			if (!this.IsUnheld() && !this.AddReference())
			{
				parent.DetachEntry((TreeNode)this);
				if (!parent.HasReferences() && !parent.IsVisible() && parent.GetChildren().Count == 0)
				{
					parent.GetContext().Unload(parent);
				}
			}
		}
	}
}
