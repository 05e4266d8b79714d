using System;
using Microsoft.FSharp.Control;

namespace Documents
{
  /// <summary>
  /// Raises the changes of a document: any change, a change of the layout of its entries and a
  /// change of the entries themselves.
  /// </summary>
  public class EventSource
  {
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> changedEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> layoutEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> itemsEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

    public void AddChangedHandler(EventHandler<EventArgs> handler)
    {
      this.changedEvent.Publish.AddHandler(handler);
    }

    public void RemoveChangedHandler(EventHandler<EventArgs> handler)
    {
      this.changedEvent.Publish.RemoveHandler(handler);
    }

    /// <summary>
    /// Adds a handler of the layout changes.
    /// </summary>
    public void AddLayoutHandler(EventHandler<EventArgs> handler)
    {
      this.layoutEvent.Publish.AddHandler(handler);
    }

    /// <summary>
    /// Removes a handler of the layout changes.
    /// </summary>
    public void RemoveLayoutHandler(EventHandler<EventArgs> handler)
    {
      this.layoutEvent.Publish.RemoveHandler(handler);
    }

    /// <summary>
    /// Adds a handler of the changes of the entries.
    /// </summary>
    public void AddItemsHandler(EventHandler<EventArgs> handler)
    {
      this.itemsEvent.Publish.AddHandler(handler);
    }

    /// <summary>
    /// Removes a handler of the changes of the entries.
    /// </summary>
    public void RemoveItemsHandler(EventHandler<EventArgs> handler)
    {
      this.itemsEvent.Publish.RemoveHandler(handler);
    }

    /// <summary>
    /// A layout change is a change as well, so both events are raised.
    /// </summary>
    internal void RaiseLayoutChanged()
    {
      this.layoutEvent.Trigger(this, EventArgs.Empty);
      this.changedEvent.Trigger(this, EventArgs.Empty);
    }

    internal void RaiseItemsChanged()
    {
      this.itemsEvent.Trigger(this, EventArgs.Empty);
      this.changedEvent.Trigger(this, EventArgs.Empty);
    }
  }
}
