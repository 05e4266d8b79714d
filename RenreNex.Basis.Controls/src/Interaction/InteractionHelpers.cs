/*
 * Supplies the small function, delegate and command objects that connect an Avalonia editor
 * surface to F# events, commands and lazily built views. The static constructor fills a cursor
 * cache and an empty shell-root reference before any member is used. Forwarders and bridges turn
 * .NET event callbacks into calls on a ParentDescriptor, an EditorView or an F# function. The
 * ICommand adapters expose flags and events of an ActivationScope to bindings. The Lazy factory
 * types build a ParentDescriptor, two canvases and an EditorView that need one another, passing
 * the view around as an unforced Lazy so that construction does not loop.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Metadata;
using Avalonia.Threading;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Accessors;
using Documents;
using Editing;
using Handles;
using CanvasEntries;

namespace Interaction;

internal static partial class InteractionHelpers
{
    /// <summary>
    /// Runs once, before the first use of any member of InteractionHelpers, so the cursor cache and
    /// shell-root reference are filled before any handler asks for them. Each cursor is stored
    /// first and only then is the progress counter written, so a reader of initState never sees a
    /// count ahead of the cursors actually stored.
    /// </summary>
    static InteractionHelpers()
    {
        CursorCache.arrowCursor = new Cursor(StandardCursorType.Arrow);
        // Volatile.Write keeps the cursor store from being reordered after the counter update. The
        // counter steps from 0 to 7, one value per cursor, so after the eighth cursor (hand) it
        // holds 7.
        Volatile.Write(ref CursorCache.initState, 0);
        CursorCache.iBeamCursor = new Cursor(StandardCursorType.Ibeam);
        Volatile.Write(ref CursorCache.initState, 1);
        CursorCache.waitCursor = new Cursor(StandardCursorType.Wait);
        Volatile.Write(ref CursorCache.initState, 2);
        CursorCache.crossCursor = new Cursor(StandardCursorType.Cross);
        Volatile.Write(ref CursorCache.initState, 3);
        CursorCache.upArrowCursor = new Cursor(StandardCursorType.UpArrow);
        Volatile.Write(ref CursorCache.initState, 4);
        CursorCache.sizeWECursor = new Cursor(StandardCursorType.SizeWestEast);
        Volatile.Write(ref CursorCache.initState, 5);
        CursorCache.sizeNSCursor = new Cursor(StandardCursorType.SizeNorthSouth);
        Volatile.Write(ref CursorCache.initState, 6);
        CursorCache.handCursor = new Cursor(StandardCursorType.Hand);
        Volatile.Write(ref CursorCache.initState, 7);
        // The shell-root reference starts out holding null, which is how F# represents None for an
        // option. Its own counter is set to 1 only once the reference exists.
        ShellRoot.instanceRef = new FSharpRef<FSharpOption<ShellRoot>>(null);
        Volatile.Write(ref ShellRoot.initState, 1);
    }
    /// <summary>
    /// Walks up the Parent chain from element and returns the binding of the first Shape, Panel or
    /// other Control whose Tag is a BindingTag. An element without such a tag is skipped and its
    /// parent is tried next. Example: an untagged Shape inside a Panel tagged with a BindingTag
    /// yields Some of that Panel's binding. The result is None when the chain runs out or reaches
    /// an element that is not a Control.
    /// </summary>
    internal static FSharpOption<Binding> FindTaggedAncestor(StyledElement element)
    {
        while (true) {
            if (element is not null) {
                if (element is Shape shape) {
                    object tag = shape.Tag;
                    if (tag is BindingTag bindingTag) {
                        return FSharpOption<Binding>.Some(bindingTag.GetBinding());
                    }
                    // A Tag of any other type is treated like no tag, and the walk moves on to the
                    // parent.
                    element = shape.Parent;
                }
                else {
                    if (element is Panel panel) {
                        object tag = panel.Tag;
                        if (tag is BindingTag bindingTag) {
                            return FSharpOption<Binding>.Some(bindingTag.GetBinding());
                        }
                        element = panel.Parent;
                    }
                    else {
                        // A StyledElement that is not a Control ends the walk at once, even if an
                        // ancestor above it carries a BindingTag.
                        if (element is not Control control) {
                            break;
                        }
                        object tag = control.Tag;
                        if (tag is BindingTag bindingTag) {
                            return FSharpOption<Binding>.Some(bindingTag.GetBinding());
                        }
                        element = control.Parent;
                    }
                }
            }
            else {
                break;
            }
        }
        // null is the None value of FSharpOption, so callers must treat a null result as "no
        // tagged ancestor" and not as an error.
        return null;
    }
    /// <summary>
    /// Adapts a .NET event that carries EventArgsWrapper arguments to the descriptor's
    /// HandlePrimary, unwrapping the payload with Value() first; the sender is ignored. The seven
    /// forwarders below have the same shape, and each routes to its own handler method on a
    /// ParentDescriptor.
    /// </summary>
    internal sealed class PrimaryForwarder(ParentDescriptor owner)
    {
        internal void OnPrimaryEvent(object sender, EventArgsWrapper args) =>
            Owner.HandlePrimary(args.Value());
        /// <summary>
        /// Owner is public and mutable, and the delegate reads it on every event, so a forwarder
        /// pointed at another descriptor after its handler is attached will route to that new
        /// descriptor.
        /// </summary>
        public ParentDescriptor Owner = owner;
    }
    internal sealed class SecondaryForwarder(ParentDescriptor owner)
    {
        internal void OnSecondaryEvent(object sender, EventArgsWrapper args) =>
            Owner.HandleSecondary(args.Value());
        public ParentDescriptor Owner = owner;
    }
    internal sealed class TertiaryForwarder(ParentDescriptor owner)
    {
        internal void OnTertiaryEvent(object sender, EventArgsWrapper args) =>
            Owner.HandleTertiary(args.Value());
        public ParentDescriptor Owner = owner;
    }
    internal sealed class QuaternaryForwarder(ParentDescriptor owner)
    {
        internal void OnQuaternaryEvent(object sender, EventArgsWrapper args) =>
            Owner.HandleQuaternary(args.Value());
        public ParentDescriptor Owner = owner;
    }
    internal sealed class QuinaryForwarder(ParentDescriptor owner)
    {
        internal void OnQuinaryEvent(object sender, EventArgsWrapper args) =>
            Owner.HandleQuinary(args.Value());
        public ParentDescriptor Owner = owner;
    }
    /// <summary>
    /// Routes to HandleSenary despite its name; RbForwarder and RcForwarder likewise call
    /// HandleSeptenary and HandleOctonary.
    /// </summary>
    internal sealed class EvForwarder(ParentDescriptor owner)
    {
        internal void OnEvEvent(object sender, EventArgsWrapper args) =>
            Owner.HandleSenary(args.Value());
        public ParentDescriptor Owner = owner;
    }
    internal sealed class RbForwarder(ParentDescriptor owner)
    {
        internal void OnRbEvent(object sender, EventArgsWrapper args) =>
            Owner.HandleSeptenary(args.Value());
        public ParentDescriptor Owner = owner;
    }
    internal sealed class RcForwarder(ParentDescriptor owner)
    {
        internal void OnRcEvent(object sender, EventArgsWrapper args) =>
            Owner.HandleOctonary(args.Value());
        public ParentDescriptor Owner = owner;
    }
    /// <summary>
    /// F# predicate that accepts an entry only when it is a Binding. A null entry gives false,
    /// because a type test on null fails. The object holds no state, so one shared Instance serves
    /// every caller.
    /// </summary>
    internal sealed class EntryPredicate : FSharpFunc<EntryBase, bool>
    {
        [DebuggerNonUserCode]
        internal EntryPredicate()
        {
        }
        public override bool Invoke(EntryBase entry)
        {
            object value = entry;
            if (value is Binding) {
                return true;
            }
            return false;
        }
        internal static readonly EntryPredicate Instance = new EntryPredicate();
    }
    /// <summary>
    /// Maps a Binding to its EntryHandle by calling Handle(). EntryProjectionAlt below does the
    /// same, so either one gives the same handle for the same binding.
    /// </summary>
    internal sealed class EntryProjection : FSharpFunc<Binding, EntryHandle>
    {
        [DebuggerNonUserCode]
        internal EntryProjection()
        {
        }
        public override EntryHandle Invoke(Binding binding) =>
            binding.Handle();
        internal static readonly EntryProjection Instance = new EntryProjection();
    }
    internal sealed class EntryProjectionAlt : FSharpFunc<Binding, EntryHandle>
    {
        [DebuggerNonUserCode]
        internal EntryProjectionAlt()
        {
        }
        public override EntryHandle Invoke(Binding binding) =>
            binding.Handle();
        internal static readonly EntryProjectionAlt Instance = new EntryProjectionAlt();
    }
    /// <summary>
    /// When invoked with event arguments, raises Owner.firstEvent with the object held in State as
    /// the sender. State is a reference cell that is filled after its target exists. CheckThis
    /// throws while the cell is still null, so raising the event before then fails.
    /// </summary>
    internal sealed class TriggerFirstEvent(OwnerTarget owner, FSharpRef<OwnerTarget> state) : FSharpFunc<EventArgs, Unit>
    {
        public OwnerTarget Owner = owner;
        public FSharpRef<OwnerTarget> State = state;
        public override Unit Invoke(EventArgs args)
        {
            Owner.firstEvent.Trigger(LanguagePrimitives.IntrinsicFunctions.CheckThis<OwnerTarget>(State.contents), args);
            // Returning null is the unit value for an F# function.
            return null;
        }
    }
    /// <summary>
    /// Same as TriggerFirstEvent, but raises secondEvent, with the same null check on the sender
    /// cell.
    /// </summary>
    internal sealed class TriggerSecondEvent(OwnerTarget owner, FSharpRef<OwnerTarget> state) : FSharpFunc<EventArgs, Unit>
    {
        public OwnerTarget Owner = owner;
        public FSharpRef<OwnerTarget> State = state;
        public override Unit Invoke(EventArgs args)
        {
            Owner.secondEvent.Trigger(LanguagePrimitives.IntrinsicFunctions.CheckThis<OwnerTarget>(State.contents), args);
            return null;
        }
    }
    internal sealed partial class StoreCommandTarget(CenteringView owner, FSharpRef<CenteringView> state) : FSharpFunc<EventArgs, Unit>
    {
        /// <summary>
        /// Holds the same owner and sender-cell pair as the trigger classes above, here for a
        /// CenteringView.
        /// </summary>
        public CenteringView Owner = owner;
        public FSharpRef<CenteringView> State = state;
    }
    /// <summary>
    /// Reads the properties of the pointer described by Owner.pointerArgs, with the point taken
    /// relative to Visual. pointerArgs is read when Invoke runs, so the result follows whatever
    /// arguments the PointerState holds at that moment, not when the getter was built.
    /// </summary>
    internal sealed class PointerPropertiesGetter(PointerState owner, OverlayCanvas visual) : FSharpFunc<Unit, PointerPointProperties>
    {
        public override PointerPointProperties Invoke(Unit unit)
        {
            PointerPoint point = Owner.pointerArgs.GetCurrentPoint(Visual);
            return point.Properties;
        }
        public PointerState Owner = owner;
        public OverlayCanvas Visual = visual;
    }
    /// <summary>
    /// Delegate target whose Invoke2 calls Poll on the DispatcherPoller it holds.
    /// </summary>
    internal sealed class ActionInvoker(DispatcherPoller target)
    {
        internal void Invoke2() =>
            Target.Poll();
        public DispatcherPoller Target = target;
    }
    /// <summary>
    /// Calls ClampOffset on the view held by the poller. The view is looked up through Target on
    /// each call, so whichever view the poller holds at that time is the one clamped.
    /// </summary>
    internal sealed class ActionInvokerTwo(DispatcherPoller target)
    {
        internal void InvokeAndDispose() =>
            Target.view.ClampOffset();
        public DispatcherPoller Target = target;
    }
    /// <summary>
    /// ICommand adapter over an ActivationScope: Execute calls Open, CanExecute reports the ready
    /// flag, and CanExecuteChanged subscribers are attached to openingEvent. A bound control
    /// therefore rechecks CanExecute whenever openingEvent fires. Every member reads Command
    /// without a null check, so Command must be assigned before the adapter is bound.
    /// </summary>
    internal sealed class ExecuteCommandA : ICommand
    {
        void ICommand.Execute(object parameter) =>
            Command.Open();
        bool ICommand.CanExecute(object parameter) =>
            Command.ready;
        event EventHandler ICommand.CanExecuteChanged {
            // Handlers are added to and removed from the published side of the F# event. Removal
            // only takes effect for the same delegate instance that was added.
            add => Command.openingEvent.Publish.AddHandler(value);
            remove => Command.openingEvent.Publish.RemoveHandler(value);
        }
        public ActivationScope Command;
    }
    /// <summary>
    /// Pairs Close with the pending flag; only closingEvent prompts a recheck of CanExecute.
    /// </summary>
    internal sealed class ExecuteCommandB : ICommand
    {
        void ICommand.Execute(object parameter) =>
            Command.Close();
        bool ICommand.CanExecute(object parameter) =>
            Command.pending;
        event EventHandler ICommand.CanExecuteChanged {
            add => Command.closingEvent.Publish.AddHandler(value);
            remove => Command.closingEvent.Publish.RemoveHandler(value);
        }
        public ActivationScope Command;
    }
    /// <summary>
    /// Execute calls ToggleVisibility, CanExecute is true only while visibleState holds, and
    /// visibilityChangedEvent signals changes.
    /// </summary>
    internal sealed class ExecuteCommandC : ICommand
    {
        void ICommand.Execute(object parameter) =>
            Command.ToggleVisibility();
        bool ICommand.CanExecute(object parameter) =>
            Command.visibleState;
        event EventHandler ICommand.CanExecuteChanged {
            add => Command.visibilityChangedEvent.Publish.AddHandler(value);
            remove => Command.visibilityChangedEvent.Publish.RemoveHandler(value);
        }
        public ActivationScope Command;
    }
    /// <summary>
    /// Commit is reported as executable only while busy is true; changes are signalled through
    /// startedEvent alone.
    /// </summary>
    internal sealed class ExecuteCommandD : ICommand
    {
        void ICommand.Execute(object parameter) =>
            Command.Commit();
        bool ICommand.CanExecute(object parameter) =>
            Command.busy;
        event EventHandler ICommand.CanExecuteChanged {
            add => Command.startedEvent.Publish.AddHandler(value);
            remove => Command.startedEvent.Publish.RemoveHandler(value);
        }
        public ActivationScope Command;
    }
    /// <summary>
    /// Reset is reported as executable only while dirty is true; stoppedEvent is the change signal.
    /// </summary>
    internal sealed class ExecuteCommandE : ICommand
    {
        void ICommand.Execute(object parameter) =>
            Command.Reset();
        bool ICommand.CanExecute(object parameter) =>
            Command.dirty;
        event EventHandler ICommand.CanExecuteChanged {
            add => Command.stoppedEvent.Publish.AddHandler(value);
            remove => Command.stoppedEvent.Publish.RemoveHandler(value);
        }
        public ActivationScope Command;
    }
    /// <summary>
    /// Function of unit that does nothing and returns unit; one shared Instance serves every
    /// caller.
    /// </summary>
    internal sealed class CursorFactory : FSharpFunc<Unit, Unit>
    {
        [DebuggerNonUserCode]
        internal CursorFactory()
        {
        }
        public override Unit Invoke(Unit unit) =>
            null;
        internal static readonly CursorFactory Instance = new CursorFactory();
    }
    /// <summary>
    /// Re-registers a Binding with the EditorView when its wrapper raises an event. The sender must
    /// unbox to an ElementWrapper. Open tracking is refreshed for every Binding, and close tracking
    /// only when the entry supports closing.
    /// </summary>
    internal sealed class EntryEventHandler(EditorView owner)
    {
        internal void HandleEntryEvent(object sender, EventArgs args)
        {
            ElementWrapper wrapper = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ElementWrapper>(sender);
            object element = wrapper.Element();
            // Any element that is not a Binding leaves the view untouched.
            if (element is Binding binding) {
                // Untracking and then tracking again resets the binding's open registration on
                // each event, rather than only adding to it.
                Owner.UntrackOpen(binding);
                Owner.TrackOpen(binding);
                // SupportsClose is checked on the element read again from the wrapper. When it
                // returns false, close tracking is not touched at all.
                if (((EntryBase)wrapper.Element()).SupportsClose()) {
                    Owner.UntrackClose(binding);
                    Owner.TrackClose(binding);
                    return;
                }
                return;
            }
        }
        public EditorView Owner = owner;
    }
    internal static class EntryCommandHandler
    {
        /// <summary>
        /// Static handler. The sender must be an EntryHandle that is also an ElementAccessor. If
        /// its element is a Binding, the handle returned by that Binding's Handle() is invalidated,
        /// and this need not be the sender itself. Other elements are ignored.
        /// </summary>
        internal static void HandleEntryCommand(object sender, EventArgs args)
        {
            EntryHandle handle = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<EntryHandle>(sender);
            object element = ((ElementAccessor)handle).Element();
            if (element is Binding binding) {
                binding.Handle().Invalidate();
                return;
            }
        }
    }
    /// <summary>
    /// Add half of an F# event built from add, remove and create-handler functions: Invoke attaches
    /// the handler to the EventSource's changed handlers. UnsubscribeHandlerA is the matching
    /// remove half. The same delegate must go through both for removal to work.
    /// </summary>
    internal sealed class SubscribeHandlerA : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        [DebuggerNonUserCode]
        internal SubscribeHandlerA(EventSource owner)
        {
            Owner = owner;
        }
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Owner.AddChangedHandler(handler);
            return null;
        }
        public EventSource Owner;
    }
    internal sealed class UnsubscribeHandlerA : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        [DebuggerNonUserCode]
        internal UnsubscribeHandlerA(EventSource owner)
        {
            Owner = owner;
        }
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Owner.RemoveChangedHandler(handler);
            return null;
        }
        public EventSource Owner;
    }
    /// <summary>
    /// Turns a curried F# function, taking the sender and then the arguments, into a method that
    /// can serve as an EventHandler target.
    /// </summary>
    internal sealed class EventBridge(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
    {
        /// <summary>
        /// InvokeFast applies both arguments in one call, instead of first building a partial
        /// application for the sender.
        /// </summary>
        internal void Bridge(object sender, EventArgs args) =>
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler = handler;
    }
    /// <summary>
    /// Create-handler function paired with SubscribeHandlerA and UnsubscribeHandlerA. Each call
    /// wraps the function in a fresh EventBridge, so two calls with the same function give
    /// delegates that do not compare equal.
    /// </summary>
    internal sealed class EventBridgeFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode]
        internal EventBridgeFactory()
        {
        }
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler) =>
            new EventHandler<EventArgs>(new EventBridge(handler).Bridge);
        internal static readonly EventBridgeFactory Instance = new EventBridgeFactory();
    }
    /// <summary>
    /// Raises the view's updatedEvent with the sender taken from Owner.selfRef. CheckThis throws
    /// while that reference is still null, so raising the event before the view has set its self
    /// reference fails.
    /// </summary>
    internal sealed class RaiseStateEvent : FSharpFunc<EventArgs, Unit>
    {
        [DebuggerNonUserCode]
        internal RaiseStateEvent(EditorView owner)
        {
            Owner = owner;
        }
        public override Unit Invoke(EventArgs args)
        {
            Owner.updatedEvent.Trigger(LanguagePrimitives.IntrinsicFunctions.CheckThis<EditorView>(Owner.selfRef.contents), args);
            return null;
        }
        public EditorView Owner;
    }
    /// <summary>
    /// Add half over an EntryHandle's changed handlers; SubscribeHandlerC is its remove half, and
    /// EventBridgeFactoryTwo supplies the delegates. The pairs D/E, F/G and H/I repeat this pattern
    /// with the bridge factories Three, Four and Five.
    /// </summary>
    internal sealed class SubscribeHandlerB : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        [DebuggerNonUserCode]
        internal SubscribeHandlerB(EntryHandle owner)
        {
            Owner = owner;
        }
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Owner.AddChangedHandler(handler);
            return null;
        }
        public EntryHandle Owner;
    }
    internal sealed class SubscribeHandlerC : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        [DebuggerNonUserCode]
        internal SubscribeHandlerC(EntryHandle owner)
        {
            Owner = owner;
        }
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Owner.RemoveChangedHandler(handler);
            return null;
        }
        public EntryHandle Owner;
    }
    /// <summary>
    /// Behaves exactly like EventBridge: both arguments go to Handler in a single InvokeFast call.
    /// </summary>
    internal sealed class EventBridgeTwo(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
    {
        internal void BridgeTwo(object sender, EventArgs args) =>
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler = handler;
    }
    internal sealed class EventBridgeFactoryTwo : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode]
        internal EventBridgeFactoryTwo()
        {
        }
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler) =>
            new EventHandler<EventArgs>(new EventBridgeTwo(handler).BridgeTwo);
        internal static readonly EventBridgeFactoryTwo Instance = new EventBridgeFactoryTwo();
    }
    internal sealed partial class ReleaseSubscription(EditorView owner, EventHandler<EventArgs> handler, EventHandler<EventArgs> unhandler) : FSharpFunc<EventInfo, Unit>
    {
        /// <summary>
        /// Captures the view together with the add and remove delegates for one entry event, as a
        /// function from EventInfo to unit.
        /// </summary>
        public EditorView Owner = owner;
        public EventHandler<EventArgs> Handler = handler;
        public EventHandler<EventArgs> Unhandler = unhandler;
    }
    internal sealed class SubscribeHandlerD(EntryHandle owner) : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Owner.AddChangedHandler(handler);
            return null;
        }
        public EntryHandle Owner = owner;
    }
    internal sealed class SubscribeHandlerE(EntryHandle owner) : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Owner.RemoveChangedHandler(handler);
            return null;
        }
        public EntryHandle Owner = owner;
    }
    internal sealed class EventBridgeThree(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
    {
        internal void BridgeThree(object sender, EventArgs args) =>
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler = handler;
    }
    internal sealed class EventBridgeFactoryThree : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode]
        internal EventBridgeFactoryThree()
        {
        }
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler) =>
            new EventHandler<EventArgs>(new EventBridgeThree(handler).BridgeThree);
        internal static readonly EventBridgeFactoryThree Instance = new EventBridgeFactoryThree();
    }
    internal sealed partial class ReleaseSubscriptionTwo(EditorView owner, EventHandler<EventArgs> handler, EventHandler<EventArgs> unhandler) : FSharpFunc<EventInfo, Unit>
    {
        /// <summary>
        /// Same captured triple as ReleaseSubscription, here for the event wired through
        /// EventBridgeFactoryThree.
        /// </summary>
        public EditorView Owner = owner;
        public EventHandler<EventArgs> Handler = handler;
        public EventHandler<EventArgs> Unhandler = unhandler;
    }
    internal sealed class SubscribeHandlerF(EntryHandle owner) : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Owner.AddChangedHandler(handler);
            return null;
        }
        public EntryHandle Owner = owner;
    }
    internal sealed class SubscribeHandlerG(EntryHandle owner) : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Owner.RemoveChangedHandler(handler);
            return null;
        }
        public EntryHandle Owner = owner;
    }
    internal sealed class EventBridgeFour(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
    {
        internal void BridgeFour(object sender, EventArgs args) =>
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler = handler;
    }
    internal sealed class EventBridgeFactoryFour : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode]
        internal EventBridgeFactoryFour()
        {
        }
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler) =>
            new EventHandler<EventArgs>(new EventBridgeFour(handler).BridgeFour);
        internal static readonly EventBridgeFactoryFour Instance = new EventBridgeFactoryFour();
    }
    internal sealed partial class ReleaseSubscriptionTwoB(EditorView owner, EventHandler<EventArgs> handler, EventHandler<EventArgs> unhandler) : FSharpFunc<EventInfo, Unit>
    {
        public EditorView Owner = owner;
        public EventHandler<EventArgs> Handler = handler;
        public EventHandler<EventArgs> Unhandler = unhandler;
    }
    internal sealed class SubscribeHandlerH(EntryHandle owner) : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Owner.AddChangedHandler(handler);
            return null;
        }
        public EntryHandle Owner = owner;
    }
    internal sealed class SubscribeHandlerI(EntryHandle owner) : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Owner.RemoveChangedHandler(handler);
            return null;
        }
        public EntryHandle Owner = owner;
    }
    internal sealed class EventBridgeFive(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
    {
        internal void BridgeFive(object sender, EventArgs args) =>
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler = handler;
    }
    internal sealed class EventBridgeFactoryFive : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode]
        internal EventBridgeFactoryFive()
        {
        }
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler) =>
            new EventHandler<EventArgs>(new EventBridgeFive(handler).BridgeFive);
        internal static readonly EventBridgeFactoryFive Instance = new EventBridgeFactoryFive();
    }
    internal sealed partial class ReleaseSubscriptionThree(EditorView owner, EventHandler<EventArgs> handler, EventHandler<EventArgs> unhandler) : FSharpFunc<EventInfo, Unit>
    {
        public EditorView Owner = owner;
        public EventHandler<EventArgs> Handler = handler;
        public EventHandler<EventArgs> Unhandler = unhandler;
    }
    internal sealed partial class DetachOwner(EditorView owner) : FSharpFunc<EventInfo, Unit>
    {
        /// <summary>
        /// Function of EventInfo whose only captured value is the EditorView; AttachOwner below
        /// holds the same single field.
        /// </summary>
        public EditorView Owner = owner;
    }
    internal sealed partial class AttachOwner(EditorView owner) : FSharpFunc<EventInfo, Unit>
    {
        public EditorView Owner = owner;
    }
    /// <summary>
    /// Builds the ParentDescriptor from the four entry holders, the host and the view. LazyJ.Value
    /// forces only the outer Lazy, which yields the inner Lazy of the view without creating the
    /// view, and that inner Lazy is passed wrapped in Some. This is what lets the descriptor exist
    /// before the EditorView that later receives it.
    /// </summary>
    internal sealed class CreateDescriptor(Holder<EntryHandle> owner, Holder<EntryHandle> owner2, Holder<EntryHandle> owner3, Holder<EntryHandle> owner4, OwnerTarget host, Lazy<Lazy<CenteringView>> lazyJ) : FSharpFunc<Unit, ParentDescriptor>
    {
        public override ParentDescriptor Invoke(Unit unit) =>
            new ParentDescriptor(FSharpOption<Lazy<CenteringView>>.Some(LazyJ.Value), Owner, Owner2, Owner3, Owner4, Host);
        public Holder<EntryHandle> Owner = owner;
        public Holder<EntryHandle> Owner2 = owner2;
        public Holder<EntryHandle> Owner3 = owner3;
        public Holder<EntryHandle> Owner4 = owner4;
        public OwnerTarget Host = host;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<CenteringView>> LazyJ = lazyJ;
    }
    internal sealed class LazyDescriptorFactory(Holder<EntryHandle> owner, Holder<EntryHandle> owner2, Holder<EntryHandle> owner3, Holder<EntryHandle> owner4, OwnerTarget host, Lazy<Lazy<CenteringView>> lazyJ) : FSharpFunc<Unit, Lazy<ParentDescriptor>>
    {
        /// <summary>
        /// Each Invoke returns a new Lazy around a new CreateDescriptor, so one descriptor is
        /// shared only as long as callers keep and reuse the returned Lazy.
        /// </summary>
        public override Lazy<ParentDescriptor> Invoke(Unit unit) =>
            LazyExtensions.Create<ParentDescriptor>(new CreateDescriptor(Owner, Owner2, Owner3, Owner4, Host, LazyJ));
        public Holder<EntryHandle> Owner = owner;
        public Holder<EntryHandle> Owner2 = owner2;
        public Holder<EntryHandle> Owner3 = owner3;
        public Holder<EntryHandle> Owner4 = owner4;
        public OwnerTarget Host = host;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<CenteringView>> LazyJ = lazyJ;
    }
    /// <summary>
    /// Creates the content canvas with a fully built descriptor, both Lazy levels forced, but only
    /// the unforced inner Lazy of the view. Forcing the view here would loop, because CreateJValue
    /// forces this canvas while it builds the view.
    /// </summary>
    internal sealed class CreateKValue(Lazy<Lazy<ParentDescriptor>> lazyD, Lazy<Lazy<CenteringView>> lazyJ) : FSharpFunc<Unit, ContentCanvas>
    {
        public override ContentCanvas Invoke(Unit unit) =>
            new ContentCanvas(LazyD.Value.Value, LazyJ.Value);
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<ParentDescriptor>> LazyD = lazyD;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<CenteringView>> LazyJ = lazyJ;
    }
    internal sealed class LazyKFactory(Lazy<Lazy<ParentDescriptor>> lazyD, Lazy<Lazy<CenteringView>> lazyJ) : FSharpFunc<Unit, Lazy<ContentCanvas>>
    {
        /// <summary>
        /// Wraps CreateKValue in a new Lazy on each call, following the same pattern as
        /// LazyDescriptorFactory.
        /// </summary>
        public override Lazy<ContentCanvas> Invoke(Unit unit) =>
            LazyExtensions.Create<ContentCanvas>(new CreateKValue(LazyD, LazyJ));
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<ParentDescriptor>> LazyD = lazyD;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<CenteringView>> LazyJ = lazyJ;
    }
    /// <summary>
    /// Mirrors CreateKValue for the overlay canvas: the descriptor is forced, and the view is left
    /// as a Lazy.
    /// </summary>
    internal sealed class CreateKOther(Lazy<Lazy<ParentDescriptor>> lazyD, Lazy<Lazy<CenteringView>> lazyJ) : FSharpFunc<Unit, OverlayCanvas>
    {
        public override OverlayCanvas Invoke(Unit unit) =>
            new OverlayCanvas(LazyD.Value.Value, LazyJ.Value);
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<ParentDescriptor>> LazyD = lazyD;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<CenteringView>> LazyJ = lazyJ;
    }
    internal sealed class LazyKOtherFactory(Lazy<Lazy<ParentDescriptor>> lazyD, Lazy<Lazy<CenteringView>> lazyJ) : FSharpFunc<Unit, Lazy<OverlayCanvas>>
    {
        public override Lazy<OverlayCanvas> Invoke(Unit unit) =>
            LazyExtensions.Create<OverlayCanvas>(new CreateKOther(LazyD, LazyJ));
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<ParentDescriptor>> LazyD = lazyD;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<CenteringView>> LazyJ = lazyJ;
    }
    /// <summary>
    /// Creates the EditorView, returned as its base CenteringView, after forcing the descriptor,
    /// the content canvas and the overlay canvas in that order. Each of those reads LazyJ.Value,
    /// which only produces the inner Lazy whose value this call is computing, so no cycle arises.
    /// Because Lazy caches its value, both canvases and the view receive the same descriptor
    /// instance.
    /// </summary>
    internal sealed class CreateJValue(EventSource owner, Lazy<Lazy<ParentDescriptor>> lazyD, Lazy<Lazy<ContentCanvas>> lazyK, Lazy<Lazy<OverlayCanvas>> lazyKOther) : FSharpFunc<Unit, CenteringView>
    {
        public override CenteringView Invoke(Unit unit) =>
            new EditorView(LazyD.Value.Value, LazyK.Value.Value, LazyKOther.Value.Value, Owner);
        public EventSource Owner = owner;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<ParentDescriptor>> LazyD = lazyD;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<ContentCanvas>> LazyK = lazyK;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<OverlayCanvas>> LazyKOther = lazyKOther;
    }
    internal sealed class LazyJFactory(EventSource owner, Lazy<Lazy<ParentDescriptor>> lazyD, Lazy<Lazy<ContentCanvas>> lazyK, Lazy<Lazy<OverlayCanvas>> lazyKOther) : FSharpFunc<Unit, Lazy<CenteringView>>
    {
        /// <summary>
        /// Yields the inner Lazy of the view. Forcing that Lazy runs CreateJValue and with it the
        /// whole construction chain described above.
        /// </summary>
        public override Lazy<CenteringView> Invoke(Unit unit) =>
            LazyExtensions.Create<CenteringView>(new CreateJValue(Owner, LazyD, LazyK, LazyKOther));
        public EventSource Owner = owner;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<ParentDescriptor>> LazyD = lazyD;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<ContentCanvas>> LazyK = lazyK;
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Lazy<Lazy<OverlayCanvas>> LazyKOther = lazyKOther;
    }
    [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Generation;
}
