namespace App.Arrows;

/// <summary>
/// This is a root class for graphic elements that have a selection mode,
/// a thickness and can be highlighted.
/// </summary>
public abstract partial class GraphicElement : global::StockFlow.Connectors.ViewElement
{
    /// <summary>
    /// Create an adorner context for this element.
    /// </summary>
    protected override ElementLayout CreateAdornerContext()
    {
        // Adorners use the offset layout so that they grow by half the line thickness.
        return new GraphicElement.OffsetLayout(this);
    }

    /// <summary>
    /// Creates a new element with a specified name.
    /// </summary>
    protected GraphicElement(string name)
        : base(name)
    {
        // The constructor calls the virtual GetPrimaryPoint, so a subclass override runs before
        // its own constructor body; the model must already be reachable at that point.
        GetPrimaryPoint().AddChangeHandler(new global::ModelElements.DispatchChangeHandler(this.OnModelChanged));
    }

    /// <summary>
    /// Updates the view after the specified kind of change.
    /// </summary>
    protected virtual void ApplyMode(global::ModelElements.ChangeKind kind)
    {
        // Geometry changes trigger a relayout, while visual-state changes only refresh the
        // presenter. Any other ChangeKind throws, so adding a new kind needs a case here.
        switch (kind)
        {
        case global::ModelElements.ChangeKind.Position:
        case global::ModelElements.ChangeKind.Size:
        case global::ModelElements.ChangeKind.Bounds:
            GetView().Relayout();
            return;
        case global::ModelElements.ChangeKind.Selection:
        case global::ModelElements.ChangeKind.Enabled:
        case global::ModelElements.ChangeKind.Thickness:
        case global::ModelElements.ChangeKind.Highlighted:
        case global::ModelElements.ChangeKind.Style:
            GetPresenter().Refresh();
            return;
        default:
            throw new System.NotSupportedException();
        }
    }

    private void OnModelChanged(global::App.Containers.ElementModel model, global::ModelElements.ChangeKind kind)
    {
        this.ApplyMode(kind);
    }

    /// <summary>
    /// Gets the selection of the element.
    /// </summary>
    public global::ModelElements.NodeValue GetSelection()
    {
        return GetPrimaryPoint().Selection;
    }

    /// <summary>
    /// Sets the selection of the element.
    /// </summary>
    public void SetSelection(global::ModelElements.NodeValue value)
    {
        GetPrimaryPoint().Selection = value;
    }

    /// <summary>
    /// Gets whether the element is enabled.
    /// </summary>
    public bool GetIsEnabled()
    {
        return GetPrimaryPoint().IsEnabled;
    }

    /// <summary>
    /// Sets whether the element is enabled.
    /// </summary>
    public void SetIsEnabled(bool value)
    {
        GetPrimaryPoint().IsEnabled = value;
    }

    /// <summary>
    /// Gets the line thickness of the element.
    /// </summary>
    public int GetThickness()
    {
        return GetPrimaryPoint().Thickness;
    }

    /// <summary>
    /// Sets the line thickness of the element.
    /// </summary>
    public void SetThickness(int value)
    {
        GetPrimaryPoint().Thickness = value;
    }

    /// <summary>
    /// Gets whether the element is highlighted.
    /// </summary>
    public bool GetIsHighlighted()
    {
        return GetPrimaryPoint().IsHighlighted;
    }

    /// <summary>
    /// Sets whether the element is highlighted.
    /// </summary>
    public void SetIsHighlighted(bool value)
    {
        GetPrimaryPoint().IsHighlighted = value;
    }

    /// <summary>
    /// Created on first use and then reused, so repeated primary selections share one context.
    /// </summary>
    private global::ElementContexts.IElementContext GetPrimaryContext()
    {
        if (_primaryContext == null)
        {
            _primaryContext = new GraphicElement.PrimaryContext(this);
        }
        return _primaryContext;
    }

    private global::ElementContexts.IElementContext GetSecondaryContext()
    {
        if (_secondaryContext == null)
        {
            _secondaryContext = new GraphicElement.SecondaryContext(this);
        }
        return _secondaryContext;
    }

    /// <summary>
    /// Creates a context that corresponds to the current selection.
    /// </summary>
    protected override global::ElementContexts.IElementContext CreateContext()
    {
        // Only Primary and Secondary selections have a context; any other selection value throws.
        switch (GetPrimaryPoint().Selection)
        {
        case global::ModelElements.NodeValue.Primary:
            return GetPrimaryContext();
        case global::ModelElements.NodeValue.Secondary:
            return GetSecondaryContext();
        default:
            throw new System.InvalidOperationException();
        }
    }

    protected override void OnSelected(System.EventArgs args)
    {
        // The base handler runs first, so the refresh draws the updated selection state.
        base.OnSelected(args);
        GetPresenter().Refresh();
    }

    protected override void OnDeselected(System.EventArgs args)
    {
        base.OnDeselected(args);
        GetPresenter().Refresh();
    }

    /// <summary>
    /// A layout that takes into account the line thickness.
    /// </summary>
    protected partial class OffsetLayout : global::StockFlow.Connectors.ViewElement.ViewLayout
    {
        public OffsetLayout(GraphicElement element)
            : base(element)
        {
            this._element = element;
        }

        protected override int ComputeLeft()
        {
            // Integer division truncates: a thickness of 3 moves the edge by 1, and a thickness of 1 by 0.
            return base.ComputeLeft() - this._element.GetThickness() / 2;
        }

        protected override int ComputeTop()
        {
            return base.ComputeTop() - this._element.GetThickness() / 2;
        }

        protected override int ComputeRight()
        {
            // The right and bottom edges add the offset while the left and top subtract it, so the
            // box grows by half the thickness.
            return base.ComputeRight() + this._element.GetThickness() / 2;
        }

        protected override int ComputeBottom()
        {
            return base.ComputeBottom() + this._element.GetThickness() / 2;
        }
    }

    /// <summary>
    /// A decorator that adds handles to the canvas.
    /// </summary>
    protected partial class HandleDecorator : global::StockFlow.Connectors.ViewElement.ViewDecorator
    {
        public HandleDecorator(GraphicElement element)
            : base(element)
        {
            _owner = element;
        }

        private System.IDisposable CreateHandleSet(System.Windows.Controls.Canvas canvas)
        {
            return new HandleDecorator.HandleSet(_owner, canvas);
        }

        private System.IDisposable CreateStartHandle(System.Windows.Controls.Canvas canvas)
        {
            return new HandleDecorator.LineHandle(_owner, canvas);
        }

        private System.IDisposable CreateEndHandle(System.Windows.Controls.Canvas canvas)
        {
            return new HandleDecorator.LineHandle(_owner, canvas);
        }

        /// <summary>
        /// Adds a single handle to the canvas and removes it when disposed.
        /// </summary>
        private partial class LineHandle : System.IDisposable
        {
            public LineHandle(GraphicElement element, System.Windows.Controls.Canvas canvas)
            {
                _element = element;
                _canvas = canvas;
                // CreateShape may return null, in which case nothing is added and Dispose skips
                // the removal.
                _shape = CreateShape(element);
                if (_shape != null)
                {
                    canvas.Children.Add(_shape);
                }
            }

            public void Dispose()
            {
                if (_shape != null)
                {
                    _canvas.Children.Remove(_shape);
                }
            }
        }

        /// <summary>
        /// Adds four corner handles to the canvas and removes them when disposed.
        /// </summary>
        private partial class HandleSet : System.IDisposable
        {
            public HandleSet(GraphicElement element, System.Windows.Controls.Canvas canvas)
            {
                _element = element;
                _canvas = canvas;
                _topLeft = CreateTopLeft(element);
                _topRight = CreateTopRight(element);
                _bottomRight = CreateBottomRight(element);
                _bottomLeft = CreateBottomLeft(element);
                // Handles are added in clockwise order from the top left, and Dispose removes them
                // in the same order.
                canvas.Children.Add(_topLeft);
                canvas.Children.Add(_topRight);
                canvas.Children.Add(_bottomRight);
                canvas.Children.Add(_bottomLeft);
            }

            public void Dispose()
            {
                _canvas.Children.Remove(_topLeft);
                _canvas.Children.Remove(_topRight);
                _canvas.Children.Remove(_bottomRight);
                _canvas.Children.Remove(_bottomLeft);
            }

            private static System.Windows.Shapes.Shape CreateTopLeft(GraphicElement element)
            {
                // Each corner is three points: one end, the corner 5 units outside the bounds, and
                // the other end.
                return CreateCorner(element,
                    element.GetLeft(), element.GetTop() - 5d,
                    element.GetLeft() - 5d, element.GetTop() - 5d,
                    element.GetLeft() - 5d, element.GetTop());
            }

            private static System.Windows.Shapes.Shape CreateTopRight(GraphicElement element)
            {
                // The top-right corner takes its x from GetRight, so it sits 5 units outside the
                // right bound.
                return CreateCorner(element,
                    element.GetRight() + 5d, element.GetTop(),
                    element.GetRight() + 5d, element.GetTop() - 5d,
                    element.GetRight(), element.GetTop() - 5d);
            }

            private static System.Windows.Shapes.Shape CreateBottomRight(GraphicElement element)
            {
                return CreateCorner(element,
                    element.GetRight() + 5d, element.GetBottom(),
                    element.GetRight() + 5d, element.GetBottom() + 5d,
                    element.GetRight(), element.GetBottom() + 5d);
            }

            private static System.Windows.Shapes.Shape CreateBottomLeft(GraphicElement element)
            {
                return CreateCorner(element,
                    element.GetLeft() - 5d, element.GetBottom(),
                    element.GetLeft() - 5d, element.GetBottom() + 5d,
                    element.GetLeft(), element.GetBottom() + 5d);
            }
        }
    }

    /// <summary>
    /// A base context that knows its owner element.
    /// </summary>
    protected partial class ContextBase : global::ElementContexts.IElementContext
    {
        protected GraphicElement GetOwner()
        {
            return _owner;
        }

        internal ContextBase(GraphicElement owner)
        {
            _owner = owner;
        }
    }

    /// <summary>
    /// The context used for the primary selection.
    /// </summary>
    protected class PrimaryContext : ContextBase, global::Switching.IPrimaryContext, global::ElementContexts.IElementContext
    {
        public PrimaryContext(GraphicElement owner)
            : base(owner)
        {
        }
    }

    /// <summary>
    /// The context used for the secondary selection.
    /// </summary>
    protected class SecondaryContext : PrimaryContext, global::Switching.ISecondaryContext, global::ElementContexts.IElementContext
    {
        public SecondaryContext(GraphicElement owner)
            : base(owner)
        {
        }
    }
}
