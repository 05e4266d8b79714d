using System;
using Documents;
using Microsoft.FSharp.Control;

namespace CanvasEntries
{
  /// <summary>
  /// The canvas model of an element: its place in the z-order and the change it reports when it
  /// must be drawn again.
  /// </summary>
  public class EntryHandle : ElementAccessor
  {
    internal object element;
    internal int zIndex;
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> changedEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> zIndexEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> invalidatedEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

    public EntryHandle(object element)
    {
      this.element = element;
    }

    /// <summary>
    /// Gets the element that owns the model.
    /// </summary>
    public object Element()
    {
      return this.element;
    }

    public int ZIndex()
    {
      return this.zIndex;
    }

    public IObservable<EventArgs> ZIndexChanged()
    {
      return this.zIndexEvent.Publish;
    }

    public void AddChangedHandler(EventHandler<EventArgs> handler)
    {
      this.changedEvent.Publish.AddHandler(handler);
    }

    public void RemoveChangedHandler(EventHandler<EventArgs> handler)
    {
      this.changedEvent.Publish.RemoveHandler(handler);
    }

    /// <summary>
    /// Asks the views of the model to draw it again.
    /// </summary>
    public void Invalidate()
    {
      this.invalidatedEvent.Trigger(this, EventArgs.Empty);
    }

    /// <summary>
    /// Test whether a point of the canvas lies on the model.
    /// </summary>
    public virtual bool Contains(double x, double y)
    {
      return false;
    }

    protected void OnChanged()
    {
      this.changedEvent.Trigger(this, EventArgs.Empty);
    }
  }
}
