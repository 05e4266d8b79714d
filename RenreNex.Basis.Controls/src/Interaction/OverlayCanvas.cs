using System;
using Avalonia.Controls;

namespace Interaction
{
  /// <summary>
  /// Canvas layer holding the backdrop and frame canvases, bound to the same workflow as its host.
  /// </summary>
  public partial class OverlayCanvas : Canvas
  {
    /// <summary>
    /// The host is resolved lazily on first access to Host.
    /// </summary>
    internal Lazy<CenteringView> host;
    internal ParentDescriptor workflow;
    internal Canvas backdrop;
    internal Canvas frame;

    /// <summary>
    /// Gets the workflow that is bound to the current canvas.
    /// </summary>
    public ParentDescriptor Workflow
    {
      get { return workflow; }
    }

    /// <summary>
    /// Gets the presenter that is bound to the current canvas.
    /// </summary>
    public CenteringView Host
    {
      get { return host.Value; }
    }

    /// <summary>
    /// Gets the backdrop canvas.
    /// </summary>
    public Canvas Backdrop
    {
      get { return backdrop; }
    }

    /// <summary>
    /// Gets the frame canvas.
    /// </summary>
    public Canvas Frame
    {
      get { return frame; }
    }
  }
}
