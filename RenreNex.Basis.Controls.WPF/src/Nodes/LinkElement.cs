using App.Containers;
using App.Elements;
using Switching;

namespace Nodes
{
    /// <summary>
    /// Represents a link element.
    /// </summary>
    public class LinkElement : LinkBase
    {
        public LinkElement(string name) : base(name)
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
