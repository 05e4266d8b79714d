/*
 * Forwards the additions and removals of a holder's store as its own ItemAdded and ItemRemoved
 * events. It subscribes once in the constructor, with helper functions that receive this object
 * and a reference cell to it.
 */
using System;
using Documents;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Interaction
{
  /// <summary>
  /// Reports the models added to and removed from the first layer of a workflow.
  /// </summary>
  public class OwnerTarget
  {
    internal Holder<CanvasEntries.EntryHandle> holder;
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> firstEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> secondEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

    public OwnerTarget(Holder<CanvasEntries.EntryHandle> holder)
    {
      this.holder = holder;
      // The cell starts empty and is filled only after both subscriptions exist, so a store event
      // raised during construction sees null contents.
      FSharpRef<OwnerTarget> self = new FSharpRef<OwnerTarget>(null);
      FSharpFunc<EventArgs, Unit> added = new InteractionHelpers.TriggerFirstEvent(this, self);
      FSharpFunc<EventArgs, Unit> removed = new InteractionHelpers.TriggerSecondEvent(this, self);
      // The store's sender is dropped and only the event info is passed on.
      holder.Store().Added.AddHandler((sender, e) => added.Invoke(e));
      holder.Store().Removed.AddHandler((sender, e) => removed.Invoke(e));
      self.contents = this;
    }

    public IEvent<EventHandler<EventArgs>, EventArgs> ItemAdded
    {
      get { return firstEvent.Publish; }
    }

    public IEvent<EventHandler<EventArgs>, EventArgs> ItemRemoved
    {
      get { return secondEvent.Publish; }
    }
  }
}
