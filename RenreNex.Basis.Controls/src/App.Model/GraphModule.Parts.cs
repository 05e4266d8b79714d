using System;
using System.Collections.Generic;
using System.Xml;
using App.Bases;
using App.Contracts;
using App.Events;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Model
{
    /// <summary>
    /// A graph shown or hidden, written with the graph's key.
    /// </summary>
    public partial class GraphPresentable
    {
        internal static IOperationReader Reader;

        internal readonly string key;
        internal readonly bool visible;

        public GraphPresentable(string key, bool visible)
        {
            this.key = key;
            this.visible = visible;
        }
    }

    public partial class OperationRule
    {
        internal readonly IDocumentNode document;
        internal readonly string key;
        internal readonly bool oldValue;
        internal readonly bool newValue;

        public OperationRule(IDocumentNode document, string key, bool oldValue, bool newValue)
        {
            this.document = document;
            this.key = key;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }
    }

    /// <summary>
    /// A graph shown or hidden, as the undo register receives it.
    /// </summary>
    public partial class PresentableFactory
    {
        internal readonly Node node;
        internal readonly bool oldValue;
        internal readonly bool newValue;

        public PresentableFactory(Node node, bool oldValue, bool newValue)
        {
            this.node = node;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }
    }

    public partial class RelationOperation
    {
        internal readonly IDocumentNode document;
        internal readonly RelationOp operation;
        internal readonly string sourceKey;
        internal readonly string targetKey;
        internal readonly RelationFunctor relation;
        internal readonly bool inner;
        internal readonly bool outer;

        public RelationOperation(IDocumentNode document, RelationOp operation, string sourceKey, string targetKey, RelationFunctor relation, bool inner, bool outer)
        {
            this.document = document;
            this.operation = operation;
            this.sourceKey = sourceKey;
            this.targetKey = targetKey;
            this.relation = relation;
            this.inner = inner;
            this.outer = outer;
        }
    }

    /// <summary>
    /// A relation added or removed, written with the keys of its ends.
    /// </summary>
    public partial class OperationPresentable
    {
        internal static string KindName;
        internal static IOperationReader Reader;

        internal readonly RelationOp operation;
        internal readonly string sourceKey;
        internal readonly string targetKey;
        internal readonly RelationFunctor relation;
        internal readonly bool inner;
        internal readonly bool outer;

        public OperationPresentable(RelationOp operation, string sourceKey, string targetKey, RelationFunctor relation, bool inner, bool outer)
        {
            this.operation = operation;
            this.sourceKey = sourceKey;
            this.targetKey = targetKey;
            this.relation = relation;
            this.inner = inner;
            this.outer = outer;
        }
    }

    /// <summary>
    /// A relation added or removed, as the undo register receives it.
    /// </summary>
    public partial class OperationFactory
    {
        internal readonly RelationOp operation;
        internal readonly RelationPair pair;
        internal readonly bool forward;
        internal readonly bool backward;

        public OperationFactory(RelationOp operation, RelationPair pair, bool forward, bool backward)
        {
            this.operation = operation;
            this.pair = pair;
            this.forward = forward;
            this.backward = backward;
        }
    }

    /// <summary>
    /// Nodes that a rule takes into a graph, added together when the rule has seen every node.
    /// </summary>
    internal partial class RelationBatch
    {
        internal readonly Node target;
        internal readonly bool scoped;
        internal FSharpList<GraphNode> items;

        internal RelationBatch(Node target, bool scoped, FSharpList<GraphNode> items)
        {
            this.target = target;
            this.scoped = scoped;
            this.items = items;
        }
    }

    /// <summary>
    /// A node made of element nodes, which it writes, reads and copies along with itself.
    /// </summary>
    public abstract partial class CompositeGraphElement
    {
        protected CompositeGraphElement(string name) : base(name)
        {
        }

        public abstract GraphNode[] Elements { get; }

        /// <summary>
        /// An element of this node has finished a change it recorded: the node's Changed event
        /// tells the node's watchers that its content is new.
        /// </summary>
        public void Commit()
        {
            this.RaiseChangedAgain(EventArgs.Empty);
        }
    }

    /// <summary>
    /// The graph that an element holds.
    /// </summary>
    public abstract partial class GraphElementHolder
    {
        protected GraphElementHolder() : base(Guid.NewGuid().ToString().ToLower())
        {
        }

        public new abstract ModelContext GetContext();

        /// <summary>
        /// The node that holds the graph in the graph around it.
        /// </summary>
        public GraphNode Element
        {
            get { return this.GetContext().GetElement(); }
        }
    }

    /// <summary>
    /// A node that holds a graph of its own, written inside its element.
    /// </summary>
    public partial class SubgraphElement : ModelContext
    {
        internal FSharpOption<string> graphId;

        internal readonly FSharpOption<GraphElementHolder> graph;

        public SubgraphElement(string name) : base(name)
        {
            FSharpRef<ModelContext> self = new FSharpRef<ModelContext>(null);
            this.graph = FSharpOption<GraphElementHolder>.Some(new global::XmlParsing.GraphSerializerSetup.ContextFactory(self).Invoke(null));
            self.contents = this;
        }

        internal FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Unit>>> GraphContentReader
        {
            get { return new global::XmlParsing.GraphSerializerSetup.ElementGuidReader(this); }
        }

        GraphElementHolder ModelContext.GetNode()
        {
            return this.Graph;
        }

        GraphNode ModelContext.GetElement()
        {
            return this;
        }
    }

    /// <summary>
    /// A step that acts on the element of the document under its key.
    /// </summary>
    public abstract partial class ElementStep
    {
        internal IDocumentNode document;
        internal string key;

        protected ElementStep()
        {
        }

        /// <summary>
        /// A step on the element that the document holds under the key.
        /// </summary>
        protected ElementStep(IDocumentNode document, string key)
        {
            this.document = document;
            this.key = key;
        }

        public abstract FSharpFunc<INamedItem, Unit> ExecuteAction { get; }

        public abstract FSharpFunc<INamedItem, Unit> UndoAction { get; }
    }
}
