/*
 * Extends the curved connector with an arrow head. A three-point array feeds a polygon that a
 * disposable visual adds to a WPF canvas when it is constructed and removes when it is disposed.
 * The head length and the trailing offset both grow with the line style count. The trailing extent
 * is added to the base offset only while the line style is active.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace App.Arrows {

    /// <summary>
    /// Represents an arrow with a head.
    /// </summary>
    public abstract partial class ArrowShapeBase : CurvedConnectorShape {

        /// <summary>
        /// Initializes a new instance of the <see cref="ArrowShapeBase" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public ArrowShapeBase (string key) : base(key) {
            // Holds three entries, each Point(0,0) until assigned; CreateHead hands this same
            // array to CreatePolygon.
            headPoints = new Point[3];
        }

        protected override ShapeView CreateModel () {
            return new ArrowShapeView(this);
        }

        /// <summary>
        /// Grows by 1.5 for each count above one, starting from 7: count 1 gives 7 and count 3
        /// gives 10.
        /// </summary>
        private double HeadLength {
            get {
                return (GetCount() - 1) * 1.5 + 7d;
            }
        }

        /// <summary>
        /// Uses the same 1.5 step as HeadLength but starts from BaseOffset; count 3 with a
        /// BaseOffset of 2 gives 5.
        /// </summary>
        private double TrailingExtent {
            get {
                return (GetCount() - 1) * 1.5 + BaseOffset;
            }
        }

        protected override double GetMinimumLength () {
            return base.GetMinimumLength();
        }

        /// <summary>
        /// Adds TrailingExtent only while the line style is active; with count 2 and the style
        /// inactive, the base offset is returned unchanged.
        /// </summary>
        protected override double GetTrailingOffset () {
            return base.GetTrailingOffset() + (IsActive() ? TrailingExtent : 0d);
        }

        /// <summary>
        /// Represents the view of the arrow.
        /// </summary>
        protected class ArrowShapeView : ConnectorShapeBase.ConnectorShapeView {

            public ArrowShapeView (ArrowShapeBase shape) : base(shape) {
                this.shape = shape;
            }

            private ArrowShapeBase shape;
        }

        /// <summary>
        /// Draws the head of the arrow.
        /// </summary>
        protected partial class ArrowShapeRenderer : ConnectorShapeBase.ConnectorShapeRenderer {

            public ArrowShapeRenderer (ArrowShapeBase shape) : base(shape) {
                this.shape = shape;
            }

            private IDisposable CreateVisual (Canvas canvas) {
                return new ArrowShapeVisual(shape, canvas);
            }

            /// <summary>
            /// Adds the head to the canvas and removes it when disposed.
            /// </summary>
            private partial class ArrowShapeVisual : IDisposable {

                /// <summary>
                /// Adds the head only when CreateHead returns one, so Dispose removes exactly what
                /// was added here.
                /// </summary>
                public ArrowShapeVisual (ArrowShapeBase shape, Canvas canvas) {
                    this.shape = shape;
                    this.canvas = canvas;
                    head = CreateHead(shape);
                    if (head != null) {
                        canvas.Children.Add(head);
                    }
                }

                public void Dispose () {
                    if (head != null) {
                        canvas.Children.Remove(head);
                    }
                }

                /// <summary>
                /// The nested class reads the arrow's private hasHead and headPoints fields; it
                /// returns null when hasHead is false, so no polygon reaches the canvas.
                /// </summary>
                private static Shape CreateHead (ArrowShapeBase shape) {
                    if (shape.hasHead) {
                        return CreatePolygon(shape, shape.headPoints);
                    }
                    return null;
                }

                private ArrowShapeBase shape;
                private Canvas canvas;
                private Shape head;
            }

            private ArrowShapeBase shape;
        }

        /// <summary>
        /// The points of the head.
        /// </summary>
        private Point[] headPoints;
    }
}
