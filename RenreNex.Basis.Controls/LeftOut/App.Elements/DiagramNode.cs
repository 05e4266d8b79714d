using App.Boundaries;
using App.Containers;
using Switching;

namespace App.Elements
{
    /// <summary>
    /// Represents a diagram node.
    /// </summary>
    public class DiagramNode : NamedBase
    {
        /// <summary>
        /// Get the marker.
        /// </summary>
        public override ShapeLayer Marker => (ShapeLayer)GetParts()[0];

        /// <summary>
        /// Get the origin.
        /// </summary>
        public override ImageLayer Origin => (ImageLayer)GetParts()[1];

        // Get the description
        private DescriptionLayer Description => (DescriptionLayer)GetParts()[2];
    }
}
