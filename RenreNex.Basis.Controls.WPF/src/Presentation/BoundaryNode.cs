/*
 * Abstract text shape used for boundaries. It supplies a layout layer at index 1 and lazily
 * creates a single decorator that it keeps from then on. It also defines an arrow layer whose
 * ArrowPair puts two diagonal arrows on a canvas when constructed and takes them off on Dispose.
 * The arrow coordinates come from the node's GetX, GetWidth, GetY and GetDepth values plus the
 * shape layer's border width.
 */
namespace Presentation;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using App.Axes;
using App.Layout;
using App.Panels;
using Flows;

public abstract class BoundaryNode : TextShape
{
    /// <summary>
    /// Created on the first read of Decorator and reused afterwards.
    /// </summary>
    private IPanelDecorator decorator;

    public BoundaryNode(String name)
        : base(name)
    {
    }

    protected override ViewLayer CreateLayout()
    {
        return new BoundaryNode.BoundaryPolygonLayer(this);
    }

    /// <summary>
    /// The first access builds a BoundaryNodeLayer, and every later access returns that same
    /// object.
    /// </summary>
    protected override IPanelDecorator Decorator
    { get {
        if (decorator == null)
        {
            decorator = new BoundaryNode.BoundaryNodeLayer(this);
        }
        return decorator;
    } }

    protected class BoundaryPolygonLayer : ResizableNode.ResizableNodeBounds
    {
        /// <summary>
        /// Static and shared, so GetLayerIndex reports 1 for every boundary.
        /// </summary>
        private static int layerIndex = 1;

        private BoundaryNode node;

        public BoundaryPolygonLayer(BoundaryNode node)
            : base(node)
        {
            this.node = node;
        }

        public override int GetLayerIndex()
        {
            return layerIndex;
        }
    }

    protected class BoundaryNodeLayer : ResizableNode.ResizableNodeHandler, IShapeHost, ILayoutTarget, IPanelDecorator
    {
        internal BoundaryNodeLayer(BoundaryNode node)
            : base(node)
        {
        }
    }

    protected class BoundaryArrowLayer : ResizableNode.ResizeHandleDecorator
    {
        private BoundaryNode owner;

        public BoundaryArrowLayer(BoundaryNode owner)
            : base(owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Each call builds a new ArrowPair, which adds its arrows to the canvas immediately;
        /// disposing the pair removes them.
        /// </summary>
        private IDisposable CreateArrows(Canvas canvas)
        {
            return new BoundaryArrowLayer.ArrowPair(owner, canvas);
        }

        private class ArrowPair : IDisposable
        {
            private BoundaryNode owner;

            private Canvas canvas;

            private Shape leftArrow;

            private Shape rightArrow;

            /// <summary>
            /// Either arrow may come back null from CreateArrow; a null arrow is never added here
            /// and never removed in Dispose.
            /// </summary>
            public ArrowPair(BoundaryNode owner, Canvas canvas)
            {
                this.owner = owner;
                this.canvas = canvas;
                leftArrow = CreateLeftArrow(owner);
                rightArrow = CreateRightArrow(owner);
                if (leftArrow != null)
                {
                    canvas.Children.Add(leftArrow);
                }
                if (rightArrow != null)
                {
                    canvas.Children.Add(rightArrow);
                }
            }

            /// <summary>
            /// Removes only the arrows this pair added, from the canvas it was given.
            /// </summary>
            public void Dispose()
            {
                if (leftArrow != null)
                {
                    canvas.Children.Remove(leftArrow);
                }
                if (rightArrow != null)
                {
                    canvas.Children.Remove(rightArrow);
                }
            }

            /// <summary>
            /// Treats GetX and GetWidth as left and top and subtracts them from GetY and GetDepth
            /// to get the span. The radii are half the span plus a quarter of the border width, and
            /// the two points sit at 45 degrees on opposite sides of the centre. Example: GetX 0,
            /// GetWidth 0, GetY 100, GetDepth 60 and border 4 give radii 51 and 31 and points near
            /// (86.06, 51.92) and (13.94, 8.08).
            /// </summary>
            private static Shape CreateLeftArrow(BoundaryNode node)
            {
                double left = node.GetX();
                double top = node.GetWidth();
                double width = node.GetY() - left;
                double height = node.GetDepth() - top;
                double radiusX = 0.5 * width + 0.25 * node.GetShapeLayer().GetBorderWidth();
                double radiusY = 0.5 * height + 0.25 * node.GetShapeLayer().GetBorderWidth();
                double x1 = left + 0.5 * width + radiusX * Math.Cos(Math.PI / 4.0);
                double y1 = top + 0.5 * height + radiusY * Math.Sin(Math.PI / 4.0);
                double x2 = left + 0.5 * width - radiusX * Math.Cos(Math.PI / 4.0);
                double y2 = top + 0.5 * height - radiusY * Math.Sin(Math.PI / 4.0);
                return CreateArrow(node, new Point[] { new Point(x1, y1), new Point(x2, y2) });
            }

            /// <summary>
            /// Same construction as CreateLeftArrow, except the box is first inset by half the
            /// border width on each side and the points lie on the other diagonal. With the same
            /// values the inset is 2, the span 96 by 56, the radii 49 and 29, and the points near
            /// (15.35, 50.51) and (84.65, 9.49).
            /// </summary>
            private static Shape CreateRightArrow(BoundaryNode node)
            {
                double inset = 0.5 * node.GetShapeLayer().GetBorderWidth();
                double left = node.GetX() + inset;
                double top = node.GetWidth() + inset;
                double width = node.GetY() - left - inset;
                double height = node.GetDepth() - top - inset;
                double radiusX = 0.5 * width + 0.25 * node.GetShapeLayer().GetBorderWidth();
                double radiusY = 0.5 * height + 0.25 * node.GetShapeLayer().GetBorderWidth();
                double x1 = left + 0.5 * width - radiusX * Math.Cos(Math.PI / 4.0);
                double y1 = top + 0.5 * height + radiusY * Math.Sin(Math.PI / 4.0);
                double x2 = left + 0.5 * width + radiusX * Math.Cos(Math.PI / 4.0);
                double y2 = top + 0.5 * height - radiusY * Math.Sin(Math.PI / 4.0);
                return CreateArrow(node, new Point[] { new Point(x1, y1), new Point(x2, y2) });
            }
        }
    }
}
