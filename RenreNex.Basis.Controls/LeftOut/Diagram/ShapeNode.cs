using System;
using System.Xml;
using a;
using c;
using e;
using h;
using Shapes;

namespace Diagram;

/// <summary>
/// Represents an abstract shape node with a geometry built from its metrics.
/// </summary>
public abstract class ShapeNode : ShapeBase
{
    #region Editing

    /// <summary>
    /// Called when editing has started.
    /// </summary>
    protected override void OnEditStarted()
    {
    }

    /// <summary>
    /// Called when editing has ended.
    /// </summary>
    protected override void OnEditEnded()
    {
    }

    #endregion

    #region Metrics

    /// <summary>
    /// Gets the second count of the metrics.
    /// </summary>
    protected override int GetSecondCount()
    {
        // This and GetSecondCountFallback read the same metrics value.
        return GetMetrics().GetSecondCount();
    }

    /// <summary>
    /// Gets the first count of the metrics.
    /// </summary>
    protected int GetFirstCount()
    {
        return GetMetrics().GetFirstCount();
    }

    /// <summary>
    /// Gets the second count of the metrics.
    /// </summary>
    protected int GetSecondCountFallback()
    {
        return GetMetrics().GetSecondCount();
    }

    /// <summary>
    /// Computes the span of the shape.
    /// </summary>
    protected int ComputeSpan()
    {
        // Example: first 3 and second 4 give 3 + 2 * 4 = 11; a first count of zero or less falls
        // back to the second count alone.
        Metrics metrics = GetMetrics();
        int first = metrics.GetFirstCount();
        int second = metrics.GetSecondCount();
        if (first <= 0)
        {
            return second;
        }
        return first + 2 * second;
    }

    /// <summary>
    /// Computes the average span of the shape.
    /// </summary>
    protected double ComputeAverageSpan()
    {
        Metrics metrics = GetMetrics();
        int first = metrics.GetFirstCount();
        int second = metrics.GetSecondCount();
        // The division is on integers before widening, so 3 and 4 give 3, not 3.5; a first count
        // of zero or less gives 0.
        return first > 0 ? (first + second) / 2 : 0;
    }

    /// <summary>
    /// Gets the extent below the shape.
    /// </summary>
    protected virtual double GetBottomExtent()
    {
        return 0d;
    }

    /// <summary>
    /// Gets the extent above the shape.
    /// </summary>
    protected virtual double GetTopExtent()
    {
        return 0d;
    }

    /// <summary>
    /// Applies the specified metrics.
    /// </summary>
    protected virtual void ApplyMetrics(Metrics metrics, MetricsContext context)
    {
    }

    #endregion

    #region Appearance

    /// <summary>
    /// Creates an adapter of the shape.
    /// </summary>
    protected override ViewAdapter CreateAdapter()
    {
        return new ShapeAdapter(this);
    }

    #endregion

    #region Loading State

    /// <summary>
    /// Loads the shape from XML and builds its geometry.
    /// </summary>
    public override bool LoadFromXml(XmlReader reader)
    {
        // The geometry is rebuilt from the metrics after the base load, so it reflects the loaded
        // values even if the base load reports failure.
        bool result = base.LoadFromXml(reader);
        Metrics metrics = GetMetrics();
        mOriginalGeometry = metrics.CreateGeometry();
        // The working geometry is a clone, so edits to it leave the loaded geometry intact for
        // ResetGeometry.
        mGeometry = mOriginalGeometry.Clone();
        return result;
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised when the visibility has changed.
    /// </summary>
    internal event EventHandler? VisibilityChanged;

    /// <summary>
    /// Raised when the enabled state has changed.
    /// </summary>
    internal event EventHandler? EnabledChanged;

    /// <summary>
    /// Invokes the <see cref="VisibilityChanged"/> event.
    /// </summary>
    private void OnVisibilityChanged(EventArgs e)
    {
        if (VisibilityChanged != null)
            VisibilityChanged(this, e);
    }

    /// <summary>
    /// Invokes the <see cref="EnabledChanged"/> event.
    /// </summary>
    private void OnEnabledChanged(EventArgs e)
    {
        if (EnabledChanged != null)
            EnabledChanged(this, e);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether the geometry is empty.
    /// </summary>
    protected override bool IsEmpty()
    {
        return mGeometry.IsEmpty();
    }

    /// <summary>
    /// Gets the geometry of the shape.
    /// </summary>
    protected override ShapeGeometry GetGeometry()
    {
        return mGeometry;
    }

    /// <summary>
    /// Gets a value indicating whether the shape is visible.
    /// </summary>
    internal bool IsVisible()
    {
        return mVisible;
    }

    /// <summary>
    /// Sets a value indicating whether the shape is visible.
    /// </summary>
    internal void SetVisible(bool value)
    {
        // The event is raised only on an actual change, so setting the same value twice notifies
        // once.
        if (mVisible != value)
        {
            mVisible = value;
            OnVisibilityChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Gets a value indicating whether the shape is enabled.
    /// </summary>
    internal bool IsEnabled()
    {
        return mEnabled;
    }

    /// <summary>
    /// Sets a value indicating whether the shape is enabled.
    /// </summary>
    internal void SetEnabled(bool value)
    {
        if (mEnabled != value)
        {
            mEnabled = value;
            OnEnabledChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Restores the geometry from the loaded one.
    /// </summary>
    internal void ResetGeometry()
    {
        // Each reset hands out a new clone, so the stored loaded geometry is never shared with the
        // working one.
        mGeometry = mOriginalGeometry.Clone();
    }

    /// <summary>
    /// Gets a value indicating whether the shape is collapsed.
    /// </summary>
    protected virtual bool IsCollapsed()
    {
        return false;
    }

    /// <summary>
    /// Gets a value indicating whether the shape is hidden.
    /// </summary>
    protected virtual bool IsHidden()
    {
        return false;
    }

    #endregion

    #region Protected event handlers

    /// <summary>
    /// Called when the geometry has changed.
    /// </summary>
    protected override void OnGeometryChanged(EventArgs e)
    {
        // The shape is invalidated before the refresh, so the refresh draws from recomputed state.
        InvalidateShape();
        RefreshShape();
    }

    /// <summary>
    /// Called when the shape is activated.
    /// </summary>
    public override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        // The geometry is rebuilt on activation only when the shape is attached, since a detached
        // shape has no view to refresh.
        if (IsAttached())
        {
            OnGeometryChanged(e);
        }
    }

    /// <summary>
    /// Called when the pointer enters the shape.
    /// </summary>
    protected override void OnEntered(EventArgs e)
    {
        base.OnEntered(e);
        UpdateHighlight(true);
    }

    /// <summary>
    /// Called when the pointer exits the shape.
    /// </summary>
    protected override void OnExited(EventArgs e)
    {
        base.OnExited(e);
        UpdateHighlight(false);
    }

    /// <summary>
    /// The enabled flag is true only for the duration of the refresh and is false afterward, so
    /// each call raises EnabledChanged twice whenever the flag was false before.
    /// </summary>
    private void UpdateHighlight(bool highlighted)
    {
        if (IsAttached())
        {
            // Measure precedes arrange, and both precede the refresh.
            MeasureShape();
            ArrangeShape();
            SetEnabled(true);
            GetView().Refresh();
            SetEnabled(false);
        }
    }

    #endregion

    private ShapeGeometry mOriginalGeometry;
    private ShapeGeometry mGeometry;
    private bool mVisible;
    private bool mEnabled;

    /// <summary>
    /// Represents an adapter of the shape node.
    /// </summary>
    protected class ShapeAdapter : ShapeAdapterBase
    {
        /// <summary>
        /// Instantiates the adapter for the specified node.
        /// </summary>
        public ShapeAdapter(ShapeNode node) : base(node)
        {
            mNode = node;
        }

        /// <summary>
        /// Applies the state of the node to the specified render context.
        /// </summary>
        public override void ApplyState(RenderContext context)
        {
            base.ApplyState(context);
            mNode.RenderBody(context);
        }

        /// <summary>
        /// Resets the values of the node geometry.
        /// </summary>
        public override void OnValuesReset(EventArgs e)
        {
            base.OnValuesReset(e);
            // The values are reset on the working geometry only; the loaded original keeps its
            // values.
            mNode.mGeometry.GetValues().Reset();
        }

        private readonly ShapeNode mNode;
    }

    /// <summary>
    /// Represents an overlay of the shape node.
    /// </summary>
    protected class ShapeOverlay : ShapeView.ShapeOverlayBase
    {
        /// <summary>
        /// Instantiates the overlay for the specified node.
        /// </summary>
        public ShapeOverlay(ShapeNode node) : base(node)
        {
            mNode = node;
        }

        private readonly ShapeNode mNode;
    }
}
