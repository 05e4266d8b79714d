/*
 * Base for arrowed text shapes. It creates a kind-one layout and lazily builds one handle that
 * also serves as the decorator. It also defines an adorner that draws two crossing diagonals on a
 * canvas. The adorner's decoration adds its shapes when built and removes the same shapes on
 * Dispose, so the pair lives as long as the decoration object.
 */
namespace Presentation {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;

    public abstract class ArrowedBase : TextShape {
        private global::App.Panels.IDecorator decorator;

        public ArrowedBase(string name) : base(name) {
        }

        protected override global::App.Axes.LayoutHelper CreateLayout() {
            return new ArrowedBase.ArrowedBaseKindOne(this);
        }

        /// <summary>
        /// Created on first read and cached, so each later read returns the same handle.
        /// </summary>
        protected override global::App.Panels.IDecorator Decorator { get {
            if (decorator == null) {
                decorator = new ArrowedBase.ArrowedBaseHandle(this);
            }
            return decorator;
        } }

        protected class ArrowedBaseKindOne : ResizableNode.ResizableNodeBounds {
            private static readonly int kind = 1;
            private readonly ArrowedBase owner;

            public ArrowedBaseKindOne(ArrowedBase owner) : base(owner) {
                this.owner = owner;
            }

            public override int GetKind() {
                return kind;
            }
        }

        /// <summary>
        /// One handle object acts as resize handler, shape handle, layout handle and decorator at
        /// once.
        /// </summary>
        protected class ArrowedBaseHandle : ResizableNode.ResizableNodeHandler, global::Flows.IShapeHandle, global::App.Layout.ILayoutHandle, global::App.Panels.IDecorator {
            internal ArrowedBaseHandle(ArrowedBase owner) : base(owner) {
            }
        }

        protected class ArrowedBaseAdorner : ResizableNode.ResizeHandleDecorator {
            private readonly ArrowedBase owner;

            public ArrowedBaseAdorner(ArrowedBase owner) : base(owner) {
                this.owner = owner;
            }

            private IDisposable CreateDecoration(Canvas canvas) {
                return new ArrowedBaseAdorner.ArrowPairDecoration(owner, canvas);
            }

            private class ArrowPairDecoration : IDisposable {
                private readonly ArrowedBase owner;
                private readonly Canvas canvas;
                private readonly Shape first;
                private readonly Shape second;

                /// <summary>
                /// Both shapes are created before either is added; a null result is not added, and
                /// Dispose checks the same fields.
                /// </summary>
                public ArrowPairDecoration(ArrowedBase owner, Canvas canvas) {
                    this.owner = owner;
                    this.canvas = canvas;
                    first = CreateFirst(owner);
                    second = CreateSecond(owner);
                    if (first != null) {
                        canvas.Children.Add(first);
                    }
                    if (second != null) {
                        canvas.Children.Add(second);
                    }
                }

                public void Dispose() {
                    if (first != null) {
                        canvas.Children.Remove(first);
                    }
                    if (second != null) {
                        canvas.Children.Remove(second);
                    }
                }

                /// <summary>
                /// Runs a diagonal through the centre at 45 degrees on an ellipse whose radii are
                /// half the box size plus a quarter of the border width. It goes from lower right
                /// to upper left, since canvas y grows downward. Example: a 100 by 100 box at the
                /// origin with no border gives radius 50 and points of about (85.36, 85.36) and
                /// (14.64, 14.64).
                /// </summary>
                private static Shape CreateFirst(ArrowedBase owner) {
                    double left = owner.GetLeft();
                    double top = owner.GetBaseSpacing();
                    double width = owner.GetRight() - left;
                    double height = owner.GetExtendedSpacing() - top;
                    double radiusX = 0.5 * width + 0.25 * owner.GetShapeLayer().GetBorderWidth();
                    double radiusY = 0.5 * height + 0.25 * owner.GetShapeLayer().GetBorderWidth();
                    double x1 = left + 0.5 * width + radiusX * Math.Cos(Math.PI / 4.0);
                    double y1 = top + 0.5 * height + radiusY * Math.Sin(Math.PI / 4.0);
                    double x2 = left + 0.5 * width - radiusX * Math.Cos(Math.PI / 4.0);
                    double y2 = top + 0.5 * height - radiusY * Math.Sin(Math.PI / 4.0);
                    return CreatePolyline(owner, new Point[] { new Point(x1, y1), new Point(x2, y2) });
                }

                /// <summary>
                /// Mirrors the first diagonal, from lower left to upper right, after trimming half
                /// the border width from each side of the box as LinkArrowPair does. With no border
                /// the same example gives about (14.64, 85.36) and (85.36, 14.64), crossing the
                /// first diagonal at the centre.
                /// </summary>
                private static Shape CreateSecond(ArrowedBase owner) {
                    double inset = 0.5 * owner.GetShapeLayer().GetBorderWidth();
                    double left = owner.GetLeft() + inset;
                    double top = owner.GetBaseSpacing() + inset;
                    double width = owner.GetRight() - left - inset;
                    double height = owner.GetExtendedSpacing() - top - inset;
                    double radiusX = 0.5 * width + 0.25 * owner.GetShapeLayer().GetBorderWidth();
                    double radiusY = 0.5 * height + 0.25 * owner.GetShapeLayer().GetBorderWidth();
                    double x1 = left + 0.5 * width - radiusX * Math.Cos(Math.PI / 4.0);
                    double y1 = top + 0.5 * height + radiusY * Math.Sin(Math.PI / 4.0);
                    double x2 = left + 0.5 * width + radiusX * Math.Cos(Math.PI / 4.0);
                    double y2 = top + 0.5 * height - radiusY * Math.Sin(Math.PI / 4.0);
                    return CreatePolyline(owner, new Point[] { new Point(x1, y1), new Point(x2, y2) });
                }
            }
        }
    }
}
