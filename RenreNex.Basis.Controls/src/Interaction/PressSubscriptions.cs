/*
 * Turns left-button presses on a view's overlay canvas into disposable subscriptions, and holds
 * the small function objects used for click-selection, item filtering, and released and key event
 * handling. Each Observe method wraps the overlay's PointerPressed event as an F# event through
 * RuntimeHelpers.CreateEvent, using an add function, a remove function and an adapter factory that
 * all refer to the same overlay. It then filters that event to presses where the left button is
 * down relative to the view, subscribes a per-view callback, and returns the IDisposable that
 * detaches it. ObserveLeftPressWithoutShift adds a second filter that drops Shift presses.
 * ApplyPressToItems applies a press to the head of an item list; it is reached through
 * SpecializerFactory and ListHandler, which carry the pointer state and document. The remaining
 * objects are stateless predicates and converters for entries, bindings, released events and key
 * events.
 */
namespace Interaction {
  using System;
  using Avalonia.Input;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Control;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Core.CompilerServices;
  using Documents;
  using Editing;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class PressSubscriptions {
    /// <summary>
    /// Subscribes a PressSourceCapture for this view to left-button presses on view.Overlay. The
    /// overlay handler is attached only when the filtered observable is subscribed, and it is
    /// detached again when the returned IDisposable is disposed. Calling this twice creates two
    /// independent handlers on the same overlay.
    /// </summary>
    public static IDisposable ObserveLeftPress(CenteringView view) {
      // The callback is built before the event pipeline and holds the view, so each press that
      // passes the filter reaches a callback tied to this view.
      FSharpFunc<PointerPressedEventArgs, Unit> onPress = new PressSourceCapture(view);
      // Overlay is read once, and that one reference is shared by the add and remove functions.
      // Disposal therefore removes the handler from the element it was added to, even if
      // view.Overlay later returns a different canvas.
      OverlayCanvas overlay = view.Overlay;
      // CreateEvent uses the adapter factory to turn the F# handler into an EventHandler delegate.
      // It passes that same delegate instance to both the add and remove functions, which is what
      // lets the -= in RemovePressedHandler find and remove it.
      IEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs> pressed = RuntimeHelpers.CreateEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs>(
        new AddPressedHandler(overlay), new RemovePressedHandler(overlay), PressedAdapterFactory.Instance);
      // Filter runs LeftButtonPressedFilter on every press, and only events for which it returns
      // true reach onPress. Disposing the returned object unsubscribes through the filter down to
      // the overlay event.
      return CommonExtensions.SubscribeToObservable(ObservableModule.Filter<PointerPressedEventArgs>(new LeftButtonPressedFilter(view), pressed), onPress);
    }
    /// <summary>
    /// Builds the same left-button pipeline as ObserveLeftPress, but with PressSourceHolder as the
    /// subscriber and its own set of add, remove, adapter and filter objects. The behaviour seen at
    /// the overlay is identical.
    /// </summary>
    public static IDisposable ObserveLeftPressVariant(CenteringView view) {
      // The subscriber is a PressSourceHolder capturing the view. It receives only presses that
      // pass LeftButtonPressedFilterSecond.
      FSharpFunc<PointerPressedEventArgs, Unit> onPress = new PressSourceHolder(view);
      OverlayCanvas overlay = view.Overlay;
      // The Second helper classes are used here, so this subscription's add and remove work on the
      // overlay captured on the line above.
      IEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs> pressed = RuntimeHelpers.CreateEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs>(
        new AddPressedHandlerSecond(overlay), new RemovePressedHandlerSecond(overlay), PressedAdapterFactorySecond.Instance);
      return CommonExtensions.SubscribeToObservable(ObservableModule.Filter<PointerPressedEventArgs>(new LeftButtonPressedFilterSecond(view), pressed), onPress);
    }
    /// <summary>
    /// Builds the same left-button pipeline again, this time delivering to
    /// PressSourceCapturePrimary through the Third set of helper objects.
    /// </summary>
    public static IDisposable ObserveLeftPressAlternate(CenteringView view) {
      FSharpFunc<PointerPressedEventArgs, Unit> onPress = new PressSourceCapturePrimary(view);
      OverlayCanvas overlay = view.Overlay;
      IEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs> pressed = RuntimeHelpers.CreateEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs>(
        new AddPressedHandlerThird(overlay), new RemovePressedHandlerThird(overlay), PressedAdapterFactoryThird.Instance);
      // As in the other Observe methods, disposing the result removes the handler that CreateEvent
      // attached to the captured overlay.
      return CommonExtensions.SubscribeToObservable(ObservableModule.Filter<PointerPressedEventArgs>(new LeftButtonPressedFilterThird(view), pressed), onPress);
    }
    /// <summary>
    /// Like ObserveLeftPress, but a press reaches the callback only when the left button is down
    /// and Shift is not held. A Shift-left press produces no call here.
    /// </summary>
    public static IDisposable ObserveLeftPressWithoutShift(CenteringView view) {
      FSharpFunc<PointerPressedEventArgs, Unit> onPress = new PressSourceCaptureSecond(view);
      // A shared stateless singleton; it reads only the modifiers of each event, so one instance
      // can serve every subscription.
      ShiftNotPressedFilter withoutShift = ShiftNotPressedFilter.Instance;
      OverlayCanvas overlay = view.Overlay;
      IEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs> pressed = RuntimeHelpers.CreateEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs>(
        new AddPressedHandlerFourth(overlay), new RemovePressedHandlerFourth(overlay), PressedAdapterFactoryFourth.Instance);
      // The left-button filter comes first and the Shift filter wraps its output, so a press must
      // pass both. For example, a left press with Control held passes, but a left press with Shift
      // and Control held is dropped by the next filter.
      IObservable<PointerPressedEventArgs> leftPresses = ObservableModule.Filter<PointerPressedEventArgs>(new LeftButtonPressedFilterFourth(view), pressed);
      // Only presses that passed both filters are delivered to PressSourceCaptureSecond. The
      // returned disposable tears down both filter layers and the overlay handler.
      return CommonExtensions.SubscribeToObservable(ObservableModule.Filter<PointerPressedEventArgs>(withoutShift, leftPresses), onPress);
    }
    /// <summary>
    /// Applies a click to the first element of items. The element is treated as an EntryBase, and
    /// every later element is ignored. With Shift held, the entry's selected flag is toggled.
    /// Without Shift, an unselected entry becomes the only selection after the document's selection
    /// and open entries are cleared. An entry that is already selected is left unchanged, and
    /// nothing else changes either.
    /// </summary>
    internal static void ApplyPressToItems<T>(PointerState pointer, Document document, FSharpList<T> items) {
      // An empty list means the press hit no item, so the method returns without touching the
      // document's selection.
      if (items.IsEmpty) {
        return;
      }
      // Only the head is read. UnboxGeneric casts it to EntryBase, so callers must pass lists
      // whose elements are EntryBase instances, or the cast fails.
      EntryBase entry = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<EntryBase>(items.Head);
      // The mask test counts Shift even when other modifiers are held too. For example,
      // Shift|Control & Shift equals Shift, so that press toggles.
      if ((pointer.pointerArgs.KeyModifiers & KeyModifiers.Shift) == KeyModifiers.Shift) {
        // Toggling reads the current state first. A selected entry becomes unselected, and an
        // unselected one becomes selected, while other selected entries are kept.
        entry.SetSelected(!entry.IsSelected());
      } else if (!entry.IsSelected()) {
        // Clearing must happen before SetSelected(true); in the other order, the newly selected
        // entry would be removed by this clear.
        document.Selection().Clear();
        // The open entries are cleared together with the selection, so a plain press on a new
        // entry leaves neither collection holding earlier items.
        document.OpenEntries().Clear();
        entry.SetSelected(true);
      }
    }
    /// <summary>
    /// A type function carrying the pointer state and document. Each call to Specialize&lt;T&gt;
    /// yields a ListHandler for lists of T, so the same captured state can handle item lists of any
    /// element type.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class SpecializerFactory : FSharpTypeFunc {
      /// <summary>
      /// The pointer state of the press being handled. ApplyPressToItems reads its modifiers
      /// through pointerArgs.
      /// </summary>
      public PointerState Context;
      /// <summary>
      /// The document whose selection and open entries ApplyPressToItems may clear.
      /// </summary>
      public Document Commands;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal SpecializerFactory(PointerState context, Document commands) {
        Context = context;
        Commands = commands;
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public override object Specialize<T>() {
        return new ListHandler<T>(Context, Commands, this);
      }
    }
    /// <summary>
    /// Function from a list of T0 to unit that forwards the list, with the parent's pointer state
    /// and document, to ApplyPressToItems.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class ListHandler<T0> : FSharpFunc<FSharpList<T0>, Unit> {
      /// <summary>
      /// Set from the same value as Parent.Context; Invoke reads the parent's copy, not this one.
      /// </summary>
      public PointerState Context;
      public Document Commands;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public SpecializerFactory Parent;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ListHandler(PointerState context, Document commands, SpecializerFactory parent) {
        Context = context;
        Commands = commands;
        Parent = parent;
      }
      /// <summary>
      /// Only the first element of items is acted on, and an empty list leaves the document
      /// unchanged. See ApplyPressToItems.
      /// </summary>
      public override Unit Invoke(FSharpList<T0> items) {
        SpecializerFactory factory = Parent;
        ApplyPressToItems<T0>(factory.Context, factory.Commands, items);
        // Null is the value F# uses for unit when seen from C#.
        return null;
      }
    }
    [global::System.SerializableAttribute()]
    internal sealed partial class PressSourceCapture : FSharpFunc<PointerPressedEventArgs, Unit> {
      /// <summary>
      /// The view that ObserveLeftPress was called with. There is one instance per subscription,
      /// and it is the callback that receives filtered presses.
      /// </summary>
      public CenteringView Target;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PressSourceCapture(CenteringView target) {
        Target = target;
      }
    }
    /// <summary>
    /// Add function for the first press pipeline. It attaches the delegate made by
    /// PressedAdapterFactory to the overlay's PointerPressed event.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class AddPressedHandler : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal AddPressedHandler(OverlayCanvas element) {
        Element = element;
      }
      /// <summary>
      /// Called when the filtered observable is subscribed; from then on, every press on the
      /// overlay invokes the handler.
      /// </summary>
      public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler) {
        Element.PointerPressed += handler;
        return null;
      }
    }
    /// <summary>
    /// Remove function paired with AddPressedHandler. It detaches a delegate only if it is the same
    /// instance that was added, which CreateEvent guarantees.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class RemovePressedHandler : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal RemovePressedHandler(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler) {
        // Runs when the subscription is disposed. Removing a delegate that is not attached leaves
        // the event unchanged.
        Element.PointerPressed -= handler;
        return null;
      }
    }
    /// <summary>
    /// Wraps a curried F# handler taking the sender and then the args. Its Dispatch method is the
    /// target of the EventHandler delegate placed on the overlay.
    /// </summary>
    [global::System.SerializableAttribute(), global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), global::System.Runtime.CompilerServices.SpecialNameAttribute(), global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PressedEventAdapter {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> Handler;
      public PressedEventAdapter(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler) {
        Handler = handler;
      }
      internal void Dispatch(object sender, PointerPressedEventArgs args) {
        // InvokeFast applies the sender and args in one call, without creating the partial
        // application in between.
        FSharpFunc<object, PointerPressedEventArgs>.InvokeFast<Unit>(Handler, sender, args);
      }
    }
    /// <summary>
    /// Converts an F# handler into an EventHandler delegate by creating a new PressedEventAdapter
    /// each time and binding its Dispatch method.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class PressedAdapterFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>>, EventHandler<PointerPressedEventArgs>> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PressedAdapterFactory() {
      }
      public override EventHandler<PointerPressedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler) {
        // Each call yields a new delegate. CreateEvent calls this once per subscription and reuses
        // the result for both add and remove.
        return new EventHandler<PointerPressedEventArgs>(new PressedEventAdapter(handler).Dispatch);
      }
      /// <summary>
      /// A shared instance; the factory holds no state.
      /// </summary>
      internal static readonly PressedAdapterFactory Instance = new PressedAdapterFactory();
    }
    /// <summary>
    /// Passes a press only if the left button is reported as down. A right or middle press returns
    /// false and is dropped.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class LeftButtonPressedFilter : FSharpFunc<PointerPressedEventArgs, bool> {
      /// <summary>
      /// The view used as the reference element for GetCurrentPoint.
      /// </summary>
      public CenteringView Target;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal LeftButtonPressedFilter(CenteringView target) {
        Target = target;
      }
      public override bool Invoke(PointerPressedEventArgs args) {
        // The point is taken relative to the captured view. Only its button properties are used
        // here, not its position.
        PointerPoint point = args.GetCurrentPoint(Target);
        return point.Properties.IsLeftButtonPressed;
      }
    }
    [global::System.SerializableAttribute()]
    internal sealed partial class PressSourceHolder : FSharpFunc<PointerPressedEventArgs, Unit> {
      /// <summary>
      /// The view passed to ObserveLeftPressVariant. It is held by the callback that receives that
      /// method's filtered presses.
      /// </summary>
      public CenteringView Target;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PressSourceHolder(CenteringView target) {
        Target = target;
      }
    }
    /// <summary>
    /// Add function for ObserveLeftPressVariant; it attaches the delegate to the overlay captured
    /// in that method.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class AddPressedHandlerSecond : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal AddPressedHandlerSecond(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler) {
        Element.PointerPressed += handler;
        return null;
      }
    }
    /// <summary>
    /// Remove function for ObserveLeftPressVariant; it detaches the same delegate instance from the
    /// same overlay.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class RemovePressedHandlerSecond : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal RemovePressedHandlerSecond(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler) {
        Element.PointerPressed -= handler;
        return null;
      }
    }
    /// <summary>
    /// Holds the F# handler for the second press pipeline and forwards the sender and args to it in
    /// Dispatch.
    /// </summary>
    [global::System.SerializableAttribute(), global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), global::System.Runtime.CompilerServices.SpecialNameAttribute(), global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PressedEventAdapterSecond {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> Handler;
      public PressedEventAdapterSecond(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler) {
        Handler = handler;
      }
      internal void Dispatch(object sender, PointerPressedEventArgs args) {
        FSharpFunc<object, PointerPressedEventArgs>.InvokeFast<Unit>(Handler, sender, args);
      }
    }
    /// <summary>
    /// Builds the EventHandler delegate for ObserveLeftPressVariant from a new
    /// PressedEventAdapterSecond.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class PressedAdapterFactorySecond : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>>, EventHandler<PointerPressedEventArgs>> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PressedAdapterFactorySecond() {
      }
      public override EventHandler<PointerPressedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler) {
        return new EventHandler<PointerPressedEventArgs>(new PressedEventAdapterSecond(handler).Dispatch);
      }
      internal static readonly PressedAdapterFactorySecond Instance = new PressedAdapterFactorySecond();
    }
    /// <summary>
    /// Left-button test for ObserveLeftPressVariant, evaluated relative to the view given to that
    /// method.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class LeftButtonPressedFilterSecond : FSharpFunc<PointerPressedEventArgs, bool> {
      public CenteringView Target;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal LeftButtonPressedFilterSecond(CenteringView target) {
        Target = target;
      }
      public override bool Invoke(PointerPressedEventArgs args) {
        PointerPoint point = args.GetCurrentPoint(Target);
        return point.Properties.IsLeftButtonPressed;
      }
    }
    /// <summary>
    /// Returns true for entries that are not selected, so when it is used as a filter it keeps only
    /// unselected entries.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class UnselectedItemFilter : FSharpFunc<EntryBase, bool> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal UnselectedItemFilter() {
      }
      public override bool Invoke(EntryBase entry) {
        return !entry.IsSelected();
      }
      internal static readonly UnselectedItemFilter Instance = new UnselectedItemFilter();
    }
    /// <summary>
    /// Casts a Binding to EntryBase with UnboxGeneric. This works only for bindings that are
    /// EntryBase instances.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class ItemUnboxer : FSharpFunc<Binding, EntryBase> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ItemUnboxer() {
      }
      public override EntryBase Invoke(Binding binding) {
        return LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<EntryBase>(binding);
      }
      internal static readonly ItemUnboxer Instance = new ItemUnboxer();
    }
    /// <summary>
    /// Same test as UnselectedItemFilter: true exactly when the entry reports that it is not
    /// selected.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class UnselectedItemFilterSecond : FSharpFunc<EntryBase, bool> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal UnselectedItemFilterSecond() {
      }
      public override bool Invoke(EntryBase entry) {
        return !entry.IsSelected();
      }
      internal static readonly UnselectedItemFilterSecond Instance = new UnselectedItemFilterSecond();
    }
    /// <summary>
    /// Same cast as ItemUnboxer: a Binding becomes an EntryBase when it is one.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class ItemUnboxerSecond : FSharpFunc<Binding, EntryBase> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ItemUnboxerSecond() {
      }
      public override EntryBase Invoke(Binding binding) {
        return LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<EntryBase>(binding);
      }
      internal static readonly ItemUnboxerSecond Instance = new ItemUnboxerSecond();
    }
    /// <summary>
    /// Ignores its argument and returns unit; usable wherever a unit-to-unit function is needed.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class UnitIdentity : FSharpFunc<Unit, Unit> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal UnitIdentity() {
      }
      public override Unit Invoke(Unit value) {
        return null;
      }
      internal static readonly UnitIdentity Instance = new UnitIdentity();
    }
    /// <summary>
    /// Returns the released-event args unchanged, typed as their base PointerEventArgs.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class ReleasedArgsIdentity : FSharpFunc<PointerReleasedEventArgs, PointerEventArgs> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ReleasedArgsIdentity() {
      }
      public override PointerEventArgs Invoke(PointerReleasedEventArgs args) {
        return args;
      }
      internal static readonly ReleasedArgsIdentity Instance = new ReleasedArgsIdentity();
    }
    /// <summary>
    /// Add function for a released-event pipeline; it attaches the delegate to the overlay's
    /// PointerReleased event.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class AddReleasedHandler : FSharpFunc<EventHandler<PointerReleasedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal AddReleasedHandler(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerReleasedEventArgs> handler) {
        Element.PointerReleased += handler;
        return null;
      }
    }
    /// <summary>
    /// Remove function paired with AddReleasedHandler. It must be given the same delegate instance
    /// for the handler to come off PointerReleased.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class RemoveReleasedHandler : FSharpFunc<EventHandler<PointerReleasedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal RemoveReleasedHandler(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerReleasedEventArgs> handler) {
        Element.PointerReleased -= handler;
        return null;
      }
    }
    /// <summary>
    /// Holds the curried F# handler for released events and forwards the sender and args from
    /// Dispatch.
    /// </summary>
    [global::System.SerializableAttribute(), global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), global::System.Runtime.CompilerServices.SpecialNameAttribute(), global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ReleasedEventAdapter {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> Handler;
      public ReleasedEventAdapter(FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> handler) {
        Handler = handler;
      }
      internal void Dispatch(object sender, PointerReleasedEventArgs args) {
        // Both arguments are applied in one call, as with the press adapters.
        FSharpFunc<object, PointerReleasedEventArgs>.InvokeFast<Unit>(Handler, sender, args);
      }
    }
    /// <summary>
    /// Creates the PointerReleased delegate from a new ReleasedEventAdapter for each F# handler.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class ReleasedAdapterFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>>, EventHandler<PointerReleasedEventArgs>> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ReleasedAdapterFactory() {
      }
      public override EventHandler<PointerReleasedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> handler) {
        return new EventHandler<PointerReleasedEventArgs>(new ReleasedEventAdapter(handler).Dispatch);
      }
      internal static readonly ReleasedAdapterFactory Instance = new ReleasedAdapterFactory();
    }
    /// <summary>
    /// Passes a release only when InitialPressMouseButton, the button whose press started the
    /// gesture, is the left button.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class PrimaryButtonReleasedFilter : FSharpFunc<PointerReleasedEventArgs, bool> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PrimaryButtonReleasedFilter() {
      }
      public override bool Invoke(PointerReleasedEventArgs args) {
        // Releases that follow a right or middle press return false and are dropped.
        return args.InitialPressMouseButton == MouseButton.Left;
      }
      internal static readonly PrimaryButtonReleasedFilter Instance = new PrimaryButtonReleasedFilter();
    }
    /// <summary>
    /// Returns the key args unchanged, typed as EventArgs.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class KeyArgsIdentity : FSharpFunc<KeyEventArgs, EventArgs> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal KeyArgsIdentity() {
      }
      public override EventArgs Invoke(KeyEventArgs args) {
        return args;
      }
      internal static readonly KeyArgsIdentity Instance = new KeyArgsIdentity();
    }
    /// <summary>
    /// Passes a key event only when its Key is Key.Escape; it returns false for every other key.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class EnterKeyFilter : FSharpFunc<KeyEventArgs, bool> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal EnterKeyFilter() {
      }
      public override bool Invoke(KeyEventArgs args) {
        return args.Key == Key.Escape;
      }
      internal static readonly EnterKeyFilter Instance = new EnterKeyFilter();
    }
    [global::System.SerializableAttribute()]
    internal sealed partial class PressSourceCapturePrimary : FSharpFunc<PointerPressedEventArgs, Unit> {
      /// <summary>
      /// The view passed to ObserveLeftPressAlternate. It is held by the callback that receives
      /// that method's presses.
      /// </summary>
      public CenteringView Target;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PressSourceCapturePrimary(CenteringView target) {
        Target = target;
      }
    }
    /// <summary>
    /// Add function for ObserveLeftPressAlternate, attaching to the overlay captured in that
    /// method.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class AddPressedHandlerThird : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal AddPressedHandlerThird(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler) {
        Element.PointerPressed += handler;
        return null;
      }
    }
    /// <summary>
    /// Remove function for ObserveLeftPressAlternate; it is given the same delegate that the add
    /// function attached.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class RemovePressedHandlerThird : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal RemovePressedHandlerThird(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler) {
        Element.PointerPressed -= handler;
        return null;
      }
    }
    /// <summary>
    /// Holds the F# handler for the third press pipeline and forwards each press to it.
    /// </summary>
    [global::System.SerializableAttribute(), global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), global::System.Runtime.CompilerServices.SpecialNameAttribute(), global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PressedEventAdapterThird {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> Handler;
      public PressedEventAdapterThird(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler) {
        Handler = handler;
      }
      internal void Dispatch(object sender, PointerPressedEventArgs args) {
        FSharpFunc<object, PointerPressedEventArgs>.InvokeFast<Unit>(Handler, sender, args);
      }
    }
    /// <summary>
    /// Builds the delegate for ObserveLeftPressAlternate from a new PressedEventAdapterThird.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class PressedAdapterFactoryThird : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>>, EventHandler<PointerPressedEventArgs>> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PressedAdapterFactoryThird() {
      }
      public override EventHandler<PointerPressedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler) {
        return new EventHandler<PointerPressedEventArgs>(new PressedEventAdapterThird(handler).Dispatch);
      }
      internal static readonly PressedAdapterFactoryThird Instance = new PressedAdapterFactoryThird();
    }
    /// <summary>
    /// Left-button test for ObserveLeftPressAlternate, taken relative to that method's view.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class LeftButtonPressedFilterThird : FSharpFunc<PointerPressedEventArgs, bool> {
      public CenteringView Target;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal LeftButtonPressedFilterThird(CenteringView target) {
        Target = target;
      }
      public override bool Invoke(PointerPressedEventArgs args) {
        PointerPoint point = args.GetCurrentPoint(Target);
        return point.Properties.IsLeftButtonPressed;
      }
    }
    /// <summary>
    /// Returns true when any of three checks on binding.BK() holds. They are tested in order and
    /// stop at the first true result.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class SelectableItemFilter : FSharpFunc<Binding, bool> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal SelectableItemFilter() {
      }
      public override bool Invoke(Binding binding) {
        // The first two checks are tried first; if either is true, the third is never evaluated.
        if (binding.BK().ak() || binding.BK().aL()) {
          return true;
        }
        // Reached only when both earlier checks are false, so this check alone decides the result.
        return binding.BK().al();
      }
      internal static readonly SelectableItemFilter Instance = new SelectableItemFilter();
    }
    /// <summary>
    /// Returns the released args unchanged as PointerEventArgs, the same as ReleasedArgsIdentity.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class ReleasedArgsIdentitySecond : FSharpFunc<PointerReleasedEventArgs, PointerEventArgs> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ReleasedArgsIdentitySecond() {
      }
      public override PointerEventArgs Invoke(PointerReleasedEventArgs args) {
        return args;
      }
      internal static readonly ReleasedArgsIdentitySecond Instance = new ReleasedArgsIdentitySecond();
    }
    /// <summary>
    /// Second add function for PointerReleased, again tied to a single captured overlay.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class AddReleasedHandlerSecond : FSharpFunc<EventHandler<PointerReleasedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal AddReleasedHandlerSecond(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerReleasedEventArgs> handler) {
        Element.PointerReleased += handler;
        return null;
      }
    }
    /// <summary>
    /// Second remove function for PointerReleased; it must receive the delegate that
    /// AddReleasedHandlerSecond attached.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class RemoveReleasedHandlerSecond : FSharpFunc<EventHandler<PointerReleasedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal RemoveReleasedHandlerSecond(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerReleasedEventArgs> handler) {
        Element.PointerReleased -= handler;
        return null;
      }
    }
    /// <summary>
    /// Holds the F# handler for the second released-event pipeline and forwards each release to it.
    /// </summary>
    [global::System.SerializableAttribute(), global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), global::System.Runtime.CompilerServices.SpecialNameAttribute(), global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ReleasedEventAdapterSecond {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> Handler;
      public ReleasedEventAdapterSecond(FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> handler) {
        Handler = handler;
      }
      internal void Dispatch(object sender, PointerReleasedEventArgs args) {
        FSharpFunc<object, PointerReleasedEventArgs>.InvokeFast<Unit>(Handler, sender, args);
      }
    }
    /// <summary>
    /// Creates the PointerReleased delegate from a new ReleasedEventAdapterSecond.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class ReleasedAdapterFactorySecond : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>>, EventHandler<PointerReleasedEventArgs>> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ReleasedAdapterFactorySecond() {
      }
      public override EventHandler<PointerReleasedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> handler) {
        return new EventHandler<PointerReleasedEventArgs>(new ReleasedEventAdapterSecond(handler).Dispatch);
      }
      internal static readonly ReleasedAdapterFactorySecond Instance = new ReleasedAdapterFactorySecond();
    }
    /// <summary>
    /// Same rule as PrimaryButtonReleasedFilter: true only when the gesture began with a
    /// left-button press.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class PrimaryButtonReleasedFilterSecond : FSharpFunc<PointerReleasedEventArgs, bool> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PrimaryButtonReleasedFilterSecond() {
      }
      public override bool Invoke(PointerReleasedEventArgs args) {
        return args.InitialPressMouseButton == MouseButton.Left;
      }
      internal static readonly PrimaryButtonReleasedFilterSecond Instance = new PrimaryButtonReleasedFilterSecond();
    }
    /// <summary>
    /// Returns key args unchanged as EventArgs.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class KeyArgsIdentitySecond : FSharpFunc<KeyEventArgs, EventArgs> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal KeyArgsIdentitySecond() {
      }
      public override EventArgs Invoke(KeyEventArgs args) {
        return args;
      }
      internal static readonly KeyArgsIdentitySecond Instance = new KeyArgsIdentitySecond();
    }
    /// <summary>
    /// Same rule as EnterKeyFilter: true only for Key.Escape.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class EnterKeyFilterSecond : FSharpFunc<KeyEventArgs, bool> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal EnterKeyFilterSecond() {
      }
      public override bool Invoke(KeyEventArgs args) {
        return args.Key == Key.Escape;
      }
      internal static readonly EnterKeyFilterSecond Instance = new EnterKeyFilterSecond();
    }
    [global::System.SerializableAttribute()]
    internal sealed partial class PressSourceCaptureSecond : FSharpFunc<PointerPressedEventArgs, Unit> {
      /// <summary>
      /// The view passed to ObserveLeftPressWithoutShift. It is held by the callback that receives
      /// presses that passed both filters.
      /// </summary>
      public CenteringView Target;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PressSourceCaptureSecond(CenteringView target) {
        Target = target;
      }
    }
    /// <summary>
    /// Passes a press only when Shift is absent from its modifiers. Other modifiers do not matter
    /// here.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class ShiftNotPressedFilter : FSharpFunc<PointerPressedEventArgs, bool> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ShiftNotPressedFilter() {
      }
      public override bool Invoke(PointerPressedEventArgs args) {
        // Example: with Control only, Control & Shift is None, so the result is true. With
        // Shift|Alt, the masked value is Shift, so the result is false.
        return (args.KeyModifiers & KeyModifiers.Shift) != KeyModifiers.Shift;
      }
      internal static readonly ShiftNotPressedFilter Instance = new ShiftNotPressedFilter();
    }
    /// <summary>
    /// Add function for ObserveLeftPressWithoutShift's overlay event.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class AddPressedHandlerFourth : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal AddPressedHandlerFourth(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler) {
        Element.PointerPressed += handler;
        return null;
      }
    }
    /// <summary>
    /// Remove function for ObserveLeftPressWithoutShift; it detaches the delegate that
    /// AddPressedHandlerFourth attached.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class RemovePressedHandlerFourth : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public OverlayCanvas Element;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal RemovePressedHandlerFourth(OverlayCanvas element) {
        Element = element;
      }
      public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler) {
        Element.PointerPressed -= handler;
        return null;
      }
    }
    /// <summary>
    /// Holds the F# handler for the fourth press pipeline. It forwards every press, before either
    /// filter runs.
    /// </summary>
    [global::System.SerializableAttribute(), global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), global::System.Runtime.CompilerServices.SpecialNameAttribute(), global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PressedEventAdapterFourth {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> Handler;
      public PressedEventAdapterFourth(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler) {
        Handler = handler;
      }
      internal void Dispatch(object sender, PointerPressedEventArgs args) {
        FSharpFunc<object, PointerPressedEventArgs>.InvokeFast<Unit>(Handler, sender, args);
      }
    }
    /// <summary>
    /// Builds the delegate for ObserveLeftPressWithoutShift from a new PressedEventAdapterFourth.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class PressedAdapterFactoryFourth : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>>, EventHandler<PointerPressedEventArgs>> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PressedAdapterFactoryFourth() {
      }
      public override EventHandler<PointerPressedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler) {
        return new EventHandler<PointerPressedEventArgs>(new PressedEventAdapterFourth(handler).Dispatch);
      }
      internal static readonly PressedAdapterFactoryFourth Instance = new PressedAdapterFactoryFourth();
    }
    /// <summary>
    /// Left-button test for ObserveLeftPressWithoutShift. It runs before ShiftNotPressedFilter, so
    /// a Shift press is checked here first and then dropped by that filter.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class LeftButtonPressedFilterFourth : FSharpFunc<PointerPressedEventArgs, bool> {
      public CenteringView Target;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal LeftButtonPressedFilterFourth(CenteringView target) {
        Target = target;
      }
      public override bool Invoke(PointerPressedEventArgs args) {
        PointerPoint point = args.GetCurrentPoint(Target);
        return point.Properties.IsLeftButtonPressed;
      }
    }
  }
}
