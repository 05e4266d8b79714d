/*
 * Builds arrow elements that carry a handle, a lazily created state object and a decoration of two
 * crossed line strokes on a WPF canvas. The decoration computes both strokes from the arrow's
 * bounds and its shape-layer thickness when it is created. It adds them to the canvas and removes
 * them again when disposed, so its lifetime decides how long the strokes are shown. The strokes
 * are not recomputed afterwards, so new bounds need a new decoration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using App.Contexts;

namespace App.Arrows
{
    /// <summary>
    /// The base arrow that is decorated with two crossed strokes.
    /// </summary>
    public abstract partial class ArrowBase : ArrowElementBase
    {
        public ArrowBase(string name)
            : base(name)
        {
        }

        protected override HandleBase CreateArrowHandle()
        {
            return new PrimaryArrow(this);
        }

        protected override ElementState GetArrowLayer()
        {
            // State is created on the first request and cached, so every later call returns the
            // same ArrowState.
            if (State == null)
            {
                State = new ArrowState(this);
            }
            return State;
        }

        protected class PrimaryArrow : GraphicElement.OffsetLayout
        {
            /// <summary>
            /// Shared by all PrimaryArrow handles and fixed at 1 by the static constructor.
            /// </summary>
            private static int layerOrder;

            public PrimaryArrow(ArrowBase arrow)
                : base(arrow)
            {
                Owner = arrow;
            }

            public override int GetLayerOrder()
            {
                return layerOrder;
            }

            static PrimaryArrow()
            {
                layerOrder = 1;
            }
        }

        protected class ArrowLayer : GraphicElement.HandleDecorator
        {
            private ArrowBase arrow;

            public ArrowLayer(ArrowBase arrow)
                : base(arrow)
            {
                this.arrow = arrow;
            }

            private IDisposable CreateDecoration(Canvas canvas)
            {
                // Each call builds a new decoration on the given canvas. The caller owns it and
                // disposes it to take the strokes off the canvas.
                return new ArrowDecoration(arrow, canvas);
            }

            private class ArrowDecoration : IDisposable
            {
                private ArrowBase arrow;
                private Canvas canvas;
                private Shape firstStroke;
                private Shape secondStroke;

                public ArrowDecoration(ArrowBase arrow, Canvas canvas)
                {
                    this.arrow = arrow;
                    this.canvas = canvas;
                    firstStroke = CreateFirstStroke(arrow);
                    secondStroke = CreateSecondStroke(arrow);
                    // A null stroke is skipped both here and in Dispose, so adding and removing
                    // stay symmetric.
                    if (firstStroke != null)
                    {
                        canvas.Children.Add(firstStroke);
                    }
                    if (secondStroke != null)
                    {
                        canvas.Children.Add(secondStroke);
                    }
                }

                public void Dispose()
                {
                    if (firstStroke != null)
                    {
                        canvas.Children.Remove(firstStroke);
                    }
                    if (secondStroke != null)
                    {
                        canvas.Children.Remove(secondStroke);
                    }
                }

                private static Shape CreateFirstStroke(ArrowBase arrow)
                {
                    double left = arrow.GetLeft();
                    double top = arrow.GetTop();
                    double width = arrow.GetRight() - left;
                    // Height is taken as GetBottom minus top.
                    double height = arrow.GetBottom() - top;
                    // Each radius is half the box size plus a quarter of the line thickness, and
                    // the ends sit at 45 degrees around the centre. Example: a box from 0,0 to
                    // 100,60 with thickness 4 gives radiusX 51 and radiusY 31. The ends are then
                    // (86.06, 51.92) and (13.94, 8.08), a stroke from lower right to upper left,
                    // since WPF's y axis points down.
                    double radiusX = 0.5 * width + 0.25 * arrow.GetShapeLayer().GetThickness();
                    double radiusY = 0.5 * height + 0.25 * arrow.GetShapeLayer().GetThickness();
                    double x1 = left + 0.5 * width + radiusX * Math.Cos(Math.PI / 4);
                    double y1 = top + 0.5 * height + radiusY * Math.Sin(Math.PI / 4);
                    double x2 = left + 0.5 * width - radiusX * Math.Cos(Math.PI / 4);
                    double y2 = top + 0.5 * height - radiusY * Math.Sin(Math.PI / 4);
                    return CreateStroke(arrow, new Point[] { new Point(x1, y1), new Point(x2, y2) });
                }

                private static Shape CreateSecondStroke(ArrowBase arrow)
                {
                    // The box is inset by half the thickness on every side, which leaves its
                    // centre unchanged. In the same example the offset is 2, the box is 96 by 56
                    // and the radii are 49 and 29. That gives ends (15.35, 50.51) and (84.65,
                    // 9.49), the opposite diagonal, so the two strokes cross at the centre.
                    double offset = 0.5 * arrow.GetShapeLayer().GetThickness();
                    double left = arrow.GetLeft() + offset;
                    double top = arrow.GetTop() + offset;
                    double width = arrow.GetRight() - left - offset;
                    double height = arrow.GetBottom() - top - offset;
                    double radiusX = 0.5 * width + 0.25 * arrow.GetShapeLayer().GetThickness();
                    double radiusY = 0.5 * height + 0.25 * arrow.GetShapeLayer().GetThickness();
                    double x1 = left + 0.5 * width - radiusX * Math.Cos(Math.PI / 4);
                    double y1 = top + 0.5 * height + radiusY * Math.Sin(Math.PI / 4);
                    double x2 = left + 0.5 * width + radiusX * Math.Cos(Math.PI / 4);
                    double y2 = top + 0.5 * height - radiusY * Math.Sin(Math.PI / 4);
                    return CreateStroke(arrow, new Point[] { new Point(x1, y1), new Point(x2, y2) });
                }
            }
        }
    }
}
