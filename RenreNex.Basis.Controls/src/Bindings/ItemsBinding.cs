/*
 * Adapts an Avalonia tab control, a list of items and their commands to a selection presenter
 * through small F# function objects. Subscriber and unsubscriber functions attach or detach a
 * SelectionChanged handler that a factory builds from a curried F# function, and
 * SelectedItemForwarder then reads the control's SelectedIndex and hands the matching item, or
 * None, to the presenter. Six NotifyIfMatched handlers, one per presenter event, forward an item's
 * event only while Some(item) equals the presenter's jm cell, and matching add/remove functions
 * attach handlers to each command's CanExecuteChanged. CommandWrapper exposes a swappable inner
 * command as one ICommand, StatusProvider exposes presenter state through IStatusSource, and
 * SubscriptionBundle releases six subscriptions with one Dispose call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Microsoft.FSharp.Core;

#nullable enable
namespace Bindings
{
	/// <summary>
	/// Adapters that bind the tab control and its item list to the presenter: selection changes
	/// become item reports, and item events pass on only while that item is selected.
	/// </summary>
	internal static partial class ItemsBinding
	{
		/// <summary>
		/// Implements IStatusSource by reading from one presenter: A returns the string now held in
		/// Source.iu and a returns the published side of Source.iv. Both members dereference
		/// Source, so it must be assigned before either is called; a null Source throws
		/// NullReferenceException.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
		internal sealed class StatusProvider : global::Bindings.IStatusSource
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public global::ItemLists.SelectionPresenter Source;
			string global::Bindings.IStatusSource.A()
			{
				// Reads the ref cell's current contents on every call, so later updates to iu are
				// seen; nothing is cached here.
				return Source.iu.contents;
			}
			global::System.IObservable<global::System.EventArgs> global::Bindings.IStatusSource.a()
			{
				// Publish returns the observable side of iv; subscribers get notified when iv is
				// triggered, for example by the primary matched-item handler.
				return Source.iv.Publish;
			}
		}
		/// <summary>
		/// Curried F# function that attaches a given SelectionChanged handler to Tabs. It is paired
		/// with TabSelectUnsubscriber, which must receive the same delegate instance for the
		/// removal to take effect.
		/// </summary>
		[global::System.Serializable]
		internal sealed class TabSelectSubscriber : FSharpFunc<global::System.EventHandler<SelectionChangedEventArgs>, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public TabControl Tabs;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal TabSelectSubscriber(TabControl tabs)
			{
				this.Tabs = tabs;
			}
			/// <summary>
			/// Runs when this function value is applied to a handler; the handler is usually one
			/// produced by SelectionHandlerFactory.
			/// </summary>
			public override Unit Invoke(global::System.EventHandler<SelectionChangedEventArgs> handler)
			{
				Tabs.SelectionChanged += handler;
				// F# represents the unit value as null, so returning null is the unit result and
				// carries no meaning.
				return null;
			}
		}
		/// <summary>
		/// Counterpart of TabSelectSubscriber that removes the handler from Tabs.SelectionChanged.
		/// As with any .NET event, removing a delegate that was never added leaves the event
		/// unchanged and does not throw.
		/// </summary>
		[global::System.Serializable]
		internal sealed class TabSelectUnsubscriber : FSharpFunc<global::System.EventHandler<SelectionChangedEventArgs>, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public TabControl Tabs;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal TabSelectUnsubscriber(TabControl tabs)
			{
				this.Tabs = tabs;
			}
			public override Unit Invoke(global::System.EventHandler<SelectionChangedEventArgs> handler)
			{
				Tabs.SelectionChanged -= handler;
				return null;
			}
		}
		/// <summary>
		/// Holds the curried F# handler so that its bound InvokeHandler method can serve as the
		/// EventHandler target. The delegate keeps this object alive for as long as the delegate
		/// stays subscribed.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
		internal sealed class SelectionHandlerInvoker
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> Handler;
			public SelectionHandlerInvoker(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> handler)
			{
				this.Handler = handler;
			}
			internal void InvokeHandler(object sender, SelectionChangedEventArgs args)
			{
				// InvokeFast applies the curried function to sender and args in one call. It takes
				// a direct path when the function is a two-argument closure and otherwise applies
				// the arguments one at a time; the unit result is dropped.
				FSharpFunc<object, SelectionChangedEventArgs>.InvokeFast<Unit>(Handler, sender, args);
			}
		}
		/// <summary>
		/// Converts a curried F# handler taking sender and SelectionChangedEventArgs into a
		/// standard EventHandler, the delegate type that TabSelectSubscriber and
		/// TabSelectUnsubscriber accept.
		/// </summary>
		[global::System.Serializable]
		internal sealed class SelectionHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>>, global::System.EventHandler<SelectionChangedEventArgs>>
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal SelectionHandlerFactory()
			{
			}
			public override global::System.EventHandler<SelectionChangedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> handler)
			{
				// Each call wraps the handler in a new invoker and a new delegate, so two calls
				// with the same F# function give delegates that do not compare equal; keep the
				// returned delegate if it must be removed later.
				return new global::System.EventHandler<SelectionChangedEventArgs>(new SelectionHandlerInvoker(handler).InvokeHandler);
			}
			/// <summary>
			/// Stateless, so one shared instance serves every call.
			/// </summary>
			internal static readonly SelectionHandlerFactory Instance = new SelectionHandlerFactory();
		}
		/// <summary>
		/// Selection handler that turns the tab control's current index into an item report for the
		/// presenter. It reads the control through ViewModel.it, so ViewModel and ViewModel.it must
		/// both be non-null whenever the event fires.
		/// </summary>
		[global::System.Serializable]
		internal sealed class SelectedItemForwarder : FSharpFunc<SelectionChangedEventArgs, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public global::ItemLists.SelectionPresenter ViewModel;
			/// <summary>
			/// Indexed by tab position. Example: with tabs A, B, C and Items [a, b, c], a
			/// SelectedIndex of 1 reports Some(b), and a SelectedIndex of -1 reports None.
			/// </summary>
			public List<global::ItemLists.ListItem> Items;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal SelectedItemForwarder(global::ItemLists.SelectionPresenter viewModel, List<global::ItemLists.ListItem> items)
			{
				this.ViewModel = viewModel;
				this.Items = items;
			}
			public override Unit Invoke(SelectionChangedEventArgs args)
			{
				// The tab control's SelectedIndex is read rather than anything in args, so the
				// reported item always matches the control's state after the change, whatever the
				// event carried.
				int index = ViewModel.it.SelectedIndex;
				// Held in a local so that the presenter receiving the report is the same one whose
				// control was just read.
				global::ItemLists.SelectionPresenter presenter = ViewModel;
				FSharpOption<global::ItemLists.ListItem> selected;
				// A negative index means no tab is selected; it is reported as None (null option)
				// instead of indexing Items, which would throw. Items must stay in the same order
				// as the tabs, or the wrong item is reported; an index past the end of Items
				// throws ArgumentOutOfRangeException.
				if (index >= 0)
				{
					selected = FSharpOption<global::ItemLists.ListItem>.Some(Items[index]);
				}
				else
				{
					// For option types F# represents None as null, so this assigns the empty
					// option.
					selected = null;
				}
				// The presenter receives Some(item) for a selected tab and None when the selection
				// is cleared, so it can tell "nothing selected" apart from a real item.
				presenter.SetSelected(selected);
				return null;
			}
		}
		/// <summary>
		/// Both fields are public, and the creator must assign both before the wrapper is bound. A
		/// null CanExecuteChangedEvent makes subscribing to CanExecuteChanged throw, and a null
		/// CommandRef cell makes every member throw.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
		internal sealed class CommandWrapper : ICommand
		{
			/// <summary>
			/// Held in a mutable ref cell so the target command can be swapped after the wrapper is
			/// bound; every Execute and CanExecute reads the current contents.
			/// </summary>
			public FSharpRef<ICommand> CommandRef;
			/// <summary>
			/// CanExecuteChanged subscribers are kept in this F# event, not on the inner command,
			/// so they survive when CommandRef is replaced; whoever swaps the command must trigger
			/// this event for bound controls to re-query CanExecute.
			/// </summary>
			public global::Microsoft.FSharp.Control.FSharpEvent<EventHandler, EventArgs> CanExecuteChangedEvent;
			void ICommand.Execute(object parameter)
			{
				// Execute has no such null check: running it while CommandRef holds null throws
				// NullReferenceException, so callers must only execute when CanExecute has
				// returned true.
				CommandRef.contents.Execute(parameter);
			}
			bool ICommand.CanExecute(object parameter)
			{
				// Example: while CommandRef holds null, CanExecute returns false, so a button
				// bound to the wrapper stays disabled and no inner command is touched.
				ICommand command = CommandRef.contents;
				// F# generic equality is used for the null test, so CanExecute is asked only when
				// a command is present; with no command the wrapper reports false rather than
				// throwing.
				if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<ICommand>(command, null))
				{
					return CommandRef.contents.CanExecute(parameter);
				}
				return false;
			}
			event EventHandler ICommand.CanExecuteChanged
			{
				// Adding and removing both go through the F# event's published side. A handler
				// removed here must be the same delegate instance that was added.
				add
				{
                    CanExecuteChangedEvent.Publish.AddHandler(value);
				}
				remove
				{
                    CanExecuteChangedEvent.Publish.RemoveHandler(value);
				}
			}
		}
		/// <summary>
		/// Handler for one list item's event, made per item so that many items can hook the same
		/// kind of event. Only the one whose Item matches the jm cell forwards to the presenter's
		/// iv event, which StatusProvider.a exposes to its subscribers.
		/// </summary>
		[global::System.Serializable]
		internal sealed class NotifyIfMatchedPrimary : FSharpFunc<EventArgs, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public global::ItemLists.SelectionPresenter Presenter;
			/// <summary>
			/// The item this handler is bound to. It is fixed at construction, so the handler
			/// matches only this one item.
			/// </summary>
			public global::ItemLists.ListItem Item;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal NotifyIfMatchedPrimary(global::ItemLists.SelectionPresenter presenter, global::ItemLists.ListItem item)
			{
				this.Presenter = presenter;
				this.Item = item;
			}
			public override Unit Invoke(EventArgs args)
			{
				// The event is forwarded only while this handler's own item is the selected one;
				// Some(Item) is compared structurally with jm.contents, so when jm holds None or
				// another item, nothing is raised. With several items subscribed to the same
				// source, this check keeps only one of them forwarding.
				if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<global::ItemLists.ListItem>>(FSharpOption<global::ItemLists.ListItem>.Some(Item), Presenter.jm.contents))
				{
					// The presenter's own iw is passed as sender, not the original sender, so
					// listeners on iv see one consistent source whichever item raised the event.
					this.Presenter.iv.Trigger(this.Presenter.iw, args);
					return null;
				}
				return null;
			}
		}
		/// <summary>
		/// Attaches a handler to Command.CanExecuteChanged and, with RemoveCanExecuteHandlerFirst,
		/// forms the add/remove pair for the first command. A null Command throws
		/// NullReferenceException when this is invoked.
		/// </summary>
		[global::System.Serializable]
		internal sealed class AddCanExecuteHandlerFirst : FSharpFunc<global::System.EventHandler, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public ICommand Command;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal AddCanExecuteHandlerFirst(ICommand command)
			{
				this.Command = command;
			}
			public override Unit Invoke(global::System.EventHandler handler)
			{
				Command.CanExecuteChanged += handler;
				return null;
			}
		}
		/// <summary>
		/// Detaches a handler added by AddCanExecuteHandlerFirst; only the same delegate instance
		/// that was added is removed.
		/// </summary>
		[global::System.Serializable]
		internal sealed class RemoveCanExecuteHandlerFirst : FSharpFunc<global::System.EventHandler, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public ICommand Command;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal RemoveCanExecuteHandlerFirst(ICommand command)
			{
				this.Command = command;
			}
			public override Unit Invoke(global::System.EventHandler handler)
			{
				Command.CanExecuteChanged -= handler;
				return null;
			}
		}
		/// <summary>
		/// Same role as SelectionHandlerInvoker but for plain EventArgs: its bound InvokeHandler
		/// method becomes the body of the EventHandler delegate.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
		internal sealed class EventArgsInvokerFirst
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
			public EventArgsInvokerFirst(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
			{
				this.Handler = handler;
			}
			internal void InvokeHandler(object sender, EventArgs args)
			{
				// Applies sender and then args through InvokeFast and discards the unit result.
				FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
			}
		}
		/// <summary>
		/// Turns a curried sender-and-args F# function into a System.EventHandler, the delegate
		/// type that the first add/remove pair attaches to CanExecuteChanged.
		/// </summary>
		[global::System.Serializable]
		internal sealed class EventArgsHandlerFactoryFirst : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, global::System.EventHandler>
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal EventArgsHandlerFactoryFirst()
			{
			}
			public override global::System.EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
			{
				// A new delegate is made for each call, so removing it needs the instance that was
				// returned here.
				return new global::System.EventHandler(new EventArgsInvokerFirst(handler).InvokeHandler);
			}
			/// <summary>
			/// Stateless, so one shared instance serves every conversion.
			/// </summary>
			internal static readonly EventArgsHandlerFactoryFirst Instance = new EventArgsHandlerFactoryFirst();
		}
		/// <summary>
		/// Second of six per-item forwarders. It uses the same check as NotifyIfMatchedPrimary but
		/// raises the presenter's jc event instead of iv.
		/// </summary>
		[global::System.Serializable]
		internal sealed class NotifyIfMatchedSecondary : FSharpFunc<EventArgs, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public global::ItemLists.SelectionPresenter Presenter;
			public global::ItemLists.ListItem Item;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal NotifyIfMatchedSecondary(global::ItemLists.SelectionPresenter presenter, global::ItemLists.ListItem item)
			{
				this.Presenter = presenter;
				this.Item = item;
			}
			public override Unit Invoke(EventArgs args)
			{
				// Same selected-item check as the primary handler: the event reaches jc only while
				// Item is the selection in jm.
				if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<global::ItemLists.ListItem>>(FSharpOption<global::ItemLists.ListItem>.Some(Item), Presenter.jm.contents))
				{
					// This one and the next four raise different presenter events (jc, jd, je, jf,
					// jg) but all pass jh as sender; moving one of them to another sender changes
					// what their listeners receive.
					this.Presenter.jc.Trigger(this.Presenter.jh, args);
					return null;
				}
				return null;
			}
		}
		/// <summary>
		/// Add side of the second CanExecuteChanged pair; like the first pair, it subscribes the
		/// handler directly on Command.
		/// </summary>
		[global::System.Serializable]
		internal sealed class AddCanExecuteHandlerSecond : FSharpFunc<global::System.EventHandler, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public ICommand Command;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal AddCanExecuteHandlerSecond(ICommand command)
			{
				this.Command = command;
			}
			public override Unit Invoke(global::System.EventHandler handler)
			{
				Command.CanExecuteChanged += handler;
				return null;
			}
		}
		/// <summary>
		/// Remove side of the second pair. Pass it the same delegate that
		/// EventArgsHandlerFactorySecond returned and that was added, because a freshly converted
		/// one would not match.
		/// </summary>
		[global::System.Serializable]
		internal sealed class RemoveCanExecuteHandlerSecond : FSharpFunc<global::System.EventHandler, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public ICommand Command;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal RemoveCanExecuteHandlerSecond(ICommand command)
			{
				this.Command = command;
			}
			public override Unit Invoke(global::System.EventHandler handler)
			{
				Command.CanExecuteChanged -= handler;
				return null;
			}
		}
		/// <summary>
		/// Delegate target for the second set of EventHandler conversions, with the same body as
		/// EventArgsInvokerFirst.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
		internal sealed class EventArgsInvokerSecond
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
			public EventArgsInvokerSecond(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
			{
				this.Handler = handler;
			}
			internal void InvokeHandler(object sender, EventArgs args)
			{
				FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
			}
		}
		/// <summary>
		/// Second converter from a curried F# function to EventHandler; each Invoke allocates a new
		/// invoker and a new delegate.
		/// </summary>
		[global::System.Serializable]
		internal sealed class EventArgsHandlerFactorySecond : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, global::System.EventHandler>
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal EventArgsHandlerFactorySecond()
			{
			}
			public override global::System.EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
			{
				return new global::System.EventHandler(new EventArgsInvokerSecond(handler).InvokeHandler);
			}
			/// <summary>
			/// Stateless, so one shared instance serves every conversion.
			/// </summary>
			internal static readonly EventArgsHandlerFactorySecond Instance = new EventArgsHandlerFactorySecond();
		}
		/// <summary>
		/// Third per-item forwarder. Example: with items a and b both subscribed and the jm cell
		/// holding Some(b), an event raised through a's handler is dropped, while one raised
		/// through b's handler triggers jd.
		/// </summary>
		[global::System.Serializable]
		internal sealed class NotifyIfMatchedTertiary : FSharpFunc<EventArgs, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public global::ItemLists.SelectionPresenter Presenter;
			public global::ItemLists.ListItem Item;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal NotifyIfMatchedTertiary(global::ItemLists.SelectionPresenter presenter, global::ItemLists.ListItem item)
			{
				this.Presenter = presenter;
				this.Item = item;
			}
			public override Unit Invoke(EventArgs args)
			{
				if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<global::ItemLists.ListItem>>(FSharpOption<global::ItemLists.ListItem>.Some(Item), Presenter.jm.contents))
				{
					this.Presenter.jd.Trigger(this.Presenter.jh, args);
					return null;
				}
				return null;
			}
		}
		/// <summary>
		/// Add side of the third CanExecuteChanged pair, subscribing the handler directly on
		/// Command.
		/// </summary>
		[global::System.Serializable]
		internal sealed class AddCanExecuteHandlerThird : FSharpFunc<global::System.EventHandler, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public ICommand Command;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal AddCanExecuteHandlerThird(ICommand command)
			{
				this.Command = command;
			}
			public override Unit Invoke(global::System.EventHandler handler)
			{
				Command.CanExecuteChanged += handler;
				return null;
			}
		}
		/// <summary>
		/// Remove side of the third pair. If the same delegate was added twice, each call removes
		/// one registration, following normal .NET multicast removal.
		/// </summary>
		[global::System.Serializable]
		internal sealed class RemoveCanExecuteHandlerThird : FSharpFunc<global::System.EventHandler, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public ICommand Command;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal RemoveCanExecuteHandlerThird(ICommand command)
			{
				this.Command = command;
			}
			public override Unit Invoke(global::System.EventHandler handler)
			{
				Command.CanExecuteChanged -= handler;
				return null;
			}
		}
		/// <summary>
		/// Third invoker: the curried handler runs with the sender and args that the event
		/// supplied, unchanged.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
		internal sealed class EventArgsInvokerThird
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
			public EventArgsInvokerThird(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
			{
				this.Handler = handler;
			}
			internal void InvokeHandler(object sender, EventArgs args)
			{
				FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
			}
		}
		/// <summary>
		/// Third EventHandler converter, also exposed through a single shared Instance.
		/// </summary>
		[global::System.Serializable]
		internal sealed class EventArgsHandlerFactoryThird : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, global::System.EventHandler>
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal EventArgsHandlerFactoryThird()
			{
			}
			public override global::System.EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
			{
				return new global::System.EventHandler(new EventArgsInvokerThird(handler).InvokeHandler);
			}
			internal static readonly EventArgsHandlerFactoryThird Instance = new EventArgsHandlerFactoryThird();
		}
		/// <summary>
		/// Fourth per-item forwarder, raising je. When the jm cell holds None, nothing is raised,
		/// because Some(Item) never equals None.
		/// </summary>
		[global::System.Serializable]
		internal sealed class NotifyIfMatchedQuaternary : FSharpFunc<EventArgs, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public global::ItemLists.SelectionPresenter Presenter;
			public global::ItemLists.ListItem Item;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal NotifyIfMatchedQuaternary(global::ItemLists.SelectionPresenter presenter, global::ItemLists.ListItem item)
			{
				this.Presenter = presenter;
				this.Item = item;
			}
			public override Unit Invoke(EventArgs args)
			{
				if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<global::ItemLists.ListItem>>(FSharpOption<global::ItemLists.ListItem>.Some(Item), Presenter.jm.contents))
				{
					this.Presenter.je.Trigger(this.Presenter.jh, args);
					return null;
				}
				return null;
			}
		}
		/// <summary>
		/// Add side of the fourth CanExecuteChanged pair.
		/// </summary>
		[global::System.Serializable]
		internal sealed class AddCanExecuteHandlerFourth : FSharpFunc<global::System.EventHandler, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public ICommand Command;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal AddCanExecuteHandlerFourth(ICommand command)
			{
				this.Command = command;
			}
			public override Unit Invoke(global::System.EventHandler handler)
			{
				Command.CanExecuteChanged += handler;
				return null;
			}
		}
		/// <summary>
		/// Remove side of the fourth pair; it needs the same delegate instance that the add side
		/// received.
		/// </summary>
		[global::System.Serializable]
		internal sealed class RemoveCanExecuteHandlerFourth : FSharpFunc<global::System.EventHandler, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public ICommand Command;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal RemoveCanExecuteHandlerFourth(ICommand command)
			{
				this.Command = command;
			}
			public override Unit Invoke(global::System.EventHandler handler)
			{
				Command.CanExecuteChanged -= handler;
				return null;
			}
		}
		/// <summary>
		/// Fourth invoker, with the same body as the other EventArgs invokers.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
		internal sealed class EventArgsInvokerFourth
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
			public EventArgsInvokerFourth(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
			{
				this.Handler = handler;
			}
			internal void InvokeHandler(object sender, EventArgs args)
			{
				FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
			}
		}
		/// <summary>
		/// Fourth EventHandler converter; each call yields a new delegate, so keep the result if it
		/// must be removed later.
		/// </summary>
		[global::System.Serializable]
		internal sealed class EventArgsHandlerFactoryFourth : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, global::System.EventHandler>
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal EventArgsHandlerFactoryFourth()
			{
			}
			public override global::System.EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
			{
				return new global::System.EventHandler(new EventArgsInvokerFourth(handler).InvokeHandler);
			}
			internal static readonly EventArgsHandlerFactoryFourth Instance = new EventArgsHandlerFactoryFourth();
		}
		/// <summary>
		/// Fifth per-item forwarder, raising jf under the same selection check.
		/// </summary>
		[global::System.Serializable]
		internal sealed class NotifyIfMatchedQuinary : FSharpFunc<EventArgs, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public global::ItemLists.SelectionPresenter Presenter;
			public global::ItemLists.ListItem Item;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal NotifyIfMatchedQuinary(global::ItemLists.SelectionPresenter presenter, global::ItemLists.ListItem item)
			{
				this.Presenter = presenter;
				this.Item = item;
			}
			public override Unit Invoke(EventArgs args)
			{
				if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<global::ItemLists.ListItem>>(FSharpOption<global::ItemLists.ListItem>.Some(Item), Presenter.jm.contents))
				{
					this.Presenter.jf.Trigger(this.Presenter.jh, args);
					return null;
				}
				return null;
			}
		}
		/// <summary>
		/// Add side of the fifth CanExecuteChanged pair.
		/// </summary>
		[global::System.Serializable]
		internal sealed class AddCanExecuteHandlerFifth : FSharpFunc<global::System.EventHandler, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public ICommand Command;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal AddCanExecuteHandlerFifth(ICommand command)
			{
				this.Command = command;
			}
			public override Unit Invoke(global::System.EventHandler handler)
			{
				Command.CanExecuteChanged += handler;
				return null;
			}
		}
		/// <summary>
		/// Remove side of the fifth pair; it needs the same delegate instance that was added.
		/// </summary>
		[global::System.Serializable]
		internal sealed class RemoveCanExecuteHandlerFifth : FSharpFunc<global::System.EventHandler, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public ICommand Command;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal RemoveCanExecuteHandlerFifth(ICommand command)
			{
				this.Command = command;
			}
			public override Unit Invoke(global::System.EventHandler handler)
			{
				Command.CanExecuteChanged -= handler;
				return null;
			}
		}
		/// <summary>
		/// Fifth invoker, with the same body as the other EventArgs invokers.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
		internal sealed class EventArgsInvokerFifth
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
			public EventArgsInvokerFifth(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
			{
				this.Handler = handler;
			}
			internal void InvokeHandler(object sender, EventArgs args)
			{
				FSharpFunc<object, EventArgs>.InvokeFast<Unit>(Handler, sender, args);
			}
		}
		/// <summary>
		/// Fifth EventHandler converter, exposed through its shared Instance.
		/// </summary>
		[global::System.Serializable]
		internal sealed class EventArgsHandlerFactoryFifth : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, global::System.EventHandler>
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal EventArgsHandlerFactoryFifth()
			{
			}
			public override global::System.EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
			{
				return new global::System.EventHandler(new EventArgsInvokerFifth(handler).InvokeHandler);
			}
			internal static readonly EventArgsHandlerFactoryFifth Instance = new EventArgsHandlerFactoryFifth();
		}
		/// <summary>
		/// Sixth per-item forwarder, raising jg. Together the six forwarder classes cover iv, jc,
		/// jd, je, jf and jg, one event each.
		/// </summary>
		[global::System.Serializable]
		internal sealed class NotifyIfMatchedSenary : FSharpFunc<EventArgs, Unit>
		{
			[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public global::ItemLists.SelectionPresenter Presenter;
			public global::ItemLists.ListItem Item;
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal NotifyIfMatchedSenary(global::ItemLists.SelectionPresenter presenter, global::ItemLists.ListItem item)
			{
				this.Presenter = presenter;
				this.Item = item;
			}
			public override Unit Invoke(EventArgs args)
			{
				if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<global::ItemLists.ListItem>>(FSharpOption<global::ItemLists.ListItem>.Some(Item), Presenter.jm.contents))
				{
					this.Presenter.jg.Trigger(this.Presenter.jh, args);
					return null;
				}
				return null;
			}
		}
		/// <summary>
		/// Groups six subscriptions so that a caller can release them all with one Dispose. The
		/// fields are public and are set by the creator after construction.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
		internal sealed class SubscriptionBundle : global::System.IDisposable
		{
			public global::System.IDisposable Primary;
			public global::System.IDisposable Secondary;
			public global::System.IDisposable Tertiary;
			public global::System.IDisposable Quaternary;
			public global::System.IDisposable Quinary;
			public global::System.IDisposable Senary;
			/// <summary>
			/// Releases the six subscriptions in fixed order. If one Dispose throws, the ones after
			/// it are not released; a null field throws NullReferenceException, so all six must be
			/// set before this is called.
			/// </summary>
			void global::System.IDisposable.Dispose()
			{
				Primary.Dispose();
				Secondary.Dispose();
				Tertiary.Dispose();
				Quaternary.Dispose();
				Quinary.Dispose();
				Senary.Dispose();
			}
		}
	}
}
#nullable restore
