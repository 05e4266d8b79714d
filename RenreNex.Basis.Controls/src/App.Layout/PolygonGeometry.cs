/*
 * Holds a polygon's vertices as a PointSequence. The empty constructor starts from a new sequence,
 * and Clone wraps the result of points.Clone in a new geometry.
 */
namespace App.Layout
{
    /// <summary>
    /// The geometry of a polygon: its vertices.
    /// </summary>
    public sealed class PolygonGeometry
    {
        private readonly App.Panels.PointSequence points;

        public PolygonGeometry()
            : this(new App.Panels.PointSequence())
        {
        }

        public PolygonGeometry(App.Panels.PointSequence points)
        {
            this.points = points;
        }

        /// <summary>
        /// Returns the held sequence itself, so edits made through it change this geometry.
        /// </summary>
        public App.Panels.PointSequence GetPoints()
        {
            return points;
        }

        public PolygonGeometry Clone()
        {
            return new PolygonGeometry(points.Clone());
        }
    }
}
