using System;
using Avalonia.Controls;

namespace Interaction
{
  /// <summary>
  /// Middle layer of the presenter, holding the model pane and the adorner canvas.
  /// </summary>
  public partial class ContentCanvas : Canvas
  {
    /// <summary>
    /// The host is resolved lazily, so the canvas can be built before its presenter exists.
    /// </summary>
    internal Lazy<CenteringView> host;
    internal ParentDescriptor workflow;
    internal Canvas pane;
    internal Canvas adorner;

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
    /// Gets the model canvas.
    /// </summary>
    public Canvas Pane
    {
      get { return pane; }
    }

    /// <summary>
    /// Gets the adorner canvas.
    /// </summary>
    public Canvas Adorner
    {
      get { return adorner; }
    }
  }
}
