/*
 * Value-type point with double coordinates and in-place setters. Because a struct is copied on
 * assignment, a copy taken before SetX or SetY keeps the old values. Equality compares both
 * coordinates exactly with ==, so a point built from 0.1 + 0.2 differs from one built from 0.3,
 * and a point holding NaN is not equal to itself.
 */
using System;

namespace App.Core
{
    /// <summary>
    /// Mutable point (or offset) with double coordinates.
    /// </summary>
    [Serializable]
    public struct PointD : IEquatable<PointD>
    {
        private double x;
        private double y;

        public PointD(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static readonly PointD Zero = new PointD(0d, 0d);

        public double GetX()
        {
            return this.x;
        }

        public double GetY()
        {
            return this.y;
        }

        public void SetX(double value)
        {
            this.x = value;
        }

        public void SetY(double value)
        {
            this.y = value;
        }

        public bool IsZero()
        {
            // Also true for -0.0, since -0.0 == 0.0 in IEEE comparison.
            return this.x == 0d && this.y == 0d;
        }

        public bool Equals(PointD other)
        {
            return this.x == other.x && this.y == other.y;
        }

        public override bool Equals(object obj)
        {
            return obj is PointD && this.Equals((PointD)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying the y hash by 31 before the XOR keeps (a, b) and (b, a) from always
            // colliding, which a plain x ^ y would do.
            return this.x.GetHashCode() ^ (this.y.GetHashCode() * 31);
        }

        public static bool operator ==(PointD a, PointD b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(PointD a, PointD b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return "(" + this.x + ", " + this.y + ")";
        }
    }
}
