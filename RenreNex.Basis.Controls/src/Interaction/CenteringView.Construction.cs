using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Interaction
{
  public partial class CenteringView
  {
    /// <summary>
    /// The smallest extent of the canvases.
    /// </summary>
    internal const double MinimumWidth = 800.0;
    internal const double MinimumHeight = 600.0;

    /// <summary>
    /// The overlay takes the pointer over the whole extent. The surface lies inside it, between
    /// the backdrop and the frame canvas, so presses on the surface's visuals reach the overlay
    /// as they bubble up.
    /// </summary>
    public CenteringView(ParentDescriptor workflow, ContentCanvas surface, OverlayCanvas overlay)
    {
      FSharpRef<CenteringView> self = new FSharpRef<CenteringView>(null);
      this.workflow = workflow;
      this.surface = surface;
      this.overlay = overlay;
      this.scrolled = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
      this.zoom = new ZoomState();
      overlay.Children.Insert(1, surface);
      this.scrollViewer = new ScrollViewer();
      this.scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
      this.scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
      // The canvas is scaled by the view's zoom inside the scroll viewer, so the scroll extent
      // follows the scale.
      LayoutTransformControl zoomed = new LayoutTransformControl();
      zoomed.Child = overlay;
      zoomed.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left;
      zoomed.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Top;
      this.zoom.Changed += (sender, e) => zoomed.LayoutTransform = new ScaleTransform(this.zoom.Scale, this.zoom.Scale);
      this.scrollViewer.Content = zoomed;
      FSharpFunc<EventArgs, Unit> onScrolled = new InteractionHelpers.StoreCommandTarget(this, self);
      this.scrollViewer.ScrollChanged += (sender, e) => onScrolled.Invoke(e);
      this.Content = this.scrollViewer;
      self.contents = this;
    }

    /// <summary>
    /// Sets the extent of the canvases.
    /// </summary>
    internal void SetExtent(double width, double height)
    {
      this.overlay.Width = width;
      this.overlay.Height = height;
      this.surface.Width = width;
      this.surface.Height = height;
    }
  }

  public partial class ContentCanvas
  {
    public ContentCanvas(ParentDescriptor workflow, Lazy<CenteringView> host)
    {
      this.workflow = workflow;
      this.host = host;
      this.pane = new Canvas();
      this.adorner = new Canvas();
      this.Children.Add(this.pane);
      this.Children.Add(this.adorner);
      this.Width = CenteringView.MinimumWidth;
      this.Height = CenteringView.MinimumHeight;
    }
  }

  public partial class OverlayCanvas
  {
    /// <summary>
    /// The transparent background lets the overlay take the pointer where nothing is drawn.
    /// </summary>
    public OverlayCanvas(ParentDescriptor workflow, Lazy<CenteringView> host)
    {
      this.workflow = workflow;
      this.host = host;
      this.backdrop = new Canvas();
      this.frame = new Canvas();
      this.Children.Add(this.backdrop);
      this.Children.Add(this.frame);
      this.Background = Brushes.Transparent;
      this.Focusable = true;
      this.Width = CenteringView.MinimumWidth;
      this.Height = CenteringView.MinimumHeight;
    }
  }

  public partial class DispatcherPoller
  {
    /// <summary>
    /// The distance from the edge of the viewport within which the view scrolls, and the step.
    /// </summary>
    internal const double Edge = 20.0;
    internal const double Step = 10.0;

    public DispatcherPoller(CenteringView view, double threshold, double margin)
    {
      this.view = view;
      this.threshold = threshold;
      this.margin = margin;
      this.running = true;
    }

    /// <summary>
    /// Scrolls the view one step toward the pointer while the pointer, at (threshold, margin) on
    /// the canvas, is near an edge of the viewport.
    /// </summary>
    internal void Poll()
    {
      double x = this.threshold - this.view.HorizontalOffset;
      double y = this.margin - this.view.VerticalOffset;
      double dx = x < Edge ? -Step : (x > this.view.ViewportWidth - Edge ? Step : 0.0);
      double dy = y < Edge ? -Step : (y > this.view.ViewportHeight - Edge ? Step : 0.0);
      if (dx != 0.0 || dy != 0.0)
        {
          this.view.scrollViewer.Offset = new Vector(this.view.HorizontalOffset + dx, this.view.VerticalOffset + dy);
        }

      this.Refresh();
    }
  }
}
