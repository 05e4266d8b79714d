using System.Collections.Generic;
using Avalonia;

namespace ShapeRendering
{
	/// <summary>
	/// The figure of a path shape: its points, whether it is filled and whether it is closed.
	/// Setting the point count drops the last points or adds points at the last one.
	/// </summary>
	public class FigureModel
	{
		private readonly List<Point> points = new List<Point>();
		private bool isFilled;
		private bool isClosed;

		public int PointCount
		{
			get
			{
				return points.Count;
			}
			set
			{
				while (points.Count > value)
				{
					points.RemoveAt(points.Count - 1);
				}
				while (points.Count < value)
				{
					points.Add(points.Count == 0 ? new Point() : points[points.Count - 1]);
				}
			}
		}

		public bool IsFilled
		{
			get { return isFilled; }
			set { isFilled = value; }
		}

		public bool IsClosed
		{
			get { return isClosed; }
			set { isClosed = value; }
		}

		public Point GetPoint(int index)
		{
			return points[index];
		}

		public void SetPoint(int index, Point value)
		{
			points[index] = value;
		}

		public IList<Point> GetPoints()
		{
			return points;
		}
	}
}
