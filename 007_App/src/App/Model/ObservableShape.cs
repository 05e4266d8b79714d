using App.Bases;
using System;
using System.Collections;
using System.Xml;
using App.Abstractions;
using App.Contracts;
using App.Events;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using XmlParsing;

namespace App.Model
{
    /// <summary>A graph node with bounds and an integer value that reports its changes.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ObservableShape : GraphNode, App.Bases.IChangeContext, ICompletionSource
    {
        /// <summary>Gets the event raised when the bounds have changed.</summary>
        public IEvent<EventHandler<EventArgs>, EventArgs> BoundsChanged()
        {
            return xg.Publish;
        }

        /// <summary>Gets the bounds.</summary>
        public Box Bounds()
        {
            return xf;
        }

        /// <summary>Gets the event raised when the value has changed.</summary>
        public IEvent<EventHandler<EventArgs>, EventArgs> ValueChanged()
        {
            return xi.Publish;
        }

        /// <summary>Gets the value.</summary>
        public int Value()
        {
            return xh;
        }

        /// <summary>Sets the value and records the change.</summary>
        public void SetValue(int value)
        {
            // The local alias only restates this; the change is recorded through it.
            ObservableShape shape = this;

            // Setting an equal value records nothing and raises no event, so repeated sets leave
            // the history unchanged.
            if (xh != value)
            {
                int oldValue = xh;
                xh = value;
                // The old value is recorded before ValueChanged fires, so a handler that reads the
                // history already sees this change.
                shape.NotifyChange(oldValue, value);
                xi.Trigger(this, EventArgs.Empty);
                history.Detach();
            }
        }

        /// <inheritdoc />
        public override int Kind()
        {
            return 0;
        }

        /// <inheritdoc />
        public override bool Matches(Box value)
        {
            return xf.a(value);
        }

        /// <inheritdoc />
        public override bool Matches(Point value)
        {
            return xf.a(value);
        }

        /// <inheritdoc />
        public override bool InRange(double x, double y)
        {
            return xf.a(x, y);
        }

        /// <summary>Adds a handler of the bounds transformation.</summary>
        public void AddTransformHandler(NodeChangedHandler handler)
        {
            xc.Publish.AddHandler(handler);
        }

        /// <summary>Removes a handler of the bounds transformation.</summary>
        public void RemoveTransformHandler(NodeChangedHandler handler)
        {
            xc.Publish.RemoveHandler(handler);
        }

        /// <summary>Adds a handler raised when the node is moved.</summary>
        public void AddMovedHandler(EventHandler<EventArgs> handler)
        {
            xd.Publish.AddHandler(handler);
        }

        /// <summary>Removes a handler raised when the node is moved.</summary>
        public void RemoveMovedHandler(EventHandler<EventArgs> handler)
        {
            xd.Publish.RemoveHandler(handler);
        }

        /// <summary>Adds a handler raised when the node is resized.</summary>
        public void AddResizedHandler(EventHandler<EventArgs> handler)
        {
            xe.Publish.AddHandler(handler);
        }

        /// <summary>Removes a handler raised when the node is resized.</summary>
        public void RemoveResizedHandler(EventHandler<EventArgs> handler)
        {
            xe.Publish.RemoveHandler(handler);
        }

        /// <inheritdoc />
        public override void OnBoundsChanging(NodeChangedArgs args)
        {
            xc.Trigger(this, args);
        }

        /// <inheritdoc />
        public override void OnMoved(EventArgs args)
        {
            xd.Trigger(this, args);
        }

        /// <inheritdoc />
        public override void OnResized(EventArgs args)
        {
            xe.Trigger(this, args);
        }

        /// <summary>Asks the handlers for the new bounds and takes them.</summary>
        public void CommitBounds()
        {
            // Handlers fill in the target; if none does, the target stays the all-zero box built
            // here.
            NodeChangedArgs args = new NodeChangedArgs(new Box(0.0, 0.0, 0.0, 0.0));

            // The changing handlers run before the moved handlers, so moved handlers see the
            // target they chose.
            this.OnBoundsChanging(args);
            this.OnMoved(args);

            Box oldBounds = xf;
            Box newBounds = args.target;

            // BoundsChanged fires only when the target differs from the current bounds; resized
            // handlers run either way.
            if (!oldBounds.A(newBounds, LanguagePrimitives.GenericEqualityComparer))
            {
                xf = args.target;
                xg.Trigger(this, args);
            }

            this.OnResized(args);
        }

        /// <inheritdoc />
        public override void Refresh()
        {
            base.Refresh();
            // Refresh always ends by asking the transform handlers for bounds again.
            CommitBounds();
        }

        /// <inheritdoc />
        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            // The value is written after the base content, under the element name "z".
            writer.WriteElementString("z", XmlConvert.ToString(xh));
        }

        /// <inheritdoc />
        public override FSharpFunc<XmlReader, ParseResult<Unit>> ReadXmlParser()
        {
            // The parser reads the "z" element together with the base parser, so ReadXmlParser and
            // WriteXml must keep the same element name.
            return XmlCombinators.op_PlusPlusPlus<Unit>(XmlParser.Element<Unit>("z",
                XmlParser.Map<int, Unit>(new ChangeRegistry.IntSetter(this), ValueReaders.ReadInt)), base.ReadXmlParser());
        }

        /// <inheritdoc />
        public override void ResetKind()
        {
            base.ResetKind();
            // After a reset the value equals Kind(), which is 0 for this class.
            xh = Kind();
        }

        /// <inheritdoc />
        public override void CopyFrom(GraphNode source)
        {
            base.CopyFrom(source);
            // This cast throws InvalidCastException if the source is not an ObservableShape.
            xh = ((ObservableShape)source).xh;
        }

        /// <inheritdoc />
        public override void ApplyChange(GraphNode source, ChangeSet changes, ChangeMode mode)
        {
            base.ApplyChange(source, changes, mode);

            // The value is copied through SetValue only when the change set's A is 1, so that copy
            // is recorded and raises ValueChanged.
            if (changes.A == 1)
            {
                this.SetValue(((ObservableShape)source).xh);
            }
        }

        internal void NotifyChange(int oldValue, int newValue)
        {
            // Each change is recorded with both the old and new value, so it can be undone and
            // redone.
            history.a(new Shapes.fill(xb, oldValue, newValue));
        }

        // [INTERFACE]

        Box ICompletionSource.Source()
        {
            return xf;
        }

        IEvent<EventHandler<EventArgs>, EventArgs> ICompletionSource.Completed()
        {
            return xg.Publish;
        }

        IDictionary App.Bases.IChangeContext.Source()
        {
            return history.Attributes();
        }

        int App.Bases.IChangeContext.Completed()
        {
            return xh;
        }

        IEvent<EventHandler<EventArgs>, EventArgs> App.Bases.IChangeContext.Updated()
        {
            return xi.Publish;
        }

        bool App.Bases.IChangeContext.Matches(Box value)
        {
            return this.Matches(value);
        }

        bool App.Bases.IChangeContext.Matches(Point value)
        {
            return this.Matches(value);
        }

        bool App.Bases.IChangeContext.InRange(double x, double y)
        {
            return this.InRange(x, y);
        }
    }
}
