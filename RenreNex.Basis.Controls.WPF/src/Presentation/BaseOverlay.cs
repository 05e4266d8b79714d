using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using App.Tree;
using Model;

namespace Presentation
{
	/// <summary>
	/// What is drawn over a node on the canvas: its outline while it is the node being edited.
	/// Subclasses tell which interactions the node accepts.
	/// </summary>
	public class BaseOverlay
	{
		private readonly ResizableBase node;
		private readonly List<Shape> drawn;
		private Canvas canvas;

		/// <summary>
		/// Creates the overlay of the node.
		/// </summary>
		public BaseOverlay(ResizableBase node)
		{
			this.node = node;
			drawn = new List<Shape>();
		}

		/// <summary>
		/// Returns the node the overlay is drawn over.
		/// </summary>
		protected ResizableBase GetNode()
		{
			return node;
		}

		#region Interaction

		/// <summary>
		/// Returns whether the pointer may enter the node.
		/// </summary>
		protected virtual bool CanEnter()
		{
			return true;
		}

		/// <summary>
		/// Returns whether the pointer may leave the node.
		/// </summary>
		protected virtual bool CanLeave()
		{
			return true;
		}

		/// <summary>
		/// Returns whether the node may start to be edited.
		/// </summary>
		protected virtual bool CanEnterEdit()
		{
			return true;
		}

		/// <summary>
		/// Returns whether the editing of the node may end.
		/// </summary>
		protected virtual bool CanExitEdit()
		{
			return true;
		}

		/// <summary>
		/// Returns whether the node may be resized.
		/// </summary>
		protected virtual bool CanResize()
		{
			return true;
		}

		/// <summary>
		/// Returns whether the node may be moved.
		/// </summary>
		protected virtual bool CanMove()
		{
			return true;
		}

		/// <summary>
		/// Returns whether the node may be selected.
		/// </summary>
		protected virtual bool CanSelect()
		{
			return true;
		}

		/// <summary>
		/// Returns whether the node may be deselected.
		/// </summary>
		protected virtual bool CanDeselect()
		{
			return true;
		}

		/// <summary>
		/// Starts the editing of the node, if it may start.
		/// </summary>
		public bool BeginEdit()
		{
			if (!CanEnterEdit())
			{
				return false;
			}
			node.Activate();
			return true;
		}

		/// <summary>
		/// Ends the editing of the node, if it may end.
		/// </summary>
		public bool EndEdit()
		{
			if (!CanExitEdit())
			{
				return false;
			}
			node.Deactivate(System.EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Moves the node by the offset, if it may be moved.
		/// </summary>
		public bool Move(Vector offset)
		{
			if (!CanMove())
			{
				return false;
			}
			Rect bounds = node.GetBounds();
			bounds.Offset(offset);
			node.SetBounds(bounds);
			return true;
		}

		/// <summary>
		/// Gives the node a new size, if it may be resized.
		/// </summary>
		public bool Resize(Size size)
		{
			if (!CanResize())
			{
				return false;
			}
			node.SetBounds(new Rect(node.GetBounds().Location, size));
			return true;
		}

		/// <summary>
		/// Tells the overlay that the synchronizer changed what it shows; the overlay is drawn
		/// again.
		/// </summary>
		public virtual void NotifyChange(NodeSynchronizer synchronizer)
		{
			InvalidateRendering();
		}

		#endregion

		#region Drawing

		/// <summary>
		/// Draws the overlay on the canvas, in place of what it drew before.
		/// </summary>
		public void Render(Canvas target)
		{
			Clear();
			canvas = target;
			if (node.IsActive())
			{
				Shape outline = CreateShape(node);
				drawn.Add(outline);
				canvas.Children.Add(outline);
			}
		}

		/// <summary>
		/// Draws the overlay again on the canvas it was last drawn on.
		/// </summary>
		public void InvalidateRendering()
		{
			if (canvas != null && !node.IsLocked())
			{
				Render(canvas);
			}
		}

		/// <summary>
		/// Takes what the overlay drew off the canvas.
		/// </summary>
		public void Clear()
		{
			if (canvas != null)
			{
				foreach (Shape shape in drawn)
				{
					canvas.Children.Remove(shape);
				}
			}
			drawn.Clear();
		}

		/// <summary>
		/// Creates the outline of the node: an ellipse or a rectangle round its bounds, as its
		/// shape element says.
		/// </summary>
		protected static Shape CreateShape(ResizableBase node)
		{
			Rect bounds = node.GetBounds();
			Shape shape = node.Data.GetShape() == Margin.Ellipse ? new Ellipse() : new Rectangle();
			shape.Width = bounds.Width;
			shape.Height = bounds.Height;
			shape.Stroke = SystemColors.HighlightBrush;
			shape.StrokeThickness = 1;
			shape.StrokeDashArray = new DoubleCollection(new double[] { 3, 3 });
			Canvas.SetLeft(shape, bounds.Left);
			Canvas.SetTop(shape, bounds.Top);
			return shape;
		}

		/// <summary>
		/// Creates a filled triangle with the three corners, a handle of the node.
		/// </summary>
		protected static Shape CreateTriangle(ResizableBase node,
			double x1, double y1, double x2, double y2, double x3, double y3)
		{
			Polygon triangle = new Polygon();
			triangle.Points.Add(new Point(x1, y1));
			triangle.Points.Add(new Point(x2, y2));
			triangle.Points.Add(new Point(x3, y3));
			triangle.Fill = SystemColors.HighlightBrush;
			return triangle;
		}

		/// <summary>
		/// Creates a line of the node through the points.
		/// </summary>
		protected static Shape CreatePolyline(ResizableBase node, Point[] points)
		{
			Polyline line = new Polyline();
			foreach (Point point in points)
			{
				line.Points.Add(point);
			}
			line.Stroke = Brushes.Black;
			line.StrokeThickness = System.Math.Max(1, node.Data.GetBorderWidth());
			return line;
		}

		/// <summary>
		/// Creates an arrow of the node through the points: a line with a head at the last point.
		/// </summary>
		protected static Shape CreateArrow(ResizableBase node, Point[] points)
		{
			Polyline line = (Polyline)CreatePolyline(node, points);
			if (points.Length >= 2)
			{
				Point end = points[points.Length - 1];
				Vector back = points[points.Length - 2] - end;
				if (back.Length > 0)
				{
					back.Normalize();
					back *= 8;
					Vector side = new Vector(-back.Y, back.X) * 0.5;
					line.Points.Add(end + back + side);
					line.Points.Add(end);
					line.Points.Add(end + back - side);
				}
			}
			return line;
		}

		#endregion
	}
}
