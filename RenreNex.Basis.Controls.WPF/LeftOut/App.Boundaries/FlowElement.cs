using System;
using System.Linq;
using App.Arrows;
using App.Containers;
using Hosting;
using StockFlow.Labels;

namespace App.Boundaries
{
    /// <summary>
    /// Represents a flow element that follows the direction of its connection.
    /// </summary>
    public abstract class FlowElement : LayoutControl
    {
        /// <summary>
        /// Last computed arrow direction; changed only by UpdateDirection, which raises the event
        /// only on a real change.
        /// </summary>
        private ArrowDirection direction;
        private DirectionalConnector source;
        private FlowTarget target;
        /// <summary>
        /// Offset push and pull are ignored unless this flag is set.
        /// </summary>
        private bool isSyncing;

        // Handle the connection event
        private void HandleConnectionChanging(FlowConnection connection, ConnectionChange change)
        {
            this.OnConnectionChanging(connection, change);
        }

        // Handle the connection event
        private void HandleConnectionChanged(FlowConnection connection, ConnectionChange change)
        {
            this.OnConnectionChanged(connection, change);
        }

        // Handle the rate event
        private void HandleRateChanging(FlowRate rate, FlowRateChange change)
        {
            this.OnRateChanging(rate, change);
        }

        // Handle the rate event
        private void HandleRateChanged(FlowRate rate, FlowRateChange change)
        {
            this.OnRateChanged(rate, change);
        }

        /// <summary>
        /// Notify that the connection is changing.
        /// </summary>
        protected virtual void OnConnectionChanging(FlowConnection connection, ConnectionChange change)
        {
        }

        /// <summary>
        /// Notify that the connection has been changed.
        /// </summary>
        protected virtual void OnConnectionChanged(FlowConnection connection, ConnectionChange change)
        {
            // Both flags are read before the switch so each branch decides from the same snapshot.
            bool bidirectional = connection.IsBidirectional;
            bool reversed = connection.IsReversed;
            switch (change) {
            case ConnectionChange.Modified:
                // A reversed connection changes state rather than content, so only the state
                // notification is raised.
                if (reversed) {
                    OnStateChanged(EventArgs.Empty);
                    return;
                }
                OnContentChanged(EventArgs.Empty);
                return;
            case ConnectionChange.Replaced:
                // Bidirectional connections skip both notifications but still get their direction
                // recomputed.
                if (!bidirectional) {
                    OnContentChanged(EventArgs.Empty);
                    OnStateChanged(EventArgs.Empty);
                }
                // Runs for every replacement, since a new connection may point the other way.
                UpdateDirection();
                return;
            }
        }

        /// <summary>
        /// Notify that the rate is changing.
        /// </summary>
        protected virtual void OnRateChanging(FlowRate rate, FlowRateChange change)
        {
        }

        /// <summary>
        /// Notify that the rate has been changed.
        /// </summary>
        protected virtual void OnRateChanged(FlowRate rate, FlowRateChange change)
        {
        }

        /// <summary>
        /// Get the forward flag.
        /// </summary>
        public override bool IsForward {
            get {
                // A bidirectional connection counts as both forward and backward; otherwise the
                // reversed flag picks one.
                return Connection.IsBidirectional || Connection.IsReversed;
            } set {
                // Derived from the connection only; setting it always throws.
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Get the backward flag.
        /// </summary>
        public override bool IsBackward {
            get {
                // Mirrors IsForward: exactly one of the two is true unless the connection is
                // bidirectional.
                return Connection.IsBidirectional || !Connection.IsReversed;
            } set {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Get the locked flag.
        /// </summary>
        public override bool IsLocked2 {
            get {
                return false;
            } set {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Get the hidden flag.
        /// </summary>
        public override bool IsHidden {
            get {
                return false;
            } set {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Raised when the direction has been changed.
        /// </summary>
        public event EventHandler ContentChanged;

        /// <summary>
        /// Get the direction.
        /// </summary>
        public ArrowDirection Direction => direction;

        /// <summary>
        /// Notify that the direction has been changed.
        /// </summary>
        protected virtual void OnDirectionChanged(EventArgs e)
        {
            if (ContentChanged != null) {
                ContentChanged(this, e);
            }
        }

        // Reverse the direction if the connection is reversed
        private ArrowDirection Reverse(ArrowDirection value)
        {
            // Only a reversed connection flips the geometry direction; for example Left becomes
            // Right and Up becomes Down.
            if (Connection.IsReversed) {
                switch (value) {
                case ArrowDirection.Left:
                    return ArrowDirection.Right;
                case ArrowDirection.Right:
                    return ArrowDirection.Left;
                case ArrowDirection.Up:
                    return ArrowDirection.Down;
                case ArrowDirection.Down:
                    return ArrowDirection.Up;
                // Anything other than the four sides maps to None when reversed.
                default:
                    return ArrowDirection.None;
                }
            }
            return value;
        }

        // Update the direction
        private void UpdateDirection()
        {
            // While suspended the stored direction is left untouched and no event is raised.
            if (!base.IsSuspended()) {
                ArrowDirection value = this.Reverse(GetGeometryDirection());
                // The event is raised only when the direction really changes, so repeated moves
                // don't trigger redraws.
                if (direction != value) {
                    direction = value;
                    this.OnDirectionChanged(EventArgs.Empty);
                }
            }
        }

        // Handle the endpoint event
        private void OnEndpointMoved(object sender, EventArgs e)
        {
            UpdateDirection();
        }

        // Handle the endpoint event
        private void OnEndpointResized(object sender, EventArgs e)
        {
            UpdateDirection();
        }

        /// <summary>
        /// Create the model.
        /// </summary>
        protected override ElementState CreateModel()
        {
            return new FlowElementState(this);
        }

        /// <summary>
        /// Whether the element can be stretched.
        /// </summary>
        protected override bool AllowsStretch => true;

        /// <summary>
        /// Whether the element can be resized.
        /// </summary>
        protected override bool AllowsResize => false;

        /// <summary>
        /// Whether the element can be rotated.
        /// </summary>
        protected override bool AllowsRotate => false;

        /// <summary>
        /// Apply the horizontal delta.
        /// </summary>
        protected override void ApplyHorizontalDelta(double dx, double dy)
        {
            // Stretching goes through other paths; direct deltas are never supported here.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Apply the vertical delta.
        /// </summary>
        protected override void ApplyVerticalDelta(double dx, double dy)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Get the source.
        /// </summary>
        public DirectionalConnector Source => source;

        /// <summary>
        /// Get the target.
        /// </summary>
        public FlowTarget Target => target;

        /// <summary>
        /// Raised when the source has been changed.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Raised when the target has been changed.
        /// </summary>
        public event EventHandler SizeChanged;

        /// <summary>
        /// Raised when the value has been changed.
        /// </summary>
        public event EventHandler LayoutChanged;

        /// <summary>
        /// Raised when the style has been changed.
        /// </summary>
        public event EventHandler StyleChanged;

        /// <summary>
        /// Notify that the source has been changed.
        /// </summary>
        protected virtual void OnSourceChanged(EventArgs e)
        {
            if (StateChanged != null) {
                StateChanged(this, e);
            }
        }

        /// <summary>
        /// Notify that the target has been changed.
        /// </summary>
        protected virtual void OnTargetChanged(EventArgs e)
        {
            if (SizeChanged != null) {
                SizeChanged(this, e);
            }
        }

        /// <summary>
        /// Notify that the value has been changed.
        /// </summary>
        protected virtual void OnValueChanged(EventArgs e)
        {
            if (LayoutChanged != null) {
                LayoutChanged(this, e);
            }
        }

        /// <summary>
        /// Notify that the style has been changed.
        /// </summary>
        protected virtual void OnStyleChanged(EventArgs e)
        {
            if (StyleChanged != null) {
                StyleChanged(this, e);
            }
        }

        // Handle the label event
        private void OnLabelMoved(object sender, EventArgs e)
        {
            RefreshLayout();
        }

        // Handle the label event
        private void OnLabelResized(object sender, EventArgs e)
        {
            RefreshLayout();
        }

        // Handle the label event
        private void OnLabelTextChanged(object sender, EventArgs e)
        {
            RefreshLayout();
        }

        /// <summary>
        /// Notify that the element has been attached.
        /// </summary>
        public override void OnAttached(EventArgs e)
        {
            base.OnAttached(e);
            RefreshLayout();
        }

        /// <summary>
        /// Notify that the element has been activated.
        /// </summary>
        public override void OnActivate(EventArgs e)
        {
            base.OnActivate(e);
            RefreshLayout();
        }

        // Handle the source event
        private void OnSourceTargetChanged(object sender, EventArgs e)
        {
            OnValueChanged(e);
            // The target is refreshed from the source between the two notifications, so value
            // handlers still see the old target and style handlers the new one.
            target = source.GetTarget();
            this.OnStyleChanged(e);
        }

        /// <summary>
        /// Notify that a part has been changed.
        /// </summary>
        protected override void OnPartChanged(ValveShape part, PartChange change)
        {
            base.OnPartChanged(part, change);
            // Relayout is scheduled only for geometry changes on an attached element that is not
            // being disposed and is in auto layout.
            if (base.IsAttached() && !base.IsDisposing() && change == PartChange.Geometry && base.IsAutoLayout()) {
                ScheduleRelayout();
            }
        }

        // Handle the shape event
        private void OnShapePropertyChanged(ShapeBase shape, ShapeProperty property)
        {
            if (base.IsAutoLayout()) {
                RelayoutLabels();
            }
        }

        // Handle the offset event
        private void OnOffsetPushed(object sender, EventArgs e)
        {
            // Pushes are ignored unless syncing; the label offset is added, so the helper keeps
            // source offset plus label offset.
            if (isSyncing) {
                OffsetSource source = (OffsetSource)sender;
                if (source.GetMode().CanPush()) {
                    GetHelper().SetOffset(source.GetOffset() + GetLabelOffset());
                }
            }
        }

        // Handle the offset event
        private void OnOffsetPulled(object sender, EventArgs e)
        {
            if (isSyncing) {
                OffsetSource source = (OffsetSource)sender;
                GetHelper().SetMode(source.GetMode());
                if (source.GetMode().CanPull()) {
                    // Inverse of the push: the label offset is subtracted again. For example,
                    // helper 30 and label 10 give source 20.
                    source.SetOffset(GetHelper().GetOffset() - GetLabelOffset());
                }
                // Commit follows the pull so the edit saves the offset just written.
                if (source.GetMode().CanCommit()) {
                    CommitEdit();
                }
            }
        }

        // Whether the helper has a state
        private bool HasHelperState => (int)GetHelper().GetState() != 0;

        /// <summary>
        /// Represents the state of the flow element.
        /// </summary>
        protected class FlowElementState : LayoutControl.ContentScope
        {
            private readonly FlowElement owner;
            /// <summary>
            /// Identifier returned by StateId for this state kind.
            /// </summary>
            private static readonly int stateId = 3;

            public FlowElementState(FlowElement owner) : base(owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Get the state identifier.
            /// </summary>
            public override int StateId => stateId;

            /// <summary>
            /// Notify that the state has been updated.
            /// </summary>
            public override void OnUpdated(EventArgs e)
            {
                base.OnUpdated(e);
                // After every state update the direction is recomputed from the new geometry.
                this.owner.UpdateDirection();
            }
        }
    }
}
