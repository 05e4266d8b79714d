using App.Controls.Base;
using Core;

namespace App.Controls
{
	/// <summary>
	/// Represents a view link that holds content.
	/// </summary>
	public abstract class ContentNode : ViewLink
	{
		protected ContentNode(ElementNode element, VariableNode variable) : base(element, variable)
		{
		}

		/// <summary>
		/// True only while the node shows an entry.
		/// </summary>
		public override bool HasContent()
		{
			return GetCurrentEntry() != null;
		}

		protected class PartNode : ActiveFlag.PartBase
		{
			protected class PartView : ActiveFlag.PartBase.PartBaseView
			{
				private ContentNode.PartNode part;

				public PartView(ContentNode.PartNode part) : base(part)
				{
					this.part = part;
				}

				public override string GetLabel()
				{
					return "(part)";
				}

				/// <summary>
				/// Shows the node's context key as text.
				/// </summary>
				public override string GetText()
				{
					return VersionedName.SafeDisplay(this.GetNode().GetContext().Name());
				}
			}
		}
	}
}
