/*
 * Connects a CenteringView's overlay to the elements in its workflow's stores for pointer and key
 * input. AttachInput creates ref cells for the selected element, the pending element, the hit
 * flags and whether the pointer is inside. Every handler it builds gets these same cells, so a
 * press, a move and a release all see one shared state. It hooks each stored entry's element,
 * subscribes to the store's add, remove, replace and clear notifications and to the overlay's
 * pointer and key events, and each pointer handler forwards to the optional next handler after its
 * own work. Hit tests walk one store at a time and pick the topmost bound element, and
 * DetachInteraction unhooks the elements and the store subscriptions.
 */
using System;
using System.Collections.Generic;

using Avalonia.Input;
using Avalonia.Interactivity;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

using Documents;
using Editing;
using Handles;
using CanvasEntries;

namespace Interaction;

public static partial class InteractionHandlers
{
    /// <summary>
    /// Routes the pointer and key input of the view's overlay to the elements of its workflow and
    /// then to the next handler. The element under the pointer is found in the first layer, then
    /// in the second, then in the third.
    /// </summary>
    internal static IDisposable AttachInput(CenteringView view, FSharpOption<PointerHandler> next)
    {
        // Each handler built below receives these same cell objects, so a change made by one
        // handler is seen by all of them. selection starts as None and the flags start false.
        ParentDescriptor context = view.Workflow;
        OverlayCanvas overlay = view.Overlay;
        FSharpRef<FSharpOption<Binding>> selection = new FSharpRef<FSharpOption<Binding>>(null);
        // HandleClick and HandleDoubleClick read pendingSelection as the element under the
        // pointer; None means empty space.
        FSharpRef<FSharpOption<Binding>> pendingSelection = new FSharpRef<FSharpOption<Binding>>(null);
        FSharpRef<bool> found = new FSharpRef<bool>(false);
        FSharpRef<bool> overElement = new FSharpRef<bool>(false);
        FSharpRef<bool> overOther = new FSharpRef<bool>(false);
        FSharpRef<bool> isActive = new FSharpRef<bool>(false);

        // Built once and kept, because DetachElementHandlers must remove these same delegate
        // instances from each element; new listener objects would not match them.
        EventHandler<EventArgs> highlightHandler = new ElementSelectionListener(selection).OnElementSelected;
        EventHandler<EventArgs> captureHandler = ElementEventRelay.OnElementEvent;
        EventHandler<EventArgs> cursorHandler = new ElementHoverListener(overlay, selection).OnElementHovered;

        // Entries already in the store are hooked now; later entries arrive through the Added
        // subscription below.
        IStore store = context.Store();
        foreach (EntryHandle handle in store.Entries)
        {
            UpdatePointerHandlers(highlightHandler, captureHandler, cursorHandler, selection, handle);
        }

        InputSubscription enterSubscription = new InputSubscription(store.Added, new PointerStateUpdater(selection, highlightHandler, captureHandler, cursorHandler).UpdateState);
        InputSubscription exitSubscription = new InputSubscription(store.Removed, new PointerSessionState(overlay, selection, pendingSelection, isActive, highlightHandler, captureHandler, cursorHandler).UpdateSession);
        // Replaced goes to a no-op sink, so replacing an entry changes no hooks here.
        InputSubscription moveSubscription = new InputSubscription(store.Replaced, EmptyEventSink.NoOp);
        InputSubscription selectionSubscription = new InputSubscription(store.Cleared, PointerReleaseHandler.ReleaseAll);

        // RuntimeHelpers.CreateEvent turns the overlay's add and remove pair into an observable;
        // disposing the subscription takes the handler off the overlay again.
        IDisposable entered = CommonExtensions.SubscribeToObservable(
            RuntimeHelpers.CreateEvent<EventHandler<PointerEventArgs>, PointerEventArgs>(new PointerEnteredAttacher(overlay), new PointerEnteredDetacher(overlay), PointerEnteredFactory.Instance),
            new PointerEnteredInputHandler(next, overlay, selection, found, overElement, overOther, isActive));
        IDisposable exited = CommonExtensions.SubscribeToObservable(
            RuntimeHelpers.CreateEvent<EventHandler<PointerEventArgs>, PointerEventArgs>(new PointerExitedAttacher(overlay), new PointerExitedDetacher(overlay), PointerExitedFactory.Instance),
            new PointerExitedInputHandler(next, overlay, selection, found, overElement, overOther, isActive));
        // Moves, presses and releases also get the workflow and an element action, and each of the
        // three gets a different action.
        IDisposable moved = CommonExtensions.SubscribeToObservable(
            RuntimeHelpers.CreateEvent<EventHandler<PointerEventArgs>, PointerEventArgs>(new PointerMovedAttacher(overlay), new PointerMovedDetacher(overlay), PointerMovedFactory.Instance),
            new PointerMovedInputHandler(next, context, overlay, selection, pendingSelection, found, overElement, overOther, isActive, ElementInputRemover.Instance));
        IDisposable pressed = CommonExtensions.SubscribeToObservable(
            RuntimeHelpers.CreateEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs>(new PointerPressedAttacher(overlay), new PointerPressedDetacher(overlay), PointerPressedFactory.Instance),
            new PointerPressedInputHandler(next, context, overlay, selection, pendingSelection, found, overElement, overOther, isActive, ElementInputApplier.Instance));
        IDisposable released = CommonExtensions.SubscribeToObservable(
            RuntimeHelpers.CreateEvent<EventHandler<PointerReleasedEventArgs>, PointerReleasedEventArgs>(new PointerReleasedAttacher(overlay), new PointerReleasedDetacher(overlay), PointerReleasedFactory.Instance),
            new PointerReleasedInputHandler(next, context, overlay, selection, pendingSelection, found, overElement, overOther, isActive, ElementInputUpdater.Instance));
        // The key handlers get only the next handler, the overlay and the selection, not the
        // hit-test cells.
        KeyDownInputHandler keyDown = new KeyDownInputHandler(next, overlay, selection);
        KeyUpInputHandler keyUp = new KeyUpInputHandler(next, overlay, selection);
        // Registered for both tunnel and bubble, the handler can run in both phases of one routed
        // key event, so a single key press may reach keyDown twice.
        IDisposable keyDowns = overlay.AddDisposableHandler(InputElement.KeyDownEvent, (sender, e) => keyDown.Invoke(e), RoutingStrategies.Tunnel | RoutingStrategies.Bubble);
        IDisposable keyUps = overlay.AddDisposableHandler(InputElement.KeyUpEvent, (sender, e) => keyUp.Invoke(e), RoutingStrategies.Tunnel | RoutingStrategies.Bubble);

        // The session takes its arguments by position, not by name. The three element handlers go
        // into the Pointer...Handler slots, pressed goes to selectionDisposable, released goes to
        // cursorDisposable, and the key subscriptions go to captureDisposable and
        // activationDisposable.
        return new InteractionSession(context, overlay, selection, pendingSelection, isActive, highlightHandler, captureHandler, cursorHandler,
            enterSubscription, exitSubscription, moveSubscription, selectionSubscription,
            entered, exited, moved, pressed, released, keyDowns, keyUps);
    }

    /// <summary>
    /// Unhooks the elements of the first layer and releases the element under the pointer.
    /// </summary>
    internal static void DetachInteraction(ParentDescriptor context, OverlayCanvas overlay, EventHandler<EventArgs> highlightHandler, EventHandler<EventArgs> captureHandler, EventHandler<EventArgs> cursorHandler, InputSubscription enterSubscription, InputSubscription exitSubscription, InputSubscription moveSubscription, InputSubscription selectionSubscription, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> isActive, FSharpOption<PointerBase> args)
    {
        // Store notifications stop first, so no entry is hooked or unhooked while the current
        // entries are walked.
        enterSubscription.Dispose();
        exitSubscription.Dispose();
        moveSubscription.Dispose();
        selectionSubscription.Dispose();
        foreach (EntryHandle handle in context.Store().Entries)
        {
            DetachElementHandlers(highlightHandler, captureHandler, cursorHandler, handle);
        }

        // The element under the pointer is released with the given args, which may be None.
        // pendingSelection is cleared afterwards so no later click sees a stale element.
        ReleaseElement(overlay, selection, isActive, args);
        pendingSelection.contents = null;
    }

    internal static void HandleEntered(FSharpOption<PointerHandler> next, OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> overOther, FSharpRef<bool> isActive, PointerBase args)
    {
        // isActive turns true on every entry, before and regardless of forwarding; a null next is
        // F# None, and nothing is forwarded.
        isActive.contents = true;
        if (next != null)
        {
            next.Value.PointerEnter(args);
        }
    }

    /// <summary>
    /// The element under the pointer is released while isActive still holds, so it gets
    /// PointerLeave.
    /// </summary>
    internal static void HandleExited(FSharpOption<PointerHandler> next, OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> overOther, FSharpRef<bool> isActive, PointerBase args)
    {
        // An element that holds the capture stays selected when the pointer leaves, so a drag can
        // go on outside the overlay; otherwise the selection is released with these args.
        if (selection.contents == null || selection.contents.Value.Wrapper().Capture == null)
        {
            ReleaseElement(overlay, selection, isActive, FSharpOption<PointerBase>.Some(args));
        }

        isActive.contents = false;
        if (next != null)
        {
            next.Value.PointerLeave(args);
        }
    }

    internal static void HandlePressed(FSharpOption<PointerHandler> next, ParentDescriptor context, OverlayCanvas overlay, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> overOther, FSharpRef<bool> isActive, PointerState state)
    {
        // Focus moves to the overlay first so that the key handlers attached in AttachInput
        // receive the following key events.
        overlay.Focus();
        // The hit test and the element action run before the next handler sees the press.
        RunPointerPipelineSteps(context, overlay, selection, pendingSelection, found, overElement, overOther, isActive, state, action);
        if (next != null)
        {
            next.Value.PointerPress(state);
        }
    }

    /// <summary>
    /// While an element holds the capture, the moves go to it alone.
    /// </summary>
    internal static void HandleMoved(FSharpOption<PointerHandler> next, ParentDescriptor context, OverlayCanvas overlay, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> overOther, FSharpRef<bool> isActive, PointerState state)
    {
        // Both the selection and its wrapper's Capture are checked. A selection without capture
        // still goes through the hit test, so the element under the pointer can change.
        if (selection.contents != null && selection.contents.Value.Wrapper().Capture != null)
        {
            FSharpFunc<PointerState, Binding>.InvokeFast<Unit>(action, state, selection.contents.Value);
        }
        else
        {
            RunPointerPipelineSteps(context, overlay, selection, pendingSelection, found, overElement, overOther, isActive, state, action);
        }

        // The next handler gets every move, whichever branch ran.
        if (next != null)
        {
            next.Value.PointerMove(state);
        }
    }

    internal static void HandleReleased(FSharpOption<PointerHandler> next, ParentDescriptor context, OverlayCanvas overlay, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> overOther, FSharpRef<bool> isActive, PointerState state)
    {
        // During capture the release goes to the captured element even when the pointer is over
        // another one.
        if (selection.contents != null && selection.contents.Value.Wrapper().Capture != null)
        {
            FSharpFunc<PointerState, Binding>.InvokeFast<Unit>(action, state, selection.contents.Value);
        }
        else
        {
            RunPointerPipelineSteps(context, overlay, selection, pendingSelection, found, overElement, overOther, isActive, state, action);
        }

        if (next != null)
        {
            next.Value.PointerRelease(state);
        }
    }

    /// <summary>
    /// A click on no element clears the selection of the document.
    /// </summary>
    internal static void HandleClick(FSharpOption<PointerHandler> next, ParentDescriptor context, OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> overOther, FSharpRef<bool> isActive, PointerState state)
    {
        // The selection is cleared only when a document exists, the press hit no element, and
        // Shift is up; a Shift-click on empty space keeps the selection. next is not called from
        // here.
        FSharpOption<Document> document = context.Document();
        if (document != null && pendingSelection.contents == null && !state.ShiftPressed)
        {
            document.Value.Selection().Clear();
        }
    }

    /// <summary>
    /// A double click opens the element under the pointer.
    /// </summary>
    internal static void HandleDoubleClick(FSharpOption<PointerHandler> next, ParentDescriptor context, OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> overOther, FSharpRef<bool> isActive, PointerState state)
    {
        // Only an EntryBase with a document opens; another Binding kind or None does nothing and
        // leaves the event unhandled.
        EntryBase entry = pendingSelection.contents == null ? null : pendingSelection.contents.Value as EntryBase;
        if (entry != null && entry.Document() != null)
        {
            entry.Document().Value.OpenEntries().Add(entry);
            // Marking the event handled keeps routed handlers further along from acting on the
            // same double click.
            state.eventArgs.Handled = true;
        }
    }

    internal static void RunSecondaryPointerPipeline(ParentDescriptor workflow, OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> hit, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> isActive, PointerState state, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action)
    {
        // Walks the secondary store; a bound hit there sets overElement.
        NodeEnumerator nodes = new NodeEnumerator(workflow.secondary.Store().GetEnumerator());
        VisitElements(overlay, state, action, selection, hit, found, overElement, isActive, nodes);
    }

    internal static void RunTertiaryPointerPipeline(ParentDescriptor workflow, OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> hit, FSharpRef<bool> found, FSharpRef<bool> overOther, FSharpRef<bool> isActive, PointerState state, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action)
    {
        // Same walk over the tertiary store, but overOther is passed in the overElement slot, so a
        // hit here sets overOther instead.
        NodeEnumerator nodes = new NodeEnumerator(workflow.tertiary.Store().GetEnumerator());
        VisitElements(overlay, state, action, selection, hit, found, overOther, isActive, nodes);
    }

    /// <summary>
    /// Finds the topmost bound element under the pointer: the highest z-index, and among equal
    /// ones the last. That element becomes the selection and gets the action.
    /// </summary>
    internal static void VisitElements(OverlayCanvas overlay, PointerState state, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> hit, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> isActive, NodeEnumerator nodes)
    {
        // The pointer position is read once and every node is visited; the loop never exits early.
        double x = state.PointX;
        double y = state.PointY;
        EntryHandle top = null;
        while (nodes.MoveNext())
        {
            EntryHandle handle = nodes.Current;
            if (handle.Contains(x, y))
            {
                // found turns true for any handle containing the point, bound or not, and is never
                // reset here.
                found.contents = true;
                // Ties go to the later handle because of >=. Example: handles with z-index 2, 5
                // and 5 all contain the point, in that order; top becomes the first handle, then
                // the second, then the third.
                if (handle.Element() is Binding && (top == null || handle.ZIndex() >= top.ZIndex()))
                {
                    top = handle;
                }
            }
        }

        // With no bound element under the pointer, hit, overElement and selection keep their
        // previous values.
        if (top == null)
        {
            return;
        }

        Binding element = (Binding)top.Element();
        // hit and overElement are set before HandlePointerOnElement runs with the chosen element
        // and the action.
        hit.contents = FSharpOption<Binding>.Some(element);
        overElement.contents = true;
        HandlePointerOnElement(overlay, selection, isActive, state, element, action);
    }

    /// <summary>
    /// Hooks a new model's element: its highlight, capture and cursor changes reach the session.
    /// </summary>
    internal static void UpdatePointerHandlers(EventHandler<EventArgs> highlightHandler, EventHandler<EventArgs> captureHandler, EventHandler<EventArgs> cursorHandler, FSharpRef<FSharpOption<Binding>> selection, object payload)
    {
        // Payloads that are not an EntryHandle, or whose element is not a Binding, are skipped.
        Binding element = ElementOf(payload);
        if (element == null)
        {
            return;
        }

        ElementWrapper wrapper = element.Wrapper();
        // Each of the three handlers is added to its own event on the element's wrapper, through
        // an attach and detach pair built just for this AddHandler call.
        RuntimeHelpers.CreateEvent<EventHandler<EventArgs>, EventArgs>(new SourceAttachHandler(wrapper), new SourceDetachHandler(wrapper), SourceEventForwarderFactory.Instance).AddHandler(highlightHandler);
        RuntimeHelpers.CreateEvent<EventHandler<EventArgs>, EventArgs>(new SecondarySourceAttachHandler(wrapper), new SecondarySourceDetachHandler(wrapper), SecondarySourceEventFactory.Instance).AddHandler(captureHandler);
        RuntimeHelpers.CreateEvent<EventHandler<EventArgs>, EventArgs>(new TertiarySourceAttachHandler(wrapper), new TertiarySourceDetachHandler(wrapper), TertiarySourceEventFactory.Instance).AddHandler(cursorHandler);
    }

    /// <summary>
    /// Unhooks a removed model's element and releases it when it was under the pointer.
    /// </summary>
    internal static void UpdateSessionHandlers(OverlayCanvas overlay, EventHandler<EventArgs> highlightHandler, EventHandler<EventArgs> captureHandler, EventHandler<EventArgs> cursorHandler, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> isActive, object payload)
    {
        Binding element = ElementOf(payload);
        if (element == null)
        {
            return;
        }

        DetachElementHandlers(highlightHandler, captureHandler, cursorHandler, payload);
        // The comparison uses F# generic equality, which goes through the type's Equals. A match
        // releases the selection with no pointer args (None).
        if (selection.contents != null && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Binding>(selection.contents.Value, element))
        {
            ReleaseElement(overlay, selection, isActive, null);
        }

        // A removed element must not stay pending, or a later double click would open it.
        if (pendingSelection.contents != null && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Binding>(pendingSelection.contents.Value, element))
        {
            pendingSelection.contents = null;
        }
    }

    /// <summary>
    /// A model taken out of the canvas loses its highlight and its press.
    /// </summary>
    internal static void ReleasePayload(object payload)
    {
        // Both flags are turned off on the wrapper; no selection cell is touched here.
        Binding element = ElementOf(payload);
        if (element != null)
        {
            element.Wrapper().SetHighlighted(false);
            element.Wrapper().SetPressed(false);
        }
    }

    internal static FSharpFunc<Binding, Unit> CreatePointerSelector(OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<bool> isActive, PointerBase args)
    {
        // Captures the overlay, the selection cell, the isActive cell and the pointer args in a
        // function that is later applied to one Binding.
        return new ElementSelectionHandler(overlay, selection, isActive, args);
    }

    internal static FSharpFunc<Binding, Unit> CreateAttachHandler(ParentDescriptor owner, PointerBase args)
    {
        // Captures only the owner workflow and the args; the detach factory below has the same
        // shape.
        return new ElementAttachHandler(owner, args);
    }

    internal static FSharpFunc<Binding, Unit> CreateDetachHandler(ParentDescriptor owner, PointerBase args)
    {
        return new ElementDetachHandler(owner, args);
    }

    /// <summary>
    /// A palette choice makes its prototype as soon as the pointer enters.
    /// </summary>
    internal static void EnterPointer(FSharpOption<PointerHandler> next, FSharpFunc<PointerBase, Unit> start, PointerBase args)
    {
        // An event that is already handled does not start a prototype, but it is still forwarded.
        if (!args.eventArgs.Handled)
        {
            start.Invoke(args);
        }

        if (next != null)
        {
            next.Value.PointerEnter(args);
        }
    }

    /// <summary>
    /// The prototype is discarded when the pointer leaves the canvas.
    /// </summary>
    internal static void LeavePointer(FSharpOption<PointerHandler> next, FSharpFunc<FSharpOption<PointerBase>, Unit> cancel, PointerBase args)
    {
        // Cancel runs on every leave, handled or not, with the args wrapped as Some.
        cancel.Invoke(FSharpOption<PointerBase>.Some(args));
        if (next != null)
        {
            next.Value.PointerLeave(args);
        }
    }

    internal static void DetachElementHandlers(EventHandler<EventArgs> highlightHandler, EventHandler<EventArgs> captureHandler, EventHandler<EventArgs> cursorHandler, object payload)
    {
        // Uses the same filter as UpdatePointerHandlers: non-entries and non-Binding elements are
        // skipped.
        Binding element = ElementOf(payload);
        if (element == null)
        {
            return;
        }

        ElementWrapper wrapper = element.Wrapper();
        // RemoveHandler takes off the delegates passed in, which are the instances that
        // AttachInput keeps.
        RuntimeHelpers.CreateEvent<EventHandler<EventArgs>, EventArgs>(new QuaternarySourceAttachHandler(wrapper), new QuaternarySourceDetachHandler(wrapper), QuaternarySourceEventFactory.Instance).RemoveHandler(highlightHandler);
        RuntimeHelpers.CreateEvent<EventHandler<EventArgs>, EventArgs>(new QuinarySourceAttachHandler(wrapper), new QuinarySourceDetachHandler(wrapper), QuinarySourceEventFactory.Instance).RemoveHandler(captureHandler);
        RuntimeHelpers.CreateEvent<EventHandler<EventArgs>, EventArgs>(new SenarySourceAttachHandler(wrapper), new SenarySourceDetachHandler(wrapper), SenarySourceEventFactory.Instance).RemoveHandler(cursorHandler);
    }

    internal static Binding ElementOf(object payload)
    {
        // Returns null rather than throwing when payload is not an EntryHandle or its element is
        // not a Binding; every caller here checks for null.
        EntryHandle handle = payload as EntryHandle;
        return handle == null ? null : handle.Element() as Binding;
    }

    internal sealed partial class PrototypeController
    {
        /// <summary>
        /// Fields take the parameters in order but under other names. For example, holder goes to
        /// ApplyInputPress, next to Handlers, startPrototype to OnPointer, cancelPrototype to
        /// OnPointerOptional, clearState to OnPointerSelect and releaseState to ApplyInputRelease.
        /// </summary>
        internal PrototypeController(SelectionHolder holder, FSharpOption<PointerHandler> next, ParentDescriptor workflow, FSharpRef<FSharpOption<Binding>> selection, FSharpFunc<PointerBase, Unit> startPrototype, FSharpFunc<FSharpOption<PointerBase>, Unit> cancelPrototype, FSharpFunc<PointerBase, FSharpFunc<Binding, Unit>> clearState, FSharpFunc<PointerBase, FSharpFunc<Binding, Unit>> releaseState, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> startInput, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> endInput, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> refreshInput)
        {
            ApplyInputPress = holder;
            Handlers = next;
            Context = workflow;
            Selection = selection;
            OnPointer = startPrototype;
            OnPointerOptional = cancelPrototype;
            OnPointerSelect = clearState;
            ApplyInputRelease = releaseState;
            PressedAction = startInput;
            MovedAction = endInput;
            ReleasedAction = refreshInput;
        }
    }

    internal sealed partial class CursorSession
    {
        /// <summary>
        /// Keeps one handler and one subscription together with the SelectionHolder they serve.
        /// </summary>
        internal CursorSession(SelectionHolder host, EventHandler<EventArgs> handler, IDisposable disposable)
        {
            Host = host;
            Handler = handler;
            Disposable = disposable;
        }
    }

    internal sealed partial class InteractionSession
    {
        /// <summary>
        /// Only stores its arguments. Since many of the nineteen parameters share a type, the order
        /// in AttachInput's call must match this list exactly.
        /// </summary>
        internal InteractionSession(ParentDescriptor context, OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> isActive, EventHandler<EventArgs> pointerEnterHandler, EventHandler<EventArgs> pointerExitHandler, EventHandler<EventArgs> pointerMoveHandler, InputSubscription enterSubscription, InputSubscription exitSubscription, InputSubscription moveSubscription, InputSubscription selectionSubscription, IDisposable enterDisposable, IDisposable exitDisposable, IDisposable moveDisposable, IDisposable selectionDisposable, IDisposable cursorDisposable, IDisposable captureDisposable, IDisposable activationDisposable)
        {
            Context = context;
            Element = element;
            Selection = selection;
            PendingSelection = pendingSelection;
            IsActive = isActive;
            PointerEnterHandler = pointerEnterHandler;
            PointerExitHandler = pointerExitHandler;
            PointerMoveHandler = pointerMoveHandler;
            EnterSubscription = enterSubscription;
            ExitSubscription = exitSubscription;
            MoveSubscription = moveSubscription;
            SelectionSubscription = selectionSubscription;
            EnterDisposable = enterDisposable;
            ExitDisposable = exitDisposable;
            MoveDisposable = moveDisposable;
            SelectionDisposable = selectionDisposable;
            CursorDisposable = cursorDisposable;
            CaptureDisposable = captureDisposable;
            ActivationDisposable = activationDisposable;
        }
    }
}
