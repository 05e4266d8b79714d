/*
 * Keeps an editor view's store of entry handles and ties open and close subscriptions to each
 * binding's own property bag. AddItem and RemoveItem mirror bindings into the store by their
 * handles. TrackOpen and TrackClose build a subscription against the pane of the surface reached
 * through selfRef and keep it under openKey or closeKey. The matching Untrack call takes it back
 * out and disposes it, so each Track must be paired with one Untrack for the same binding.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Documents;
using Interaction;

namespace Editing
{
  public partial class EditorView : CenteringView
  {
    internal EventSource context;
    internal FSharpRef<EditorView> selfRef;
    internal object openKey;
    internal object closeKey;
    internal IStore<CanvasEntries.EntryHandle> items;
    internal ActivationScope scope;
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> updatedEvent;

    /// <summary>
    /// Gets the activation scope of the view.
    /// </summary>
    public new ActivationScope Workflow
    {
      get { return scope; }
    }

    /// <summary>
    /// Gets the event raised when the view is updated.
    /// </summary>
    public new IEvent<EventHandler<EventArgs>, EventArgs> Overlay
    {
      get { return updatedEvent.Publish; }
    }

    internal void AddItem(Binding binding)
    {
            items.Add(binding.Handle());
    }

    internal void RemoveItem(Binding binding)
    {
            items.Remove(binding.Handle());
    }

    internal void TrackOpen(Binding binding)
    {
      IDisposable subscription = binding.BK().aj().Invoke(this.selfRef.contents.Surface.Pane);
      var entry = (EntryBase)(object)binding;
      entry.Properties().Add(this.openKey, subscription);
    }

    internal void UntrackOpen(Binding binding)
    {
      var entry = (EntryBase)(object)binding;
      // The entry is removed from the bag before disposal, so a later TrackOpen on the same
      // binding can add the key again.
      var subscription = (IDisposable)entry.Properties()[this.openKey];
      entry.Properties().Remove(this.openKey);
      subscription.Dispose();
    }

    internal void TrackClose(Binding binding)
    {
      IDisposable subscription = binding.BK().aK().Invoke(this.selfRef.contents.Surface.Pane);
      var entry = (EntryBase)(object)binding;
      entry.Properties().Add(this.closeKey, subscription);
    }

    internal void UntrackClose(Binding binding)
    {
      var entry = (EntryBase)(object)binding;
      var subscription = (IDisposable)entry.Properties()[this.closeKey];
      entry.Properties().Remove(this.closeKey);
      subscription.Dispose();
    }
  }
}
