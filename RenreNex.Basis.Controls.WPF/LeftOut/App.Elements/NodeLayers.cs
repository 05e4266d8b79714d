using App.Boundaries;
using App.Containers;
using Switching;

namespace App.Elements
{
    /// <summary>
    /// A directional connector that exposes its shape and image layers.
    /// </summary>
    public class NodeLayers : DirectionalConnector
    {
        /// <summary>
        /// Layer 0 holds the shape layer; the cast throws if the layers are stored in another
        /// order.
        /// </summary>
        public override ShapeLayerBase GetShapeLayer()
        {
            return (ShapeLayerBase)GetLayers()[0];
        }

        /// <summary>
        /// Layer 1 holds the image layer.
        /// </summary>
        public override ImageLayerBase GetImageLayer()
        {
            return (ImageLayerBase)GetLayers()[1];
        }
    }
}
