/*
 * Gathers the change links GeometryHost uses for cloneable values, references, integers and
 * offsets. Each link keeps an apply side and a revert side. Apply and Revert first run the base
 * work and then write their side to the host's target with the host's isApplying flag raised, and
 * IsLinked tells whether both sides hold the same value.
 */
using System;
using App.Tabs;
using Panels;

namespace Modifications
{
	public partial class GeometryHost : HostBase
	{
		/// <summary>
		/// Records a change of a cloneable value.
		/// </summary>
		protected partial class CloneLink : SelectionBase
		{
			/// <summary>
			/// Passes the target a Clone of the recorded value rather than the recorded object; a
			/// null side is skipped.
			/// </summary>
			public override void Apply()
			{
				base.Apply();
				if (applyValue != null)
				{
					host.isApplying = true;
					host.GetTarget().SetValue(applyValue.Clone());
					host.isApplying = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (revertValue != null)
				{
					host.isApplying = true;
					host.GetTarget().SetValue(revertValue.Clone());
					host.isApplying = false;
				}
			}

			/// <summary>
			/// With both sides present, it compares their geometries through object.Equals rather
			/// than comparing the values. Otherwise both sides must be null to count as linked,
			/// since object.Equals of null and a non-null value is false.
			/// </summary>
			public override bool IsLinked
			{
				get
				{
					if (applyValue != null && revertValue != null)
					{
						ShapeGeometry applyGeometry = applyValue.GetGeometry();
						ShapeGeometry revertGeometry = revertValue.GetGeometry();
						return object.Equals(applyGeometry, revertGeometry);
					}
					return object.Equals(applyValue, revertValue);
				}
			}
		}

		/// <summary>
		/// Records a change of a reference.
		/// </summary>
		protected partial class ReferenceLink : SelectionBase
		{
			/// <summary>
			/// The has-flag, not the value, decides whether the write happens, so any recorded
			/// value is written.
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
		/// Records a change of an integer value.
		/// </summary>
		protected class IntegerLink : SelectionBase
		{
			private readonly GeometryHost host;
			private readonly bool hasApplyValue;
			private readonly int applyValue;
			private readonly bool hasRevertValue;
			private readonly int revertValue;

			/// <summary>
			/// Value first fills the apply side; host first fills the revert side.
			/// </summary>
			public IntegerLink(int value, GeometryHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public IntegerLink(GeometryHost host, int value)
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
			/// Integers compare by value, so linked means both sides are recorded with the same
			/// number, say 5 and 5.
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
		/// Records a change of a named offset.
		/// </summary>
		protected partial class NamedLink : SelectionBase
		{
			/// <summary>
			/// Writes through SetOffset, like OffsetLink, rather than through SetValue.
			/// </summary>
			public override void Apply()
			{
				base.Apply();
				if (hasApplyValue)
				{
					host.isApplying = true;
					host.GetTarget().SetOffset(applyValue);
					host.isApplying = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasRevertValue)
				{
					host.isApplying = true;
					host.GetTarget().SetOffset(revertValue);
					host.isApplying = false;
				}
			}

			/// <summary>
			/// The casts to object make == compare references, so any equality operator of the
			/// field type is not used.
			/// </summary>
			public override bool IsLinked
			{
				get
				{
					return hasApplyValue && hasRevertValue && (object)applyValue == (object)revertValue;
				}
			}
		}

		/// <summary>
		/// Records a change of an offset.
		/// </summary>
		protected class OffsetLink : SelectionBase
		{
			/// <summary>
			/// Same layout as IntegerLink; only the write call differs.
			/// </summary>
			private readonly GeometryHost host;
			private readonly bool hasApplyValue;
			private readonly int applyValue;
			private readonly bool hasRevertValue;
			private readonly int revertValue;

			public OffsetLink(int value, GeometryHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public OffsetLink(GeometryHost host, int value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}

			/// <summary>
			/// base.Apply runs before the offset is written.
			/// </summary>
			public override void Apply()
			{
				base.Apply();
				if (hasApplyValue)
				{
					host.isApplying = true;
					host.GetTarget().SetOffset(applyValue);
					host.isApplying = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasRevertValue)
				{
					host.isApplying = true;
					host.GetTarget().SetOffset(revertValue);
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
	}
}
