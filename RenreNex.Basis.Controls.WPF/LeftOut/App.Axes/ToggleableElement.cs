/*
 * Keeps a cached link direction in step with a flow model's bidirectional and inverted flags and
 * exposes it, with change events, to the arrow that draws it. Model notifications arrive through
 * paired before and after hooks. After a change the element loads or unloads and recomputes the
 * direction, firing the active-changed handlers only when the value differs. Size, position and
 * the fixed and locked flags cannot be set, and layout-related notifications end in RefreshLayout.
 */
namespace App.Axes {
    using System;
    using Contracts;
    using Flows;

    public abstract partial class ToggleableElement : global::Presentation.AdornedSurface {
        /// <summary>
        /// Last computed direction; only UpdateDirection changes it, and the arrow's line and head
        /// drawing read it through GetDirection.
        /// </summary>
        private LineStyle direction;
        private LinkArrowBase arrow;
        private NodeWithLinkBase target;
        private bool tracking;

        private event EventHandler activeChanged;
        private event EventHandler modeChanged;
        private event EventHandler activated;
        private event EventHandler deactivated;
        private event EventHandler completed;

        /// <summary>
        /// Changing notifications feed the Upper hooks and changed notifications feed the Lower
        /// hooks; the Upper hooks do nothing by default.
        /// </summary>
        private void HandleModelChanging(FlowModel model, Orientation change) {
            this.OnMChangedUpper(model, change);
        }

        private void HandleModelChanged(FlowModel model, Orientation change) {
            this.OnMChangedLower(model, change);
        }

        private void HandleContextChanging(ChangeContext context, Alignment alignment) {
            this.OnXChangedUpper(context, alignment);
        }

        private void HandleContextChanged(ChangeContext context, Alignment alignment) {
            this.OnXChangedLower(context, alignment);
        }

        protected virtual void OnMChangedUpper(FlowModel model, Orientation change) {
        }

        /// <summary>
        /// Runs after a model change. For a bidirectional change it unloads when inverted and
        /// loads otherwise. For an inversion change it recomputes the direction.
        /// </summary>
        protected virtual void OnMChangedLower(FlowModel model, Orientation change) {
            bool bidirectional = model.GetBidirectional();
            bool inverted = model.GetInverted();
            // Any change value other than the two handled here falls through the switch with no
            // effect.
            switch (change) {
            case Orientation.Bidirectional:
                if (inverted) {
                    OnUnloaded(EventArgs.Empty);
                    return;
                }
                OnLoaded(EventArgs.Empty);
                return;
            case Orientation.Inverted:
                // When the model is not bidirectional, load and then unload run back to back
                // before the direction is recomputed; when it is bidirectional, only the direction
                // is recomputed.
                if (!bidirectional) {
                    OnLoaded(EventArgs.Empty);
                    OnUnloaded(EventArgs.Empty);
                }
                UpdateDirection();
                return;
            }
        }

        protected virtual void OnXChangedUpper(ChangeContext context, Alignment alignment) {
        }

        protected virtual void OnXChangedLower(ChangeContext context, Alignment alignment) {
        }

        /// <summary>
        /// Taken with IsReversed: when bidirectional is set both are true; otherwise exactly one
        /// holds, for example inverted gives active true and reversed false.
        /// </summary>
        public override bool IsActive2() {
            return GetState().GetBidirectional() || GetState().GetInverted();
        }

        /// <summary>
        /// Active, reversed, fixed and locked are derived or fixed values here, so each setter
        /// throws NotSupportedException.
        /// </summary>
        public override void SetActive2(bool value) {
            throw new NotSupportedException();
        }

        public override bool IsReversed() {
            return GetState().GetBidirectional() || !GetState().GetInverted();
        }

        public override void SetReversed(bool value) {
            throw new NotSupportedException();
        }

        public override bool IsFixed() {
            return false;
        }

        public override void SetFixed(bool value) {
            throw new NotSupportedException();
        }

        public override bool IsLocked() {
            return false;
        }

        public override void SetLocked(bool value) {
            throw new NotSupportedException();
        }

        public void AddActiveChanged(EventHandler handler) {
            activeChanged += handler;
        }

        public void RemoveActiveChanged(EventHandler handler) {
            activeChanged -= handler;
        }

        public LineStyle GetDirection() {
            return direction;
        }

        /// <summary>
        /// Raises the handlers added through AddActiveChanged; UpdateDirection calls it only when
        /// the direction changes.
        /// </summary>
        protected virtual void OnChanged(EventArgs e) {
            if (activeChanged != null) {
                activeChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// While the model is inverted, Dashed and Dotted swap and DashDot and Hidden swap, which
        /// flips the arrow head left and right or up and down; any other style becomes Solid.
        /// Without inversion the style passes through unchanged.
        /// </summary>
        private LineStyle ApplyInversion(LineStyle style) {
            if (GetState().GetInverted()) {
                switch (style) {
                case LineStyle.Dashed:
                    return LineStyle.Dotted;
                case LineStyle.Dotted:
                    return LineStyle.Dashed;
                case LineStyle.DashDot:
                    return LineStyle.Hidden;
                case LineStyle.Hidden:
                    return LineStyle.DashDot;
                default:
                    return LineStyle.Solid;
                }
            }
            return style;
        }

        /// <summary>
        /// Does nothing while highlighted, so the cached direction stays as it is until a later
        /// call runs unhighlighted. A recomputed value equal to the cached one fires no event.
        /// </summary>
        private void UpdateDirection() {
            if (!base.IsHighlighted()) {
                LineStyle style = this.ApplyInversion(GetBaseDirection());
                if (direction != style) {
                    direction = style;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        private void HandleSourceChanged(object sender, EventArgs e) {
            UpdateDirection();
        }

        private void HandleTargetChanged(object sender, EventArgs e) {
            UpdateDirection();
        }

        /// <summary>
        /// The adapter created here calls UpdateDirection whenever its surface changes.
        /// </summary>
        protected override LayoutHelper CreateView() {
            return new ToggleableElement.ToggleableElementAdapter(this);
        }

        protected override bool AllowConnect() {
            return true;
        }

        /// <summary>
        /// Resize and move are refused and SetWidthHeight and SetPosition throw, so this element's
        /// geometry cannot be set directly, while connections are allowed.
        /// </summary>
        protected override bool AllowResize() {
            return false;
        }

        protected override bool AllowMove() {
            return false;
        }

        protected override void SetWidthHeight(double width, double height) {
            throw new NotSupportedException();
        }

        protected override void SetPosition(double x, double y) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the stored arrow and changes no state.
        /// </summary>
        public LinkArrowBase ResetData() {
            return arrow;
        }

        public NodeWithLinkBase GetDataSource2() {
            return target;
        }

        public void AddModeChanged(EventHandler handler) {
            modeChanged += handler;
        }

        public void RemoveModeChanged(EventHandler handler) {
            modeChanged -= handler;
        }

        public void AddActivated(EventHandler handler) {
            activated += handler;
        }

        public void RemoveActivated(EventHandler handler) {
            activated -= handler;
        }

        public void AddDeactivated(EventHandler handler) {
            deactivated += handler;
        }

        public void RemoveDeactivated(EventHandler handler) {
            deactivated -= handler;
        }

        public void AddCompletedHandler(EventHandler handler) {
            completed += handler;
        }

        public void RemoveCompletedHandler(EventHandler handler) {
            completed -= handler;
        }

        /// <summary>
        /// Invokes the handlers added through AddModeChanged.
        /// </summary>
        protected virtual void OnStarted(EventArgs e) {
            if (modeChanged != null) {
                modeChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Invokes the handlers added through AddActivated.
        /// </summary>
        protected virtual void OnStopped(EventArgs e) {
            if (activated != null) {
                activated.Invoke(this, e);
            }
        }

        /// <summary>
        /// Invokes the handlers added through AddDeactivated.
        /// </summary>
        protected virtual void OnReset(EventArgs e) {
            if (deactivated != null) {
                deactivated.Invoke(this, e);
            }
        }

        protected virtual void OnCompleted(EventArgs e) {
            if (completed != null) {
                completed.Invoke(this, e);
            }
        }

        /// <summary>
        /// Layout, bounds and style changes all lead to the same RefreshLayout call; the event
        /// arguments are not used.
        /// </summary>
        private void HandleLayoutChanged(object sender, EventArgs e) {
            RefreshLayout();
        }

        private void HandleBoundsChanged(object sender, EventArgs e) {
            RefreshLayout();
        }

        private void HandleStyleChanged(object sender, EventArgs e) {
            RefreshLayout();
        }

        public override void OnUpdate(EventArgs e) {
            base.OnUpdate(e);
            RefreshLayout();
        }

        public override void OnEnabledChanged(EventArgs e) {
            base.OnEnabledChanged(e);
            RefreshLayout();
        }

        /// <summary>
        /// The deactivated handlers run while GetDataSource2 still returns the old target. Only
        /// then is the target taken from the arrow, so the completed handlers see the new one.
        /// </summary>
        private void HandleArrowCompleted(object sender, EventArgs e) {
            OnReset(e);
            target = arrow.GetTarget();
            this.OnCompleted(e);
        }

        protected override void HandleDataState(PolygonFigure figure, global::Model.Pivot pivot) {
            base.HandleDataState(figure, pivot);
            // Layout is invalidated only for an Origin pivot on an element that is initialized,
            // not loading and already has a view; in every other case only the base handling runs.
            if (base.IsInitialized() && !base.IsLoading() && pivot == global::Model.Pivot.Origin && base.HasView()) {
                InvalidateLayout();
            }
        }

        private void HandleRectangleChanged(global::Captions.RectangleBase rectangle, global::Abstractions.Options options) {
            // Geometry is invalidated only once a view exists; the rectangle and options are not
            // examined.
            if (base.HasView()) {
                InvalidateGeometry();
            }
        }

        /// <summary>
        /// Ignored unless tracking is set, and the sender must be a ValueEditor or the cast throws
        /// InvalidCastException. For a forward edit the flag gets the editor value plus the offset,
        /// for example 10 with offset 3 assigns 13.
        /// </summary>
        private void HandleEditorChanging(object sender, EventArgs e) {
            if (tracking) {
                global::App.Tree.ValueEditor editor = (global::App.Tree.ValueEditor)sender;
                if (editor.GetOptions().IsForward()) {
                    IsEnabledFlag().Assign(editor.GetValue() + GetOffset());
                }
            }
        }

        /// <summary>
        /// Copies the editor options into the flag first. A backward edit then writes the flag
        /// value minus the offset back to the editor, so 13 with offset 3 gives 10, and a finished
        /// edit commits.
        /// </summary>
        private void HandleEditorChanged(object sender, EventArgs e) {
            if (tracking) {
                global::App.Tree.ValueEditor editor = (global::App.Tree.ValueEditor)sender;
                IsEnabledFlag().Assign(editor.GetOptions());
                if (editor.GetOptions().IsBackward()) {
                    editor.SetValue(IsEnabledFlag().GetValue() - GetOffset());
                }
                if (editor.GetOptions().IsFinished()) {
                    CommitEdit();
                }
            }
        }

        /// <summary>
        /// True when the flag's mode converts to a nonzero integer.
        /// </summary>
        private bool HasMode() {
            return (int)IsEnabledFlag().GetMode() != 0;
        }

        protected class ToggleableElementAdapter : global::Presentation.AdornedSurface.SurfaceAdapter {
            private static readonly int kind = 3;
            private readonly ToggleableElement owner;

            public ToggleableElementAdapter(ToggleableElement owner) : base(owner) {
                this.owner = owner;
            }

            public override int GetKind() {
                return kind;
            }

            /// <summary>
            /// Lets the base react to the surface change first, then recomputes the owner's
            /// direction.
            /// </summary>
            public override void OnSurfaceChanged(EventArgs e) {
                base.OnSurfaceChanged(e);
                this.owner.UpdateDirection();
            }
        }
    }
}
