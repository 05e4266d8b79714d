/*
 * Keeps six bindings of a shape element current: its shape, its border width, brush and dash, and
 * its fill brush and opacity. While active, it listens for the shape's after-change notice and
 * refreshes the slot for the property that changed. Toggling bordered or filled refreshes only the
 * enabled state of the dependent slots. Border and fill slots read null and report disabled while
 * their part is switched off. Subscribing is skipped while any slot is mid-update, and the last
 * busy slot is cached so it is checked first.
 */
using System;
using Factories;
using Model;

namespace Flows
{
	/// <summary>
	/// It observes a shape element and refreshes the bindings of its border and fill.
	/// </summary>
	public partial class SlotController : LayerObserver
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="shape">The observed shape.</param>
		public SlotController(ShapeElement shape) : base(shape)
		{
			valueSlot = new ValueSlot(this);
			indexSlot = new IndexSlot(this);
			primarySlot = new PrimarySlot(this);
			secondarySlot = new SecondarySlot(this);
			tertiarySlot = new TertiarySlot(this);
			quaternarySlot = new QuaternarySlot(this);
			// No slot is known to be updating at start; IsUpdating fills this in.
			activeSlot = null;
		}

		public void ApplyMode(Placement change)
		{
		}

		public void ResetMode(Placement change)
		{
		}

		private void Shape_AfterChange(ShapeElement shape, Placement change)
		{
			// Example: a BorderWidth change refreshes only indexSlot, while a Bordered change
			// re-evaluates enabled on the three border slots. Placement values not listed do
			// nothing.
			switch (change)
			{
				case Placement.Shape:
					valueSlot.Refresh();
					break;
				case Placement.Bordered:
					indexSlot.RefreshEnabled();
					primarySlot.RefreshEnabled();
					secondarySlot.RefreshEnabled();
					break;
				case Placement.BorderWidth:
					indexSlot.Refresh();
					break;
				case Placement.BorderBrush:
					primarySlot.Refresh();
					break;
				case Placement.BorderDash:
					secondarySlot.Refresh();
					break;
				case Placement.Filled:
					tertiarySlot.RefreshEnabled();
					quaternarySlot.RefreshEnabled();
					break;
				case Placement.FillBrush:
					tertiarySlot.Refresh();
					break;
				case Placement.FillOpacity:
					quaternarySlot.Refresh();
					break;
			}
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// The handler is not added or removed while a slot updates, so a write made through a
			// slot leaves the subscription unchanged.
			if (!IsUpdating)
			{
				((ShapeElement)element).AddAfterChange(new ScrollHandler(Shape_AfterChange));
			}
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			if (!IsUpdating)
			{
				((ShapeElement)element).RemoveAfterChange(new ScrollHandler(Shape_AfterChange));
			}
		}

		private bool IsUpdating
		{
			get
			{
				// The slot found busy last time is checked first; once it has finished, the cache
				// is cleared and the full scan runs.
				if (activeSlot != null)
				{
					if (activeSlot.IsUpdating())
					{
						return true;
					}
					activeSlot = null;
				}
				// Slots are scanned in a fixed order and the first busy one is cached. If none is
				// busy the cache stays empty and the result is false.
				if (valueSlot.IsUpdating())
				{
					activeSlot = valueSlot;
					return true;
				}
				if (indexSlot.IsUpdating())
				{
					activeSlot = indexSlot;
					return true;
				}
				if (primarySlot.IsUpdating())
				{
					activeSlot = primarySlot;
					return true;
				}
				if (secondarySlot.IsUpdating())
				{
					activeSlot = secondarySlot;
					return true;
				}
				if (tertiarySlot.IsUpdating())
				{
					activeSlot = tertiarySlot;
					return true;
				}
				if (quaternarySlot.IsUpdating())
				{
					activeSlot = quaternarySlot;
					return true;
				}
				activeSlot = null;
				return false;
			}
		}

		private ValueSlot valueSlot;
		private IndexSlot indexSlot;
		private PrimarySlot primarySlot;
		private SecondarySlot secondarySlot;
		private TertiarySlot tertiarySlot;
		private QuaternarySlot quaternarySlot;
		private SlotBinderBase activeSlot;

		protected abstract class SlotBinderBase : LayerObserver.Binding
		{
			protected SlotBinderBase(SlotController owner) : base(owner)
			{
			}

			protected new ShapeElement GetOwner()
			{
				// Gives the nested slots their owner as a ShapeElement.
				return (ShapeElement)base.GetOwner();
			}
		}

		protected class ValueSlot : SlotBinderBase
		{
			public ValueSlot(SlotController owner) : base(owner)
			{
			}

			public override void AddChangeListener(EventHandler handler)
			{
			}

			public override void RemoveChangeListener(EventHandler handler)
			{
			}

			public override bool IsEnabled()
			{
				return true;
			}

			public override object GetValue()
			{
				return GetOwner().GetShape();
			}

			public override void SetValue(object value)
			{
				// The value must be a Margin, or the cast throws.
				GetOwner().SetShape((Margin)value);
			}
		}

		protected class IndexSlot : SlotBinderBase
		{
			public IndexSlot(SlotController owner) : base(owner)
			{
			}

			/// <summary>
			/// Enabled follows the bordered flag, matching ReadIndex, which gives null when there
			/// is no border.
			/// </summary>
			public override bool IsEnabled()
			{
				return GetOwner().GetBordered();
			}

			public override object GetValue()
			{
				return ReadIndex(GetOwner());
			}

			public override void SetValue(object value)
			{
				WriteIndex(GetOwner(), value);
			}

			protected static object ReadIndex(ShapeElement shape)
			{
				if (!shape.GetBordered())
				{
					return null;
				}
				return shape.GetBorderWidth();
			}

			protected static void WriteIndex(ShapeElement shape, object value)
			{
				// Writes are dropped when the shape has no border, and a value that is not an int
				// throws only when a border is present.
				if (shape.GetBordered())
				{
					shape.SetBorderWidth((int)value);
				}
			}
		}

		protected partial class PrimarySlot : SlotBinderBase
		{
			public PrimarySlot(SlotController owner) : base(owner)
			{
			}

			public override bool IsEnabled()
			{
				return GetOwner().GetBordered();
			}

			public override object GetValue()
			{
				return ReadPrimary(GetOwner());
			}

			public override void SetValue(object value)
			{
				WritePrimary(GetOwner(), value);
			}

			protected static object ReadPrimary(ShapeElement shape)
			{
				if (!shape.GetBordered())
				{
					return null;
				}
				// The border brush is read only when bordered and is null otherwise, the same rule
				// as the width and dash slots.
				return shape.GetBorderBrush();
			}
		}

		protected partial class SecondarySlot : SlotBinderBase
		{
			public SecondarySlot(SlotController owner) : base(owner)
			{
			}

			public override bool IsEnabled()
			{
				return GetOwner().GetBordered();
			}

			public override object GetValue()
			{
				return ReadSecondary(GetOwner());
			}

			public override void SetValue(object value)
			{
				WriteSecondary(GetOwner(), value);
			}

			protected static object ReadSecondary(ShapeElement shape)
			{
				if (!shape.GetBordered())
				{
					return null;
				}
				return shape.GetBorderDash();
			}
		}

		protected partial class TertiarySlot : SlotBinderBase
		{
			public TertiarySlot(SlotController owner) : base(owner)
			{
			}

			public override bool IsEnabled()
			{
				// The fill slots are enabled by the filled flag, not the bordered one.
				return GetOwner().GetFilled();
			}

			public override object GetValue()
			{
				return ReadTertiary(GetOwner());
			}

			public override void SetValue(object value)
			{
				WriteTertiary(GetOwner(), value);
			}

			protected static object ReadTertiary(ShapeElement shape)
			{
				if (!shape.GetFilled())
				{
					return null;
				}
				return shape.GetFillBrush();
			}
		}

		protected partial class QuaternarySlot : SlotBinderBase
		{
			public QuaternarySlot(SlotController owner) : base(owner)
			{
			}

			public override bool IsEnabled()
			{
				return GetOwner().GetFilled();
			}

			public override object GetValue()
			{
				return ReadQuaternary(GetOwner());
			}

			public override void SetValue(object value)
			{
				WriteQuaternary(GetOwner(), value);
			}

			protected static object ReadQuaternary(ShapeElement shape)
			{
				if (!shape.GetFilled())
				{
					return null;
				}
				// Opacity reads as null when the shape is not filled.
				return shape.GetFillOpacity();
			}
		}
	}
}
