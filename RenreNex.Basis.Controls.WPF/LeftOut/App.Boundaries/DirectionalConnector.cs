/*
 * Draws a connector's direction marker, a short shaft plus a chevron head, oriented by the
 * ArrowDirection of the flow element exposed through Direction. CreateModel builds a state object
 * that subscribes this connector to its subject's move and resize events, and the subject change
 * and move handlers call Redraw. The nested factory hands out a drawing object per canvas, and
 * that object's Dispose removes its line and head shapes from the canvas. Both shapes are computed
 * from the connector's bounds inset by half the marker thickness, so shaft and head share one
 * coordinate box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using App.Arrows;

namespace App.Boundaries
{
    /// <summary>
    /// Represents a connector that shows the direction of a flow element.
    /// </summary>
    public abstract partial class DirectionalConnector : ShapeNode
    {
        /// <summary>
        /// Flow element exposed through Direction; its ArrowDirection picks which orientation
        /// CreateLine and CreateHead draw.
        /// </summary>
        private FlowElement flowElement;
        /// <summary>
        /// Snapshot of base.IsAttached() taken in OnActivate; it is not refreshed until the next
        /// activation.
        /// </summary>
        private bool isAttached;

        /// <summary>
        /// Create the model.
        /// </summary>
        protected override ElementState CreateModel()
        {
            // Each call builds a fresh state, whose constructor wires this connector's move and
            // resize handlers to the subject.
            return new DirectionalConnectorState(this);
        }

        // Handle the owner event
        private void OnOwnerChanged(object sender, EventArgs e)
        {
            GetOwner().Invalidate();
        }

        /// <summary>
        /// Get the flow element.
        /// </summary>
        public FlowElement Direction => flowElement;

        /// <summary>
        /// Raised when the direction has been changed.
        /// </summary>
        public event EventHandler DirectionChanged;

        /// <summary>
        /// Raised when the label has been changed.
        /// </summary>
        public event EventHandler LabelChanged;

        /// <summary>
        /// Notify that the direction has been changed.
        /// </summary>
        protected virtual void OnDirectionChangedEvent(EventArgs e)
        {
            // Raises only when a handler is attached; with none, the call does nothing.
            if (DirectionChanged != null) {
                DirectionChanged(this, e);
            }
        }

        /// <summary>
        /// Notify that the label has been changed.
        /// </summary>
        protected virtual void OnLabelChanged(EventArgs e)
        {
            if (LabelChanged != null) {
                LabelChanged(this, e);
            }
        }

        // Handle the subject event
        private void OnSubjectChanged(object sender, EventArgs e)
        {
            // Subject changes and moves both rebuild the drawing, so the arrow follows the
            // subject's current bounds.
            Redraw();
        }

        // Handle the subject event
        private void OnSubjectMoved(object sender, EventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Notify that the connector has been activated.
        /// </summary>
        public override void OnActivate(EventArgs e)
        {
            base.OnActivate(e);
            // The flag is captured after base activation has run.
            isAttached = base.IsAttached();
        }

        /// <summary>
        /// Represents the state of the connector.
        /// </summary>
        protected class DirectionalConnectorState : GraphicElement.OffsetLayout
        {
            private readonly DirectionalConnector owner;
            /// <summary>
            /// Fixed identifier 4 reported through StateId, shared by every instance of this state
            /// class.
            /// </summary>
            private static readonly int stateId = 4;

            public DirectionalConnectorState(DirectionalConnector owner) : base(owner)
            {
                this.owner = owner;
                // Subscribes the owner's handlers at construction, so each state created through
                // CreateModel adds its own pair of subscriptions.
                this.GetSubject().Moved().AddHandler(new EventHandler(owner.OnSubjectMoved));
                this.GetSubject().Resized().AddHandler(new EventHandler(owner.OnSubjectResized));
            }

            /// <summary>
            /// Get the state identifier.
            /// </summary>
            public override int StateId => stateId;
        }

        /// <summary>
        /// Creates the arrows of the connector.
        /// </summary>
        protected partial class DirectionalArrowFactory : GraphicElement.HandleDecorator
        {
            private readonly DirectionalConnector owner;

            public DirectionalArrowFactory(DirectionalConnector owner) : base(owner)
            {
                this.owner = owner;
            }

            // Draw the arrows on the canvas
            private IDisposable CreateDrawing(Canvas canvas)
            {
                // Each call returns a new drawing; the caller owns it and disposes it to take the
                // arrow shapes off the canvas.
                return new DirectionalArrowPair(owner, canvas);
            }

            private partial class DirectionalArrowPair : IDisposable
            {
                /// <summary>
                /// Remove the arrows from the canvas.
                /// </summary>
                public void Dispose()
                {
                    // Null checks skip any shape that was not created.
                    if (line != null) {
                        canvas.Children.Remove(line);
                    }
                    if (head != null) {
                        canvas.Children.Remove(head);
                    }
                }

                // Make the line of the arrow.
                private static Shape CreateLine(DirectionalConnector connector)
                {
                    // With bounds 0,0 to 100,60 and marker thickness 4, o = 2, so the inner box is
                    // x0 = y0 = 2, w0 = 96, h0 = 56. A Left or Right line runs at mid-height y =
                    // 30 from x = 26 to 74, the middle half of the width. An Up or Down line runs
                    // at x = 50 from y = 16 to 44. Insetting by half the thickness keeps the
                    // stroke inside the bounds.
                    double o = 0.5 * connector.Marker.GetThickness();
                    double x0 = connector.GetLeft() + o;
                    double y0 = connector.GetTop() + o;
                    double w0 = connector.GetRight() - x0 - o;
                    double h0 = connector.GetBottom() - y0 - o;
                    double x1 = 0d;
                    double y1 = 0d;
                    double x2 = 0d;
                    double y2 = 0d;
                    // Any direction other than the four listed leaves every coordinate at 0,
                    // giving a zero-length line at the canvas origin.
                    switch (connector.Direction.Direction) {
                    case ArrowDirection.Left:
                    case ArrowDirection.Right:
                        x1 = x0 + 0.25 * w0;
                        y1 = y0 + 0.5 * h0;
                        x2 = x0 + 0.75 * w0;
                        y2 = y0 + 0.5 * h0;
                        break;
                    case ArrowDirection.Up:
                    case ArrowDirection.Down:
                        x1 = x0 + 0.5 * w0;
                        y1 = y0 + 0.25 * h0;
                        x2 = x0 + 0.5 * w0;
                        y2 = y0 + 0.75 * h0;
                        break;
                    }
                    // The two points are the shaft ends; CreateHead places its tip on one of them.
                    return MakeArrowFor(connector, new Point[] {
                        new Point(x1, y1),
                        new Point(x2, y2) });
                }

                // Make the head of the arrow.
                private static Shape CreateHead(DirectionalConnector connector)
                {
                    // Uses the same inner box as CreateLine, so the tip lands on the line's end.
                    // With x0 = y0 = 2, w0 = 96, h0 = 56, Right gives (50,16), (74,30), (50,44)
                    // and Left puts the tip at (26,30). Up gives (26,30), (50,16), (74,30) and
                    // Down puts the tip at (50,44). The head's back edge sits on the centre line.
                    double o = 0.5 * connector.Marker.GetThickness();
                    double x0 = connector.GetLeft() + o;
                    double y0 = connector.GetTop() + o;
                    double w0 = connector.GetRight() - x0 - o;
                    double h0 = connector.GetBottom() - y0 - o;
                    double x1 = 0d;
                    double y1 = 0d;
                    double x2 = 0d;
                    double y2 = 0d;
                    double x3 = 0d;
                    double y3 = 0d;
                    switch (connector.Direction.Direction) {
                    case ArrowDirection.Left:
                        x1 = x0 + 0.5 * w0;
                        y1 = y0 + 0.5 * h0 - 0.25 * h0;
                        x2 = x0 + 0.25 * w0;
                        y2 = y0 + 0.5 * h0;
                        x3 = x0 + 0.5 * w0;
                        y3 = y0 + 0.5 * h0 + 0.25 * h0;
                        break;
                    case ArrowDirection.Right:
                        x1 = x0 + 0.5 * w0;
                        y1 = y0 + 0.5 * h0 - 0.25 * h0;
                        x2 = x0 + 0.75 * w0;
                        y2 = y0 + 0.5 * h0;
                        x3 = x0 + 0.5 * w0;
                        y3 = y0 + 0.5 * h0 + 0.25 * h0;
                        break;
                    case ArrowDirection.Up:
                        x1 = x0 + 0.5 * w0 - 0.25 * w0;
                        y1 = y0 + 0.5 * h0;
                        x2 = x0 + 0.5 * w0;
                        y2 = y0 + 0.25 * h0;
                        x3 = x0 + 0.5 * w0 + 0.25 * w0;
                        y3 = y0 + 0.5 * h0;
                        break;
                    case ArrowDirection.Down:
                        x1 = x0 + 0.5 * w0 - 0.25 * w0;
                        y1 = y0 + 0.5 * h0;
                        x2 = x0 + 0.5 * w0;
                        y2 = y0 + 0.75 * h0;
                        x3 = x0 + 0.5 * w0 + 0.25 * w0;
                        y3 = y0 + 0.5 * h0;
                        break;
                    }
                    // Points go outer corner, tip, outer corner, so the tip is the middle vertex
                    // of the chevron.
                    return MakeArrowFor(connector, new Point[] {
                        new Point(x1, y1),
                        new Point(x2, y2),
                        new Point(x3, y3) });
                }
            }
        }
    }
}
