using System.Xml;
using App.Bases;
using App.Events;

namespace App.Model
{
    /// <summary>
    /// Writes a graph as a "graph" element: its guid, name, visibility and description as
    /// attributes, then its nodes and its relations.
    /// </summary>
    public static class GraphXml
    {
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
