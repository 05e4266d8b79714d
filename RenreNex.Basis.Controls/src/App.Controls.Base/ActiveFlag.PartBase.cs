using Nodes;

namespace App.Controls.Base
{
	/// <summary>
	/// Represents a flag item whose parts switch it on while they hold content.
	/// </summary>
	public abstract partial class ActiveFlag
	{
		protected abstract class PartBase : FlagsItem.IndexedCounterState
		{
			protected abstract class PartBaseView : global::Adapters.TreeNode.ChildSlot.ExpandableChildSlot
			{
				private ActiveFlag flag;

				protected PartBaseView(ActiveFlag.PartBase part) : base(part)
				{
					// The owning flag is resolved once, when the view is built.
					flag = (ActiveFlag)(object)part.GetOwner();
				}

				protected override void Refresh()
				{
					base.Refresh();
					// Activity follows whether the view currently has content.
					flag.SetActive(base.GetContent() != null);
				}
			}
		}
	}
}
