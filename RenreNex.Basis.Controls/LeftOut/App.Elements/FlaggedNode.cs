using App.Boundaries;
using App.Containers;
using Switching;

namespace App.Elements
{
    /// <summary>
    /// A flagged node with a shape layer and an image layer.
    /// </summary>
    public class FlaggedNode : FlagBase
    {
        public FlaggedNode(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Layer 0 is the shape layer and layer 1 the image layer; both casts throw if the order
        /// differs.
        /// </summary>
        public override ShapeLayerBase GetShapeLayer()
        {
            return (ShapeLayerBase)GetLayers()[0];
        }

        public override ImageLayerBase GetImageLayer()
        {
            return (ImageLayerBase)GetLayers()[1];
        }
    }
}
