namespace SfmNodes;

using System;

using App.Layout;
using App.Overlays;
using Flows;
using Model;

/// <summary>
/// Stock node with layers by position: 0 shape, 1 image, 2 description, 3 the stock.
/// </summary>
public class LayeredNode : ObservableNode
{
    public LayeredNode(String name)
        : base(name)
    {
    }

    public override ShapeElement GetShapeLayer()
    {
        return (ShapeElement)((ElementHost)this).Layers()[0];
    }

    public override ImageItem GetImageLayer()
    {
        return (ImageItem)((ElementHost)this).Layers()[1];
    }

    private DescribedItem GetDescriptionLayer()
    {
        return (DescribedItem)((ElementHost)this).Layers()[2];
    }

    public override Stock GetNamedNode()
    {
        // Called from the ObservableNode constructor, so layer 3 must already exist when the base
        // constructor runs.
        return (Stock)((ElementHost)this).Layers()[3];
    }
}
