namespace App.Arrows;

public abstract partial class GraphicElement : global::Shaping.NodeData
{
    private global::ElementContexts.IElementContext _primaryContext;
    private global::ElementContexts.IElementContext _secondaryContext;
    private object[] _parts;

    /// <summary>
    /// Creates the layers of the element, in the order its kind reads them: its shape layer, its
    /// label layer and its descriptive layer.
    /// </summary>
    protected virtual object[] CreateParts()
    {
        return new object[]
        {
            new global::App.Containers.ShapeLayer(),
            new global::Switching.IChannelSource(),
            new global::Switching.DescriptiveLayerBase()
        };
    }

    /// <summary>
    /// Returns the layers of the element, made on first use.
    /// </summary>
    public object[] GetParts()
    {
        if (_parts == null)
        {
            _parts = CreateParts();
        }
        return _parts;
    }

    /// <summary>
    /// Returns the layers of the element.
    /// </summary>
    public object[] GetLayers()
    {
        return GetParts();
    }

    /// <summary>
    /// Returns the shape layer of the element.
    /// </summary>
    public virtual global::App.Containers.ShapeLayerBase GetShapeLayer()
    {
        return (global::App.Containers.ShapeLayerBase)GetParts()[0];
    }

    /// <summary>
    /// Returns the label layer of the element.
    /// </summary>
    public virtual global::Switching.IChannelSource GetLabelLayer()
    {
        return GetParts()[1] as global::Switching.IChannelSource;
    }

    /// <summary>
    /// Returns the image layer of the element, where its kind has one.
    /// </summary>
    public virtual global::Switching.ImageLayerBase GetImageLayer()
    {
        return GetParts()[1] as global::Switching.ImageLayerBase;
    }

    /// <summary>
    /// Returns the descriptive layer of the element.
    /// </summary>
    public virtual global::Switching.DescriptiveLayerBase GetDescriptiveLayer()
    {
        return GetParts()[2] as global::Switching.DescriptiveLayerBase;
    }

    /// <summary>
    /// Gets the image layer the element starts from, where its kind has one.
    /// </summary>
    public virtual global::Switching.ImageLayer Origin
    {
        get { return GetParts()[1] as global::Switching.ImageLayer; }
    }

    /// <summary>
    /// Gets the shape layer that marks the element.
    /// </summary>
    public virtual global::App.Containers.ShapeLayer Marker
    {
        get { return (global::App.Containers.ShapeLayer)GetParts()[0]; }
    }

    /// <summary>
    /// Gets the label layer the element shows its text on.
    /// </summary>
    public virtual global::Switching.IChannelSource Channel
    {
        get { return GetLabelLayer(); }
    }

    /// <summary>
    /// Returns the shape of the element on its canvas: its view.
    /// </summary>
    public ElementView GetShape()
    {
        return GetView();
    }

    /// <summary>
    /// Returns the layer the element is drawn on: that of its layout.
    /// </summary>
    public int GetLayerIndex()
    {
        return GetLayout().GetLayerIndex();
    }

    /// <summary>
    /// Makes the element the one being edited.
    /// </summary>
    public void Activate()
    {
        OnActivate(System.EventArgs.Empty);
    }

    /// <summary>
    /// Called when the element has been made the one being edited: it is drawn again.
    /// </summary>
    public virtual void OnActivate(System.EventArgs args)
    {
        GetPresenter().Refresh();
    }

    protected partial class OffsetLayout
    {
        private readonly GraphicElement _element;
    }

    protected partial class HandleDecorator
    {
        private readonly GraphicElement _owner;

        private partial class LineHandle
        {
            private readonly GraphicElement _element;
            private readonly System.Windows.Controls.Canvas _canvas;
            private readonly System.Windows.Shapes.Shape _shape;
        }

        private partial class HandleSet
        {
            private readonly GraphicElement _element;
            private readonly System.Windows.Controls.Canvas _canvas;
            private readonly System.Windows.Shapes.Shape _topLeft;
            private readonly System.Windows.Shapes.Shape _topRight;
            private readonly System.Windows.Shapes.Shape _bottomRight;
            private readonly System.Windows.Shapes.Shape _bottomLeft;
        }
    }

    protected partial class ContextBase
    {
        private readonly GraphicElement _owner;
    }
}
