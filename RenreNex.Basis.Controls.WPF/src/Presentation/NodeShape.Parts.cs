using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Presentation
{
	public abstract partial class NodeShape
	{
		/// <summary>
		/// The spacing of the points from the shape's edge.
		/// </summary>
		private const double PointSpacing = 4;

		private bool pointsVisible = true;

		/// <summary>
		/// Places the three points inside the shape's box again: two corners on the left and the
		/// middle of the right edge.
		/// </summary>
		protected override void OnRestoreState(System.EventArgs e)
		{
			base.OnRestoreState(e);
			Rect bounds = GetBounds();
			double offset = GetPointOffset();
			points[0] = new Point(bounds.Left + offset, bounds.Top + offset);
			points[1] = new Point(bounds.Right - offset, bounds.Top + bounds.Height / 2);
			points[2] = new Point(bounds.Left + offset, bounds.Bottom - offset);
		}

		/// <summary>
		/// The polygon through the shape's points.
		/// </summary>
		private static Shape CreatePolygon(NodeShape owner, Point[] points)
		{
			Polygon polygon = new Polygon();
			foreach (Point point in points)
			{
				polygon.Points.Add(point);
			}
			polygon.Stroke = SystemColors.HighlightBrush;
			polygon.StrokeThickness = 1;
			return polygon;
		}
	}
}
