using System;
using System.Xml;
using Editing;
using EventHandlers;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Nodes;

namespace Graph
{
    /// <summary>
    /// Provides a base for nodes that pass their work on to their components.
    /// </summary>
    [Serializable]
    public abstract class CompositeNode : GraphNode2
    {
        /// <summary>
        /// Saves the node and its components in the XML writer.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            // The node is written first and its components follow in array order, and the reader
            // has to follow that same order.
            base.WriteXml(writer);
            foreach (Component component in Components)
            {
                component.WriteXml(writer);
            }
        }

        /// <summary>
        /// Gets the XML reader of the node and its components.
        /// </summary>
        public override FSharpFunc<XmlReader, A.Result<Unit>> CreateReader()
        {
            FSharpFunc<XmlReader, A.Result<Unit>> reader = base.CreateReader();
            FSharpFunc<XmlReader, A.Result<Unit>>[] readers =
                Array.ConvertAll(Components, component => component.CreateReader());
            // FoldBack combines the component readers from the last to the first, ending with the
            // node's own reader, so reading follows the order used when writing.
            return ArrayModule.FoldBack<FSharpFunc<XmlReader, A.Result<Unit>>, FSharpFunc<XmlReader, A.Result<Unit>>>(
                XmlNodes.ItemCache.Instance, readers, reader);
        }

        /// <summary>
        /// Refreshes the node and its components.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            foreach (Component component in Components)
            {
                component.Refresh();
            }
        }

        /// <summary>
        /// Copies the components from the added node.
        /// </summary>
        public override void OnNodeAdded(GraphNode2 node)
        {
            base.OnNodeAdded(node);
            // The cast throws if the other node is not composite. Zip pairs components by
            // position, so both nodes need the same component layout.
            foreach (Tuple<Component, Component> pair in ArrayModule.Zip(Components, ((CompositeNode)node).Components))
            {
                pair.Item1.CopyFrom(pair.Item2);
            }
        }

        /// <summary>
        /// Passes the connection on to the components.
        /// </summary>
        public override void OnConnected(GraphNode2 node, A.EdgeKind kind, A.Direction direction)
        {
            base.OnConnected(node, kind, direction);
            foreach (Tuple<Component, Component> pair in ArrayModule.Zip(Components, ((CompositeNode)node).Components))
            {
                pair.Item1.ApplyTo(pair.Item2, kind, direction);
            }
        }

        /// <summary>
        /// Passes the pending connection on to the components.
        /// </summary>
        public override void OnConnecting(GraphNode2 node, A.EdgeKind kind)
        {
            base.OnConnecting(node, kind);
            foreach (Tuple<Component, Component> pair in ArrayModule.Zip(Components, ((CompositeNode)node).Components))
            {
                pair.Item1.VisitTo(pair.Item2, kind);
            }
        }

        /// <summary>
        /// Gets whether the node and all its components can be connected to the other node.
        /// </summary>
        public override Boolean CanConnect(GraphNode2 node)
        {
            if (base.CanConnect(node))
            {
                // Connecting is allowed only when the base check passes and every positional pair
                // of components also allows it.
                return ArrayModule.ForAll<Tuple<Component, Component>>(
                    XmlNodes.AllPairsPredicate.Instance,
                    ArrayModule.Zip(Components, ((CompositeNode)node).Components));
            }
            return false;
        }

        /// <summary>
        /// Initializes the node and its components.
        /// </summary>
        public override void Initialize()
        {
            // The base node is initialized before its components, and released before them as
            // well.
            base.Initialize();
            foreach (Component component in Components)
            {
                component.Initialize();
            }
        }

        /// <summary>
        /// Releases the node and its components.
        /// </summary>
        public override void Release()
        {
            base.Release();
            foreach (Component component in Components)
            {
                component.Release();
            }
        }
    }
}
