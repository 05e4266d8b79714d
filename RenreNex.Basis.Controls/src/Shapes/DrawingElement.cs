using App.Bases;
#pragma warning disable 1540



using System;
using System.Xml;
using App.Abstractions;
using App.Contracts;
using App.Events;
using App.Model;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using XmlParsing;

namespace Shapes
{
    /// <summary>A rectangle widget.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class DrawingElement : ObservableShape, App.Contracts.XmlElement
    {
        /// <summary>The widget box.</summary>
        internal Box box;

        internal readonly FSharpEvent<EventHandler, EventArgs> boxChanging;

        internal readonly FSharpEvent<EventHandler, EventArgs> boxChanged;

        internal readonly FSharpEvent<EventHandler, EventArgs> locationChanging;

        internal readonly FSharpEvent<EventHandler, EventArgs> locationChanged;

        internal readonly FSharpEvent<EventHandler, EventArgs> sizeChanging;

        internal readonly FSharpEvent<EventHandler, EventArgs> sizeChanged;

        /// <summary>The state a drag tool moves the widget through: its status and its point.</summary>
        internal readonly ObservableState mover;

        /// <summary>What the drag tool watches: the mover's status and point, with their events.</summary>
        internal readonly IChangeNotifier notifier;

        /// <summary>The location the widget had when its current move started.</summary>
        internal Point moveOrigin;

        /// <summary>
        /// A widget of the host node with the default box, 20 by 20 at the origin. The drag tool
        /// drives it through its notifier: status Inactive copies the widget's location into the
        /// mover, ConnectionFailure moves the widget to the mover's point and Connected finishes
        /// the move.
        /// </summary>
        public DrawingElement(CompositeGraphElement host) : base(host)
        {
            this.box = new Box(0.0, 0.0, 20.0, 20.0);
            this.boxChanging = new FSharpEvent<EventHandler, EventArgs>();
            this.boxChanged = new FSharpEvent<EventHandler, EventArgs>();
            this.locationChanging = new FSharpEvent<EventHandler, EventArgs>();
            this.locationChanged = new FSharpEvent<EventHandler, EventArgs>();
            this.sizeChanging = new FSharpEvent<EventHandler, EventArgs>();
            this.sizeChanged = new FSharpEvent<EventHandler, EventArgs>();
            this.moveOrigin = new Point(0.0, 0.0);
            this.mover = new ObservableState();

            FSharpEvent<EventHandler, EventArgs> geometryChanged = new FSharpEvent<EventHandler, EventArgs>();
            FSharpEvent<EventHandler, EventArgs> styleChanged = new FSharpEvent<EventHandler, EventArgs>();
            ChangeRegistry.PropertyEventSource source = new ChangeRegistry.PropertyEventSource();
            source.Owner2 = this.mover;
            source.GeometryChanged = geometryChanged;
            source.StyleChanged = styleChanged;
            this.notifier = source;

            FSharpRef<DrawingElement> self = new FSharpRef<DrawingElement>(this);
            // A new status and a new point of the mover both move the widget as the status says;
            // the notifier then reports the status change as Changed and the point change as
            // StateChanged.
            EventModule.Add<EventArgs, EventHandler>(new ChangeRegistry.RectangleMoveHandler(this, self, this.mover, styleChanged), this.mover.StatusChanged());
            EventModule.Add<EventArgs, EventHandler>(new ChangeRegistry.RectangleMoveHandler(this, self, this.mover, geometryChanged), this.mover.LocationChanged());
            // A box changed by any other way is reported to the drag tool as well.
            EventModule.Add<EventArgs, EventHandler>(new ChangeRegistry.EventRaiser(this, geometryChanged), this.boxChanged.Publish);

            // Asked for its bounds, the widget gives its box.
            IEvent<NodeChangedHandler, NodeChangedArgs> transform = RuntimeHelpers.CreateEvent<NodeChangedHandler, NodeChangedArgs>(
                new ChangeRegistry.RectangleSubscribeAction(this), new ChangeRegistry.RectangleUnsubscribeAction(this), ChangeRegistry.ArgsWrapperFactory.Instance);
            EventModule.Add<NodeChangedArgs, NodeChangedHandler>(new ChangeRegistry.ShapeStateCopier(this), transform);
            this.bounds = this.box;
        }

        /// <summary>Gets the widget box.</summary>
        public Box GetBox()
        {
            return this.box;
        }

        /// <summary>Sets the widget box and records the change.</summary>
        public void SetBounds(Box graphBox)
        {
            DrawingElement obj = this;

            // Setting an equal box raises no event and records no change.
            if (!this.box.EqualsWithComparer(graphBox, LanguagePrimitives.GenericEqualityComparer))
            {
                EventArgs eventArgs = EventArgs.Empty;
                // The location test compares left and top, the size test width and height. A change
                // from (0,0,20,20) to (5,0,20,20) moves the widget and leaves sameSize true.
                bool sameLocation = this.box.X() == graphBox.X() & this.box.Y() == graphBox.Y();
                bool sameSize = this.box.Width() == graphBox.Width() & this.box.Height() == graphBox.Height();
                // The order is: box changing, then moving, then resizing, then the box is
                // assigned, then resized, moved and box changed in reverse order. Handlers that
                // run before the assignment still see the old box.
                this.boxChanging.Trigger(this, eventArgs);
                if (!sameLocation) this.locationChanging.Trigger(this, eventArgs);
                if (!sameSize) this.sizeChanging.Trigger(this, eventArgs);
                Box savedGraphBox = this.box; this.box = graphBox;
                // The old box is recorded after the assignment and before any "after" event fires.
                obj.NotifyBoundsChanged(savedGraphBox, graphBox);
                if (!sameSize) this.sizeChanged.Trigger(this, eventArgs);
                if (!sameLocation) this.locationChanged.Trigger(this, eventArgs);
                this.boxChanged.Trigger(this, eventArgs);
                obj.CommitBounds();
                this.host.Commit();
            }
        }

        /// <summary>Gets the left side.</summary>
        public double Left()
        {
            return this.box.X();
        }

        /// <summary>Sets the left side.</summary>
        public void SetLeft(double XLocation)
        {
            // Every single-side setter goes through SetBounds, so each one raises events and
            // records a change.
            this.SetBounds(new Box(XLocation, this.box.Y(), this.box.Width(), this.box.Height()));
        }

        /// <summary>Gets the top side.</summary>
        public double Top()
        {
            return this.box.Y();
        }

        /// <summary>Sets the top side.</summary>
        public void SetTop(double YLocation)
        {
            this.SetBounds(new Box(this.box.X(), YLocation, this.box.Width(), this.box.Height()));
        }

        /// <summary>Gets the width.</summary>
        public double Width()
        {
            return this.box.Width();
        }

        /// <summary>Sets the width.</summary>
        public void SetWidth(double XSize)
        {
            this.SetBounds(new Box(this.box.X(), this.box.Y(), XSize, this.box.Height()));
        }

        /// <summary>Gets the height.</summary>
        public double Height()
        {
            return this.box.Height();
        }

        /// <summary>Sets the height.</summary>
        public void SetHeight(double YSize)
        {
            this.SetBounds(new Box(this.box.X(), this.box.Y(), this.box.Width(), YSize));
        }

        /// <summary>Gets the location.</summary>
        public Point Location()
        {
            Box paintBox = this.box;
            return new Point(paintBox.X(), paintBox.Y());
        }

        /// <summary>Sets the location.</summary>
        public void SetLocation(Point Location)
        {
            this.SetBounds(new Box(Location.X(), Location.Y(), this.box.Width(), this.box.Height()));
        }

        /// <summary>Gets the size.</summary>
        public PageSize Size()
        {
            Box paintBox = this.box;
            return new PageSize(paintBox.Width(), paintBox.Height());
        }

        /// <summary>Sets the size.</summary>
        public void SetSize(PageSize Size)
        {
            this.SetBounds(new Box(this.box.X(), this.box.Y(), Size.GetWidth(), Size.GetHeight()));
        }

        // Calculated properties.

        /// <summary>Gets the right side.</summary>
        public double Right()
        {
            Box paintBox = this.box;
            // The right side is left plus width, for example 10 + 20 = 30.
            return paintBox.X() + paintBox.Width();
        }

        /// <summary>Gets the bottom side.</summary>
        public double Bottom()
        {
            Box paintBox = this.box;
            // The bottom side is top plus height.
            return paintBox.Y() + paintBox.Height();
        }

        // [EVENTS]

        /// <summary>Gets the event raised before the box changes.</summary>
        public IEvent<EventHandler, EventArgs> BoxChanging()
        {
            return this.boxChanging.Publish;
        }

        /// <summary>Gets the event raised after the box has changed.</summary>
        public IEvent<EventHandler, EventArgs> BoxChanged()
        {
            return this.boxChanged.Publish;
        }

        /// <summary>Gets the event raised before the widget moves.</summary>
        public IEvent<EventHandler, EventArgs> LocationChanging()
        {
            return this.locationChanging.Publish;
        }

        /// <summary>Gets the event raised after the widget has moved.</summary>
        public IEvent<EventHandler, EventArgs> LocationChanged()
        {
            return this.locationChanged.Publish;
        }

        /// <summary>Gets the event raised before the widget is resized.</summary>
        public IEvent<EventHandler, EventArgs> SizeChanging()
        {
            return this.sizeChanging.Publish;
        }

        /// <summary>Gets the event raised after the widget has been resized.</summary>
        public IEvent<EventHandler, EventArgs> SizeChanged()
        {
            return this.sizeChanged.Publish;
        }

        // [CORE]

        /// <summary>The location a reset widget has.</summary>
        public virtual Point DefaultLocation()
        {
            return new Point(0.0, 0.0);
        }

        /// <summary>The size a reset widget has.</summary>
        public virtual PageSize DefaultSize()
        {
            // The default size is 20 by 20, and ClearCache uses it.
            return new PageSize(20.0, 20.0);
        }

        /// <inheritdoc />
        public override void WriteXml(XmlWriter XmlWriter)
        {
            base.WriteXml(XmlWriter);

            Box ywp = this.box;

            XmlWriter.WriteStartElement("rectangle");

            // This is written after the base content, so the "z" element comes before "rectangle".
            XmlShapeWriter.WriteRectContents(ywp, XmlWriter);

            XmlWriter.WriteEndElement();
        }

        /// <inheritdoc />
        public override FSharpFunc<XmlReader, ParseResult<Unit>> CreateReaderFunction()
        {
            return XmlCombinators.op_PlusPlusPlus<Unit>(XmlParser.Map<Box, Unit>(
                new ChangeRegistry.RectangleSetter(this), ValueReaders.ReadRect), base.CreateReaderFunction());
        }

        /// <inheritdoc />
        public override void ClearCache()
        {
            base.ClearCache();

            Point obj = this.DefaultLocation();

            PageSize obj2 = this.DefaultSize();

            // Resetting sets the box directly, raising no events and recording no change.
            this.box =
                new Box(obj.X(), obj.Y(), obj2.GetWidth(), obj2.GetHeight());
        }

        /// <inheritdoc />
        public override void Attach(GraphNode WidgetFrom)
        {
            base.Attach(WidgetFrom);

            // The box is copied directly, with no notifications.
            this.box = ((DrawingElement)WidgetFrom).GetBox();
        }

        /// <inheritdoc />
        public override void Link(GraphNode WidgetFrom, ChangeSet widgetUpdate, ChangeMode createWidgetsContext)
        {
            DrawingElement obj1 = this;

            base.Link(WidgetFrom, widgetUpdate, createWidgetsContext);

            DrawingElement fromValue = (DrawingElement)WidgetFrom;

            // The size is compared before any change, so both branches below see the box as it was
            // when the method was entered.
            bool sameSize = obj1.Size().EqualsWith(fromValue.Size(), LanguagePrimitives.GenericEqualityComparer);

            if (widgetUpdate.Tag == 1)
            {
                // If the size changed, or the target location equals the point saved when the move
                // started, the whole box is set through the ordinary path.
                if (!sameSize || this.moveOrigin.EqualsWithComparer(fromValue.Location(), LanguagePrimitives.GenericEqualityComparer))
                {
                    this.SetBounds(fromValue.GetBox());
                    return;
                }

                /*
                The move started before is finished here.
                */
                EventArgs eventArgs = EventArgs.Empty;

                // The move is finished at the point saved when it started, not at the current
                // location.
                obj1.RecordMoveFinish(this.moveOrigin);

                // Only the "after" events fire here; their "before" events fired when the move
                // started.
                this.locationChanged.Trigger(this, eventArgs);
                this.boxChanged.Trigger(this, eventArgs);

                obj1.CommitBounds();

                this.host.Commit();
            }
            else if (sameSize && !obj1.Location().EqualsWithComparer(fromValue.Location(), LanguagePrimitives.GenericEqualityComparer))
            {
                /*
                Only the location differs: the move is started.
                */
                this.StartMove(fromValue.Location());
            }
            else
            {
                // With no change to apply, the current location is saved for the next call.
                this.moveOrigin = obj1.Location();
            }
        }

        /// <inheritdoc />
        public override bool Matches(Box value)
        {
            return this.box.IntersectsWith(value);
        }

        /// <inheritdoc />
        public override bool Matches(Point value)
        {
            return this.box.Contains(value);
        }

        /// <inheritdoc />
        public override bool InRange(double value, double YSize)
        {
            return this.box.Contains(value, YSize);
        }

        // [INTERFACE]

        /// <summary>Gets the change notifier.</summary>
        public IChangeNotifier Notifier()
        {
            return this.notifier;
        }

        /// <summary>
        /// Gets the position of the widget relative to the widget of its parent node: the node
        /// that holds the host by composition and has a widget of its own.
        /// </summary>
        public ShapePlacement Placement()
        {
            DrawingElement obj1 = this;

            CompositeGraphElement graph = this.host;

            FSharpFunc<RelationPair, bool> filter = new ChangeRegistry.ShapeMatcher(graph);

            MemberSequence members = graph.Owner();

            FSharpOption<RelationPair> result = SeqModule.TryFind<RelationPair>(filter, members);

            // With no matching entry the result is None, and no flags are set.
            if (result == null)
                return ShapePlacement.None;

            RelationPair entry = result.Value;

            DrawingElement parentWidget = ShapeUpdates.FindDrawing((CompositeGraphElement)entry.Source);

            ShapePlacement obj3 = ShapePlacement.None;

            // The horizontal flags exclude each other: at or past the parent's right side, or else
            // ending at or before its left side.
            if (obj1.Left() >= parentWidget.Right())
            {
                obj3 |= ShapePlacement.RightOf;
            }
            else
            {
                if (obj1.Right() <= parentWidget.Left())
                    obj3 |= ShapePlacement.LeftOf;
            }

            // The vertical flags follow the same rule against the parent's bottom and top sides.
            if (obj1.Top() >= parentWidget.Bottom())
            {
                obj3 |= ShapePlacement.Below;
            }
            else
            {
                if (obj1.Bottom() <= parentWidget.Top())
                    obj3 |= ShapePlacement.Above;
            }

            return obj3;
        }

        /// <summary>Gets the widget box without notifications.</summary>
        internal Box RawBox()
        {
            return this.box;
        }

        /// <summary>Sets the widget box without notifications.</summary>
        internal void SetRawBounds(Box value)
        {
            // This bypasses events and history, so callers must raise and record any change
            // themselves.
            this.box = value;
        }

        /// <summary>
        /// Starts a move to the location: the "before" events fire, the box takes the location
        /// with its size kept, and the location it had is kept for the finish. Only the move start
        /// is recorded; the box change itself is not.
        /// </summary>
        internal void StartMove(Point location)
        {
            EventArgs eventArgs = EventArgs.Empty;

            Box widgetBox2 = this.box;

            this.boxChanging.Trigger(this, eventArgs);
            this.locationChanging.Trigger(this, eventArgs);

            this.box = new Box(location.X(), location.Y(), widgetBox2.Width(), widgetBox2.Height());

            // The old location is kept so that the later call can finish the move against it.
            this.moveOrigin = new Point(widgetBox2.X(), widgetBox2.Y());

            this.RecordMoveStart(location);
        }

        /// <summary>
        /// Finishes the move that started from the origin: the finish is recorded, the "after"
        /// events fire, the bounds are asked for again and the host commits.
        /// </summary>
        internal void FinishMove(Point origin)
        {
            EventArgs eventArgs = EventArgs.Empty;

            this.RecordMoveFinish(origin);
            this.locationChanged.Trigger(this, eventArgs);
            this.boxChanged.Trigger(this, eventArgs);
            this.CommitBounds();
            this.host.Commit();
        }

        internal void NotifyBoundsChanged(
            Box oldWidgetBox,
            Box newWidgetBox)
        {
            // The same old and new boxes that SetBounds passes in are recorded, so the change can
            // be undone.
            this.host.Apply(new BoundsChange(this.host, oldWidgetBox, newWidgetBox));
        }

        internal void RecordMoveStart(Point location)
        {
            this.host.Apply(new MoveStartChange(this.host, location));
        }

        internal void RecordMoveFinish(Point location)
        {
            this.host.Apply(new MoveFinishChange(this.host, location));
        }

        // [INTERFACE]

        IChangeNotifier App.Contracts.XmlElement.GetNotifier()
        {
            return Notifier();
        }
    }

    /// <summary>
    /// Where a widget lies against the widget of its parent node. Right and left exclude each
    /// other, as do below and above; a widget that overlaps the parent's widget has none.
    /// </summary>
    [Flags]
    public enum ShapePlacement
    {
        None = 0,
        RightOf = 1,
        LeftOf = 2,
        Below = 4,
        Above = 8,
    }
}
