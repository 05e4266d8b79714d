/*
 * Concrete observable node that reads its layers from fixed element positions: 0 is the shape, 1
 * the image, 2 the description and 3 the stock returned as the named node, which ObservableNode
 * subscribes to during construction.
 */
namespace SfmNodes;

using System;

using App.Layout;
using App.Overlays;
using Flows;
using Model;

public class LayeredNode : ObservableNode
{
    public LayeredNode(String name)
        : base(name)
    {
    }

    public override ShapeElement GetShapeLayer()
    {
        return (ShapeElement)GetElements()[0];
    }

    public override ImageItem GetImageLayer()
    {
        return (ImageItem)GetElements()[1];
    }

    private DescribedItem GetDescriptionLayer()
    {
        return (DescribedItem)GetElements()[2];
    }

    /// <summary>
    /// The ObservableNode constructor calls this, so element 3 must already be a Stock at that
    /// point or the cast throws.
    /// </summary>
    public override Stock GetNamedNode()
    {
        return (Stock)GetElements()[3];
    }
}
