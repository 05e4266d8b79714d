/*
 * Builds the parsing and replay side of shape, rectangle and name changes: each template pairs an
 * operation name with an XML parser and a Build method that wraps a parsed value in a writer type.
 * The static constructor stores every template in its writer type's Template field, publishes a
 * per-type init flag, and then registers the same templates with ElementTable. The remaining
 * classes are small F# function objects and adapters captured over one element, shape or item.
 * They set one field, add or remove nodeChanged handlers, turn curried handlers into
 * NodeChangedHandler delegates, or run rectangle move steps chosen by the mover's status tag.
 */
using System;
using System.Threading;
using System.Xml;
using App.Abstractions;
using App.Bases;
using App.Contracts;
using App.Events;
using App.Handles;
using App.Model;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Shapes;

namespace XmlParsing;

internal static partial class ChangeRegistry
{
    internal static int InitialState;

    /// <summary>
    /// Each Template is assigned before its InitState is written with Volatile.Write; that write
    /// has release semantics, so the template store cannot be reordered after the flag store. The
    /// templates are registered with ElementTable only after all flags are written.
    /// </summary>
    static ChangeRegistry()
    {
        ZOrderValue.Template = new ZChangedEvent();
        Volatile.Write(ref ZOrderValue.InitState, 3);
        BoundsValue.Template = new RectangleChangedEvent();
        Volatile.Write(ref BoundsValue.InitState, 3);
        MoveStartValue.Template = new RectangleUpdateMovingEvent();
        Volatile.Write(ref MoveStartValue.InitState, 3);
        MoveFinishValue.Template = new RectangleCommitMovingEvent();
        Volatile.Write(ref MoveFinishValue.InitState, 3);
        ShapeElement.defaultStroke = FSharpOption<Brush>.Some(new Brush(0.0, 0.0, 0.0, 1.0));
        // ShapeElement's flag is written with 2, where every template flag in this constructor
        // uses 3.
        Volatile.Write(ref ShapeElement.InitState, 2);
        ShapeKindValue.Template = new ShapeTypeChangedEvent();
        Volatile.Write(ref ShapeKindValue.InitState, 3);
        BrushValue.Template = new ShapeStrokeChangedEvent();
        Volatile.Write(ref BrushValue.InitState, 3);
        StrokeWidthValue.Template = new ShapeStrokeWidthChangedEvent();
        Volatile.Write(ref StrokeWidthValue.InitState, 3);
        StrokeDashValue.Template = new ShapeStrokeDashChangedEvent();
        Volatile.Write(ref StrokeDashValue.InitState, 3);
        FillValue.Template = new ShapeFillChangedEvent();
        Volatile.Write(ref FillValue.InitState, 3);
        NameValue.Template = new NameChangedEvent();
        Volatile.Write(ref NameValue.InitState, 3);
        // The shape and name operations are read by the names of their templates.
        ElementTable.Register(ZOrderValue.Template);
        ElementTable.Register(BoundsValue.Template);
        ElementTable.Register(MoveStartValue.Template);
        ElementTable.Register(MoveFinishValue.Template);
        ElementTable.Register(ShapeKindValue.Template);
        ElementTable.Register(BrushValue.Template);
        ElementTable.Register(StrokeWidthValue.Template);
        ElementTable.Register(StrokeDashValue.Template);
        ElementTable.Register(FillValue.Template);
        ElementTable.Register(NameValue.Template);
    }

    /// <summary>
    /// Writes the given integer into the captured shape's zIndex field; no change event is raised
    /// here.
    /// </summary>
    internal sealed class IntSetter : FSharpFunc<int, Unit>
    {
        internal ObservableShape Shape;

        internal IntSetter(ObservableShape shape)
        {
            Shape = shape;
        }

        public override Unit Invoke(int value)
        {
            Shape.zIndex = value;
            // F# represents the unit value as null in .NET, so null is the normal return for every
            // Unit-returning Invoke in this class.
            return null;
        }
    }

    /// <summary>
    /// Template for "ZChanged": the value is read with ValueReaders.ReadInt directly, without the
    /// FindContents wrapping used by the rectangle and point templates, and is replayed as a
    /// ZOrderValue.
    /// </summary>
    internal sealed class ZChangedEvent : OperationTemplate<int>
    {
        public override string Name()
        {
            return "ZChanged";
        }

        public override FSharpFunc<XmlReader, ParseResult<int>> CreateParser()
        {
            return ValueReaders.ReadInt;
        }

        public override IOperationWriter Build(string name, int value)
        {
            return new ZOrderValue(name, value);
        }
    }

    /// <summary>
    /// Adapts an ObservableState to IChangeNotifier: location and status reads and writes go
    /// straight to Owner2, and the two change queries return the Publish side of GeometryChanged
    /// and StyleChanged. The fields are public and unset at construction, so all three must be
    /// assigned before any member is called, or the call throws NullReferenceException.
    /// </summary>
    internal sealed class PropertyEventSource : IChangeNotifier
    {
        public ObservableState Owner2;
        public FSharpEvent<EventHandler, EventArgs> GeometryChanged;
        public FSharpEvent<EventHandler, EventArgs> StyleChanged;

        Point IChangeNotifier.State()
        {
            return Owner2.CurrentLocation;
        }

        void IChangeNotifier.State(Point location)
        {
            Owner2.SetLocation(location);
        }

        IEvent<EventHandler, EventArgs> IChangeNotifier.StateChanged()
        {
            return GeometryChanged.Publish;
        }

        OwnerHandle IChangeNotifier.Owner()
        {
            return Owner2.CurrentStatus;
        }

        void IChangeNotifier.Owner(OwnerHandle status)
        {
            Owner2.SetStatus(status);
        }

        IEvent<EventHandler, EventArgs> IChangeNotifier.Changed()
        {
            return StyleChanged.Publish;
        }
    }

    /// <summary>
    /// Forwards an EventArgs to TriggerEvent with the captured element as sender, so subscribers
    /// see the element and not this function object.
    /// </summary>
    internal sealed class EventRaiser : FSharpFunc<EventArgs, Unit>
    {
        internal DrawingElement Element;
        public FSharpEvent<EventHandler, EventArgs> TriggerEvent;

        internal EventRaiser(DrawingElement element, FSharpEvent<EventHandler, EventArgs> triggerEvent)
        {
            Element = element;
            TriggerEvent = triggerEvent;
        }

        public override Unit Invoke(EventArgs args)
        {
            TriggerEvent.Trigger(Element, args);
            return null;
        }
    }

    /// <summary>
    /// Runs one move step each time it is invoked, chosen by Mover.CurrentStatus.Tag. Tags not
    /// listed in the switch change no state. MoveChanged fires after the switch in every case,
    /// including when the step did nothing.
    /// </summary>
    internal sealed class RectangleMoveHandler : FSharpFunc<EventArgs, Unit>
    {
        internal DrawingElement Element;
        internal FSharpRef<DrawingElement> SelfRef;
        public ObservableState Mover;
        public FSharpEvent<EventHandler, EventArgs> MoveChanged;

        internal RectangleMoveHandler(DrawingElement element, FSharpRef<DrawingElement> selfRef, ObservableState mover, FSharpEvent<EventHandler, EventArgs> moveChanged)
        {
            Element = element;
            SelfRef = selfRef;
            Mover = mover;
            MoveChanged = moveChanged;
        }

        public override Unit Invoke(EventArgs args)
        {
            switch (Mover.CurrentStatus.Tag)
            {
                case 1:
                case 5:
                    // Copies the box's top-left corner into the mover. Example: a box at X 10, Y
                    // 20 sets the mover's location to (10, 20).
                    Mover.SetLocation(new Point(Element.box.X(), Element.box.Y()));
                    break;
                case 3:
                    UpdateMoving(args);
                    break;
                case 4:
                    CommitMoving(args);
                    break;
            }
            // The sender is Element, whereas the move-step events below use SelfRef.Value as
            // sender.
            MoveChanged.Trigger(Element, args);
            return null;
        }

        /// <summary>
        /// Moves the box to the mover's location when they differ, keeping width and height.
        /// Example: box (10, 20, 100, 50) with the mover at (15, 25) raises locationChanging and
        /// boxChanging, sets the box to (15, 25, 100, 50), stores (10, 20) in moveOrigin, and
        /// records a move start at (15, 25). When the locations are equal, only moveOrigin is set
        /// to the current corner.
        /// </summary>
        private void UpdateMoving(EventArgs args)
        {
            Point location = Mover.CurrentLocation;
            Box current = Element.box;
            // Point equality here goes through F#'s generic equality comparer, so it compares
            // coordinates, not references.
            if (!location.EqualsWithComparer(new Point(current.X(), current.Y()), LanguagePrimitives.GenericEqualityComparer))
            {
                DrawingElement self = SelfRef.Value;
                // The changing events fire before the box is replaced, so handlers still read the
                // old bounds.
                Element.locationChanging.Trigger(self, args);
                Element.boxChanging.Trigger(self, args);
                Element.box = new Box(location.X(), location.Y(), current.Width(), current.Height());
                // moveOrigin holds the corner from just before this update, so after several
                // updates it is the position before the latest one, not the first.
                Element.moveOrigin = new Point(current.X(), current.Y());
                self.RecordMoveStart(location);
            }
            else
            {
                // Setting moveOrigin to the unchanged corner makes a following commit find no
                // difference and skip its work.
                Element.moveOrigin = new Point(current.X(), current.Y());
            }
        }

        /// <summary>
        /// Finishes a move only when moveOrigin differs from the box's current corner. In that case
        /// it records the finish with the origin, raises locationChanged and boxChanged, commits
        /// the bounds and then commits the host, in that order. When they are equal, nothing
        /// happens here, but Invoke still raises MoveChanged.
        /// </summary>
        private void CommitMoving(EventArgs args)
        {
            Point origin = Element.moveOrigin;
            Box current = Element.box;
            if (!origin.EqualsWithComparer(new Point(current.X(), current.Y()), LanguagePrimitives.GenericEqualityComparer))
            {
                DrawingElement self = SelfRef.Value;
                self.RecordMoveFinish(Element.moveOrigin);
                Element.locationChanged.Trigger(self, args);
                Element.boxChanged.Trigger(self, args);
                self.CommitBounds();
                self.host.Commit();
            }
        }
    }

    /// <summary>
    /// Adds the handler to the element's nodeChanged event. Removal needs the same delegate
    /// instance, because delegates built by separate factory calls wrap different targets and do
    /// not compare equal.
    /// </summary>
    internal sealed class RectangleSubscribeAction : FSharpFunc<NodeChangedHandler, Unit>
    {
        internal DrawingElement Element;

        internal RectangleSubscribeAction(DrawingElement element)
        {
            Element = element;
        }

        public override Unit Invoke(NodeChangedHandler handler)
        {
            Element.nodeChanged.Publish.AddHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Removes a handler from the element's nodeChanged event. A handler that was never added
    /// leaves the event unchanged.
    /// </summary>
    internal sealed class RectangleUnsubscribeAction : FSharpFunc<NodeChangedHandler, Unit>
    {
        internal DrawingElement Element;

        internal RectangleUnsubscribeAction(DrawingElement element)
        {
            Element = element;
        }

        public override Unit Invoke(NodeChangedHandler handler)
        {
            Element.nodeChanged.Publish.RemoveHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Holds a curried F# handler so it can be exposed as a two-argument delegate method.
    /// </summary>
    internal sealed class ArgsWrapper
    {
        public FSharpFunc<object, FSharpFunc<NodeChangedArgs, Unit>> Handler;

        public ArgsWrapper(FSharpFunc<object, FSharpFunc<NodeChangedArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Dispatch(object sender, NodeChangedArgs args)
        {
            // InvokeFast applies both arguments in one call, taking the direct path when the
            // function is a two-argument closure and falling back to two single applications
            // otherwise.
            FSharpFunc<object, NodeChangedArgs>.InvokeFast<Unit>(Handler, sender, args);
        }
    }

    /// <summary>
    /// Stateless, so one shared Instance serves every caller; each Invoke creates a new ArgsWrapper
    /// and a new delegate around it.
    /// </summary>
    internal sealed class ArgsWrapperFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<NodeChangedArgs, Unit>>, NodeChangedHandler>
    {
        internal static readonly ArgsWrapperFactory Instance = new ArgsWrapperFactory();

        internal ArgsWrapperFactory()
        {
        }

        public override NodeChangedHandler Invoke(FSharpFunc<object, FSharpFunc<NodeChangedArgs, Unit>> handler)
        {
            return new NodeChangedHandler(new ArgsWrapper(handler).Dispatch);
        }
    }

    internal sealed class ShapeStateCopier : FSharpFunc<NodeChangedArgs, Unit>
    {
        internal DrawingElement Element;

        internal ShapeStateCopier(DrawingElement element)
        {
            Element = element;
        }

        /// <summary>
        /// Writes the element's raw box into the args' target field, so the caller reads the bounds
        /// back from the same args object after the call.
        /// </summary>
        public override Unit Invoke(NodeChangedArgs args)
        {
            args.target = Element.box;
            return null;
        }
    }

    internal sealed class RectangleSetter : FSharpFunc<Box, Unit>
    {
        internal DrawingElement Element;

        internal RectangleSetter(DrawingElement element)
        {
            Element = element;
        }

        /// <summary>
        /// Replaces the box directly without raising the changing or changed events that
        /// UpdateMoving raises.
        /// </summary>
        public override Unit Invoke(Box bounds)
        {
            Element.box = bounds;
            return null;
        }
    }

    internal sealed class ShapeMatcher : FSharpFunc<RelationPair, bool>
    {
        internal CompositeGraphElement Owner;

        internal ShapeMatcher(CompositeGraphElement owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// This matches only a composition whose part is this owner and whose whole is a node
        /// with a widget of its own: the parent whose widget the owner's widget is placed
        /// against. Every other pair gives false.
        /// </summary>
        public override bool Invoke(RelationPair pair)
        {
            App.Bases.GraphNode owner = Owner;
            // Identity comparison: a distinct node that is equal by value does not match.
            if (!object.ReferenceEquals(pair.Target, owner))
            {
                return false;
            }
            if (!pair.Kind.GetKey().IsComposition)
            {
                return false;
            }
            if (pair.Source is CompositeGraphElement composite)
            {
                return ShapeQuery.ContainsLeafShape(composite);
            }
            return false;
        }
    }

    /// <summary>
    /// Template for "RectangleChanged": the box is read by ValueReaders.ReadRect applied through
    /// XmlParser.FindContents and replayed as a BoundsValue.
    /// </summary>
    internal sealed class RectangleChangedEvent : OperationTemplate<Box>
    {
        public override string Name()
        {
            return "RectangleChanged";
        }

        public override FSharpFunc<XmlReader, ParseResult<Box>> CreateParser()
        {
            return XmlParser.FindContents(ValueReaders.ReadRect);
        }

        public override IOperationWriter Build(string name, Box value)
        {
            return new BoundsValue(name, value);
        }
    }

    /// <summary>
    /// Shares its point parser with RectangleCommitMovingEvent; the two differ only in the name and
    /// in the writer type they build.
    /// </summary>
    internal sealed class RectangleUpdateMovingEvent : OperationTemplate<Point>
    {
        public override string Name()
        {
            return "RectangleUpdateMoving";
        }

        public override FSharpFunc<XmlReader, ParseResult<Point>> CreateParser()
        {
            return XmlParser.FindContents(ValueReaders.ReadPoint);
        }

        public override IOperationWriter Build(string name, Point value)
        {
            return new MoveStartValue(name, value);
        }
    }

    /// <summary>
    /// Same parser as the update template; Build produces a MoveFinishValue instead of a
    /// MoveStartValue.
    /// </summary>
    internal sealed class RectangleCommitMovingEvent : OperationTemplate<Point>
    {
        public override string Name()
        {
            return "RectangleCommitMoving";
        }

        public override FSharpFunc<XmlReader, ParseResult<Point>> CreateParser()
        {
            return XmlParser.FindContents(ValueReaders.ReadPoint);
        }

        public override IOperationWriter Build(string name, Point value)
        {
            return new MoveFinishValue(name, value);
        }
    }

    /// <summary>
    /// Shape counterpart of RectangleSubscribeAction, adding the handler to the shape's nodeChanged
    /// event.
    /// </summary>
    internal sealed class ShapeSubscribeAction : FSharpFunc<NodeChangedHandler, Unit>
    {
        internal ShapeElement Shape;

        internal ShapeSubscribeAction(ShapeElement shape)
        {
            Shape = shape;
        }

        public override Unit Invoke(NodeChangedHandler handler)
        {
            Shape.nodeChanged.Publish.AddHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Shape counterpart of RectangleUnsubscribeAction; the handler must be the instance that was
    /// added.
    /// </summary>
    internal sealed class ShapeUnsubscribeAction : FSharpFunc<NodeChangedHandler, Unit>
    {
        internal ShapeElement Shape;

        internal ShapeUnsubscribeAction(ShapeElement shape)
        {
            Shape = shape;
        }

        public override Unit Invoke(NodeChangedHandler handler)
        {
            Shape.nodeChanged.Publish.RemoveHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Same adapter shape as ArgsWrapper, calling the curried handler with sender and args through
    /// InvokeFast.
    /// </summary>
    internal sealed class FocusWrapper
    {
        public FSharpFunc<object, FSharpFunc<NodeChangedArgs, Unit>> Handler;

        public FocusWrapper(FSharpFunc<object, FSharpFunc<NodeChangedArgs, Unit>> handler)
        {
            Handler = handler;
        }

        internal void Dispatch(object sender, NodeChangedArgs args)
        {
            FSharpFunc<object, NodeChangedArgs>.InvokeFast<Unit>(Handler, sender, args);
        }
    }

    /// <summary>
    /// Shared stateless instance; each call builds a new FocusWrapper, so delegates from separate
    /// calls are not equal.
    /// </summary>
    internal sealed class FocusWrapperFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<NodeChangedArgs, Unit>>, NodeChangedHandler>
    {
        internal static readonly FocusWrapperFactory Instance = new FocusWrapperFactory();

        internal FocusWrapperFactory()
        {
        }

        public override NodeChangedHandler Invoke(FSharpFunc<object, FSharpFunc<NodeChangedArgs, Unit>> handler)
        {
            return new NodeChangedHandler(new FocusWrapper(handler).Dispatch);
        }
    }

    internal sealed class ShapeBoundsCopier : FSharpFunc<NodeChangedArgs, Unit>
    {
        internal ShapeElement Shape;

        internal ShapeBoundsCopier(ShapeElement shape)
        {
            Shape = shape;
        }

        /// <summary>
        /// Reports the shape's OuterBounds rather than a stored box, unlike ShapeStateCopier, which
        /// copies the element's box field.
        /// </summary>
        public override Unit Invoke(NodeChangedArgs args)
        {
            args.target = Shape.OuterBounds();
            return null;
        }
    }

    internal sealed class ShapeTypeSetter : FSharpFunc<string, Unit>
    {
        internal ShapeElement Shape;

        internal ShapeTypeSetter(ShapeElement shape)
        {
            Shape = shape;
        }

        public override Unit Invoke(string text)
        {
            // This uses the same ShapeKindConverter as ShapeTypeParserFunc, so the two paths read the
            // same kinds.
            Shape.kind = ShapeKindConverter.FromName(text);
            return null;
        }
    }

    internal sealed class ShapeFillSetter : FSharpFunc<FSharpOption<Brush>, Unit>
    {
        internal ShapeElement Shape;

        internal ShapeFillSetter(ShapeElement shape)
        {
            Shape = shape;
        }

        /// <summary>
        /// None clears the fill; Some stores the brush as given.
        /// </summary>
        public override Unit Invoke(FSharpOption<Brush> fill)
        {
            Shape.fill = fill;
            return null;
        }
    }

    internal sealed class StrokeWidthSetter : FSharpFunc<string, Unit>
    {
        internal ShapeElement Shape;

        internal StrokeWidthSetter(ShapeElement shape)
        {
            Shape = shape;
        }

        public override Unit Invoke(string text)
        {
            Shape.strokeWidth = XmlConvert.ToDouble(text);
            return null;
        }
    }

    internal sealed class StrokeDashSetter : FSharpFunc<FSharpOption<FSharpList<double>>, Unit>
    {
        internal ShapeElement Shape;

        internal StrokeDashSetter(ShapeElement shape)
        {
            Shape = shape;
        }

        /// <summary>
        /// Stores the optional dash list as given; None and Some of an empty list remain distinct
        /// values.
        /// </summary>
        public override Unit Invoke(FSharpOption<FSharpList<double>> dash)
        {
            Shape.strokeDash = dash;
            return null;
        }
    }

    internal sealed class StrokeSetter : FSharpFunc<FSharpOption<Brush>, Unit>
    {
        internal ShapeElement Shape;

        internal StrokeSetter(ShapeElement shape)
        {
            Shape = shape;
        }

        /// <summary>
        /// Stores the optional stroke brush as given; None clears it.
        /// </summary>
        public override Unit Invoke(FSharpOption<Brush> stroke)
        {
            Shape.stroke = stroke;
            return null;
        }
    }

    /// <summary>
    /// Exposes a Box as a connector handle: the source point is the box location and the matcher is
    /// its RectangleF conversion. Rectangle is public and must be assigned before either member is
    /// called.
    /// </summary>
    internal sealed class RectangleSource : IRectangleHandle
    {
        public Box Rectangle;

        ElementSource global::ConnectorDragging.ShapeHandle.GetSource()
        {
            Point location = Rectangle.Location();
            return new ElementSource(location.X(), location.Y());
        }

        Matcher IRectangleHandle.GetMatcher()
        {
            return Rectangle.ToRectangleF();
        }
    }

    /// <summary>
    /// Like RectangleSource but starts from a BoxF: GetMatcher first converts it to a Box and then
    /// converts that Box again with ToRectangleF.
    /// </summary>
    internal sealed class ShapeSource : IBoxHandle
    {
        public BoxF Shape;

        ElementSource global::ConnectorDragging.ShapeHandle.GetSource()
        {
            Point location = Shape.Location();
            return new ElementSource(location.X(), location.Y());
        }

        Matcher IBoxHandle.GetMatcher()
        {
            Box box = Shape.ToRectangleF();
            return box.ToRectangleF();
        }
    }

    internal sealed class ShapeTypeChangedEvent : OperationTemplate<ShapeKind>
    {
        public override string Name()
        {
            return "ShapeTypeChanged";
        }

        public override FSharpFunc<XmlReader, ParseResult<ShapeKind>> CreateParser()
        {
            // The element text is read first, then mapped through ShapeKindConverter.
            return XmlParser.Map<string, ShapeKind>(ShapeTypeParserFunc.Instance, XmlParser.Text);
        }

        /// <summary>
        /// The parsed ShapeKind is replayed as a ShapeKindValue.
        /// </summary>
        public override IOperationWriter Build(string name, ShapeKind value)
        {
            return new ShapeKindValue(name, value);
        }
    }

    /// <summary>
    /// Stateless text-to-kind mapper shared through Instance; the result comes entirely from
    /// ShapeKindConverter.FromName.
    /// </summary>
    internal sealed class ShapeTypeParserFunc : FSharpFunc<string, ShapeKind>
    {
        internal static readonly ShapeTypeParserFunc Instance = new ShapeTypeParserFunc();

        internal ShapeTypeParserFunc()
        {
        }

        public override ShapeKind Invoke(string text)
        {
            return ShapeKindConverter.FromName(text);
        }
    }

    /// <summary>
    /// Template for "ShapeStrokeChanged": reads an optional color through FindContents with the
    /// same reader the fill template uses, and replays it as a BrushValue.
    /// </summary>
    internal sealed class ShapeStrokeChangedEvent : OperationTemplate<FSharpOption<Brush>>
    {
        public override string Name()
        {
            return "ShapeStrokeChanged";
        }

        public override FSharpFunc<XmlReader, ParseResult<FSharpOption<Brush>>> CreateParser()
        {
            return XmlParser.FindContents(ValueReaders.ReadOptionColor);
        }

        public override IOperationWriter Build(string name, FSharpOption<Brush> value)
        {
            return new BrushValue(name, value);
        }
    }

    /// <summary>
    /// Template for "ShapeStrokeWidthChanged": takes the element text and maps it through
    /// StrokeWidthParser, then replays the number as a StrokeWidthValue.
    /// </summary>
    internal sealed class ShapeStrokeWidthChangedEvent : OperationTemplate<double>
    {
        public override string Name()
        {
            return "ShapeStrokeWidthChanged";
        }

        public override FSharpFunc<XmlReader, ParseResult<double>> CreateParser()
        {
            return XmlParser.Map<string, double>(StrokeWidthParser.Instance, XmlParser.Text);
        }

        public override IOperationWriter Build(string name, double value)
        {
            return new StrokeWidthValue(name, value);
        }
    }

    internal sealed class StrokeWidthParser : FSharpFunc<string, double>
    {
        internal static readonly StrokeWidthParser Instance = new StrokeWidthParser();

        internal StrokeWidthParser()
        {
        }

        public override double Invoke(string text)
        {
            return XmlConvert.ToDouble(text);
        }
    }

    /// <summary>
    /// Template for "ShapeStrokeDashChanged": reads an optional list of doubles and replays it as a
    /// StrokeDashValue.
    /// </summary>
    internal sealed class ShapeStrokeDashChangedEvent : OperationTemplate<FSharpOption<FSharpList<double>>>
    {
        public override string Name()
        {
            return "ShapeStrokeDashChanged";
        }

        public override FSharpFunc<XmlReader, ParseResult<FSharpOption<FSharpList<double>>>> CreateParser()
        {
            return XmlParser.FindContents(ValueReaders.ReadOptionDoubles);
        }

        public override IOperationWriter Build(string name, FSharpOption<FSharpList<double>> value)
        {
            return new StrokeDashValue(name, value);
        }
    }

    /// <summary>
    /// Uses the same optional-color parser as ShapeStrokeChangedEvent; only the name and the
    /// FillValue writer differ.
    /// </summary>
    internal sealed class ShapeFillChangedEvent : OperationTemplate<FSharpOption<Brush>>
    {
        public override string Name()
        {
            return "ShapeFillChanged";
        }

        public override FSharpFunc<XmlReader, ParseResult<FSharpOption<Brush>>> CreateParser()
        {
            return XmlParser.FindContents(ValueReaders.ReadOptionColor);
        }

        public override IOperationWriter Build(string name, FSharpOption<Brush> value)
        {
            return new FillValue(name, value);
        }
    }

    internal sealed class NameSetter : FSharpFunc<string, Unit>
    {
        internal NamedItem Item;

        internal NameSetter(NamedItem item)
        {
            Item = item;
        }

        /// <summary>
        /// Assigns the name to the item's itemName field without any check, so null or empty text
        /// is stored unchanged.
        /// </summary>
        public override Unit Invoke(string name)
        {
            Item.itemName = name;
            return null;
        }
    }

    /// <summary>
    /// Template for "NameChanged": the element text is used unchanged as the value and replayed as
    /// a NameValue.
    /// </summary>
    internal sealed class NameChangedEvent : OperationTemplate<string>
    {
        public override string Name()
        {
            return "NameChanged";
        }

        public override FSharpFunc<XmlReader, ParseResult<string>> CreateParser()
        {
            return XmlParser.Text;
        }

        public override IOperationWriter Build(string name, string value)
        {
            return new NameValue(name, value);
        }
    }
}
