/*
 * A base for rate nodes whose state reports a fixed type code and which keeps a flow node and an
 * index that is recomputed on each refresh. It raises Changed and Updated events. A nested
 * decorator builds an arrow adornment on a canvas from two shapes. One is a straight line through
 * the middle half of the node's inner box, the other a three-point head; both are oriented by the
 * direction kind reported by the flow node. Disposing the adornment removes whichever shapes were
 * added to the canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using App.Axes;
using Contracts;
using Presentation;

namespace SfmNodes
{
    /// <summary>
    /// Represents the base type for rate nodes.
    /// </summary>
    public abstract partial class RateNodeBase : EditableNode
    {
        /// <summary>
        /// Starts out null. Connectors returns it without a check, so callers such as the valve
        /// sheet and the arrow code need it set before use.
        /// </summary>
        private FlowNodeBase flowNode;
        /// <summary>
        /// Recomputed in OnRefresh from the base ComputeIndex after the base refresh.
        /// </summary>
        private int index;

        /// <summary>
        /// Creates the state.
        /// </summary>
        protected override NodeState CreateState()
        {
            return new RateTypeTag(this);
        }

        /// <summary>
        /// Any layer change invalidates the view so it redraws; the sender and arguments are not
        /// used.
        /// </summary>
        private void OnLayerChanged(object sender, EventArgs e)
        {
            GetView().Invalidate();
        }

        /// <summary>
        /// Gets the flow node.
        /// </summary>
        public FlowNodeBase Connectors()
        {
            return flowNode;
        }

        public event EventHandler Changed;

        public event EventHandler Updated;

        /// <summary>
        /// The null check lets the event be raised when nobody has subscribed.
        /// </summary>
        protected virtual void OnChanged(EventArgs e)
        {
            if (Changed != null) {
                Changed(this, e);
            }
        }

        protected virtual void OnUpdated(EventArgs e)
        {
            if (Updated != null) {
                Updated(this, e);
            }
        }

        /// <summary>
        /// The base refresh runs first, so ComputeIndex works on the state the base refresh leaves
        /// behind.
        /// </summary>
        public override void OnRefresh(EventArgs e)
        {
            base.OnRefresh(e);
            index = base.ComputeIndex();
        }

        /// <summary>
        /// Represents the state of the node.
        /// </summary>
        protected class RateTypeTag : ResizableNode.ResizableNodeBounds
        {
            /// <summary>
            /// Static and shared by every rate node state; returned unchanged by GetTypeCode.
            /// </summary>
            private static readonly int typeCode = 4;

            private readonly RateNodeBase node;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="node">the node being initialized</param>
            public RateTypeTag(RateNodeBase node) : base(node)
            {
                this.node = node;
            }

            public override int GetTypeCode()
            {
                return typeCode;
            }
        }

        /// <summary>
        /// Represents the decorator that draws the flow arrow.
        /// </summary>
        protected partial class RateArrowDecorator : ResizableNode.ResizeHandleDecorator
        {
            private readonly RateNodeBase node;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="node">the node</param>
            public RateArrowDecorator(RateNodeBase node) : base(node)
            {
                this.node = node;
            }

            /// <summary>
            /// Each call makes a new adornment on the given canvas; whoever holds it must Dispose
            /// it to take the shapes off the canvas.
            /// </summary>
            private IDisposable CreateAdornment(Canvas canvas)
            {
                return new ArrowAdornment(node, canvas);
            }

            private partial class ArrowAdornment : IDisposable
            {
                /// <summary>
                /// Dispose removes only shapes that are non-null, so an adornment with one or both
                /// shapes unset can still be disposed.
                /// </summary>
                private Canvas canvas;
                private Shape firstShape;
                private Shape secondShape;

                public void Dispose()
                {
                    if (firstShape != null) {
                        canvas.Children.Remove(firstShape);
                    }
                    if (secondShape != null) {
                        canvas.Children.Remove(secondShape);
                    }
                }

                private static Shape CreateLine(RateNodeBase node)
                {
                    // The inner box is inset by half the border width on each side. GetX gives the
                    // left, GetWidth the top, GetY the right edge and GetDepth the bottom.
                    // Example: border 2, GetX 10, GetWidth 20, GetY 110, GetDepth 60 gives
                    // halfBorder 1, left 11, top 21, width 98 and height 38.
                    double halfBorder = 0.5 * node.ShapeLayer2().GetBorderWidth();
                    double left = node.GetX() + halfBorder;
                    double top = node.GetWidth() + halfBorder;
                    double width = node.GetY() - left - halfBorder;
                    double height = node.GetDepth() - top - halfBorder;
                    double x1 = 0d;
                    double y1 = 0d;
                    double x2 = 0d;
                    double y2 = 0d;
                    // Left and Right give a horizontal line, Up and Down a vertical one, each
                    // covering the middle half of the box. With the example box and Right, the
                    // line runs from (35.5, 40) to (84.5, 40). A kind not listed leaves all four
                    // values at zero.
                    switch (node.Connectors().IsSelectionVisible()) {
                    case Kind.Left:
                    case Kind.Right:
                        x1 = left + 0.25 * width;
                        y1 = top + 0.5 * height;
                        x2 = left + 0.75 * width;
                        y2 = top + 0.5 * height;
                        break;
                    case Kind.Up:
                    case Kind.Down:
                        x1 = left + 0.5 * width;
                        y1 = top + 0.25 * height;
                        x2 = left + 0.5 * width;
                        y2 = top + 0.75 * height;
                        break;
                    }
                    return CreatePolyline(node, new Point[] { new Point(x1, y1), new Point(x2, y2) });
                }

                private static Shape CreateArrow(RateNodeBase node)
                {
                    double halfBorder = 0.5 * node.ShapeLayer2().GetBorderWidth();
                    double left = node.GetX() + halfBorder;
                    double top = node.GetWidth() + halfBorder;
                    double width = node.GetY() - left - halfBorder;
                    double height = node.GetDepth() - top - halfBorder;
                    double x1 = 0d;
                    double y1 = 0d;
                    double x2 = 0d;
                    double y2 = 0d;
                    double x3 = 0d;
                    double y3 = 0d;
                    // The tip sits a quarter of the box in from the named side and the two base
                    // points sit on the center line, a quarter of the box to either side. With the
                    // example box and Right, the tip is (84.5, 40) and the base points are (60,
                    // 30.5) and (60, 49.5). An unlisted kind leaves every point at zero.
                    switch (node.Connectors().IsSelectionVisible()) {
                    case Kind.Left:
                        x1 = left + 0.5 * width;
                        y1 = top + 0.5 * height - 0.25 * height;
                        x2 = left + 0.25 * width;
                        y2 = top + 0.5 * height;
                        x3 = left + 0.5 * width;
                        y3 = top + 0.5 * height + 0.25 * height;
                        break;
                    case Kind.Right:
                        x1 = left + 0.5 * width;
                        y1 = top + 0.5 * height - 0.25 * height;
                        x2 = left + 0.75 * width;
                        y2 = top + 0.5 * height;
                        x3 = left + 0.5 * width;
                        y3 = top + 0.5 * height + 0.25 * height;
                        break;
                    case Kind.Up:
                        x1 = left + 0.5 * width - 0.25 * width;
                        y1 = top + 0.5 * height;
                        x2 = left + 0.5 * width;
                        y2 = top + 0.25 * height;
                        x3 = left + 0.5 * width + 0.25 * width;
                        y3 = top + 0.5 * height;
                        break;
                    case Kind.Down:
                        x1 = left + 0.5 * width - 0.25 * width;
                        y1 = top + 0.5 * height;
                        x2 = left + 0.5 * width;
                        y2 = top + 0.75 * height;
                        x3 = left + 0.5 * width + 0.25 * width;
                        y3 = top + 0.5 * height;
                        break;
                    }
                    return CreatePolyline(node, new Point[] { new Point(x1, y1), new Point(x2, y2), new Point(x3, y3) });
                }
            }
        }
    }
}
