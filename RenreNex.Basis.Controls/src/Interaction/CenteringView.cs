using System;
using Avalonia;
using Avalonia.Controls;
using Microsoft.FSharp.Control;

namespace Interaction
{
  /// <summary>
  /// Scrolling user control that hosts the layered canvases and keeps the content centred when it
  /// is smaller than the viewport.
  /// </summary>
  public partial class CenteringView : UserControl
  {
    internal ParentDescriptor workflow;
    internal ScrollViewer scrollViewer;
    internal ContentCanvas surface;
    internal OverlayCanvas overlay;
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> scrolled;
    internal ZoomState zoom;

    /// <summary>
    /// Gets the client model that is bound to the presenter.
    /// </summary>
    public ParentDescriptor Workflow
    {
      get { return workflow; }
    }

    /// <summary>
    /// Gets the middle non-model canvas.
    /// </summary>
    public ContentCanvas Surface
    {
      get { return surface; }
    }

    /// <summary>
    /// Gets the model canvas. 
    /// </summary>
    public OverlayCanvas Overlay
    {
      get { return overlay; }
    }

    /// <summary>
    /// Gets the event raised when the presenter panned the canvases.
    /// </summary>
    public IEvent<EventHandler<EventArgs>, EventArgs> Scrolled
    {
      get { return scrolled.Publish; }
    }

    /// <summary>
    /// Gets the zoom state.
    /// </summary>
    public ZoomState Zoom
    {
      get { return zoom; }
    }

    internal double ViewportWidth
    {
      get { return scrollViewer.Viewport.Width; }
    }

    internal double ViewportHeight
    {
      get { return scrollViewer.Viewport.Height; }
    }

    internal double HorizontalOffset
    {
      get { return scrollViewer.Offset.X; }
    }

    internal double VerticalOffset
    {
      get { return scrollViewer.Offset.Y; }
    }

    /// <summary>
    /// Allows to pan the canvas in the middle according to the viewport bounds.
    /// </summary>
    internal void ClampOffset()
    {
      var viewportWidth  = this.scrollViewer.Viewport.Width;
      var viewportHeight = this.scrollViewer.Viewport.Height;
      var extentWidth    = this.scrollViewer.Extent.Width;
      var extentHeight   = this.scrollViewer.Extent.Height;
      var currentX       = this.scrollViewer.Offset.X;
      var currentY       = this.scrollViewer.Offset.Y;

      // When the extent fits inside the viewport the offset becomes negative, which centres it.
      // For example, an extent of 400 in a viewport of 600 gives (400 - 600) / 2 = -100.
      var panX = (extentWidth <= viewportWidth)
        ? (extentWidth - viewportWidth) / 2.0
        : Math.Max(0.0, Math.Min(currentX, extentWidth - viewportWidth)); // Clamp offsets to keep the visible scroller within the real canvas content.

      var panY = (extentHeight <= viewportHeight)
        ? (extentHeight - viewportHeight) / 2.0
        : Math.Max(0.0, Math.Min(currentY, extentHeight - viewportHeight)); // Clamp offsets to keep the visible scroller within the real canvas content.

      // The offset is written only when it changed, so a call that needs no correction does not
      // trigger another scroll update.
      if (panX != currentX || panY != currentY)
        {
          this.scrollViewer.Offset = new Vector(panX, panY);
        }
    }
  }
}
