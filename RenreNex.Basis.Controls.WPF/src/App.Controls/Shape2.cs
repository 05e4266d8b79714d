using System;

namespace App.Controls
{
    /// <summary>
    /// A shape of the diagram controls: a point at (di, dj), a leaf or a group. Shapes order by
    /// kind (point, leaf, group), and points by di, then dj.
    /// </summary>
    [Serializable]
    public abstract class Shape2
    {
        /// <summary>
        /// A point shape.
        /// </summary>
        [Serializable]
        public sealed class Coordinate : Shape2
        {
            internal readonly double di;
            internal readonly double dj;

            public Coordinate(double x, double y)
            {
                di = x;
                dj = y;
            }
        }

        /// <summary>
        /// A single shape.
        /// </summary>
        [Serializable]
        public sealed class Leaf : Shape2
        {
        }

        /// <summary>
        /// A group of shapes.
        /// </summary>
        [Serializable]
        public sealed class Group : Shape2
        {
        }
    }
}
