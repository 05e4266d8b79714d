using System;

namespace App.Contracts
{
    /// <summary>
    /// Which way up a page is printed.
    /// </summary>
    [Serializable]
    public enum Orientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// The setup of a printed page: its orientation, its size and the area that can be printed on.
    /// </summary>
    [Serializable]
    public sealed class PageFormat : IEquatable<PageFormat>
    {
        internal readonly Orientation orientation;

        internal readonly PageSize size;

        internal readonly Box imageableArea;

        public PageFormat(Orientation orientation, PageSize size, Box imageableArea)
        {
            this.orientation = orientation;
            this.size = size;
            this.imageableArea = imageableArea;
        }

        public Orientation Orientation()
        {
            return this.orientation;
        }

        public PageSize Size()
        {
            return this.size;
        }

        public Box ImageableArea()
        {
            return this.imageableArea;
        }

        public bool Equals(PageFormat other)
        {
            return other != null && this.orientation == other.orientation && this.size.Equals(other.size) && this.imageableArea.Equals(other.imageableArea);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as PageFormat);
        }

        public override int GetHashCode()
        {
            return ((int)this.orientation * 31 + this.size.GetHashCode()) * 31 + this.imageableArea.GetHashCode();
        }
    }
}
