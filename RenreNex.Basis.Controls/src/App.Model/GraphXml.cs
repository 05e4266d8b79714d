using System.Xml;
using App.Contracts;
using App.Bases;
using App.Events;

namespace App.Model
{
    /// <summary>
    /// A graph as a "graph" element: its guid, name, visibility and description as attributes,
    /// then its nodes and its relations.
    /// </summary>
    public static class GraphXml
    {
        /// <summary>
        /// A new graph from the "graph" element the reader is on, with the nodes and relations
        /// written in it. A malformed element throws its error.
        /// </summary>
        public static Node Read(XmlReader reader)
        {
            return global::XmlParsing.XmlParser.Run(reader, GraphReaders.Graph);
        }

        public static void Write(XmlWriter writer, Node graph)
        {
            writer.WriteStartElement("graph");
            writer.WriteAttributeString("guid", graph.GetLabel());
            writer.WriteAttributeString("text", graph.GetName());
            writer.WriteAttributeString("presentable", graph.GetVisible() ? "true" : "false");
            writer.WriteAttributeString("description", graph.GetTitle() ?? string.Empty);
            writer.WriteStartElement("nodes");
            foreach (GraphNode node in graph.Network())
            {
                NodeXmlWriter.Write(writer, node);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("relations");
            foreach (RelationPair relation in graph.Network().Relations())
            {
                RelationWriter.WriteRelation(writer, relation.Source.GetName(), relation.Target.GetName(), relation.Kind);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
