using System;
using Documents;
using Microsoft.FSharp.Control;

namespace Frames
{
  /// <summary>
  /// The canvas model of an element that takes a rectangle of the canvas: it can be moved and
  /// resized by its grips. Each change is recorded in the log of the element's document.
  /// </summary>
  public class FrameModel : CanvasEntries.EntryHandle
  {
    internal double left;
    internal double top;
    internal double width;
    internal double height;
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> boundsEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

    public FrameModel(object element, double left, double top, double width, double height)
      : base(element)
    {
      this.left = left;
      this.top = top;
      this.width = width;
      this.height = height;
    }

    public double Left()
    {
      return this.left;
    }

    public double Top()
    {
      return this.top;
    }

    public double Width()
    {
      return this.width;
    }

    public double Height()
    {
      return this.height;
    }

    /// <summary>
    /// Gets the changes of the bounds, including the requests to draw the model again.
    /// </summary>
    public IObservable<EventArgs> BoundsChanged()
    {
      return ObservableModule.Merge<EventArgs>(this.boundsEvent.Publish, this.invalidatedEvent.Publish);
    }

    /// <summary>
    /// Sets the bounds. A width or height below zero is taken as zero.
    /// </summary>
    public void SetBounds(double left, double top, double width, double height)
    {
      width = Math.Max(0.0, width);
      height = Math.Max(0.0, height);
      if (left == this.left && top == this.top && width == this.width && height == this.height)
        {
          return;
        }

      double oldLeft = this.left, oldTop = this.top, oldWidth = this.width, oldHeight = this.height;
      EntryBase entry = this.element as EntryBase;
      if (entry != null && entry.Document() != null)
        {
          entry.Document().Value.Changes().Record(() => this.SetBounds(oldLeft, oldTop, oldWidth, oldHeight));
        }

      this.left = left;
      this.top = top;
      this.width = width;
      this.height = height;
      this.boundsEvent.Trigger(this, EventArgs.Empty);
      this.OnChanged();
      if (entry != null && entry.Document() != null)
        {
          entry.Document().Value.RaiseLayoutChanged();
        }
    }

    public void MoveBy(double dx, double dy)
    {
      this.SetBounds(this.left + dx, this.top + dy, this.width, this.height);
    }

    public override bool Contains(double x, double y)
    {
      return x >= this.left && x <= this.left + this.width && y >= this.top && y <= this.top + this.height;
    }
  }
}
