/*
 * Sets up the cursor fields on MouseDragHandler and the reference cell on MouseMoveSubscriber, and
 * defines the small adapter, closure and factory types that link WPF elements, commands and events
 * to D, MouseEventWrapper, Items.k and h.a. FindTaggedAncestor climbs the logical parents of an
 * element to the first one whose Tag is an IVisualHost. The forwarders, ICommand adapters and
 * event bridges turn .NET event and command calls into method calls on captured owners, and turn
 * curried F# handlers into EventHandler<EventArgs> delegates. The lazy factories build D,
 * MouseButtonDownHandlerFactory, IContainerElement and Items.k from shared nested Lazy cells, so
 * the first three can each hold a Lazy<IChartHost> that has not yet been forced.
 */
using System;
using System.Threading;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace App.Controls;

/// <summary>
/// The static constructor runs before the first use of a static member of this class, such as
/// FindTaggedAncestor. The nested types have their own type initializers, so using only them does
/// not run it.
/// </summary>
internal static class ElementLookup {
    internal static int InitStage;

    /// <summary>
    /// Each cursor field is written before the following Volatile.Write to MouseDragHandler.gv,
    /// which has release semantics. A thread that reads gv with Volatile.Read and sees a value n
    /// therefore also sees every cursor stored before step n. For example, reading 3 means gn, go,
    /// gp and gq are set.
    /// </summary>
    static ElementLookup() {
        MouseDragHandler.gn = Cursors.SizeNS;
        Volatile.Write(ref MouseDragHandler.gv, 0);
        MouseDragHandler.go = Cursors.SizeWE;
        Volatile.Write(ref MouseDragHandler.gv, 1);
        MouseDragHandler.gp = Cursors.SizeAll;
        Volatile.Write(ref MouseDragHandler.gv, 2);
        // The diagonal cursors are paired: gq and gt both get SizeNESW, and gr and gs both get
        // SizeNWSE.
        MouseDragHandler.gq = Cursors.SizeNESW;
        Volatile.Write(ref MouseDragHandler.gv, 3);
        MouseDragHandler.gr = Cursors.SizeNWSE;
        Volatile.Write(ref MouseDragHandler.gv, 4);
        MouseDragHandler.gs = Cursors.SizeNWSE;
        Volatile.Write(ref MouseDragHandler.gv, 5);
        MouseDragHandler.gt = Cursors.SizeNESW;
        Volatile.Write(ref MouseDragHandler.gv, 6);
        // gu is the last cursor stored, so gv ends at 7 once all eight fields are filled.
        MouseDragHandler.gu = Cursors.Cross;
        Volatile.Write(ref MouseDragHandler.gv, 7);
        // The cell starts out holding null, which is how F# represents None for FSharpOption.
        // Readers of hb see no subscriber until Some is stored in it. hc is then set to 1 with the
        // same release ordering.
        MouseMoveSubscriber.hb = new FSharpRef<FSharpOption<MouseMoveSubscriber>>(null);
        Volatile.Write(ref MouseMoveSubscriber.hc, 1);
    }

    /// <summary>
    /// Returns Some(host.Visual()) for the first element, starting at af itself, whose Tag is an
    /// IVisualHost, and None (null) otherwise. It steps through FrameworkElement.Parent, which is
    /// the logical parent. Example: for a Rectangle with no host tag inside a Grid tagged with a
    /// host, the Rectangle case moves af to the Grid, and the Panel case returns Some of that
    /// host's Visual().
    /// </summary>
    internal static FSharpOption<IVisualSource> FindTaggedAncestor(DependencyObject af) {
        while (true) {
            // Shape, Panel and Control are unrelated classes, so the order of these cases does not
            // change which case matches.
            switch (af) {
                // Reached when the start element is null, or when the walk passes the logical
                // root, whose Parent is null.
                case null: return null;
                case Shape ag: {
                    // Only an IVisualHost Tag ends the search. A Tag of any other type, or a null
                    // Tag, sends the walk on to the parent.
                    if (((FrameworkElement)ag).Tag is IVisualHost aj)
                        return FSharpOption<IVisualSource>.Some(aj.Visual());
                    else
                        af = ((FrameworkElement)ag).Parent;
                    // This break leaves only the switch statement. The enclosing while loop then
                    // runs the type test again on the new af.
                    break;
                }
                case Panel ak: {
                    if (((FrameworkElement)ak).Tag is IVisualHost ai)
                        return FSharpOption<IVisualSource>.Some(ai.Visual());
                    else
                        af = ((FrameworkElement)ak).Parent;
                    break;
                }
                case System.Windows.Controls.Control al: {
                    if (((FrameworkElement)al).Tag is IVisualHost ah)
                        return FSharpOption<IVisualSource>.Some(ah.Visual());
                    else
                        af = ((FrameworkElement)al).Parent;
                    break;
                }
                // Any other type stops the search with None, even when one of its own ancestors is
                // tagged. For example, a TextBlock or a Border (a Decorator) between the start
                // element and the tagged host ends the walk there.
                default: return null;
            }
        }
    }

    /// <summary>
    /// F# predicate that is true exactly when the given global::b.k instance also implements
    /// IVisualSource at run time.
    /// </summary>
    internal sealed class ItemPredicate : FSharpFunc<global::b.k, bool> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ItemPredicate() {
            
        }
        public override bool Invoke(global::b.k af) {
            // Boxing to object lets the pattern test accept any b.k whose runtime type implements
            // IVisualSource, whatever the static relation between the two types.
            object ag = af;
            switch (ag) {
                case IVisualSource _: return true;
                default: return false;
            }
        }
        /// <summary>
        /// Shared single instance. The function holds no state, so one instance serves every
        /// caller.
        /// </summary>
        internal static readonly ItemPredicate Instance = new ItemPredicate();
    }

    /// <summary>
    /// Event target bound to a D. Each of these forwarder classes ignores the sender and passes
    /// ag.A() to one method of Owner. This one calls a, and the others call B, b, C, c, es, d and E
    /// in turn.
    /// </summary>
    internal sealed class AForwarder {
        public D Owner;
        public AForwarder(D af) {
            Owner = af;
        }
        /// <summary>
        /// The signature matches an (object, Items.f) event handler. Owner must be set, or the call
        /// throws a NullReferenceException.
        /// </summary>
        internal void HandleEvent(object af, Items.f ag) {
            Owner.a(ag.A());
        }
    }

    internal sealed class BForwarder {
        public D Owner;
        public BForwarder(D af) {
            Owner = af;
        }
        internal void HandleEvent(object af, Items.f ag) {
            Owner.B(ag.A());
        }
    }

    internal sealed class LowerBForwarder {
        public D Owner;
        public LowerBForwarder(D af) {
            Owner = af;
        }
        internal void HandleEvent(object af, Items.f ag) {
            Owner.b(ag.A());
        }
    }

    internal sealed class CForwarder {
        public D Owner;
        public CForwarder(D af) {
            Owner = af;
        }
        internal void HandleEvent(object af, Items.f ag) {
            Owner.C(ag.A());
        }
    }

    internal sealed class LowerCForwarder {
        public D Owner;
        public LowerCForwarder(D af) {
            Owner = af;
        }
        internal void HandleEvent(object af, Items.f ag) {
            Owner.c(ag.A());
        }
    }

    /// <summary>
    /// Despite its name, this forwarder calls Owner.es and not a method named D.
    /// </summary>
    internal sealed class DForwarder {
        public D Owner;
        public DForwarder(D af) {
            Owner = af;
        }
        internal void HandleEvent(object af, Items.f ag) {
            Owner.es(ag.A());
        }
    }

    internal sealed class LowerDForwarder {
        public D Owner;
        public LowerDForwarder(D af) {
            Owner = af;
        }
        internal void HandleEvent(object af, Items.f ag) {
            Owner.d(ag.A());
        }
    }

    internal sealed class EForwarder {
        public D Owner;
        public EForwarder(D af) {
            Owner = af;
        }
        internal void HandleEvent(object af, Items.f ag) {
            Owner.E(ag.A());
        }
    }

    /// <summary>
    /// Maps an IVisualSource to its global::h.a by calling Callback() on it. The shared Instance is
    /// stateless.
    /// </summary>
    internal sealed class ItemConverter : FSharpFunc<IVisualSource, global::h.a> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ItemConverter() {
            
        }
        public override global::h.a Invoke(IVisualSource af) {
            return af.Callback();
        }
        internal static readonly ItemConverter Instance = new ItemConverter();
    }

    /// <summary>
    /// Behaves the same as ItemConverter: it returns af.Callback().
    /// </summary>
    internal sealed class ItemConverterTwo : FSharpFunc<IVisualSource, global::h.a> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ItemConverterTwo() {
            
        }
        public override global::h.a Invoke(IVisualSource af) {
            return af.Callback();
        }
        internal static readonly ItemConverterTwo Instance = new ItemConverterTwo();
    }

    /// <summary>
    /// F# handler that re-raises an EventArgs through Owner.fn, using the object in Cell as the
    /// sender rather than Owner itself.
    /// </summary>
    internal sealed class FnTriggerHandler : FSharpFunc<EventArgs, Unit> {
        public HandleHeightDragFunc Owner;
        public FSharpRef<HandleHeightDragFunc> Cell;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal FnTriggerHandler(HandleHeightDragFunc af, FSharpRef<HandleHeightDragFunc> ag) {
            this.Owner = af;
            Cell = ag;
        }
        public override Unit Invoke(EventArgs af) {
            // CheckThis throws an InvalidOperationException if Cell.contents is still null, so
            // this handler must not run before the cell has been filled. The function returns
            // null, which is F# unit.
            Owner.fn.Trigger((object)LanguagePrimitives.IntrinsicFunctions.CheckThis(Cell.contents), af); return null;
        }
    }

    /// <summary>
    /// Same as FnTriggerHandler, but it triggers Owner.fm with the cell's contents as the sender.
    /// </summary>
    internal sealed class FmTriggerHandler : FSharpFunc<EventArgs, Unit> {
        public HandleHeightDragFunc Owner;
        public FSharpRef<HandleHeightDragFunc> Cell;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal FmTriggerHandler(HandleHeightDragFunc af, FSharpRef<HandleHeightDragFunc> ag) {
            this.Owner = af;
            Cell = ag;
        }
        public override Unit Invoke(EventArgs af) {
            Owner.fm.Trigger((object)LanguagePrimitives.IntrinsicFunctions.CheckThis(Cell.contents), af); return null;
        }
    }

    /// <summary>
    /// Captures an IChartHost together with a reference cell of the same type.
    /// </summary>
    internal sealed class ClosureJ : FSharpFunc<EventArgs, Unit> {
        public IChartHost Owner;
        public FSharpRef<IChartHost> Cell;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ClosureJ(IChartHost af, FSharpRef<IChartHost> ag) {
            this.Owner = af;
            Cell = ag;
        }
    }

    /// <summary>
    /// Run takes no arguments, so it can be bound as a parameterless delegate that calls a() on the
    /// captured Marker.
    /// </summary>
    internal sealed class MRunner {
        public Marker Target;
        public MRunner(Marker af) {
            Target = af;
        }
        internal void Run() {
            Target.a();
        }
    }

    /// <summary>
    /// Parameterless runner that calls D() on the gw member of the captured Marker.
    /// </summary>
    internal sealed class GwRunner {
        public Marker Target;
        public GwRunner(Marker af) {
            Target = af;
        }
        internal void Run() {
            Target.gw.D();
        }
    }

    /// <summary>
    /// ICommand adapter over a MouseEventWrapper. Execute calls G(), CanExecute returns the field
    /// hj, and both ignore the command parameter. Command has no constructor argument, so it must
    /// be assigned before the command is bound.
    /// </summary>
    internal sealed class CommandG : ICommand {
        public MouseEventWrapper Command;
        void ICommand.Execute(object af) {
               Command.G();
        }
        /// <summary>
        /// CanExecute reads a field and does not compute anything. WPF command sources ask again
        /// only when CanExecuteChanged fires, so a change to hj shows in the UI only after hp is
        /// triggered.
        /// </summary>
        bool ICommand.CanExecute(object af) {
               return Command.hj;
        }

        /// <summary>
        /// Subscriptions go straight to the published F# event hp. Casting Publish to
        /// IDelegateEvent&lt;EventHandler&gt; lets a plain EventHandler delegate be added and later
        /// removed by the same reference.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged {
            add {
                    ((IDelegateEvent<EventHandler>)Command.hp.Publish).AddHandler(value);
                }
            remove {
                    ((IDelegateEvent<EventHandler>)Command.hp.Publish).RemoveHandler(value);
                }
        }
    }

    /// <summary>
    /// Same pattern as CommandG: Execute calls g(), CanExecute returns hk, and changes are
    /// announced through hq.
    /// </summary>
    internal sealed class CommandLowerG : ICommand {
        public MouseEventWrapper Command;
        void ICommand.Execute(object af) {
               Command.g();
        }
        bool ICommand.CanExecute(object af) {
               return Command.hk;
        }

        event EventHandler ICommand.CanExecuteChanged {
            add {
                    ((IDelegateEvent<EventHandler>)Command.hq.Publish).AddHandler(value);
                }
            remove {
                    ((IDelegateEvent<EventHandler>)Command.hq.Publish).RemoveHandler(value);
                }
        }
    }

    /// <summary>
    /// Same pattern: Execute calls H(), CanExecute returns hl, and changes are announced through
    /// hr.
    /// </summary>
    internal sealed class CommandH : ICommand {
        public MouseEventWrapper Command;
        void ICommand.Execute(object af) {
               Command.H();
        }
        bool ICommand.CanExecute(object af) {
               return Command.hl;
        }

        event EventHandler ICommand.CanExecuteChanged {
            add {
                    ((IDelegateEvent<EventHandler>)Command.hr.Publish).AddHandler(value);
                }
            remove {
                    ((IDelegateEvent<EventHandler>)Command.hr.Publish).RemoveHandler(value);
                }
        }
    }

    /// <summary>
    /// Same pattern: Execute calls h(), CanExecute returns hm, and changes are announced through
    /// hs.
    /// </summary>
    internal sealed class CommandLowerH : ICommand {
        public MouseEventWrapper Command;
        void ICommand.Execute(object af) {
               Command.h();
        }
        bool ICommand.CanExecute(object af) {
               return Command.hm;
        }

        event EventHandler ICommand.CanExecuteChanged {
            add {
                    ((IDelegateEvent<EventHandler>)Command.hs.Publish).AddHandler(value);
                }
            remove {
                    ((IDelegateEvent<EventHandler>)Command.hs.Publish).RemoveHandler(value);
                }
        }
    }

    /// <summary>
    /// Same pattern: Execute calls I(), CanExecute returns hn, and changes are announced through
    /// ht.
    /// </summary>
    internal sealed class CommandI : ICommand {
        public MouseEventWrapper Command;
        void ICommand.Execute(object af) {
               Command.I();
        }
        bool ICommand.CanExecute(object af) {
               return Command.hn;
        }

        event EventHandler ICommand.CanExecuteChanged {
            add {
                    ((IDelegateEvent<EventHandler>)Command.ht.Publish).AddHandler(value);
                }
            remove {
                    ((IDelegateEvent<EventHandler>)Command.ht.Publish).RemoveHandler(value);
                }
        }
    }

    /// <summary>
    /// F# function that does nothing and returns unit, which is null at run time. The single
    /// Instance is shared.
    /// </summary>
    internal sealed class UnitFunc : FSharpFunc<Unit, Unit> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UnitFunc() {
            
        }
        public override Unit Invoke(Unit af) {
            return null;
        }
        internal static readonly UnitFunc Instance = new UnitFunc();
    }

    /// <summary>
    /// Event target bound to an Items.k. The sender is the Items.bl that raised the event, and its
    /// aa() value drives the calls.
    /// </summary>
    internal sealed class SelectionHandler {
        public Items.k Owner;
        public SelectionHandler(Items.k af) {
            Owner = af;
        }
        internal void HandleEvent(object af, EventArgs ag) {
               // UnboxGeneric casts the sender to Items.bl, so a sender of any other type makes it
               // throw an InvalidCastException.
               Items.bl ah = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Items.bl>(af);
               object ai = ah.aa();
               switch (ai) {
                   case IVisualSource ak: {
                        // b is called before B. If aa() does not return an IVisualSource, none of
                        // the four calls happen.
                        Owner.b(ak);
                        Owner.B(ak);
                        // aa() is called a second time and cast to global::b.k. It must return a
                        // b.k here, or the cast throws. Only when aC() is true are c and then C
                        // called, after b and B.
                        if (((global::b.k)ah.aa()).aC()) {
                            Owner.c(ak);
                            Owner.C(ak);
                            break;
                        }
                        else
                            break;
                    }
               }
        }
    }

    /// <summary>
    /// Static event handler. It unboxes the sender as global::h.a, casts it to global::C.C, and
    /// when aa() gives an IVisualSource it calls aq() on that source's BK() result.
    /// </summary>
    internal static class EntityEventHandler {
        internal static void HandleEvent(object af, EventArgs ag) {
               global::h.a ah = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::h.a>(af);
               // The cast throws an InvalidCastException if the h.a sender is not also a
               // global::C.C.
               object ai = ((global::C.C)ah).aa();
               switch (ai) {
                   case IVisualSource ak: {
                        ak.BK().aq(); break;
                    }
               }
        }
    }

    /// <summary>
    /// Curried add-handler: it hands the EventHandler&lt;EventArgs&gt; to Source.C and returns
    /// unit.
    /// </summary>
    internal sealed class SubscribeHandler : FSharpFunc<EventHandler<EventArgs>, Unit> {
        public global::b.IEventSource Source;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal SubscribeHandler(global::b.IEventSource af) {
            this.Source = af;
        }
        public override Unit Invoke(EventHandler<EventArgs> af) {
            this.Source.C(af); return null;
        }
    }

    /// <summary>
    /// Counterpart to SubscribeHandler: it passes the same kind of delegate to Source.c, which is
    /// called to remove it.
    /// </summary>
    internal sealed class UnsubscribeHandler : FSharpFunc<EventHandler<EventArgs>, Unit> {
        public global::b.IEventSource Source;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UnsubscribeHandler(global::b.IEventSource af) {
            this.Source = af;
        }
        public override Unit Invoke(EventHandler<EventArgs> af) {
            this.Source.c(af); return null;
        }
    }

    /// <summary>
    /// Holds a curried F# handler (sender, then args) so that its Dispatch method can act as an
    /// EventHandler&lt;EventArgs&gt; target.
    /// </summary>
    internal sealed class FuncEventBridge {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public FuncEventBridge(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> af) {
            Handler = af;
        }
        /// <summary>
        /// InvokeFast applies both arguments in one call when the function supports it. Otherwise
        /// it applies the sender and then the args, so either way the handler sees the pair (af,
        /// ag).
        /// </summary>
        internal void Dispatch(object af, EventArgs ag) {
               FSharpFunc<object, EventArgs>.InvokeFast(Handler, af, ag);
        }
    }

    /// <summary>
    /// Converts a curried F# handler into an EventHandler&lt;EventArgs&gt;. Each call allocates a
    /// new bridge, so two delegates made from the same function are separate delegate objects.
    /// </summary>
    internal sealed class EventBridgeFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal EventBridgeFactory() {
            
        }
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> af) {
            // The delegate's target is the new bridge, and Dispatch forwards to the stored
            // function.
            return new EventHandler<EventArgs>(new FuncEventBridge(af).Dispatch);
        }
        internal static readonly EventBridgeFactory Instance = new EventBridgeFactory();
    }

    /// <summary>
    /// Re-raises an EventArgs through Owner.ii, using the object held in Owner.ic as the sender.
    /// </summary>
    internal sealed class TriggerHandler : FSharpFunc<EventArgs, Unit> {
        public Items.k Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal TriggerHandler(Items.k af) {
            this.Owner = af;
        }
        public override Unit Invoke(EventArgs af) {
            // CheckThis throws if Owner.ic.contents is still null, so this must not run before the
            // cell has been filled.
            Owner.ii.Trigger((object)LanguagePrimitives.IntrinsicFunctions.CheckThis(this.Owner.ic.contents), af); return null;
        }
    }

    /// <summary>
    /// Captures an Items.k together with two EventHandler&lt;EventArgs&gt; delegates, kept in the
    /// order they were given.
    /// </summary>
    internal sealed class SubscribePair : FSharpFunc<SourcesChangedEventArgs, Unit> {
        public Items.k Owner;
        public EventHandler<EventArgs> FirstHandler;
        public EventHandler<EventArgs> SecondHandler;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal SubscribePair(Items.k af, EventHandler<EventArgs> ag, EventHandler<EventArgs> ah) {
            this.Owner = af;
            FirstHandler = ag;
            this.SecondHandler = ah;
        }
    }

    /// <summary>
    /// Add-handler bound to a global::h.a: it passes the delegate to Owner.B.
    /// </summary>
    internal sealed class SubscribeWrapper : FSharpFunc<EventHandler<EventArgs>, Unit> {
        public global::h.a Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal SubscribeWrapper(global::h.a af) {
            this.Owner = af;
        }
        public override Unit Invoke(EventHandler<EventArgs> af) {
            this.Owner.B(af); return null;
        }
    }

    /// <summary>
    /// Remove-handler bound to a global::h.a: it passes the delegate to Owner.b.
    /// </summary>
    internal sealed class UnsubscribeWrapper : FSharpFunc<EventHandler<EventArgs>, Unit> {
        public global::h.a Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UnsubscribeWrapper(global::h.a af) {
            this.Owner = af;
        }
        public override Unit Invoke(EventHandler<EventArgs> af) {
            this.Owner.b(af); return null;
        }
    }

    /// <summary>
    /// Same as FuncEventBridge: Dispatch applies the stored curried handler to the sender and the
    /// args.
    /// </summary>
    internal sealed class FuncEventBridgeR {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public FuncEventBridgeR(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> af) {
            Handler = af;
        }
        internal void Dispatch(object af, EventArgs ag) {
               FSharpFunc<object, EventArgs>.InvokeFast(Handler, af, ag);
        }
    }

    /// <summary>
    /// Same as EventBridgeFactory, but the delegate it makes targets a FuncEventBridgeR.
    /// </summary>
    internal sealed class EventBridgeFactoryS : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal EventBridgeFactoryS() {
            
        }
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> af) {
            return new EventHandler<EventArgs>(new FuncEventBridgeR(af).Dispatch);
        }
        internal static readonly EventBridgeFactoryS Instance = new EventBridgeFactoryS();
    }

    /// <summary>
    /// Same as SubscribePair: it holds an Items.k and two handlers.
    /// </summary>
    internal sealed class SubscribePairS : FSharpFunc<SourcesChangedEventArgs, Unit> {
        public Items.k Owner;
        public EventHandler<EventArgs> FirstHandler;
        public EventHandler<EventArgs> SecondHandler;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal SubscribePairS(Items.k af, EventHandler<EventArgs> ag, EventHandler<EventArgs> ah) {
            this.Owner = af;
            FirstHandler = ag;
            this.SecondHandler = ah;
        }
    }

    /// <summary>
    /// Passes the delegate to Owner.B, like SubscribeWrapper.
    /// </summary>
    internal sealed class SubscribeWrapperCe : FSharpFunc<EventHandler<EventArgs>, Unit> {
        public global::h.a Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal SubscribeWrapperCe(global::h.a af) {
            this.Owner = af;
        }
        public override Unit Invoke(EventHandler<EventArgs> af) {
            this.Owner.B(af); return null;
        }
    }

    /// <summary>
    /// Passes the delegate to Owner.b, like UnsubscribeWrapper.
    /// </summary>
    internal sealed class UnsubscribeWrapperT : FSharpFunc<EventHandler<EventArgs>, Unit> {
        public global::h.a Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UnsubscribeWrapperT(global::h.a af) {
            this.Owner = af;
        }
        public override Unit Invoke(EventHandler<EventArgs> af) {
            this.Owner.b(af); return null;
        }
    }

    /// <summary>
    /// Same as FuncEventBridge.
    /// </summary>
    internal sealed class FuncEventBridgeU {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public FuncEventBridgeU(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> af) {
            Handler = af;
        }
        internal void Dispatch(object af, EventArgs ag) {
               FSharpFunc<object, EventArgs>.InvokeFast(Handler, af, ag);
        }
    }

    /// <summary>
    /// Makes EventHandler&lt;EventArgs&gt; delegates that target a new FuncEventBridgeU.
    /// </summary>
    internal sealed class EventBridgeFactoryU : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal EventBridgeFactoryU() {
            
        }
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> af) {
            return new EventHandler<EventArgs>(new FuncEventBridgeU(af).Dispatch);
        }
        internal static readonly EventBridgeFactoryU Instance = new EventBridgeFactoryU();
    }

    /// <summary>
    /// Same as SubscribePair.
    /// </summary>
    internal sealed class SubscribePairV : FSharpFunc<SourcesChangedEventArgs, Unit> {
        public Items.k Owner;
        public EventHandler<EventArgs> FirstHandler;
        public EventHandler<EventArgs> SecondHandler;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal SubscribePairV(Items.k af, EventHandler<EventArgs> ag, EventHandler<EventArgs> ah) {
            this.Owner = af;
            FirstHandler = ag;
            this.SecondHandler = ah;
        }
    }

    /// <summary>
    /// Passes the delegate to Owner.B.
    /// </summary>
    internal sealed class SubscribeWrapperV : FSharpFunc<EventHandler<EventArgs>, Unit> {
        public global::h.a Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal SubscribeWrapperV(global::h.a af) {
            this.Owner = af;
        }
        public override Unit Invoke(EventHandler<EventArgs> af) {
            this.Owner.B(af); return null;
        }
    }

    /// <summary>
    /// Passes the delegate to Owner.b.
    /// </summary>
    internal sealed class UnsubscribeWrapperW : FSharpFunc<EventHandler<EventArgs>, Unit> {
        public global::h.a Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UnsubscribeWrapperW(global::h.a af) {
            this.Owner = af;
        }
        public override Unit Invoke(EventHandler<EventArgs> af) {
            this.Owner.b(af); return null;
        }
    }

    /// <summary>
    /// Same as FuncEventBridge.
    /// </summary>
    internal sealed class FuncEventBridgeW {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public FuncEventBridgeW(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> af) {
            Handler = af;
        }
        internal void Dispatch(object af, EventArgs ag) {
               FSharpFunc<object, EventArgs>.InvokeFast(Handler, af, ag);
        }
    }

    /// <summary>
    /// Makes EventHandler&lt;EventArgs&gt; delegates that target a new FuncEventBridgeW.
    /// </summary>
    internal sealed class EventBridgeFactoryX : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal EventBridgeFactoryX() {
            
        }
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> af) {
            return new EventHandler<EventArgs>(new FuncEventBridgeW(af).Dispatch);
        }
        internal static readonly EventBridgeFactoryX Instance = new EventBridgeFactoryX();
    }

    /// <summary>
    /// Same as SubscribePair.
    /// </summary>
    internal sealed class SubscribePairX : FSharpFunc<SourcesChangedEventArgs, Unit> {
        public Items.k Owner;
        public EventHandler<EventArgs> FirstHandler;
        public EventHandler<EventArgs> SecondHandler;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal SubscribePairX(Items.k af, EventHandler<EventArgs> ag, EventHandler<EventArgs> ah) {
            this.Owner = af;
            FirstHandler = ag;
            this.SecondHandler = ah;
        }
    }

    /// <summary>
    /// Passes the delegate to Owner.B.
    /// </summary>
    internal sealed class SubscribeWrapperY : FSharpFunc<EventHandler<EventArgs>, Unit> {
        public global::h.a Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal SubscribeWrapperY(global::h.a af) {
            this.Owner = af;
        }
        public override Unit Invoke(EventHandler<EventArgs> af) {
            this.Owner.B(af); return null;
        }
    }

    /// <summary>
    /// Passes the delegate to Owner.b.
    /// </summary>
    internal sealed class UnsubscribeWrapperY : FSharpFunc<EventHandler<EventArgs>, Unit> {
        public global::h.a Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UnsubscribeWrapperY(global::h.a af) {
            this.Owner = af;
        }
        public override Unit Invoke(EventHandler<EventArgs> af) {
            this.Owner.b(af); return null;
        }
    }

    /// <summary>
    /// Same as FuncEventBridge.
    /// </summary>
    internal sealed class FuncEventBridgeZ {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public FuncEventBridgeZ(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> af) {
            Handler = af;
        }
        internal void Dispatch(object af, EventArgs ag) {
               FSharpFunc<object, EventArgs>.InvokeFast(Handler, af, ag);
        }
    }

    /// <summary>
    /// Makes EventHandler&lt;EventArgs&gt; delegates that target a new FuncEventBridgeZ.
    /// </summary>
    internal sealed class EventBridgeFactoryZ : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal EventBridgeFactoryZ() {
            
        }
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> af) {
            return new EventHandler<EventArgs>(new FuncEventBridgeZ(af).Dispatch);
        }
        internal static readonly EventBridgeFactoryZ Instance = new EventBridgeFactoryZ();
    }

    /// <summary>
    /// Captures an Items.k for a SourcesChangedEventArgs function.
    /// </summary>
    internal sealed class OwnerHoldA : FSharpFunc<SourcesChangedEventArgs, Unit> {
        public Items.k Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal OwnerHoldA(Items.k af) {
            this.Owner = af;
        }
    }

    /// <summary>
    /// Captures an Items.k, as OwnerHoldA does.
    /// </summary>
    internal sealed class OwnerHoldB : FSharpFunc<SourcesChangedEventArgs, Unit> {
        public Items.k Owner;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal OwnerHoldB(Items.k af) {
            this.Owner = af;
        }
    }

    /// <summary>
    /// Yields a new Lazy&lt;D&gt; without building D. Calling Invoke twice gives two separate
    /// lazies, each of which would construct its own D when forced.
    /// </summary>
    internal sealed class DLazyFactory : FSharpFunc<Unit, System.Lazy<D>> {
        public global::b.d<global::h.a> FirstSource;
        public global::b.d<global::h.a> SecondSource;
        public global::b.d<global::h.a> ThirdSource;
        public global::b.d<global::h.a> FourthSource;
        public HandleHeightDragFunc Host;
        public System.Lazy<System.Lazy<IChartHost>> InnerLazy;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal DLazyFactory(global::b.d<global::h.a> af, global::b.d<global::h.a> ag, global::b.d<global::h.a> ah, global::b.d<global::h.a> ai, HandleHeightDragFunc aj, System.Lazy<System.Lazy<IChartHost>> ak) {
            this.FirstSource = af;
            this.SecondSource = ag;
            this.ThirdSource = ah;
            this.FourthSource = ai;
            Host = aj;
            InnerLazy = ak;
        }
        /// <summary>
        /// LazyExtensions.Create wraps the DFactory function, so D is built on the first read of
        /// Value and cached after that.
        /// </summary>
        public override System.Lazy<D> Invoke(Unit af) {
            return LazyExtensions.Create<D>(new DFactory(this.FirstSource, this.SecondSource, this.ThirdSource, this.FourthSource, Host, InnerLazy));
        }
    }

    /// <summary>
    /// Builds D from four global::b.d&lt;global::h.a&gt; sources, a HandleHeightDragFunc host and
    /// the shared chart-host lazy.
    /// </summary>
    internal sealed class DFactory : FSharpFunc<Unit, D> {
        public global::b.d<global::h.a> FirstSource;
        public global::b.d<global::h.a> SecondSource;
        public global::b.d<global::h.a> ThirdSource;
        public global::b.d<global::h.a> FourthSource;
        public HandleHeightDragFunc Host;
        public System.Lazy<System.Lazy<IChartHost>> InnerLazy;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal DFactory(global::b.d<global::h.a> af, global::b.d<global::h.a> ag, global::b.d<global::h.a> ah, global::b.d<global::h.a> ai, HandleHeightDragFunc aj, System.Lazy<System.Lazy<IChartHost>> ak) {
            this.FirstSource = af;
            this.SecondSource = ag;
            this.ThirdSource = ah;
            this.FourthSource = ai;
            Host = aj;
            InnerLazy = ak;
        }
        public override D Invoke(Unit af) {
            // InnerLazy.Value only obtains the inner Lazy<IChartHost> and does not force it. D
            // therefore gets a host it can read later, and creating D does not require the Items.k
            // that JFactory builds from D. If D's constructor read that inner Value, it would
            // re-enter the lazy still being built, and Lazy<T> rejects that with an
            // InvalidOperationException.
            return new D(FSharpOption<System.Lazy<IChartHost>>.Some(InnerLazy.Value), this.FirstSource, this.SecondSource, this.ThirdSource, this.FourthSource, Host);
        }
    }

    /// <summary>
    /// Yields a Lazy&lt;MouseButtonDownHandlerFactory&gt; built by KFactory on first access.
    /// </summary>
    internal sealed class KLazyFactory : FSharpFunc<Unit, System.Lazy<MouseButtonDownHandlerFactory>> {
        public System.Lazy<System.Lazy<D>> DLazy;
        public System.Lazy<System.Lazy<IChartHost>> JLazy;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal KLazyFactory(System.Lazy<System.Lazy<D>> af, System.Lazy<System.Lazy<IChartHost>> ag) {
            this.DLazy = af;
            JLazy = ag;
        }
        public override System.Lazy<MouseButtonDownHandlerFactory> Invoke(Unit af) {
            return LazyExtensions.Create<MouseButtonDownHandlerFactory>(new KFactory(this.DLazy, JLazy));
        }
    }

    internal sealed class KFactory : FSharpFunc<Unit, MouseButtonDownHandlerFactory> {
        public System.Lazy<System.Lazy<D>> DLazy;
        public System.Lazy<System.Lazy<IChartHost>> JLazy;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal KFactory(System.Lazy<System.Lazy<D>> af, System.Lazy<System.Lazy<IChartHost>> ag) {
            this.DLazy = af;
            JLazy = ag;
        }
        public override MouseButtonDownHandlerFactory Invoke(Unit af) {
            // DLazy.Value.Value forces D, or reuses it if already built, while JLazy.Value passes
            // the chart-host lazy unforced. Because Lazy caches its value, this factory and
            // JFactory receive the same D instance.
            return new MouseButtonDownHandlerFactory(this.DLazy.Value.Value, JLazy.Value);
        }
    }

    /// <summary>
    /// Yields a Lazy&lt;IContainerElement&gt; built by UpperKFactory on first access.
    /// </summary>
    internal sealed class UpperKLazyFactory : FSharpFunc<Unit, System.Lazy<IContainerElement>> {
        public System.Lazy<System.Lazy<D>> DLazy;
        public System.Lazy<System.Lazy<IChartHost>> JLazy;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UpperKLazyFactory(System.Lazy<System.Lazy<D>> af, System.Lazy<System.Lazy<IChartHost>> ag) {
            this.DLazy = af;
            JLazy = ag;
        }
        public override System.Lazy<IContainerElement> Invoke(Unit af) {
            return LazyExtensions.Create<IContainerElement>(new UpperKFactory(this.DLazy, JLazy));
        }
    }

    internal sealed class UpperKFactory : FSharpFunc<Unit, IContainerElement> {
        public System.Lazy<System.Lazy<D>> DLazy;
        public System.Lazy<System.Lazy<IChartHost>> JLazy;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UpperKFactory(System.Lazy<System.Lazy<D>> af, System.Lazy<System.Lazy<IChartHost>> ag) {
            this.DLazy = af;
            JLazy = ag;
        }
        public override IContainerElement Invoke(Unit af) {
            // Same inputs as KFactory: the shared D is forced, and the chart-host lazy is passed
            // without being forced.
            return new IContainerElement(this.DLazy.Value.Value, JLazy.Value);
        }
    }

    /// <summary>
    /// Yields the Lazy&lt;IChartHost&gt; that the other factories receive, built by JFactory on
    /// first access.
    /// </summary>
    internal sealed class JLazyFactory : FSharpFunc<Unit, System.Lazy<IChartHost>> {
        public global::b.IEventSource Source;
        public System.Lazy<System.Lazy<D>> DLazy;
        public System.Lazy<System.Lazy<MouseButtonDownHandlerFactory>> KLazy;
        public System.Lazy<System.Lazy<IContainerElement>> UpperKLazy;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal JLazyFactory(global::b.IEventSource af, System.Lazy<System.Lazy<D>> ag, System.Lazy<System.Lazy<MouseButtonDownHandlerFactory>> ah, System.Lazy<System.Lazy<IContainerElement>> ai) {
            this.Source = af;
            DLazy = ag;
            KLazy = ah;
            UpperKLazy = ai;
        }
        public override System.Lazy<IChartHost> Invoke(Unit af) {
            return LazyExtensions.Create<IChartHost>(new JFactory(this.Source, DLazy, KLazy, UpperKLazy));
        }
    }

    /// <summary>
    /// Builds the chart host, an Items.k, from the forced D, MouseButtonDownHandlerFactory and
    /// IContainerElement plus the event source.
    /// </summary>
    internal sealed class JFactory : FSharpFunc<Unit, IChartHost> {
        public global::b.IEventSource Source;
        public System.Lazy<System.Lazy<D>> DLazy;
        public System.Lazy<System.Lazy<MouseButtonDownHandlerFactory>> KLazy;
        public System.Lazy<System.Lazy<IContainerElement>> UpperKLazy;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal JFactory(global::b.IEventSource af, System.Lazy<System.Lazy<D>> ag, System.Lazy<System.Lazy<MouseButtonDownHandlerFactory>> ah, System.Lazy<System.Lazy<IContainerElement>> ai) {
            this.Source = af;
            DLazy = ag;
            KLazy = ah;
            UpperKLazy = ai;
        }
        public override IChartHost Invoke(Unit af) {
            // The arguments are forced left to right: D first, then the handler factory and the
            // container element, which read the already cached D. Forcing this Lazy<IChartHost>
            // thus builds the whole group once. Each part keeps the chart-host lazy and can read
            // it only after this constructor has returned.
            return new Items.k(DLazy.Value.Value, KLazy.Value.Value, UpperKLazy.Value.Value, this.Source);
        }
    }
}
