/*
 * Value-type rectangle stored as a top-left corner plus width and height. Right and Bottom are
 * computed on each call as x + width and y + height. Location and size are exchanged as PointD
 * values, with the size carried as an offset. Union builds a bounding box from the four edges, and
 * equality is exact on all four fields.
 */
using System;

namespace App.Core
{
    /// <summary>
    /// Mutable rectangle with double coordinates: a location (X, Y) and a size (Width, Height).
    /// </summary>
    [Serializable]
    public struct RectangleD : IEquatable<RectangleD>
    {
        private double x;
        private double y;
        private double width;
        private double height;

        public RectangleD(double x, double y, double width, double height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// All four fields are zero, so a rectangle with a nonzero location but zero size does not
        /// equal it.
        /// </summary>
        public static readonly RectangleD Empty = new RectangleD(0d, 0d, 0d, 0d);

        public double GetX()
        {
            return this.x;
        }

        public double GetY()
        {
            return this.y;
        }

        public double GetWidth()
        {
            return this.width;
        }

        public double GetHeight()
        {
            return this.height;
        }

        public void SetX(double value)
        {
            this.x = value;
        }

        public void SetY(double value)
        {
            this.y = value;
        }

        public void SetWidth(double value)
        {
            this.width = value;
        }

        public void SetHeight(double value)
        {
            this.height = value;
        }

        public double GetLeft()
        {
            return this.x;
        }

        public double GetTop()
        {
            return this.y;
        }

        public double GetRight()
        {
            // No normalisation: a negative width puts the right edge left of x; for example, x 10
            // with width -4 gives 6.
            return this.x + this.width;
        }

        public double GetBottom()
        {
            return this.y + this.height;
        }

        public PointD GetLocation()
        {
            return new PointD(this.x, this.y);
        }

        public void SetLocation(PointD location)
        {
            // Moves the rectangle without resizing it. Width and height stay the same, so Right
            // and Bottom shift by the same amount.
            this.x = location.GetX();
            this.y = location.GetY();
        }

        /// <summary>
        /// The size as an offset: width along x, height along y.
        /// </summary>
        public PointD GetSize()
        {
            return new PointD(this.width, this.height);
        }

        public void SetSize(PointD size)
        {
            this.width = size.GetX();
            this.height = size.GetY();
        }

        /// <summary>
        /// The smallest rectangle holding both.
        /// </summary>
        public static RectangleD Union(RectangleD a, RectangleD b)
        {
            // Works from edges, not corners. For example, (0,0,2,2) and (5,1,1,3) give left 0, top
            // 0, right 6 and bottom 4, that is (0,0,6,4). Empty rectangles are not skipped, so a
            // union with Empty also takes in the origin.
            double left = Math.Min(a.GetLeft(), b.GetLeft());
            double top = Math.Min(a.GetTop(), b.GetTop());
            double right = Math.Max(a.GetRight(), b.GetRight());
            double bottom = Math.Max(a.GetBottom(), b.GetBottom());
            return new RectangleD(left, top, right - left, bottom - top);
        }

        public bool Equals(RectangleD other)
        {
            return this.x == other.x && this.y == other.y && this.width == other.width && this.height == other.height;
        }

        public override bool Equals(object obj)
        {
            return obj is RectangleD && this.Equals((RectangleD)obj);
        }

        public override int GetHashCode()
        {
            // Each field's hash is scaled by a different factor before the XOR, so swapping width
            // and height, for example, usually changes the result.
            return this.x.GetHashCode() ^ (this.y.GetHashCode() * 31) ^ (this.width.GetHashCode() * 17) ^ (this.height.GetHashCode() * 7);
        }

        public static bool operator ==(RectangleD a, RectangleD b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(RectangleD a, RectangleD b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return "(" + this.x + ", " + this.y + ", " + this.width + ", " + this.height + ")";
        }
    }
}
