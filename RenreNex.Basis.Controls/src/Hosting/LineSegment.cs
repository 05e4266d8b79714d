using System;
using App.Core;

namespace Hosting
{
	// represents a segment as a pair of points
	public struct LineSegment
	{
		// Create a new segment from the specified points
		public LineSegment(PointD p1, PointD p2)
		{
			start = p1;
			end = p2;
		}

		// return the first point of the segment
		public PointD Start
		{
			get { return this.start; }
		}

		// return the second point of the segment
		public PointD End
		{
			get { return this.end; }
		}

		// Calculate the length of the segment.
		public double Length
		{
			get
			{
				double dx = end.GetX() - start.GetX();
				double dy = end.GetY() - start.GetY();
				return Math.Sqrt(dx * dx + dy * dy);
			}
		}

		// Cut the segment to the specified length
		public PointD PointAt(double len)
		{
			double dx = end.GetX() - start.GetX();
			double dy = end.GetY() - start.GetY();
			// If both points coincide, len2 is zero and the result has NaN coordinates.
			double len2 = Math.Sqrt(dx * dx + dy * dy);
			// k scales the direction, e.g. a segment of length 10 cut to 4 gives k = 0.4; k above
			// 1 extends past End.
			double k = len / len2;
			double x = start.GetX() + k * dx;
			double y = start.GetY() + k * dy;
			return new PointD(x, y);
		}

		// Calculate the bounds of the segment with borders
		// on 1 unit in all directions
		public RectangleD Bounds
		{
			get
			{
				// The 1-unit margin keeps horizontal or vertical segments from having zero-width
				// bounds; (0,0)-(10,0) gives (-1,-1,12,2).
				double x = Math.Min(start.GetX(), end.GetX()) - 1;
				double y = Math.Min(start.GetY(), end.GetY()) - 1;
				double x2 = Math.Max(start.GetX(), end.GetX()) + 1;
				double y2 = Math.Max(start.GetY(), end.GetY()) + 1;
				return new RectangleD(x, y, x2 - x, y2 - y);
			}
		}

		// the first point of the segment
		private PointD start;
		// the second point of the segment
		private PointD end;
	}
}
