using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.FSharp.Core;

namespace App.Controls
{
    /// <summary>
    /// Shows a marker that follows the mouse cursor
    /// while the left mouse button is held down over the chart.
    /// </summary>
    public static partial class MouseEventBridge
    {
        /// <summary>
        /// The kind of mouse event that ends a single wait.
        /// </summary>
        private enum MouseEventKind
        {
            Move,
            Leave,
            ButtonUp
        }

        /// <summary>
        /// Subscribe for the left mouse button down events.
        /// </summary>
        /// <returns>The disposable handler.</returns>
        public static IDisposable SubscribeLeftButtonDown(IChartHost host)
        {
            IContainerElement element = host.GetContainer();
            // A null FSharpOption stands for None. One ref is shared by every press on this
            // element, so it holds at most one marker at a time.
            FSharpRef<FSharpOption<Marker>> markerRef = new FSharpRef<FSharpOption<Marker>>(null);

            MouseButtonEventHandler handler = (sender, args) => TrackMouse(host, element, markerRef);
            ((UIElement)element).MouseLeftButtonDown += handler;

            // Disposing removes only the button-down handler. A tracking loop that has already
            // started keeps running until its own end event.
            return new EventSubscription(() => ((UIElement)element).MouseLeftButtonDown -= handler);
        }

        /// <summary>
        /// Hides the current marker, if any, and forgets it.
        /// </summary>
        internal static void ClearMarker(FSharpRef<FSharpOption<Marker>> markerRef)
        {
            FSharpOption<Marker> current = markerRef.Value;
            if (current != null)
            {
                Marker marker = current.Value;
                // The marker is switched off and the ref is reset to None, so the next update
                // creates a fresh marker instead of moving this one.
                marker.IsActive = false;
                markerRef.Value = null;
            }
        }

        /// <summary>
        /// Moves the current marker to the given position
        /// or creates a new marker there and runs it on a background thread.
        /// </summary>
        internal static void UpdateMarker(IChartHost host, FSharpRef<FSharpOption<Marker>> markerRef, double x, double y)
        {
            FSharpOption<Marker> current = markerRef.Value;
            // An existing marker is only repositioned, so repeated moves never start extra
            // threads.
            if (current != null)
            {
                Marker marker = current.Value;
                marker.X = x;
                marker.Y = y;
                return;
            }

            Marker created = new Marker(host, x, y);
            markerRef.Value = FSharpOption<Marker>.Some(created);

            Thread thread = new Thread(new ThreadStart(new MarkerRunner(created).Run));
            // A background thread does not keep the process alive when the app exits.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Follows the mouse until the button is released or the cursor leaves the element.
        /// </summary>
        private static async void TrackMouse(IChartHost host, IContainerElement element, FSharpRef<FSharpOption<Marker>> markerRef)
        {
            // Each pass subscribes to a single event and then awaits it, so positions are handled
            // one at a time and in order.
            while (true)
            {
                var (kind, args) = await NextMouseEvent((UIElement)element);
                // Both Leave and ButtonUp end tracking and clear the marker.
                if (kind != MouseEventKind.Move)
                {
                    ClearMarker(markerRef);
                    return;
                }

                // The position is relative to the element, not the window.
                Point p = args.GetPosition((IInputElement)element);
                MoveMarker(host, markerRef, p.X, p.Y);
            }
        }

        /// <summary>
        /// Waits for the first of the mouse move, mouse leave and left button up events.
        /// </summary>
        private static Task<(MouseEventKind, MouseEventArgs)> NextMouseEvent(UIElement element)
        {
            var completion = new TaskCompletionSource<(MouseEventKind, MouseEventArgs)>();

            // These start as null so that Complete can refer to them before they are assigned.
            MouseEventHandler moveHandler = null;
            MouseEventHandler leaveHandler = null;
            MouseButtonEventHandler upHandler = null;

            void Complete(MouseEventKind kind, MouseEventArgs args)
            {
                // All three handlers are removed on the first event, so a wait finishes once.
                // TrySetResult ignores any later call.
                element.MouseMove -= moveHandler;
                element.MouseLeave -= leaveHandler;
                element.MouseLeftButtonUp -= upHandler;
                completion.TrySetResult((kind, args));
            }

            moveHandler = (sender, args) => Complete(MouseEventKind.Move, args);
            leaveHandler = (sender, args) => Complete(MouseEventKind.Leave, args);
            upHandler = (sender, args) => Complete(MouseEventKind.ButtonUp, args);

            element.MouseMove += moveHandler;
            element.MouseLeave += leaveHandler;
            element.MouseLeftButtonUp += upHandler;

            return completion.Task;
        }

        /// <summary>
        /// Runs the marker.
        /// </summary>
        private sealed class MarkerRunner
        {
            public Marker Target;

            public MarkerRunner(Marker target)
            {
                Target = target;
            }

            internal void Run()
            {
                Target.Run();
            }
        }

        /// <summary>
        /// Removes an event handler when disposed.
        /// </summary>
        private sealed class EventSubscription : IDisposable
        {
            private readonly Action remove;

            public EventSubscription(Action remove)
            {
                this.remove = remove;
            }

            public void Dispose()
            {
                remove();
            }
        }
    }
}
