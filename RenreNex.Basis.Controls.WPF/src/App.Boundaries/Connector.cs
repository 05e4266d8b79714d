using App.Arrows;
using App.Containers;
using Switching;

namespace App.Boundaries
{
    /// <summary>
    /// Represents a connector.
    /// </summary>
    public class Connector : ArrowBase2
    {
        public Connector(string name) : base(name)
        {
        }

        /// <summary>
        /// Get the marker.
        /// </summary>
        public override ShapeLayer Marker => (ShapeLayer)GetParts()[0];

        /// <summary>
        /// Get the origin.
        /// </summary>
        public override ImageLayer Origin => (ImageLayer)GetParts()[1];
    }
}
