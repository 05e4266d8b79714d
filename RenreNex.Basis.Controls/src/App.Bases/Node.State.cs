/*
 * Holds a graph's state and the methods that move nodes in and out of its lists. The ordinary-node
 * and prototype add methods follow one order: read the input once, stop on an empty input, check
 * each node, set its parent and prototype flag, list it, and also list it as expanded if it
 * already is. Then, only when the graph has a document, the nodes enter that document before the
 * events fire. The removal methods reverse this: they drop relations, leave the document, then
 * unlist the nodes and clear their parents. Only ordinary-node changes raise resize and item
 * events. Expanding and collapsing move nodes in or out of the matching expanded list. The
 * constructor subscribes a handler bound to this graph to twelve of the events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Contracts;
using App.Events;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using XmlParsing;

namespace App.Bases
{
    /// <summary>
    /// The state of a graph: its key, name, description and visibility, its node lists, the
    /// document it belongs to and the undo register its edits go to, and its events. The nodes of
    /// the graph are kept in four lists: the ordinary nodes, the expanded ones among them, the
    /// prototypes and the expanded prototypes.
    /// </summary>
    public partial class Node
    {
        /// <summary>
        /// Created empty and pointed at this graph as the constructor's last assignment.
        /// </summary>
        internal readonly FSharpRef<Node> Self;
        internal readonly IDictionary options;
        /// <summary>
        /// As the methods use them: inputs holds ordinary nodes and outputs the expanded ones among
        /// them; dependencies holds prototypes and dependents the expanded prototypes.
        /// </summary>
        internal readonly App.Contracts.ElementSource<GraphNode> inputs;
        internal readonly App.Contracts.ElementSource<GraphNode> outputs;
        internal readonly App.Contracts.ElementSource<GraphNode> dependencies;
        internal readonly App.Contracts.ElementSource<GraphNode> dependents;
        internal readonly List<App.Model.GraphElementHolder> items;
        internal readonly App.Events.Graph network;
        internal readonly App.Events.PendingGraph mode;
        internal readonly App.Events.TaskGraph scope;
        internal readonly App.Events.CompletedGraph layout;

        /// <summary>
        /// label is the fixed key that Key returns; name is the renamable name that Apply changes.
        /// </summary>
        internal string label;
        internal string name;
        internal string title;
        internal bool visible;
        internal object tag;
        internal object data;
        /// <summary>
        /// The document the graph is in. An F# None is null at runtime, so the null checks below
        /// test whether the graph is in a document.
        /// </summary>
        internal FSharpOption<IDocumentNode> focus;
        internal FSharpOption<INamedItem> handler;
        internal FSharpOption<App.Model.ActionRegister> action;
        internal FSharpOption<string> path;
        internal FSharpOption<NodeBinding> selection;

        internal readonly FSharpEvent<ResizeEventHandler, ResizeEventArgs> resizing = new FSharpEvent<ResizeEventHandler, ResizeEventArgs>();
        internal readonly FSharpEvent<ResizeEventHandler, ResizeEventArgs> resized = new FSharpEvent<ResizeEventHandler, ResizeEventArgs>();
        internal readonly FSharpEvent<App.Events.ItemChangedHandler, ItemChangedArgs> nodeAdded = new FSharpEvent<App.Events.ItemChangedHandler, ItemChangedArgs>();
        internal readonly FSharpEvent<App.Events.ItemChangedHandler, ItemChangedArgs> nodeRemoved = new FSharpEvent<App.Events.ItemChangedHandler, ItemChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> portAdded = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> portRemoved = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> slotAdded = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> slotRemoved = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> connectionAdded = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> connectionRemoved = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> edgeAdded = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> edgeRemoved = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> branchAdded = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> branchRemoved = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> leafAdded = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> leafRemoved = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> rootAdded = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> rootRemoved = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> itemAdded = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<SourceEventHandler, LinkChangedArgs> itemRemoved = new FSharpEvent<SourceEventHandler, LinkChangedArgs>();
        internal readonly FSharpEvent<EventHandler, EventArgs> valueChanging = new FSharpEvent<EventHandler, EventArgs>();
        internal readonly FSharpEvent<EventHandler, EventArgs> valueChanged = new FSharpEvent<EventHandler, EventArgs>();
        internal readonly FSharpEvent<EventHandler, EventArgs> activated = new FSharpEvent<EventHandler, EventArgs>();
        internal readonly FSharpEvent<EventHandler, EventArgs> deactivated = new FSharpEvent<EventHandler, EventArgs>();
        internal readonly FSharpEvent<EventHandler, EventArgs> showing = new FSharpEvent<EventHandler, EventArgs>();
        internal readonly FSharpEvent<EventHandler, EventArgs> shown = new FSharpEvent<EventHandler, EventArgs>();
        internal readonly FSharpEvent<EventHandler, EventArgs> loading = new FSharpEvent<EventHandler, EventArgs>();
        internal readonly FSharpEvent<EventHandler, EventArgs> loaded = new FSharpEvent<EventHandler, EventArgs>();
        internal readonly FSharpEvent<EventHandler<App.Validation.ValidationEventArgs>, App.Validation.ValidationEventArgs> validating = new FSharpEvent<EventHandler<App.Validation.ValidationEventArgs>, App.Validation.ValidationEventArgs>();
        internal readonly FSharpEvent<EventHandler<App.Transactions.TransactionEventArgs>, App.Transactions.TransactionEventArgs> committed = new FSharpEvent<EventHandler<App.Transactions.TransactionEventArgs>, App.Transactions.TransactionEventArgs>();
        internal readonly FSharpEvent<EventHandler<App.Transactions.TransactionEventArgs>, App.Transactions.TransactionEventArgs> rolledBack = new FSharpEvent<EventHandler<App.Transactions.TransactionEventArgs>, App.Transactions.TransactionEventArgs>();

        /// <summary>
        /// A graph under the key it goes by in its document, named "Module" until it is renamed.
        /// Its edits are routed to the undo register, and it enters and leaves the document it is
        /// given.
        /// </summary>
        public Node(string label)
        {
            this.Self = new FSharpRef<Node>(null);
            this.options = new Hashtable();
            this.inputs = new GraphSerializerSetup.ParentLinkAccessor();
            this.outputs = new GraphSerializerSetup.ChildLinkAccessor();
            this.dependencies = new GraphSerializerSetup.SiblingLinkAccessor();
            this.dependents = new GraphSerializerSetup.DocumentLinkAccessor();
            this.items = new List<App.Model.GraphElementHolder>();
            this.network = new App.Events.Graph(this);
            this.mode = new App.Events.PendingGraph(this);
            this.scope = new App.Events.TaskGraph(this);
            this.layout = new App.Events.CompletedGraph(this);
            this.label = label;
            // Every new graph starts with this name; title starts empty rather than null.
            this.name = "Module";
            this.title = string.Empty;
            this.visible = true;
            this.Self.contents = this;

            // Each event's Publish gets one handler built with this graph. Triggering the event in
            // the methods below runs that handler; for example, AddInputs firing portAdded runs
            // the handler made with LoadNodeRange.
            EventModule.Add(new GraphSerializerSetup.EdgeAddHandler(this, RelationOp.Add), this.nodeAdded.Publish);
            EventModule.Add(new GraphSerializerSetup.EdgeRemoveHandler(this, RelationOp.Remove), this.nodeRemoved.Publish);
            EventModule.Add(new GraphSerializerSetup.NodeAddHandler(this, NodeRangeOp.LoadNodeRange), this.portAdded.Publish);
            EventModule.Add(new GraphSerializerSetup.NodeRemoveHandler(this, NodeRangeOp.UnloadNodeRange), this.portRemoved.Publish);
            EventModule.Add(new GraphSerializerSetup.NodeAttachHandler(this, NodeRangeOp.AddNodeRange), this.slotAdded.Publish);
            EventModule.Add(new GraphSerializerSetup.NodeDetachHandler(this, NodeRangeOp.RemoveNodeRange), this.slotRemoved.Publish);
            EventModule.Add(new GraphSerializerSetup.NodeMoveHandler(this, NodeRangeOp.RelateNodeRange), this.connectionAdded.Publish);
            EventModule.Add(new GraphSerializerSetup.NodeRenameHandler(this, NodeRangeOp.UnrelateNodeRange), this.connectionRemoved.Publish);
            EventModule.Add(new GraphSerializerSetup.FinishEdgeHandler(this), this.itemAdded.Publish);
            EventModule.Add(new GraphSerializerSetup.FinishNodeHandler(this), this.itemRemoved.Publish);
            EventModule.Add(new GraphSerializerSetup.ContextChangedHandler(this), this.valueChanging.Publish);
            EventModule.Add(new GraphSerializerSetup.ContextClosedHandler(this), this.valueChanged.Publish);
        }

        /// <summary>
        /// The key the graph goes by in its document.
        /// </summary>
        public string Key
        {
            get { return this.label; }
        }

        /// <summary>
        /// The name of the graph.
        /// </summary>
        public string GetName()
        {
            return this.name;
        }

        /// <summary>
        /// Renames the graph, and gives the undo register the change.
        /// </summary>
        public void Apply(string newName)
        {
            // An ordinal comparison; renaming to the same name records nothing.
            if (!string.Equals(this.name, newName))
            {
                // The operation takes the old name before the field is overwritten, so the undo
                // register gets both names.
                this.Apply(new App.Model.GraphCreationOperation(this, this.name, newName));
                this.name = newName;
            }
        }

        /// <summary>
        /// The node of the graph that goes by the name, or null.
        /// </summary>
        public GraphNode FindNode(string nodeName)
        {
            // Ordinary nodes are searched before prototypes, so an ordinary node wins over a
            // prototype of the same name; names must match exactly, case included.
            foreach (GraphNode node in this.inputs)
            {
                if (string.Equals(node.GetName(), nodeName))
                {
                    return node;
                }
            }
            foreach (GraphNode node in this.dependencies)
            {
                if (string.Equals(node.GetName(), nodeName))
                {
                    return node;
                }
            }
            return null;
        }

        public bool HasNode(string nodeName)
        {
            return this.FindNode(nodeName) != null;
        }

        /// <summary>
        /// Adds ordinary nodes to the graph.
        /// </summary>
        public void AddInputs(IEnumerable<GraphNode> nodes)
        {
            // The input is read once into a list, so a lazy sequence is not enumerated twice. An
            // empty input returns before any event fires.
            FSharpList<GraphNode> list = ListModule.OfSeq(nodes);
            if (list.IsEmpty)
            {
                return;
            }
            int count = this.inputs.count;
            // Announces the old count and the expected count: with 3 nodes and 2 added, resizing
            // gets (3, 5). The resized event at the end uses the count actually reached.
            this.resizing.Trigger(this, new ResizeEventArgs(count, count + list.Length));
            foreach (GraphNode node in list)
            {
                this.ValidateGraph(node);
                node.SetParentInternal(FSharpOption<Node>.Some(this));
                // A cleared prototype flag makes later expand and collapse calls use the ordinary
                // expanded list.
                node.SetPrototypeFlag(false);
                this.inputs.AddItem(node);
                // A node that is already expanded goes straight into the expanded list as well.
                if (node.IsExpanded())
                {
                    this.outputs.AddItem(node);
                }
            }
            LinkChangedArgs args = new LinkChangedArgs(list);
            // Nodes enter the document only while the graph is in one; otherwise they are listed
            // but not attached.
            if (this.focus != null)
            {
                this.AttachInputs(args);
            }
            // The order is portAdded, then the OnPortAdded hook, then itemAdded, then resized, and
            // all of them come after the document attach.
            this.portAdded.Trigger(this, args);
            this.OnPortAdded(args);
            this.itemAdded.Trigger(this, args);
            this.resized.Trigger(this, new ResizeEventArgs(count, this.inputs.count));
        }

        /// <summary>
        /// Takes ordinary nodes out of the graph, with their relations.
        /// </summary>
        public void RemoveInputs(IEnumerable<GraphNode> nodes)
        {
            FSharpList<GraphNode> list = ListModule.OfSeq(nodes);
            if (list.IsEmpty)
            {
                return;
            }
            int count = this.inputs.count;
            // Announces the shrink ahead: with 5 nodes and 2 removed, resizing gets (5, 3).
            this.resizing.Trigger(this, new ResizeEventArgs(count, count - list.Length));
            foreach (GraphNode node in list)
            {
                this.ValidateNode(node);
                // Relations go first, while the nodes still have their parent and document.
                this.RemoveRelations(node);
            }
            LinkChangedArgs args = new LinkChangedArgs(list);
            if (this.focus != null)
            {
                // The nodes leave the document by name before their parent is cleared.
                this.DetachInputs(args);
            }
            foreach (GraphNode node in list)
            {
                // Each node leaves the expanded list, then the main list, and loses its parent
                // (null is None).
                this.outputs.RemoveItem(node);
                this.inputs.RemoveItem(node);
                node.SetParentInternal(null);
            }
            this.portRemoved.Trigger(this, args);
            this.OnPortRemoved(args);
            this.itemRemoved.Trigger(this, args);
            this.resized.Trigger(this, new ResizeEventArgs(count, this.inputs.count));
        }

        /// <summary>
        /// Adds prototypes to the graph.
        /// </summary>
        public void AddDependencies(IEnumerable<GraphNode> nodes)
        {
            // Prototype changes raise no resize or item events, unlike ordinary-node changes.
            FSharpList<GraphNode> list = ListModule.OfSeq(nodes);
            if (list.IsEmpty)
            {
                return;
            }
            foreach (GraphNode node in list)
            {
                this.ValidateGraph(node);
                node.SetParentInternal(FSharpOption<Node>.Some(this));
                // A set prototype flag sends later expand and collapse calls to the
                // expanded-prototype list.
                node.SetPrototypeFlag(true);
                this.dependencies.AddItem(node);
                if (node.IsExpanded())
                {
                    this.dependents.AddItem(node);
                }
            }
            LinkChangedArgs args = new LinkChangedArgs(list);
            if (this.focus != null)
            {
                this.AttachDependencies(args);
            }
            this.slotAdded.Trigger(this, args);
            this.OnSlotAdded(args);
        }

        /// <summary>
        /// Takes prototypes out of the graph, with their relations.
        /// </summary>
        public void RemoveDependencies(IEnumerable<GraphNode> nodes)
        {
            FSharpList<GraphNode> list = ListModule.OfSeq(nodes);
            if (list.IsEmpty)
            {
                return;
            }
            foreach (GraphNode node in list)
            {
                this.ValidateNode(node);
                this.RemoveRelations(node);
            }
            LinkChangedArgs args = new LinkChangedArgs(list);
            if (this.focus != null)
            {
                this.DetachDependencies(args);
            }
            foreach (GraphNode node in list)
            {
                this.dependents.RemoveItem(node);
                this.dependencies.RemoveItem(node);
                node.SetParentInternal(null);
            }
            this.slotRemoved.Trigger(this, args);
            this.OnSlotRemoved(args);
        }

        /// <summary>
        /// Expands nodes of the graph.
        /// </summary>
        public void AddItems(IEnumerable<GraphNode> nodes)
        {
            // There is no empty-input check here, so the events fire even for an empty input.
            // Nodes that are already expanded are left alone but still appear in the event
            // arguments.
            FSharpList<GraphNode> list = ListModule.OfSeq(nodes);
            foreach (GraphNode node in list)
            {
                this.ValidateNode(node);
                // The prototype flag chooses the list: a prototype goes to dependents, an ordinary
                // node to outputs.
                if (!node.IsExpanded())
                {
                    node.SetExpandedFlag(true);
                    (node.IsPrototype() ? this.dependents : this.outputs).AddItem(node);
                }
            }
            LinkChangedArgs args = new LinkChangedArgs(list);
            this.connectionAdded.Trigger(this, args);
            this.OnConnectionAdded(args);
        }

        /// <summary>
        /// Collapses nodes of the graph.
        /// </summary>
        public void RemoveItems(IEnumerable<GraphNode> nodes)
        {
            // As in AddItems, events fire for any input, and nodes already collapsed still appear
            // in the arguments.
            FSharpList<GraphNode> list = ListModule.OfSeq(nodes);
            foreach (GraphNode node in list)
            {
                this.ValidateNode(node);
                if (node.IsExpanded())
                {
                    node.SetExpandedFlag(false);
                    (node.IsPrototype() ? this.dependents : this.outputs).RemoveItem(node);
                }
            }
            LinkChangedArgs args = new LinkChangedArgs(list);
            this.connectionRemoved.Trigger(this, args);
            this.OnConnectionRemoved(args);
        }

        /// <summary>
        /// The relations of a node leaving the graph go with it.
        /// </summary>
        internal void RemoveRelations(GraphNode node)
        {
            // Works on a snapshot because removal changes the node's relation sequence. Each
            // relation is removed through its source's sequence, whichever end the node is.
            foreach (RelationPair relation in new List<RelationPair>(node.Owner()))
            {
                relation.Source.Owner().Remove(relation);
            }
        }

        /// <summary>
        /// The nodes enter the document of the graph under their names, with the document and the
        /// graph as their parents.
        /// </summary>
        internal void AttachInputs(LinkChangedArgs args)
        {
            // The two SetBinding overloads are chosen by option type: the first sets the document
            // parent and the second sets this graph. Each node is added to the document under its
            // current name.
            IDocumentNode document = this.focus.Value;
            foreach (GraphNode node in args.Source())
            {
                node.SetBinding(this.focus);
                node.SetBinding(FSharpOption<INamedItem>.Some(this));
                document.AddChild(node.GetName(), node);
            }
        }

        internal void DetachInputs(LinkChangedArgs args)
        {
            IDocumentNode document = this.focus.Value;
            foreach (GraphNode node in args.Source())
            {
                // The document entry goes first, then both bindings are cleared; the casts on null
                // pick the overloads.
                document.RemoveChild(node.GetName());
                node.SetBinding((FSharpOption<INamedItem>)null);
                node.SetBinding((FSharpOption<IDocumentNode>)null);
            }
        }

        internal void AttachDependencies(LinkChangedArgs args)
        {
            // Prototypes enter and leave the document in the same way as ordinary nodes.
            this.AttachInputs(args);
        }

        internal void DetachDependencies(LinkChangedArgs args)
        {
            this.DetachInputs(args);
        }

        public virtual void OnNodesRegistering(NodeBatch batch)
        {
        }

        /// <summary>
        /// The nodes of the batch join the graph as prototypes.
        /// </summary>
        public void RegisterNodes(NodeBatch batch)
        {
            // A batch joins as prototypes through AddDependencies; neither hook around this method
            // is called from it.
            this.AddDependencies(batch.Nodes());
        }

        public virtual void OnNodesRegistered(NodeBatch batch)
        {
        }

        internal void HandleOpened(EventArgs args)
        {
            // These four handlers forward to the graph's own open, close, changing and changed
            // methods.
            this.OnOpened();
        }

        internal void HandleClosed(EventArgs args)
        {
            this.OnClosed();
        }

        internal void HandleChanging(EventArgs args)
        {
            this.RaiseChanging(args);
        }

        internal void HandleChanged(EventArgs args)
        {
            this.RaiseChanged(args);
        }
    }
}
