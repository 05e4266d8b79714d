using App.Containers;
using Switching;

namespace App.Boundaries
{
    /// <summary>
    /// Represents a label.
    /// </summary>
    public class Label : LabelShape
    {
        public Label(string name) : base(name)
        {
        }

        /// <summary>
        /// Get the marker.
        /// </summary>
        public override ShapeLayer Marker => (ShapeLayer)GetParts()[0];

        /// <summary>
        /// Get the channel.
        /// </summary>
        public override IChannelSource Channel => (IChannelSource)GetParts()[1];
    }
}
