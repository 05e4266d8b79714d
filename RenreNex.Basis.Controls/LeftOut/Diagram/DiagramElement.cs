using System;
using a;
using h;

namespace Diagram;

/// <summary>
/// Represents an abstract diagram element that can be moved, resized, selected and renamed.
/// </summary>
public abstract class DiagramElement : DiagramBase
{
    #region Events

    /// <summary>
    /// Raised when the element has moved.
    /// </summary>
    public event EventHandler? Moved;

    /// <summary>
    /// Raised when the element has been resized.
    /// </summary>
    public event EventHandler? Resized;

    /// <summary>
    /// Raised when the element has been selected.
    /// </summary>
    public event EventHandler? Selected;

    /// <summary>
    /// Raised when the element has been renamed.
    /// </summary>
    public event EventHandler? Renamed;

    #endregion

    #region Event Invokers

    /// <summary>
    /// Invokes the <see cref="Moved"/> event.
    /// </summary>
    private void InvokeMoved(EventArgs e)
    {
        // Handlers run synchronously before the view refresh in OnMoved, so a handler sees the old
        // view state.
        if (Moved != null)
            Moved(this, e);
    }

    /// <summary>
    /// Invokes the <see cref="Resized"/> event.
    /// </summary>
    private void InvokeResized(EventArgs e)
    {
        if (Resized != null)
            Resized(this, e);
    }

    /// <summary>
    /// Invokes the <see cref="Selected"/> event.
    /// </summary>
    private void InvokeSelected(EventArgs e)
    {
        if (Selected != null)
            Selected(this, e);
    }

    /// <summary>
    /// Invokes the <see cref="Renamed"/> event.
    /// </summary>
    private void InvokeRenamed(EventArgs e)
    {
        if (Renamed != null)
            Renamed(this, e);
    }

    /// <summary>
    /// The event arguments are ignored; only the view is redrawn after a move.
    /// </summary>
    private void RefreshAfterMove(EventArgs e)
    {
        GetView().Refresh();
    }

    private void RefreshAfterResize(EventArgs e)
    {
        GetView().Refresh();
    }

    /// <summary>
    /// A selection changes only the owner's state, so the owner is updated rather than the view
    /// being refreshed.
    /// </summary>
    private void UpdateAfterSelect(EventArgs e)
    {
        GetOwner().Update();
    }

    private void UpdateAfterRename(EventArgs e)
    {
        GetOwner().Update();
    }

    #endregion

    #region Protected event handlers

    /// <summary>
    /// Raises the <see cref="Moved"/> event.
    /// </summary>
    protected virtual void OnMoved(EventArgs e)
    {
        // Subscribers are notified first and the view is refreshed after, so an override that
        // skips the base call loses both the event and the refresh.
        InvokeMoved(e);
        RefreshAfterMove(e);
    }

    /// <summary>
    /// Raises the <see cref="Resized"/> event.
    /// </summary>
    protected virtual void OnResized(EventArgs e)
    {
        InvokeResized(e);
        RefreshAfterResize(e);
    }

    /// <summary>
    /// Raises the <see cref="Selected"/> event.
    /// </summary>
    protected virtual void OnSelected(EventArgs e)
    {
        // Selection and rename update the owner, while move and resize refresh the view.
        InvokeSelected(e);
        UpdateAfterSelect(e);
    }

    /// <summary>
    /// Raises the <see cref="Renamed"/> event.
    /// </summary>
    protected virtual void OnRenamed(EventArgs e)
    {
        InvokeRenamed(e);
        UpdateAfterRename(e);
    }

    #endregion

    #region Appearance

    /// <summary>
    /// Creates an adapter of the element.
    /// </summary>
    protected override ViewAdapter CreateAdapter()
    {
        return new ElementAdapter(this);
    }

    private double GetHandleExtent()
    {
        // Example: a span of 11 gives (11 - 1) * 0.7 + 7 = 14, and a span of 1 gives the 7
        // minimum; a span of 0 gives 6.3.
        return (ComputeSpan() - 1) * 0.7 + 7d;
    }

    /// <summary>
    /// Gets the extent below the element.
    /// </summary>
    protected override double GetBottomExtent()
    {
        // The handle extent is added only on the sides that have handles, on top of the base
        // extent.
        return base.GetBottomExtent() + (HasBottomHandles() ? GetHandleExtent() : 0d);
    }

    /// <summary>
    /// Gets the extent above the element.
    /// </summary>
    protected override double GetTopExtent()
    {
        return base.GetTopExtent() + (HasTopHandles() ? GetHandleExtent() : 0d);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether the element is collapsed.
    /// </summary>
    protected override bool IsCollapsed()
    {
        return mCollapsed;
    }

    /// <summary>
    /// Gets a value indicating whether the element is hidden.
    /// </summary>
    protected override bool IsHidden()
    {
        return mHidden;
    }

    /// <summary>
    /// Gets a value indicating whether the element is read-only.
    /// </summary>
    protected bool IsReadOnly()
    {
        return mReadOnly;
    }

    /// <summary>
    /// Gets a value indicating whether the element is pinned.
    /// </summary>
    protected bool IsPinned()
    {
        return mPinned;
    }

    private bool mCollapsed;
    private bool mHidden;
    private bool mReadOnly;
    private bool mPinned;

    #endregion

    /// <summary>
    /// Represents an adapter of the diagram element.
    /// </summary>
    protected class ElementAdapter : ShapeAdapter
    {
        /// <summary>
        /// Instantiates the adapter for the specified element.
        /// </summary>
        public ElementAdapter(DiagramElement element) : base(element)
        {
            mElement = element;
        }

        /// <summary>
        /// Applies the state of the element to the specified render context.
        /// </summary>
        public override void ApplyState(RenderContext context)
        {
            base.ApplyState(context);
            // The order frame, caption, body, markers sets the paint order, so later parts draw
            // over earlier ones.
            mElement.RenderFrame(context);
            mElement.RenderCaption(context);
            mElement.RenderBody(context);
            mElement.RenderMarkers(context);
        }

        private readonly DiagramElement mElement;
    }

    /// <summary>
    /// Represents an overlay of the diagram element.
    /// </summary>
    protected class ElementOverlay : ShapeOverlay
    {
        /// <summary>
        /// Instantiates the overlay for the specified element.
        /// </summary>
        public ElementOverlay(DiagramElement element) : base(element)
        {
            mElement = element;
        }

        private readonly DiagramElement mElement;
    }
}
