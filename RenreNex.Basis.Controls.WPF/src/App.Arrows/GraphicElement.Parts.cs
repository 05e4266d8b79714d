namespace App.Arrows;

public abstract partial class GraphicElement
{
    private global::c.IElementContext _primaryContext;
    private global::c.IElementContext _secondaryContext;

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
