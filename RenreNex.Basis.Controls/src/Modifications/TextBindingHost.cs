/*
 * TextLink records one text change for TextBindingHost: the constructor's argument order picks the
 * apply or revert side, and Apply or Revert writes that text to the host's target through SetText
 * with isApplying raised.
 */
using App.Tabs;

namespace Modifications
{
	public partial class TextBindingHost : HostBase
	{
		/// <summary>
		/// Records a text change.
		/// </summary>
		protected class TextLink : SelectionBase
		{
			private readonly TextBindingHost host;
			/// <summary>
			/// hasApplyValue marks the side as set, so a null text can still be recorded and
			/// written.
			/// </summary>
			private readonly bool hasApplyValue;
			private readonly string applyValue;
			private readonly bool hasRevertValue;
			private readonly string revertValue;

			public TextLink(string value, TextBindingHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public TextLink(TextBindingHost host, string value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}

			public override void Apply()
			{
				base.Apply();
				if (hasApplyValue)
				{
					host.isApplying = true;
					host.GetTarget().SetText(applyValue);
					host.isApplying = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasRevertValue)
				{
					host.isApplying = true;
					host.GetTarget().SetText(revertValue);
					host.isApplying = false;
				}
			}

			public override bool IsLinked
			{
				get
				{
					// String == compares contents, so two equal texts held in different objects
					// still count as linked.
					return hasApplyValue && hasRevertValue && applyValue == revertValue;
				}
			}
		}
	}
}
