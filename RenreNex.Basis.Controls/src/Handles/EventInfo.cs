using System;

namespace Handles
{
  /// <summary>
  /// The arguments of a change of a store: the item concerned.
  /// </summary>
  public class EventInfo : EventArgs
  {
    internal object payload;

    public EventInfo(object payload)
    {
      this.payload = payload;
    }
  }

  /// <summary>
  /// Wraps the arguments of an event that is passed on to another handler.
  /// </summary>
  public class EventArgsWrapper : EventArgs
  {
    internal EventArgs value;

    public EventArgsWrapper(EventArgs value)
    {
      this.value = value;
    }

    public EventArgs Value()
    {
      return this.value;
    }
  }

  /// <summary>
  /// A handler attached to a store event; disposing it detaches the handler.
  /// </summary>
  public sealed class InputSubscription : IDisposable
  {
    internal Microsoft.FSharp.Control.IDelegateEvent<EventHandler<EventInfo>> source;
    internal EventHandler<EventInfo> handler;

    public InputSubscription(Microsoft.FSharp.Control.IDelegateEvent<EventHandler<EventInfo>> source, EventHandler<EventInfo> handler)
    {
      this.source = source;
      this.handler = handler;
      source.AddHandler(handler);
    }

    public void Dispose()
    {
      if (this.handler != null)
        {
          this.source.RemoveHandler(this.handler);
          this.handler = null;
        }
    }
  }
}
