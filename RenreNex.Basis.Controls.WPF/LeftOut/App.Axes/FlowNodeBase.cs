/*
 * Defines the shared behaviour of a flow node on a surface. Its flowing and reversed states are
 * read from the flow layer (a FlowModel) and cannot be set directly. A cached arrow Kind is
 * recomputed from the current data, mirrored when the layer is inverted, and announced through
 * activeChanged only when it differs. Private hook methods forward link and flow-state
 * notifications to overridable members. Connector, refresh, enable and update notifications all
 * refresh the connectors, and an update also refreshes layout and the kind. The nested
 * FlowStateLayer built by CreateView recomputes the kind after each refresh and reports flow layer
 * index 3.
 */
namespace App.Axes;

using System;

using Abstractions;
using App.Tree;
using Captions;
using Contracts;
using Flows;
using Model;
using Presentation;
using SfmNodes;

public abstract partial class FlowNodeBase : AdornedSurface
{
    /// <summary>
    /// Each event below is private and reachable only through its Add/Remove method pair;
    /// activeChanged is raised by RaiseStateChanged whenever UpdateKind stores a different kind.
    /// </summary>
    private event EventHandler activeChanged;

    /// <summary>
    /// Raised by RaiseChanging.
    /// </summary>
    private event EventHandler modeChanged;

    /// <summary>
    /// Raised by RaiseChanged.
    /// </summary>
    private event EventHandler activated;

    /// <summary>
    /// Raised by RaiseRotate.
    /// </summary>
    private event EventHandler deactivated;

    /// <summary>
    /// Raised by RaiseMove.
    /// </summary>
    private event EventHandler moved;

    /// <summary>
    /// Last arrow kind computed by UpdateKind, already mirrored for an inverted flow layer;
    /// IsSelectionVisible returns it unchanged.
    /// </summary>
    private Kind kind;

    private RateNodeBase sheet;

    private FlowOwner ownerSheet;

    /// <summary>
    /// Gate for ValueEntered: while false, checked tree entries leave the value layer untouched.
    /// </summary>
    private bool valueTracking;

    /// <summary>
    /// These four private methods forward flow-state and link notifications to the protected
    /// virtual hooks, so subclasses override the hooks rather than these handlers.
    /// </summary>
    private void FlowStateChanging(FlowModel model, Orientation member)
    {
        OnFlowStateChanging(model, member);
    }

    private void FlowStateChanged(FlowModel model, Orientation member)
    {
        OnFlowStateChanged(model, member);
    }

    private void LinkChanging(ChangeContext context, Alignment member)
    {
        OnLinkChanging(context, member);
    }

    private void LinkChanged(ChangeContext context, Alignment member)
    {
        OnLinkChanged(context, member);
    }

    protected virtual void OnFlowStateChanging(FlowModel model, Orientation member)
    {
    }

    /// <summary>
    /// Both flags are read before the switch, so each branch sees the model's state after the
    /// change. A change to Bidirectional raises OnUnloaded when the flow is inverted and OnLoaded
    /// otherwise. A change to Inverted on a one-way flow raises OnLoaded and then OnUnloaded. Every
    /// Inverted change also recomputes the kind, because AdjustKind depends on that flag. Other
    /// members do nothing.
    /// </summary>
    protected virtual void OnFlowStateChanged(FlowModel model, Orientation member)
    {
        bool bidirectional = model.GetBidirectional();
        bool inverted = model.GetInverted();
        switch (member)
        {
            case Orientation.Bidirectional:
                if (inverted)
                {
                    OnUnloaded(EventArgs.Empty);
                    return;
                }
                OnLoaded(EventArgs.Empty);
                return;
            case Orientation.Inverted:
                if (!bidirectional)
                {
                    OnLoaded(EventArgs.Empty);
                    OnUnloaded(EventArgs.Empty);
                }
                UpdateKind();
                return;
        }
    }

    protected virtual void OnLinkChanging(ChangeContext context, Alignment member)
    {
    }

    protected virtual void OnLinkChanged(ChangeContext context, Alignment member)
    {
    }

    /// <summary>
    /// Flowing when either flag of the flow layer is set: bidirectional false and inverted true
    /// gives true, and both false gives false.
    /// </summary>
    public override bool IsFlowing()
    {
        return GetFlowLayer().GetBidirectional() || GetFlowLayer().GetInverted();
    }

    /// <summary>
    /// Flowing, reversed, blocked and locked are derived or fixed in this class, so every setter
    /// throws NotSupportedException.
    /// </summary>
    public override void SetFlowing(bool value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Reversed when bidirectional or not inverted: both flags false gives true, and inverted alone
    /// gives false.
    /// </summary>
    public override bool IsReversed()
    {
        return GetFlowLayer().GetBidirectional() || !GetFlowLayer().GetInverted();
    }

    public override void SetReversed(bool value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Blocked and locked always report false for this node type.
    /// </summary>
    public override bool IsBlocked()
    {
        return false;
    }

    public override void SetBlocked(bool value)
    {
        throw new NotSupportedException();
    }

    public override bool IsLocked()
    {
        return false;
    }

    public override void SetLocked(bool value)
    {
        throw new NotSupportedException();
    }

    public void AddActiveChanged(EventHandler handler)
    {
        activeChanged += handler;
    }

    public void RemoveActiveChanged(EventHandler handler)
    {
        activeChanged -= handler;
    }

    /// <summary>
    /// Returns the cached kind, which only UpdateKind refreshes.
    /// </summary>
    public Kind IsSelectionVisible()
    {
        return kind;
    }

    /// <summary>
    /// Raises activeChanged, skipping the call when nobody has subscribed.
    /// </summary>
    protected virtual void RaiseStateChanged(EventArgs e)
    {
        if (activeChanged != null)
        {
            activeChanged(this, e);
        }
    }

    /// <summary>
    /// Mirrors the direction only when the flow layer is inverted. In that case Forward and
    /// Backward swap, ForwardArrow and BackwardArrow swap, and any other value, None included, maps
    /// to None. When the layer is not inverted, the value passes through unchanged, so ForwardArrow
    /// stays ForwardArrow.
    /// </summary>
    private Kind AdjustKind(Kind value)
    {
        if (GetFlowLayer().GetInverted())
        {
            switch (value)
            {
                case Kind.Forward:
                    return Kind.Backward;
                case Kind.Backward:
                    return Kind.Forward;
                case Kind.ForwardArrow:
                    return Kind.BackwardArrow;
                case Kind.BackwardArrow:
                    return Kind.ForwardArrow;
                default:
                    return Kind.None;
            }
        }
        return value;
    }

    /// <summary>
    /// Does nothing while highlighted, so the cached kind can stay stale until a call made after
    /// highlighting ends. The current data is mirrored by AdjustKind, and activeChanged fires only
    /// on an actual change, so repeated calls with the same data raise nothing.
    /// </summary>
    private void UpdateKind()
    {
        if (!base.IsHighlighted())
        {
            Kind value = AdjustKind(GetCurrentData());
            if (kind != value)
            {
                kind = value;
                RaiseStateChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Both flow layer and flow target notifications just recompute the kind.
    /// </summary>
    private void FlowLayerChanged(object sender, EventArgs e)
    {
        UpdateKind();
    }

    private void FlowTargetChanged(object sender, EventArgs e)
    {
        UpdateKind();
    }

    /// <summary>
    /// The view is a FlowStateLayer, which ties each refresh of the view back to UpdateKind.
    /// </summary>
    protected override ViewLayer CreateView()
    {
        return new FlowNodeBase.FlowStateLayer(this);
    }

    /// <summary>
    /// Only resizing is offered; rotating and moving are refused.
    /// </summary>
    protected override bool AllowsResize()
    {
        return true;
    }

    protected override bool AllowsRotate()
    {
        return false;
    }

    protected override bool AllowsMove()
    {
        return false;
    }

    /// <summary>
    /// Acts only when this node, viewed as a LinkWithLabels, has a RectangleBase source. The
    /// boundary node itself is cast to RectangleBase, so a boundary of any other type throws
    /// InvalidCastException.
    /// </summary>
    private void SourceBoundaryChanged(BoundaryNode node)
    {
        if (((LinkWithLabels)this).GetSource() is RectangleBase)
        {
            UpdateRectangle((RectangleBase)node, (RectangleBase)((LinkWithLabels)this).GetSource());
        }
    }

    /// <summary>
    /// Same as SourceBoundaryChanged, but for the link's target.
    /// </summary>
    private void TargetBoundaryChanged(BoundaryNode node)
    {
        if (((LinkWithLabels)this).GetTarget() is RectangleBase)
        {
            UpdateRectangle((RectangleBase)node, (RectangleBase)((LinkWithLabels)this).GetTarget());
        }
    }

    public RateNodeBase GetSheet()
    {
        return sheet;
    }

    public FlowOwner GetOwnerSheet()
    {
        return ownerSheet;
    }

    public void AddModeChanged(EventHandler handler)
    {
        modeChanged += handler;
    }

    public void RemoveModeChanged(EventHandler handler)
    {
        modeChanged -= handler;
    }

    public void AddActivated(EventHandler handler)
    {
        activated += handler;
    }

    public void RemoveActivated(EventHandler handler)
    {
        activated -= handler;
    }

    public void AddDeactivated(EventHandler handler)
    {
        deactivated += handler;
    }

    public void RemoveDeactivated(EventHandler handler)
    {
        deactivated -= handler;
    }

    public void AddMoveHandler(EventHandler handler)
    {
        moved += handler;
    }

    public void RemoveMoveHandler(EventHandler handler)
    {
        moved -= handler;
    }

    /// <summary>
    /// The Raise methods map to events as follows: RaiseChanging raises modeChanged, RaiseChanged
    /// raises activated, RaiseRotate raises deactivated and RaiseMove raises moved. Each skips the
    /// call when the event has no subscribers.
    /// </summary>
    protected virtual void RaiseChanging(EventArgs e)
    {
        if (modeChanged != null)
        {
            modeChanged(this, e);
        }
    }

    protected virtual void RaiseChanged(EventArgs e)
    {
        if (activated != null)
        {
            activated(this, e);
        }
    }

    protected virtual void RaiseRotate(EventArgs e)
    {
        if (deactivated != null)
        {
            deactivated(this, e);
        }
    }

    protected virtual void RaiseMove(EventArgs e)
    {
        if (moved != null)
        {
            moved(this, e);
        }
    }

    /// <summary>
    /// Adding, removing or moving any connector triggers a full RefreshConnectors rather than an
    /// incremental update.
    /// </summary>
    private void ConnectorAdded(object sender, EventArgs e)
    {
        RefreshConnectors();
    }

    private void ConnectorRemoved(object sender, EventArgs e)
    {
        RefreshConnectors();
    }

    private void ConnectorMoved(object sender, EventArgs e)
    {
        RefreshConnectors();
    }

    /// <summary>
    /// Base handling runs before the connectors are refreshed; OnEnabledChanged keeps the same
    /// order.
    /// </summary>
    public override void OnRefresh(EventArgs e)
    {
        base.OnRefresh(e);
        RefreshConnectors();
    }

    public override void OnEnabledChanged(EventArgs e)
    {
        base.OnEnabledChanged(e);
        RefreshConnectors();
    }

    /// <summary>
    /// Layout, connectors and kind are refreshed only when the node is attached and inside an
    /// update, in that order: layout first, then connectors, then the kind.
    /// </summary>
    public override void OnUpdate(EventArgs e)
    {
        base.OnUpdate(e);
        if (base.IsAttached() && base.IsUpdating())
        {
            RefreshLayout();
            RefreshConnectors();
            UpdateKind();
        }
    }

    /// <summary>
    /// Routes the sheet's boundary into the source-side handler, so the sheet field must be set
    /// before this fires, or GetBoundary is called on null.
    /// </summary>
    private void SheetChanged(object sender, EventArgs e)
    {
        SourceBoundaryChanged(sheet.GetBoundary());
    }

    /// <summary>
    /// Refits to the polygon only for a Points change while attached and editing, and never during
    /// an update, where OnUpdate does the refreshing instead.
    /// </summary>
    protected override void HandleDataState(PolygonFigure figure, Pivot member)
    {
        base.HandleDataState(figure, member);
        if (base.IsAttached() && !base.IsUpdating() && member == Pivot.Points && base.IsEditing())
        {
            FitToPolygon();
        }
    }

    /// <summary>
    /// Arrows are redrawn only while editing; rectangle changes outside editing are ignored.
    /// </summary>
    private void RectangleChanged(RectangleBase node, Options member)
    {
        if (base.IsEditing())
        {
            RefreshArrows();
        }
    }

    /// <summary>
    /// Runs only while valueTracking is on, and the sender must be a TreeEntry or the cast throws.
    /// A checked entry sets the value layer to its value plus the offset, so value 5 with offset 2
    /// writes 7. Unchecked entries change nothing.
    /// </summary>
    private void ValueEntered(object sender, EventArgs e)
    {
        if (valueTracking)
        {
            TreeEntry entry = (TreeEntry)sender;
            if (entry.GetState().IsChecked())
            {
                GetValueLayer().SetValue(entry.GetValue() + GetValueOffset());
            }
        }
    }

    /// <summary>
    /// True for any mode other than 0.
    /// </summary>
    private bool HasValueMode()
    {
        return GetValueLayer().GetMode() != 0;
    }

    /// <summary>
    /// View adapter for this node: it reports flow layer index 3 and recomputes the owner's kind
    /// after each refresh.
    /// </summary>
    protected class FlowStateLayer : AdornedSurface.SurfaceAdapter
    {
        /// <summary>
        /// Static, so all instances share it; GetFlowLayerIndex reports this value of 3.
        /// </summary>
        private static int flowLayerIndex = 3;

        private FlowNodeBase owner;

        public FlowStateLayer(FlowNodeBase owner)
            : base(owner)
        {
            this.owner = owner;
        }

        public override int GetFlowLayerIndex()
        {
            return flowLayerIndex;
        }

        /// <summary>
        /// The base refresh completes before the owner recomputes its kind.
        /// </summary>
        public override void OnRefreshed(EventArgs e)
        {
            base.OnRefreshed(e);
            owner.UpdateKind();
        }
    }
}
