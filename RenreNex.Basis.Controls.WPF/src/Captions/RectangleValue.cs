using System.Windows;

namespace Captions
{
	/// <summary>
	/// The box of a rectangle: its left and top edges, its width and its depth (height).
	/// </summary>
	public struct RectangleValue
	{
		private double left;
		private double top;
		private double width;
		private double depth;

		public RectangleValue(double left, double top, double width, double depth)
		{
			this.left = left;
			this.top = top;
			this.width = width;
			this.depth = depth;
		}

		public double GetLeft()
		{
			return left;
		}

		public void SetLeft(double value)
		{
			left = value;
		}

		/// <summary>
		/// Returns the left edge as it is kept.
		/// </summary>
		public double GetLeftValue()
		{
			return left;
		}

		public double GetTop()
		{
			return top;
		}

		public double GetWidth()
		{
			return width;
		}

		public void SetWidth(double value)
		{
			width = value;
		}

		/// <summary>
		/// Returns the width as it is kept.
		/// </summary>
		public double GetWidthValue()
		{
			return width;
		}

		public double GetDepth()
		{
			return depth;
		}

		public double GetRight()
		{
			return left + width;
		}

		/// <summary>
		/// Moves the right edge; the left edge stays.
		/// </summary>
		public void SetRight(double value)
		{
			width = value - left;
		}

		public double GetBottom()
		{
			return top + depth;
		}

		/// <summary>
		/// Moves the bottom edge; the top edge stays.
		/// </summary>
		public void SetBottom(double value)
		{
			depth = value - top;
		}

		public Point GetPosition()
		{
			return new Point(left, top);
		}

		public void SetPosition(Point value)
		{
			left = value.X;
			top = value.Y;
		}

		public Size GetSize()
		{
			return new Size(width, depth);
		}

		public void SetSize(Size value)
		{
			width = value.Width;
			depth = value.Height;
		}

		public static bool operator ==(RectangleValue a, RectangleValue b)
		{
			return a.left == b.left && a.top == b.top && a.width == b.width && a.depth == b.depth;
		}

		public static bool operator !=(RectangleValue a, RectangleValue b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is RectangleValue && this == (RectangleValue)obj;
		}

		public override int GetHashCode()
		{
			return left.GetHashCode() ^ top.GetHashCode() ^ width.GetHashCode() ^ depth.GetHashCode();
		}
	}
}
