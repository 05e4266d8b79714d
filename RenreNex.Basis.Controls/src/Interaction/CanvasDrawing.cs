/*
 * Mirrors frame models onto Avalonia canvases and turns pointer input into calls on F# mover
 * functions. One canvas binder creates an Ellipse or Rectangle for each shape model, keeps it
 * current through seven model change subscriptions, and returns an IDisposable that unsubscribes
 * and detaches it. Another binder surrounds a selected frame with eight resize handles, and a
 * left-button drag on a handle reports snapped positions to a mover. Canvas, shape and handle
 * slots are F# ref cells holding an option, so attach code and event handlers all see the same
 * current object. Pointer workflows are async loops that reach themselves through a Lazy and await
 * one pointer event per step.
 */
using System;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Media;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Documents;
using Events;
using Frames;
using CanvasEntries;
using Mover = Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.Unit>>;
using UnitAsync = Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>;
using DragChoice = Microsoft.FSharp.Core.FSharpChoice<Avalonia.Input.PointerEventArgs, Avalonia.Input.PointerReleasedEventArgs>;
using CanvasBinder = Microsoft.FSharp.Core.FSharpFunc<Avalonia.Controls.Canvas, System.IDisposable>;
using ControlBinder = Microsoft.FSharp.Core.FSharpFunc<Avalonia.Controls.Control, Microsoft.FSharp.Core.FSharpFunc<Avalonia.Controls.Canvas, System.IDisposable>>;
using RectangleBinder = Microsoft.FSharp.Core.FSharpFunc<Avalonia.Controls.Shapes.Rectangle, Microsoft.FSharp.Core.FSharpFunc<Avalonia.Controls.Canvas, System.IDisposable>>;
using CanvasSlot = Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<Avalonia.Controls.Canvas>>;
using ShapeSlot = Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<Avalonia.Controls.Shapes.Shape>>;
using HandleSlot = Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<Avalonia.Controls.Shapes.Rectangle>>;

namespace Interaction
{
    public static partial class CanvasDrawing
    {
        /// <summary>
        /// Builds the visual for a shape model on the canvas in canvasOption and records both the
        /// canvas and the shape in the shared slots. Every model change handler below writes
        /// through shapeRef, so nothing happens to the view until this has run.
        /// </summary>
        internal static void AttachShape(FrameShapeModel owner, CanvasSlot canvasRef, ShapeSlot shapeRef, FSharpOption<Canvas> canvasOption)
        {
            // Returns without doing anything if a shape is already recorded, so a second attach
            // cannot add a duplicate, or if the option is None because there is no canvas. To
            // change the shape, callers must detach first.
            if (shapeRef.contents != null || canvasOption == null)
            {
                return;
            }

            Canvas canvas = canvasOption.Value;
            // Shape kind code 1 produces an Ellipse, and any other code produces a Rectangle. A
            // later change of kind is handled by CanvasHandleRebuilder, which replaces the whole
            // shape.
            Shape shape = owner.ShapeKind().Code() == 1 ? new Ellipse() : new Rectangle();
            // All visual properties are copied from the model before the shape joins the canvas,
            // so it never shows up with default size or brushes.
            shape.ZIndex = owner.ZIndex();
            ApplyBounds(owner, shape);
            ApplyFill(owner, shape);
            shape.StrokeThickness = owner.StrokeThickness();
            ApplyStroke(owner, shape);
            ApplyStrokeDash(owner, shape);
            // The canvas is stored only after the shape is added. This leaves the slots empty if
            // Add throws, and the guard above then still allows a later attach.
            canvas.Children.Add(shape);
            canvasRef.contents = canvasOption;
            // This is written last, so the guard above treats the model as attached only after
            // every step has succeeded.
            shapeRef.contents = FSharpOption<Shape>.Some(shape);
        }

        /// <summary>
        /// Creates all eight handle rectangles for a frame that is known to be selected, places and
        /// adds them to the canvas, binds a drag on each one, and then publishes them in the handle
        /// slots. Handles 1, 4, 5 and 6 get movers built here from owner; handles 2, 3, 7 and 8 use
        /// the movers passed in, which HandleFrameFactory creates once for each canvas binding.
        /// </summary>
        internal static void BuildHandles(
            FrameModel owner,
            Mover moveHandle2,
            Mover moveHandle3,
            Mover moveHandle7,
            Mover moveHandle8,
            CanvasSlot canvasRef,
            HandleSlot handle1Ref,
            HandleSlot handle2Ref,
            HandleSlot handle3Ref,
            HandleSlot handle4Ref,
            HandleSlot handle5Ref,
            HandleSlot handle6Ref,
            HandleSlot handle7Ref,
            HandleSlot handle8Ref,
            Canvas canvas,
            Unit unit)
        {
            // CreateHandle is given a null argument for each handle, so the eight rectangles start
            // out identical and differ only in placement, cursor and mover.
            Rectangle handle1 = CreateHandle(null);
            Rectangle handle2 = CreateHandle(null);
            Rectangle handle3 = CreateHandle(null);
            Rectangle handle4 = CreateHandle(null);
            Rectangle handle5 = CreateHandle(null);
            Rectangle handle6 = CreateHandle(null);
            Rectangle handle7 = CreateHandle(null);
            Rectangle handle8 = CreateHandle(null);

            // Each PlaceHandle method positions its handle from the owner's current bounds.
            // HandleUpdater calls the same eight methods again whenever the bounds change.
            PlaceHandle1(owner, handle1);
            PlaceHandle2(owner, handle2);
            PlaceHandle3(owner, handle3);
            PlaceHandle4(owner, handle4);
            PlaceHandle5(owner, handle5);
            PlaceHandle6(owner, handle6);
            PlaceHandle7(owner, handle7);
            PlaceHandle8(owner, handle8);

            // Handles 1, 2, 3 and 6 show a north-south resize cursor, and handles 4, 5, 7 and 8
            // show a west-east cursor.
            handle1.Cursor = new Cursor(StandardCursorType.SizeNorthSouth);
            handle2.Cursor = new Cursor(StandardCursorType.SizeNorthSouth);
            handle3.Cursor = new Cursor(StandardCursorType.SizeNorthSouth);
            handle4.Cursor = new Cursor(StandardCursorType.SizeWestEast);
            handle5.Cursor = new Cursor(StandardCursorType.SizeWestEast);
            handle6.Cursor = new Cursor(StandardCursorType.SizeNorthSouth);
            handle7.Cursor = new Cursor(StandardCursorType.SizeWestEast);
            handle8.Cursor = new Cursor(StandardCursorType.SizeWestEast);

            // Adding goes through canvasRef rather than the canvas parameter. The calling overload
            // has already checked that canvasRef holds a canvas.
            AddToCanvas(canvasRef, handle1);
            AddToCanvas(canvasRef, handle2);
            AddToCanvas(canvasRef, handle3);
            AddToCanvas(canvasRef, handle4);
            AddToCanvas(canvasRef, handle5);
            AddToCanvas(canvasRef, handle6);
            AddToCanvas(canvasRef, handle7);
            AddToCanvas(canvasRef, handle8);

            // Each factory is curried as mover, then rectangle, then canvas. Its result wraps
            // ConnectDrag(mover) applied to the handle and the canvas, so pointer events on the
            // handle drive that mover with positions relative to the canvas.
            IDisposable subscription = FSharpFunc<Mover, Rectangle>.InvokeFast<Canvas, IDisposable>(ShapeFactoryBuilder.Factory, Handle1Mover<double>(owner), handle1, canvas);
            subscription = FSharpFunc<Mover, Rectangle>.InvokeFast<Canvas, IDisposable>(ShapeFactoryBuilderB.Factory, moveHandle2, handle2, canvas);
            subscription = FSharpFunc<Mover, Rectangle>.InvokeFast<Canvas, IDisposable>(ShapeFactoryBuilderC.Factory, moveHandle3, handle3, canvas);
            subscription = FSharpFunc<Mover, Rectangle>.InvokeFast<Canvas, IDisposable>(ShapeFactoryBuilderD.Factory, Handle4Mover<double>(owner), handle4, canvas);
            subscription = FSharpFunc<Mover, Rectangle>.InvokeFast<Canvas, IDisposable>(ShapeFactoryBuilderE.Factory, Handle5Mover<double>(owner), handle5, canvas);
            subscription = FSharpFunc<Mover, Rectangle>.InvokeFast<Canvas, IDisposable>(ShapeFactoryBuilderF.Factory, Handle6Mover<double>(owner), handle6, canvas);
            subscription = FSharpFunc<Mover, Rectangle>.InvokeFast<Canvas, IDisposable>(ShapeFactoryBuilderG.Factory, moveHandle7, handle7, canvas);
            subscription = FSharpFunc<Mover, Rectangle>.InvokeFast<Canvas, IDisposable>(ShapeFactoryBuilderH.Factory, moveHandle8, handle8, canvas);

            // The slots are filled only after every handle is in place. ClearHandles uses the
            // first slot as its sign that a handle set exists.
            handle1Ref.contents = FSharpOption<Rectangle>.Some(handle1);
            handle2Ref.contents = FSharpOption<Rectangle>.Some(handle2);
            handle3Ref.contents = FSharpOption<Rectangle>.Some(handle3);
            handle4Ref.contents = FSharpOption<Rectangle>.Some(handle4);
            handle5Ref.contents = FSharpOption<Rectangle>.Some(handle5);
            handle6Ref.contents = FSharpOption<Rectangle>.Some(handle6);
            handle7Ref.contents = FSharpOption<Rectangle>.Some(handle7);
            handle8Ref.contents = FSharpOption<Rectangle>.Some(handle8);
        }

        /// <summary>
        /// Entry point used when the handle slots may need filling. It builds handles only if a
        /// canvas has been recorded and the owner's element reports IsSelected, and otherwise
        /// leaves every slot as it is.
        /// </summary>
        internal static void BuildHandles(
            FrameModel owner,
            Mover moveHandle2,
            Mover moveHandle3,
            Mover moveHandle7,
            Mover moveHandle8,
            CanvasSlot canvasRef,
            HandleSlot handle1Ref,
            HandleSlot handle2Ref,
            HandleSlot handle3Ref,
            HandleSlot handle4Ref,
            HandleSlot handle5Ref,
            HandleSlot handle6Ref,
            HandleSlot handle7Ref,
            HandleSlot handle8Ref,
            Unit unit)
        {
            FSharpOption<Canvas> canvas = canvasRef.contents;
            // The owner is read as an ElementAccessor, and its element as an EntryBase, to query
            // selection. If the owner or its element is not of those types, the casts throw.
            if (canvas != null && ((EntryBase)((ElementAccessor)owner).Element()).IsSelected())
            {
                BuildHandles(owner, moveHandle2, moveHandle3, moveHandle7, moveHandle8, canvasRef,
                    handle1Ref, handle2Ref, handle3Ref, handle4Ref, handle5Ref, handle6Ref, handle7Ref, handle8Ref,
                    canvas.Value, null);
            }
        }

        /// <summary>
        /// Removes the current handle set, if there is one. It checks only the canvas slot and the
        /// first handle slot, because BuildHandles fills all eight handle slots together.
        /// </summary>
        internal static void ClearHandles(
            CanvasSlot canvasRef,
            HandleSlot handle1Ref,
            HandleSlot handle2Ref,
            HandleSlot handle3Ref,
            HandleSlot handle4Ref,
            HandleSlot handle5Ref,
            HandleSlot handle6Ref,
            HandleSlot handle7Ref,
            HandleSlot handle8Ref,
            Unit unit)
        {
            FSharpOption<Canvas> canvas = canvasRef.contents;
            if (canvas != null && handle1Ref.contents != null)
            {
                RemoveHandles(canvasRef, handle1Ref, handle2Ref, handle3Ref, handle4Ref, handle5Ref, handle6Ref, handle7Ref, handle8Ref, null);
            }
        }

        /// <summary>
        /// Change handler for the model's z-index. It copies the new value onto the attached shape
        /// and does nothing while the shape slot is empty, for example before attach or after
        /// detach. The returned null is the F# unit value.
        /// </summary>
        internal sealed class ZIndexSetter : FSharpFunc<EventArgs, Unit>
        {
            public FrameShapeModel Owner;
            public ShapeSlot ShapeRef;

            internal ZIndexSetter(FrameShapeModel owner, ShapeSlot shapeRef)
            {
                Owner = owner;
                ShapeRef = shapeRef;
            }

            public override Unit Invoke(EventArgs e)
            {
                FSharpOption<Shape> shape = ShapeRef.contents;
                if (shape != null)
                {
                    shape.Value.ZIndex = Owner.ZIndex();
                }
                return null;
            }
        }

        /// <summary>
        /// Change handler for the model's bounds. It reapplies position and size to the attached
        /// shape through ApplyBounds, the same routine AttachShape uses at creation.
        /// </summary>
        internal sealed class ShapeRefresher : FSharpFunc<EventArgs, Unit>
        {
            public FrameShapeModel Owner;
            public ShapeSlot ShapeRef;

            internal ShapeRefresher(FrameShapeModel owner, ShapeSlot shapeRef)
            {
                Owner = owner;
                ShapeRef = shapeRef;
            }

            public override Unit Invoke(EventArgs e)
            {
                FSharpOption<Shape> shape = ShapeRef.contents;
                if (shape != null)
                {
                    ApplyBounds(Owner, shape.Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Re-applies the fill to the attached shape when the element's fill changes.
        /// </summary>
        internal sealed class FillApplier : FSharpFunc<EventArgs, Unit>
        {
            public FrameShapeModel Owner;
            public ShapeSlot ShapeRef;

            internal FillApplier(FrameShapeModel owner, ShapeSlot shapeRef)
            {
                Owner = owner;
                ShapeRef = shapeRef;
            }

            public override Unit Invoke(EventArgs e)
            {
                FSharpOption<Shape> shape = ShapeRef.contents;
                if (shape != null)
                {
                    ApplyFill(Owner, shape.Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Change handler for stroke thickness. Like the other appliers, it reads the shape slot on
        /// each event rather than capturing a shape, so it keeps working after the shape is
        /// replaced on a kind change.
        /// </summary>
        internal sealed class StrokeThicknessSetter : FSharpFunc<EventArgs, Unit>
        {
            public FrameShapeModel Owner;
            public ShapeSlot ShapeRef;

            internal StrokeThicknessSetter(FrameShapeModel owner, ShapeSlot shapeRef)
            {
                Owner = owner;
                ShapeRef = shapeRef;
            }

            public override Unit Invoke(EventArgs e)
            {
                FSharpOption<Shape> shape = ShapeRef.contents;
                if (shape != null)
                {
                    shape.Value.StrokeThickness = Owner.StrokeThickness();
                }
                return null;
            }
        }

        /// <summary>
        /// Re-applies the stroke brush to the attached shape when the element's stroke changes.
        /// </summary>
        internal sealed class StrokeApplier : FSharpFunc<EventArgs, Unit>
        {
            public FrameShapeModel Owner;
            public ShapeSlot ShapeRef;

            internal StrokeApplier(FrameShapeModel owner, ShapeSlot shapeRef)
            {
                Owner = owner;
                ShapeRef = shapeRef;
            }

            public override Unit Invoke(EventArgs e)
            {
                FSharpOption<Shape> shape = ShapeRef.contents;
                if (shape != null)
                {
                    ApplyStroke(Owner, shape.Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Re-applies the dash pattern to the attached shape when the element's stroke dash
        /// changes.
        /// </summary>
        internal sealed class StrokeDashApplier : FSharpFunc<EventArgs, Unit>
        {
            public FrameShapeModel Owner;
            public ShapeSlot ShapeRef;

            internal StrokeDashApplier(FrameShapeModel owner, ShapeSlot shapeRef)
            {
                Owner = owner;
                ShapeRef = shapeRef;
            }

            public override Unit Invoke(EventArgs e)
            {
                FSharpOption<Shape> shape = ShapeRef.contents;
                if (shape != null)
                {
                    ApplyStrokeDash(Owner, shape.Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Change handler for the shape kind. Switching between Ellipse and Rectangle needs a new
        /// Avalonia object, so the old shape is removed and a fresh one is built with all current
        /// properties.
        /// </summary>
        internal sealed class CanvasHandleRebuilder : FSharpFunc<EventArgs, Unit>
        {
            public FrameShapeModel Owner;
            public CanvasSlot CanvasRef;
            public ShapeSlot ShapeRef;

            internal CanvasHandleRebuilder(FrameShapeModel owner, CanvasSlot canvasRef, ShapeSlot shapeRef)
            {
                Owner = owner;
                CanvasRef = canvasRef;
                ShapeRef = shapeRef;
            }

            public override Unit Invoke(EventArgs e)
            {
                // This runs only while a canvas is recorded. Before the first attach, or once the
                // binding has no canvas, a kind change does nothing here.
                if (CanvasRef.contents != null)
                {
                    // Detaching must come first, because AttachShape returns early whenever the
                    // shape slot already holds a shape.
                    DetachShape(CanvasRef, ShapeRef, null);
                    AttachShape(Owner, CanvasRef, ShapeRef, CanvasRef.contents);
                }
                return null;
            }
        }

        internal sealed partial class SubscriptionGroup : IDisposable
        {
            /// <summary>
            /// Returned by ShapeSubscriptionFactory. It holds the slots of one canvas binding and
            /// its seven model event subscriptions, in the order they were made: z-index, bounds,
            /// fill, thickness, stroke, dash and kind.
            /// </summary>
            public CanvasSlot CanvasRef;
            public ShapeSlot ShapeRef;
            public IDisposable Subscription;
            public IDisposable SubscriptionB;
            public IDisposable SubscriptionC;
            public IDisposable SubscriptionD;
            public IDisposable SubscriptionE;
            public IDisposable SubscriptionF;
            public IDisposable SubscriptionG;

            /// <summary>
            /// Disposing this group ends the binding. The subscriptions are disposed before the
            /// shape is detached, so no model event reaches a handler once the shape has left the
            /// canvas.
            /// </summary>
            void IDisposable.Dispose()
            {
                Subscription.Dispose();
                SubscriptionB.Dispose();
                SubscriptionC.Dispose();
                SubscriptionD.Dispose();
                SubscriptionE.Dispose();
                SubscriptionF.Dispose();
                SubscriptionG.Dispose();
                DetachShape(CanvasRef, ShapeRef, null);
            }
        }

        /// <summary>
        /// Canvas binder for a shape model. Each Invoke creates its own canvas and shape slots, so
        /// binding the same model to several canvases gives each canvas a separate shape and
        /// separate subscriptions.
        /// </summary>
        internal sealed class ShapeSubscriptionFactory : CanvasBinder
        {
            public FrameShapeModel Owner;

            internal ShapeSubscriptionFactory(FrameShapeModel owner)
            {
                Owner = owner;
            }

            public override IDisposable Invoke(Canvas canvas)
            {
                // Both slots start empty, which is the None state that AttachShape's guard
                // expects.
                CanvasSlot canvasRef = new CanvasSlot(null);
                ShapeSlot shapeRef = new ShapeSlot(null);

                // Subscriptions are made before the shape exists. Events that fire in between
                // reach handlers that find an empty slot and do nothing, and the attach below then
                // reads the current values.
                IDisposable zIndexSubscription = CommonExtensions.SubscribeToObservable<EventArgs>(Owner.ZIndexChanged(), new ZIndexSetter(Owner, shapeRef));
                IDisposable boundsSubscription = CommonExtensions.SubscribeToObservable<EventArgs>(Owner.BoundsChanged(), new ShapeRefresher(Owner, shapeRef));
                IDisposable fillSubscription = CommonExtensions.SubscribeToObservable<EventArgs>(Owner.FillChanged(), new FillApplier(Owner, shapeRef));
                IDisposable thicknessSubscription = CommonExtensions.SubscribeToObservable<EventArgs>(Owner.StrokeThicknessChanged(), new StrokeThicknessSetter(Owner, shapeRef));
                IDisposable strokeSubscription = CommonExtensions.SubscribeToObservable<EventArgs>(Owner.StrokeChanged(), new StrokeApplier(Owner, shapeRef));
                IDisposable dashSubscription = CommonExtensions.SubscribeToObservable<EventArgs>(Owner.StrokeDashChanged(), new StrokeDashApplier(Owner, shapeRef));
                // The kind handler is the only one given the canvas slot, because it has to attach
                // again on the same canvas.
                IDisposable kindSubscription = CommonExtensions.SubscribeToObservable<EventArgs>(Owner.ShapeKindChanged(), new CanvasHandleRebuilder(Owner, canvasRef, shapeRef));

                // This is the same detach-then-attach order CanvasHandleRebuilder uses. Here it
                // runs against slots created just above.
                DetachShape(canvasRef, shapeRef, null);
                AttachShape(Owner, canvasRef, shapeRef, FSharpOption<Canvas>.Some(canvas));

                // The caller owns the returned group and must dispose it to unsubscribe all seven
                // events and remove the shape.
                return new SubscriptionGroup(canvasRef, shapeRef,
                    zIndexSubscription, boundsSubscription, fillSubscription, thicknessSubscription,
                    strokeSubscription, dashSubscription, kindSubscription);
            }
        }

        internal sealed partial class GenericSizeSetter<T> : OptimizedClosures.FSharpFunc<T, double, Unit>
        {
            /// <summary>
            /// Holds the frame model that this generic two-argument function acts on; the first
            /// argument has type T and the second is a double.
            /// </summary>
            public FrameModel Owner;

            internal GenericSizeSetter(FrameModel owner)
            {
                Owner = owner;
            }
        }

        internal sealed partial class SizeSetterPair : OptimizedClosures.FSharpFunc<double, double, Unit>
        {
            /// <summary>
            /// Holds the frame model for the mover that HandleFrameFactory assigns to handle 2; it
            /// is invoked with two doubles.
            /// </summary>
            public FrameModel Owner;

            internal SizeSetterPair(FrameModel owner)
            {
                Owner = owner;
            }
        }

        internal sealed partial class OffsetSetterPair : OptimizedClosures.FSharpFunc<double, double, Unit>
        {
            /// <summary>
            /// Holds the frame model for the mover that HandleFrameFactory assigns to handle 3.
            /// </summary>
            public FrameModel Owner;

            internal OffsetSetterPair(FrameModel owner)
            {
                Owner = owner;
            }
        }

        internal sealed partial class GenericOffsetSetter<T> : OptimizedClosures.FSharpFunc<double, T, Unit>
        {
            /// <summary>
            /// Holds the frame model that this generic function acts on; its first argument is a
            /// double and its second has type T.
            /// </summary>
            public FrameModel Owner;

            internal GenericOffsetSetter(FrameModel owner)
            {
                Owner = owner;
            }
        }

        internal sealed partial class GenericSizeSetterAlt<T> : OptimizedClosures.FSharpFunc<double, T, Unit>
        {
            public FrameModel Owner;

            internal GenericSizeSetterAlt(FrameModel owner)
            {
                Owner = owner;
            }
        }

        internal sealed partial class GenericPointSetter<T> : OptimizedClosures.FSharpFunc<T, double, Unit>
        {
            public FrameModel Owner;

            internal GenericPointSetter(FrameModel owner)
            {
                Owner = owner;
            }
        }

        internal sealed partial class PointSetterPair : OptimizedClosures.FSharpFunc<double, double, Unit>
        {
            /// <summary>
            /// Holds the frame model for the mover that HandleFrameFactory assigns to handle 7.
            /// </summary>
            public FrameModel Owner;

            internal PointSetterPair(FrameModel owner)
            {
                Owner = owner;
            }
        }

        internal sealed partial class ExtentSetterPair : OptimizedClosures.FSharpFunc<double, double, Unit>
        {
            /// <summary>
            /// Holds the frame model for the mover that HandleFrameFactory assigns to handle 8.
            /// </summary>
            public FrameModel Owner;

            internal ExtentSetterPair(FrameModel owner)
            {
                Owner = owner;
            }
        }

        /// <summary>
        /// Together with PointerMovedDetacher and PointerMovedHandlerFactory, this supplies the
        /// add, remove and create steps that RuntimeHelpers.CreateEvent needs to expose
        /// Host.PointerMoved as an F# event.
        /// </summary>
        internal sealed class PointerMovedAttacher : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
        {
            public Control Host;

            internal PointerMovedAttacher(Control host)
            {
                Host = host;
            }

            /// <summary>
            /// Runs when something starts listening to the F# event, and attaches the delegate to
            /// the host's PointerMoved.
            /// </summary>
            public override Unit Invoke(EventHandler<PointerEventArgs> handler)
            {
                Host.PointerMoved += handler;
                return null;
            }
        }

        internal sealed class PointerMovedDetacher : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
        {
            public Control Host;

            internal PointerMovedDetacher(Control host)
            {
                Host = host;
            }

            /// <summary>
            /// Runs when a listener unsubscribes. It removes the same delegate instance that the
            /// attacher added, which is what allows the .NET event to match and drop it.
            /// </summary>
            public override Unit Invoke(EventHandler<PointerEventArgs> handler)
            {
                Host.PointerMoved -= handler;
                return null;
            }
        }

        /// <summary>
        /// Adapts a curried F# handler (sender, then event args) to the two-parameter shape of a
        /// .NET EventHandler. InvokeFast applies both arguments in one call.
        /// </summary>
        internal sealed class PointerMovedRelay
        {
            public FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> Handler;

            public PointerMovedRelay(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
            {
                Handler = handler;
            }

            internal void Handle(object sender, PointerEventArgs e)
            {
                FSharpFunc<object, PointerEventArgs>.InvokeFast<Unit>(Handler, sender, e);
            }
        }

        /// <summary>
        /// Creates a .NET delegate from an F# handler by binding a new relay's Handle method. A
        /// single shared instance is kept in Factory.
        /// </summary>
        internal sealed class PointerMovedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>>, EventHandler<PointerEventArgs>>
        {
            internal PointerMovedHandlerFactory()
            {
            }

            public override EventHandler<PointerEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
            {
                return new EventHandler<PointerEventArgs>(new PointerMovedRelay(handler).Handle);
            }

            internal static readonly PointerMovedHandlerFactory Factory = new PointerMovedHandlerFactory();
        }

        /// <summary>
        /// Predicate on release events. It accepts only releases whose press was made with the left
        /// mouse button, so releasing another button does not end a drag.
        /// </summary>
        internal sealed class PrimaryReleaseFilter : FSharpFunc<PointerReleasedEventArgs, bool>
        {
            internal PrimaryReleaseFilter()
            {
            }

            public override bool Invoke(PointerReleasedEventArgs e)
            {
                return e.InitialPressMouseButton == MouseButton.Left;
            }

            internal static readonly PrimaryReleaseFilter Filter = new PrimaryReleaseFilter();
        }

        internal sealed class PointerReleasedAttacher : FSharpFunc<EventHandler<PointerReleasedEventArgs>, Unit>
        {
            public Control Host;

            internal PointerReleasedAttacher(Control host)
            {
                Host = host;
            }

            public override Unit Invoke(EventHandler<PointerReleasedEventArgs> handler)
            {
                Host.PointerReleased += handler;
                return null;
            }
        }

        internal sealed class PointerReleasedDetacher : FSharpFunc<EventHandler<PointerReleasedEventArgs>, Unit>
        {
            public Control Host;

            internal PointerReleasedDetacher(Control host)
            {
                Host = host;
            }

            public override Unit Invoke(EventHandler<PointerReleasedEventArgs> handler)
            {
                Host.PointerReleased -= handler;
                return null;
            }
        }

        internal sealed class PointerReleasedRelay
        {
            public FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> Handler;

            public PointerReleasedRelay(FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> handler)
            {
                Handler = handler;
            }

            internal void Handle(object sender, PointerReleasedEventArgs e)
            {
                FSharpFunc<object, PointerReleasedEventArgs>.InvokeFast<Unit>(Handler, sender, e);
            }
        }

        internal sealed class PointerReleasedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>>, EventHandler<PointerReleasedEventArgs>>
        {
            internal PointerReleasedHandlerFactory()
            {
            }

            public override EventHandler<PointerReleasedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerReleasedEventArgs, Unit>> handler)
            {
                return new EventHandler<PointerReleasedEventArgs>(new PointerReleasedRelay(handler).Handle);
            }

            internal static readonly PointerReleasedHandlerFactory Factory = new PointerReleasedHandlerFactory();
        }

        /// <summary>
        /// Continuation for one step of a handle drag. A move event calls the mover and then
        /// returns to the same loop; a release ends the loop.
        /// </summary>
        internal sealed class DragPointerHandler : FSharpFunc<DragChoice, UnitAsync>
        {
            public Mover Delta;
            public Canvas Canvas;
            public IPointer Pointer;
            public Lazy<UnitAsync> LazyWorkflow;

            internal DragPointerHandler(Mover delta, Canvas canvas, IPointer pointer, Lazy<UnitAsync> lazyWorkflow)
            {
                Delta = delta;
                Canvas = canvas;
                Pointer = pointer;
                LazyWorkflow = lazyWorkflow;
            }

            public override UnitAsync Invoke(DragChoice choice)
            {
                // Choice2Of2 carries a release. Passing null to Capture releases the pointer
                // capture taken in PointerPressedHandler, and Zero completes the async, which ends
                // the loop.
                if (choice.IsChoice2Of2)
                {
                    Pointer.Capture(null);
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }

                PointerEventArgs e = ((DragChoice.Choice1Of2)choice).Item;
                // The position is measured against the canvas rather than the handle, so the mover
                // receives canvas coordinates. Each coordinate is snapped separately, and Snap
                // also receives the event.
                Point position = e.GetPosition(Canvas);
                double x = Snapping.Snap(position.X, e);
                double y = Snapping.Snap(position.Y, e);
                // For example, a move reported at canvas point (x, y) reaches the mover as Snap(x,
                // e) and Snap(y, e), in that argument order.
                FSharpFunc<double, double>.InvokeFast<Unit>(Delta, x, y);
                // Returning the lazy workflow's value repeats the same wait for the next event.
                // The Lazy refers to the workflow that contains it, which is how the loop reaches
                // itself.
                return LazyWorkflow.Value;
            }
        }

        /// <summary>
        /// Async step that waits for Source and passes the resulting choice to Continuation through
        /// AsyncPrimitives.Bind.
        /// </summary>
        internal sealed class DragBinder : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<DragChoice> Source;
            public FSharpFunc<DragChoice, UnitAsync> Continuation;

            internal DragBinder(FSharpAsync<DragChoice> source, FSharpFunc<DragChoice, UnitAsync> continuation)
            {
                Source = source;
                Continuation = continuation;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
            {
                return AsyncPrimitives.Bind<Unit, DragChoice>(activation, Source, Continuation);
            }
        }

        /// <summary>
        /// Body of one drag step. It subscribes to the next pointer move or left-button release on
        /// Host and hands the first of them to DragPointerHandler.
        /// </summary>
        internal sealed class DragWorkflow : FSharpFunc<Unit, UnitAsync>
        {
            public Mover Delta;
            public Control Host;
            public Canvas Canvas;
            public IPointer Pointer;
            public Lazy<UnitAsync> LazyWorkflow;

            internal DragWorkflow(Mover delta, Control host, Canvas canvas, IPointer pointer, Lazy<UnitAsync> lazyWorkflow)
            {
                Delta = delta;
                Host = host;
                Canvas = canvas;
                Pointer = pointer;
                LazyWorkflow = lazyWorkflow;
            }

            public override UnitAsync Invoke(Unit unit)
            {
                // A new F# event over Host.PointerMoved is built on each step. The host has
                // captured the pointer, so moves keep arriving there even outside its bounds.
                var moved = RuntimeHelpers.CreateEvent<EventHandler<PointerEventArgs>, PointerEventArgs>(
                    new PointerMovedAttacher(Host),
                    new PointerMovedDetacher(Host),
                    PointerMovedHandlerFactory.Factory);
                // Release events pass through PrimaryReleaseFilter first, so only a left-button
                // release can end the drag.
                var released = EventModule.Filter<PointerReleasedEventArgs, EventHandler<PointerReleasedEventArgs>>(
                    PrimaryReleaseFilter.Filter,
                    RuntimeHelpers.CreateEvent<EventHandler<PointerReleasedEventArgs>, PointerReleasedEventArgs>(
                        new PointerReleasedAttacher(Host),
                        new PointerReleasedDetacher(Host),
                        PointerReleasedHandlerFactory.Factory));
                // The two events are combined into one async result, which is Choice1Of2 for a
                // move and Choice2Of2 for a release, the cases DragPointerHandler tests.
                FSharpAsync<DragChoice> next = EventChoice.Await<PointerEventArgs, PointerReleasedEventArgs>(moved, released);
                FSharpFunc<DragChoice, UnitAsync> continuation = new DragPointerHandler(Delta, Canvas, Pointer, LazyWorkflow);
                return AsyncPrimitives.MakeAsync<Unit>(new DragBinder(next, continuation));
            }
        }

        /// <summary>
        /// Wraps DragWorkflow in the async builder's Delay, so the events of a step are created
        /// only when that step runs, not when the Lazy is forced.
        /// </summary>
        internal sealed class DelayedDragWorkflow : FSharpFunc<Unit, UnitAsync>
        {
            public Mover Delta;
            public Control Host;
            public Canvas Canvas;
            public IPointer Pointer;
            public Lazy<UnitAsync> LazyWorkflow;

            internal DelayedDragWorkflow(Mover delta, Control host, Canvas canvas, IPointer pointer, Lazy<UnitAsync> lazyWorkflow)
            {
                Delta = delta;
                Host = host;
                Canvas = canvas;
                Pointer = pointer;
                LazyWorkflow = lazyWorkflow;
            }

            public override UnitAsync Invoke(Unit unit)
            {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new DragWorkflow(Delta, Host, Canvas, Pointer, LazyWorkflow));
            }
        }

        /// <summary>
        /// Starts a handle drag after a left-button press. It is given the mover, the control that
        /// was pressed and the canvas that positions are measured against.
        /// </summary>
        internal sealed class PointerPressedHandler : FSharpFunc<PointerPressedEventArgs, Unit>
        {
            public Mover Delta;
            public Control Host;
            public Canvas Canvas;

            internal PointerPressedHandler(Mover delta, Control host, Canvas canvas)
            {
                Delta = delta;
                Host = host;
                Canvas = canvas;
            }

            public override Unit Invoke(PointerPressedEventArgs e)
            {
                IPointer pointer = e.Pointer;
                // Marking the event handled stops the press from continuing as a routed event, so
                // elements further along its route do not also react to it.
                e.Handled = true;
                // Capturing the pointer to the host sends the moves and the release of this drag
                // to it. DragPointerHandler releases this capture on release.
                pointer.Capture(Host);
                // The workflow is created with a null Lazy, and the Lazy is then made from it and
                // stored back into it. The field must be set before Value is forced, because every
                // move step returns this same Lazy's value.
                DelayedDragWorkflow workflow = new DelayedDragWorkflow(Delta, Host, Canvas, pointer, null);
                Lazy<UnitAsync> lazyWorkflow = LazyExtensions.Create<UnitAsync>(workflow);
                workflow.LazyWorkflow = lazyWorkflow;
                // StartImmediate runs the workflow on the calling thread, which here is the one
                // raising the press, until it reaches the first await for a pointer event.
                FSharpAsync.StartImmediate(lazyWorkflow.Value, null);
                return null;
            }
        }

        /// <summary>
        /// Adds the F# press event's delegate to the host's PointerPressed; it is used with
        /// PointerPressedDetacher in RuntimeHelpers.CreateEvent.
        /// </summary>
        internal sealed class PointerPressedAttacher : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit>
        {
            public Control Host;

            internal PointerPressedAttacher(Control host)
            {
                Host = host;
            }

            public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler)
            {
                Host.PointerPressed += handler;
                return null;
            }
        }

        internal sealed class PointerPressedDetacher : FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit>
        {
            public Control Host;

            internal PointerPressedDetacher(Control host)
            {
                Host = host;
            }

            public override Unit Invoke(EventHandler<PointerPressedEventArgs> handler)
            {
                Host.PointerPressed -= handler;
                return null;
            }
        }

        /// <summary>
        /// Applies a curried F# press handler to the sender and arguments of a .NET PointerPressed
        /// call.
        /// </summary>
        internal sealed class PointerPressedRelay
        {
            public FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> Handler;

            public PointerPressedRelay(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler)
            {
                Handler = handler;
            }

            internal void Handle(object sender, PointerPressedEventArgs e)
            {
                FSharpFunc<object, PointerPressedEventArgs>.InvokeFast<Unit>(Handler, sender, e);
            }
        }

        internal sealed class PointerPressedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>>, EventHandler<PointerPressedEventArgs>>
        {
            internal PointerPressedHandlerFactory()
            {
            }

            public override EventHandler<PointerPressedEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>> handler)
            {
                return new EventHandler<PointerPressedEventArgs>(new PointerPressedRelay(handler).Handle);
            }

            internal static readonly PointerPressedHandlerFactory Factory = new PointerPressedHandlerFactory();
        }

        /// <summary>
        /// Predicate on presses. It reads the button state from the point relative to the canvas
        /// and accepts only events where the left button is down.
        /// </summary>
        internal sealed class LeftButtonPressedFilter : FSharpFunc<PointerPressedEventArgs, bool>
        {
            public Canvas Canvas;

            internal LeftButtonPressedFilter(Canvas canvas)
            {
                Canvas = canvas;
            }

            public override bool Invoke(PointerPressedEventArgs e)
            {
                PointerPointProperties properties = e.GetCurrentPoint(Canvas).Properties;
                return properties.IsLeftButtonPressed;
            }
        }

        /// <summary>
        /// Control binder behind handle dragging. Given the pressed control and the canvas, it
        /// subscribes a PointerPressedHandler to that control's left-button presses and returns the
        /// subscription.
        /// </summary>
        internal sealed class PressSubscriber : OptimizedClosures.FSharpFunc<Control, Canvas, IDisposable>
        {
            public Mover Builder;

            internal PressSubscriber(Mover builder)
            {
                Builder = builder;
            }

            public override IDisposable Invoke(Control host, Canvas canvas)
            {
                // One handler instance serves every press on this host, and each press starts its
                // own independent drag loop.
                FSharpFunc<PointerPressedEventArgs, Unit> handler = new PointerPressedHandler(Builder, host, canvas);
                var pressed = RuntimeHelpers.CreateEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs>(
                    new PointerPressedAttacher(host),
                    new PointerPressedDetacher(host),
                    PointerPressedHandlerFactory.Factory);
                // Disposing the returned subscription removes the PointerPressed delegate through
                // the detacher. Drags already running are not stopped by this.
                return CommonExtensions.SubscribeToObservable<PointerPressedEventArgs>(
                    ObservableModule.Filter<PointerPressedEventArgs>(new LeftButtonPressedFilter(canvas), pressed),
                    handler);
            }
        }

        /// <summary>
        /// Passes a canvas through to the inner canvas binder unchanged, giving the result of
        /// applying a rectangle the CanvasBinder type.
        /// </summary>
        internal sealed class CanvasFuncWrapper : CanvasBinder
        {
            public CanvasBinder Inner;

            internal CanvasFuncWrapper(CanvasBinder inner)
            {
                Inner = inner;
            }

            public override IDisposable Invoke(Canvas canvas)
            {
                return Inner.Invoke(canvas);
            }
        }

        /// <summary>
        /// Applies the inner control binder to a handle rectangle and returns a canvas binder that
        /// completes the binding later.
        /// </summary>
        internal sealed class RectangleCanvasBinder : RectangleBinder
        {
            public ControlBinder Inner;

            internal RectangleCanvasBinder(ControlBinder inner)
            {
                Inner = inner;
            }

            public override CanvasBinder Invoke(Rectangle rectangle)
            {
                return new CanvasFuncWrapper(Inner.Invoke(rectangle));
            }
        }

        /// <summary>
        /// Factory used for handle 1. It turns a mover into a function from rectangle to canvas to
        /// subscription by way of ConnectDrag.
        /// </summary>
        internal sealed class ShapeFactoryBuilder : FSharpFunc<Mover, RectangleBinder>
        {
            internal ShapeFactoryBuilder()
            {
            }

            public override RectangleBinder Invoke(Mover move)
            {
                return new RectangleCanvasBinder(ConnectDrag(move));
            }

            internal static readonly ShapeFactoryBuilder Factory = new ShapeFactoryBuilder();
        }

        /// <summary>
        /// Same pass-through as CanvasFuncWrapper, used in the chain for handle 2.
        /// </summary>
        internal sealed class CanvasFuncWrapperB : CanvasBinder
        {
            public CanvasBinder Inner;

            internal CanvasFuncWrapperB(CanvasBinder inner)
            {
                Inner = inner;
            }

            public override IDisposable Invoke(Canvas canvas)
            {
                return Inner.Invoke(canvas);
            }
        }

        internal sealed class RectangleCanvasBinderB : RectangleBinder
        {
            public ControlBinder Inner;

            internal RectangleCanvasBinderB(ControlBinder inner)
            {
                Inner = inner;
            }

            public override CanvasBinder Invoke(Rectangle rectangle)
            {
                return new CanvasFuncWrapperB(Inner.Invoke(rectangle));
            }
        }

        /// <summary>
        /// Factory used for handle 2. It has the same structure as ShapeFactoryBuilder and receives
        /// the mover passed into BuildHandles.
        /// </summary>
        internal sealed class ShapeFactoryBuilderB : FSharpFunc<Mover, RectangleBinder>
        {
            internal ShapeFactoryBuilderB()
            {
            }

            public override RectangleBinder Invoke(Mover move)
            {
                return new RectangleCanvasBinderB(ConnectDrag(move));
            }

            internal static readonly ShapeFactoryBuilderB Factory = new ShapeFactoryBuilderB();
        }

        internal sealed class CanvasFuncWrapperC : CanvasBinder
        {
            public CanvasBinder Inner;

            internal CanvasFuncWrapperC(CanvasBinder inner)
            {
                Inner = inner;
            }

            public override IDisposable Invoke(Canvas canvas)
            {
                return Inner.Invoke(canvas);
            }
        }

        internal sealed class RectangleCanvasBinderC : RectangleBinder
        {
            public ControlBinder Inner;

            internal RectangleCanvasBinderC(ControlBinder inner)
            {
                Inner = inner;
            }

            public override CanvasBinder Invoke(Rectangle rectangle)
            {
                return new CanvasFuncWrapperC(Inner.Invoke(rectangle));
            }
        }

        /// <summary>
        /// Factory used for handle 3, with the same mover-to-rectangle-to-canvas chain.
        /// </summary>
        internal sealed class ShapeFactoryBuilderC : FSharpFunc<Mover, RectangleBinder>
        {
            internal ShapeFactoryBuilderC()
            {
            }

            public override RectangleBinder Invoke(Mover move)
            {
                return new RectangleCanvasBinderC(ConnectDrag(move));
            }

            internal static readonly ShapeFactoryBuilderC Factory = new ShapeFactoryBuilderC();
        }

        internal sealed class CanvasFuncWrapperD : CanvasBinder
        {
            public CanvasBinder Inner;

            internal CanvasFuncWrapperD(CanvasBinder inner)
            {
                Inner = inner;
            }

            public override IDisposable Invoke(Canvas canvas)
            {
                return Inner.Invoke(canvas);
            }
        }

        internal sealed class RectangleCanvasBinderD : RectangleBinder
        {
            public ControlBinder Inner;

            internal RectangleCanvasBinderD(ControlBinder inner)
            {
                Inner = inner;
            }

            public override CanvasBinder Invoke(Rectangle rectangle)
            {
                return new CanvasFuncWrapperD(Inner.Invoke(rectangle));
            }
        }

        /// <summary>
        /// Factory used for handle 4. Its mover comes from Handle4Mover for the owner.
        /// </summary>
        internal sealed class ShapeFactoryBuilderD : FSharpFunc<Mover, RectangleBinder>
        {
            internal ShapeFactoryBuilderD()
            {
            }

            public override RectangleBinder Invoke(Mover move)
            {
                return new RectangleCanvasBinderD(ConnectDrag(move));
            }

            internal static readonly ShapeFactoryBuilderD Factory = new ShapeFactoryBuilderD();
        }

        internal sealed class CanvasFuncWrapperE : CanvasBinder
        {
            public CanvasBinder Inner;

            internal CanvasFuncWrapperE(CanvasBinder inner)
            {
                Inner = inner;
            }

            public override IDisposable Invoke(Canvas canvas)
            {
                return Inner.Invoke(canvas);
            }
        }

        internal sealed class RectangleCanvasBinderE : RectangleBinder
        {
            public ControlBinder Inner;

            internal RectangleCanvasBinderE(ControlBinder inner)
            {
                Inner = inner;
            }

            public override CanvasBinder Invoke(Rectangle rectangle)
            {
                return new CanvasFuncWrapperE(Inner.Invoke(rectangle));
            }
        }

        /// <summary>
        /// Factory used for handle 5. Its mover comes from Handle5Mover for the owner.
        /// </summary>
        internal sealed class ShapeFactoryBuilderE : FSharpFunc<Mover, RectangleBinder>
        {
            internal ShapeFactoryBuilderE()
            {
            }

            public override RectangleBinder Invoke(Mover move)
            {
                return new RectangleCanvasBinderE(ConnectDrag(move));
            }

            internal static readonly ShapeFactoryBuilderE Factory = new ShapeFactoryBuilderE();
        }

        internal sealed class CanvasFuncWrapperF : CanvasBinder
        {
            public CanvasBinder Inner;

            internal CanvasFuncWrapperF(CanvasBinder inner)
            {
                Inner = inner;
            }

            public override IDisposable Invoke(Canvas canvas)
            {
                return Inner.Invoke(canvas);
            }
        }

        internal sealed class RectangleCanvasBinderF : RectangleBinder
        {
            public ControlBinder Inner;

            internal RectangleCanvasBinderF(ControlBinder inner)
            {
                Inner = inner;
            }

            public override CanvasBinder Invoke(Rectangle rectangle)
            {
                return new CanvasFuncWrapperF(Inner.Invoke(rectangle));
            }
        }

        /// <summary>
        /// Factory used for handle 6. Its mover comes from Handle6Mover for the owner.
        /// </summary>
        internal sealed class ShapeFactoryBuilderF : FSharpFunc<Mover, RectangleBinder>
        {
            internal ShapeFactoryBuilderF()
            {
            }

            public override RectangleBinder Invoke(Mover move)
            {
                return new RectangleCanvasBinderF(ConnectDrag(move));
            }

            internal static readonly ShapeFactoryBuilderF Factory = new ShapeFactoryBuilderF();
        }

        internal sealed class CanvasFuncWrapperG : CanvasBinder
        {
            public CanvasBinder Inner;

            internal CanvasFuncWrapperG(CanvasBinder inner)
            {
                Inner = inner;
            }

            public override IDisposable Invoke(Canvas canvas)
            {
                return Inner.Invoke(canvas);
            }
        }

        internal sealed class RectangleCanvasBinderG : RectangleBinder
        {
            public ControlBinder Inner;

            internal RectangleCanvasBinderG(ControlBinder inner)
            {
                Inner = inner;
            }

            public override CanvasBinder Invoke(Rectangle rectangle)
            {
                return new CanvasFuncWrapperG(Inner.Invoke(rectangle));
            }
        }

        /// <summary>
        /// Factory used for handle 7, which receives the mover passed into BuildHandles.
        /// </summary>
        internal sealed class ShapeFactoryBuilderG : FSharpFunc<Mover, RectangleBinder>
        {
            internal ShapeFactoryBuilderG()
            {
            }

            public override RectangleBinder Invoke(Mover move)
            {
                return new RectangleCanvasBinderG(ConnectDrag(move));
            }

            internal static readonly ShapeFactoryBuilderG Factory = new ShapeFactoryBuilderG();
        }

        internal sealed class CanvasFuncWrapperH : CanvasBinder
        {
            public CanvasBinder Inner;

            internal CanvasFuncWrapperH(CanvasBinder inner)
            {
                Inner = inner;
            }

            public override IDisposable Invoke(Canvas canvas)
            {
                return Inner.Invoke(canvas);
            }
        }

        internal sealed class RectangleCanvasBinderH : RectangleBinder
        {
            public ControlBinder Inner;

            internal RectangleCanvasBinderH(ControlBinder inner)
            {
                Inner = inner;
            }

            public override CanvasBinder Invoke(Rectangle rectangle)
            {
                return new CanvasFuncWrapperH(Inner.Invoke(rectangle));
            }
        }

        /// <summary>
        /// Factory used for handle 8, which receives the mover passed into BuildHandles.
        /// </summary>
        internal sealed class ShapeFactoryBuilderH : FSharpFunc<Mover, RectangleBinder>
        {
            internal ShapeFactoryBuilderH()
            {
            }

            public override RectangleBinder Invoke(Mover move)
            {
                return new RectangleCanvasBinderH(ConnectDrag(move));
            }

            internal static readonly ShapeFactoryBuilderH Factory = new ShapeFactoryBuilderH();
        }

        /// <summary>
        /// Bounds change handler that moves every existing handle to match the frame's new bounds.
        /// Each slot is checked on its own, and empty slots are skipped.
        /// </summary>
        internal sealed class HandleUpdater : FSharpFunc<EventArgs, Unit>
        {
            public FrameModel Host;
            /// <summary>
            /// Despite its name, this field holds the first handle's slot, as the constructor
            /// shows. The fields that follow hold handles 2 to 8 in order.
            /// </summary>
            public HandleSlot CanvasHandleRef;
            public HandleSlot BHandleRef;
            public HandleSlot CHandleRef;
            public HandleSlot DHandleRef;
            public HandleSlot EHandleRef;
            public HandleSlot FHandleRef;
            public HandleSlot GHandleRef;
            public HandleSlot HHandleRef;

            internal HandleUpdater(
                FrameModel host,
                HandleSlot handle1Ref,
                HandleSlot handle2Ref,
                HandleSlot handle3Ref,
                HandleSlot handle4Ref,
                HandleSlot handle5Ref,
                HandleSlot handle6Ref,
                HandleSlot handle7Ref,
                HandleSlot handle8Ref)
            {
                Host = host;
                CanvasHandleRef = handle1Ref;
                BHandleRef = handle2Ref;
                CHandleRef = handle3Ref;
                DHandleRef = handle4Ref;
                EHandleRef = handle5Ref;
                FHandleRef = handle6Ref;
                GHandleRef = handle7Ref;
                HHandleRef = handle8Ref;
            }

            public override Unit Invoke(EventArgs e)
            {
                // Reading the slots at event time means handles built or cleared after this
                // handler was subscribed are still tracked correctly.
                FSharpOption<Rectangle> handle = CanvasHandleRef.contents;
                if (handle != null)
                {
                    PlaceHandle1(Host, handle.Value);
                }

                handle = BHandleRef.contents;
                if (handle != null)
                {
                    PlaceHandle2(Host, handle.Value);
                }

                handle = CHandleRef.contents;
                if (handle != null)
                {
                    PlaceHandle3(Host, handle.Value);
                }

                handle = DHandleRef.contents;
                if (handle != null)
                {
                    PlaceHandle4(Host, handle.Value);
                }

                handle = EHandleRef.contents;
                if (handle != null)
                {
                    PlaceHandle5(Host, handle.Value);
                }

                handle = FHandleRef.contents;
                if (handle != null)
                {
                    PlaceHandle6(Host, handle.Value);
                }

                handle = GHandleRef.contents;
                if (handle != null)
                {
                    PlaceHandle7(Host, handle.Value);
                }

                handle = HHandleRef.contents;
                if (handle != null)
                {
                    PlaceHandle8(Host, handle.Value);
                }
                return null;
            }
        }

        internal sealed partial class HandleSubscriptionGroup : IDisposable
        {
            /// <summary>
            /// Returned by HandleFrameFactory. It holds the canvas slot, the eight handle slots in
            /// order, and the bounds change subscription.
            /// </summary>
            public CanvasSlot CanvasRef;
            public HandleSlot RectangleRef;
            public HandleSlot RectangleRefB;
            public HandleSlot RectangleRefC;
            public HandleSlot RectangleRefD;
            public HandleSlot RectangleRefE;
            public HandleSlot RectangleRefF;
            public HandleSlot RectangleRefG;
            public HandleSlot RectangleRefH;
            public IDisposable Subscription;

            /// <summary>
            /// Stops handle repositioning first and then removes the handles. ClearHandles does
            /// nothing if no handle set was built, for example when the element was never selected.
            /// </summary>
            void IDisposable.Dispose()
            {
                Subscription.Dispose();
                ClearHandles(CanvasRef, RectangleRef, RectangleRefB, RectangleRefC, RectangleRefD,
                    RectangleRefE, RectangleRefF, RectangleRefG, RectangleRefH, null);
            }
        }

        /// <summary>
        /// Canvas binder for a frame's resize handles. Each Invoke creates its own movers and
        /// slots, so every canvas gets its own handle set.
        /// </summary>
        internal sealed class HandleFrameFactory : CanvasBinder
        {
            public FrameModel Owner;

            internal HandleFrameFactory(FrameModel owner)
            {
                Owner = owner;
            }

            public override IDisposable Invoke(Canvas canvas)
            {
                // These four movers are created once for each binding and passed to BuildHandles
                // for handles 2, 3, 7 and 8.
                Mover moveHandle2 = new SizeSetterPair(Owner);
                Mover moveHandle3 = new OffsetSetterPair(Owner);
                Mover moveHandle7 = new PointSetterPair(Owner);
                Mover moveHandle8 = new ExtentSetterPair(Owner);

                CanvasSlot canvasRef = new CanvasSlot(null);
                HandleSlot handle1Ref = new HandleSlot(null);
                HandleSlot handle2Ref = new HandleSlot(null);
                HandleSlot handle3Ref = new HandleSlot(null);
                HandleSlot handle4Ref = new HandleSlot(null);
                HandleSlot handle5Ref = new HandleSlot(null);
                HandleSlot handle6Ref = new HandleSlot(null);
                HandleSlot handle7Ref = new HandleSlot(null);
                HandleSlot handle8Ref = new HandleSlot(null);

                // The bounds subscription is made before any handle exists. HandleUpdater skips
                // empty slots, so early events cause no work.
                IDisposable subscription = CommonExtensions.SubscribeToObservable<EventArgs>(
                    Owner.BoundsChanged(),
                    new HandleUpdater(Owner, handle1Ref, handle2Ref, handle3Ref, handle4Ref, handle5Ref, handle6Ref, handle7Ref, handle8Ref));

                // At this point the canvas slot is still empty, so the ClearHandles guard fails
                // and nothing is removed.
                ClearHandles(canvasRef, handle1Ref, handle2Ref, handle3Ref, handle4Ref, handle5Ref, handle6Ref, handle7Ref, handle8Ref, null);
                // The canvas must be recorded before BuildHandles, because that overload returns
                // without building anything while the canvas slot is empty.
                canvasRef.contents = FSharpOption<Canvas>.Some(canvas);
                // Handles appear only if the element is selected at this moment. Otherwise the
                // slots stay empty and the returned group only unsubscribes when disposed.
                BuildHandles(Owner, moveHandle2, moveHandle3, moveHandle7, moveHandle8, canvasRef,
                    handle1Ref, handle2Ref, handle3Ref, handle4Ref, handle5Ref, handle6Ref, handle7Ref, handle8Ref, null);

                return new HandleSubscriptionGroup(canvasRef, handle1Ref, handle2Ref, handle3Ref, handle4Ref,
                    handle5Ref, handle6Ref, handle7Ref, handle8Ref, subscription);
            }
        }

        /// <summary>
        /// Adds pointer move delegates to a canvas rather than a control; this is used for the
        /// rubber-band drag loop.
        /// </summary>
        internal sealed class PointerMovedAttacherB : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
        {
            public Canvas Canvas;

            internal PointerMovedAttacherB(Canvas canvas)
            {
                Canvas = canvas;
            }

            public override Unit Invoke(EventHandler<PointerEventArgs> handler)
            {
                Canvas.PointerMoved += handler;
                return null;
            }
        }

        internal sealed class PointerMovedDetacherB : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
        {
            public Canvas Canvas;

            internal PointerMovedDetacherB(Canvas canvas)
            {
                Canvas = canvas;
            }

            public override Unit Invoke(EventHandler<PointerEventArgs> handler)
            {
                Canvas.PointerMoved -= handler;
                return null;
            }
        }

        /// <summary>
        /// Relay for canvas pointer moves. Here the handler field is named Handler2 and the method
        /// passed as the delegate is named Handler.
        /// </summary>
        internal sealed class PointerMovedRelayB
        {
            public FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> Handler2;

            public PointerMovedRelayB(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
            {
                Handler2 = handler;
            }

            internal void Handler(object sender, PointerEventArgs e)
            {
                FSharpFunc<object, PointerEventArgs>.InvokeFast<Unit>(Handler2, sender, e);
            }
        }

        internal sealed class PointerMovedHandlerFactoryB : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>>, EventHandler<PointerEventArgs>>
        {
            internal PointerMovedHandlerFactoryB()
            {
            }

            public override EventHandler<PointerEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
            {
                return new EventHandler<PointerEventArgs>(new PointerMovedRelayB(handler).Handler);
            }

            internal static readonly PointerMovedHandlerFactoryB Factory = new PointerMovedHandlerFactoryB();
        }

        /// <summary>
        /// Async step that waits for a three-way choice, either of two pointer move sources or a
        /// stop of type T, and passes it to the continuation.
        /// </summary>
        internal sealed class DragPointerBinder<T> : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<FSharpChoice<PointerEventArgs, PointerEventArgs, T>> Source;
            public FSharpFunc<FSharpChoice<PointerEventArgs, PointerEventArgs, T>, UnitAsync> Continuation;

            internal DragPointerBinder(
                FSharpAsync<FSharpChoice<PointerEventArgs, PointerEventArgs, T>> source,
                FSharpFunc<FSharpChoice<PointerEventArgs, PointerEventArgs, T>, UnitAsync> continuation)
            {
                Source = source;
                Continuation = continuation;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
            {
                return AsyncPrimitives.Bind<Unit, FSharpChoice<PointerEventArgs, PointerEventArgs, T>>(activation, Source, Continuation);
            }
        }

        internal sealed partial class DragStepWorkflow<T> : FSharpFunc<Unit, UnitAsync>
        {
            /// <summary>
            /// The fields are shared across loop steps. Frame is the rubber-band rectangle, and
            /// LazyWorkflow refers back to the loop that owns this step.
            /// </summary>
            public Canvas Canvas;
            public IPointer Pointer;
            public IObservable<PointerEventArgs> Moves;
            public IObservable<T> Stops;
            public FSharpFunc<Unit, Unit> Finish;
            public Rectangle Frame;
            public Lazy<UnitAsync> LazyWorkflow;

            public override UnitAsync Invoke(Unit unit)
            {
                // A new canvas move event is created on every step, like the handle drag, so a
                // finished step leaves no handler attached.
                var moved = RuntimeHelpers.CreateEvent<EventHandler<PointerEventArgs>, PointerEventArgs>(
                    new PointerMovedAttacherB(Canvas),
                    new PointerMovedDetacherB(Canvas),
                    PointerMovedHandlerFactoryB.Factory);
                // Awaits whichever comes first: a move on the canvas, an item from Moves, or an
                // item from Stops. The choice case tells DragStepHandler which source fired.
                FSharpAsync<FSharpChoice<PointerEventArgs, PointerEventArgs, T>> next =
                    EventChoice.Await<PointerEventArgs, PointerEventArgs, T>(moved, Moves, Stops);
                FSharpFunc<FSharpChoice<PointerEventArgs, PointerEventArgs, T>, UnitAsync> continuation =
                    new DragStepHandler<T>(Canvas, Origin, Pointer, Update, Finish, Frame, LazyWorkflow);
                return AsyncPrimitives.MakeAsync<Unit>(new DragPointerBinder<T>(next, continuation));
            }
        }

        internal sealed partial class DragWorkflowB<T> : FSharpFunc<Unit, UnitAsync>
        {
            public Canvas Canvas;
            public IPointer Pointer;
            public IObservable<PointerEventArgs> Moves;
            public IObservable<T> Stops;
            public FSharpFunc<Unit, Unit> Finish;
            public Rectangle Frame;
            public Lazy<UnitAsync> LazyWorkflow;

            /// <summary>
            /// Delays creation of each step until the async runs, so every pass through the loop
            /// subscribes afresh.
            /// </summary>
            public override UnitAsync Invoke(Unit unit)
            {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
                    new DragStepWorkflow<T>(Canvas, Origin, Pointer, Moves, Stops, Update, Finish, Frame, LazyWorkflow));
            }
        }

        internal sealed partial class RectangleSpawner<T> : FSharpFunc<Unit, UnitAsync>
        {
            public Canvas Canvas;
            public IPointer Pointer;
            public IObservable<PointerEventArgs> Moves;
            public IObservable<T> Stops;
            public FSharpFunc<Unit, Unit> Finish;

            /// <summary>
            /// Starts a rubber-band drag. It draws a dashed outline rectangle at the origin with
            /// zero size, adds it to the canvas, captures the pointer to the canvas and returns the
            /// drag loop without starting it.
            /// </summary>
            public override UnitAsync Invoke(Unit unit)
            {
                Rectangle frame = new Rectangle();
                // The outline is a one-pixel black stroke. The dash array is scaled by stroke
                // thickness, so 3 and 4 give 3-pixel dashes with 4-pixel gaps at this thickness.
                frame.Stroke = new SolidColorBrush(Colors.Black, 1d);
                AvaloniaList<double> dashes = new AvaloniaList<double>();
                dashes.Add(3d);
                dashes.Add(4d);
                frame.StrokeDashArray = dashes;
                frame.StrokeThickness = 1d;
                // Zero width and height keep the outline invisible until the first pointer step
                // gives it a size.
                frame.Width = 0d;
                frame.Height = 0d;
                Avalonia.Controls.Canvas.SetLeft(frame, Origin.Left());
                Avalonia.Controls.Canvas.SetTop(frame, Origin.Top());
                Canvas.Children.Add(frame);
                // Capturing to the canvas keeps canvas move events arriving while the pointer is
                // outside it.
                Pointer.Capture(Canvas);

                // The workflow is created with a null Lazy, and the Lazy is then built from it and
                // stored back before Value is read. Steps reach the loop again through that field.
                DragWorkflowB<T> workflow = new DragWorkflowB<T>(Canvas, Origin, Pointer, Moves, Stops, Update, Finish, frame, null);
                Lazy<UnitAsync> lazyWorkflow = LazyExtensions.Create<UnitAsync>(workflow);
                workflow.LazyWorkflow = lazyWorkflow;
                // The caller receives an async value and decides when to run it.
                return lazyWorkflow.Value;
            }
        }

        /// <summary>
        /// Move event wiring over a canvas, used by the press loop in PressWorkflow.
        /// </summary>
        internal sealed class PointerMovedAttacherC : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
        {
            public Canvas Canvas;

            internal PointerMovedAttacherC(Canvas canvas)
            {
                Canvas = canvas;
            }

            public override Unit Invoke(EventHandler<PointerEventArgs> handler)
            {
                Canvas.PointerMoved += handler;
                return null;
            }
        }

        internal sealed class PointerMovedDetacherC : FSharpFunc<EventHandler<PointerEventArgs>, Unit>
        {
            public Canvas Canvas;

            internal PointerMovedDetacherC(Canvas canvas)
            {
                Canvas = canvas;
            }

            public override Unit Invoke(EventHandler<PointerEventArgs> handler)
            {
                Canvas.PointerMoved -= handler;
                return null;
            }
        }

        internal sealed class PointerMovedRelayC
        {
            public FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> Handler;

            public PointerMovedRelayC(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
            {
                Handler = handler;
            }

            internal void Handle(object sender, PointerEventArgs e)
            {
                FSharpFunc<object, PointerEventArgs>.InvokeFast<Unit>(Handler, sender, e);
            }
        }

        internal sealed class PointerMovedHandlerFactoryC : FSharpFunc<FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>>, EventHandler<PointerEventArgs>>
        {
            internal PointerMovedHandlerFactoryC()
            {
            }

            public override EventHandler<PointerEventArgs> Invoke(FSharpFunc<object, FSharpFunc<PointerEventArgs, Unit>> handler)
            {
                return new EventHandler<PointerEventArgs>(new PointerMovedRelayC(handler).Handle);
            }

            internal static readonly PointerMovedHandlerFactoryC Factory = new PointerMovedHandlerFactoryC();
        }

        /// <summary>
        /// Defers reading a Lazy workflow until invoked, so code built before the Lazy is forced
        /// can still refer to the workflow the Lazy will produce.
        /// </summary>
        internal sealed class LazyWorkflowWrapper : FSharpFunc<Unit, UnitAsync>
        {
            public Lazy<UnitAsync> LazyWorkflow;

            internal LazyWorkflowWrapper(Lazy<UnitAsync> lazyWorkflow)
            {
                LazyWorkflow = lazyWorkflow;
            }

            public override UnitAsync Invoke(Unit unit)
            {
                return LazyWorkflow.Value;
            }
        }

        /// <summary>
        /// Returns the same async value on every call. It fits an already-built workflow into a
        /// position that expects a function from unit.
        /// </summary>
        internal sealed class ConstantWorkflowWrapper : FSharpFunc<Unit, UnitAsync>
        {
            public UnitAsync Workflow;

            internal ConstantWorkflowWrapper(UnitAsync workflow)
            {
                Workflow = workflow;
            }

            public override UnitAsync Invoke(Unit unit)
            {
                return Workflow;
            }
        }

        /// <summary>
        /// Runs Source and then the async produced by Continuation, which sequences two unit
        /// workflows.
        /// </summary>
        internal sealed class BindWorkflow : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public UnitAsync Source;
            public FSharpFunc<Unit, UnitAsync> Continuation;

            internal BindWorkflow(UnitAsync source, FSharpFunc<Unit, UnitAsync> continuation)
            {
                Source = source;
                Continuation = continuation;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(activation, Source, Continuation);
            }
        }

        /// <summary>
        /// Disposes the given object and finishes at once. A single shared instance is kept in
        /// Disposer.
        /// </summary>
        internal sealed class DisposeWorkflow : FSharpFunc<IDisposable, UnitAsync>
        {
            internal DisposeWorkflow()
            {
            }

            public override UnitAsync Invoke(IDisposable disposable)
            {
                disposable.Dispose();
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

            internal static readonly DisposeWorkflow Disposer = new DisposeWorkflow();
        }

        /// <summary>
        /// Calls the unit action synchronously inside the workflow and then completes, so the
        /// action runs at its place in the sequence.
        /// </summary>
        internal sealed class UnitActionWorkflow : FSharpFunc<Unit, UnitAsync>
        {
            public FSharpFunc<Unit, Unit> Action;

            internal UnitActionWorkflow(FSharpFunc<Unit, Unit> action)
            {
                Action = action;
            }

            public override UnitAsync Invoke(Unit unit)
            {
                Action.Invoke(null);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Same constant wrapper as ConstantWorkflowWrapper, kept as a separate type.
        /// </summary>
        internal sealed class ConstantWorkflowWrapperB : FSharpFunc<Unit, UnitAsync>
        {
            public UnitAsync Workflow;

            internal ConstantWorkflowWrapperB(UnitAsync workflow)
            {
                Workflow = workflow;
            }

            public override UnitAsync Invoke(Unit unit)
            {
                return Workflow;
            }
        }

        /// <summary>
        /// Same sequencing step as BindWorkflow, kept as a separate type.
        /// </summary>
        internal sealed class BindWorkflowB : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public UnitAsync Source;
            public FSharpFunc<Unit, UnitAsync> Continuation;

            internal BindWorkflowB(UnitAsync source, FSharpFunc<Unit, UnitAsync> continuation)
            {
                Source = source;
                Continuation = continuation;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(activation, Source, Continuation);
            }
        }

        /// <summary>
        /// Same disposal step as DisposeWorkflow, with its own shared instance.
        /// </summary>
        internal sealed class DisposeWorkflowB : FSharpFunc<IDisposable, UnitAsync>
        {
            internal DisposeWorkflowB()
            {
            }

            public override UnitAsync Invoke(IDisposable disposable)
            {
                disposable.Dispose();
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

            internal static readonly DisposeWorkflowB Disposer = new DisposeWorkflowB();
        }

        /// <summary>
        /// Same action step as UnitActionWorkflow, kept as a separate type.
        /// </summary>
        internal sealed class UnitActionWorkflowB : FSharpFunc<Unit, UnitAsync>
        {
            public FSharpFunc<Unit, Unit> Action;

            internal UnitActionWorkflowB(FSharpFunc<Unit, Unit> action)
            {
                Action = action;
            }

            public override UnitAsync Invoke(Unit unit)
            {
                Action.Invoke(null);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        internal sealed class ConstantWorkflowWrapperC : FSharpFunc<Unit, UnitAsync>
        {
            public UnitAsync Workflow;

            internal ConstantWorkflowWrapperC(UnitAsync workflow)
            {
                Workflow = workflow;
            }

            public override UnitAsync Invoke(Unit unit)
            {
                return Workflow;
            }
        }

        /// <summary>
        /// Another sequencing step with the same Bind behaviour as BindWorkflow.
        /// </summary>
        internal sealed class BindWorkflowC : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public UnitAsync Source;
            public FSharpFunc<Unit, UnitAsync> Continuation;

            internal BindWorkflowC(UnitAsync source, FSharpFunc<Unit, UnitAsync> continuation)
            {
                Source = source;
                Continuation = continuation;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(activation, Source, Continuation);
            }
        }

        /// <summary>
        /// Async step that waits for the three-way pointer choice of a press loop and hands it to
        /// the press continuation.
        /// </summary>
        internal sealed class PressBindWorkflow<T> : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<FSharpChoice<PointerEventArgs, PointerEventArgs, T>> Source;
            public FSharpFunc<FSharpChoice<PointerEventArgs, PointerEventArgs, T>, UnitAsync> Continuation;

            internal PressBindWorkflow(
                FSharpAsync<FSharpChoice<PointerEventArgs, PointerEventArgs, T>> source,
                FSharpFunc<FSharpChoice<PointerEventArgs, PointerEventArgs, T>, UnitAsync> continuation)
            {
                Source = source;
                Continuation = continuation;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
            {
                return AsyncPrimitives.Bind<Unit, FSharpChoice<PointerEventArgs, PointerEventArgs, T>>(activation, Source, Continuation);
            }
        }

        internal sealed partial class PressWorkflow<T> : FSharpFunc<Unit, UnitAsync>
        {
            /// <summary>
            /// State carried through every step of a press loop: the temporary Layer canvas, the
            /// Subscriptions made on it, the shared DeltaX and DeltaY cells, and the Lazy that
            /// leads back into the loop.
            /// </summary>
            public Canvas Canvas;
            public IPointer Pointer;
            public IObservable<PointerEventArgs> Moves;
            public IObservable<T> Stops;
            public Mover Move;
            public FSharpFunc<Unit, Unit> Finish;
            public FSharpFunc<Unit, Unit> Cleanup;
            public Canvas Layer;
            public FSharpList<IDisposable> Subscriptions;
            public FSharpRef<double> DeltaX;
            public FSharpRef<double> DeltaY;
            public Lazy<UnitAsync> LazyWorkflow;

            public override UnitAsync Invoke(Unit unit)
            {
                // A new canvas move event is built for each step, so its handler exists only while
                // that step is waiting.
                var moved = RuntimeHelpers.CreateEvent<EventHandler<PointerEventArgs>, PointerEventArgs>(
                    new PointerMovedAttacherC(Canvas),
                    new PointerMovedDetacherC(Canvas),
                    PointerMovedHandlerFactoryC.Factory);
                // The first of a canvas move, a Moves item or a Stops item decides the step.
                // PressStepHandler receives it along with the shared state.
                FSharpAsync<FSharpChoice<PointerEventArgs, PointerEventArgs, T>> next =
                    EventChoice.Await<PointerEventArgs, PointerEventArgs, T>(moved, Moves, Stops);
                FSharpFunc<FSharpChoice<PointerEventArgs, PointerEventArgs, T>, UnitAsync> continuation =
                    new PressStepHandler<T>(Canvas, Origin, Pointer, Move, Finish, Cleanup, Layer, Subscriptions, DeltaX, DeltaY, LazyWorkflow);
                return AsyncPrimitives.MakeAsync<Unit>(new PressBindWorkflow<T>(next, continuation));
            }
        }

        internal sealed partial class DelayedPressWorkflow<T> : FSharpFunc<Unit, UnitAsync>
        {
            public Canvas Canvas;
            public IPointer Pointer;
            public IObservable<PointerEventArgs> Moves;
            public IObservable<T> Stops;
            public Mover Move;
            public FSharpFunc<Unit, Unit> Finish;
            public FSharpFunc<Unit, Unit> Cleanup;
            public Canvas Layer;
            public FSharpList<IDisposable> Subscriptions;
            public FSharpRef<double> DeltaX;
            public FSharpRef<double> DeltaY;
            public Lazy<UnitAsync> LazyWorkflow;

            /// <summary>
            /// Wraps PressWorkflow in Delay, so each pass creates its event subscriptions when it
            /// runs.
            /// </summary>
            public override UnitAsync Invoke(Unit unit)
            {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
                    new PressWorkflow<T>(Canvas, Origin, Pointer, Moves, Stops, Move, Finish, Cleanup, Layer, Subscriptions, DeltaX, DeltaY, LazyWorkflow));
            }
        }

        internal sealed partial class CanvasBuildWorkflow<T> : FSharpFunc<Unit, UnitAsync>
        {
            /// <summary>
            /// Builders lists the canvas handlers whose Attach functions are run on the new
            /// temporary layer.
            /// </summary>
            public FSharpList<CanvasHandler> Builders;
            public Canvas Canvas;
            public IPointer Pointer;
            public IObservable<PointerEventArgs> Moves;
            public IObservable<T> Stops;
            public Mover Move;
            public FSharpFunc<Unit, Unit> Finish;
            public FSharpFunc<Unit, Unit> Cleanup;

            /// <summary>
            /// Sets up a press loop. It creates a temporary layer canvas, attaches every builder to
            /// it, adds the layer on top of the canvas, captures the pointer and returns the loop
            /// without starting it.
            /// </summary>
            public override UnitAsync Invoke(Unit unit)
            {
                Canvas layer = new Canvas();
                // ListCollector is a struct that gathers the results in order and produces an F#
                // list. With no builders, the list is empty.
                ListCollector<IDisposable> collector = default;
                foreach (CanvasHandler item in Builders)
                {
                    // Each Attach call draws onto the new layer and returns a disposable,
                    // collected in builder order. An exception here stops the remaining builders
                    // before the layer is added.
                    collector.Add(item.Attach.Invoke(layer));
                }
                FSharpList<IDisposable> subscriptions = collector.Close();

                // The layer joins the canvas only after every builder has drawn on it.
                Canvas.Children.Add(layer);
                Pointer.Capture(Canvas);

                // Both deltas start at zero. The same two ref cells go to every step, so a value
                // written in one step is seen in later ones.
                FSharpRef<double> deltaX = new FSharpRef<double>(0d);
                FSharpRef<double> deltaY = new FSharpRef<double>(0d);
                // The workflow is created with a null Lazy, and the Lazy is built from it and
                // stored back before Value is read, giving each step a way back into the loop.
                DelayedPressWorkflow<T> workflow = new DelayedPressWorkflow<T>(Canvas, Origin, Pointer, Moves, Stops, Move, Finish, Cleanup, layer, subscriptions, deltaX, deltaY, null);
                Lazy<UnitAsync> lazyWorkflow = LazyExtensions.Create<UnitAsync>(workflow);
                workflow.LazyWorkflow = lazyWorkflow;
                return lazyWorkflow.Value;
            }
        }
    }
}
