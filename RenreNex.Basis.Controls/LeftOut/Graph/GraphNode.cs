using System;
using System.Collections.Generic;
using System.Xml;
using Editing;
using EventHandlers;
using Microsoft.FSharp.Core;
using Nodes;

namespace Graph
{
    /// <summary>
    /// Represents the component that holds the graph.
    /// </summary>
    [Serializable]
    public partial class GraphNode : Component
    {
        /// <summary>
        /// Gets the graph id, creating it on first use.
        /// </summary>
        internal String GetGraphId()
        {
            if (Id == null)
            {
                // The id is a new lowercase GUID created lazily, so later calls return the same
                // value.
                Id = FSharpOption<String>.Some(Guid.NewGuid().ToString().ToLower());
            }
            return Id.Value;
        }

        /// <summary>
        /// Sets the graph id once.
        /// </summary>
        internal void SetGraphId(String value)
        {
            if (Id == null)
            {
                Id = FSharpOption<String>.Some(value);
            }
            else
            {
                // The id can be assigned only once; a second assignment throws even when the value
                // is the same.
                throw new Exception("Cannot update the graph id.");
            }
        }

        /// <summary>
        /// Gets the held graph.
        /// </summary>
        public GraphItemBase GetRoot()
        {
            return GraphVal.Value;
        }

        /// <summary>
        /// Saves the object in the XML writer.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            GraphNode parent = this;
            base.WriteXml(writer);
            // The base data is written first and the held graph after it.
            A.GraphXmlWriter.Write(writer, parent.GetRoot());
        }

        /// <summary>
        /// Gets the XML reader.
        /// </summary>
        public override FSharpFunc<XmlReader, A.Result<Unit>> CreateReader()
        {
            // The graph element reader comes first and is combined with the base reader through
            // the +++ operator.
            return XmlCombiner.op_PlusPlusPlus<Unit>(
                XmlFactory.Element<Unit>(
                    "graph",
                    XmlFunctionsHost.XmlReaderBuilder.Read<Unit>(new XmlNodes.LazyGraphReader(this))),
                base.CreateReader());
        }

        /// <summary>
        /// Copies the properties from the another component.
        /// </summary>
        public override void CopyFrom(Component source)
        {
            GraphNode parent = this;
            base.CopyFrom(source);
            GraphNode q = (GraphNode)source;
            // Copies the source graph's nodes and links into this graph through its parent link,
            // adding to whatever the graph already holds.
            Tuple<IEnumerable<GraphNode2>, IEnumerable<a.EdgeLinker>> items = q.GetRoot().ParentLink.GetItems();
            IEnumerable<a.EdgeLinker> links = items.Item2;
            IEnumerable<GraphNode2> nodes = items.Item1;
            parent.GetRoot().ParentLink.AddItems(nodes, links);
        }

        /// <summary>
        /// Checks the graph of the another component for the pending connection.
        /// </summary>
        public override void VisitTo(Component source, A.EdgeKind kind)
        {
            GraphNode parent = this;
            base.VisitTo(source, kind);
            // Only edge kind tag 1 reaches the nested graphs; other kinds stop after the base
            // call.
            if (kind.Tag != 1)
            {
                return;
            }
            GraphNode q = (GraphNode)source;
            parent.GetRoot().CheckGraph(q.GetRoot());
        }

        /// <summary>
        /// Connects the graph with the graph of the another component.
        /// </summary>
        public override void ApplyTo(Component source, A.EdgeKind kind, A.Direction direction)
        {
            GraphNode parent = this;
            base.ApplyTo(source, kind, direction);
            if (kind.Tag != 1)
            {
                return;
            }
            GraphNode q = (GraphNode)source;
            parent.GetRoot().ConnectWith(q.GetRoot(), direction);
        }
    }
}
