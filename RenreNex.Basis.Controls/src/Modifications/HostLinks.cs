/*
 * Defines eleven link classes nested in four hosts, each holding its host and one recorded value,
 * either to apply or to revert. Which side is recorded follows from the constructor's argument
 * order: value then host records an apply value, host then value records a revert value. A paired
 * flag marks the side that was given, and the other side keeps its default of false and null or
 * zero. The geometry links hold a GeometryValue, an object or an int; every other link holds an
 * object.
 */
using System;
using App.Selection;

namespace Modifications
{
	public partial class GeometryHost
	{
		protected partial class CloneLink
		{
			private readonly GeometryHost host;
			/// <summary>
			/// hasApplyValue and hasRevertValue are never both true here, since each of these
			/// constructors sets one of them and leaves the other false.
			/// </summary>
			private readonly bool hasApplyValue;
			private readonly GeometryValue applyValue;
			private readonly bool hasRevertValue;
			private readonly GeometryValue revertValue;

			/// <summary>
			/// Value first, host second records an apply value: CloneLink(v, h) stores v as
			/// applyValue and sets hasApplyValue.
			/// </summary>
			public CloneLink(GeometryValue value, GeometryHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			/// <summary>
			/// Host first records a revert value; since both overloads exist, swapping the
			/// arguments at a call site still compiles but flips the side recorded.
			/// </summary>
			public CloneLink(GeometryHost host, GeometryValue value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

		protected partial class ReferenceLink
		{
			private readonly GeometryHost host;
			private readonly bool hasApplyValue;
			/// <summary>
			/// With ReferenceLink(null, h) the flag is true while applyValue is null, so the flag,
			/// not the value, tells that an apply value was given.
			/// </summary>
			private readonly object applyValue;
			private readonly bool hasRevertValue;
			private readonly object revertValue;

			public ReferenceLink(object value, GeometryHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public ReferenceLink(GeometryHost host, object value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

		protected partial class NamedLink
		{
			private readonly GeometryHost host;
			private readonly bool hasApplyValue;
			/// <summary>
			/// NamedLink(h, 5) leaves applyValue at 0 with hasApplyValue false, while NamedLink(0,
			/// h) stores 0 with the flag true, so only the flag tells these apart.
			/// </summary>
			private readonly int applyValue;
			private readonly bool hasRevertValue;
			private readonly int revertValue;

			public NamedLink(int value, GeometryHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public NamedLink(GeometryHost host, int value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

	}

	public partial class SlotHost
	{
		protected partial class ObjectRefSlotLink
		{
			/// <summary>
			/// Each of the four SlotHost links keeps this same layout of host, apply side and
			/// revert side over object values.
			/// </summary>
			private readonly SlotHost host;
			private readonly bool hasApplyValue;
			private readonly object applyValue;
			private readonly bool hasRevertValue;
			private readonly object revertValue;

			public ObjectRefSlotLink(object value, SlotHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public ObjectRefSlotLink(SlotHost host, object value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

		protected partial class ObjectValueSlotLink
		{
			private readonly SlotHost host;
			private readonly bool hasApplyValue;
			private readonly object applyValue;
			private readonly bool hasRevertValue;
			private readonly object revertValue;

			public ObjectValueSlotLink(object value, SlotHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public ObjectValueSlotLink(SlotHost host, object value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

		protected partial class Definitions
		{
			private readonly SlotHost host;
			private readonly bool hasApplyValue;
			private readonly object applyValue;
			private readonly bool hasRevertValue;
			private readonly object revertValue;

			public Definitions(object value, SlotHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public Definitions(SlotHost host, object value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

		protected partial class ColorSlotLink
		{
			private readonly SlotHost host;
			private readonly bool hasApplyValue;
			private readonly object applyValue;
			private readonly bool hasRevertValue;
			private readonly object revertValue;

			/// <summary>
			/// The color is held as an object, so nothing checks its type when the link is made.
			/// </summary>
			public ColorSlotLink(object value, SlotHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public ColorSlotLink(SlotHost host, object value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

	}

	public partial class ValueBindingHost
	{
		protected partial class ObjectLink
		{
			/// <summary>
			/// ObjectLink and NumberLink both keep their values as objects; NumberLink's fields do
			/// not narrow the value to a number.
			/// </summary>
			private readonly ValueBindingHost host;
			private readonly bool hasApplyValue;
			private readonly object applyValue;
			private readonly bool hasRevertValue;
			private readonly object revertValue;

			public ObjectLink(object value, ValueBindingHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public ObjectLink(ValueBindingHost host, object value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

		protected partial class NumberLink
		{
			private readonly ValueBindingHost host;
			private readonly bool hasApplyValue;
			private readonly object applyValue;
			private readonly bool hasRevertValue;
			private readonly object revertValue;

			public NumberLink(object value, ValueBindingHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public NumberLink(ValueBindingHost host, object value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

	}

	public partial class ReferenceBindingHost
	{
		protected partial class FlagLink
		{
			private readonly ReferenceBindingHost host;
			private readonly bool hasApplyValue;
			private readonly object applyValue;
			private readonly bool hasRevertValue;
			private readonly object revertValue;

			/// <summary>
			/// A bool passed here is boxed into applyValue, and hasApplyValue records that the
			/// apply side was given.
			/// </summary>
			public FlagLink(object value, ReferenceBindingHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			public FlagLink(ReferenceBindingHost host, object value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

		protected partial class ValueLink
		{
			private readonly ReferenceBindingHost host;
			private readonly bool hasApplyValue;
			private readonly object applyValue;
			private readonly bool hasRevertValue;
			private readonly object revertValue;

			public ValueLink(object value, ReferenceBindingHost host)
			{
				this.host = host;
				hasApplyValue = true;
				applyValue = value;
			}

			/// <summary>
			/// ValueLink(h, v) records only a revert value, leaving applyValue null and
			/// hasApplyValue false.
			/// </summary>
			public ValueLink(ReferenceBindingHost host, object value)
			{
				this.host = host;
				hasRevertValue = true;
				revertValue = value;
			}
		}

	}

}
