/*
 * Round-trip tests for graph and shape persistence: graphs, their nodes and relations, and shape
 * changes are written to XML, read back through the operation reader or a node's own reader
 * function, and compared with the originals. The helpers Write, Read, WriteNode and ReadNode carry
 * every round trip. The writers emit a string without an XML declaration, so tests can corrupt it
 * with plain string replacements and check the error that follows. Operations read back are
 * applied to a second document, whose graph is created beforehand under the saved graph's key.
 * Further tests cover undo and redo of patch steps, a shape's Changed event, and the event order
 * of Connect and ChangeBroadcaster.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using App.Bases;
using App.Contracts;
using App.Events;
using App.Model;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Shapes;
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
        /// <summary>
        /// Builds a graph under the given key and focuses it on the document. Operations applied to
        /// that document later are expected to land in this graph, so a saved graph and its copy
        /// share a key.
        /// </summary>
        private static Node GraphIn(DocumentNode document, string key)
        {
            Node graph = new Node(key);
            graph.SetFocus(FSharpOption<IDocumentNode>.Some(document));
            return graph;
        }

        /// <summary>
        /// Serializes an operation to a string. The using block must end before ToString, because
        /// disposing the writer flushes its buffered output into the StringBuilder.
        /// </summary>
        private static string Write(IOperationWriter operation)
        {
            StringBuilder text = new StringBuilder();
            // Omitting the declaration keeps the string down to the operation's markup, so tests
            // can edit attributes with string.Replace.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                operation.WriteXml(writer);
            }
            return text.ToString();
        }

        /// <summary>
        /// Parses one operation from a string. Errors in the markup can surface here, before Apply
        /// is ever called.
        /// </summary>
        private static IOperationWriter Read(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // Moves the reader onto the root element, past any leading whitespace, so the
                // parser starts on the operation itself.
                reader.MoveToContent();
                return XmlParser.Run(reader, OperationReader.CreateReader());
            }
        }

        /// <summary>
        /// Turns each relation into one text line: source name, the tag and key of the relation
        /// kind, its label, and the target name. The lines are sorted so that two graphs compare
        /// equal whatever order their relations are enumerated in.
        /// </summary>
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
            // The nodes must be in the network before any relation between them is made.
            graph.Network().AddRange(new GraphNode[] { a, b, c });
            // The three relations use three different functor forms and relation types, and the
            // third uses MoveAfter, so the round trip covers each form.
            a.MoveBefore(RelationFunctor.NewByKey(RelationType.Composition, "owns"), b);
            b.MoveBefore(RelationFunctor.NewByRange(RelationType.Association, "uses"), c);
            c.MoveAfter(RelationFunctor.NewByName(RelationType.Reference, "names"), a);

            // The serializer is given the graph, its network and its relations, and Create yields
            // the operation that Write turns into XML.
            string xml = Write(new GraphSerializer(graph, graph.Network(), graph.Network().Relations()).Create());

            DocumentNode opened = new DocumentNode("opened");
            // The copy starts empty under the same key g1; all its content comes from applying the
            // read operation to the opened document.
            Node copy = GraphIn(opened, "g1");
            Read(xml).Apply(opened, Marker.Primary);

            Assert.Equal(new[] { "a", "b", "c" }, copy.Network().Select(n => n.GetName()).OrderBy(n => n).ToArray());
            // Node types must survive the round trip, not only the names.
            Assert.All(copy.Network(), n => Assert.IsType<SubgraphElement>(n));
            Assert.Equal(Relations(graph), Relations(copy));
            // Reading registers each node as a child of the opened document, and the graph holds
            // that very instance, not a second copy.
            Assert.Same(copy.FindNode("a"), opened.Children()["a"]);
        }

        [Fact]
        public void GraphElementIsWrittenAndReadIntoANewGraph()
        {
            DocumentNode saved = new DocumentNode("saved");
            Node graph = GraphIn(saved, "g2");
            // Per the assertions below, Apply sets the graph's name, while GetLabel still returns
            // the key g2.
            graph.Apply("Plant");
            graph.SetTitle("Two tanks");
            SubgraphElement a = new SubgraphElement("a");
            SubgraphElement b = new SubgraphElement("b");
            graph.Network().AddRange(new GraphNode[] { a, b });
            a.MoveBefore(RelationFunctor.NewByKey(RelationType.Aggregation, "holds"), b);

            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                // Unlike the operation path, GraphXml writes and reads the whole graph element,
                // and Read builds a new Node with no target document.
                GraphXml.Write(writer, graph);
            }
            Node copy;
            using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                reader.MoveToContent();
                copy = GraphXml.Read(reader);
            }

            Assert.Equal("g2", copy.GetLabel());
            Assert.Equal("Plant", copy.GetName());
            Assert.Equal("Two tanks", copy.GetTitle());
            Assert.Equal(new[] { "a", "b" }, copy.Network().Select(n => n.GetName()).OrderBy(n => n).ToArray());
            Assert.Equal(Relations(graph), Relations(copy));
        }

        [Fact]
        public void MalformedRelationGivesItsError()
        {
            DocumentNode saved = new DocumentNode("saved");
            Node graph = GraphIn(saved, "g1");
            SubgraphElement a = new SubgraphElement("a");
            SubgraphElement b = new SubgraphElement("b");
            graph.Network().AddRange(new GraphNode[] { a, b });
            // An association made by range; the test relies on its written XML carrying
            // card="*:*".
            a.MoveBefore(RelationFunctor.NewByRange(RelationType.Association, "uses"), b);
            string xml = Write(new GraphSerializer(graph, graph.Network(), graph.Network().Relations()).Create());

            DocumentNode opened = new DocumentNode("opened");
            GraphIn(opened, "g1");
            // Both the edited card and the unknown node name below must stop the load with their
            // own messages. The lambda covers both Read and Apply, so either may throw.
            Exception card = Assert.ThrowsAny<Exception>(() => Read(xml.Replace("card=\"*:*\"", "card=\"2:*\"")).Apply(opened, Marker.Primary));
            Assert.Contains("Illegal relation card 2:*", card.Message);

            // A fresh document is used, so the second failure does not depend on anything the
            // first attempt left behind.
            DocumentNode other = new DocumentNode("other");
            GraphIn(other, "g1");
            // Renaming the node type makes the lookup of the node kind fail, and the test expects
            // an XmlException with this exact message.
            XmlException kind = Assert.Throws<XmlException>(() => Read(xml.Replace("name=\"SubgraphElement\"", "name=\"Nothing\"")).Apply(other, Marker.Primary));
            Assert.Equal("Not found node Nothing", kind.Message);
        }

        /// <summary>
        /// A node made of a named item and a shape, the way a diagram node is built.
        /// </summary>
        private sealed class ShapeNode : CompositeGraphElement
        {
            public readonly NamedItem Label;
            public readonly ShapeElement Shape;

            public ShapeNode(string key) : base(key)
            {
                // Both parts are created with this node as their owner.
                Label = new NamedItem(this);
                Shape = new ShapeElement(this);
            }

            /// <summary>
            /// Builds a new array on each read; the order is label first, then shape.
            /// </summary>
            public override GraphNode[] Elements
            {
                get { return new GraphNode[] { Label, Shape }; }
            }
        }

        /// <summary>
        /// Wraps the node's output in a node element, so the string has a single root that
        /// XmlReader can parse.
        /// </summary>
        private static string WriteNode(GraphNode node)
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("node");
                node.WriteXml(writer);
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        /// <summary>
        /// Reads into an existing node through its own reader function. The target must already
        /// have the same parts as the node that was written.
        /// </summary>
        private static void ReadNode(GraphNode node, string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                XmlParser.Run(reader, node.ReaderFunction());
            }
        }

        [Fact]
        public void ShapeNodeIsWrittenAndReadBack()
        {
            ShapeNode node = new ShapeNode("n1");
            node.Label.SetName("Pump");
            node.Shape.SetBounds(new Box(10.0, 20.0, 100.0, 50.0));
            node.Shape.SetValue(3);
            node.Shape.SetKind(ShapeKind.Ellipse);
            node.Shape.SetStroke(FSharpOption<Brush>.Some(new Brush(1.0, 0.0, 0.0, 1.0)));
            node.Shape.SetStrokeWidth(2.5);
            // A dash pattern of 4 on and 2 off, given as an F# list inside an option.
            node.Shape.SetStrokeDash(FSharpOption<FSharpList<double>>.Some(ListModule.OfArray(new[] { 4.0, 2.0 })));
            node.Shape.SetFill(FSharpOption<Brush>.Some(new Brush(0.0, 0.0, 1.0, 0.5)));

            string xml = WriteNode(node);
            // A fresh node with the same key; every value checked below must come from the XML.
            ShapeNode copy = new ShapeNode("n1");
            ReadNode(copy, xml);

            Assert.Equal("Pump", copy.Label.Name());
            Assert.Equal(new Box(10.0, 20.0, 100.0, 50.0), copy.Shape.GetBox());
            Assert.Equal(3, copy.Shape.Value());
            Assert.Equal(ShapeKind.Ellipse, copy.Shape.Kind());
            Assert.Equal(node.Shape.Stroke(), copy.Shape.Stroke());
            Assert.Equal(2.5, copy.Shape.StrokeWidth());
            Assert.Equal(new[] { 4.0, 2.0 }, copy.Shape.StrokeDash().Value.ToArray());
            Assert.Equal(node.Shape.Fill(), copy.Shape.Fill());
            // Refreshed, the shape takes its bounds from its outer area: the outline of width 2.5
            // grows the box by half of it on each side.
            copy.Refresh();
            // Traced: x 10 − 1.25 = 8.75, y 20 − 1.25 = 18.75, width 100 + 2.5 = 102.5, height 50
            // + 2.5 = 52.5. GetBox above still returns the stored box.
            Assert.Equal(new Box(8.75, 18.75, 102.5, 52.5), copy.Shape.Bounds());
        }

        [Fact]
        public void ShapeChangesAreReplayedFromTheirOperationsAndUndone()
        {
            ShapeNode node = new ShapeNode("n1");
            DocumentNode document = new DocumentNode("d");
            // The node must be a child of the document so the applied operations can find it by
            // its key n1.
            document.AddChild("n1", node);

            // The change carries both the old and the new value; applying it sets the new one,
            // 2.5.
            string width = Write(new StrokeWidthChange(node, 1.0, 2.5).Create());
            Read(width).Apply(document, Marker.Primary);
            Assert.Equal(2.5, node.Shape.StrokeWidth());

            string name = Write(new NameChange(node, "", "Valve").Create());
            Read(name).Apply(document, Marker.Primary);
            Assert.Equal("Valve", node.Label.Name());

            string bounds = Write(new BoundsChange(node, node.Shape.GetBox(), new Box(5.0, 6.0, 30.0, 40.0)).Create());
            Read(bounds).Apply(document, Marker.Primary);
            Assert.Equal(new Box(5.0, 6.0, 30.0, 40.0), node.Shape.GetBox());

            // CreateFor builds the patch step straight from the change, with no XML involved.
            // Execute sets the new value and Undo puts back the old one.
            IPatchStep step = new StrokeWidthChange(node, 2.5, 4.0).CreateFor(document);
            step.Execute(Marker.Primary, ElementMode.Positive);
            Assert.Equal(4.0, node.Shape.StrokeWidth());
            step.Undo(Marker.Primary, ElementMode.Positive);
            Assert.Equal(2.5, node.Shape.StrokeWidth());

            IPatchStep rename = new NameChange(node, "Valve", "Tank").CreateFor(document);
            rename.Execute(Marker.Primary, ElementMode.Positive);
            Assert.Equal("Tank", node.Label.Name());
            rename.Undo(Marker.Primary, ElementMode.Positive);
            Assert.Equal("Valve", node.Label.Name());
        }

        [Fact]
        public void SettingTheDashPatternOrTheFillRaisesTheGeneralChangedEvent()
        {
            ShapeNode node = new ShapeNode("n1");
            int changed = 0;
            // Counts each raise of the shape's Changed event.
            node.Shape.Changed().AddHandler(new EventHandler((s, e) => changed++));
            node.Shape.SetStrokeDash(FSharpOption<FSharpList<double>>.Some(ListModule.OfArray(new[] { 4.0, 2.0 })));
            Assert.Equal(1, changed);
            node.Shape.SetFill(FSharpOption<Brush>.Some(new Brush(0.0, 0.0, 1.0, 0.5)));
            Assert.Equal(2, changed);
        }

        [Fact]
        public void MalformedShapeOperationGivesItsError()
        {
            ShapeNode node = new ShapeNode("n1");
            string width = Write(new StrokeWidthChange(node, 1.0, 2.5).Create());
            // A non-numeric width fails while parsing, so Read alone throws.
            Assert.ThrowsAny<FormatException>(() => Read(width.Replace(">2.5<", ">wide<")));

            string kind = Write(new ShapeKindChange(node, ShapeKind.Rectangle, ShapeKind.Ellipse).Create());
            // The kind is written as EllipseShape; an unknown shape name is rejected at read time
            // with this message.
            Exception illegal = Assert.ThrowsAny<Exception>(() => Read(kind.Replace("EllipseShape", "Hexagon")));
            Assert.Equal("Illegal shape Hexagon", illegal.Message);
        }

        [Fact]
        public void ConnectDeactivatesTheOldSelectionAndActivatesTheNew()
        {
            Node graph = new Node("g1");
            Node other = new Node("g2");
            List<string> seen = new List<string>();
            // Each handler records whether a selection exists at the moment it runs.
            graph.Deactivated().AddHandler(new EventHandler((s, e) => seen.Add("deactivated " + (graph.GetSelection() == null ? "none" : "binding"))));
            graph.Activated().AddHandler(new EventHandler((s, e) => seen.Add("activated " + (graph.GetSelection() == null ? "none" : "binding"))));

            graph.Connect(other);

            // Deactivated must run before the new selection is set, and Activated after it.
            Assert.Equal(new[] { "deactivated none", "activated binding" }, seen);
        }

        [Fact]
        public void RelationStepsRedoAndUndoTheirOperation()
        {
            DocumentNode document = new DocumentNode("d");
            Node graph = GraphIn(document, "g1");
            SubgraphElement a = new SubgraphElement("a");
            SubgraphElement b = new SubgraphElement("b");
            graph.Network().AddRange(new GraphNode[] { a, b });
            a.MoveBefore(RelationFunctor.NewByKey(RelationType.Composition, "owns"), b);
            // Single asserts that the graph holds exactly one relation, a owns b.
            RelationPair pair = graph.Network().Relations().Single();

            // The step is built from this one pair. Execute removes it and Undo restores it.
            IPatchStep remove = new OperationFactory(RelationOp.Remove, pair, true, false).CreateFor(document);
            remove.Execute(Marker.Primary, ElementMode.Positive);
            Assert.Empty(graph.Network().Relations());
            remove.Undo(Marker.Primary, ElementMode.Positive);
            Assert.Single(graph.Network().Relations());

            IPatchStep add = new OperationFactory(RelationOp.Add, pair, true, false).CreateFor(document);
            // Undoing an Add step removes its relation even though the step never ran, because the
            // relation is already in the graph.
            add.Undo(Marker.Primary, ElementMode.Positive);
            Assert.Empty(graph.Network().Relations());
            add.Execute(Marker.Primary, ElementMode.Positive);
            Assert.Single(graph.Network().Relations());
        }

        /// <summary>
        /// A stub parent that accepts everything and only logs each Raise, so the order of calls
        /// can be checked.
        /// </summary>
        private sealed class CountingParent : global::App.Recording.BroadcasterBase
        {
            private readonly List<string> log;

            public CountingParent(List<string> log)
            {
                this.log = log;
            }

            /// <summary>
            /// For an F# option, null stands for None, so this parent has no parent of its own.
            /// </summary>
            public override FSharpOption<ParentNode> ParentOption => null;
            public override bool Accepts(Marker d) => true;
            public override bool IsReady => true;
            public override void Begin(Marker d) { }
            public override void Finish(Marker d) { }
            public override void Raise(IOperationSource d) { log.Add("raised"); }
        }

        [Fact]
        public void BroadcasterRaisesChangingBeforeAndChangedAfterTheParent()
        {
            List<string> log = new List<string>();
            ChangeBroadcaster broadcaster = new ChangeBroadcaster(new CountingParent(log));
            broadcaster.Changing.AddHandler(new global::App.Recording.ChangeHandler((s, e) => log.Add("changing")));
            broadcaster.Changed.AddHandler(new global::App.Recording.ChangeHandler((s, e) => log.Add("changed")));

            // Expected order: Changing fires first, then the parent receives the source, and
            // Changed fires last.
            broadcaster.Raise(new AppendSource("Edit", false));

            Assert.Equal(new[] { "changing", "raised", "changed" }, log);
        }
    }
}
