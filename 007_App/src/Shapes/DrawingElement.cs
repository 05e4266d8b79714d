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
using XmlParsing;

namespace Shapes
{
    /// <summary>A rectangle widget.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class DrawingElement : ObservableShape, App.Contracts.XmlElement
    {
        /// <summary>Gets the widget box.</summary>
        public new Box BoundsChanged()
        {
            return this.xr;
        }

        /// <summary>Sets the widget box and records the change.</summary>
        public void SetBounds(Box graphBox)
        {
            DrawingElement obj = this;

            // Setting an equal box raises no event and records no change.
            if (!this.xr.A(graphBox, LanguagePrimitives.GenericEqualityComparer))
            {
                EventArgs eventArgs = EventArgs.Empty;
                // This flag compares left and top, despite its name, so it is false when the
                // widget moves. A change from (0,0,20,20) to (5,0,20,20) leaves equalsYSize true.
                bool equalsXSize = this.xr.ft == graphBox.ft & this.xr.fu == graphBox.fu;
                bool equalsYSize = this.xr.fv == graphBox.fv & this.xr.fw == graphBox.fw;
                // The order is: box changing, then moving, then resizing, then the box is
                // assigned, then resized, moved and box changed in reverse order. Handlers that
                // run before the assignment still see the old box.
                this.xs.Trigger(this, eventArgs);
                if (!equalsXSize) this.xu.Trigger(this, eventArgs);
                if (!equalsYSize) this.C.Trigger(this, eventArgs);
                Box savedGraphBox = this.xr; this.xr = graphBox;
                // The old box is recorded after the assignment and before any "after" event fires.
                obj.NotifyBoundsChanged(savedGraphBox, graphBox);
                if (!equalsYSize) this.c.Trigger(this, eventArgs);
                if (!equalsXSize) this.xv.Trigger(this, eventArgs);
                this.xt.Trigger(this, eventArgs);
                ((ObservableShape)obj).CommitBounds();
                this.history.Detach();
            }
        }

        /// <summary>Gets the left side.</summary>
        public new double Bounds()
        {
            return this.xr.ft;
        }

        /// <summary>Sets the left side.</summary>
        public void SetStrokeWidth(double XLocation)
        {
            // Every single-side setter goes through SetBounds, so each one raises events and
            // records a change.
            this.SetBounds(new Box(XLocation, this.xr.fu, this.xr.fv, this.xr.fw));
        }

        /// <summary>Gets the top side.</summary>
        public new double ValueChanged()
        {
            return this.xr.fu;
        }

        /// <summary>Sets the top side.</summary>
        public void SetY(double YLocation)
        {
            this.SetBounds(new Box(this.xr.ft, YLocation, this.xr.fv, this.xr.fw));
        }

        /// <summary>Gets the width.</summary>
        public new double Value()
        {
            return this.xr.fv;
        }

        /// <summary>Sets the width.</summary>
        public void SetWidth(double XSize)
        {
            this.SetBounds(new Box(this.xr.ft, this.xr.fu, XSize, this.xr.fw));
        }

        /// <summary>Gets the height.</summary>
        public new double CommitBounds()
        {
            return this.xr.fw;
        }

        /// <summary>Sets the height.</summary>
        public void SetHeight(double YSize)
        {
            this.SetBounds(new Box(this.xr.ft, this.xr.fu, this.xr.fv, YSize));
        }

        /// <summary>Gets the location.</summary>
        public Point KindChanging()
        {
            Box paintBox = this.xr;
            return new Point(paintBox.ft, paintBox.fu);
        }

        /// <summary>Sets the location.</summary>
        public void SetLocation(Point Location)
        {
            this.SetBounds(new Box(Location.fr, Location.fs, this.xr.fv, this.xr.fw));
        }

        /// <summary>Gets the size.</summary>
        public PageSize KindChanged()
        {
            Box paintBox = this.xr;
            return new PageSize(paintBox.fv, paintBox.fw);
        }

        /// <summary>Sets the size.</summary>
        public void SetSize(PageSize Size)
        {
            this.SetBounds(new Box(this.xr.ft, this.xr.fu, Size.fp, Size.fq));
        }

        // Calculated properties.

        /// <summary>Gets the right side.</summary>
        public double StrokeChanging()
        {
            Box paintBox = this.xr;
            // The right side is left plus width, for example 10 + 20 = 30.
            return paintBox.ft + paintBox.fv;
        }

        /// <summary>Gets the bottom side.</summary>
        public double StrokeChanged()
        {
            Box paintBox = this.xr;
            // The bottom side is top plus height.
            return paintBox.fu + paintBox.fw;
        }

        // [EVENTS]

        /// <summary>Gets the event raised before the box changes.</summary>
        public IEvent<EventHandler, EventArgs> StrokeWidthChanging()
        {
            return this.xs.Publish;
        }

        /// <summary>Gets the event raised after the box has changed.</summary>
        public IEvent<EventHandler, EventArgs> StrokeWidthChanged()
        {
            return this.xt.Publish;
        }

        /// <summary>Gets the event raised before the widget moves.</summary>
        public IEvent<EventHandler, EventArgs> StrokeDashChanging()
        {
            return this.xu.Publish;
        }

        /// <summary>Gets the event raised after the widget has moved.</summary>
        public IEvent<EventHandler, EventArgs> StrokeDashChanged()
        {
            return this.xv.Publish;
        }

        /// <summary>Gets the event raised before the widget is resized.</summary>
        public IEvent<EventHandler, EventArgs> FillChanging()
        {
            return this.C.Publish;
        }

        /// <summary>Gets the event raised after the widget has been resized.</summary>
        public IEvent<EventHandler, EventArgs> FillChanged()
        {
            return this.c.Publish;
        }

        // [CORE]

        /// <inheritdoc />
        public override Point Kind2()
        {
            return new Point(0.0, 0.0);
        }

        /// <inheritdoc />
        public override PageSize Stroke()
        {
            // The default size is 20 by 20, and ResetKind uses it.
            return new PageSize(20.0, 20.0);
        }

        /// <inheritdoc />
        public override void WriteXml(XmlWriter XmlWriter)
        {
            base.WriteXml(XmlWriter);

            Box ywp = this.xr;

            XmlWriter.WriteStartElement("rectangle");

            // This is written after the base content, so the "z" element comes before "rectangle".
            XmlShapeWriter.WriteRectContents(ywp, XmlWriter);

            XmlWriter.WriteEndElement();
        }

        /// <inheritdoc />
        public override FSharpFunc<XmlReader, ParseResult<Unit>> ReadXmlParser()
        {
            return XmlCombinators.op_PlusPlusPlus<Unit>(XmlParser.Map<Box, Unit>(
                new ChangeRegistry.RectangleSetter(this), ValueReaders.ReadRect), base.ReadXmlParser());
        }

        /// <inheritdoc />
        public override void ResetKind()
        {
            base.ResetKind();

            Point obj = this.Kind2();

            PageSize obj2 = this.Stroke();

            // Resetting sets the box directly, raising no events and recording no change.
            this.xr =
                new Box(obj.fr, obj.fs, obj2.fp, obj2.fq);
        }

        /// <inheritdoc />
        public override void CopyFrom(GraphNode WidgetFrom)
        {
            base.CopyFrom(WidgetFrom);

            // The box is copied directly, with no notifications.
            this.xr = ((DrawingElement)WidgetFrom).BoundsChanged();
        }

        /// <inheritdoc />
        public override void ApplyChange(GraphNode WidgetFrom, ChangeSet widgetUpdate, ChangeMode createWidgetsContext)
        {
            DrawingElement obj1 = this;

            base.ApplyChange(WidgetFrom, widgetUpdate, createWidgetsContext);

            DrawingElement fromValue = (DrawingElement)WidgetFrom;

            // The size is compared before any change, so both branches below see the box as it was
            // when the method was entered.
            bool sameSize = obj1.KindChanged().A(fromValue.KindChanged(), LanguagePrimitives.GenericEqualityComparer);

            if (widgetUpdate.A == 1)
            {
                // If the size changed, or the target location equals the point saved when the move
                // started, the whole box is set through the ordinary path.
                if (!sameSize || this.xx.A(fromValue.KindChanging(), LanguagePrimitives.GenericEqualityComparer))
                {
                    this.SetBounds(fromValue.BoundsChanged());
                    return;
                }

                /*
                The move started before is finished here.
                */
                EventArgs eventArgs = EventArgs.Empty;

                // The move is finished at the point saved when it started, not at the current
                // location.
                obj1.RecordMoveFinish(this.xx);

                // Only the "after" events fire here; their "before" events fired when the move
                // started.
                this.xv.Trigger(this, eventArgs);
                this.xt.Trigger(this, eventArgs);

                ((ObservableShape)obj1).CommitBounds();

                this.history.Detach();
            }
            else if (sameSize && !obj1.KindChanging().A(fromValue.KindChanging(), LanguagePrimitives.GenericEqualityComparer))
            {
                /*
                Only the location differs: the move is started.
                */
                EventArgs eventArgs = EventArgs.Empty;

                Point newLocation = fromValue.KindChanging();

                Box widgetBox2 = this.xr;

                this.xs.Trigger(this, eventArgs);
                this.xu.Trigger(this, eventArgs);

                // The box is assigned without recording a bounds change; only the move start is
                // recorded.
                this.xr = new Box
                    (newLocation.fr, newLocation.fs, widgetBox2.fv, widgetBox2.fw);

                // The old location is kept so that the later call can finish the move against it.
                this.xx = new Point(widgetBox2.ft, widgetBox2.fu);

                this.RecordMoveStart(newLocation);
            }
            else
            {
                // With no change to apply, the current location is saved for the next call.
                this.xx = obj1.KindChanging();
            }
        }

        /// <inheritdoc />
        public override bool Matches(Box value)
        {
            return this.xr.a(value);
        }

        /// <inheritdoc />
        public override bool Matches(Point value)
        {
            return this.xr.a(value);
        }

        /// <inheritdoc />
        public override bool InRange(double value, double YSize)
        {
            return this.xr.a(value, YSize);
        }

        // [INTERFACE]

        /// <summary>Gets the change notifier.</summary>
        public IChangeNotifier StrokeWidth()
        {
            return this.xw;
        }

        /// <summary>Gets the position of the widget relative to its parent.</summary>
        public Y StrokeDash()
        {
            DrawingElement obj1 = this;

            CompositeGraphElement graph = this.history;

            FSharpFunc<RelationPair, bool> filter = new ChangeRegistry.ShapeMatcher(graph);

            MemberSequence members = graph.Owner();

            FSharpOption<RelationPair> result = SeqModule.TryFind<RelationPair>(filter, members);

            // With no matching entry the result is Y.A, and no flags are set.
            if (result == null)
                return Y.A;

            RelationPair entry = result.Value;

            DrawingElement parentWidget = y.a((CompositeGraphElement)entry.uv);

            Y obj3 = Y.A;

            // The horizontal flags exclude each other: at or past the parent's right side, or else
            // ending at or before its left side.
            if (obj1.Bounds() >= parentWidget.StrokeChanging())
            {
                obj3 |= Y.B;
            }
            else
            {
                if (obj1.StrokeChanging() <= parentWidget.Bounds())
                    obj3 |= Y.a;
            }

            // The vertical flags follow the same rule against the parent's bottom and top sides.
            if (obj1.ValueChanged() >= parentWidget.StrokeChanged())
            {
                obj3 |= Y.C;
            }
            else
            {
                if (obj1.StrokeChanged() <= parentWidget.ValueChanged())
                    obj3 |= Y.b;
            }

            return obj3;
        }

        /// <summary>Gets the widget box without notifications.</summary>
        internal Box Fill()
        {
            return this.xr;
        }

        /// <summary>Sets the widget box without notifications.</summary>
        internal void SetRawBounds(Box value)
        {
            // This bypasses events and history, so callers must raise and record any change
            // themselves.
            this.xr = value;
        }

        /// <summary>Gets the event fired before the box changes.</summary>
        internal FSharpEvent<EventHandler, EventArgs> Changed()
        {
            return this.xs;
        }

        /// <summary>Gets the event fired after the box has changed.</summary>
        internal FSharpEvent<EventHandler, EventArgs> CreateHandle()
        {
            return this.xt;
        }

        /// <summary>Gets the event fired before the widget moves.</summary>
        internal FSharpEvent<EventHandler, EventArgs> OuterBounds()
        {
            return this.xu;
        }

        /// <summary>Gets the event fired after the widget has moved.</summary>
        internal FSharpEvent<EventHandler, EventArgs> OuterGeometry()
        {
            return this.xv;
        }

        internal void NotifyBoundsChanged(
            Box oldWidgetBox,
            Box newWidgetBox)
        {
            // The same old and new boxes that SetBounds passes in are recorded, so the change can
            // be undone.
            this.history.a(new strokeDashChanging(this.xq, oldWidgetBox, newWidgetBox));
        }

        internal void RecordMoveStart(Point location)
        {
            this.history.a(new MoveStartChange(this.xq, location));
        }

        internal void RecordMoveFinish(Point location)
        {
            this.history.a(new MoveFinishChange(this.xq, location));
        }

        // [INTERFACE]

        IChangeNotifier App.Contracts.XmlElement.S()
        {
            return StrokeWidth();
        }
    }
}
