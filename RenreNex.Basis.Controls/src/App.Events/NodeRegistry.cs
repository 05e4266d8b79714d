using System;
using System.Collections.Generic;
using System.Xml;
using App.Bases;
using App.Contracts;
using Microsoft.FSharp.Core;
using XmlParsing;

namespace App.Events
{
    /// <summary>
    /// A kind of node that the reader can make: under its name in the registry it makes a node of
    /// its type for a key, and reads the node's element into it.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class NodeContainer
    {
        internal readonly string name;

        internal readonly Type type;

        internal readonly FSharpFunc<string, GraphNode> create;

        public NodeContainer(string name, Type type, FSharpFunc<string, GraphNode> create)
        {
            this.name = name;
            this.type = type;
            this.create = create;
        }

        public string Name()
        {
            return this.name;
        }

        public Type NodeType()
        {
            return this.type;
        }

        /// <summary>
        /// A new node of the kind, named by the key.
        /// </summary>
        public GraphNode GetNode(string key)
        {
            return this.create.Invoke(key);
        }

        /// <summary>
        /// Reads a node element written with its guid: the node keeps the guid as its name.
        /// </summary>
        public FSharpFunc<XmlReader, ParseResult<GraphNode>> GetReader()
        {
            return XmlDefaults.Default.Delay<GraphNode>(new GraphSerializerSetup.GuidIdReader(this));
        }

        /// <summary>
        /// Reads a node element of the older format with an id: the node gets a new name and keeps
        /// the id as its text.
        /// </summary>
        public FSharpFunc<XmlReader, ParseResult<GraphNode>> GetCopyReader()
        {
            return XmlDefaults.Default.Delay<GraphNode>(new GraphSerializerSetup.IdReader(this));
        }
    }

    /// <summary>
    /// The kinds of node that can be read, by name.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public static class NodeRegistry
    {
        internal static readonly Dictionary<string, NodeContainer> nodes = new Dictionary<string, NodeContainer>();

        static NodeRegistry()
        {
            GraphSerializerSetup.InitStage = 0;
        }

        public static IDictionary<string, NodeContainer> Nodes()
        {
            return nodes;
        }

        public static void Register(NodeContainer container)
        {
            nodes[container.Name()] = container;
        }

        /// <summary>
        /// The name of the kind registered for the node's type; a node of a kind not registered
        /// cannot be written.
        /// </summary>
        public static string NameOf(GraphNode node)
        {
            Type type = node.GetType();
            foreach (NodeContainer container in nodes.Values)
            {
                if (container.NodeType() == type)
                {
                    return container.Name();
                }
            }
            throw new InvalidOperationException("No node kind is registered for " + type.Name);
        }
    }

    /// <summary>
    /// Writes a node as a "node" element naming its kind and guid, around the node's content.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public static class NodeXmlWriter
    {
        public static void Write(XmlWriter writer, GraphNode node)
        {
            writer.WriteStartElement("node");
            writer.WriteAttributeString("name", NodeRegistry.NameOf(node));
            writer.WriteAttributeString("guid", node.GetName());
            node.WriteXml(writer);
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Reads a "node" element into a new node of the kind it names.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public static class NodeReaders
    {
        /// <summary>
        /// A node written with its guid.
        /// </summary>
        public static FSharpFunc<XmlReader, ParseResult<GraphNode>> ReadNode()
        {
            return XmlParser.Element<GraphNode>("node", XmlDefaults.Default.Delay<GraphNode>(GraphSerializerSetup.NodeNameReaderAlt.Instance));
        }

        /// <summary>
        /// A node of the older format, with an id.
        /// </summary>
        public static FSharpFunc<XmlReader, ParseResult<GraphNode>> ReadNodeAlt()
        {
            return XmlParser.Element<GraphNode>("node", XmlDefaults.Default.Delay<GraphNode>(GraphSerializerSetup.NodeNameLookupAlt.Instance));
        }
    }
}
