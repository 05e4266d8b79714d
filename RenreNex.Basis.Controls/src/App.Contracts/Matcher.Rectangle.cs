using System;

namespace App.Contracts
{
    /// <summary>
    /// A rectangle in single-precision drawing coordinates, as the spatial store keeps it.
    /// </summary>
    [Serializable]
    public sealed class Matcher
    {
        private readonly float x;

        private readonly float y;

        private readonly float width;

        private readonly float height;

        public Matcher(double x, double y, double width, double height)
        {
            this.x = (float)x;
            this.y = (float)y;
            this.width = (float)width;
            this.height = (float)height;
        }

        public double X()
        {
            return this.x;
        }

        public double Y()
        {
            return this.y;
        }

        /// <summary>
        /// The width.
        /// </summary>
        public double Flush()
        {
            return this.width;
        }

        public double Height()
        {
            return this.height;
        }
    }
}
