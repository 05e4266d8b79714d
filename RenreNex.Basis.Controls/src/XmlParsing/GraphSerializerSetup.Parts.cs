/*
 * Glue for reading graphs from XML and loading them into graph nodes, made of small function
 * objects that the parser combinators call. ReadFragment runs a parser over a string of XML, and
 * the builder and binder classes take the nodes and relations that were read and pass them through
 * LoadContents into a graph. The template classes form a chain: TemplateValueReader runs the
 * template's parser, TemplateOpBuilder checks the name and defers to TemplateOpFactory, and
 * TemplateOpFactory builds the operation. The collector classes append to two lists in step, so
 * each position in one list matches the same position in the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using App.Bases;
using App.Contracts;
using App.Events;
using App.Model;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using UnitParser = Microsoft.FSharp.Core.FSharpFunc<System.Xml.XmlReader, App.Contracts.ParseResult<Microsoft.FSharp.Core.Unit>>;
using OperationParser = Microsoft.FSharp.Core.FSharpFunc<System.Xml.XmlReader, App.Contracts.ParseResult<App.Contracts.IOperationWriter>>;
using GraphContents = System.Tuple<System.Collections.Generic.IEnumerable<App.Bases.GraphNode>, System.Collections.Generic.IEnumerable<App.Events.RelationPair>>;
using DanglingRelation = System.Tuple<App.Events.RelationFunctor, Microsoft.FSharp.Core.FSharpOption<App.Bases.GraphNode>, Microsoft.FSharp.Core.FSharpOption<App.Bases.GraphNode>>;

namespace XmlParsing
{
    internal static partial class GraphSerializerSetup
    {
        /// <summary>
        /// Touched by the types whose static state this class sets up, to run its setup first.
        /// </summary>
        internal static int InitStage;

        /// <summary>
        /// Runs the parser over an XML fragment such as an operation writes.
        /// </summary>
        internal static T ReadFragment<T>(string xml, FSharpFunc<XmlReader, ParseResult<T>> parser)
        {
            // Fragment conformance lets the text hold several top-level elements or loose text
            // without one root, and skipping whitespace and comments means the parser sees only
            // elements and their text.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                // A new reader starts before the first node, so without this step the parser would
                // begin on no node at all rather than on the first element.
                reader.MoveToContent();
                // The reader is disposed as soon as Run returns, so the parser must read
                // everything it needs inside this call.
                return XmlParser.Run(reader, parser);
            }
        }

        /// <summary>
        /// Loads the nodes and relations read into the graph, with no ends left dangling.
        /// </summary>
        internal static void LoadContents(Node graph, GraphContents contents)
        {
            // A new empty list is made on each call, so no two loads share the list of dangling
            // relations.
            graph.Network().Load(contents.Item1, contents.Item2, new List<DanglingRelation>());
        }

        /// <summary>
        /// Turns a name into a new SubgraphElement; each call gives a distinct element, even for
        /// the same name.
        /// </summary>
        internal sealed class SubgraphElementFactory : FSharpFunc<string, GraphNode>
        {
            public override GraphNode Invoke(string name)
            {
                return new SubgraphElement(name);
            }

            /// <summary>
            /// The class has no fields, so one shared instance serves every caller.
            /// </summary>
            internal static readonly SubgraphElementFactory Instance = new SubgraphElementFactory();
        }

        /// <summary>
        /// Gives a node's name, for use wherever an F# function from node to name is expected.
        /// </summary>
        internal sealed class NodeNameSelector : FSharpFunc<GraphNode, string>
        {
            public override string Invoke(GraphNode node)
            {
                return node.GetName();
            }

            internal static readonly NodeNameSelector Instance = new NodeNameSelector();
        }

        /// <summary>
        /// A node that a collection takes as it is.
        /// </summary>
        internal sealed class NodeBatchItem : ChangeItem
        {
            public GraphNode node;

            internal NodeBatchItem(GraphNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// The node resolves to itself, and the relation list is left unchanged; the indexer
            /// overwrites an earlier entry for the same node instead of throwing.
            /// </summary>
            public override void Resolve(Dictionary<GraphNode, GraphNode> resolved, List<RelationPair> links)
            {
                resolved[node] = node;
            }
        }

        internal sealed partial class NamePairCollector
        {
            /// <summary>
            /// Takes the name and text of each node of the change.
            /// </summary>
            public override Unit Invoke(LinkChangedArgs args)
            {
                // One name and one text are added per node, so the two lists stay the same length
                // and pair up by position; a node that appears twice is added twice.
                foreach (GraphNode node in args.Source())
                {
                    names.Add(node.GetName());
                    keys.Add(node.GetText());
                }
                // The F# unit value is represented by null.
                return null;
            }
        }

        internal sealed partial class NamePairCollector2
        {
            /// <summary>
            /// Does the same as NamePairCollector: one name and one text per node of the change,
            /// kept in step.
            /// </summary>
            public override Unit Invoke(LinkChangedArgs args)
            {
                foreach (GraphNode node in args.Source())
                {
                    names.Add(node.GetName());
                    keys.Add(node.GetText());
                }
                return null;
            }
        }

        internal sealed partial class PresentableCollector
        {
            /// <summary>
            /// Takes the label of the graph and the name it goes by.
            /// </summary>
            public override Unit Invoke(EventArgs args)
            {
                // The event arguments are not used; the label is paired with the name at the same
                // position in the two lists.
                names.Add(node.GetLabel());
                keys.Add(node.GetName());
                return null;
            }
        }

        internal sealed partial class NodeCollectingVisitor
        {
            /// <summary>
            /// The caller's list is kept by reference, not copied, so the caller sees whatever is
            /// added to it.
            /// </summary>
            internal NodeCollectingVisitor(List<GraphNode> visited)
            {
                this.visited = visited;
            }
        }

        internal sealed partial class GraphNameOpFactory
        {
            public override OperationParser Invoke(string name)
            {
                // The operation pairs the guid held by this object with the name given to the
                // call.
                return XmlDefaults.Default.Return<IOperationWriter>(new GraphNameOperation(guid, name));
            }
        }

        internal sealed partial class RelationTypeVisitor
        {
            /// <summary>
            /// Stores the predicate, the relation type and the collector that the visit needs.
            /// </summary>
            internal RelationTypeVisitor(FSharpFunc<GraphNode, bool> predicate, RelationBaseType type, App.Abstractions.RelationCollector scope)
            {
                this.predicate = predicate;
                this.type = type;
                this.scope = scope;
            }
        }

        internal sealed partial class BatchCollector
        {
            /// <summary>
            /// All four lists are kept by reference and are shared with the caller.
            /// </summary>
            internal BatchCollector(List<GraphNode> nodes, List<RelationPair> relations, List<ChangeItem> pushed, List<ChangeItem> popped)
            {
                this.nodes = nodes;
                this.relations = relations;
                this.pushed = pushed;
                this.popped = popped;
            }
        }

        internal sealed partial class DirectionalVisitor
        {
            /// <summary>
            /// The lists and the listener are kept by reference; the direction is stored with them.
            /// </summary>
            internal DirectionalVisitor(FSharpFunc<GraphNode, bool> predicate, List<GraphNode> visitedNodes, List<RelationPair> visitedRelations, IBatchListener listener, DirectionalBase direction)
            {
                this.predicate = predicate;
                this.visitedNodes = visitedNodes;
                this.visitedRelations = visitedRelations;
                this.listener = listener;
                this.direction = direction;
            }
        }

        internal sealed partial class TemplateValueReader<T0>
        {
            /// <summary>
            /// The value is read from the op element by the template's parser.
            /// </summary>
            public override OperationParser Invoke(string nodeGuid)
            {
                // Bind runs the template's parser first and passes the value it reads to
                // TemplateOpBuilder, which receives the template, the name and the node guid.
                return XmlDefaults.Default.Bind(template.CreateParser(), new TemplateOpBuilder<T0>(template, name, nodeGuid));
            }
        }

        internal sealed partial class TemplateOpBuilder<T0>
        {
            /// <summary>
            /// The name attribute must be the template's own.
            /// </summary>
            public override OperationParser Invoke(T0 value)
            {
                ElementReader reader = XmlDefaults.Default;
                // string.Equals compares ordinally and case-sensitively, and two nulls count as
                // equal.
                if (!string.Equals(template.Name(), name))
                {
                    throw new Exception("Illegal name attribute");
                }
                // The operation is built only when the delayed TemplateOpFactory runs, after the
                // name check has passed.
                return reader.Combine(reader.Zero(), reader.Delay(new TemplateOpFactory<T0>(template, nodeGuid, value)));
            }
        }

        internal sealed partial class TemplateOpFactory<T0>
        {
            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Return<IOperationWriter>(template.Build(name, value));
            }
        }

        internal sealed partial class SettingsBuilder
        {
            /// <summary>
            /// A new graph under the guid, with the name, description and visibility read, holding
            /// the nodes and relations read.
            /// </summary>
            public override FSharpFunc<XmlReader, ParseResult<Node>> Invoke(GraphContents contents)
            {
                // Makes a new graph each time this runs, applies the values read, and loads the
                // nodes and relations only after the settings are in place.
                Node graph = new Node(guid);
                graph.Apply(kind);
                graph.SetTitle(description);
                graph.SetVisible(presentable);
                LoadContents(graph, contents);
                return XmlDefaults.Default.Return<Node>(graph);
            }
        }

        internal sealed partial class ReferenceBinder
        {
            /// <summary>
            /// The graph takes the guid and name read and the nodes and relations read.
            /// </summary>
            public override UnitParser Invoke(GraphContents contents)
            {
                // Unlike SettingsBuilder, this changes a node it already holds and returns a unit
                // result instead of a graph.
                node.SetLabel(msg);
                node.Apply(kind);
                LoadContents(node, contents);
                return XmlDefaults.Default.Zero();
            }
        }

        internal sealed partial class ReferenceBinderAlt
        {
            /// <summary>
            /// The body is the same as in ReferenceBinder.
            /// </summary>
            public override UnitParser Invoke(GraphContents contents)
            {
                node.SetLabel(msg);
                node.Apply(kind);
                LoadContents(node, contents);
                return XmlDefaults.Default.Zero();
            }
        }

        internal sealed partial class ReferenceBinderThird
        {
            /// <summary>
            /// The graph held by the element takes the guid, description, name and visibility read
            /// and the nodes and relations read.
            /// </summary>
            public override UnitParser Invoke(GraphContents contents)
            {
                // The graph is taken from the model each time this runs, not stored when the
                // object is built.
                Node graph = model.GetNode();
                graph.SetLabel(msg);
                graph.SetTitle(kind);
                graph.Apply(hostPortName);
                graph.SetVisible(topmost);
                LoadContents(graph, contents);
                return XmlDefaults.Default.Zero();
            }
        }
    }
}
