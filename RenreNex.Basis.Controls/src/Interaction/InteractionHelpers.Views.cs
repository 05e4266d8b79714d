/*
 * Builds a view whose descriptor, canvases and view are made from lazies that refer to one
 * another, and keeps canvas elements in step with their models. When a model is added, its binding
 * is tracked as open, and as closable when it supports closing. A relay for its selection changes
 * is stored in its properties so the removal can find that same delegate again. The Release
 * classes share one step through Swap: remove the old handler from a model's change event, then
 * add the new one.
 */
using System;
using Avalonia.Controls;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Documents;
using Editing;
using Handles;
using CanvasEntries;

namespace Interaction;

internal static partial class InteractionHelpers
{
    /// <summary>
    /// Builds the descriptor, the two canvases and the view, each from a lazy that the others can
    /// reach before it exists.
    /// </summary>
    internal static CenteringView CreateView(EventSource events, Holder<EntryHandle> first, Holder<EntryHandle> second, Holder<EntryHandle> third, Holder<EntryHandle> fourth, OwnerTarget host)
    {
        // The four variables are declared null first so each factory lambda can capture the ones
        // assigned after it; a lambda reads them only when its lazy is forced, and by then all
        // four are set.
        Lazy<Lazy<ParentDescriptor>> lazyD = null;
        Lazy<Lazy<ContentCanvas>> lazyK = null;
        Lazy<Lazy<OverlayCanvas>> lazyKOther = null;
        Lazy<Lazy<CenteringView>> lazyJ = null;
        lazyD = new Lazy<Lazy<ParentDescriptor>>(() => new LazyDescriptorFactory(first, second, third, fourth, host, lazyJ).Invoke(null));
        lazyK = new Lazy<Lazy<ContentCanvas>>(() => new LazyKFactory(lazyD, lazyJ).Invoke(null));
        lazyKOther = new Lazy<Lazy<OverlayCanvas>>(() => new LazyKOtherFactory(lazyD, lazyJ).Invoke(null));
        lazyJ = new Lazy<Lazy<CenteringView>>(() => new LazyJFactory(events, lazyD, lazyK, lazyKOther).Invoke(null));
        // Only the view is forced here, outer and inner lazy both; the descriptor and canvases are
        // built only when something, such as the view's factory, reads their values.
        return lazyJ.Value.Value;
    }

    /// <summary>
    /// Reports the scrolling of the view, with the view as sender.
    /// </summary>
    internal sealed partial class StoreCommandTarget
    {
        public override Unit Invoke(EventArgs args)
        {
            // CheckThis throws if the reference cell is still empty, so a scroll reported before
            // the view cell is filled fails instead of sending a null sender.
            Owner.scrolled.Trigger(LanguagePrimitives.IntrinsicFunctions.CheckThis<CenteringView>(State.contents), args);
            return null;
        }
    }

    /// <summary>
    /// Draws the element of a new model, and its grips when it has them; its selection changes
    /// draw them again and its model's changes invalidate it.
    /// </summary>
    internal sealed partial class AttachOwner
    {
        public override Unit Invoke(EventInfo info)
        {
            // Payloads that are not entry handles, and handles whose element is not a Binding, are
            // ignored.
            EntryHandle handle = info.payload as EntryHandle;
            Binding binding = handle == null ? null : handle.Element() as Binding;
            if (binding == null)
            {
                return null;
            }

            Owner.TrackOpen(binding);
            EntryBase entry = binding as EntryBase;
            if (entry != null && entry.SupportsClose())
            {
                Owner.TrackClose(binding);
            }

            if (entry != null)
            {
                // The relay puts the binding's wrapper in place of the original sender before
                // calling the entry handler.
                EventHandler<EventArgs> retrack = new EntryEventHandler(Owner).HandleEntryEvent;
                EventHandler<EventArgs> relay = (sender, e) => retrack(binding.Wrapper(), e);
                // The relay is stored under the owner's key so DetachOwner can remove this exact
                // delegate instance; a new lambda with the same body would not match in
                // RemoveHandler.
                entry.Properties()[Owner.updatedEvent] = relay;
                entry.SelectedChanged().AddHandler(relay);
            }

            // Removing and then adding the same command handler keeps one subscription even if the
            // add event for this handle arrives twice.
            new ReleaseSubscription(Owner, EntryCommandHandler.HandleEntryCommand, EntryCommandHandler.HandleEntryCommand).Invoke(info);
            return null;
        }
    }

    /// <summary>
    /// Takes the element of a removed model off the view and unhooks it.
    /// </summary>
    internal sealed partial class DetachOwner
    {
        public override Unit Invoke(EventInfo info)
        {
            EntryHandle handle = info.payload as EntryHandle;
            Binding binding = handle == null ? null : handle.Element() as Binding;
            if (binding == null)
            {
                return null;
            }

            EntryBase entry = binding as EntryBase;
            if (entry != null)
            {
                object relay;
                // The key is removed along with the handler, so a second detach finds nothing and
                // skips this step.
                if (entry.Properties().TryGetValue(Owner.updatedEvent, out relay))
                {
                    entry.Properties().Remove(Owner.updatedEvent);
                    entry.SelectedChanged().RemoveHandler((EventHandler<EventArgs>)relay);
                }

                // Each untrack runs only when its key is present, so a binding that was never
                // tracked as closable is not untracked.
                if (entry.Properties().ContainsKey(Owner.closeKey))
                {
                    Owner.UntrackClose(binding);
                }

                if (entry.Properties().ContainsKey(Owner.openKey))
                {
                    Owner.UntrackOpen(binding);
                }
            }

            new ReleaseSubscriptionTwo(Owner, null, EntryCommandHandler.HandleEntryCommand).Invoke(info);
            return null;
        }
    }

    /// <summary>
    /// Detaches the old handler from the changes of the model and attaches the new one, so a
    /// repeated event never attaches a handler twice.
    /// </summary>
    internal sealed partial class ReleaseSubscription
    {
        public override Unit Invoke(EventInfo info)
        {
            EntryHandle handle = info.payload as EntryHandle;
            if (handle != null)
            {
                // The event is built from subscribe and unsubscribe functions bound to this
                // handle, so adding or removing a handler acts on that model's change event.
                IEvent<EventHandler<EventArgs>, EventArgs> changed = RuntimeHelpers.CreateEvent<EventHandler<EventArgs>, EventArgs>(new SubscribeHandlerB(handle), new SubscribeHandlerC(handle), EventBridgeFactoryTwo.Instance);
                Swap(changed, Unhandler, Handler);
            }

            return null;
        }
    }

    internal sealed partial class ReleaseSubscriptionTwo
    {
        public override Unit Invoke(EventInfo info)
        {
            EntryHandle handle = info.payload as EntryHandle;
            if (handle != null)
            {
                IEvent<EventHandler<EventArgs>, EventArgs> changed = RuntimeHelpers.CreateEvent<EventHandler<EventArgs>, EventArgs>(new SubscribeHandlerD(handle), new SubscribeHandlerE(handle), EventBridgeFactoryThree.Instance);
                // Same swap as ReleaseSubscription, on the change event reached through the D and
                // E subscribe functions.
                Swap(changed, Unhandler, Handler);
            }

            return null;
        }
    }

    internal sealed partial class ReleaseSubscriptionTwoB
    {
        public override Unit Invoke(EventInfo info)
        {
            EntryHandle handle = info.payload as EntryHandle;
            if (handle != null)
            {
                IEvent<EventHandler<EventArgs>, EventArgs> changed = RuntimeHelpers.CreateEvent<EventHandler<EventArgs>, EventArgs>(new SubscribeHandlerF(handle), new SubscribeHandlerG(handle), EventBridgeFactoryFour.Instance);
                // Same swap, using the F and G subscribe functions.
                Swap(changed, Unhandler, Handler);
            }

            return null;
        }
    }

    internal sealed partial class ReleaseSubscriptionThree
    {
        public override Unit Invoke(EventInfo info)
        {
            EntryHandle handle = info.payload as EntryHandle;
            if (handle != null)
            {
                IEvent<EventHandler<EventArgs>, EventArgs> changed = RuntimeHelpers.CreateEvent<EventHandler<EventArgs>, EventArgs>(new SubscribeHandlerH(handle), new SubscribeHandlerI(handle), EventBridgeFactoryFive.Instance);
                Swap(changed, Unhandler, Handler);
            }

            return null;
        }
    }

    /// <summary>
    /// Removal comes before adding, so passing one delegate as both handlers leaves one
    /// registration rather than two. A null handler skips its step, so (null, h) only adds h and
    /// (h, null) only removes it.
    /// </summary>
    internal static void Swap(IDelegateEvent<EventHandler<EventArgs>> changed, EventHandler<EventArgs> oldHandler, EventHandler<EventArgs> newHandler)
    {
        if (oldHandler != null)
        {
            changed.RemoveHandler(oldHandler);
        }

        if (newHandler != null)
        {
            changed.AddHandler(newHandler);
        }
    }
}
