/*
 * Attaches a new Avalonia Canvas to a view's overlay and calls Refresh whenever the document event
 * source reports a layout or items change, or the overlay reports a size change. Bind wires all
 * three triggers the same way. An add function and a remove function attach a delegate to the real
 * event. A factory turns an F# handler into that delegate through an adapter. A refresher is the
 * callback that gets subscribed. All three refreshers hold the same view, event source and canvas,
 * so every trigger makes the same Refresh call. The returned disposable detaches all three
 * handlers.
 */
namespace Interaction
{
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class CanvasBinding
    {
        /// <summary>
        /// Returns one IDisposable that owns all three subscriptions, and the caller must keep it
        /// and dispose it to stop the refreshes. Each call creates its own canvas, so binding the
        /// same view twice adds two canvases to the backdrop and two sets of handlers.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
        public static global::System.IDisposable Bind(CenteringView view, global::Documents.EventSource events)
        {
            // The overlay is read once here. The size subscriber, its matching unsubscriber and
            // the final Add all use this captured instance, so if view.Overlay later returns a
            // different object, the size subscription and the canvas stay on the old one.
            OverlayCanvas overlay = view.Overlay;
            // Created once per Bind and shared by reference with all three refreshers, so every
            // Refresh call works on this single canvas.
            global::Avalonia.Controls.Canvas canvas = new global::Avalonia.Controls.Canvas();
            // Refresh runs once before any subscription exists, so the canvas gets its first
            // update without waiting for an event. The null fourth argument is passed the same way
            // in every Refresh call in this file.
            Refresh(view, events, canvas, null);
            // SubscribeToObservable subscribes the LayoutCanvasRefresher to an event built by
            // CreateEvent. On subscribe, the factory wraps the callback in a delegate and
            // AddLayoutHandler registers it with events. Disposing the result hands that same
            // delegate to RemoveLayoutHandler.
            global::System.IDisposable layoutSubscription = global::Microsoft.FSharp.Control.CommonExtensions.SubscribeToObservable<global::System.EventArgs>(
                global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.EventHandler<global::System.EventArgs>, global::System.EventArgs>(
                    new AddLayoutHandler(events),
                    new RemoveLayoutHandler(events),
                    LayoutHandlerFactory.Instance),
                new LayoutCanvasRefresher(view, events, canvas));
            // Built the same way as the layout subscription, but registered through the event
            // source's items handler methods. An items change triggers the same Refresh as a
            // layout change.
            global::System.IDisposable itemSubscription = global::Microsoft.FSharp.Control.CommonExtensions.SubscribeToObservable<global::System.EventArgs>(
                global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.EventHandler<global::System.EventArgs>, global::System.EventArgs>(
                    new AddItemHandler(events),
                    new RemoveItemHandler(events),
                    ItemHandlerFactory.Instance),
                new ItemCanvasRefresher(view, events, canvas));
            // The size subscription listens on the overlay returned by view.Overlay, not on the
            // view itself. A resize counts only when it changes the overlay's size.
            global::System.IDisposable sizeSubscription = global::Microsoft.FSharp.Control.CommonExtensions.SubscribeToObservable<global::Avalonia.Controls.SizeChangedEventArgs>(
                global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.EventHandler<global::Avalonia.Controls.SizeChangedEventArgs>, global::Avalonia.Controls.SizeChangedEventArgs>(
                    new SizeChangedSubscriber(overlay),
                    new SizeChangedUnsubscriber(overlay),
                    SizeChangedHandlerFactory.Instance),
                new SizeChangedCanvasRefresher(view, events, canvas));
            // The canvas joins the backdrop only after all three subscriptions are in place, so
            // the earlier Refresh call ran on a canvas that had no parent yet.
            overlay.Backdrop.Children.Add(canvas);
            // Its Dispose only disposes the three subscriptions, so the canvas stays in the
            // backdrop's children after the binding is disposed.
            return new CompositeSubscription(layoutSubscription, itemSubscription, sizeSubscription);
        }

        /// <summary>
        /// Add function for the layout event. CreateEvent calls it with the delegate the factory
        /// built, and it registers that delegate with the event source.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AddLayoutHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::System.EventArgs>, global::Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// The event source captured in Bind, set once in the constructor.
            /// </summary>
            public global::Documents.EventSource Target;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AddLayoutHandler(global::Documents.EventSource target)
            {
                this.Target = target;
            }

            /// <summary>
            /// Returns null, which is how F# represents the unit value that the FSharpFunc
            /// signature requires.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(
                global::System.EventHandler<global::System.EventArgs> handler)
            {
                this.Target.AddLayoutHandler(handler);
                return null;
            }
        }

        /// <summary>
        /// Remove function for the layout event. When the layout subscription is disposed, it
        /// receives the same delegate instance that AddLayoutHandler registered, so removal matches
        /// the registration by instance.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RemoveLayoutHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::System.EventArgs>, global::Microsoft.FSharp.Core.Unit>
        {
            public global::Documents.EventSource Target;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RemoveLayoutHandler(global::Documents.EventSource target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(
                global::System.EventHandler<global::System.EventArgs> handler)
            {
                this.Target.RemoveLayoutHandler(handler);
                return null;
            }
        }

        /// <summary>
        /// Holds the curried F# handler so that its Raise method can serve as the target of a
        /// standard EventHandler delegate.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(
            global::System.Runtime.InteropServices.LayoutKind.Auto,
            CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class LayoutHandlerAdapter
        {
            /// <summary>
            /// Curried handler: applied to the sender, it yields a function of the event arguments.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>> Handler;

            public LayoutHandlerAdapter(
                global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>> handler)
            {
                Handler = handler;
            }

            /// <summary>
            /// Passes both arguments in one InvokeFast call instead of applying the curried
            /// function twice. The unit result is discarded.
            /// </summary>
            internal void Raise(object sender, global::System.EventArgs args)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<object, global::System.EventArgs>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(Handler, sender, args);
            }
        }

        /// <summary>
        /// Converts an F# handler into an EventHandler&lt;EventArgs&gt;. CreateEvent calls it once
        /// per subscription.
        /// </summary>
        [global::System.Serializable]
        internal sealed class LayoutHandlerFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.EventHandler<global::System.EventArgs>>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal LayoutHandlerFactory()
            {
            }

            public override global::System.EventHandler<global::System.EventArgs> Invoke(
                global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>> handler)
            {
                // A new adapter and delegate are made on each call, so every subscription gets its
                // own delegate instance.
                return new global::System.EventHandler<global::System.EventArgs>(new global::Interaction.CanvasBinding.LayoutHandlerAdapter(handler).Raise);
            }

            /// <summary>
            /// One shared instance is enough because the factory has no fields.
            /// </summary>
            internal static readonly global::Interaction.CanvasBinding.LayoutHandlerFactory Instance = new global::Interaction.CanvasBinding.LayoutHandlerFactory();
        }

        /// <summary>
        /// Callback for layout events. It ignores the EventArgs value and makes one Refresh call
        /// with the view, event source and canvas captured in Bind.
        /// </summary>
        [global::System.Serializable]
        internal sealed class LayoutCanvasRefresher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>
        {
            public CenteringView Host;
            public global::Documents.EventSource Events;
            public global::Avalonia.Controls.Canvas Canvas;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal LayoutCanvasRefresher(CenteringView host, global::Documents.EventSource events, global::Avalonia.Controls.Canvas canvas)
            {
                this.Host = host;
                Events = events;
                Canvas = canvas;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(
                global::System.EventArgs args)
            {
                global::Interaction.CanvasBinding.Refresh(this.Host, Events, Canvas, null);
                return null;
            }
        }

        /// <summary>
        /// Counterpart of AddLayoutHandler for the items event. It and RemoveItemHandler use the
        /// matching pair AddItemsHandler and RemoveItemsHandler on the same event source.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AddItemHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::System.EventArgs>, global::Microsoft.FSharp.Core.Unit>
        {
            public global::Documents.EventSource Target;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AddItemHandler(global::Documents.EventSource target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(
                global::System.EventHandler<global::System.EventArgs> handler)
            {
                this.Target.AddItemsHandler(handler);
                return null;
            }
        }

        /// <summary>
        /// Remove function for the items event. It is called with the same delegate instance when
        /// the item subscription is disposed.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RemoveItemHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::System.EventArgs>, global::Microsoft.FSharp.Core.Unit>
        {
            public global::Documents.EventSource Target;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RemoveItemHandler(global::Documents.EventSource target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(
                global::System.EventHandler<global::System.EventArgs> handler)
            {
                this.Target.RemoveItemsHandler(handler);
                return null;
            }
        }

        /// <summary>
        /// Plays the same role as LayoutHandlerAdapter for the items event, letting the curried F#
        /// handler act as an EventHandler&lt;EventArgs&gt; target.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(
            global::System.Runtime.InteropServices.LayoutKind.Auto,
            CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class ItemHandlerAdapter
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>> Handler;

            public ItemHandlerAdapter(
                global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>> handler)
            {
                Handler = handler;
            }

            internal void Raise(object sender, global::System.EventArgs args)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<object, global::System.EventArgs>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(Handler, sender, args);
            }
        }

        /// <summary>
        /// Builds the items event delegate through a new ItemHandlerAdapter. Like the layout
        /// factory it has no state, so Instance is shared.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ItemHandlerFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.EventHandler<global::System.EventArgs>>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ItemHandlerFactory()
            {
            }

            public override global::System.EventHandler<global::System.EventArgs> Invoke(
                global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>> handler)
            {
                return new global::System.EventHandler<global::System.EventArgs>(new global::Interaction.CanvasBinding.ItemHandlerAdapter(handler).Raise);
            }

            internal static readonly global::Interaction.CanvasBinding.ItemHandlerFactory Instance = new global::Interaction.CanvasBinding.ItemHandlerFactory();
        }

        /// <summary>
        /// Callback for the items event. It ignores its arguments and makes the same Refresh call
        /// as the layout and size refreshers.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ItemCanvasRefresher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>
        {
            public CenteringView Host;
            public global::Documents.EventSource Events;
            public global::Avalonia.Controls.Canvas Canvas;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ItemCanvasRefresher(CenteringView host, global::Documents.EventSource events, global::Avalonia.Controls.Canvas canvas)
            {
                this.Host = host;
                Events = events;
                Canvas = canvas;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(
                global::System.EventArgs args)
            {
                global::Interaction.CanvasBinding.Refresh(this.Host, Events, Canvas, null);
                return null;
            }
        }

        /// <summary>
        /// Add function for the overlay's SizeChanged event. It attaches the factory-built delegate
        /// to the OverlayCanvas captured in Bind.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SizeChangedSubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::Avalonia.Controls.SizeChangedEventArgs>, global::Microsoft.FSharp.Core.Unit>
        {
            public OverlayCanvas Control;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SizeChangedSubscriber(OverlayCanvas control)
            {
                this.Control = control;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(
                global::System.EventHandler<global::Avalonia.Controls.SizeChangedEventArgs> handler)
            {
                // Attached with += directly on the control's event, unlike the layout and items
                // events, which go through methods on the event source.
                this.Control.SizeChanged += handler;
                return null;
            }
        }

        /// <summary>
        /// Remove function for the size event. Detaching with -= removes a delegate by equality, so
        /// it works only because the same delegate that was added is passed back when the
        /// subscription is disposed.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SizeChangedUnsubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::Avalonia.Controls.SizeChangedEventArgs>, global::Microsoft.FSharp.Core.Unit>
        {
            public OverlayCanvas Control;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SizeChangedUnsubscriber(OverlayCanvas control)
            {
                this.Control = control;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(
                global::System.EventHandler<global::Avalonia.Controls.SizeChangedEventArgs> handler)
            {
                this.Control.SizeChanged -= handler;
                return null;
            }
        }

        /// <summary>
        /// Follows the same pattern as the other two adapters, but is typed to SizeChangedEventArgs
        /// so the delegate matches the SizeChanged signature.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(
            global::System.Runtime.InteropServices.LayoutKind.Auto,
            CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class SizeChangedHandlerAdapter
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::Avalonia.Controls.SizeChangedEventArgs, global::Microsoft.FSharp.Core.Unit>> Handler;

            public SizeChangedHandlerAdapter(
                global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::Avalonia.Controls.SizeChangedEventArgs, global::Microsoft.FSharp.Core.Unit>> handler)
            {
                Handler = handler;
            }

            internal void Raise(
                object sender,
                global::Avalonia.Controls.SizeChangedEventArgs args)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<object, global::Avalonia.Controls.SizeChangedEventArgs>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(
                    Handler, sender, args);
            }
        }

        /// <summary>
        /// Builds the SizeChanged delegate through a new SizeChangedHandlerAdapter. It is shared
        /// through Instance because it has no fields.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SizeChangedHandlerFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::Avalonia.Controls.SizeChangedEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.EventHandler<global::Avalonia.Controls.SizeChangedEventArgs>>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SizeChangedHandlerFactory()
            {
            }

            public override global::System.EventHandler<global::Avalonia.Controls.SizeChangedEventArgs> Invoke(
                global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::Avalonia.Controls.SizeChangedEventArgs, global::Microsoft.FSharp.Core.Unit>> handler)
            {
                return new global::System.EventHandler<global::Avalonia.Controls.SizeChangedEventArgs>(
                    new global::Interaction.CanvasBinding.SizeChangedHandlerAdapter(handler).Raise);
            }

            internal static readonly global::Interaction.CanvasBinding.SizeChangedHandlerFactory Instance = new global::Interaction.CanvasBinding.SizeChangedHandlerFactory();
        }

        /// <summary>
        /// Callback for overlay size changes. The SizeChangedEventArgs are not inspected, so
        /// Refresh runs every time this handler is raised.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SizeChangedCanvasRefresher : global::Microsoft.FSharp.Core.FSharpFunc<global::Avalonia.Controls.SizeChangedEventArgs, global::Microsoft.FSharp.Core.Unit>
        {
            public CenteringView Host;
            public global::Documents.EventSource Events;
            public global::Avalonia.Controls.Canvas Canvas;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SizeChangedCanvasRefresher(CenteringView host, global::Documents.EventSource events, global::Avalonia.Controls.Canvas canvas)
            {
                this.Host = host;
                Events = events;
                Canvas = canvas;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(
                global::Avalonia.Controls.SizeChangedEventArgs args)
            {
                global::Interaction.CanvasBinding.Refresh(this.Host, Events, Canvas, null);
                return null;
            }
        }

        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(
            global::System.Runtime.InteropServices.LayoutKind.Auto,
            CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed partial class CompositeSubscription : global::System.IDisposable
        {
            /// <summary>
            /// The three disposables returned by Bind's subscriptions. Disposing each one removes
            /// its delegate through the matching remove function.
            /// </summary>
            public global::System.IDisposable LayoutSubscription;
            public global::System.IDisposable ItemSubscription;
            public global::System.IDisposable SizeSubscription;

            /// <summary>
            /// Disposes in the order layout, items, size. An exception from one Dispose call stops
            /// the calls after it, so their handlers stay attached.
            /// </summary>
            void global::System.IDisposable.Dispose()
            {
                LayoutSubscription.Dispose();
                this.ItemSubscription.Dispose();
                this.SizeSubscription.Dispose();
            }
        }
    }
}
