/*
 * Defines a store exposing its entries untyped with four change events, plus a generic form that
 * is also a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handles;
using Microsoft.FSharp.Control;

namespace Interaction
{
  /// <summary>
  /// A store of canvas models that reports its changes.
  /// </summary>
  public interface IStore
  {
    /// <summary>
    /// RunPointerPipeline casts this to IEnumerable&lt;EntryHandle&gt;, so implementations must
    /// return that sequence type.
    /// </summary>
    IEnumerable Entries { get; }

    IEvent<EventHandler<EventInfo>, EventInfo> Added { get; }

    IEvent<EventHandler<EventInfo>, EventInfo> Removed { get; }

    IEvent<EventHandler<EventInfo>, EventInfo> Replaced { get; }

    IEvent<EventHandler<EventInfo>, EventInfo> Cleared { get; }
  }

  public interface IStore<T> : IStore, IList<T>
  {
  }
}
