using System;
using App.Selection;
using Model;

namespace Modifications
{
	/// <summary>
	/// The shape layer of a node: the shape element with its segment mode, lock and handle size,
	/// whose changes are reported to the node by kind.
	/// </summary>
	public class ShapeLayer : Flows.ShapeElement
	{
		private SegmentKind segment;
		private bool isEnabled = true;
		private bool isLocked;
		private int size = 1;
		private SourceHandler changed;

		public ShapeLayer()
		{
			AddAfterChange(new ScrollHandler(OnElementChanged));
		}

		public void AddChangedHandler(SourceHandler handler)
		{
			changed += handler;
		}

		public void RemoveChangedHandler(SourceHandler handler)
		{
			changed -= handler;
		}

		/// <summary>
		/// Whether the outline is drawn.
		/// </summary>
		public bool HasBorder
		{
			get { return GetBordered(); }
			set { SetBordered(value); }
		}

		public int BorderThickness
		{
			get { return GetBorderWidth(); }
			set { SetBorderWidth(value); }
		}

		/// <summary>
		/// The outline color, as ARGB.
		/// </summary>
		public int BorderColor
		{
			get { return GetBorderBrush(); }
			set { SetBorderBrush(value); }
		}

		/// <summary>
		/// The dash style of the outline: 0 for a solid line.
		/// </summary>
		public int BorderStyle
		{
			get { return GetBorderDash(); }
			set { SetBorderDash(value); }
		}

		public bool HasFill
		{
			get { return GetFilled(); }
			set { SetFilled(value); }
		}

		/// <summary>
		/// The fill color, as ARGB.
		/// </summary>
		public int FillColor
		{
			get { return GetFillBrush(); }
			set { SetFillBrush(value); }
		}

		/// <summary>
		/// The fill opacity, from 0 to 1.
		/// </summary>
		public double FillStyle
		{
			get { return GetFillOpacity(); }
			set { SetFillOpacity(value); }
		}

		/// <summary>
		/// Whether the outline is a straight segment or a polyline.
		/// </summary>
		public SegmentKind Segment
		{
			get { return segment; }
			set
			{
				if (segment != value)
				{
					segment = value;
					OnChanged(GridKind.Segment);
				}
			}
		}

		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled != value)
				{
					isEnabled = value;
					OnChanged(GridKind.Restyled);
				}
			}
		}

		public bool IsLocked
		{
			get { return isLocked; }
			set
			{
				if (isLocked != value)
				{
					isLocked = value;
					OnChanged(GridKind.Restyled);
				}
			}
		}

		/// <summary>
		/// The size of the handles drawn around the outline.
		/// </summary>
		public int Size
		{
			get { return size; }
			set
			{
				if (size != value)
				{
					size = value;
					OnChanged(GridKind.Resized);
				}
			}
		}

		/// <summary>
		/// The width of the outline.
		/// </summary>
		public int GetOutlineWidth()
		{
			return GetBorderWidth();
		}

		/// <summary>
		/// Reports a change of the layer to its node.
		/// </summary>
		public void OnChanged(GridKind kind)
		{
			if (changed != null)
			{
				changed(this, kind);
			}
		}

		private void OnElementChanged(Flows.ShapeElement shape, Placement member)
		{
			switch (member)
			{
				case Placement.Bordered:
					OnChanged(GridKind.BorderAvailability);
					return;
				case Placement.BorderWidth:
					OnChanged(GridKind.BorderThickness);
					return;
				case Placement.BorderBrush:
					OnChanged(GridKind.BorderColor);
					return;
				case Placement.BorderDash:
					OnChanged(GridKind.BorderStyle);
					return;
				case Placement.Filled:
					OnChanged(GridKind.FillAvailability);
					return;
				case Placement.FillBrush:
					OnChanged(GridKind.FillColor);
					return;
				case Placement.FillOpacity:
					OnChanged(GridKind.FillStyle);
					return;
				default:
					OnChanged(GridKind.Restyled);
					return;
			}
		}
	}
}
