/*
 * Builds the arrow shape's style, its behavior plan and an adornment drawn from the arrow's
 * bounds. CreateStyle makes a new ArrowStyle on each call, while CreatePlan makes its ArrowPlan
 * once and keeps it. The adornment adds two crossing diagonal strokes to a canvas when it is
 * constructed and takes them off again in Dispose, so the strokes show for as long as the
 * adornment lives.
 */
using System;
using App.Diagrams.Links;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Diagrams.Parameters;
using Modifications;
using Panels;
using ShapeRendering;

namespace App.Diagrams.Bases
{
	/// <summary>
	/// The base of the arrow shapes.
	/// </summary>
	public abstract partial class ArrowBase : ShapeBase
	{
		/// <summary>
		/// Cached plan; null until CreatePlan is first read.
		/// </summary>
		private IPlan plan;

		public ArrowBase(string name) : base(name)
		{
		}

		protected override ViewHandle CreateStyle()
		{
			return new ArrowStyle(this);
		}

		/// <summary>
		/// Creates the plan on the first read and returns that same object on every later read.
		/// </summary>
		protected override IPlan CreatePlan
		{
			get
			{
				if (plan == null)
				{
					plan = new ArrowPlan(this);
				}
				return plan;
			}
		}

		protected class ArrowStyle : ResizableShape.ViewBase
		{
			/// <summary>
			/// Static and shared by every ArrowStyle; Order returns it, starting at 1.
			/// </summary>
			private static int order = 1;

			private readonly ArrowBase arrow;

			public ArrowStyle(ArrowBase arrow) : base(arrow)
			{
				this.arrow = arrow;
			}

			public override int Order
			{
				get
				{
					return order;
				}
			}
		}

		protected class ArrowPlan : ResizableShape.ShapeBehaviorA, IParameterSet, IModifiable, IPlan
		{
			internal ArrowPlan(ArrowBase arrow) : base(arrow)
			{
			}
		}

		protected partial class ArrowRenderer : ResizableShape.ViewAdapterBase
		{
			private readonly ArrowBase arrow;

			public ArrowRenderer(ArrowBase arrow) : base(arrow)
			{
				this.arrow = arrow;
			}

			/// <summary>
			/// The caller owns the returned object and must dispose it to take the strokes off the
			/// canvas.
			/// </summary>
			private IDisposable CreateAdornment(Canvas canvas)
			{
				return new ArrowAdornment(arrow, canvas);
			}

			/// <summary>
			/// Places the two crossing strokes of the arrow on a canvas while it lives.
			/// </summary>
			private partial class ArrowAdornment : IDisposable
			{
				private readonly ArrowBase arrow;
				private readonly Canvas canvas;
				private readonly Shape forwardStroke;
				private readonly Shape backwardStroke;

				/// <summary>
				/// Both strokes get their points from the arrow's bounds at construction time, and
				/// each is added only when creation gave a non-null shape.
				/// </summary>
				public ArrowAdornment(ArrowBase arrow, Canvas canvas)
				{
					this.arrow = arrow;
					this.canvas = canvas;
					forwardStroke = CreateForwardStroke(arrow);
					backwardStroke = CreateBackwardStroke(arrow);
					if (forwardStroke != null)
					{
						canvas.Children.Add(forwardStroke);
					}
					if (backwardStroke != null)
					{
						canvas.Children.Add(backwardStroke);
					}
				}

				/// <summary>
				/// Removes only the strokes the constructor added and leaves the canvas's other
				/// children in place.
				/// </summary>
				public void Dispose()
				{
					if (forwardStroke != null)
					{
						canvas.Children.Remove(forwardStroke);
					}
					if (backwardStroke != null)
					{
						canvas.Children.Remove(backwardStroke);
					}
				}

				/// <summary>
				/// Draws the diagonal from lower right to upper left, with y growing downward,
				/// through the center of an ellipse around the bounds that is widened on each axis
				/// by a quarter of the head's border thickness. Example: bounds 0,0 to 100,60 with
				/// thickness 4 give radii 51 and 31 around center 50,30, so the line runs from
				/// about 86.1,51.9 to 13.9,8.1.
				/// </summary>
				private static Shape CreateForwardStroke(ArrowBase arrow)
				{
					double angle = Math.PI / 4;
					double left = arrow.Left;
					double top = arrow.Top;
					double width = arrow.Right - left;
					double height = arrow.Bottom - top;
					double radiusX = 0.5 * width + 0.25 * arrow.Head.BorderThickness;
					double radiusY = 0.5 * height + 0.25 * arrow.Head.BorderThickness;
					double centerX = left + 0.5 * width;
					double centerY = top + 0.5 * height;

					Point start = new Point(centerX + radiusX * Math.Cos(angle), centerY + radiusY * Math.Sin(angle));
					Point end = new Point(centerX - radiusX * Math.Cos(angle), centerY - radiusY * Math.Sin(angle));
					return CreateLine(arrow, new Point[] { start, end });
				}

				/// <summary>
				/// Draws the other diagonal, lower left to upper right, over bounds pulled in by
				/// half the border thickness on every side, and the center stays put. With bounds
				/// 0,0 to 100,60 and thickness 4 the inset is 2, the width 96 and the height 56,
				/// which gives radii 49 and 29, so the line runs from about 15.4,50.5 to 84.6,9.5.
				/// </summary>
				private static Shape CreateBackwardStroke(ArrowBase arrow)
				{
					double angle = Math.PI / 4;
					double inset = 0.5 * arrow.Head.BorderThickness;
					double left = arrow.Left + inset;
					double top = arrow.Top + inset;
					// left already includes the inset, so subtracting the inset again trims the
					// same amount from the right edge.
					double width = arrow.Right - left - inset;
					double height = arrow.Bottom - top - inset;
					double radiusX = 0.5 * width + 0.25 * arrow.Head.BorderThickness;
					double radiusY = 0.5 * height + 0.25 * arrow.Head.BorderThickness;
					double centerX = left + 0.5 * width;
					double centerY = top + 0.5 * height;

					Point start = new Point(centerX - radiusX * Math.Cos(angle), centerY + radiusY * Math.Sin(angle));
					Point end = new Point(centerX + radiusX * Math.Cos(angle), centerY - radiusY * Math.Sin(angle));
					return CreateLine(arrow, new Point[] { start, end });
				}
			}
		}
	}
}
