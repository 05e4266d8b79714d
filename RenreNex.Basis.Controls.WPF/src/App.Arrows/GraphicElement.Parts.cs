namespace App.Arrows;

public abstract partial class GraphicElement
{
    private global::c.IElementContext _primaryContext;
    private global::c.IElementContext _secondaryContext;
    private object[] _parts;

    /// <summary>
    /// Returns the layers of the element: its shape layer, drawn with the thickness of its model,
    /// then its label layer.
    /// </summary>
    public object[] GetParts()
    {
        if (_parts == null)
        {
            _parts = new object[]
            {
                new global::App.Containers.ShapeLayer(GetPrimaryPoint()),
                new global::Switching.IChannelSource()
            };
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
        return (global::Switching.IChannelSource)GetParts()[1];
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
