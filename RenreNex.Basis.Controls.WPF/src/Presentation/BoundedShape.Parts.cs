using System;
using System.Windows.Media;
using System.Windows.Shapes;

using App.Core;

namespace Presentation
{
	public abstract partial class BoundedShape
	{
		private bool arrowsVisible = true;
		private PointD startFrom;
		private PointD startTo;
		private PointD endFrom;
		private PointD endTo;

		/// <summary>
		/// Creates the shape with the given name.
		/// </summary>
		protected BoundedShape(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Places the arrows at the ends of the shape's box again.
		/// </summary>
		protected override void OnRestoreState(EventArgs e)
		{
			base.OnRestoreState(e);
			System.Windows.Rect bounds = GetBounds();
			double middle = bounds.Top + bounds.Height / 2;
			double offset = GetArrowOffset();
			double length = GetArrowLength();
			startFrom = new PointD(bounds.Left + offset + length, middle);
			startTo = new PointD(bounds.Left + offset, middle);
			endFrom = new PointD(bounds.Right - offset - length, middle);
			endTo = new PointD(bounds.Right - offset, middle);
		}

		/// <summary>
		/// A line of the shape's adorner.
		/// </summary>
		private static Shape CreateLine(BoundedShape owner, double x1, double y1, double x2, double y2)
		{
			Line line = new Line();
			line.X1 = x1;
			line.Y1 = y1;
			line.X2 = x2;
			line.Y2 = y2;
			line.Stroke = System.Windows.SystemColors.HighlightBrush;
			line.StrokeThickness = 1;
			return line;
		}
	}
}
