using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using App.Bases;
using App.Contracts;
using App.Events;
using App.Model;
using Microsoft.FSharp.Core;
using XmlParsing;
using Xunit;

namespace RenreNex.Tests
{
    /// <summary>
    /// The graph section of the project file: a graph's nodes and relations written as an operation
    /// and read back into the graph of another document.
    /// </summary>
    public class GraphXmlTests
    {
        private static Node GraphIn(DocumentNode document, string key)
        {
            Node graph = new Node(key);
            graph.SetFocus(FSharpOption<IDocumentNode>.Some(document));
            return graph;
        }

        private static string Write(IOperationWriter operation)
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                operation.WriteXml(writer);
            }
            return text.ToString();
        }

        private static IOperationWriter Read(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                return XmlParser.Run(reader, OperationReader.CreateReader());
            }
        }

        private static string[] Relations(Node graph)
        {
            return graph.Network().Relations()
                .Select(r => r.Source.GetName() + " " + r.Kind.GetKey().Tag + " " + r.Kind.Key + " " + r.Kind.GetLabel() + " " + r.Target.GetName())
                .OrderBy(s => s)
                .ToArray();
        }

        [Fact]
        public void GraphNodesAndRelationsAreWrittenAndReadBack()
        {
            DocumentNode saved = new DocumentNode("saved");
            Node graph = GraphIn(saved, "g1");
            SubgraphElement a = new SubgraphElement("a");
            SubgraphElement b = new SubgraphElement("b");
            SubgraphElement c = new SubgraphElement("c");
            graph.Network().AddRange(new GraphNode[] { a, b, c });
            a.MoveBefore(RelationFunctor.NewByKey(RelationType.Composition, "owns"), b);
            b.MoveBefore(RelationFunctor.NewByRange(RelationType.Association, "uses"), c);
            c.MoveAfter(RelationFunctor.NewByName(RelationType.Reference, "names"), a);

            string xml = Write(new GraphSerializer(graph, graph.Network(), graph.Network().Relations()).Create());

            DocumentNode opened = new DocumentNode("opened");
            Node copy = GraphIn(opened, "g1");
            Read(xml).Apply(opened, Marker.Primary);

            Assert.Equal(new[] { "a", "b", "c" }, copy.Network().Select(n => n.GetName()).OrderBy(n => n).ToArray());
            Assert.All(copy.Network(), n => Assert.IsType<SubgraphElement>(n));
            Assert.Equal(Relations(graph), Relations(copy));
            Assert.Same(copy.FindNode("a"), opened.Children()["a"]);
        }

        [Fact]
        public void MalformedRelationGivesItsError()
        {
            DocumentNode saved = new DocumentNode("saved");
            Node graph = GraphIn(saved, "g1");
            SubgraphElement a = new SubgraphElement("a");
            SubgraphElement b = new SubgraphElement("b");
            graph.Network().AddRange(new GraphNode[] { a, b });
            a.MoveBefore(RelationFunctor.NewByRange(RelationType.Association, "uses"), b);
            string xml = Write(new GraphSerializer(graph, graph.Network(), graph.Network().Relations()).Create());

            DocumentNode opened = new DocumentNode("opened");
            GraphIn(opened, "g1");
            Exception card = Assert.ThrowsAny<Exception>(() => Read(xml.Replace("card=\"*:*\"", "card=\"2:*\"")).Apply(opened, Marker.Primary));
            Assert.Contains("Illegal relation card 2:*", card.Message);

            DocumentNode other = new DocumentNode("other");
            GraphIn(other, "g1");
            XmlException kind = Assert.Throws<XmlException>(() => Read(xml.Replace("name=\"SubgraphElement\"", "name=\"Nothing\"")).Apply(other, Marker.Primary));
            Assert.Equal("Not found node Nothing", kind.Message);
        }
    }
}
