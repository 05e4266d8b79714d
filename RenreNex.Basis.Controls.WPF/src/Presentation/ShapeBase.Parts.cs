using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

using App.Layout;

namespace Presentation
{
	public abstract partial class ShapeBase
	{
		/// <summary>
		/// The end of the curve that is being dragged.
		/// </summary>
		protected enum Phase
		{
			None,
			Start,
			End
		}

		private readonly CurveShape curve;
		private readonly ShapeAdorner startAdorner;
		private readonly ShapeAdorner endAdorner;
		private Phase phase;

		/// <summary>
		/// Creates the shape with the given name on a curve of its own.
		/// </summary>
		protected ShapeBase(string name)
			: base(name)
		{
			curve = new CurveShape();
			curve.AddPointsChanging(new LayoutHandler(HandleCurveChanging));
			curve.AddPointsChanged(new LayoutHandler(HandleCurveChanged));
			startAdorner = new ShapeAdorner(this);
			endAdorner = new ShapeAdorner(this);
		}

		/// <summary>
		/// Returns the curve the shape is built on.
		/// </summary>
		public virtual CurveShape GetCurve()
		{
			return curve;
		}

		/// <summary>
		/// Returns the layer the curve of the shape is on: its curve.
		/// </summary>
		public virtual CurveShape GetCurveLayer()
		{
			return GetCurve();
		}

		/// <summary>
		/// Starts or ends dragging one end of the curve; the adorner of that end is shown
		/// meanwhile.
		/// </summary>
		protected void SetPhase(Phase value)
		{
			if (phase != value)
			{
				phase = value;
				UpdateAdorners();
			}
		}

		/// <summary>
		/// The outline of the shape's curve.
		/// </summary>
		private static Shape CreateShape(ShapeBase owner)
		{
			PathSegment segment = CreateSegment(owner);
			if (segment == null)
			{
				return null;
			}
			PathFigure figure = new PathFigure();
			figure.StartPoint = new Point(owner.GetBounds().Left, owner.GetBounds().Top + owner.GetBounds().Height / 2);
			figure.Segments.Add(segment);
			figure.IsClosed = false;
			PathGeometry geometry = new PathGeometry();
			geometry.Figures.Add(figure);
			Path path = new Path();
			path.Data = geometry;
			path.Stroke = SystemColors.HighlightBrush;
			path.StrokeDashArray = new DoubleCollection(dashPattern);
			return path;
		}

		/// <summary>
		/// The curve across the shape's box, bent through its middle when the curve is smooth;
		/// null for a curve of no points.
		/// </summary>
		private static PathSegment CreateSegment(ShapeBase owner)
		{
			if (owner.GetCurve().GetCount() <= 0)
			{
				return null;
			}
			Rect bounds = owner.GetBounds();
			Point end = new Point(bounds.Right, bounds.Top + bounds.Height / 2);
			if (owner.GetCurve().GetIsSmooth())
			{
				return new QuadraticBezierSegment(new Point(bounds.Left + bounds.Width / 2, bounds.Top), end, true);
			}
			return new LineSegment(end, true);
		}
	}
}
