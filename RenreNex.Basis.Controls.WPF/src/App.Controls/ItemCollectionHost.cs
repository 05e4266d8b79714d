/*
 * Adapts a tab presenter (TabPresenter) to WPF by providing small closure and adapter objects
 * around its state. StatusSource and CommandBinding expose presenter refs and events through the
 * INamedChangeSource and ICommand interfaces, and read the refs on every call so they follow later
 * reassignment. Each StateObserver forwards a change notification into a presenter event, but only
 * while its own content is the presenter's current item. The Add/Remove/EventFactory groups let
 * curried F# handlers be attached to a command's CanExecuteChanged or a TabControl's
 * SelectionChanged. SubscriptionBag releases six subscriptions as one, and SelectedItemInvoker
 * turns the tab selection index into the presenter's current item.
 */
namespace App.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.FSharp.Control;
    using Microsoft.FSharp.Core;
    using global::Tabs;

    internal static partial class ItemCollectionHost
    {
        /// <summary>
        /// Presents the presenter's source label and source-changed event as a named change source;
        /// both members read State at call time, so State must be assigned before either is used.
        /// </summary>
        internal sealed class StatusSource : INamedChangeSource
        {
            public TabPresenter State;

            string INamedChangeSource.Name
            {
                // Reads the ref cell on every access, so consumers see the label's current value
                // rather than a snapshot taken when this adapter was built.
                get { return State.sourceLabel.Value; }
            }

            IObservable<EventArgs> INamedChangeSource.Changes
            {
                // Publish yields the event's observable face, so anything raised through
                // sourceChanged.Trigger reaches subscribers of Changes.
                get { return State.sourceChanged.Publish; }
            }
        }

        /// <summary>
        /// An ICommand whose behaviour is delegated to whatever command currently sits in a shared
        /// ref cell, letting the bound target stay the same while the real command is swapped
        /// underneath.
        /// </summary>
        internal sealed class CommandBinding : ICommand
        {
            /// <summary>
            /// Mutable cell shared with the owner; replacing its Value redirects Execute and
            /// CanExecute without rebinding the control.
            /// </summary>
            public FSharpRef<ICommand> Inner;
            /// <summary>
            /// Backing event for CanExecuteChanged; triggering it tells WPF to query CanExecute
            /// again, which is how a swap of Inner becomes visible.
            /// </summary>
            public FSharpEvent<EventHandler, EventArgs> CanExecuteChangedSource;

            internal CommandBinding(FSharpRef<ICommand> inner, FSharpEvent<EventHandler, EventArgs> canExecuteChangedSource)
            {
                Inner = inner;
                CanExecuteChangedSource = canExecuteChangedSource;
            }

            void ICommand.Execute(object parameter)
            {
                // Forwards to the current inner command with no check of its own, so callers rely
                // on CanExecute having returned true first.
                Inner.Value.Execute(parameter);
            }

            bool ICommand.CanExecute(object parameter)
            {
                ICommand inner = Inner.Value;
                // An empty cell reports false, so a control bound here stays disabled until a
                // command is placed in Inner.
                if (inner != null)
                {
                    return Inner.Value.CanExecute(parameter);
                }
                return false;
            }

            event EventHandler ICommand.CanExecuteChanged
            {
                add
                {
                    // Handlers are stored on the shared event, not on the inner command, so they
                    // survive replacement of Inner.Value.
                    CanExecuteChangedSource.Publish.AddHandler(value);
                }
                remove
                {
                    CanExecuteChangedSource.Publish.RemoveHandler(value);
                }
            }
        }

        /// <summary>
        /// Closure run when a content item signals a change; it re-raises the change through a
        /// presenter event only if that item is the one currently shown.
        /// </summary>
        internal sealed class CloneStateObserver : FSharpFunc<EventArgs, Unit>
        {
            public TabPresenter State;
            public IViewContent Key;

            internal CloneStateObserver(TabPresenter state, IViewContent key)
            {
                State = state;
                Key = key;
            }

            public override Unit Invoke(EventArgs args)
            {
                // An F# None is represented as null, so when no item is current the comparison is
                // false and nothing is raised; otherwise equality of the option compares the
                // wrapped items.
                if (Equals(FSharpOption<IViewContent>.Some(Key), State.currentItemRef.Value))
                {
                    State.sourceChanged.Trigger(State.source, args);
                    // F# Unit values are represented as null, so returning null is how this
                    // function returns ().
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Subscribes a handler to the captured command's CanExecuteChanged; paired with
        /// CloneRemoveHandler and CloneEventFactory to form an add/remove/create set of functions.
        /// </summary>
        internal sealed class CloneAddHandler : FSharpFunc<EventHandler, Unit>
        {
            public ICommand Command;

            internal CloneAddHandler(ICommand command)
            {
                Command = command;
            }

            public override Unit Invoke(EventHandler handler)
            {
                Command.CanExecuteChanged += handler;
                return null;
            }
        }

        /// <summary>
        /// Undoes CloneAddHandler; it must receive the same delegate instance that was added, or
        /// the removal has no effect.
        /// </summary>
        internal sealed class CloneRemoveHandler : FSharpFunc<EventHandler, Unit>
        {
            public ICommand Command;

            internal CloneRemoveHandler(ICommand command)
            {
                Command = command;
            }

            public override Unit Invoke(EventHandler handler)
            {
                Command.CanExecuteChanged -= handler;
                return null;
            }
        }

        /// <summary>
        /// Holds a curried F# handler so that an instance method can serve as the target of an
        /// EventHandler delegate.
        /// </summary>
        internal sealed class ClosureHandler
        {
            public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

            public ClosureHandler(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
            {
                Handler = handler;
            }

            internal void Dispatch(object sender, EventArgs args)
            {
                // InvokeFast applies the two arguments together, using a direct two-argument call
                // when the function supports it instead of building an intermediate partial
                // function.
                FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
            }
        }

        /// <summary>
        /// Turns a curried handler taking sender and then arguments into an EventHandler by
        /// wrapping it in a new ClosureHandler.
        /// </summary>
        internal sealed class CloneEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
        {
            internal CloneEventFactory()
            {
            }

            public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
            {
                return new EventHandler(new ClosureHandler(handler).Dispatch);
            }

            /// <summary>
            /// Stateless, so one shared instance serves all callers.
            /// </summary>
            internal static readonly CloneEventFactory Default = new CloneEventFactory();
        }

        /// <summary>
        /// Uses the same current-item gate as CloneStateObserver, raising its event with the
        /// presenter's cloneCommand as sender.
        /// </summary>
        internal sealed class CloseStateObserver : FSharpFunc<EventArgs, Unit>
        {
            public TabPresenter State;
            public IViewContent Key;

            internal CloseStateObserver(TabPresenter state, IViewContent key)
            {
                State = state;
                Key = key;
            }

            public override Unit Invoke(EventArgs args)
            {
                if (Equals(FSharpOption<IViewContent>.Some(Key), State.currentItemRef.Value))
                {
                    State.cloneStateChanged.Trigger(State.cloneCommand, args);
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Attaches a handler to the captured command's CanExecuteChanged, as in the Clone group.
        /// </summary>
        internal sealed class CloseAddHandler : FSharpFunc<EventHandler, Unit>
        {
            public ICommand Command;

            internal CloseAddHandler(ICommand command)
            {
                Command = command;
            }

            public override Unit Invoke(EventHandler handler)
            {
                Command.CanExecuteChanged += handler;
                return null;
            }
        }

        /// <summary>
        /// Detaches a handler previously attached by CloseAddHandler.
        /// </summary>
        internal sealed class CloseRemoveHandler : FSharpFunc<EventHandler, Unit>
        {
            public ICommand Command;

            internal CloseRemoveHandler(ICommand command)
            {
                Command = command;
            }

            public override Unit Invoke(EventHandler handler)
            {
                Command.CanExecuteChanged -= handler;
                return null;
            }
        }

        /// <summary>
        /// Delegate target that applies the stored curried handler to sender and arguments in one
        /// call.
        /// </summary>
        internal sealed class ClosureEventHandler
        {
            public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

            public ClosureEventHandler(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
            {
                Handler = handler;
            }

            internal void Dispatch(object sender, EventArgs args)
            {
                FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
            }
        }

        /// <summary>
        /// Builds an EventHandler around a fresh ClosureEventHandler; each call yields a new
        /// delegate, so keep the returned instance if it must be removed later.
        /// </summary>
        internal sealed class CloseEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
        {
            internal CloseEventFactory()
            {
            }

            public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
            {
                return new EventHandler(new ClosureEventHandler(handler).Dispatch);
            }

            internal static readonly CloseEventFactory Default = new CloseEventFactory();
        }

        /// <summary>
        /// Forwards the change only while Key is the current item, passing cloneCommand as sender.
        /// </summary>
        internal sealed class SaveStateObserver : FSharpFunc<EventArgs, Unit>
        {
            public TabPresenter State;
            public IViewContent Key;

            internal SaveStateObserver(TabPresenter state, IViewContent key)
            {
                State = state;
                Key = key;
            }

            public override Unit Invoke(EventArgs args)
            {
                if (Equals(FSharpOption<IViewContent>.Some(Key), State.currentItemRef.Value))
                {
                    State.closeStateChanged.Trigger(State.cloneCommand, args);
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Attaches a handler to the captured command's CanExecuteChanged.
        /// </summary>
        internal sealed class SaveAddHandler : FSharpFunc<EventHandler, Unit>
        {
            public ICommand Command;

            internal SaveAddHandler(ICommand command)
            {
                Command = command;
            }

            public override Unit Invoke(EventHandler handler)
            {
                Command.CanExecuteChanged += handler;
                return null;
            }
        }

        /// <summary>
        /// Detaches a handler previously attached by SaveAddHandler.
        /// </summary>
        internal sealed class SaveRemoveHandler : FSharpFunc<EventHandler, Unit>
        {
            public ICommand Command;

            internal SaveRemoveHandler(ICommand command)
            {
                Command = command;
            }

            public override Unit Invoke(EventHandler handler)
            {
                Command.CanExecuteChanged -= handler;
                return null;
            }
        }

        /// <summary>
        /// Delegate target that applies the stored curried handler to sender and arguments in one
        /// call.
        /// </summary>
        internal sealed class ClosureEventHandlerH
        {
            public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

            public ClosureEventHandlerH(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
            {
                Handler = handler;
            }

            internal void Dispatch(object sender, EventArgs args)
            {
                FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
            }
        }

        /// <summary>
        /// Builds an EventHandler around a fresh ClosureEventHandlerH; one shared Default instance
        /// is enough because it keeps no state.
        /// </summary>
        internal sealed class SaveEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
        {
            internal SaveEventFactory()
            {
            }

            public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
            {
                return new EventHandler(new ClosureEventHandlerH(handler).Dispatch);
            }

            internal static readonly SaveEventFactory Default = new SaveEventFactory();
        }

        /// <summary>
        /// Forwards the change only while Key is the current item, passing cloneCommand as sender.
        /// </summary>
        internal sealed class RenameStateObserver : FSharpFunc<EventArgs, Unit>
        {
            public TabPresenter State;
            public IViewContent Key;

            internal RenameStateObserver(TabPresenter state, IViewContent key)
            {
                State = state;
                Key = key;
            }

            public override Unit Invoke(EventArgs args)
            {
                if (Equals(FSharpOption<IViewContent>.Some(Key), State.currentItemRef.Value))
                {
                    State.saveStateChanged.Trigger(State.cloneCommand, args);
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Attaches a handler to the captured command's CanExecuteChanged.
        /// </summary>
        internal sealed class RenameAddHandler : FSharpFunc<EventHandler, Unit>
        {
            public ICommand Command;

            internal RenameAddHandler(ICommand command)
            {
                Command = command;
            }

            public override Unit Invoke(EventHandler handler)
            {
                Command.CanExecuteChanged += handler;
                return null;
            }
        }

        /// <summary>
        /// Detaches a handler previously attached by RenameAddHandler.
        /// </summary>
        internal sealed class RenameRemoveHandler : FSharpFunc<EventHandler, Unit>
        {
            public ICommand Command;

            internal RenameRemoveHandler(ICommand command)
            {
                Command = command;
            }

            public override Unit Invoke(EventHandler handler)
            {
                Command.CanExecuteChanged -= handler;
                return null;
            }
        }

        /// <summary>
        /// Delegate target that applies the stored curried handler to sender and arguments in one
        /// call.
        /// </summary>
        internal sealed class ClosureEventHandlerK
        {
            public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

            public ClosureEventHandlerK(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
            {
                Handler = handler;
            }

            internal void Dispatch(object sender, EventArgs args)
            {
                FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
            }
        }

        /// <summary>
        /// Builds an EventHandler around a fresh ClosureEventHandlerK.
        /// </summary>
        internal sealed class RenameEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
        {
            internal RenameEventFactory()
            {
            }

            public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
            {
                return new EventHandler(new ClosureEventHandlerK(handler).Dispatch);
            }

            internal static readonly RenameEventFactory Default = new RenameEventFactory();
        }

        /// <summary>
        /// Forwards the change only while Key is the current item, passing cloneCommand as sender.
        /// </summary>
        internal sealed class PinStateObserver : FSharpFunc<EventArgs, Unit>
        {
            public TabPresenter State;
            public IViewContent Key;

            internal PinStateObserver(TabPresenter state, IViewContent key)
            {
                State = state;
                Key = key;
            }

            public override Unit Invoke(EventArgs args)
            {
                if (Equals(FSharpOption<IViewContent>.Some(Key), State.currentItemRef.Value))
                {
                    State.renameStateChanged.Trigger(State.cloneCommand, args);
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Attaches a handler to the captured command's CanExecuteChanged.
        /// </summary>
        internal sealed class PinAddHandler : FSharpFunc<EventHandler, Unit>
        {
            public ICommand Command;

            internal PinAddHandler(ICommand command)
            {
                Command = command;
            }

            public override Unit Invoke(EventHandler handler)
            {
                Command.CanExecuteChanged += handler;
                return null;
            }
        }

        /// <summary>
        /// Detaches a handler previously attached by PinAddHandler.
        /// </summary>
        internal sealed class PinRemoveHandler : FSharpFunc<EventHandler, Unit>
        {
            public ICommand Command;

            internal PinRemoveHandler(ICommand command)
            {
                Command = command;
            }

            public override Unit Invoke(EventHandler handler)
            {
                Command.CanExecuteChanged -= handler;
                return null;
            }
        }

        /// <summary>
        /// Delegate target that applies the stored curried handler to sender and arguments in one
        /// call.
        /// </summary>
        internal sealed class ClosureEventHandlerM
        {
            public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

            public ClosureEventHandlerM(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
            {
                Handler = handler;
            }

            internal void Dispatch(object sender, EventArgs args)
            {
                FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
            }
        }

        /// <summary>
        /// Builds an EventHandler around a fresh ClosureEventHandlerM.
        /// </summary>
        internal sealed class PinEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
        {
            internal PinEventFactory()
            {
            }

            public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
            {
                return new EventHandler(new ClosureEventHandlerM(handler).Dispatch);
            }

            internal static readonly PinEventFactory Default = new PinEventFactory();
        }

        /// <summary>
        /// Forwards the change only while Key is the current item, passing cloneCommand as sender;
        /// notifications from items in background tabs are dropped.
        /// </summary>
        internal sealed class SubscriptionObserver : FSharpFunc<EventArgs, Unit>
        {
            public TabPresenter State;
            public IViewContent Key;

            internal SubscriptionObserver(TabPresenter state, IViewContent key)
            {
                State = state;
                Key = key;
            }

            public override Unit Invoke(EventArgs args)
            {
                if (Equals(FSharpOption<IViewContent>.Some(Key), State.currentItemRef.Value))
                {
                    State.pinStateChanged.Trigger(State.cloneCommand, args);
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Groups the six subscriptions made for one item so that a single Dispose releases them
        /// all.
        /// </summary>
        internal sealed class SubscriptionBag : IDisposable
        {
            public IDisposable ModelSubscription;
            public IDisposable TitleSubscription;
            public IDisposable ChangedSubscription;
            public IDisposable StatusSubscription;
            public IDisposable LoadSubscription;
            public IDisposable ClosedSubscription;

            internal SubscriptionBag(IDisposable modelSubscription, IDisposable titleSubscription, IDisposable changedSubscription, IDisposable statusSubscription, IDisposable loadSubscription, IDisposable closedSubscription)
            {
                ModelSubscription = modelSubscription;
                TitleSubscription = titleSubscription;
                ChangedSubscription = changedSubscription;
                StatusSubscription = statusSubscription;
                LoadSubscription = loadSubscription;
                ClosedSubscription = closedSubscription;
            }

            /// <summary>
            /// Disposes in declaration order; every field is dereferenced, so each must hold a
            /// subscription and none may be null.
            /// </summary>
            void IDisposable.Dispose()
            {
                ModelSubscription.Dispose();
                TitleSubscription.Dispose();
                ChangedSubscription.Dispose();
                StatusSubscription.Dispose();
                LoadSubscription.Dispose();
                ClosedSubscription.Dispose();
            }
        }

        /// <summary>
        /// Subscribes a selection handler to the captured TabControl; SelectionChanged needs its
        /// own delegate type, which is why the EventHandler helpers above are not reused here.
        /// </summary>
        internal sealed class TabSelectionBinder : FSharpFunc<SelectionChangedEventHandler, Unit>
        {
            public TabControl Tab;

            internal TabSelectionBinder(TabControl tab)
            {
                Tab = tab;
            }

            public override Unit Invoke(SelectionChangedEventHandler handler)
            {
                Tab.SelectionChanged += handler;
                return null;
            }
        }

        /// <summary>
        /// Detaches a selection handler; it must be the same delegate instance that
        /// TabSelectionBinder attached.
        /// </summary>
        internal sealed class TabSelectionUnbinder : FSharpFunc<SelectionChangedEventHandler, Unit>
        {
            public TabControl Tab;

            internal TabSelectionUnbinder(TabControl tab)
            {
                Tab = tab;
            }

            public override Unit Invoke(SelectionChangedEventHandler handler)
            {
                Tab.SelectionChanged -= handler;
                return null;
            }
        }

        /// <summary>
        /// Delegate target that applies the stored curried selection handler to sender and
        /// arguments in one call.
        /// </summary>
        internal sealed class SelectionChangedClosure
        {
            public FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> Handler;

            public SelectionChangedClosure(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> handler)
            {
                Handler = handler;
            }

            internal void Handle(object sender, SelectionChangedEventArgs args)
            {
                FSharpFunc<object, SelectionChangedEventArgs>.InvokeFast<Unit>(Handler, sender, args);
            }
        }

        /// <summary>
        /// Converts a curried selection handler into a SelectionChangedEventHandler so the binder
        /// and unbinder can attach and detach it.
        /// </summary>
        internal sealed class SelectionChangedClosureFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>>, SelectionChangedEventHandler>
        {
            internal SelectionChangedClosureFactory()
            {
            }

            public override SelectionChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> handler)
            {
                return new SelectionChangedEventHandler(new SelectionChangedClosure(handler).Handle);
            }

            internal static readonly SelectionChangedClosureFactory Default = new SelectionChangedClosureFactory();
        }

        /// <summary>
        /// Maps the tab host's selection to a content item and hands it to the presenter; Items
        /// must list the contents in the same order as the tabs.
        /// </summary>
        internal sealed class SelectedItemInvoker : FSharpFunc<SelectionChangedEventArgs, Unit>
        {
            public TabPresenter State;
            public List<IViewContent> Items;

            internal SelectedItemInvoker(TabPresenter state, List<IViewContent> items)
            {
                State = state;
                Items = items;
            }

            public override Unit Invoke(SelectionChangedEventArgs args)
            {
                // Reads the index from the presenter's tab host instead of the event arguments, so
                // the result reflects the selection at the moment of handling.
                int index = State.tabHost.SelectedIndex;
                FSharpOption<IViewContent> item;
                // SelectedIndex is -1 when no tab is selected; for example, index 2 picks
                // Items[2], while -1 gives None. An index past the end of Items throws.
                if (index >= 0)
                {
                    item = FSharpOption<IViewContent>.Some(Items[index]);
                }
                else
                {
                    // null is the runtime form of F# None, so this means no current item.
                    item = null;
                }
                // ApplyItem receives Some item or None; CloneStateObserver and the other observers
                // compare against the presenter's currentItemRef when they decide whether to
                // forward a change.
                State.ApplyItem(item);
                return null;
            }
        }
    }
}
