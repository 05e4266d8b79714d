/*
 * Drives pointer drags on an Avalonia canvas as F# async loops. Each step handler receives one
 * event as a three-way choice: the first two cases carry PointerEventArgs moves, and the third
 * carries a stop of type T. DragStepHandler stretches a rectangle frame from a fixed origin to the
 * pointer and reports each rectangle. PressStepHandler shifts a temporary layer by a snapped
 * offset and applies that offset only when the stop is a pointer release. On a move each handler
 * returns the shared lazy workflow, so the loop waits for the next event; on a stop it releases
 * the pointer capture and returns an empty workflow, which ends the loop.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Media;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Frames;
using Mover = Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.Unit>>;
using UnitAsync = Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>;

namespace Interaction
{
    public static partial class CanvasDrawing
    {
        /// <summary>
        /// One event of a rubber-band drag: a stop takes the frame away and finishes; a move
        /// stretches the frame from the origin to the pointer and reports the rectangle.
        /// </summary>
        internal sealed class DragStepHandler<T> : FSharpFunc<FSharpChoice<PointerEventArgs, PointerEventArgs, T>, UnitAsync>
        {
            public Canvas Canvas;
            /// <summary>
            /// Read through Left() and Top() on every move, not once at the start, so the fixed
            /// corner of the band is the origin's position at that moment.
            /// </summary>
            public FrameModel Origin;
            public IPointer Pointer;
            public FSharpFunc<Rect, Unit> Update;
            public FSharpFunc<Unit, Unit> Finish;
            /// <summary>
            /// The band shape: each move positions and sizes it on Canvas, and the stop removes it
            /// from Canvas.
            /// </summary>
            public Rectangle Frame;
            /// <summary>
            /// Forced on first use and returned after every move; returning this same workflow is
            /// what keeps the drag loop waiting for the next event.
            /// </summary>
            public Lazy<UnitAsync> LazyWorkflow;

            internal DragStepHandler(Canvas canvas, FrameModel origin, IPointer pointer, FSharpFunc<Rect, Unit> update, FSharpFunc<Unit, Unit> finish, Rectangle frame, Lazy<UnitAsync> lazyWorkflow)
            {
                Canvas = canvas;
                Origin = origin;
                Pointer = pointer;
                Update = update;
                Finish = finish;
                Frame = frame;
                LazyWorkflow = lazyWorkflow;
            }

            public override UnitAsync Invoke(FSharpChoice<PointerEventArgs, PointerEventArgs, T> choice)
            {
                // On the stop the frame is removed and the capture released before Finish runs, so
                // Finish sees the canvas without the band. The stop's own value is never read
                // here.
                if (choice.IsChoice3Of3)
                {
                    Canvas.Children.Remove(Frame);
                    Pointer.Capture(null);
                    Finish.Invoke(null);
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }

                // Both move cases are handled alike; only the case tag differs.
                PointerEventArgs e = choice.IsChoice1Of3
                    ? ((FSharpChoice<PointerEventArgs, PointerEventArgs, T>.Choice1Of3)choice).Item
                    : ((FSharpChoice<PointerEventArgs, PointerEventArgs, T>.Choice2Of3)choice).Item;
                Point position = e.GetPosition(Canvas);
                // Normalize turns a negative width or height positive by moving the corner, so
                // dragging up or left works. Example: origin (100, 80) and pointer (60, 120) give
                // x 60, y 80, width 40, height 40.
                Rect rect = new Rect(new Point(Origin.Left(), Origin.Top()), position).Normalize();
                // Position and size both come from the normalized rectangle, so the frame covers
                // exactly the area that Update receives.
                Avalonia.Controls.Canvas.SetLeft(Frame, rect.Left);
                Avalonia.Controls.Canvas.SetTop(Frame, rect.Top);
                Frame.Width = rect.Width;
                Frame.Height = rect.Height;
                // Update is called once per move, after the frame has been placed.
                Update.Invoke(rect);
                return LazyWorkflow.Value;
            }
        }

        /// <summary>
        /// One event of a press-drag: a move shifts the temporary layer by the snapped distance
        /// from the origin; a release applies the distance with the mover and finishes; any other
        /// stop leaves things where they were. Both stops take the layer away and clean up.
        /// </summary>
        internal sealed class PressStepHandler<T> : FSharpFunc<FSharpChoice<PointerEventArgs, PointerEventArgs, T>, UnitAsync>
        {
            public Canvas Canvas;
            public FrameModel Origin;
            public IPointer Pointer;
            public Mover Move;
            public FSharpFunc<Unit, Unit> Finish;
            public FSharpFunc<Unit, Unit> Cleanup;
            /// <summary>
            /// Temporary canvas that previews the move through its RenderTransform; it is removed
            /// from Canvas on any stop.
            /// </summary>
            public Canvas Layer;
            /// <summary>
            /// Disposed one by one on every stop, before the layer is removed.
            /// </summary>
            public FSharpList<IDisposable> Subscriptions;
            /// <summary>
            /// These ref cells are shared with the press workflow. Each move overwrites them and a
            /// release reads them, so the applied offset is the last one shown.
            /// </summary>
            public FSharpRef<double> DeltaX;
            public FSharpRef<double> DeltaY;
            public Lazy<UnitAsync> LazyWorkflow;

            internal PressStepHandler(Canvas canvas, FrameModel origin, IPointer pointer, Mover move, FSharpFunc<Unit, Unit> finish, FSharpFunc<Unit, Unit> cleanup, Canvas layer, FSharpList<IDisposable> subscriptions, FSharpRef<double> deltaX, FSharpRef<double> deltaY, Lazy<UnitAsync> lazyWorkflow)
            {
                Canvas = canvas;
                Origin = origin;
                Pointer = pointer;
                Move = move;
                Finish = finish;
                Cleanup = cleanup;
                Layer = layer;
                Subscriptions = subscriptions;
                DeltaX = deltaX;
                DeltaY = deltaY;
                LazyWorkflow = lazyWorkflow;
            }

            public override UnitAsync Invoke(FSharpChoice<PointerEventArgs, PointerEventArgs, T> choice)
            {
                if (choice.IsChoice3Of3)
                {
                    // Every kind of stop disposes the subscriptions, removes the layer and
                    // releases the capture, in that order.
                    foreach (IDisposable subscription in Subscriptions)
                    {
                        subscription.Dispose();
                    }

                    Canvas.Children.Remove(Layer);
                    Pointer.Capture(null);
                    object stop = ((FSharpChoice<PointerEventArgs, PointerEventArgs, T>.Choice3Of3)choice).Item;
                    // Only a PointerReleasedEventArgs stop commits, with Move receiving the last
                    // snapped offsets and Finish following. Any other stop value skips both, so
                    // the elements stay where they were.
                    if (stop is PointerReleasedEventArgs)
                    {
                        FSharpFunc<double, double>.InvokeFast<Unit>(Move, DeltaX.contents, DeltaY.contents);
                        Finish.Invoke(null);
                    }

                    // Cleanup runs on every stop, whether or not it committed, and after Finish
                    // when both run.
                    Cleanup.Invoke(null);
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }

                PointerEventArgs e = choice.IsChoice1Of3
                    ? ((FSharpChoice<PointerEventArgs, PointerEventArgs, T>.Choice1Of3)choice).Item
                    : ((FSharpChoice<PointerEventArgs, PointerEventArgs, T>.Choice2Of3)choice).Item;
                Point position = e.GetPosition(Canvas);
                // The raw offset is measured from the origin in canvas coordinates and passed
                // through Snapping.Snap together with the event. Example: origin left 40 and
                // pointer x 57 give a raw offset of 17 before snapping.
                DeltaX.contents = Snapping.Snap(position.X - Origin.Left(), e);
                DeltaY.contents = Snapping.Snap(position.Y - Origin.Top(), e);
                // A new TranslateTransform replaces the previous one, so the layer always shows
                // the total offset from the origin, not a sum of steps.
                Layer.RenderTransform = new TranslateTransform(DeltaX.contents, DeltaY.contents);
                return LazyWorkflow.Value;
            }
        }

        internal sealed partial class DragStepWorkflow<T>
        {
            public FrameModel Origin;
            public FSharpFunc<Rect, Unit> Update;

            /// <summary>
            /// Holds the drag state of DragStepHandler together with the move and stop streams that
            /// the loop waits on.
            /// </summary>
            internal DragStepWorkflow(Canvas canvas, FrameModel origin, IPointer pointer, IObservable<PointerEventArgs> moves, IObservable<T> stops, FSharpFunc<Rect, Unit> update, FSharpFunc<Unit, Unit> finish, Rectangle frame, Lazy<UnitAsync> lazyWorkflow)
            {
                Canvas = canvas;
                Origin = origin;
                Pointer = pointer;
                Moves = moves;
                Stops = stops;
                Update = update;
                Finish = finish;
                Frame = frame;
                LazyWorkflow = lazyWorkflow;
            }
        }

        internal sealed partial class DragWorkflowB<T>
        {
            public FrameModel Origin;
            public FSharpFunc<Rect, Unit> Update;

            /// <summary>
            /// Takes the same arguments as DragStepWorkflow and stores them the same way.
            /// </summary>
            internal DragWorkflowB(Canvas canvas, FrameModel origin, IPointer pointer, IObservable<PointerEventArgs> moves, IObservable<T> stops, FSharpFunc<Rect, Unit> update, FSharpFunc<Unit, Unit> finish, Rectangle frame, Lazy<UnitAsync> lazyWorkflow)
            {
                Canvas = canvas;
                Origin = origin;
                Pointer = pointer;
                Moves = moves;
                Stops = stops;
                Update = update;
                Finish = finish;
                Frame = frame;
                LazyWorkflow = lazyWorkflow;
            }
        }

        internal sealed partial class RectangleSpawner<T>
        {
            public FrameModel Origin;
            public FSharpFunc<Rect, Unit> Update;

            /// <summary>
            /// Has no frame or lazy workflow: only the canvas, origin, pointer, the two streams,
            /// and the update and finish functions.
            /// </summary>
            internal RectangleSpawner(Canvas canvas, FrameModel origin, IPointer pointer, IObservable<PointerEventArgs> moves, IObservable<T> stops, FSharpFunc<Rect, Unit> update, FSharpFunc<Unit, Unit> finish)
            {
                Canvas = canvas;
                Origin = origin;
                Pointer = pointer;
                Moves = moves;
                Stops = stops;
                Update = update;
                Finish = finish;
            }
        }

        internal sealed partial class PressWorkflow<T>
        {
            public FrameModel Origin;

            /// <summary>
            /// Holds the state of PressStepHandler, including the same kinds of offset cells and
            /// subscription list, together with the move and stop streams.
            /// </summary>
            internal PressWorkflow(Canvas canvas, FrameModel origin, IPointer pointer, IObservable<PointerEventArgs> moves, IObservable<T> stops, Mover move, FSharpFunc<Unit, Unit> finish, FSharpFunc<Unit, Unit> cleanup, Canvas layer, FSharpList<IDisposable> subscriptions, FSharpRef<double> deltaX, FSharpRef<double> deltaY, Lazy<UnitAsync> lazyWorkflow)
            {
                Canvas = canvas;
                Origin = origin;
                Pointer = pointer;
                Moves = moves;
                Stops = stops;
                Move = move;
                Finish = finish;
                Cleanup = cleanup;
                Layer = layer;
                Subscriptions = subscriptions;
                DeltaX = deltaX;
                DeltaY = deltaY;
                LazyWorkflow = lazyWorkflow;
            }
        }

        internal sealed partial class DelayedPressWorkflow<T>
        {
            public FrameModel Origin;

            /// <summary>
            /// Takes the same arguments as PressWorkflow and stores them the same way.
            /// </summary>
            internal DelayedPressWorkflow(Canvas canvas, FrameModel origin, IPointer pointer, IObservable<PointerEventArgs> moves, IObservable<T> stops, Mover move, FSharpFunc<Unit, Unit> finish, FSharpFunc<Unit, Unit> cleanup, Canvas layer, FSharpList<IDisposable> subscriptions, FSharpRef<double> deltaX, FSharpRef<double> deltaY, Lazy<UnitAsync> lazyWorkflow)
            {
                Canvas = canvas;
                Origin = origin;
                Pointer = pointer;
                Moves = moves;
                Stops = stops;
                Move = move;
                Finish = finish;
                Cleanup = cleanup;
                Layer = layer;
                Subscriptions = subscriptions;
                DeltaX = deltaX;
                DeltaY = deltaY;
                LazyWorkflow = lazyWorkflow;
            }
        }

        internal sealed partial class CanvasBuildWorkflow<T>
        {
            public FrameModel Origin;

            /// <summary>
            /// Keeps the list of CanvasHandler builders with the press state; no layer,
            /// subscriptions, offset cells or lazy workflow are passed to it.
            /// </summary>
            internal CanvasBuildWorkflow(FSharpList<CanvasHandler> builders, Canvas canvas, FrameModel origin, IPointer pointer, IObservable<PointerEventArgs> moves, IObservable<T> stops, Mover move, FSharpFunc<Unit, Unit> finish, FSharpFunc<Unit, Unit> cleanup)
            {
                Builders = builders;
                Canvas = canvas;
                Origin = origin;
                Pointer = pointer;
                Moves = moves;
                Stops = stops;
                Move = move;
                Finish = finish;
                Cleanup = cleanup;
            }
        }
    }
}
