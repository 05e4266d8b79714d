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
        /// <summary>The node this shape is an element of; it records the shape's changes.</summary>
        internal readonly CompositeGraphElement host;

        internal readonly FSharpEvent<NodeChangedHandler, NodeChangedArgs> nodeChanged;

        internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> moved;

        internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> resized;

        internal Box bounds;

        internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> boundsChanged;

        internal int zIndex;

        internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> zIndexChanged;

        /// <summary>
        /// An element of the host node, under the host's key. It starts with empty bounds at z
        /// order 0.
        /// </summary>
        public ObservableShape(CompositeGraphElement host) : base(host.GetName())
        {
            this.host = host;
            this.nodeChanged = new FSharpEvent<NodeChangedHandler, NodeChangedArgs>();
            this.moved = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
            this.resized = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
            this.bounds = new Box(0.0, 0.0, 0.0, 0.0);
            this.boundsChanged = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
            this.zIndex = 0;
            this.zIndexChanged = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
        }

        /// <summary>The node this shape is an element of.</summary>
        public CompositeGraphElement Host()
        {
            return this.host;
        }

        /// <summary>Gets the event raised when the bounds have changed.</summary>
        public IEvent<EventHandler<EventArgs>, EventArgs> BoundsChanged()
        {
            return boundsChanged.Publish;
        }

        /// <summary>Gets the bounds.</summary>
        public Box Bounds()
        {
            return bounds;
        }

        /// <summary>Gets the event raised when the value has changed.</summary>
        public IEvent<EventHandler<EventArgs>, EventArgs> ValueChanged()
        {
            return zIndexChanged.Publish;
        }

        /// <summary>Gets the value.</summary>
        public int Value()
        {
            return zIndex;
        }

        /// <summary>Sets the value and records the change.</summary>
        public void SetValue(int value)
        {
            // The local alias only restates this; the change is recorded through it.
            ObservableShape shape = this;

            // Setting an equal value records nothing and raises no event, so repeated sets leave
            // the history unchanged.
            if (zIndex != value)
            {
                int oldValue = zIndex;
                zIndex = value;
                // The old value is recorded before ValueChanged fires, so a handler that reads the
                // history already sees this change.
                shape.NotifyChange(oldValue, value);
                zIndexChanged.Trigger(this, EventArgs.Empty);
                host.Commit();
            }
        }

        /// <inheritdoc />
        public virtual int DefaultValue()
        {
            return 0;
        }

        /// <inheritdoc />
        public virtual bool Matches(Box value)
        {
            return bounds.IntersectsWith(value);
        }

        /// <inheritdoc />
        public virtual bool Matches(Point value)
        {
            return bounds.Contains(value);
        }

        /// <inheritdoc />
        public virtual bool InRange(double x, double y)
        {
            return bounds.Contains(x, y);
        }

        /// <summary>Adds a handler of the bounds transformation.</summary>
        public void AddTransformHandler(NodeChangedHandler handler)
        {
            nodeChanged.Publish.AddHandler(handler);
        }

        /// <summary>Removes a handler of the bounds transformation.</summary>
        public void RemoveTransformHandler(NodeChangedHandler handler)
        {
            nodeChanged.Publish.RemoveHandler(handler);
        }

        /// <summary>Adds a handler raised when the node is moved.</summary>
        public void AddMovedHandler(EventHandler<EventArgs> handler)
        {
            moved.Publish.AddHandler(handler);
        }

        /// <summary>Removes a handler raised when the node is moved.</summary>
        public void RemoveMovedHandler(EventHandler<EventArgs> handler)
        {
            moved.Publish.RemoveHandler(handler);
        }

        /// <summary>Adds a handler raised when the node is resized.</summary>
        public void AddResizedHandler(EventHandler<EventArgs> handler)
        {
            resized.Publish.AddHandler(handler);
        }

        /// <summary>Removes a handler raised when the node is resized.</summary>
        public void RemoveResizedHandler(EventHandler<EventArgs> handler)
        {
            resized.Publish.RemoveHandler(handler);
        }

        /// <inheritdoc />
        public virtual void OnBoundsChanging(NodeChangedArgs args)
        {
            nodeChanged.Trigger(this, args);
        }

        /// <inheritdoc />
        public virtual void OnMoved(EventArgs args)
        {
            moved.Trigger(this, args);
        }

        /// <inheritdoc />
        public virtual void OnResized(EventArgs args)
        {
            resized.Trigger(this, args);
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

            Box oldBounds = bounds;
            Box newBounds = args.target;

            // BoundsChanged fires only when the target differs from the current bounds; resized
            // handlers run either way.
            if (!oldBounds.EqualsWithComparer(newBounds, LanguagePrimitives.GenericEqualityComparer))
            {
                bounds = args.target;
                boundsChanged.Trigger(this, args);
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
            writer.WriteElementString("z", XmlConvert.ToString(zIndex));
        }

        /// <inheritdoc />
        public override FSharpFunc<XmlReader, ParseResult<Unit>> CreateReaderFunction()
        {
            // The parser reads the "z" element together with the base parser, so ReadXmlParser and
            // WriteXml must keep the same element name.
            return XmlCombinators.op_PlusPlusPlus<Unit>(XmlParser.Element<Unit>("z",
                XmlParser.Map<int, Unit>(new ChangeRegistry.IntSetter(this), ValueReaders.ReadInt)), base.CreateReaderFunction());
        }

        /// <inheritdoc />
        public override void ClearCache()
        {
            base.ClearCache();
            // After a reset the value equals DefaultValue(), which is 0 for this class.
            zIndex = DefaultValue();
        }

        /// <inheritdoc />
        public override void Attach(GraphNode source)
        {
            base.Attach(source);
            // This cast throws InvalidCastException if the source is not an ObservableShape.
            zIndex = ((ObservableShape)source).zIndex;
        }

        /// <inheritdoc />
        public override void Link(GraphNode source, ChangeSet changes, ChangeMode mode)
        {
            base.Link(source, changes, mode);

            // The value is copied through SetValue only for a backward change set (tag 1), so that
            // copy is recorded and raises ValueChanged.
            if (changes.Tag == 1)
            {
                this.SetValue(((ObservableShape)source).zIndex);
            }
        }

        internal void NotifyChange(int oldValue, int newValue)
        {
            // Each change is recorded with both the old and new value, so it can be undone and
            // redone.
            host.Apply(new Shapes.ZOrderChange(host, oldValue, newValue));
        }

        // [INTERFACE]

        Box ICompletionSource.Source()
        {
            return bounds;
        }

        IEvent<EventHandler<EventArgs>, EventArgs> ICompletionSource.Completed()
        {
            return boundsChanged.Publish;
        }

        IDictionary App.Bases.IChangeContext.Source()
        {
            return host.Attributes();
        }

        int App.Bases.IChangeContext.Completed()
        {
            return zIndex;
        }

        IEvent<EventHandler<EventArgs>, EventArgs> App.Bases.IChangeContext.Updated()
        {
            return zIndexChanged.Publish;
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
