/*
 * Draws an arrow element as two diagonal strokes that cross at the centre of its bounds, one from
 * lower right to upper left and one from lower left to upper right. CreateModel supplies an
 * offset-layout state, and Context lazily creates and then reuses a single presenter. The nested
 * factory produces a drawing object that builds both strokes with MakeArrowFor and adds them to a
 * Canvas when constructed. Its Dispose takes them off again, so the drawing's lifetime is the
 * strokes' lifetime on screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace App.Arrows
{
    /// <summary>
    /// Represents an arrow drawn as a pair of diagonal strokes.
    /// </summary>
    public abstract partial class ArrowBase2 : ArrowElementBase
    {
        public ArrowBase2(string name) : base(name)
        {
        }

        /// <summary>
        /// Create the model.
        /// </summary>
        protected override ElementState CreateModel()
        {
            // Supplies the state whose StateId is 1.
            return new ArrowFirstState(this);
        }

        /// <summary>
        /// Get the context, creating it when needed.
        /// </summary>
        protected override ConnectorContext Context {
            get {
                // The first read creates the presenter and stores it in the field; later reads
                // return that same instance.
                if (this.context == null) {
                    this.context = new ArrowPresenter(this);
                }
                return this.context;
            }
        }

        /// <summary>
        /// Represents the state of the arrow.
        /// </summary>
        protected class ArrowFirstState : GraphicElement.OffsetLayout
        {
            private readonly ArrowBase2 owner;
            private static readonly int stateId = 1;

            public ArrowFirstState(ArrowBase2 owner) : base(owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Get the state identifier.
            /// </summary>
            public override int StateId => stateId;
        }

        /// <summary>
        /// Creates the strokes of the arrow.
        /// </summary>
        protected partial class ArrowFactory : GraphicElement.HandleDecorator
        {
            private readonly ArrowBase2 owner;

            public ArrowFactory(ArrowBase2 owner) : base(owner)
            {
                this.owner = owner;
            }

            // Draw the strokes on the canvas
            private IDisposable CreateDrawing(Canvas canvas)
            {
                // Each call returns a new drawing that has already put its strokes on the canvas;
                // disposing it removes them.
                return new ArrowPairDrawing(owner, canvas);
            }

            private partial class ArrowPairDrawing : IDisposable
            {
                private readonly ArrowBase2 owner;
                private readonly Canvas canvas;
                private readonly Shape firstArrow;
                private readonly Shape secondArrow;

                public ArrowPairDrawing(ArrowBase2 owner, Canvas canvas)
                {
                    this.owner = owner;
                    this.canvas = canvas;
                    // Both strokes are built before either is added, and the first goes in first,
                    // so at equal z-order the second draws over it.
                    firstArrow = CreateFirstArrow(owner);
                    secondArrow = CreateSecondArrow(owner);
                    if (firstArrow != null) {
                        canvas.Children.Add(firstArrow);
                    }
                    if (secondArrow != null) {
                        canvas.Children.Add(secondArrow);
                    }
                }

                /// <summary>
                /// Remove the strokes from the canvas.
                /// </summary>
                public void Dispose()
                {
                    // Removes the same references that the constructor added.
                    if (firstArrow != null) {
                        canvas.Children.Remove(firstArrow);
                    }
                    if (secondArrow != null) {
                        canvas.Children.Remove(secondArrow);
                    }
                }

                // Make the first diagonal stroke.
                private static Shape CreateFirstArrow(ArrowBase2 arrow)
                {
                    double left = arrow.GetLeft();
                    double top = arrow.GetTop();
                    double width = arrow.GetRight() - left;
                    double height = arrow.GetBottom() - top;
                    // Centre and radii come from the full bounds. With bounds 0,0 to 100,60 and
                    // thickness 4, rx = 50 + 1 = 51 and ry = 30 + 1 = 31. At 45 degrees the
                    // offsets are about 36.06 and 21.92, so the stroke runs from about (86.06,
                    // 51.92) at the lower right to (13.94, 8.08) at the upper left, with WPF's y
                    // axis pointing down.
                    double rx = 0.5 * width + 0.25 * arrow.Marker.GetThickness();
                    double ry = 0.5 * height + 0.25 * arrow.Marker.GetThickness();
                    double angle = Math.PI / 4;
                    return MakeArrowFor(arrow, new Point[] {
                        new Point(left + 0.5 * width + rx * Math.Cos(angle), top + 0.5 * height + ry * Math.Sin(angle)),
                        new Point(left + 0.5 * width - rx * Math.Cos(angle), top + 0.5 * height - ry * Math.Sin(angle)) });
                }

                // Make the second diagonal stroke.
                private static Shape CreateSecondArrow(ArrowBase2 arrow)
                {
                    // This stroke uses bounds inset by half the thickness, so the centre is
                    // unchanged but the radii shrink. The same example gives o = 2, w0 = 96, h0 =
                    // 56, rx = 49 and ry = 29. The stroke runs from about (15.35, 50.51) at the
                    // lower left to (84.65, 9.49) at the upper right, crossing the first at (50,
                    // 30) and slightly shorter than it.
                    double o = 0.5 * arrow.Marker.GetThickness();
                    double x0 = arrow.GetLeft() + o;
                    double y0 = arrow.GetTop() + o;
                    double w0 = arrow.GetRight() - x0 - o;
                    double h0 = arrow.GetBottom() - y0 - o;
                    double rx = 0.5 * w0 + 0.25 * arrow.Marker.GetThickness();
                    double ry = 0.5 * h0 + 0.25 * arrow.Marker.GetThickness();
                    double angle = Math.PI / 4;
                    return MakeArrowFor(arrow, new Point[] {
                        new Point(x0 + 0.5 * w0 - rx * Math.Cos(angle), y0 + 0.5 * h0 + ry * Math.Sin(angle)),
                        new Point(x0 + 0.5 * w0 + rx * Math.Cos(angle), y0 + 0.5 * h0 - ry * Math.Sin(angle)) });
                }
            }
        }
    }
}
