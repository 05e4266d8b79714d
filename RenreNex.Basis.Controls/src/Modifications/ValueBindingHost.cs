/*
 * Gathers the change links ValueBindingHost uses for object, string, boolean and numeric values.
 * Each Apply and Revert runs the base work, then writes its recorded side to the host's target
 * through SetValue while the host's isApplying flag is raised. ObjectLink and StringLink decide
 * IsLinked with object.Equals alone, while BoolLink and NumberLink also require both has-flags.
 */
using System;
using App.Tabs;

namespace Modifications
{
	public partial class ValueBindingHost : HostBase
	{
		/// <summary>
		/// Records a change of an object value.
		/// </summary>
		protected partial class ObjectLink : SelectionBase
		{
			/// <summary>
			/// hasApplyValue, not the value, decides whether a write happens.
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
					// object.Equals returns true for two nulls or the same reference, false when
					// only one side is null, and otherwise uses the apply value's Equals.
					return object.Equals(applyValue, revertValue);
				}
			}
		}

		/// <summary>
		/// Records a change of a string value.
		/// </summary>
		protected class StringLink : SelectionBase
		{
			private readonly ValueBindingHost host;
			private readonly bool hasApplyValue;
			private readonly string applyValue;
			private readonly bool hasRevertValue;
			private readonly string revertValue;

			/// <summary>
			/// Value first: the apply side is recorded, and the revert side stays unset and null.
			/// </summary>
			public StringLink(string value, ValueBindingHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public StringLink(ValueBindingHost host, string value)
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
			/// The has-flags are not consulted: an unset side is null, so a link recorded with only
			/// a null string reports true and one recorded with 'x' reports false.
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
		/// Records a change of a boolean value.
		/// </summary>
		protected class BoolLink : SelectionBase
		{
			private readonly ValueBindingHost host;
			private readonly bool hasApplyValue;
			private readonly bool applyValue;
			private readonly bool hasRevertValue;
			private readonly bool revertValue;

			/// <summary>
			/// Value first records the apply flag; host first records the revert flag.
			/// </summary>
			public BoolLink(bool value, ValueBindingHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public BoolLink(ValueBindingHost host, bool value)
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
			/// Requires both sides recorded, so a link holding one side is never linked.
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
		/// Records a change of a numeric value.
		/// </summary>
		protected partial class NumberLink : SelectionBase
		{
			/// <summary>
			/// Writes the recorded number after the base work and skips the write when none was
			/// recorded.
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
			/// Both sides must be recorded first; the == of the number's type then decides.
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
