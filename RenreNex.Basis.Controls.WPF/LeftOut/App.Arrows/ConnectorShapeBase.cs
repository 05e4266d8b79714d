/*
 * Builds the connector layers beneath the arrow. The base class ties its line style's count,
 * active flag and locked flag to the shape, and it reacts to node changes and selection by
 * invalidating the view or refreshing the label. A curved subclass draws two curves from anchor
 * and control points. Each layer overrides CreateModel with its own view type and has a renderer
 * whose disposable visual adds its WPF shapes to a canvas when constructed and removes them when
 * disposed. Frozen shapes skip the redraw and the label refresh that change events would otherwise
 * trigger.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Connections;
using Modeling;
using Options;
using StockFlow.Connectors;
using StockFlow.Labels;
using Switching;

namespace App.Arrows {

    /// <summary>
    /// Represents a connector shape drawn as a line.
    /// </summary>
    public abstract partial class ConnectorShapeBase : FlowConnectorBase {

        protected override ShapeView CreateModel () {
            return new ConnectorShapeView(this);
        }

        /// <summary>
        /// Reads the line style count; the length properties in this file and in ArrowShapeBase
        /// scale from this value.
        /// </summary>
        protected override int GetCount () {
            return GetLineStyle().GetCount();
        }

        protected virtual double GetMinimumLength () {
            return 0d;
        }

        protected virtual double GetTrailingOffset () {
            return 0d;
        }

        /// <summary>
        /// An empty hook reached through RouteEvent; subclasses override it to observe routed
        /// events.
        /// </summary>
        protected virtual void OnEventRouted (IChangeTarget target, NodeKind kind) {
        }

        /// <summary>
        /// Geometry kinds (moved, resized, rotated, reshaped) invalidate the view, and the renamed
        /// and relabeled kinds refresh the label. Any other kind does nothing. Both branches are
        /// skipped while IsFrozen is true.
        /// </summary>
        protected virtual void HandleEventState (IChangeTarget target, NodeKind kind) {
            switch (kind) {
                default:
                    return;
                case NodeKind.Moved:
                case NodeKind.Resized:
                case NodeKind.Rotated:
                case NodeKind.Reshaped:
                    if (!IsFrozen()) {
                        GetView().Invalidate();
                        return;
                    }
                    break;
                case NodeKind.Renamed:
                case NodeKind.Relabeled:
                    if (!IsFrozen()) {
                        GetLabel().Refresh();
                    }
                    break;
            }
        }

        /// <summary>
        /// Forwards to the virtual OnEventRouted so that a subclass override receives the call.
        /// </summary>
        private void RouteEvent (IChangeTarget target, NodeKind kind) {
            OnEventRouted(target, kind);
        }

        /// <summary>
        /// Forwards to HandleEventState, so overriding that method changes how every handled event
        /// is treated.
        /// </summary>
        private void HandleEvent (IChangeTarget target, NodeKind kind) {
            HandleEventState(target, kind);
        }

        /// <summary>
        /// Returns the same line style count as GetCount; SetIndex writes it back, which changes
        /// every length derived from the count.
        /// </summary>
        public int GetCurrentIndex () {
            return GetLineStyle().GetCount();
        }

        public void SetIndex (int index) {
            GetLineStyle().SetCount(index);
        }

        /// <summary>
        /// ArrowShapeBase uses this flag to decide whether its trailing extent is added.
        /// </summary>
        public bool IsActive () {
            return GetLineStyle().IsActive();
        }

        /// <summary>
        /// Writes the active flag that IsActive reads.
        /// </summary>
        public void SetRequired (bool value) {
            GetLineStyle().SetActive(value);
        }

        public bool IsLocked () {
            return GetLineStyle().IsLocked();
        }

        public void SetLocked (bool value) {
            GetLineStyle().SetLocked(value);
        }

        /// <summary>
        /// Rebuilds the path and handles only once the shape is attached; activation before
        /// attachment leaves them as they are.
        /// </summary>
        public override void OnActivate (EventArgs e) {
            base.OnActivate(e);
            if (IsAttached()) {
                OnReset(e);
            }
        }

        /// <summary>
        /// Invalidates after the base handler runs, so the view redraws whenever selection is lost.
        /// </summary>
        protected override void OnDeselected (EventArgs e) {
            base.OnDeselected(e);
            GetView().Invalidate();
        }

        /// <summary>
        /// Mirrors OnDeselected, so each change in selection invalidates the view.
        /// </summary>
        protected override void OnSelected (EventArgs e) {
            base.OnSelected(e);
            GetView().Invalidate();
        }

        /// <summary>
        /// Any direction other than None counts as having a direction.
        /// </summary>
        protected override bool HasDirection () {
            return direction != Direction.None;
        }

        /// <summary>
        /// Forward maps to forwardHandle and Backward to backwardHandle; any other value, including
        /// None, gives null.
        /// </summary>
        protected override DirectionHandle GetDirectionHandle () {
            if (direction == Direction.Forward) {
                return forwardHandle;
            }
            if (direction == Direction.Backward) {
                return backwardHandle;
            }
            return null;
        }

        /// <summary>
        /// The path is rebuilt before the handles; OnActivate reaches this method only when the
        /// shape is attached.
        /// </summary>
        protected override void OnReset (EventArgs e) {
            RebuildPath();
            RebuildHandles();
        }

        protected override bool AllowsResize () {
            return true;
        }

        protected override bool AllowsRotate () {
            return true;
        }

        /// <summary>
        /// Any call throws InvalidOperationException, and ApplyVerticalDelta does the same.
        /// </summary>
        protected override void ApplyHorizontalDelta (double dx, double dy) {
            throw new InvalidOperationException();
        }

        protected override void ApplyVerticalDelta (double dx, double dy) {
            throw new InvalidOperationException();
        }

        // Initialize the static data
        static ConnectorShapeBase () {
            // Sets an equal dash and gap of 3, shared by every connector instance.
            dashPattern = new double[] { 3d, 3d };
        }

        /// <summary>
        /// Represents the view of the connector.
        /// </summary>
        protected class ConnectorShapeView : FlowConnectorBase.FlowConnectorView {

            public ConnectorShapeView (ConnectorShapeBase shape) : base(shape) {
                this.shape = shape;
            }

            private ConnectorShapeBase shape;
        }

        /// <summary>
        /// Draws the line of the connector.
        /// </summary>
        protected partial class ConnectorShapeRenderer : LabeledShapeBase.LabeledShapeRenderer {

            public ConnectorShapeRenderer (ConnectorShapeBase shape) : base(shape) {
                this.shape = shape;
            }

            private IDisposable CreateVisual (Canvas canvas) {
                return new ConnectorShapeVisual(shape, canvas);
            }

            /// <summary>
            /// Adds the line to the canvas and removes it when disposed.
            /// </summary>
            private partial class ConnectorShapeVisual : IDisposable {

                /// <summary>
                /// The visual owns line: it is added here when CreateShape returns one and removed
                /// by Dispose.
                /// </summary>
                public ConnectorShapeVisual (ConnectorShapeBase shape, Canvas canvas) {
                    this.shape = shape;
                    this.canvas = canvas;
                    line = CreateShape(shape);
                    if (line != null) {
                        canvas.Children.Add(line);
                    }
                }

                public void Dispose () {
                    if (line != null) {
                        canvas.Children.Remove(line);
                    }
                }

                /// <summary>
                /// Returns null when there is no segment; otherwise it returns one open figure,
                /// because setting IsClosed to false leaves no closing segment back to the start
                /// point.
                /// </summary>
                private static PathFigure CreateFigure (ConnectorShapeBase shape) {
                    PathSegment segment = CreateSegment(shape);
                    if (segment != null) {
                        PathFigure figure = new PathFigure();
                        figure.Segments.Add(segment);
                        figure.IsClosed = false;
                        return figure;
                    }
                    return null;
                }

                private ConnectorShapeBase shape;
                private Canvas canvas;
                private Shape line;
            }

            private ConnectorShapeBase shape;
        }

        /// <summary>
        /// The dash pattern of the line.
        /// </summary>
        private static double[] dashPattern;
    }

    /// <summary>
    /// Represents a connector drawn with curves.
    /// </summary>
    public abstract partial class CurvedConnectorShape : ConnectorShapeBase {

        protected override ShapeView CreateModel () {
            return new CurvedConnectorView(this);
        }

        /// <summary>
        /// Count 1 gives 4 and count 3 gives 7, a step of 1.5 for each count above one.
        /// </summary>
        private double GapLength {
            get {
                return (GetCount() - 1) * 1.5 + 4d;
            }
        }

        /// <summary>
        /// Uses a steeper step of 4 from a base of 12: count 1 gives 12 and count 3 gives 20.
        /// </summary>
        private double SpreadLength {
            get {
                return (GetCount() - 1) * 4d + 12d;
            }
        }

        /// <summary>
        /// Represents the view of the connector.
        /// </summary>
        protected class CurvedConnectorView : ConnectorShapeBase.ConnectorShapeView {

            public CurvedConnectorView (CurvedConnectorShape shape) : base(shape) {
                this.shape = shape;
            }

            private CurvedConnectorShape shape;
        }

        /// <summary>
        /// Draws the curves of the connector.
        /// </summary>
        protected partial class CurvedConnectorRenderer : ConnectorShapeBase.ConnectorShapeRenderer {

            public CurvedConnectorRenderer (CurvedConnectorShape shape) : base(shape) {
                this.shape = shape;
            }

            private IDisposable CreateVisual (Canvas canvas) {
                return new CurvedConnectorVisual(shape, canvas);
            }

            /// <summary>
            /// Adds the curves to the canvas and removes them when disposed.
            /// </summary>
            private partial class CurvedConnectorVisual : IDisposable {

                /// <summary>
                /// Both curves are built first; each is added only if it is non-null, and the
                /// second is added after the first so it renders above it on the canvas.
                /// </summary>
                public CurvedConnectorVisual (CurvedConnectorShape shape, Canvas canvas) {
                    this.shape = shape;
                    this.canvas = canvas;
                    firstCurve = CreateFirstCurve(shape);
                    secondCurve = CreateSecondCurve(shape);
                    if (firstCurve != null) {
                        canvas.Children.Add(firstCurve);
                    }
                    if (secondCurve != null) {
                        canvas.Children.Add(secondCurve);
                    }
                }

                /// <summary>
                /// Removes each curve the constructor added, checking for null in the same way.
                /// </summary>
                public void Dispose () {
                    if (firstCurve != null) {
                        canvas.Children.Remove(firstCurve);
                    }
                    if (secondCurve != null) {
                        canvas.Children.Remove(secondCurve);
                    }
                }

                /// <summary>
                /// Reads private fields of the outer shape and returns null when curved is false;
                /// CreateSecondCurve does the same, so the canvas stays untouched.
                /// </summary>
                private static Shape CreateFirstCurve (CurvedConnectorShape shape) {
                    if (shape.curved) {
                        return CreateCurve(shape, shape.firstStart.GetAnchor(), shape.firstStart.GetControl(), shape.firstEnd.GetAnchor(), shape.firstEnd.GetControl());
                    }
                    return null;
                }

                /// <summary>
                /// Works like CreateFirstCurve but uses the second start and end anchors and
                /// controls.
                /// </summary>
                private static Shape CreateSecondCurve (CurvedConnectorShape shape) {
                    if (shape.curved) {
                        return CreateCurve(shape, shape.secondStart.GetAnchor(), shape.secondStart.GetControl(), shape.secondEnd.GetAnchor(), shape.secondEnd.GetControl());
                    }
                    return null;
                }

                private CurvedConnectorShape shape;
                private Canvas canvas;
                private Shape firstCurve;
                private Shape secondCurve;
            }

            private CurvedConnectorShape shape;
        }
    }
}
