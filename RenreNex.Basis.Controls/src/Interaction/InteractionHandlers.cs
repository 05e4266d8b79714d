/*
 * Connects a diagram overlay's pointer and key input to one selected element, and to prototype
 * entries created from pointer input and later committed or rolled back. BeginInteraction builds
 * handler objects that all share one mutable cell holding an optional Binding; the element in that
 * cell receives forwarded input, and its cursor is copied to the overlay. Each routed pointer
 * callback first runs the prototype starter, then forwards to the selected entry, marks the event
 * handled while a selection exists, and always passes it on to the optional next handler. Small
 * adapter classes turn .NET events into function values and back.
 */
using System;
using System.Collections.Generic;

using Avalonia.Input;
using Microsoft.FSharp.Core;

using Documents;
using Editing;
using Handles;
using CanvasEntries;

namespace Interaction;

/// <summary>
/// Pointer and keyboard interaction of the diagram overlay with the elements and their prototypes.
/// </summary>
public static partial class InteractionHandlers
{
    /// <summary>
    /// Bind the interaction handlers to the provided view.
    /// </summary>
    /// <param name="holder">The holder of the chosen workspace.</param>
    /// <param name="view">The view.</param>
    /// <param name="next">The next pointer handler.</param>
    public static IDisposable BeginInteraction(SelectionHolder holder, CenteringView view, FSharpOption<PointerHandler> next)
    {
        // The workflow supplies the document and the entry store. The overlay is the control whose
        // Cursor these handlers set.
        ParentDescriptor workflow = view.Workflow;
        OverlayCanvas overlay = view.Overlay;
        // This is the single selection cell shared by every handler built below. A write by one of
        // them, such as the starter storing a new prototype, is seen by all the others. Empty
        // contents (null, the F# None) means nothing is selected.
        FSharpRef<FSharpOption<Binding>> selection = new FSharpRef<FSharpOption<Binding>>(null);

        // These start as null because the lazily built completion and disable handlers need them.
        // They are assigned further down, before the Lazy values are forced.
        FSharpFunc<Unit, Unit> detachPrototype = null;
        FSharpFunc<FSharpOption<PointerBase>, Unit> cancelPrototype = null;

        // Each Lazy builds its delegate once, so attach and detach add and remove the very same
        // instance. A newly built delegate with a new target object would not match the one that
        // was added, and the removal would do nothing.
        Lazy<EventHandler<EventArgs>> completed = new Lazy<EventHandler<EventArgs>>(() => new PrototypeCompletionHandler(holder, selection, detachPrototype).OnPrototypeComplete);
        Lazy<EventHandler<EventArgs>> enabled = new Lazy<EventHandler<EventArgs>>(() => new PrototypeEnableHandler(selection).OnPrototypeEnable);
        Lazy<EventHandler<EventArgs>> disabled = new Lazy<EventHandler<EventArgs>>(() => new PrototypeDisableHandler(holder, selection, cancelPrototype).OnPrototypeDisable);
        Lazy<EventHandler<EventArgs>> cursorChanged = new Lazy<EventHandler<EventArgs>>(() => new CursorRefreshHandler(overlay, selection).OnCursorRefresh);

        // Position decides the event each handler is bound to: the first goes to the entry's
        // completed event, the second to enabled, the third to disabled and the fourth to the
        // wrapper's cursorChanged.
        FSharpFunc<Unit, Unit> attachPrototype = new PrototypeAttachAction(selection, completed, enabled, disabled, cursorChanged);
        detachPrototype = new PrototypeDetachAction(selection, completed, enabled, disabled, cursorChanged);
        // The starter runs at the start of every routed pointer callback and creates a prototype
        // only under the conditions checked in PrototypeStarter.
        FSharpFunc<PointerBase, Unit> startPrototype = new PrototypeStarter(holder, workflow, overlay, selection, attachPrototype);
        cancelPrototype = new PrototypeCancelHandler(overlay, selection, detachPrototype);

        _ = completed.Value;
        _ = enabled.Value;
        _ = disabled.Value;
        _ = cursorChanged.Value;

        // Five shared stateless actions, each forwarding one callback to the element's wrapper:
        // clearState to PointerOver, releaseState to PointerDrop, startInput to PointerPress,
        // endInput to PointerMove and refreshInput to PointerRelease.
        FSharpFunc<PointerBase, FSharpFunc<Binding, Unit>> clearState = ElementStateClearer.Instance;
        FSharpFunc<PointerBase, FSharpFunc<Binding, Unit>> releaseState = ElementStateReleaser.Instance;
        FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> startInput = ElementInputStarter.Instance;
        FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> endInput = ElementInputEnder.Instance;
        FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> refreshInput = ElementInputRefresher.Instance;

        PointerHandler controller = new PrototypeController(holder, next, workflow, selection, startPrototype, cancelPrototype, clearState, releaseState, startInput, endInput, refreshInput);

        // Whenever holder.selectedEvent fires, the prototype is cancelled with no pointer
        // arguments, so PointerLeave is not sent to it.
        EventHandler<EventArgs> onSelected = new PrototypeCallbackHandler(cancelPrototype).OnCallback;
        AddSourceHandler(holder, onSelected, null);

        // The controller sits in front of next. The returned session removes the selected-event
        // handler and disposes this input attachment together.
        IDisposable input = AttachInput(view, FSharpOption<PointerHandler>.Some(controller));
        return new CursorSession(holder, onSelected, input);
    }

    /// <summary>
    /// Keeps the selection cell in step with an element's state. A highlighted entry that belongs
    /// to a document becomes the selection, and the previous selection is unhighlighted. Otherwise
    /// the cell is cleared, but only when this element is the one it holds.
    /// </summary>
    internal static void SetSelectedElement(FSharpRef<FSharpOption<Binding>> selection, Binding element)
    {
        EntryBase entry = element as EntryBase;
        if (entry != null && element.Wrapper().IsHighlighted && entry.Document() != null)
        {
            // Returning here matters, because the next step would otherwise unhighlight the very
            // element just confirmed as selected.
            if (selection.contents != null && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Binding>(selection.contents.Value, element))
            {
                return;
            }

            if (selection.contents != null)
            {
                selection.contents.Value.Wrapper().SetHighlighted(false);
            }

            selection.contents = FSharpOption<Binding>.Some(element);
            return;
        }

        // A change on some other, unselected element leaves the selection untouched.
        if (selection.contents != null && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Binding>(selection.contents.Value, element))
        {
            selection.contents = null;
        }
    }

    /// <summary>
    /// Copies the element's cursor to the overlay only while that element is the selection. Cursor
    /// changes on any other element are ignored.
    /// </summary>
    internal static void ApplyElementCursor(OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, Binding element)
    {
        if (selection.contents != null && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Binding>(selection.contents.Value, element))
        {
            overlay.Cursor = element.Wrapper().Cursor;
        }
    }

    /// <summary>
    /// Refreshes the overlay cursor from the selected element. With nothing selected, the overlay
    /// cursor is left as it is.
    /// </summary>
    internal static void ApplyCurrentCursor(OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, Unit unit)
    {
        if (selection.contents == null)
        {
            return;
        }

        overlay.Cursor = selection.contents.Value.Wrapper().Cursor;
    }

    /// <summary>
    /// Drops the current selection. It sends PointerLeave when the pointer is active and arguments
    /// are given, clears the cell, resets highlight and pressed state, and finally clears the
    /// overlay cursor unless the event was already handled.
    /// </summary>
    internal static void ReleaseElement(OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<bool> isActive, FSharpOption<PointerBase> args)
    {
        if (selection.contents == null)
        {
            return;
        }

        Binding element = selection.contents.Value;
        // With args absent, for example from ReleaseElementIfMatch, no PointerLeave is sent even
        // while active.
        if (isActive.contents && args != null)
        {
            element.Wrapper().PointerLeave(args.Value);
        }

        // The cell is emptied before the highlight is reset. If SetSelectedElement is reached from
        // that highlight change, it therefore finds nothing left to clear.
        selection.contents = null;
        element.Wrapper().SetHighlighted(false);
        element.Wrapper().SetPressed(false);

        // A handled event keeps the cursor its handler chose. A release with no arguments always
        // clears the cursor.
        if (args != null && args.Value.eventArgs.Handled)
        {
            return;
        }

        overlay.Cursor = null;
    }

    /// <summary>
    /// Releases the element only if it is the selection and holds no pointer capture, so a
    /// capturing element stays selected while the pointer is outside it.
    /// </summary>
    internal static void ReleaseElementIfMatch(OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<bool> isActive, Binding element)
    {
        if (selection.contents != null
            && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Binding>(selection.contents.Value, element)
            && element.Wrapper().Capture == null)
        {
            ReleaseElement(overlay, selection, isActive, null);
        }
    }

    /// <summary>
    /// Applies both arguments at once: first the selector from PointerInputFactory makes the
    /// element the selection, then the action runs on it. If the action handled the event, the
    /// overlay cursor is re-read from the selection.
    /// </summary>
    internal static void HandlePointerOnElement(OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<bool> isActive, PointerState state, Binding element, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action)
    {
        if (state.eventArgs.Handled)
        {
            return;
        }

        FSharpFunc<PointerState, Binding>.InvokeFast<Unit>(new PointerInputFactory(overlay, selection, isActive), state, element);
        FSharpFunc<PointerState, Binding>.InvokeFast<Unit>(action, state, element);

        if (state.eventArgs.Handled)
        {
            ApplyCurrentCursor(overlay, selection, null);
        }
    }

    /// <summary>
    /// Visits every entry of the workflow's store with the given action through VisitElements. The
    /// shared result flags are written there, and nothing runs for an event already handled.
    /// </summary>
    internal static void RunPointerPipeline(ParentDescriptor workflow, OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> hit, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> isActive, PointerState state, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action)
    {
        if (state.eventArgs.Handled)
        {
            return;
        }

        IStore store = workflow.Store();
        NodeEnumerator nodes = new NodeEnumerator(((IEnumerable<EntryHandle>)store.Entries).GetEnumerator());
        VisitElements(overlay, state, action, selection, hit, found, overElement, isActive, nodes);
    }

    /// <summary>
    /// Runs up to three hit-test passes, then settles selection and cursor. For example, if pass
    /// one sets overElement, passes two and three are skipped and the selection is kept. The cursor
    /// is reset only if the event is unhandled and hit is empty.
    /// </summary>
    internal static void RunPointerPipelineSteps(ParentDescriptor workflow, OverlayCanvas overlay, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> hit, FSharpRef<bool> found, FSharpRef<bool> overElement, FSharpRef<bool> overOther, FSharpRef<bool> isActive, PointerState state, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action)
    {
        // The flags and hit are per-event results. They are reset here so the previous pointer
        // event cannot affect this one.
        found.contents = false;
        overElement.contents = false;
        overOther.contents = false;
        hit.contents = null;

        if (!state.eventArgs.Handled)
        {
            RunPointerPipeline(workflow, overlay, selection, hit, found, overElement, isActive, state, action);
        }

        // Later passes run only while the event is unhandled and no element has been found under
        // the pointer.
        if (!state.eventArgs.Handled && !overElement.contents)
        {
            RunSecondaryPointerPipeline(workflow, overlay, selection, hit, found, overElement, isActive, state, action);
        }

        if (!state.eventArgs.Handled && !overElement.contents)
        {
            // The third pass reports into overOther, not overElement. A hit there still prevents
            // the release below but does not stop the earlier checks.
            RunTertiaryPointerPipeline(workflow, overlay, selection, hit, found, overOther, isActive, state, action);
        }

        // Release runs even for handled events. It passes this state so PointerLeave can reach the
        // element being dropped.
        if (!overElement.contents && !overOther.contents)
        {
            ReleaseElement(overlay, selection, isActive, FSharpOption<PointerBase>.Some(state));
        }

        // Only an unhandled event that hit nothing resets the cursor. A handled event keeps
        // whatever cursor its handler set.
        if (!state.eventArgs.Handled && hit.contents == null)
        {
            overlay.Cursor = null;
        }
    }

    /// <summary>
    /// The next handler sees the key first. The selected element's wrapper gets it only if next
    /// left it unhandled and something is selected.
    /// </summary>
    internal static void ForwardKeyDown(FSharpOption<PointerHandler> next, FSharpRef<FSharpOption<Binding>> selection, KeyContext key)
    {
        if (next != null)
        {
            next.Value.KeyDown(key);
        }

        if (key.eventArgs.Handled || selection.contents == null)
        {
            return;
        }

        selection.contents.Value.Wrapper().KeyDown(key);
    }

    /// <summary>
    /// Same order as ForwardKeyDown, applied to key release.
    /// </summary>
    internal static void ForwardKeyUp(FSharpOption<PointerHandler> next, FSharpRef<FSharpOption<Binding>> selection, KeyContext key)
    {
        if (next != null)
        {
            next.Value.KeyUp(key);
        }

        if (key.eventArgs.Handled || selection.contents == null)
        {
            return;
        }

        selection.contents.Value.Wrapper().KeyUp(key);
    }

    /// <summary>
    /// The shared step for press, move and release. It runs the starter, which may create a
    /// prototype, then forwards to the selected entry. Which extra step runs depends on whether
    /// action is the same object as releasedAction (flush first) or movedAction (right-button check
    /// after).
    /// </summary>
    internal static void DispatchPointerEvent(SelectionHolder holder, ParentDescriptor workflow, FSharpFunc<PointerBase, Unit> start, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> movedAction, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> releasedAction, FSharpRef<FSharpOption<Binding>> selection, PointerState state, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action)
    {
        start.Invoke(state);

        FSharpOption<Binding> current = selection.contents;
        // Only entries receive routed pointer input. With no selection, or a selection that is not
        // an EntryBase, the method stops after the starter.
        if (current == null || !(current.Value is EntryBase))
        {
            return;
        }

        Binding element = current.Value;
        // Before an unhandled release reaches the entry, the workflow document's pending changes
        // are flushed, if there is a document.
        if (!state.eventArgs.Handled && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<object>(action, releasedAction))
        {
            FSharpOption<Document> document = workflow.Document();
            if (document != null)
            {
                document.Value.Changes().Flush();
            }
        }

        FSharpFunc<PointerState, Binding>.InvokeFast<Unit>(action, state, element);

        // After a move the entry left unhandled, a held right button clears the holder's
        // selection.
        if (!state.eventArgs.Handled && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<object>(action, movedAction))
        {
            Avalonia.Input.PointerPointProperties properties = state.pointerProperties.Value;
            if (properties.IsRightButtonPressed)
            {
                holder.Selection = null;
            }
        }
    }

    /// <summary>
    /// Runs the starter, then the action on the selected entry if it is an EntryBase. Unlike
    /// DispatchPointerEvent, there is no flush and no right-button check.
    /// </summary>
    internal static void InvokeOnPointer(FSharpFunc<PointerBase, Unit> start, FSharpRef<FSharpOption<Binding>> selection, PointerBase args, FSharpFunc<PointerBase, FSharpFunc<Binding, Unit>> action)
    {
        start.Invoke(args);

        FSharpOption<Binding> current = selection.contents;
        if (current != null && current.Value is EntryBase)
        {
            FSharpFunc<PointerBase, Binding>.InvokeFast<Unit>(action, args, current.Value);
        }
    }

    /// <summary>
    /// The same three steps as the Route methods. Handle locally only if the event is unhandled,
    /// mark it handled while a selection exists, then pass it to next regardless.
    /// </summary>
    internal static void CompletePointerEvent(FSharpOption<PointerHandler> next, FSharpFunc<PointerBase, Unit> start, FSharpFunc<PointerBase, FSharpFunc<Binding, Unit>> action, FSharpRef<FSharpOption<Binding>> selection, PointerBase args)
    {
        if (!args.eventArgs.Handled)
        {
            InvokeOnPointer(start, selection, args, action);
        }

        // Handled is set whenever a selection is held, even if the local step was skipped.
        // Handlers after this one then treat the event as consumed.
        if (selection.contents != null)
        {
            args.eventArgs.Handled = true;
        }

        if (next != null)
        {
            next.Value.PointerOver(args);
        }
    }

    /// <summary>
    /// Same as CompletePointerEvent, but ends with PointerDrop on next.
    /// </summary>
    internal static void CompletePointerEventAlt(FSharpOption<PointerHandler> next, FSharpFunc<PointerBase, Unit> start, FSharpFunc<PointerBase, FSharpFunc<Binding, Unit>> action, FSharpRef<FSharpOption<Binding>> selection, PointerBase args)
    {
        if (!args.eventArgs.Handled)
        {
            InvokeOnPointer(start, selection, args, action);
        }

        if (selection.contents != null)
        {
            args.eventArgs.Handled = true;
        }

        if (next != null)
        {
            next.Value.PointerDrop(args);
        }
    }

    /// <summary>
    /// Press routing. pressedAction is passed as the action, so the flush and right-button steps
    /// apply only if it is the same object as releasedAction or movedAction.
    /// </summary>
    internal static void RouteRootPointerEvent(SelectionHolder holder, FSharpOption<PointerHandler> next, ParentDescriptor workflow, FSharpFunc<PointerBase, Unit> start, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> pressedAction, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> movedAction, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> releasedAction, FSharpRef<FSharpOption<Binding>> selection, PointerState state)
    {
        if (!state.eventArgs.Handled)
        {
            DispatchPointerEvent(holder, workflow, start, movedAction, releasedAction, selection, state, pressedAction);
        }

        if (selection.contents != null)
        {
            state.eventArgs.Handled = true;
        }

        if (next != null)
        {
            next.Value.PointerPress(state);
        }
    }

    /// <summary>
    /// Move routing. movedAction is the action, so the right-button check can clear the holder's
    /// selection.
    /// </summary>
    internal static void RoutePointerEvent(SelectionHolder holder, FSharpOption<PointerHandler> next, ParentDescriptor workflow, FSharpFunc<PointerBase, Unit> start, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> movedAction, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> releasedAction, FSharpRef<FSharpOption<Binding>> selection, PointerState state)
    {
        if (!state.eventArgs.Handled)
        {
            DispatchPointerEvent(holder, workflow, start, movedAction, releasedAction, selection, state, movedAction);
        }

        if (selection.contents != null)
        {
            state.eventArgs.Handled = true;
        }

        if (next != null)
        {
            next.Value.PointerMove(state);
        }
    }

    /// <summary>
    /// Move and release routing differ only in the action passed and in which next method is
    /// called. Here releasedAction is the action, so pending document changes are flushed before
    /// the entry sees the release.
    /// </summary>
    internal static void RoutePointerEventAlt(SelectionHolder holder, FSharpOption<PointerHandler> next, ParentDescriptor workflow, FSharpFunc<PointerBase, Unit> start, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> movedAction, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> releasedAction, FSharpRef<FSharpOption<Binding>> selection, PointerState state)
    {
        if (!state.eventArgs.Handled)
        {
            DispatchPointerEvent(holder, workflow, start, movedAction, releasedAction, selection, state, releasedAction);
        }

        if (selection.contents != null)
        {
            state.eventArgs.Handled = true;
        }

        if (next != null)
        {
            next.Value.PointerRelease(state);
        }
    }

    /// <summary>
    /// While a selection exists, every key down is marked handled. Escape is held back from the
    /// element; key up acts on it in HandleKeyCommit. next is still called afterwards.
    /// </summary>
    internal static void HandleKeyDownCommit(FSharpOption<PointerHandler> next, FSharpRef<FSharpOption<Binding>> selection, KeyContext key)
    {
        if (selection.contents != null)
        {
            Binding element = selection.contents.Value;
            if (key.keyArgs.Key != Key.Escape)
            {
                element.Wrapper().KeyDown(key);
            }

            key.eventArgs.Handled = true;
        }

        if (next != null)
        {
            next.Value.KeyDown(key);
        }
    }

    /// <summary>
    /// On key up, Escape clears the holder's selection instead of reaching the element. Every key
    /// is marked handled while a selection exists, and next is called last.
    /// </summary>
    internal static void HandleKeyCommit(SelectionHolder holder, FSharpOption<PointerHandler> next, FSharpRef<FSharpOption<Binding>> selection, KeyContext key)
    {
        if (selection.contents != null)
        {
            Binding element = selection.contents.Value;
            if (key.keyArgs.Key == Key.Escape)
            {
                holder.Selection = null;
            }
            else
            {
                element.Wrapper().KeyUp(key);
            }

            key.eventArgs.Handled = true;
        }

        if (next != null)
        {
            next.Value.KeyUp(key);
        }
    }

    /// <summary>
    /// The exact delegate instance passed here must later reach RemoveSourceHandler, which is why
    /// CursorSession stores it.
    /// </summary>
    internal static void AddSourceHandler(SelectionHolder holder, EventHandler<EventArgs> handler, Unit unit)
    {
        holder.selectedEvent.Publish.AddHandler(handler);
    }

    internal static void RemoveSourceHandler(SelectionHolder holder, EventHandler<EventArgs> handler, Unit unit)
    {
        holder.selectedEvent.Publish.RemoveHandler(handler);
    }

    /// <summary>
    /// Makes the given element the selection for one pointer event, using the captured overlay,
    /// cell, active flag and arguments.
    /// </summary>
    internal sealed class ElementSelectionHandler : FSharpFunc<Binding, Unit>
    {
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpRef<bool> IsActive;
        public PointerBase PointerArgs;

        internal ElementSelectionHandler(OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<bool> isActive, PointerBase pointerArgs)
        {
            Element = element;
            Selection = selection;
            IsActive = isActive;
            PointerArgs = pointerArgs;
        }

        public override Unit Invoke(Binding element)
        {
            // Already selected: nothing changes and no enter or leave is sent.
            if (Selection.contents != null && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Binding>(Selection.contents.Value, element))
            {
                return null;
            }

            if (Selection.contents != null)
            {
                // Releasing first sends PointerLeave to the old element before PointerEnter
                // reaches the new one. Release may clear the cursor, but the cursor is set again
                // at the end.
                ReleaseElement(Element, Selection, IsActive, FSharpOption<PointerBase>.Some(PointerArgs));
            }

            Selection.contents = FSharpOption<Binding>.Some(element);
            // PointerEnter is sent only while the pointer is active. The selection and cursor
            // change either way.
            if (IsActive.contents)
            {
                element.Wrapper().PointerEnter(PointerArgs);
            }

            Element.Cursor = element.Wrapper().Cursor;
            return null;
        }
    }

    internal static class ElementEventRelay
    {
        internal static void OnElementEvent(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// Adapts an event whose sender is an ElementWrapper. The wrapper's element goes to
    /// SetSelectedElement, and senders of other types are ignored.
    /// </summary>
    internal sealed class ElementSelectionListener
    {
        public FSharpRef<FSharpOption<Binding>> Selection;

        public ElementSelectionListener(FSharpRef<FSharpOption<Binding>> selection)
        {
            Selection = selection;
        }

        internal void OnElementSelected(object sender, EventArgs e)
        {
            if (sender is ElementWrapper wrapper && wrapper.Element() is Binding element)
            {
                SetSelectedElement(Selection, element);
            }
        }
    }

    /// <summary>
    /// Adapts an event whose sender is an ElementWrapper to ApplyElementCursor, so only the
    /// selected element's cursor changes reach the overlay.
    /// </summary>
    internal sealed class ElementHoverListener
    {
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;

        public ElementHoverListener(OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection)
        {
            Element = element;
            Selection = selection;
        }

        internal void OnElementHovered(object sender, EventArgs e)
        {
            if (sender is ElementWrapper wrapper && wrapper.Element() is Binding element)
            {
                ApplyElementCursor(Element, Selection, element);
            }
        }
    }

    /// <summary>
    /// Sends PointerOver to the element, then attaches a new ItemWrapper around it to the owner.
    /// </summary>
    internal sealed class ElementAttachHandler : FSharpFunc<Binding, Unit>
    {
        public ParentDescriptor Owner;
        public PointerBase Args;

        internal ElementAttachHandler(ParentDescriptor owner, PointerBase args)
        {
            Owner = owner;
            Args = args;
        }

        public override Unit Invoke(Binding element)
        {
            element.Wrapper().PointerOver(Args);
            Owner.AttachItem(new ItemWrapper(element));
            return null;
        }
    }

    /// <summary>
    /// Sends PointerDrop to the element, then detaches a new ItemWrapper around it from the owner.
    /// </summary>
    internal sealed class ElementDetachHandler : FSharpFunc<Binding, Unit>
    {
        public ParentDescriptor Owner;
        public PointerBase Args;

        internal ElementDetachHandler(ParentDescriptor owner, PointerBase args)
        {
            Owner = owner;
            Args = args;
        }

        public override Unit Invoke(Binding element)
        {
            element.Wrapper().PointerDrop(Args);
            Owner.DetachItem(new ItemWrapper(element));
            return null;
        }
    }

    /// <summary>
    /// A stateless two-argument action shared through one instance. It forwards the state to the
    /// wrapper's PointerPress.
    /// </summary>
    internal sealed class ElementInputApplier : OptimizedClosures.FSharpFunc<PointerState, Binding, Unit>
    {
        internal static readonly ElementInputApplier Instance = new ElementInputApplier();

        public override Unit Invoke(PointerState state, Binding element)
        {
            element.Wrapper().PointerPress(state);
            return null;
        }
    }

    /// <summary>
    /// A stateless shared action that forwards to the wrapper's PointerMove.
    /// </summary>
    internal sealed class ElementInputRemover : OptimizedClosures.FSharpFunc<PointerState, Binding, Unit>
    {
        internal static readonly ElementInputRemover Instance = new ElementInputRemover();

        public override Unit Invoke(PointerState state, Binding element)
        {
            element.Wrapper().PointerMove(state);
            return null;
        }
    }

    /// <summary>
    /// A stateless shared action that forwards to the wrapper's PointerRelease.
    /// </summary>
    internal sealed class ElementInputUpdater : OptimizedClosures.FSharpFunc<PointerState, Binding, Unit>
    {
        internal static readonly ElementInputUpdater Instance = new ElementInputUpdater();

        public override Unit Invoke(PointerState state, Binding element)
        {
            element.Wrapper().PointerRelease(state);
            return null;
        }
    }

    /// <summary>
    /// Passes the element straight to the inner function and returns its result.
    /// </summary>
    internal sealed class ElementInputWrapper : FSharpFunc<Binding, Unit>
    {
        public FSharpFunc<Binding, Unit> Inner;

        internal ElementInputWrapper(FSharpFunc<Binding, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(Binding element)
        {
            return Inner.Invoke(element);
        }
    }

    /// <summary>
    /// The curried form: given the pointer state, it returns a function of the element built by
    /// CreatePointerSelector from the captured overlay, cell and active flag.
    /// HandlePointerOnElement applies both arguments in one InvokeFast call.
    /// </summary>
    internal sealed class PointerInputFactory : FSharpFunc<PointerState, FSharpFunc<Binding, Unit>>
    {
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpRef<bool> IsActive;

        internal PointerInputFactory(OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<bool> isActive)
        {
            Element = element;
            Selection = selection;
            IsActive = isActive;
        }

        public override FSharpFunc<Binding, Unit> Invoke(PointerState state)
        {
            FSharpFunc<Binding, Unit> selector = CreatePointerSelector(Element, Selection, IsActive, state);
            return new ElementInputWrapper(selector);
        }
    }

    internal sealed class PointerInputWrapper : FSharpFunc<Binding, Unit>
    {
        public FSharpFunc<Binding, Unit> Inner;

        internal PointerInputWrapper(FSharpFunc<Binding, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(Binding element)
        {
            return Inner.Invoke(element);
        }
    }

    /// <summary>
    /// For each pointer state, builds the element function from CreateAttachHandler with the
    /// captured owner.
    /// </summary>
    internal sealed class ElementInputFactory : FSharpFunc<PointerState, FSharpFunc<Binding, Unit>>
    {
        public ParentDescriptor Owner;

        internal ElementInputFactory(ParentDescriptor owner)
        {
            Owner = owner;
        }

        public override FSharpFunc<Binding, Unit> Invoke(PointerState state)
        {
            FSharpFunc<Binding, Unit> handler = CreateAttachHandler(Owner, state);
            return new PointerInputWrapper(handler);
        }
    }

    internal sealed class ElementInputForwarder : FSharpFunc<Binding, Unit>
    {
        public FSharpFunc<Binding, Unit> Inner;

        internal ElementInputForwarder(FSharpFunc<Binding, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(Binding element)
        {
            return Inner.Invoke(element);
        }
    }

    /// <summary>
    /// For each pointer state, builds the element function from CreateDetachHandler with the
    /// captured owner.
    /// </summary>
    internal sealed class ElementInputHandlerFactory : FSharpFunc<PointerState, FSharpFunc<Binding, Unit>>
    {
        public ParentDescriptor Owner;

        internal ElementInputHandlerFactory(ParentDescriptor owner)
        {
            Owner = owner;
        }

        public override FSharpFunc<Binding, Unit> Invoke(PointerState state)
        {
            FSharpFunc<Binding, Unit> handler = CreateDetachHandler(Owner, state);
            return new ElementInputForwarder(handler);
        }
    }

    /// <summary>
    /// Subscribes a handler to the wrapper's hoverChanged event. SourceDetachHandler removes it,
    /// and removal needs the same delegate instance.
    /// </summary>
    internal sealed class SourceAttachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal SourceAttachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.hoverChanged.Publish.AddHandler(handler);
            return null;
        }
    }

    internal sealed class SourceDetachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal SourceDetachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.hoverChanged.Publish.RemoveHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Turns a curried function of sender and arguments into an EventHandler. Each factory call
    /// makes a new forwarder, so the delegate returned must be kept in order to unsubscribe it
    /// later.
    /// </summary>
    internal sealed class SourceEventForwarder
    {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

        public SourceEventForwarder(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class SourceEventForwarderFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        internal static readonly SourceEventForwarderFactory Instance = new SourceEventForwarderFactory();

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new SourceEventForwarder(handler).Forward;
        }
    }

    /// <summary>
    /// The subscribe and unsubscribe pair for the wrapper's captureChanged event.
    /// </summary>
    internal sealed class SecondarySourceAttachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal SecondarySourceAttachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.captureChanged.Publish.AddHandler(handler);
            return null;
        }
    }

    internal sealed class SecondarySourceDetachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal SecondarySourceDetachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.captureChanged.Publish.RemoveHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Same adapter as SourceEventForwarder, used with the captureChanged pair.
    /// </summary>
    internal sealed class SecondarySourceEventForwarder
    {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

        public SecondarySourceEventForwarder(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class SecondarySourceEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        internal static readonly SecondarySourceEventFactory Instance = new SecondarySourceEventFactory();

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new SecondarySourceEventForwarder(handler).Forward;
        }
    }

    /// <summary>
    /// The subscribe and unsubscribe pair for the wrapper's cursorChanged event.
    /// </summary>
    internal sealed class TertiarySourceAttachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal TertiarySourceAttachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.cursorChanged.Publish.AddHandler(handler);
            return null;
        }
    }

    internal sealed class TertiarySourceDetachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal TertiarySourceDetachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.cursorChanged.Publish.RemoveHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Same adapter as SourceEventForwarder, used with the cursorChanged pair.
    /// </summary>
    internal sealed class TertiarySourceEventForwarder
    {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

        public TertiarySourceEventForwarder(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class TertiarySourceEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        internal static readonly TertiarySourceEventFactory Instance = new TertiarySourceEventFactory();

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new TertiarySourceEventForwarder(handler).Forward;
        }
    }

    /// <summary>
    /// Another subscribe and unsubscribe pair for hoverChanged, separate from the Source pair.
    /// </summary>
    internal sealed class QuaternarySourceAttachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal QuaternarySourceAttachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.hoverChanged.Publish.AddHandler(handler);
            return null;
        }
    }

    internal sealed class QuaternarySourceDetachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal QuaternarySourceDetachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.hoverChanged.Publish.RemoveHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Same adapter as SourceEventForwarder.
    /// </summary>
    internal sealed class QuaternarySourceEventForwarder
    {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

        public QuaternarySourceEventForwarder(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class QuaternarySourceEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        internal static readonly QuaternarySourceEventFactory Instance = new QuaternarySourceEventFactory();

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new QuaternarySourceEventForwarder(handler).Forward;
        }
    }

    /// <summary>
    /// Another subscribe and unsubscribe pair for captureChanged.
    /// </summary>
    internal sealed class QuinarySourceAttachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal QuinarySourceAttachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.captureChanged.Publish.AddHandler(handler);
            return null;
        }
    }

    internal sealed class QuinarySourceDetachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal QuinarySourceDetachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.captureChanged.Publish.RemoveHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Same adapter as SourceEventForwarder.
    /// </summary>
    internal sealed class QuinarySourceEventForwarder
    {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

        public QuinarySourceEventForwarder(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class QuinarySourceEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        internal static readonly QuinarySourceEventFactory Instance = new QuinarySourceEventFactory();

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new QuinarySourceEventForwarder(handler).Forward;
        }
    }

    /// <summary>
    /// Another subscribe and unsubscribe pair for cursorChanged.
    /// </summary>
    internal sealed class SenarySourceAttachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal SenarySourceAttachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.cursorChanged.Publish.AddHandler(handler);
            return null;
        }
    }

    internal sealed class SenarySourceDetachHandler : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public ElementWrapper Element;

        internal SenarySourceDetachHandler(ElementWrapper element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            Element.cursorChanged.Publish.RemoveHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Same adapter as SourceEventForwarder.
    /// </summary>
    internal sealed class SenarySourceEventForwarder
    {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

        public SenarySourceEventForwarder(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class SenarySourceEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        internal static readonly SenarySourceEventFactory Instance = new SenarySourceEventFactory();

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new SenarySourceEventForwarder(handler).Forward;
        }
    }

    /// <summary>
    /// Holds the selection cell and three handlers, and passes them with each event's payload to
    /// UpdatePointerHandlers.
    /// </summary>
    internal sealed class PointerStateUpdater
    {
        public FSharpRef<FSharpOption<Binding>> Selection;
        public EventHandler<EventArgs> PointerEnterHandler;
        public EventHandler<EventArgs> PointerExitHandler;
        public EventHandler<EventArgs> PointerMoveHandler;

        public PointerStateUpdater(FSharpRef<FSharpOption<Binding>> selection, EventHandler<EventArgs> pointerEnterHandler, EventHandler<EventArgs> pointerExitHandler, EventHandler<EventArgs> pointerMoveHandler)
        {
            Selection = selection;
            PointerEnterHandler = pointerEnterHandler;
            PointerExitHandler = pointerExitHandler;
            PointerMoveHandler = pointerMoveHandler;
        }

        internal void UpdateState(object sender, EventInfo e)
        {
            UpdatePointerHandlers(PointerEnterHandler, PointerExitHandler, PointerMoveHandler, Selection, e.payload);
        }
    }

    /// <summary>
    /// Like PointerStateUpdater, but also carries the overlay, the second selection cell and the
    /// active flag, and passes them to UpdateSessionHandlers.
    /// </summary>
    internal sealed class PointerSessionState
    {
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpRef<FSharpOption<Binding>> PendingSelection;
        public FSharpRef<bool> IsActive;
        public EventHandler<EventArgs> PointerEnterHandler;
        public EventHandler<EventArgs> PointerExitHandler;
        public EventHandler<EventArgs> PointerMoveHandler;

        public PointerSessionState(OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> isActive, EventHandler<EventArgs> pointerEnterHandler, EventHandler<EventArgs> pointerExitHandler, EventHandler<EventArgs> pointerMoveHandler)
        {
            Element = element;
            Selection = selection;
            PendingSelection = pendingSelection;
            IsActive = isActive;
            PointerEnterHandler = pointerEnterHandler;
            PointerExitHandler = pointerExitHandler;
            PointerMoveHandler = pointerMoveHandler;
        }

        internal void UpdateSession(object sender, EventInfo e)
        {
            UpdateSessionHandlers(Element, PointerEnterHandler, PointerExitHandler, PointerMoveHandler, Selection, PendingSelection, IsActive, e.payload);
        }
    }

    internal static class EmptyEventSink
    {
        internal static void NoOp(object sender, EventInfo e)
        {
        }
    }

    /// <summary>
    /// Passes each event's payload to ReleasePayload.
    /// </summary>
    internal static class PointerReleaseHandler
    {
        internal static void ReleaseAll(object sender, EventInfo e)
        {
            ReleasePayload(e.payload);
        }
    }

    /// <summary>
    /// Subscribes a handler to the overlay's PointerEntered event. The Detacher removes the same
    /// instance.
    /// </summary>
    internal sealed class PointerEnteredAttacher : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
    {
        public OverlayCanvas Element;

        internal PointerEnteredAttacher(OverlayCanvas element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<PointerEventArgs> handler)
        {
            Element.PointerEntered += handler;
            return null;
        }
    }

    internal sealed class PointerEnteredDetacher : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
    {
        public OverlayCanvas Element;

        internal PointerEnteredDetacher(OverlayCanvas element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<PointerEventArgs> handler)
        {
            Element.PointerEntered -= handler;
            return null;
        }
    }

    /// <summary>
    /// Adapts a curried function of sender and pointer arguments to an EventHandler for the
    /// overlay's pointer events.
    /// </summary>
    internal sealed class PointerEnteredForwarder
    {
        public FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> Handler;

        public PointerEnteredForwarder(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, PointerEventArgs e)
        {
            FSharpFunc<object, PointerEventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class PointerEnteredFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>>, EventHandler<PointerEventArgs>>
    {
        internal static readonly PointerEnteredFactory Instance = new PointerEnteredFactory();

        public override EventHandler<PointerEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
        {
            return new PointerEnteredForwarder(handler).Forward;
        }
    }

    /// <summary>
    /// Wraps the raw arguments in a PointerBase and calls HandleEntered. Its flags are shared refs,
    /// so changes made there persist into later events.
    /// </summary>
    internal sealed class PointerEnteredInputHandler : FSharpFunc<PointerEventArgs, Unit>
    {
        public FSharpOption<PointerHandler> Options;
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpRef<bool> IsPressed;
        public FSharpRef<bool> IsDragging;
        public FSharpRef<bool> IsCaptured;
        public FSharpRef<bool> IsCommitted;

        internal PointerEnteredInputHandler(FSharpOption<PointerHandler> options, OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<bool> isPressed, FSharpRef<bool> isDragging, FSharpRef<bool> isCaptured, FSharpRef<bool> isCommitted)
        {
            Options = options;
            Element = element;
            Selection = selection;
            IsPressed = isPressed;
            IsDragging = isDragging;
            IsCaptured = isCaptured;
            IsCommitted = isCommitted;
        }

        public override Unit Invoke(PointerEventArgs e)
        {
            HandleEntered(Options, Element, Selection, IsPressed, IsDragging, IsCaptured, IsCommitted, new PointerBase(e));
            return null;
        }
    }

    /// <summary>
    /// Subscribe and unsubscribe pair for the overlay's PointerExited event.
    /// </summary>
    internal sealed class PointerExitedAttacher : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
    {
        public OverlayCanvas Element;

        internal PointerExitedAttacher(OverlayCanvas element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<PointerEventArgs> handler)
        {
            Element.PointerExited += handler;
            return null;
        }
    }

    internal sealed class PointerExitedDetacher : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
    {
        public OverlayCanvas Element;

        internal PointerExitedDetacher(OverlayCanvas element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<PointerEventArgs> handler)
        {
            Element.PointerExited -= handler;
            return null;
        }
    }

    internal sealed class PointerExitedForwarder
    {
        public FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> Handler;

        public PointerExitedForwarder(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, PointerEventArgs e)
        {
            FSharpFunc<object, PointerEventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class PointerExitedFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>>, EventHandler<PointerEventArgs>>
    {
        internal static readonly PointerExitedFactory Instance = new PointerExitedFactory();

        public override EventHandler<PointerEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
        {
            return new PointerExitedForwarder(handler).Forward;
        }
    }

    /// <summary>
    /// Wraps the raw arguments in a PointerBase and calls HandleExited with the same shared flags
    /// as the entered handler.
    /// </summary>
    internal sealed class PointerExitedInputHandler : FSharpFunc<PointerEventArgs, Unit>
    {
        public FSharpOption<PointerHandler> Options;
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpRef<bool> IsPressed;
        public FSharpRef<bool> IsDragging;
        public FSharpRef<bool> IsCaptured;
        public FSharpRef<bool> IsCommitted;

        internal PointerExitedInputHandler(FSharpOption<PointerHandler> options, OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<bool> isPressed, FSharpRef<bool> isDragging, FSharpRef<bool> isCaptured, FSharpRef<bool> isCommitted)
        {
            Options = options;
            Element = element;
            Selection = selection;
            IsPressed = isPressed;
            IsDragging = isDragging;
            IsCaptured = isCaptured;
            IsCommitted = isCommitted;
        }

        public override Unit Invoke(PointerEventArgs e)
        {
            HandleExited(Options, Element, Selection, IsPressed, IsDragging, IsCaptured, IsCommitted, new PointerBase(e));
            return null;
        }
    }

    /// <summary>
    /// Subscribe and unsubscribe pair for the overlay's PointerMoved event.
    /// </summary>
    internal sealed class PointerMovedAttacher : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
    {
        public OverlayCanvas Element;

        internal PointerMovedAttacher(OverlayCanvas element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<PointerEventArgs> handler)
        {
            Element.PointerMoved += handler;
            return null;
        }
    }

    internal sealed class PointerMovedDetacher : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
    {
        public OverlayCanvas Element;

        internal PointerMovedDetacher(OverlayCanvas element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<PointerEventArgs> handler)
        {
            Element.PointerMoved -= handler;
            return null;
        }
    }

    internal sealed class PointerMovedForwarder
    {
        public FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> Handler;

        public PointerMovedForwarder(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, PointerEventArgs e)
        {
            FSharpFunc<object, PointerEventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class PointerMovedFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>>, EventHandler<PointerEventArgs>>
    {
        internal static readonly PointerMovedFactory Instance = new PointerMovedFactory();

        public override EventHandler<PointerEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
        {
            return new PointerMovedForwarder(handler).Forward;
        }
    }

    /// <summary>
    /// Builds a PointerState from the arguments and the overlay, then calls HandleMoved with both
    /// selection cells, the shared flags and the action.
    /// </summary>
    internal sealed class PointerMovedInputHandler : FSharpFunc<PointerEventArgs, Unit>
    {
        public FSharpOption<PointerHandler> Options;
        public ParentDescriptor Context;
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpRef<FSharpOption<Binding>> PendingSelection;
        public FSharpRef<bool> IsPressed;
        public FSharpRef<bool> IsDragging;
        public FSharpRef<bool> IsCaptured;
        public FSharpRef<bool> IsCommitted;
        public FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> Action;

        internal PointerMovedInputHandler(FSharpOption<PointerHandler> options, ParentDescriptor context, OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> isPressed, FSharpRef<bool> isDragging, FSharpRef<bool> isCaptured, FSharpRef<bool> isCommitted, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action)
        {
            Options = options;
            Context = context;
            Element = element;
            Selection = selection;
            PendingSelection = pendingSelection;
            IsPressed = isPressed;
            IsDragging = isDragging;
            IsCaptured = isCaptured;
            IsCommitted = isCommitted;
            Action = action;
        }

        public override Unit Invoke(PointerEventArgs e)
        {
            HandleMoved(Options, Context, Element, Action, Selection, PendingSelection, IsPressed, IsDragging, IsCaptured, IsCommitted, new PointerState(e, Element));
            return null;
        }
    }

    /// <summary>
    /// Subscribe and unsubscribe pair for the overlay's PointerPressed event.
    /// </summary>
    internal sealed class PointerPressedAttacher : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit>
    {
        public OverlayCanvas Element;

        internal PointerPressedAttacher(OverlayCanvas element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler)
        {
            Element.PointerPressed += handler;
            return null;
        }
    }

    internal sealed class PointerPressedDetacher : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit>
    {
        public OverlayCanvas Element;

        internal PointerPressedDetacher(OverlayCanvas element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler)
        {
            Element.PointerPressed -= handler;
            return null;
        }
    }

    internal sealed class PointerPressedForwarder
    {
        public FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> Handler;

        public PointerPressedForwarder(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, PointerPressedEventArgs e)
        {
            FSharpFunc<object, PointerPressedEventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class PointerPressedFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>>, EventHandler<PointerPressedEventArgs>>
    {
        internal static readonly PointerPressedFactory Instance = new PointerPressedFactory();

        public override EventHandler<PointerPressedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler)
        {
            return new PointerPressedForwarder(handler).Forward;
        }
    }

    internal sealed class PointerPressedInputHandler : FSharpFunc<PointerPressedEventArgs, Unit>
    {
        public FSharpOption<PointerHandler> Options;
        public ParentDescriptor Context;
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpRef<FSharpOption<Binding>> PendingSelection;
        public FSharpRef<bool> IsPressed;
        public FSharpRef<bool> IsDragging;
        public FSharpRef<bool> IsCaptured;
        public FSharpRef<bool> IsCommitted;
        public FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> Action;

        internal PointerPressedInputHandler(FSharpOption<PointerHandler> options, ParentDescriptor context, OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> isPressed, FSharpRef<bool> isDragging, FSharpRef<bool> isCaptured, FSharpRef<bool> isCommitted, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action)
        {
            Options = options;
            Context = context;
            Element = element;
            Selection = selection;
            PendingSelection = pendingSelection;
            IsPressed = isPressed;
            IsDragging = isDragging;
            IsCaptured = isCaptured;
            IsCommitted = isCommitted;
            Action = action;
        }

        public override Unit Invoke(PointerPressedEventArgs e)
        {
            // The click count is read from the raw arguments before any handler runs.
            int clickCount = e.ClickCount;
            PointerState state = new PointerState(e, Element);

            HandlePressed(Options, Context, Element, Action, Selection, PendingSelection, IsPressed, IsDragging, IsCaptured, IsCommitted, state);

            // Click handling runs only if HandlePressed left the event unhandled. A count of 1
            // goes to HandleClick, 2 to HandleDoubleClick, and 3 or more reaches neither.
            if (!state.eventArgs.Handled && clickCount == 1)
            {
                HandleClick(Options, Context, Element, Selection, PendingSelection, IsPressed, IsDragging, IsCaptured, IsCommitted, state);
            }

            if (!state.eventArgs.Handled && clickCount == 2)
            {
                HandleDoubleClick(Options, Context, Element, Selection, PendingSelection, IsPressed, IsDragging, IsCaptured, IsCommitted, state);
            }

            return null;
        }
    }

    /// <summary>
    /// Subscribe and unsubscribe pair for the overlay's PointerReleased event.
    /// </summary>
    internal sealed class PointerReleasedAttacher : FSharpFunc<EventHandler<PointerReleasedEventArgs>, Unit>
    {
        public OverlayCanvas Element;

        internal PointerReleasedAttacher(OverlayCanvas element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<PointerReleasedEventArgs> handler)
        {
            Element.PointerReleased += handler;
            return null;
        }
    }

    internal sealed class PointerReleasedDetacher : FSharpFunc<EventHandler<PointerReleasedEventArgs>, Unit>
    {
        public OverlayCanvas Element;

        internal PointerReleasedDetacher(OverlayCanvas element)
        {
            Element = element;
        }

        public override Unit Invoke(EventHandler<PointerReleasedEventArgs> handler)
        {
            Element.PointerReleased -= handler;
            return null;
        }
    }

    internal sealed class PointerReleasedForwarder
    {
        public FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> Handler;

        public PointerReleasedForwarder(FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Forward(object sender, PointerReleasedEventArgs e)
        {
            FSharpFunc<object, PointerReleasedEventArgs>.InvokeFast<Unit>(Handler, sender, e);
        }
    }

    internal sealed class PointerReleasedFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>>, EventHandler<PointerReleasedEventArgs>>
    {
        internal static readonly PointerReleasedFactory Instance = new PointerReleasedFactory();

        public override EventHandler<PointerReleasedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> handler)
        {
            return new PointerReleasedForwarder(handler).Forward;
        }
    }

    /// <summary>
    /// Builds a PointerState and calls HandleReleased, mirroring the moved and pressed handlers.
    /// </summary>
    internal sealed class PointerReleasedInputHandler : FSharpFunc<PointerReleasedEventArgs, Unit>
    {
        public FSharpOption<PointerHandler> Options;
        public ParentDescriptor Context;
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpRef<FSharpOption<Binding>> PendingSelection;
        public FSharpRef<bool> IsPressed;
        public FSharpRef<bool> IsDragging;
        public FSharpRef<bool> IsCaptured;
        public FSharpRef<bool> IsCommitted;
        public FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> Action;

        internal PointerReleasedInputHandler(FSharpOption<PointerHandler> options, ParentDescriptor context, OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpRef<FSharpOption<Binding>> pendingSelection, FSharpRef<bool> isPressed, FSharpRef<bool> isDragging, FSharpRef<bool> isCaptured, FSharpRef<bool> isCommitted, FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> action)
        {
            Options = options;
            Context = context;
            Element = element;
            Selection = selection;
            PendingSelection = pendingSelection;
            IsPressed = isPressed;
            IsDragging = isDragging;
            IsCaptured = isCaptured;
            IsCommitted = isCommitted;
            Action = action;
        }

        public override Unit Invoke(PointerReleasedEventArgs e)
        {
            HandleReleased(Options, Context, Element, Action, Selection, PendingSelection, IsPressed, IsDragging, IsCaptured, IsCommitted, new PointerState(e, Element));
            return null;
        }
    }

    /// <summary>
    /// Wraps the key arguments with the overlay in a KeyContext and routes them through
    /// ForwardKeyDown, so next sees the key before the selection does.
    /// </summary>
    internal sealed class KeyDownInputHandler : FSharpFunc<KeyEventArgs, Unit>
    {
        public FSharpOption<PointerHandler> Options;
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;

        internal KeyDownInputHandler(FSharpOption<PointerHandler> options, OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection)
        {
            Options = options;
            Element = element;
            Selection = selection;
        }

        public override Unit Invoke(KeyEventArgs e)
        {
            ForwardKeyDown(Options, Selection, new KeyContext(e, Element));
            return null;
        }
    }

    /// <summary>
    /// Key-up counterpart, routed through ForwardKeyUp.
    /// </summary>
    internal sealed class KeyUpInputHandler : FSharpFunc<KeyEventArgs, Unit>
    {
        public FSharpOption<PointerHandler> Options;
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;

        internal KeyUpInputHandler(FSharpOption<PointerHandler> options, OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection)
        {
            Options = options;
            Element = element;
            Selection = selection;
        }

        public override Unit Invoke(KeyEventArgs e)
        {
            ForwardKeyUp(Options, Selection, new KeyContext(e, Element));
            return null;
        }
    }

    internal sealed partial class InteractionSession : IDisposable
    {
        /// <summary>
        /// Holds everything needed to undo one interaction: the shared cells and flags, the three
        /// handlers, four subscriptions and seven disposables.
        /// </summary>
        public ParentDescriptor Context;
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpRef<FSharpOption<Binding>> PendingSelection;
        public FSharpRef<bool> IsActive;
        public EventHandler<EventArgs> PointerEnterHandler;
        public EventHandler<EventArgs> PointerExitHandler;
        public EventHandler<EventArgs> PointerMoveHandler;
        public InputSubscription EnterSubscription;
        public InputSubscription ExitSubscription;
        public InputSubscription MoveSubscription;
        public InputSubscription SelectionSubscription;
        public IDisposable EnterDisposable;
        public IDisposable ExitDisposable;
        public IDisposable MoveDisposable;
        public IDisposable SelectionDisposable;
        public IDisposable CursorDisposable;
        public IDisposable CaptureDisposable;
        public IDisposable ActivationDisposable;

        void IDisposable.Dispose()
        {
            // DetachInteraction runs first, while the handlers and cells are still intact. The
            // seven disposables are released after it.
            DetachInteraction(Context, Element, PointerEnterHandler, PointerExitHandler, PointerMoveHandler, EnterSubscription, ExitSubscription, MoveSubscription, SelectionSubscription, Selection, PendingSelection, IsActive, null);
            EnterDisposable.Dispose();
            ExitDisposable.Dispose();
            MoveDisposable.Dispose();
            SelectionDisposable.Dispose();
            CursorDisposable.Dispose();
            CaptureDisposable.Dispose();
            ActivationDisposable.Dispose();
        }
    }

    /// <summary>
    /// Commits the selected prototype when its entry raises the completed event.
    /// </summary>
    internal sealed class PrototypeCompletionHandler
    {
        public SelectionHolder Host;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpFunc<Unit, Unit> OnComplete;

        public PrototypeCompletionHandler(SelectionHolder host, FSharpRef<FSharpOption<Binding>> selection, FSharpFunc<Unit, Unit> onComplete)
        {
            Host = host;
            Selection = selection;
            OnComplete = onComplete;
        }

        internal void OnPrototypeComplete(object sender, EventArgs e)
        {
            FSharpOption<Binding> current = Selection.contents;
            if (current == null)
            {
                return;
            }

            EntryBase entry = current.Value as EntryBase;
            if (entry == null)
            {
                return;
            }

            // Completion from any other sender, or from an entry still pending, is ignored.
            if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<object>(current.Value, sender) || entry.IsPending())
            {
                return;
            }

            // OnComplete holds the detach action. It runs while Selection still holds the entry,
            // because it finds the entry through that cell.
            OnComplete.Invoke(null);

            FSharpOption<Document> document = entry.Document();
            if (document != null)
            {
                // This closes the update group the starter opened, keeping the added entry.
                document.Value.EndUpdate();
            }

            // Selection is cleared before Host.Selection is set to None. If that change reaches
            // the cancel callback, it finds no prototype and does not remove the entry that was
            // just committed.
            Selection.contents = null;
            Host.Selection = null;
            // clearedEvent fires only after both the cell and the holder's selection are empty.
            Host.clearedEvent.Trigger(Host, EventArgs.Empty);
        }
    }

    /// <summary>
    /// When the selected prototype's entry raises the enabled event while it has a document, that
    /// document is marked modified.
    /// </summary>
    internal sealed class PrototypeEnableHandler
    {
        public FSharpRef<FSharpOption<Binding>> Selection;

        public PrototypeEnableHandler(FSharpRef<FSharpOption<Binding>> selection)
        {
            Selection = selection;
        }

        internal void OnPrototypeEnable(object sender, EventArgs e)
        {
            FSharpOption<Binding> current = Selection.contents;
            if (current == null)
            {
                return;
            }

            EntryBase entry = current.Value as EntryBase;
            if (entry == null)
            {
                return;
            }

            if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<object>(current.Value, sender) || entry.Document() == null)
            {
                return;
            }

            FSharpOption<Document> document = entry.Document();
            if (document != null)
            {
                document.Value.SetModified(true);
            }
        }
    }

    /// <summary>
    /// When the selected prototype's entry raises the disabled event after losing its document, the
    /// prototype is cancelled and the holder's selection cleared.
    /// </summary>
    internal sealed class PrototypeDisableHandler
    {
        public SelectionHolder Host;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpFunc<FSharpOption<PointerBase>, Unit> OnDisable;

        public PrototypeDisableHandler(SelectionHolder host, FSharpRef<FSharpOption<Binding>> selection, FSharpFunc<FSharpOption<PointerBase>, Unit> onDisable)
        {
            Host = host;
            Selection = selection;
            OnDisable = onDisable;
        }

        internal void OnPrototypeDisable(object sender, EventArgs e)
        {
            FSharpOption<Binding> current = Selection.contents;
            if (current == null)
            {
                return;
            }

            EntryBase entry = current.Value as EntryBase;
            if (entry == null)
            {
                return;
            }

            if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<object>(current.Value, sender) || entry.Document() != null)
            {
                return;
            }

            // OnDisable holds the cancel function. Since the entry has no document, it only
            // detaches the listeners and resets the cell and cursor; no Remove or CancelUpdate
            // runs.
            OnDisable.Invoke(null);
            // clearedEvent fires only if the holder still had a selection to clear.
            if (Host.selection != null)
            {
                Host.Selection = null;
                Host.clearedEvent.Trigger(Host, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// When the selected element raises cursorChanged, copies its new cursor to the overlay. Other
    /// senders are ignored.
    /// </summary>
    internal sealed class CursorRefreshHandler
    {
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;

        public CursorRefreshHandler(OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection)
        {
            Element = element;
            Selection = selection;
        }

        internal void OnCursorRefresh(object sender, EventArgs e)
        {
            FSharpOption<Binding> current = Selection.contents;
            if (current != null && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<object>(current.Value, sender))
            {
                Element.Cursor = current.Value.Wrapper().Cursor;
            }
        }
    }

    /// <summary>
    /// Subscribes the four lazy handlers to the selected entry. In BeginInteraction they arrive, in
    /// order, as the completion, enable, disable and cursor handlers.
    /// </summary>
    internal sealed class PrototypeAttachAction : FSharpFunc<Unit, Unit>
    {
        public FSharpRef<FSharpOption<Binding>> Selection;
        public Lazy<EventHandler<EventArgs>> PointerEnterHandler;
        public Lazy<EventHandler<EventArgs>> PointerExitHandler;
        public Lazy<EventHandler<EventArgs>> PointerMoveHandler;
        public Lazy<EventHandler<EventArgs>> SelectionHandler;

        internal PrototypeAttachAction(FSharpRef<FSharpOption<Binding>> selection, Lazy<EventHandler<EventArgs>> pointerEnterHandler, Lazy<EventHandler<EventArgs>> pointerExitHandler, Lazy<EventHandler<EventArgs>> pointerMoveHandler, Lazy<EventHandler<EventArgs>> selectionHandler)
        {
            Selection = selection;
            PointerEnterHandler = pointerEnterHandler;
            PointerExitHandler = pointerExitHandler;
            PointerMoveHandler = pointerMoveHandler;
            SelectionHandler = selectionHandler;
        }

        public override Unit Invoke(Unit unit)
        {
            // The entry is found through Selection, so this must run after the cell is set. With
            // an empty cell, or a non-entry, it does nothing.
            FSharpOption<Binding> current = Selection.contents;
            if (current != null && current.Value is EntryBase entry)
            {
                Binding element = current.Value;
                entry.CompletedEvent().AddHandler(PointerEnterHandler.Value);
                entry.EnabledEvent().AddHandler(PointerExitHandler.Value);
                entry.DisabledEvent().AddHandler(PointerMoveHandler.Value);
                element.Wrapper().cursorChanged.Publish.AddHandler(SelectionHandler.Value);
            }

            return null;
        }
    }

    /// <summary>
    /// Mirror of PrototypeAttachAction. It must run before Selection is cleared, because once the
    /// cell is empty it does nothing and the handlers stay attached.
    /// </summary>
    internal sealed class PrototypeDetachAction : FSharpFunc<Unit, Unit>
    {
        public FSharpRef<FSharpOption<Binding>> Selection;
        public Lazy<EventHandler<EventArgs>> PointerEnterHandler;
        public Lazy<EventHandler<EventArgs>> PointerExitHandler;
        public Lazy<EventHandler<EventArgs>> PointerMoveHandler;
        public Lazy<EventHandler<EventArgs>> SelectionHandler;

        internal PrototypeDetachAction(FSharpRef<FSharpOption<Binding>> selection, Lazy<EventHandler<EventArgs>> pointerEnterHandler, Lazy<EventHandler<EventArgs>> pointerExitHandler, Lazy<EventHandler<EventArgs>> pointerMoveHandler, Lazy<EventHandler<EventArgs>> selectionHandler)
        {
            Selection = selection;
            PointerEnterHandler = pointerEnterHandler;
            PointerExitHandler = pointerExitHandler;
            PointerMoveHandler = pointerMoveHandler;
            SelectionHandler = selectionHandler;
        }

        public override Unit Invoke(Unit unit)
        {
            FSharpOption<Binding> current = Selection.contents;
            if (current != null && current.Value is EntryBase entry)
            {
                Binding element = current.Value;
                entry.CompletedEvent().RemoveHandler(PointerEnterHandler.Value);
                entry.EnabledEvent().RemoveHandler(PointerExitHandler.Value);
                entry.DisabledEvent().RemoveHandler(PointerMoveHandler.Value);
                element.Wrapper().cursorChanged.Publish.RemoveHandler(SelectionHandler.Value);
            }

            return null;
        }
    }

    internal sealed class PrototypeStarter : FSharpFunc<PointerBase, Unit>
    {
        public SelectionHolder Host;
        public ParentDescriptor Context;
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpFunc<Unit, Unit> OnSelected;

        internal PrototypeStarter(SelectionHolder host, ParentDescriptor context, OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpFunc<Unit, Unit> onSelected)
        {
            Host = host;
            Context = context;
            Element = element;
            Selection = selection;
            OnSelected = onSelected;
        }

        public override Unit Invoke(PointerBase args)
        {
            // A prototype is created only if the workflow has a document, the holder has a
            // workspace and nothing is selected. In every other case only the cursor refresh below
            // runs.
            if (Context.Document() != null && Host.selection != null && Selection.contents == null)
            {
                EditorWorkspace workspace = Host.selection.Value;
                // Each prototype gets a new lower-case GUID string as the identifier passed to
                // CreateEntry.
                EntryBase entry = workspace.CreateEntry(Guid.NewGuid().ToString().ToLower());
                Binding element = entry as Binding;
                if (element != null)
                {
                    Document document = Context.Document().Value;
                    // Selection is set before OnSelected, the attach action, runs, because that
                    // action finds the entry through the cell.
                    Selection.contents = FSharpOption<Binding>.Some(element);
                    // This opens an update group. PrototypeCompletionHandler closes it with
                    // EndUpdate, and PrototypeCancelHandler rolls it back with CancelUpdate.
                    document.BeginUpdate("Prototyping");
                    document.Entries().Add(entry);
                    OnSelected.Invoke(null);
                    // PointerEnter is sent only if adding the entry gave it a document.
                    if (entry.Document() != null)
                    {
                        element.Wrapper().PointerEnter(args);
                    }
                }
                else
                {
                    // An entry that is not a Binding cannot be selected, so the holder's selection
                    // is cleared instead.
                    Host.Selection = null;
                }
            }

            // This runs on every call, so the overlay follows the cursor of a prototype created
            // here or earlier.
            FSharpOption<Binding> current = Selection.contents;
            if (current != null)
            {
                Element.Cursor = current.Value.Wrapper().Cursor;
            }

            return null;
        }
    }

    internal sealed class PrototypeCancelHandler : FSharpFunc<FSharpOption<PointerBase>, Unit>
    {
        public OverlayCanvas Element;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpFunc<Unit, Unit> OnSelected;

        internal PrototypeCancelHandler(OverlayCanvas element, FSharpRef<FSharpOption<Binding>> selection, FSharpFunc<Unit, Unit> onSelected)
        {
            Element = element;
            Selection = selection;
            OnSelected = onSelected;
        }

        /// <summary>
        /// Discards the prototype: it removes the entry and rolls back
        /// the update group. OnSelected holds the detach action.
        /// </summary>
        public override Unit Invoke(FSharpOption<PointerBase> args)
        {
            FSharpOption<Binding> current = Selection.contents;
            if (current != null && current.Value is EntryBase entry)
            {
                Binding element = current.Value;
                // PointerLeave is sent only when the entry is in a document and pointer arguments
                // were given. PrototypeCallbackHandler passes none.
                if (entry.Document() != null && args != null)
                {
                    element.Wrapper().PointerLeave(args.Value);
                }

                // Listeners are detached while Selection still holds the entry, because the detach
                // action finds it through that cell.
                OnSelected.Invoke(null);

                FSharpOption<Document> document = entry.Document();
                if (document != null)
                {
                    // The entry is removed before the group is cancelled. Without a document,
                    // neither step runs, and only the cell and cursor are reset.
                    document.Value.Entries().Remove(entry);
                    document.Value.CancelUpdate();
                }

                Selection.contents = null;
                Element.Cursor = null;
            }

            return null;
        }
    }

    /// <summary>
    /// A stateless shared action that forwards to the wrapper's PointerOver.
    /// </summary>
    internal sealed class ElementStateClearer : OptimizedClosures.FSharpFunc<PointerBase, Binding, Unit>
    {
        internal static readonly ElementStateClearer Instance = new ElementStateClearer();

        public override Unit Invoke(PointerBase args, Binding element)
        {
            element.Wrapper().PointerOver(args);
            return null;
        }
    }

    /// <summary>
    /// A stateless shared action that forwards to the wrapper's PointerDrop.
    /// </summary>
    internal sealed class ElementStateReleaser : OptimizedClosures.FSharpFunc<PointerBase, Binding, Unit>
    {
        internal static readonly ElementStateReleaser Instance = new ElementStateReleaser();

        public override Unit Invoke(PointerBase args, Binding element)
        {
            element.Wrapper().PointerDrop(args);
            return null;
        }
    }

    /// <summary>
    /// These three shared actions forward to PointerPress, PointerMove and PointerRelease.
    /// BeginInteraction compares them by identity when picking the flush and right-button steps.
    /// </summary>
    internal sealed class ElementInputStarter : OptimizedClosures.FSharpFunc<PointerState, Binding, Unit>
    {
        internal static readonly ElementInputStarter Instance = new ElementInputStarter();

        public override Unit Invoke(PointerState state, Binding element)
        {
            element.Wrapper().PointerPress(state);
            return null;
        }
    }

    internal sealed class ElementInputEnder : OptimizedClosures.FSharpFunc<PointerState, Binding, Unit>
    {
        internal static readonly ElementInputEnder Instance = new ElementInputEnder();

        public override Unit Invoke(PointerState state, Binding element)
        {
            element.Wrapper().PointerMove(state);
            return null;
        }
    }

    internal sealed class ElementInputRefresher : OptimizedClosures.FSharpFunc<PointerState, Binding, Unit>
    {
        internal static readonly ElementInputRefresher Instance = new ElementInputRefresher();

        public override Unit Invoke(PointerState state, Binding element)
        {
            element.Wrapper().PointerRelease(state);
            return null;
        }
    }

    internal sealed partial class PrototypeController : PointerHandler
    {
        /// <summary>
        /// The PointerHandler placed in front of next. Press, move and release each go through
        /// their own Route method, over and drop through the Complete methods, and keys through the
        /// commit methods. ApplyInputPress holds the SelectionHolder used wherever a holder is
        /// needed.
        /// </summary>
        public SelectionHolder ApplyInputPress;
        public FSharpOption<PointerHandler> Handlers;
        public ParentDescriptor Context;
        public FSharpRef<FSharpOption<Binding>> Selection;
        public FSharpFunc<PointerBase, Unit> OnPointer;
        public FSharpFunc<FSharpOption<PointerBase>, Unit> OnPointerOptional;
        public FSharpFunc<PointerBase, FSharpFunc<Binding, Unit>> OnPointerSelect;
        public FSharpFunc<PointerBase, FSharpFunc<Binding, Unit>> ApplyInputRelease;
        public FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> PressedAction;
        public FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> MovedAction;
        public FSharpFunc<PointerState, FSharpFunc<Binding, Unit>> ReleasedAction;

        void PointerHandler.PointerEnter(PointerBase args)
        {
            EnterPointer(Handlers, OnPointer, args);
        }

        void PointerHandler.PointerLeave(PointerBase args)
        {
            LeavePointer(Handlers, OnPointerOptional, args);
        }

        void PointerHandler.PointerPress(PointerState state)
        {
            // Press passes PressedAction as the action; move and release pass MovedAction and
            // ReleasedAction. Those identities decide whether DispatchPointerEvent flushes changes
            // or checks the right button.
            RouteRootPointerEvent(ApplyInputPress, Handlers, Context, OnPointer, PressedAction, MovedAction, ReleasedAction, Selection, state);
        }

        void PointerHandler.PointerMove(PointerState state)
        {
            RoutePointerEvent(ApplyInputPress, Handlers, Context, OnPointer, MovedAction, ReleasedAction, Selection, state);
        }

        void PointerHandler.PointerRelease(PointerState state)
        {
            RoutePointerEventAlt(ApplyInputPress, Handlers, Context, OnPointer, MovedAction, ReleasedAction, Selection, state);
        }

        void PointerHandler.PointerOver(PointerBase args)
        {
            CompletePointerEvent(Handlers, OnPointer, OnPointerSelect, Selection, args);
        }

        void PointerHandler.PointerDrop(PointerBase args)
        {
            CompletePointerEventAlt(Handlers, OnPointer, ApplyInputRelease, Selection, args);
        }

        void PointerHandler.KeyDown(KeyContext key)
        {
            HandleKeyDownCommit(Handlers, Selection, key);
        }

        void PointerHandler.KeyUp(KeyContext key)
        {
            HandleKeyCommit(ApplyInputPress, Handlers, Selection, key);
        }
    }

    internal sealed class PrototypeCallbackHandler
    {
        public FSharpFunc<FSharpOption<PointerBase>, Unit> Callback;

        public PrototypeCallbackHandler(FSharpFunc<FSharpOption<PointerBase>, Unit> callback)
        {
            Callback = callback;
        }

        /// <summary>
        /// Calls the cancel function with no pointer arguments, so a cancelled prototype is removed
        /// without PointerLeave.
        /// </summary>
        internal void OnCallback(object sender, EventArgs e)
        {
            Callback.Invoke(null);
        }
    }

    internal sealed partial class CursorSession : IDisposable
    {
        /// <summary>
        /// Undoes BeginInteraction: it holds the holder, the stored selected-event delegate and the
        /// input attachment.
        /// </summary>
        public SelectionHolder Host;
        public EventHandler<EventArgs> Handler;
        public IDisposable Disposable;

        void IDisposable.Dispose()
        {
            // The stored delegate is the instance that was added, so removal matches. The input
            // attachment is disposed afterwards.
            RemoveSourceHandler(Host, Handler, null);
            Disposable.Dispose();
        }
    }
}
