/*
 * Connects a shape layer to six editor bindings: segment kind, border thickness, border color,
 * border style, fill color and fill style. While bound, it listens to the layer's change
 * notifications and routes each kind to the bindings it concerns. A value kind makes one binding
 * refresh its value, and a border or fill availability change makes the dependent bindings refresh
 * whether they can bind. The listener is added after PushToTarget and removed after PullFromTarget
 * only when no binding is updating, and the binding last seen updating is cached to shorten that
 * check.
 */
using System;
using App.Selection;
using App.Tabs;

namespace Modifications
{
	/// <summary>
	/// Binds the segment, border and fill settings of a shape layer to the property editors.
	/// </summary>
	public partial class ParameterBinder : BindingController
	{
		private readonly FlagParameter flagParameter;
		private readonly IndexParameter indexParameter;
		private readonly NameParameter nameParameter;
		private readonly ValueParameter valueParameter;
		private readonly SelectionParameter selectionParameter;
		private readonly OptionParameter optionParameter;
		/// <summary>
		/// The binding last seen updating, or null; IsAnyUpdating reads and rewrites it.
		/// </summary>
		private ParameterBinderBase activeBinder;

		public ParameterBinder(ShapeLayer layer) : base(layer)
		{
			flagParameter = new FlagParameter(this);
			indexParameter = new IndexParameter(this);
			nameParameter = new NameParameter(this);
			valueParameter = new ValueParameter(this);
			selectionParameter = new SelectionParameter(this);
			optionParameter = new OptionParameter(this);
			activeBinder = null;
		}

		public void SetState(GridKind kind)
		{
		}

		public void ResetState(GridKind kind)
		{
		}

		/// <summary>
		/// BorderAvailability reaches the three border bindings, FillAvailability the two fill
		/// bindings, and each value kind exactly one binding. The segment binding gets no
		/// availability refresh, since it always binds. Kinds not listed fall to default and are
		/// ignored.
		/// </summary>
		private void OnLayerChanged(ShapeLayer layer, GridKind kind)
		{
			switch (kind)
			{
				default:
					return;
				case GridKind.Segment:
					flagParameter.NotifyValueChanged();
					return;
				case GridKind.BorderAvailability:
					indexParameter.RefreshAvailability();
					nameParameter.RefreshAvailability();
					valueParameter.RefreshAvailability();
					return;
				case GridKind.BorderThickness:
					indexParameter.NotifyValueChanged();
					return;
				case GridKind.BorderColor:
					nameParameter.NotifyValueChanged();
					return;
				case GridKind.BorderStyle:
					valueParameter.NotifyValueChanged();
					return;
				case GridKind.FillAvailability:
					selectionParameter.RefreshAvailability();
					optionParameter.RefreshAvailability();
					return;
				case GridKind.FillColor:
					selectionParameter.NotifyValueChanged();
					return;
				case GridKind.FillStyle:
					optionParameter.NotifyValueChanged();
					return;
			}
		}

		/// <summary>
		/// The base push runs first; subscribing is skipped while any binding is updating.
		/// </summary>
		protected override void PushToTarget()
		{
			base.PushToTarget();
			if (!IsAnyUpdating)
			{
				((ShapeLayer)target).AddChangedHandler(new SourceHandler(OnLayerChanged));
			}
		}

		/// <summary>
		/// A new delegate over the same method and instance compares equal, under delegate
		/// equality, to the one added in PushToTarget.
		/// </summary>
		protected override void PullFromTarget()
		{
			base.PullFromTarget();
			if (!IsAnyUpdating)
			{
				((ShapeLayer)target).RemoveChangedHandler(new SourceHandler(OnLayerChanged));
			}
		}

		/// <summary>
		/// Changes activeBinder as a side effect. The cached binding is asked first, and if it is
		/// still updating the answer is true at once. Otherwise the cache is cleared and all six
		/// bindings are scanned in declaration order; the first one updating is cached, and false
		/// with an empty cache means none is. Example: with only the border color binding updating,
		/// the scan tests segment, thickness, then color, caches color, and the next call asks
		/// color alone.
		/// </summary>
		private bool IsAnyUpdating
		{
			get
			{
				if (activeBinder != null)
				{
					if (activeBinder.IsUpdating())
					{
						return true;
					}
					activeBinder = null;
				}

				// A new array on each call; its order fixes the scan order.
				ParameterBinderBase[] binders = new ParameterBinderBase[]
				{
					flagParameter,
					indexParameter,
					nameParameter,
					valueParameter,
					selectionParameter,
					optionParameter
				};
				foreach (ParameterBinderBase binder in binders)
				{
					if (binder.IsUpdating())
					{
						activeBinder = binder;
						return true;
					}
				}

				activeBinder = null;
				return false;
			}
		}

		protected abstract class ParameterBinderBase : BindingController.Binding
		{
			protected ParameterBinderBase(ParameterBinder binder) : base(binder)
			{
			}

			/// <summary>
			/// Same call as the base, cast to ShapeLayer.
			/// </summary>
			protected new ShapeLayer Target()
			{
				return (ShapeLayer)base.Target();
			}
		}

		/// <summary>
		/// Binds the segment kind.
		/// </summary>
		protected class FlagParameter : ParameterBinderBase
		{
			public FlagParameter(ParameterBinder binder) : base(binder)
			{
			}

			public override event EventHandler ValueChanged
			{
				add
				{
				}
				remove
				{
				}
			}

			/// <summary>
			/// Segment is always bindable, unlike the border and fill bindings.
			/// </summary>
			public override bool CanBind
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// A value that cannot unbox to SegmentKind makes the cast throw.
			/// </summary>
			public override object Value
			{
				get
				{
					return Target().Segment;
				}
				set
				{
					Target().Segment = (SegmentKind)value;
				}
			}
		}

		/// <summary>
		/// Binds the border thickness.
		/// </summary>
		protected class IndexParameter : ParameterBinderBase
		{
			public IndexParameter(ParameterBinder binder) : base(binder)
			{
			}

			/// <summary>
			/// Follows HasBorder, so the thickness binding is available only while the layer has a
			/// border.
			/// </summary>
			public override bool CanBind
			{
				get
				{
					return Target().HasBorder;
				}
			}

			public override object Value
			{
				get
				{
					return ReadIndex(Target());
				}
				set
				{
					WriteIndex(Target(), value);
				}
			}

			/// <summary>
			/// Returns null when the layer has no border, otherwise the thickness boxed as an
			/// object.
			/// </summary>
			protected static object ReadIndex(ShapeLayer layer)
			{
				if (!layer.HasBorder)
				{
					return null;
				}
				return layer.BorderThickness;
			}

			/// <summary>
			/// A write to a layer without a border is dropped silently; with a border, the value
			/// must be a boxed int. Example: with HasBorder false, writing 3 leaves the layer as it
			/// was.
			/// </summary>
			protected static void WriteIndex(ShapeLayer layer, object value)
			{
				if (layer.HasBorder)
				{
					layer.BorderThickness = (int)value;
				}
			}
		}

		/// <summary>
		/// Binds the border color.
		/// </summary>
		protected partial class NameParameter : ParameterBinderBase
		{
			public NameParameter(ParameterBinder binder) : base(binder)
			{
			}

			/// <summary>
			/// Color is bindable only while the layer has a border.
			/// </summary>
			public override bool CanBind
			{
				get
				{
					return Target().HasBorder;
				}
			}

			public override object Value
			{
				get
				{
					return ReadName(Target());
				}
				set
				{
					WriteName(Target(), value);
				}
			}

			/// <summary>
			/// Null without a border, else the border color.
			/// </summary>
			protected static object ReadName(ShapeLayer layer)
			{
				if (!layer.HasBorder)
				{
					return null;
				}
				return layer.BorderColor;
			}
		}

		/// <summary>
		/// Binds the border style.
		/// </summary>
		protected partial class ValueParameter : ParameterBinderBase
		{
			public ValueParameter(ParameterBinder binder) : base(binder)
			{
			}

			public override bool CanBind
			{
				get
				{
					return Target().HasBorder;
				}
			}

			public override object Value
			{
				get
				{
					return ReadValue(Target());
				}
				set
				{
					WriteValue(Target(), value);
				}
			}

			/// <summary>
			/// Null without a border, else the border style.
			/// </summary>
			protected static object ReadValue(ShapeLayer layer)
			{
				if (!layer.HasBorder)
				{
					return null;
				}
				return layer.BorderStyle;
			}
		}

		/// <summary>
		/// Binds the fill color.
		/// </summary>
		protected partial class SelectionParameter : ParameterBinderBase
		{
			public SelectionParameter(ParameterBinder binder) : base(binder)
			{
			}

			/// <summary>
			/// Fill color is bindable only while HasFill is true.
			/// </summary>
			public override bool CanBind
			{
				get
				{
					return Target().HasFill;
				}
			}

			public override object Value
			{
				get
				{
					return ReadSelection(Target());
				}
				set
				{
					WriteSelection(Target(), value);
				}
			}

			/// <summary>
			/// Null without a fill, else the fill color.
			/// </summary>
			protected static object ReadSelection(ShapeLayer layer)
			{
				if (!layer.HasFill)
				{
					return null;
				}
				return layer.FillColor;
			}
		}

		/// <summary>
		/// Binds the fill style.
		/// </summary>
		protected partial class OptionParameter : ParameterBinderBase
		{
			public OptionParameter(ParameterBinder binder) : base(binder)
			{
			}

			public override bool CanBind
			{
				get
				{
					return Target().HasFill;
				}
			}

			public override object Value
			{
				get
				{
					return ReadOption(Target());
				}
				set
				{
					WriteOption(Target(), value);
				}
			}

			/// <summary>
			/// Null without a fill, else the fill style, so any reader of Value must accept null.
			/// </summary>
			protected static object ReadOption(ShapeLayer layer)
			{
				if (!layer.HasFill)
				{
					return null;
				}
				return layer.FillStyle;
			}
		}
	}
}
