/*
 * Turns left-button presses on a view's overlay into drag tracking. Each filtered press starts an
 * asynchronous loop that waits for the next move, exit or left release on the overlay. Every move
 * forwards its overlay-relative position to a DispatcherPoller, and an exit or release stops it.
 * One poller slot is shared by all presses of a subscription: the first move creates the poller
 * and runs its Pump on a background thread, and later moves only update its coordinates.
 */
using Avalonia.Input;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using System;
using System.Threading;
using PointerChoice = Microsoft.FSharp.Core.FSharpChoice<Avalonia.Input.PointerEventArgs, Avalonia.Input.PointerEventArgs, Avalonia.Input.PointerReleasedEventArgs>;

namespace Interaction
{
    public static partial class PointerStreams
    {
        /// <summary>
        /// Track the left button presses on the overlay of the specified view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>The subscription to the pressed events.</returns>
        public static IDisposable SubscribeLeftPresses(CenteringView view)
        {
            OverlayCanvas overlay = view.Overlay;
            // Shared slot for the current poller across all presses of this subscription; empty
            // contents mean no poller is active.
            var context = new FSharpRef<FSharpOption<DispatcherPoller>>(null);

            var mouseDown = ObservableModule.Filter(
                Fun<PointerPressedEventArgs, bool>(d => d.GetCurrentPoint(overlay).Properties.IsLeftButtonPressed),
                FromEvent<PointerPressedEventArgs>(h => overlay.PointerPressed += h, h => overlay.PointerPressed -= h));

            return ObservableModule.Subscribe(Fun<PointerPressedEventArgs, Unit>(_ => {
                Lazy<FSharpAsync<Unit>> mouseDrag = null;
                // The lazy refers to itself so Drag can return this same async after each move and
                // loop without building a new chain.
                mouseDrag = new Lazy<FSharpAsync<Unit>>(() => Drag(view, overlay, context, mouseDrag));

                // Starts on the current thread up to its first wait, instead of being queued
                // elsewhere.
                FSharpAsync.StartImmediate(mouseDrag.Value, null);
                return null;
            }), mouseDown);
        }

        private static FSharpAsync<Unit> Drag(CenteringView view, OverlayCanvas overlay, FSharpRef<FSharpOption<DispatcherPoller>> context, Lazy<FSharpAsync<Unit>> mouseDrag)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            // Delay defers the body, so every run of the returned async creates fresh event
            // sources rather than reusing ones from an earlier iteration.
            return builder.Delay(Fun<Unit, FSharpAsync<Unit>>(_ => {
                // from Button-Down event until Button-Up event
                var mouseMove = FromEvent<PointerEventArgs>(h => overlay.PointerMoved += h, h => overlay.PointerMoved -= h);
                var mouseExit = FromEvent<PointerEventArgs>(h => overlay.PointerExited += h, h => overlay.PointerExited -= h);
                var mouseUp = ObservableModule.Filter(
                    Fun<PointerReleasedEventArgs, bool>(d => d.InitialPressMouseButton == MouseButton.Left),
                    FromEvent<PointerReleasedEventArgs>(h => overlay.PointerReleased += h, h => overlay.PointerReleased -= h));

                return builder.Bind(global::Events.EventChoice.Await(mouseMove, mouseExit, mouseUp), Fun<PointerChoice, FSharpAsync<Unit>>(evt => {
                    // Leaving the overlay ends the drag the same way as releasing the left button:
                    // the poller is stopped and the loop returns without running again.
                    if (evt.IsChoice2Of3)
                    {
                        ReleasePress(context, null);
                        return builder.Zero();
                    }
                    else if (evt.IsChoice3Of3)
                    {
                        ReleasePress(context, null);
                        return builder.Zero();
                    }
                    else
                    {
                        var m = ((PointerChoice.Choice1Of3) evt).Item;
                        var point = m.GetPosition(overlay);

                        // Example: moves at (10, 20) then (15, 25) create one poller at (10, 20),
                        // then set its threshold to 15 and margin to 25.
                        TrackPress(view, context, point.X, point.Y);
                        // Waits for the next event by running this same delayed async again.
                        return mouseDrag.Value;
                    }
                }));
            }));
        }

        internal static void TrackPress(CenteringView view, FSharpRef<FSharpOption<DispatcherPoller>> context, double x, double y)
        {
            var callContext = context.contents;
            // The contents are null when no poller exists, since an empty option is stored as
            // null.
            if (callContext != null) {
                var callContextValue = callContext.Value;
                callContextValue.threshold = x;
                callContextValue.margin = y;
            } else {
                var newCallContext = new DispatcherPoller(view, x, y);
                context.contents = FSharpOption<DispatcherPoller>.Some(newCallContext);
                var callContextThread = new System.Threading.Thread(newCallContext.Pump);
                // Background, so a poller that is still pumping does not keep the process alive at
                // exit.
                callContextThread.IsBackground = true;
                callContextThread.Start();
            }
        }

        internal static void ReleasePress(FSharpRef<FSharpOption<DispatcherPoller>> context, Unit record)
        {
            var callContext = context.contents;
            if (callContext != null) {
                var callContextValue = callContext.Value;
                // Clears the slot after stopping, so the next move after a new press creates and
                // starts a fresh poller instead of updating the stopped one.
                callContextValue.running = false;
                context.contents = null;
            }
        }

        private static IObservable<T> FromEvent<T>(Action<EventHandler<T>> add, Action<EventHandler<T>> remove)
        {
            // Wraps the add and remove callbacks as an observable; the third function builds the
            // delegate that forwards sender and arguments to each subscriber's curried function.
            return RuntimeHelpers.CreateEvent<EventHandler<T>, T>(
                Fun<EventHandler<T>, Unit>(h => { add(h); return null; }),
                Fun<EventHandler<T>, Unit>(h => { remove(h); return null; }),
                Fun<FSharpFunc<object, FSharpFunc<T, Unit>>, EventHandler<T>>(f => (sender, e) => FSharpFunc<object, T>.InvokeFast(f, sender, e)));
        }

        private static FSharpFunc<T, TResult> Fun<T, TResult>(Converter<T, TResult> f)
        {
            // Lets C# lambdas be passed where the F# library calls expect function values.
            return FSharpFunc<T, TResult>.FromConverter(f);
        }
    }
}
