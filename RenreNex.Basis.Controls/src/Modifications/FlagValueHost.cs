/*
 * Records one boolean change for FlagValueHost as a link whose Apply and Revert each write a
 * stored flag to the host's target.
 */
using App.Tabs;

namespace Modifications
{
	public partial class FlagValueHost : HostBase
	{
		/// <summary>
		/// Records a change of a flag.
		/// </summary>
		protected class FlagValueLink : SelectionBase
		{
			private readonly FlagValueHost host;
			private readonly bool hasApplyValue;
			private readonly bool applyValue;
			private readonly bool hasRevertValue;
			private readonly bool revertValue;

			/// <summary>
			/// Argument order picks the side: value first records the apply value, host first
			/// records the revert value, and the other side stays unset.
			/// </summary>
			public FlagValueLink(bool value, FlagValueHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public FlagValueLink(FlagValueHost host, bool value)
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
					// The host's isApplying flag is true while the target is written and false
					// again afterwards.
					host.isApplying = true;
					host.GetTarget().SetValue(applyValue);
					host.isApplying = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasRevertValue)
				{
					host.isApplying = true;
					host.GetTarget().SetValue(revertValue);
					host.isApplying = false;
				}
			}

			/// <summary>
			/// True only when both sides are recorded and hold the same flag.
			/// </summary>
			public override bool IsLinked
			{
				get
				{
					return hasApplyValue && hasRevertValue && applyValue == revertValue;
				}
			}
		}
	}
}
