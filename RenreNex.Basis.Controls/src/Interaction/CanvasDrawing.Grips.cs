/*
 * Draws a frame's shape on an Avalonia canvas and manages eight square grips around its bounds,
 * each of which changes those bounds. The Apply helpers copy the owner's position, size, fill,
 * stroke and dash pattern onto a shape. The detach and remove helpers take the shape and grips off
 * the canvas held in an FSharpRef option slot and then empty the slots. Each grip is centred on a
 * corner or a side midpoint of the owner's rectangle. Each grip's mover turns a position into new
 * bounds through the side setters, which move one side while the opposite side stays where it was.
 * The slots hold the shared state, so a canvas must be in its slot before handles are added or
 * removed.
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
using ControlBinder = Microsoft.FSharp.Core.FSharpFunc<Avalonia.Controls.Control, Microsoft.FSharp.Core.FSharpFunc<Avalonia.Controls.Canvas, System.IDisposable>>;
using CanvasSlot = Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<Avalonia.Controls.Canvas>>;
using ShapeSlot = Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<Avalonia.Controls.Shapes.Shape>>;
using HandleSlot = Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<Avalonia.Controls.Shapes.Rectangle>>;

namespace Interaction
{
    public static partial class CanvasDrawing
    {
        /// <summary>
        /// The side of a grip.
        /// </summary>
        internal const double GripSize = 7.0;

        /// <summary>
        /// Grips are drawn above every element.
        /// </summary>
        internal const int GripZIndex = 1000;

        internal static void ApplyBounds(FrameShapeModel owner, Shape shape)
        {
            // Left and top go into the Canvas attached properties while width and height go on the
            // shape itself, so the shape covers exactly the owner's rectangle.
            Canvas.SetLeft(shape, owner.Left());
            Canvas.SetTop(shape, owner.Top());
            shape.Width = owner.Width();
            shape.Height = owner.Height();
        }

        internal static void ApplyFill(FrameShapeModel owner, Shape shape)
        {
            // The owner's brush is assigned as it is; in Avalonia a null Fill leaves the shape's
            // interior unpainted.
            shape.Fill = owner.Fill();
        }

        internal static void ApplyStroke(FrameShapeModel owner, Shape shape)
        {
            shape.Stroke = owner.Stroke();
        }

        internal static void ApplyStrokeDash(FrameShapeModel owner, Shape shape)
        {
            shape.StrokeDashArray = owner.StrokeDash();
        }

        /// <summary>
        /// Takes the shape off its canvas and empties both slots.
        /// </summary>
        internal static void DetachShape(CanvasSlot canvasRef, ShapeSlot shapeRef, Unit unit)
        {
            // F# represents None as null, so these checks test for empty slots; removal runs only
            // when both a canvas and a shape are held.
            if (canvasRef.contents != null && shapeRef.contents != null)
            {
                canvasRef.contents.Value.Children.Remove(shapeRef.contents.Value);
            }

            // Both slots are emptied even when nothing was removed, so a repeated call finds empty
            // slots and does nothing.
            shapeRef.contents = null;
            canvasRef.contents = null;
        }

        internal static Rectangle CreateHandle(Unit unit)
        {
            // Each call returns a new rectangle, so every grip slot holds its own control rather
            // than a shared one.
            Rectangle handle = new Rectangle();
            handle.Width = GripSize;
            handle.Height = GripSize;
            handle.Fill = Brushes.White;
            handle.Stroke = Brushes.Black;
            handle.StrokeThickness = 1.0;
            handle.ZIndex = GripZIndex;
            return handle;
        }

        internal static void AddToCanvas(CanvasSlot canvasRef, Rectangle handle)
        {
            // Value is read without a check, so the canvas slot must already hold a canvas; with
            // an empty slot this line throws a NullReferenceException.
            canvasRef.contents.Value.Children.Add(handle);
        }

        internal static void RemoveHandles(CanvasSlot canvasRef, HandleSlot handle1Ref, HandleSlot handle2Ref, HandleSlot handle3Ref, HandleSlot handle4Ref, HandleSlot handle5Ref, HandleSlot handle6Ref, HandleSlot handle7Ref, HandleSlot handle8Ref, Unit unit)
        {
            // The same precondition applies here: the canvas slot must be filled even if every
            // handle slot is empty.
            Canvas canvas = canvasRef.contents.Value;
            foreach (HandleSlot slot in new[] { handle1Ref, handle2Ref, handle3Ref, handle4Ref, handle5Ref, handle6Ref, handle7Ref, handle8Ref })
            {
                // Empty handle slots are skipped, and filled ones are emptied after removal, so
                // calling again removes nothing twice.
                if (slot.contents != null)
                {
                    canvas.Children.Remove(slot.contents.Value);
                    slot.contents = null;
                }
            }
        }

        /// <summary>
        /// Centres a grip on a point.
        /// </summary>
        internal static void PlaceHandle(Rectangle handle, double x, double y)
        {
            // Subtracting half the side, 3.5, centres the grip on the point: for x = 100 and y =
            // 40 the grip spans 96.5 to 103.5 across and 36.5 to 43.5 down.
            Canvas.SetLeft(handle, x - GripSize / 2.0);
            Canvas.SetTop(handle, y - GripSize / 2.0);
        }

        /// <summary>
        /// Grip 1 is the middle of the top side.
        /// </summary>
        internal static void PlaceHandle1(FrameModel owner, Rectangle handle)
        {
            // For Left 10, Width 80 and Top 20 this grip centres on (50, 20).
            PlaceHandle(handle, owner.Left() + owner.Width() / 2.0, owner.Top());
        }

        /// <summary>
        /// Grip 2 is the top left corner.
        /// </summary>
        internal static void PlaceHandle2(FrameModel owner, Rectangle handle)
        {
            PlaceHandle(handle, owner.Left(), owner.Top());
        }

        /// <summary>
        /// Grip 3 is the top right corner.
        /// </summary>
        internal static void PlaceHandle3(FrameModel owner, Rectangle handle)
        {
            PlaceHandle(handle, owner.Left() + owner.Width(), owner.Top());
        }

        /// <summary>
        /// Grip 4 is the middle of the left side.
        /// </summary>
        internal static void PlaceHandle4(FrameModel owner, Rectangle handle)
        {
            PlaceHandle(handle, owner.Left(), owner.Top() + owner.Height() / 2.0);
        }

        /// <summary>
        /// Grip 5 is the middle of the right side.
        /// </summary>
        internal static void PlaceHandle5(FrameModel owner, Rectangle handle)
        {
            // For Left 10, Width 80, Top 20 and Height 50 this grip centres on (90, 45).
            PlaceHandle(handle, owner.Left() + owner.Width(), owner.Top() + owner.Height() / 2.0);
        }

        /// <summary>
        /// Grip 6 is the middle of the bottom side.
        /// </summary>
        internal static void PlaceHandle6(FrameModel owner, Rectangle handle)
        {
            PlaceHandle(handle, owner.Left() + owner.Width() / 2.0, owner.Top() + owner.Height());
        }

        /// <summary>
        /// Grip 7 is the bottom left corner.
        /// </summary>
        internal static void PlaceHandle7(FrameModel owner, Rectangle handle)
        {
            PlaceHandle(handle, owner.Left(), owner.Top() + owner.Height());
        }

        /// <summary>
        /// Grip 8 is the bottom right corner.
        /// </summary>
        internal static void PlaceHandle8(FrameModel owner, Rectangle handle)
        {
            PlaceHandle(handle, owner.Left() + owner.Width(), owner.Top() + owner.Height());
        }

        /// <summary>
        /// The mover of grip 1 takes only the vertical position.
        /// </summary>
        internal static FSharpFunc<T, FSharpFunc<double, Unit>> Handle1Mover<T>(FrameModel owner)
        {
            // T is the ignored x coordinate, and only y reaches SetTopSide; with T as double the
            // result fits the two-argument Mover shape that ConnectDrag takes.
            return new GenericSizeSetter<T>(owner);
        }

        /// <summary>
        /// The mover of grip 4 takes only the horizontal position.
        /// </summary>
        internal static FSharpFunc<double, FSharpFunc<T, Unit>> Handle4Mover<T>(FrameModel owner)
        {
            // Here the generic parameter is the ignored y, and only x reaches SetLeftSide.
            return new GenericOffsetSetter<T>(owner);
        }

        /// <summary>
        /// The mover of grip 5 takes only the horizontal position.
        /// </summary>
        internal static FSharpFunc<double, FSharpFunc<T, Unit>> Handle5Mover<T>(FrameModel owner)
        {
            // Only x reaches SetRightSide; the generic y is discarded.
            return new GenericSizeSetterAlt<T>(owner);
        }

        /// <summary>
        /// The mover of grip 6 takes only the vertical position.
        /// </summary>
        internal static FSharpFunc<T, FSharpFunc<double, Unit>> Handle6Mover<T>(FrameModel owner)
        {
            // Only y reaches SetBottomSide; the generic x is discarded.
            return new GenericPointSetter<T>(owner);
        }

        /// <summary>
        /// Turns a mover into a binder that starts a drag on a press of the grip.
        /// </summary>
        internal static ControlBinder ConnectDrag(Mover move)
        {
            // The binder takes the grip control and then the canvas, and it returns an
            // IDisposable; PressSubscriber captures the mover and handles the press.
            return new PressSubscriber(move);
        }

        /// <summary>
        /// Moves the top side to y; the bottom side stays.
        /// </summary>
        internal static void SetTopSide(FrameModel owner, double y)
        {
            // The bottom edge is computed before the move so it can be kept fixed.
            double bottom = owner.Top() + owner.Height();
            // Clamping y to the bottom keeps the height from going negative: with Top 20 and
            // Height 50 the bottom is 70, and y = 90 gives top 70 and height 0.
            y = Math.Min(y, bottom);
            owner.SetBounds(owner.Left(), y, owner.Width(), bottom - y);
        }

        /// <summary>
        /// Moves the left side to x; the right side stays.
        /// </summary>
        internal static void SetLeftSide(FrameModel owner, double x)
        {
            // With Left 10 and Width 80 the right edge is 90; x = 30 gives left 30 and width 60,
            // while x = 120 is clamped to 90 and leaves width 0.
            double right = owner.Left() + owner.Width();
            x = Math.Min(x, right);
            owner.SetBounds(x, owner.Top(), right - x, owner.Height());
        }

        internal static void SetRightSide(FrameModel owner, double x)
        {
            // Width is measured from the current left edge: with Left 10, x = 60 gives width 50,
            // while left, top and height stay the same.
            owner.SetBounds(owner.Left(), owner.Top(), x - owner.Left(), owner.Height());
        }

        internal static void SetBottomSide(FrameModel owner, double y)
        {
            // Height is measured from the current top: with Top 20, y = 100 gives height 80.
            owner.SetBounds(owner.Left(), owner.Top(), owner.Width(), y - owner.Top());
        }

        internal sealed partial class GenericSizeSetter<T>
        {
            public override Unit Invoke(T x, double y)
            {
                // The x argument of type T is never read, so a horizontal drag on grip 1 leaves
                // the bounds unchanged.
                SetTopSide(Owner, y);
                return null;
            }
        }

        internal sealed partial class GenericPointSetter<T>
        {
            public override Unit Invoke(T x, double y)
            {
                SetBottomSide(Owner, y);
                return null;
            }
        }

        internal sealed partial class GenericOffsetSetter<T>
        {
            public override Unit Invoke(double x, T y)
            {
                // The y argument of type T is never read, so only horizontal motion reaches the
                // left side.
                SetLeftSide(Owner, x);
                return null;
            }
        }

        internal sealed partial class GenericSizeSetterAlt<T>
        {
            public override Unit Invoke(double x, T y)
            {
                SetRightSide(Owner, x);
                return null;
            }
        }

        /// <summary>
        /// Grip 2 moves the top left corner.
        /// </summary>
        internal sealed partial class SizeSetterPair
        {
            public override Unit Invoke(double x, double y)
            {
                // Each side setter reads the owner's bounds again, so SetTopSide works from
                // whatever the SetBounds call in SetLeftSide left on the owner.
                SetLeftSide(Owner, x);
                SetTopSide(Owner, y);
                return null;
            }
        }

        /// <summary>
        /// Grip 3 moves the top right corner.
        /// </summary>
        internal sealed partial class OffsetSetterPair
        {
            public override Unit Invoke(double x, double y)
            {
                // The right side is set from the current left edge first, and then the top moves
                // while the bottom is kept in place.
                SetRightSide(Owner, x);
                SetTopSide(Owner, y);
                return null;
            }
        }

        /// <summary>
        /// Grip 7 moves the bottom left corner.
        /// </summary>
        internal sealed partial class PointSetterPair
        {
            public override Unit Invoke(double x, double y)
            {
                // The left side moves with the right edge held, and then the height is recomputed
                // from the top, which does not change here.
                SetLeftSide(Owner, x);
                SetBottomSide(Owner, y);
                return null;
            }
        }

        /// <summary>
        /// Grip 8 moves the bottom right corner.
        /// </summary>
        internal sealed partial class ExtentSetterPair
        {
            public override Unit Invoke(double x, double y)
            {
                // Neither call moves the left or top edge, so this corner only changes the width
                // and height.
                SetRightSide(Owner, x);
                SetBottomSide(Owner, y);
                return null;
            }
        }

        internal sealed partial class SubscriptionGroup
        {
            internal SubscriptionGroup(CanvasSlot canvasRef, ShapeSlot shapeRef, IDisposable subscription, IDisposable subscriptionB, IDisposable subscriptionC, IDisposable subscriptionD, IDisposable subscriptionE, IDisposable subscriptionF, IDisposable subscriptionG)
            {
                // The canvas and shape slots are kept together with seven subscriptions in one
                // object.
                CanvasRef = canvasRef;
                ShapeRef = shapeRef;
                Subscription = subscription;
                SubscriptionB = subscriptionB;
                SubscriptionC = subscriptionC;
                SubscriptionD = subscriptionD;
                SubscriptionE = subscriptionE;
                SubscriptionF = subscriptionF;
                SubscriptionG = subscriptionG;
            }
        }

        internal sealed partial class HandleSubscriptionGroup
        {
            internal HandleSubscriptionGroup(CanvasSlot canvasRef, HandleSlot rectangleRef, HandleSlot rectangleRefB, HandleSlot rectangleRefC, HandleSlot rectangleRefD, HandleSlot rectangleRefE, HandleSlot rectangleRefF, HandleSlot rectangleRefG, HandleSlot rectangleRefH, IDisposable subscription)
            {
                // The canvas slot, the eight grip slots in the order passed, and a single
                // subscription are kept together, so one object holds the grip state that
                // RemoveHandles works on.
                CanvasRef = canvasRef;
                RectangleRef = rectangleRef;
                RectangleRefB = rectangleRefB;
                RectangleRefC = rectangleRefC;
                RectangleRefD = rectangleRefD;
                RectangleRefE = rectangleRefE;
                RectangleRefF = rectangleRefF;
                RectangleRefG = rectangleRefG;
                RectangleRefH = rectangleRefH;
                Subscription = subscription;
            }
        }
    }
}
