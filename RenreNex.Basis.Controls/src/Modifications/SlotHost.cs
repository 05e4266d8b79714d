/*
 * Gathers the change links SlotHost uses for segment kinds, flags, indexes, object references,
 * object values, alternate flags, alternate references and colors. ObjectSlotLink, FlagSlotLink,
 * IndexSlotLink and CountSlotLink pick their side by constructor argument order and mark it with a
 * has-flag. Apply and Revert run the base work and then write the recorded side to the host's
 * target while isApplying is raised. CountSlotLink and Definitions write through
 * SetAlternateValue, the others through SetValue.
 */
using App.Selection;
using App.Tabs;

namespace Modifications
{
	public partial class SlotHost : HostBase
	{
		/// <summary>
		/// Records a change of a segment kind.
		/// </summary>
		protected class ObjectSlotLink : SelectionBase
		{
			/// <summary>
			/// A given constructor sets the fields of only one side; the other side keeps its
			/// has-flag false and its default value.
			/// </summary>
			private readonly SlotHost host;
			private readonly bool hasApplyValue;
			private readonly SegmentKind applyValue;
			private readonly bool hasRevertValue;
			private readonly SegmentKind revertValue;

			/// <summary>
			/// Value first: records the segment kind to apply.
			/// </summary>
			public ObjectSlotLink(SegmentKind value, SlotHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			/// <summary>
			/// Host first: records the segment kind to restore on Revert.
			/// </summary>
			public ObjectSlotLink(SlotHost host, SegmentKind value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}

			/// <summary>
			/// The base work runs first, then the segment kind is written if one was recorded.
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
			/// Enum values compare by value, and both sides must be recorded.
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
		/// Records a change of a flag.
		/// </summary>
		protected class FlagSlotLink : SelectionBase
		{
			private readonly SlotHost host;
			private readonly bool hasApplyValue;
			private readonly bool applyValue;
			private readonly bool hasRevertValue;
			private readonly bool revertValue;

			/// <summary>
			/// Records the flag for Apply; the revert side stays unset.
			/// </summary>
			public FlagSlotLink(bool value, SlotHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public FlagSlotLink(SlotHost host, bool value)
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
			/// A false on both recorded sides counts as linked just as true does, since the
			/// has-flags, not the values, mark presence.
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
		/// Records a change of an index.
		/// </summary>
		protected class IndexSlotLink : SelectionBase
		{
			private readonly SlotHost host;
			private readonly bool hasApplyValue;
			private readonly int applyValue;
			private readonly bool hasRevertValue;
			private readonly int revertValue;

			/// <summary>
			/// Records the index to apply; 0 is a valid recorded value because hasApplyValue marks
			/// it.
			/// </summary>
			public IndexSlotLink(int value, SlotHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public IndexSlotLink(SlotHost host, int value)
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
			/// Linked when both indexes are recorded and equal, say 2 and 2.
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
		/// Records a change of an object reference.
		/// </summary>
		protected partial class ObjectRefSlotLink : SelectionBase
		{
			/// <summary>
			/// Written through SetValue only when hasApplyValue is set.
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
			/// Both sides must be recorded; the == of the field type then decides.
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
		/// Records a change of an object value.
		/// </summary>
		protected partial class ObjectValueSlotLink : SelectionBase
		{
			/// <summary>
			/// Writes the apply side through SetValue after the base work.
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
			/// Needs both sides recorded before it compares them.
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
		/// Records a change of an alternate flag.
		/// </summary>
		protected class CountSlotLink : SelectionBase
		{
			private readonly SlotHost host;
			private readonly bool hasApplyValue;
			private readonly bool applyValue;
			private readonly bool hasRevertValue;
			private readonly bool revertValue;

			/// <summary>
			/// Value first records the alternate flag for Apply.
			/// </summary>
			public CountSlotLink(bool value, SlotHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public CountSlotLink(SlotHost host, bool value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}

			/// <summary>
			/// Writes through SetAlternateValue, not SetValue, so it changes the target's alternate
			/// value.
			/// </summary>
			public override void Apply()
			{
				base.Apply();
				if (hasApplyValue)
				{
					host.isApplying = true;
					host.GetTarget().SetAlternateValue(applyValue);
					host.isApplying = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasRevertValue)
				{
					host.isApplying = true;
					host.GetTarget().SetAlternateValue(revertValue);
					host.isApplying = false;
				}
			}

			/// <summary>
			/// Linked only when both alternate flags are recorded and equal.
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
		/// Records a change of an alternate reference.
		/// </summary>
		protected partial class Definitions : SelectionBase
		{
			/// <summary>
			/// Like CountSlotLink, this goes through SetAlternateValue.
			/// </summary>
			public override void Apply()
			{
				base.Apply();
				if (hasApplyValue)
				{
					host.isApplying = true;
					host.GetTarget().SetAlternateValue(applyValue);
					host.isApplying = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasRevertValue)
				{
					host.isApplying = true;
					host.GetTarget().SetAlternateValue(revertValue);
					host.isApplying = false;
				}
			}

			/// <summary>
			/// Requires both sides recorded; the == of the field type then decides.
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
		/// Records a change of a color.
		/// </summary>
		protected partial class ColorSlotLink : SelectionBase
		{
			/// <summary>
			/// Writes the recorded color through SetValue after the base work.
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
			/// Both sides recorded and equal under == counts as linked.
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
