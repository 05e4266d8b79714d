using System;
using System.Collections;
using App.Core;

namespace Hosting
{
    /// <summary>
    /// A list of rectangles, such as the regions of a shape that need redrawing.
    /// </summary>
    [Serializable]
    public class BoundsList : ArrayList
    {
        public BoundsList()
        {
        }

        private BoundsList(ICollection items) : base(items)
        {
        }

        public int Add(RectangleD bounds)
        {
            return base.Add(bounds);
        }

        public new RectangleD this[int index]
        {
            get { return (RectangleD)base[index]; }
            set { base[index] = value; }
        }

        public override object Clone()
        {
            return new BoundsList(this);
        }
    }
}
