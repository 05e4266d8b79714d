/*
 * Stores polygon vertices as two parallel coordinate lists that Add and RemoveAt always change
 * together, so index i in both lists names the same point. Clone copies both lists, and equality
 * and hashing walk them point by point.
 */
using System.Collections.Generic;

namespace App.Panels
{
    /// <summary>
    /// The vertices of a polygon, in order. Two sequences are equal when they hold the same
    /// points in the same order.
    /// </summary>
    public sealed class PointSequence
    {
        private readonly List<double> xs = new List<double>();
        private readonly List<double> ys = new List<double>();

        public int Count
        {
            get { return xs.Count; }
        }

        public double GetX(int index)
        {
            return xs[index];
        }

        public double GetY(int index)
        {
            return ys[index];
        }

        public void Add(double x, double y)
        {
            xs.Add(x);
            ys.Add(y);
        }

        public void RemoveAt(int index)
        {
            xs.RemoveAt(index);
            ys.RemoveAt(index);
        }

        public PointSequence Clone()
        {
            PointSequence copy = new PointSequence();
            copy.xs.AddRange(xs);
            copy.ys.AddRange(ys);
            return copy;
        }

        public override bool Equals(object obj)
        {
            PointSequence other = obj as PointSequence;
            if (other == null || other.Count != Count)
            {
                return false;
            }
            for (int i = 0; i < Count; i++)
            {
                // Coordinates are compared exactly, so 0.1 and 0.1000001 count as different
                // points.
                if (other.xs[i] != xs[i] || other.ys[i] != ys[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = Count;
            for (int i = 0; i < Count; i++)
            {
                // Multiplication binds tightest, then +, then ^, so each step is (hash*31 + x's
                // hash) XOR y's hash; an empty sequence hashes to 0, and equal sequences give
                // equal hashes.
                hash = hash * 31 + xs[i].GetHashCode() ^ ys[i].GetHashCode();
            }
            return hash;
        }
    }
}
