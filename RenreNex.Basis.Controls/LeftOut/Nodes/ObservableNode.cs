/*
 * A node whose shape, image and property layers sit at fixed positions 0, 1 and 3 of its layer
 * list.
 */
using App.Containers;
using App.Elements;
using Switching;

namespace Nodes
{
    /// <summary>
    /// An observable node with shape, image and property layers.
    /// </summary>
    public class ObservableNode : ObservableBase
    {
        public ObservableNode(string name)
            : base(name)
        {
        }

        public override ShapeLayerBase GetShapeLayer()
        {
            return (ShapeLayerBase)GetLayers()[0];
        }

        public override ImageLayerBase GetImageLayer()
        {
            return (ImageLayerBase)GetLayers()[1];
        }

        public override PropertyLayer GetPropertyLayer()
        {
            // Read from ObservableBase's constructor before this class's constructor body runs, so
            // slot 3 must already exist by then.
            return (PropertyLayer)GetLayers()[3];
        }
    }
}
