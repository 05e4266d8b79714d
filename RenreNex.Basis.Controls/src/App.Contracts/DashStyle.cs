using System;
using System.Linq;

namespace App.Contracts
{
    /// <summary>
    /// The dash pattern of a stroke: the lengths of the dashes and the gaps between them in turn.
    /// An empty pattern draws a solid line.
    /// </summary>
    [Serializable]
    public sealed class DashStyle : IEquatable<DashStyle>
    {
        internal readonly int[] pattern;

        public DashStyle(int[] pattern)
        {
            this.pattern = pattern ?? Array.Empty<int>();
        }

        public bool Equals(DashStyle other)
        {
            return other != null && this.pattern.SequenceEqual(other.pattern);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as DashStyle);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (int item in this.pattern)
            {
                hash = hash * 31 + item;
            }
            return hash;
        }
    }

    /// <summary>
    /// The hatch of a fill, by the name of its pattern; no pattern fills solid.
    /// </summary>
    [Serializable]
    public sealed class HatchStyle : IEquatable<HatchStyle>
    {
        internal readonly string pattern;

        public HatchStyle(string pattern)
        {
            this.pattern = pattern;
        }

        public bool Equals(HatchStyle other)
        {
            return other != null && string.Equals(this.pattern, other.pattern);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as HatchStyle);
        }

        public override int GetHashCode()
        {
            return this.pattern == null ? 0 : this.pattern.GetHashCode();
        }
    }
}
