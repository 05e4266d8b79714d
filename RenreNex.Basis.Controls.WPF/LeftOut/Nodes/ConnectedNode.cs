using App.Containers;
using App.Elements;
using Switching;

namespace Nodes
{
    /// <summary>
    /// A node with a shape layer and a label layer.
    /// </summary>
    public class ConnectedNode : ElementBase
    {
        public ConnectedNode(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Layer 0 is the shape layer and layer 1 the label layer; a different layer order makes
        /// these casts throw.
        /// </summary>
        public override ShapeLayerBase GetShapeLayer()
        {
            return (ShapeLayerBase)GetLayers()[0];
        }

        public override IChannelSource GetLabelLayer()
        {
            return (IChannelSource)GetLayers()[1];
        }
    }
}
