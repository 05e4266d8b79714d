/*
 * Gathers the change links ReferenceBindingHost uses for string references, flags, fonts,
 * referenced values and model references. Each link records an apply side or a revert side, and
 * where constructors take a host and a value, their argument order picks that side. Apply and
 * Revert run the base work first and then write their side to the host's target with isApplying
 * raised. Some links mark an unset side with has-flags, while the string and font links use null,
 * so those two cannot record a null value to write.
 */
using System;
using App.Selection;
using App.Tabs;
using Panels;

namespace Modifications
{
	public partial class ReferenceBindingHost : HostBase
	{
		/// <summary>
		/// Records a change of a string reference.
		/// </summary>
		protected class StringReferenceLink : SelectionBase
		{
			private readonly ReferenceBindingHost host;
			private readonly string applyValue;
			private readonly string revertValue;

			/// <summary>
			/// Value first records the apply string; the revert side is set to null, which here
			/// means unset.
			/// </summary>
			public StringReferenceLink(string value, ReferenceBindingHost host)
			{
				this.host = host;
				applyValue = value;
				revertValue = null;
			}

			public StringReferenceLink(ReferenceBindingHost host, string value)
			{
				this.host = host;
				applyValue = null;
				revertValue = value;
			}

			public override void Apply()
			{
				base.Apply();
				// Null means there is no apply value, so nothing is written and only the base work
				// happens.
				if (applyValue != null)
				{
					host.isApplying = true;
					host.GetTarget().SetReference(applyValue);
					host.isApplying = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (revertValue != null)
				{
					host.isApplying = true;
					host.GetTarget().SetReference(revertValue);
					host.isApplying = false;
				}
			}

			/// <summary>
			/// object.Equals compares the strings by value, and two nulls count as equal, so a link
			/// built with a null value reports true.
			/// </summary>
			public override bool IsLinked
			{
				get
				{
					return object.Equals(applyValue, revertValue);
				}
			}
		}

		/// <summary>
		/// Records a change of a flag.
		/// </summary>
		protected partial class FlagLink : SelectionBase
		{
			/// <summary>
			/// hasApplyValue, not the value itself, decides whether the write happens.
			/// </summary>
			public override void Apply()
			{
				base.Apply();
				if (hasApplyValue)
				{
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
			/// True only when both sides are recorded and equal under ==.
			/// </summary>
			public override bool IsLinked
			{
				get
				{
					return hasApplyValue && hasRevertValue && applyValue == revertValue;
				}
			}
		}

		/// <summary>
		/// Records a change of a font.
		/// </summary>
		protected class ItemLink : SelectionBase
		{
			private readonly ReferenceBindingHost host;
			private readonly FontDescriptor applyValue;
			private readonly FontDescriptor revertValue;

			/// <summary>
			/// A null font passed here leaves the link with no apply value.
			/// </summary>
			public ItemLink(FontDescriptor value, ReferenceBindingHost host)
			{
				this.host = host;
				applyValue = value;
				revertValue = null;
			}

			public ItemLink(ReferenceBindingHost host, FontDescriptor value)
			{
				this.host = host;
				applyValue = null;
				revertValue = value;
			}

			public override void Apply()
			{
				base.Apply();
				if (applyValue != null)
				{
					host.isApplying = true;
					host.GetTarget().SetValue(applyValue);
					host.isApplying = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (revertValue != null)
				{
					host.isApplying = true;
					host.GetTarget().SetValue(revertValue);
					host.isApplying = false;
				}
			}

			/// <summary>
			/// object.Equals is true for the same reference or two nulls, false when only one side
			/// is null, and otherwise uses FontDescriptor's Equals.
			/// </summary>
			public override bool IsLinked
			{
				get
				{
					return object.Equals(applyValue, revertValue);
				}
			}
		}

		/// <summary>
		/// Records a change of a referenced value.
		/// </summary>
		protected partial class ValueLink : SelectionBase
		{
			/// <summary>
			/// Writes only a recorded apply side, after the base work.
			/// </summary>
			public override void Apply()
			{
				base.Apply();
				if (hasApplyValue)
				{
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

			public override bool IsLinked
			{
				get
				{
					return hasApplyValue && hasRevertValue && applyValue == revertValue;
				}
			}
		}

		/// <summary>
		/// Records a change of a model reference.
		/// </summary>
		protected class ModelLink : SelectionBase
		{
			private readonly ReferenceBindingHost host;
			private readonly bool hasApplyValue;
			private readonly ModelReference applyValue;
			private readonly bool hasRevertValue;
			private readonly ModelReference revertValue;

			/// <summary>
			/// Value first records the apply reference and sets hasApplyValue.
			/// </summary>
			public ModelLink(ModelReference value, ReferenceBindingHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public ModelLink(ReferenceBindingHost host, ModelReference value)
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
			/// Both sides must be recorded; the == of ModelReference then decides.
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
