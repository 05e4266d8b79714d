/*
 * Sets up how graphs, relations and graph operations are read from XML and written back, and holds
 * the small function objects that do that work. The static constructor wires readers into shared
 * registries: graph readers, the two relation reader caches, operation kinds with their names and
 * readers, and the node, rule and shape registries. Each reader is a chain of closures. Every step
 * binds one attribute or element through XmlDefaults.Default.Bind and passes what it read to the
 * next step, and the last step returns an operation or fills dictionaries and lists owned by the
 * caller. The rest are event handlers that forward changes to nodes, filters and actions over
 * RelationPair values, node visitors, and a hand-written sequence over a graph's relations.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

using App.Bases;
using App.Contracts;
using App.Events;
using App.Model;

using UnitParser = Microsoft.FSharp.Core.FSharpFunc<System.Xml.XmlReader, App.Contracts.ParseResult<Microsoft.FSharp.Core.Unit>>;
using OperationParser = Microsoft.FSharp.Core.FSharpFunc<System.Xml.XmlReader, App.Contracts.ParseResult<App.Contracts.IOperationWriter>>;
using RelationParser = Microsoft.FSharp.Core.FSharpFunc<System.Xml.XmlReader, App.Contracts.ParseResult<System.Tuple<string, string, App.Events.RelationFunctor>>>;
using RelationEntry = System.Tuple<string, string, App.Events.RelationFunctor>;
using DanglingRelation = System.Tuple<App.Events.RelationFunctor, Microsoft.FSharp.Core.FSharpOption<App.Bases.GraphNode>, Microsoft.FSharp.Core.FSharpOption<App.Bases.GraphNode>>;
using GraphContents = System.Tuple<System.Collections.Generic.IEnumerable<App.Bases.GraphNode>, System.Collections.Generic.IEnumerable<App.Events.RelationPair>>;

namespace XmlParsing
{
    internal static partial class GraphSerializerSetup
    {
        /// <summary>
        /// Runs once, before GraphSerializerSetup is first used, and writes only to static members
        /// of other types, so none of these registrations exist until this type has initialized.
        /// Order matters where a later line reads a field set earlier. For example, the
        /// ElementTable.Register calls read the Reader fields assigned above them and would
        /// register null if they came first.
        /// </summary>
        static GraphSerializerSetup()
        {
            // Delay makes each reader built on use and not when the type initializes, so readers
            // that refer to one another can be assigned in any order here.
            GraphReaders.NodesAndRelations = XmlDefaults.Default.Delay(NodesAndRelationsReader.Instance);
            // This is the reader that TextReaderAlt binds to. The alternate chain starts at
            // GuidTextWriter, which makes its own guid, so the content under it is read with this
            // reader and not with NodesAndRelations.
            GraphReaders.NodesAndRelationsAlt = XmlDefaults.Default.Delay(NodesAndRelationsReaderAlt.Instance);
            // A graph element's content is read through GuidReader, which expects a guid
            // attribute.
            GraphReaders.Graph = XmlParser.Element("graph", XmlDefaults.Default.Delay(GuidReader.Instance));

            // Kinds whose KindName and Reader are set below are identified by those names when
            // operations are read.

            RawGraphOperation.KindName = "NodeInnerRangeLoaded";
            // NodeInnerRangeOpReader.Name returns this KindName, and InnerRangeOpBuilder compares
            // it with the op element's name attribute. Changing the string therefore changes both
            // the name the reader reports and the only name attribute an op of this kind is
            // accepted with.
            RawGraphOperation.Reader = new NodeInnerRangeOpReader();
            // NodeListOperation pairs with NodeInnerRangeOpReader2. NodeListOpBuilder rejects any
            // op whose name attribute differs from this string, and it compares ordinally and
            // case-sensitively.
            NodeListOperation.KindName = "NodeInnerRangeOp";
            // The reader is stored on the operation type itself, and ElementTable.Register below
            // reads it from there, so this assignment must stay above the registrations.
            NodeListOperation.Reader = new NodeInnerRangeOpReader2();
            // FilteredNodeOperation pairs with NodeOuterRangeReader. OuterRangeOpBuilder accepts
            // an op only when its name attribute equals this KindName exactly.
            FilteredNodeOperation.KindName = "NodeOuterRangeRemoved";
            // Assigned before the registrations below, so the object registered is this instance.
            FilteredNodeOperation.Reader = new NodeOuterRangeReader();
            // RawDescriptionOperation pairs with NodeOuterGraphReader. OuterGraphOpBuilder checks
            // the name attribute against this value after the inner XML has been read.
            RawDescriptionOperation.KindName = "NodeOuterGraphAdded";
            // Like the other kind readers, this one returns RawDescriptionOperation.KindName from
            // Name() when it is called, not a copy taken at construction.
            RawDescriptionOperation.Reader = new NodeOuterGraphReader();
            // The graph name, description and presentable readers return fixed kind names from
            // their own Name method, so no KindName is assigned for them.
            GraphNameOperation.Reader = new GraphNameChangedReader();
            // Parses graph-description elements: the guid attribute first, then the element text,
            // ending in a GraphDescriptionOperation.
            GraphDescriptionOperation.Reader = new GraphDescriptionChangedReader();
            // Parses graph-presentable elements. The element text becomes a bool, and only the
            // exact text "true" gives true.
            GraphPresentable.Reader = new GraphPresentableChangedReader();

            // Specifier map
            RelationReaders.labelMap = MapModule.OfList(
                FSharpList<Tuple<string, string>>.Cons(
                    new Tuple<string, string>("RenreNex.SFM.AuxWithName", "RenreNex.SFM.AuxiliaryWithName"),
                    FSharpList<Tuple<string, string>>.Empty));

            // Alternatives are tried in order by element name. Each name fixes the relation
            // scheme, and an unknown name fails every branch.
            RelationReaders.relationReaderCache =
                XmlCombinators.op_PlusPlusPlus(
                    XmlCombinators.op_PlusPlusPlus(
                        XmlCombinators.op_PlusPlusPlus(
                            XmlCombinators.op_PlusPlusPlus(
                                XmlParser.Element("composite", RelationReaders.BuildRelationReader(RelationType.Composition)),
                                XmlParser.Element("aggregate", RelationReaders.BuildRelationReader(RelationType.Aggregation))),
                            XmlParser.Element("additive", RelationReaders.BuildRelationReader(RelationType.Additive))),
                        XmlParser.Element("associate", RelationReaders.BuildRelationReader(RelationType.Association))),
                    XmlParser.Element("reference", RelationReaders.BuildRelationReader(RelationType.Reference)));

            // Same five schemes as GuidRelations, but the readers take source-id and target-id
            // attributes where the other takes source-guid and target-guid.
            RelationReaders.composedReaderCache =
                XmlCombinators.op_PlusPlusPlus(
                    XmlCombinators.op_PlusPlusPlus(
                        XmlCombinators.op_PlusPlusPlus(
                            XmlCombinators.op_PlusPlusPlus(
                                XmlParser.Element("composite", RelationReaders.BuildComposedReader(RelationType.Composition)),
                                XmlParser.Element("aggregate", RelationReaders.BuildComposedReader(RelationType.Aggregation))),
                            XmlParser.Element("additive", RelationReaders.BuildComposedReader(RelationType.Additive))),
                        XmlParser.Element("associate", RelationReaders.BuildComposedReader(RelationType.Association))),
                    XmlParser.Element("reference", RelationReaders.BuildComposedReader(RelationType.Reference)));

            // RelationOpReader.Name returns this value, and RelationOpBuilder rejects an op whose
            // name attribute differs from it. That check runs only after the flags and the
            // relation have been read.
            OperationPresentable.KindName = "RelationOp";
            // Set here so that the ElementTable registration of OperationPresentable.Reader
            // further down finds this instance.
            OperationPresentable.Reader = new RelationOpReader();

            // Each initState is written with Volatile.Write after all the KindName and Reader
            // stores above. Volatile.Write keeps those earlier stores from moving after it, so a
            // thread that reads an initState with a volatile read also sees the names and readers.
            // The values differ per type and are used as they stand.
            global::System.Threading.Volatile.Write(ref RawGraphOperation.initState, 3);
            global::System.Threading.Volatile.Write(ref NodeListOperation.initState, 4);
            global::System.Threading.Volatile.Write(ref FilteredNodeOperation.initState, 3);
            global::System.Threading.Volatile.Write(ref RawDescriptionOperation.initState, 2);
            global::System.Threading.Volatile.Write(ref GraphNameOperation.initState, 3);
            global::System.Threading.Volatile.Write(ref GraphDescriptionOperation.initState, 3);
            // Eight readers are registered. Six belong to the types that got an initState above.
            // The other two are GraphPresentable's and OperationPresentable's, whose types get no
            // initState write here.
            ElementTable.Register(RawGraphOperation.Reader);
            ElementTable.Register(NodeListOperation.Reader);
            ElementTable.Register(FilteredNodeOperation.Reader);
            ElementTable.Register(RawDescriptionOperation.Reader);
            ElementTable.Register(GraphNameOperation.Reader);
            ElementTable.Register(GraphDescriptionOperation.Reader);
            ElementTable.Register(GraphPresentable.Reader);
            ElementTable.Register(OperationPresentable.Reader);

            // The kinds of node that graphs are read with.
            NodeRegistry.Register(new NodeContainer("SubgraphElement", typeof(SubgraphElement), SubgraphElementFactory.Instance));

            // The operations on the shapes and names of nodes are read by the readers that the
            // change registry registers when it initializes.
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ChangeRegistry).TypeHandle);

            // Each list holds one entry. Adding a relation type or direction means consing it
            // here.
            RelationRegistry.registeredRules = FSharpList<RelationBaseType>.Cons(new RelationFormatter(), FSharpList<RelationBaseType>.Empty);
            // Both assignments replace the registry lists outright, so after this runs
            // RelationFormatter and RuleWriterAlt are the only entries, whatever the lists held
            // before.
            ShapeRegistry.Items = FSharpList<DirectionalBase>.Cons(new RuleWriterAlt(), FSharpList<DirectionalBase>.Empty);
        }

        /// <summary>
        /// Event callback that pairs a Node with the RelationOp it was built for and, on each
        /// ItemChangedArgs, passes both to Node.RouteNode. The captured change is fixed at
        /// construction, so routing a different RelationOp means building a new handler.
        /// </summary>
        internal sealed class EdgeAddHandler : FSharpFunc<ItemChangedArgs, Unit>
        {
            public Node node;
            public RelationOp change;

            internal EdgeAddHandler(Node node, RelationOp change)
            {
                this.node = node;
                this.change = change;
            }

            public override Unit Invoke(ItemChangedArgs args)
            {
                // Forwards the change it was built with, not one taken from the event arguments.
                node.RouteNode(change, args);
                // F# compiles the unit value as null, so returning null is the unit result these
                // FSharpFunc callbacks are required to give.
                return null;
            }
        }

        /// <summary>
        /// Same body as EdgeAddHandler. RouteNode gets the captured RelationOp together with the
        /// event arguments, so add and remove differ only in the RelationOp each instance holds.
        /// </summary>
        internal sealed class EdgeRemoveHandler : FSharpFunc<ItemChangedArgs, Unit>
        {
            public Node node;
            public RelationOp change;

            internal EdgeRemoveHandler(Node node, RelationOp change)
            {
                this.node = node;
                this.change = change;
            }

            public override Unit Invoke(ItemChangedArgs args)
            {
                node.RouteNode(change, args);
                return null;
            }
        }

        /// <summary>
        /// Link-event counterpart of EdgeAddHandler. It passes its captured NodeRangeOp and the
        /// LinkChangedArgs to Node.RouteLink and does nothing else.
        /// </summary>
        internal sealed class NodeAddHandler : FSharpFunc<LinkChangedArgs, Unit>
        {
            public Node node;
            public NodeRangeOp change;

            internal NodeAddHandler(Node node, NodeRangeOp change)
            {
                this.node = node;
                this.change = change;
            }

            public override Unit Invoke(LinkChangedArgs args)
            {
                node.RouteLink(change, args);
                return null;
            }
        }

        /// <summary>
        /// Identical in body to NodeAddHandler. Only the NodeRangeOp chosen at construction decides
        /// what RouteLink does with the event.
        /// </summary>
        internal sealed class NodeRemoveHandler : FSharpFunc<LinkChangedArgs, Unit>
        {
            public Node node;
            public NodeRangeOp change;

            internal NodeRemoveHandler(Node node, NodeRangeOp change)
            {
                this.node = node;
                this.change = change;
            }

            public override Unit Invoke(LinkChangedArgs args)
            {
                node.RouteLink(change, args);
                return null;
            }
        }

        /// <summary>
        /// Another RouteLink forwarder. The node and the NodeRangeOp are captured once and reused
        /// for every event this instance receives.
        /// </summary>
        internal sealed class NodeAttachHandler : FSharpFunc<LinkChangedArgs, Unit>
        {
            public Node node;
            public NodeRangeOp change;

            internal NodeAttachHandler(Node node, NodeRangeOp change)
            {
                this.node = node;
                this.change = change;
            }

            public override Unit Invoke(LinkChangedArgs args)
            {
                node.RouteLink(change, args);
                return null;
            }
        }

        /// <summary>
        /// Forwards the event with its captured NodeRangeOp, like the other link handlers.
        /// Detaching differs from attaching only by that stored value.
        /// </summary>
        internal sealed class NodeDetachHandler : FSharpFunc<LinkChangedArgs, Unit>
        {
            public Node node;
            public NodeRangeOp change;

            internal NodeDetachHandler(Node node, NodeRangeOp change)
            {
                this.node = node;
                this.change = change;
            }

            public override Unit Invoke(LinkChangedArgs args)
            {
                node.RouteLink(change, args);
                return null;
            }
        }

        /// <summary>
        /// Same forwarding as the other link handlers. The node decides through RouteLink how the
        /// captured NodeRangeOp applies to the event.
        /// </summary>
        internal sealed class NodeMoveHandler : FSharpFunc<LinkChangedArgs, Unit>
        {
            public Node node;
            public NodeRangeOp change;

            internal NodeMoveHandler(Node node, NodeRangeOp change)
            {
                this.node = node;
                this.change = change;
            }

            public override Unit Invoke(LinkChangedArgs args)
            {
                node.RouteLink(change, args);
                return null;
            }
        }

        /// <summary>
        /// Same forwarding again. A rename reaches the node through RouteLink with the captured
        /// NodeRangeOp and the event arguments, unchanged.
        /// </summary>
        internal sealed class NodeRenameHandler : FSharpFunc<LinkChangedArgs, Unit>
        {
            public Node node;
            public NodeRangeOp change;

            internal NodeRenameHandler(Node node, NodeRangeOp change)
            {
                this.node = node;
                this.change = change;
            }

            public override Unit Invoke(LinkChangedArgs args)
            {
                node.RouteLink(change, args);
                return null;
            }
        }

        /// <summary>
        /// Captures only the node, since BindConnection takes everything else it needs from the
        /// LinkChangedArgs it receives.
        /// </summary>
        internal sealed class FinishEdgeHandler : FSharpFunc<LinkChangedArgs, Unit>
        {
            public Node node;

            internal FinishEdgeHandler(Node node)
            {
                this.node = node;
            }

            public override Unit Invoke(LinkChangedArgs args)
            {
                // Binds the connection when the link finishes. FinishNodeHandler undoes this with
                // UnbindConnection.
                node.BindConnection(args);
                return null;
            }
        }

        /// <summary>
        /// Counterpart of FinishEdgeHandler. UnbindConnection receives the same kind of
        /// LinkChangedArgs, so a matching pair of events binds a connection and then releases it.
        /// </summary>
        internal sealed class FinishNodeHandler : FSharpFunc<LinkChangedArgs, Unit>
        {
            public Node node;

            internal FinishNodeHandler(Node node)
            {
                this.node = node;
            }

            public override Unit Invoke(LinkChangedArgs args)
            {
                node.UnbindConnection(args);
                return null;
            }
        }

        /// <summary>
        /// Reads the node's focus when the event fires, not when the handler is built, so it
        /// follows whatever document is focused at that moment.
        /// </summary>
        internal sealed class ContextChangedHandler : FSharpFunc<EventArgs, Unit>
        {
            public Node node;

            internal ContextChangedHandler(Node node)
            {
                this.node = node;
            }

            /// <summary>
            /// Registers the node under its key in the focused document, first as an attribute and
            /// then as a child. It throws when no focus is set, since otherwise there is no
            /// document to attach to.
            /// </summary>
            public override Unit Invoke(EventArgs args)
            {
                // Self must hold a value here, since Self.Value is read directly before the focus
                // is asked for.
                FSharpOption<IDocumentNode> focus = node.Self.Value.GetFocus();
                // F# represents None as null, so this null test is the None check on the focus
                // option.
                if (focus == null)
                {
                    throw new Exception("Unset context");
                }
                IDocumentNode document = focus.Value;
                // The attribute and the child share node.Key as their key, so ContextClosedHandler
                // can remove both with that one key.
                document.AddAttribute(node.Key, node.Self.Value);
                document.AddChild(node.Key, node.Self.Value);
                return null;
            }
        }

        /// <summary>
        /// Looks the focus up again when it fires. If the focus changed between the two events, the
        /// removal works on the document focused now, not the one the node was added to.
        /// </summary>
        internal sealed class ContextClosedHandler : FSharpFunc<EventArgs, Unit>
        {
            public Node node;

            internal ContextClosedHandler(Node node)
            {
                this.node = node;
            }

            /// <summary>
            /// Undoes ContextChangedHandler in reverse order: child first, then attribute.
            /// </summary>
            public override Unit Invoke(EventArgs args)
            {
                FSharpOption<IDocumentNode> focus = node.Self.Value.GetFocus();
                if (focus == null)
                {
                    throw new Exception("Unset context");
                }
                IDocumentNode document = focus.Value;
                document.RemoveChild(node.Key);
                document.RemoveAttribute(node.Key);
                return null;
            }
        }

        /// <summary>
        /// Delayed step that reads one node and passes it to a NodeRegistrar built over the
        /// caller's nodes dictionary. The dictionary is shared by reference, so RelationReader sees
        /// what the registrar records.
        /// </summary>
        internal sealed class NodesReader : FSharpFunc<Unit, UnitParser>
        {
            public Dictionary<string, GraphNode> nodes;

            internal NodesReader(Dictionary<string, GraphNode> nodes)
            {
                this.nodes = nodes;
            }

            public override UnitParser Invoke(Unit unit)
            {
                // ReadNode is called on every Invoke, so each delayed evaluation works with a
                // parser obtained at that moment.
                return XmlDefaults.Default.Bind(NodeReaders.ReadNode(), new NodeRegistrar(nodes));
            }
        }

        /// <summary>
        /// Turns one parsed (source, target, kind) tuple into a RelationPair by looking both ends
        /// up in the shared nodes dictionary and appending the pair to the shared relations list.
        /// </summary>
        internal sealed class RelationReader : FSharpFunc<RelationEntry, UnitParser>
        {
            public Dictionary<string, GraphNode> nodes;
            public List<RelationPair> relations;

            internal RelationReader(Dictionary<string, GraphNode> nodes, List<RelationPair> relations)
            {
                this.nodes = nodes;
                this.relations = relations;
            }

            /// <summary>
            /// Both guids must already be in nodes. A relation naming an unread node throws
            /// KeyNotFoundException, so the nodes section must be read before the relations.
            /// </summary>
            public override UnitParser Invoke(RelationEntry relation)
            {
                // Item1 is the source and Item2 the target, the order in which RelationCardParser
                // and RelationCardIdParser build the tuple.
                string targetGuid = relation.Item2;
                string sourceGuid = relation.Item1;
                RelationFunctor kind = relation.Item3;
                relations.Add(new RelationPair(kind, nodes[sourceGuid], nodes[targetGuid]));
                // Zero gives the Unit-typed result. The relation is kept through the side effect
                // on relations, not through the parse result.
                return XmlDefaults.Default.Zero();
            }
        }

        /// <summary>
        /// Binds the reader from RelationReaders.GetRelationReader to RelationReader. Both use the
        /// nodes and relations of the surrounding load, so the relations land next to the nodes
        /// read by NodesReader.
        /// </summary>
        internal sealed class RelationsReader : FSharpFunc<Unit, UnitParser>
        {
            public Dictionary<string, GraphNode> nodes;
            public List<RelationPair> relations;

            internal RelationsReader(Dictionary<string, GraphNode> nodes, List<RelationPair> relations)
            {
                this.nodes = nodes;
                this.relations = relations;
            }

            public override UnitParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(RelationReaders.GetRelationReader(), new RelationReader(nodes, relations));
            }
        }

        /// <summary>
        /// Alternate-format counterpart of NodesReader. It reads with ReadNodeAlt and registers
        /// through NodeRegistrarAlt into the same kind of shared nodes dictionary.
        /// </summary>
        internal sealed class NodeRelationsReader : FSharpFunc<Unit, UnitParser>
        {
            public Dictionary<string, GraphNode> nodes;

            internal NodeRelationsReader(Dictionary<string, GraphNode> nodes)
            {
                this.nodes = nodes;
            }

            public override UnitParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(NodeReaders.ReadNodeAlt(), new NodeRegistrarAlt(nodes));
            }
        }

        /// <summary>
        /// Same work as RelationReader, for the tuples that GraphRelationsReader obtains from
        /// GetComposedReader. Item1 and Item2 are used directly as keys into nodes.
        /// </summary>
        internal sealed class RelationTupleReader : FSharpFunc<RelationEntry, UnitParser>
        {
            public Dictionary<string, GraphNode> nodes;
            public List<RelationPair> relations;

            internal RelationTupleReader(Dictionary<string, GraphNode> nodes, List<RelationPair> relations)
            {
                this.nodes = nodes;
                this.relations = relations;
            }

            /// <summary>
            /// Same rule for the id format: both ids must already be read.
            /// </summary>
            public override UnitParser Invoke(RelationEntry relation)
            {
                string targetId = relation.Item2;
                string sourceId = relation.Item1;
                RelationFunctor kind = relation.Item3;
                relations.Add(new RelationPair(kind, nodes[sourceId], nodes[targetId]));
                return XmlDefaults.Default.Zero();
            }
        }

        /// <summary>
        /// Pairs RelationReaders.GetComposedReader with RelationTupleReader, just as
        /// RelationsReader pairs GetRelationReader with RelationReader.
        /// </summary>
        internal sealed class GraphRelationsReader : FSharpFunc<Unit, UnitParser>
        {
            public Dictionary<string, GraphNode> nodes;
            public List<RelationPair> relations;

            internal GraphRelationsReader(Dictionary<string, GraphNode> nodes, List<RelationPair> relations)
            {
                this.nodes = nodes;
                this.relations = relations;
            }

            public override UnitParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(RelationReaders.GetComposedReader(), new RelationTupleReader(nodes, relations));
            }
        }

        /// <summary>
        /// Second step of the guid-format graph read. It receives the guid attribute value and
        /// reads the text attribute next, carrying the node and the guid forward in a TextReader2.
        /// </summary>
        internal sealed class GuidReader2 : FSharpFunc<string, UnitParser>
        {
            public Node node;

            internal GuidReader2(Node node)
            {
                this.node = node;
            }

            public override UnitParser Invoke(string guid)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("text"), new TextReader2(node, guid));
            }
        }

        /// <summary>
        /// Last step before the content. With guid and name known, it reads NodesAndRelations and
        /// passes the result to ReferenceBinder together with node, guid and name.
        /// </summary>
        internal sealed class TextReader2 : FSharpFunc<string, UnitParser>
        {
            public Node node;
            public string guid;

            internal TextReader2(Node node, string guid)
            {
                this.node = node;
                this.guid = guid;
            }

            public override UnitParser Invoke(string text)
            {
                // An empty or missing text attribute falls back to the default name "Module".
                string name = string.IsNullOrEmpty(text) ? "Module" : text;
                // Example: text "" with guid g gives ReferenceBinder(node, g, "Module"), and text
                // "Core" gives ReferenceBinder(node, g, "Core").
                return XmlDefaults.Default.Bind(GraphReaders.NodesAndRelations, new ReferenceBinder(node, guid, name));
            }
        }

        /// <summary>
        /// Entry of the guid-format chain GuidAttributeReader, GuidReader2, TextReader2,
        /// ReferenceBinder. Each step receives one value and builds the next step with everything
        /// read so far.
        /// </summary>
        internal sealed class GuidAttributeReader : FSharpFunc<Unit, UnitParser>
        {
            public Node node;

            internal GuidAttributeReader(Node node)
            {
                this.node = node;
            }

            public override UnitParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("guid"), new GuidReader2(node));
            }
        }

        /// <summary>
        /// Entry of the alternate chain. It makes the guid itself, reads the text attribute and
        /// continues in TextReaderAlt.
        /// </summary>
        internal sealed class GuidTextWriter : FSharpFunc<Unit, UnitParser>
        {
            public Node node;

            internal GuidTextWriter(Node node)
            {
                this.node = node;
            }

            public override UnitParser Invoke(Unit unit)
            {
                // The alternate format carries no guid attribute, so a new lowercase guid is made
                // for each element read. Reading the same file twice gives different guids.
                string guid = Guid.NewGuid().ToString().ToLower();
                // The guid is made before the text attribute is read, so one is made even when
                // reading that attribute then fails.
                return XmlDefaults.Default.Bind(XmlParser.Attribute("text"), new TextReaderAlt(node, guid));
            }
        }

        /// <summary>
        /// Mirror of TextReader2 that uses NodesAndRelationsAlt and ReferenceBinderAlt, with the
        /// same fallback name "Module" when text is null or empty.
        /// </summary>
        internal sealed class TextReaderAlt : FSharpFunc<string, UnitParser>
        {
            public Node node;
            public string guid;

            internal TextReaderAlt(Node node, string guid)
            {
                this.node = node;
                this.guid = guid;
            }

            public override UnitParser Invoke(string text)
            {
                string name = string.IsNullOrEmpty(text) ? "Module" : text;
                return XmlDefaults.Default.Bind(GraphReaders.NodesAndRelationsAlt, new ReferenceBinderAlt(node, guid, name));
            }
        }

        /// <summary>
        /// Writes one relation from the GetName values of its source and target, in that order,
        /// together with the relation's kind, through RelationWriter.
        /// </summary>
        internal sealed class RelationWriteAction : FSharpFunc<RelationPair, Unit>
        {
            public XmlWriter writer;

            internal RelationWriteAction(XmlWriter writer)
            {
                this.writer = writer;
            }

            public override Unit Invoke(RelationPair relation)
            {
                RelationWriter.WriteRelation(writer, relation.Source.GetName(), relation.Target.GetName(), relation.Kind);
                return null;
            }
        }

        /// <summary>
        /// Hand-built sequence over the relations of every node in a graph. A relation is produced
        /// while walking the node that is its source. It keeps two enumerators at once, one over
        /// the graph's nodes and one over the current node's Owner() relations, and SequenceState
        /// records which of them are open so that GenerateNext can resume and Close can dispose
        /// them.
        /// </summary>
        internal sealed class RelatedNodesSequence : GeneratedSequenceBase<RelationPair>
        {
            /// <summary>
            /// graph is kept so that GetFreshEnumerator can start another walk over the same graph.
            /// </summary>
            public Graph graph;
            public GraphNode currentNode;
            public IEnumerator<GraphNode> nodeEnumerator;
            public IEnumerator<RelationPair> CurrentRelationEnumerator;
            public int SequenceState;
            /// <summary>
            /// Holds the relation that LastGenerated returns after GenerateNext returns 1. Finish,
            /// Close and state 4 set it to null.
            /// </summary>
            public RelationPair LastRelatedNode;

            public RelatedNodesSequence(Graph graph, GraphNode currentNode, IEnumerator<GraphNode> nodeEnumerator,
                IEnumerator<RelationPair> relationEnumerator, int state, RelationPair lastRelatedNode)
            {
                this.graph = graph;
                this.currentNode = currentNode;
                this.nodeEnumerator = nodeEnumerator;
                CurrentRelationEnumerator = relationEnumerator;
                SequenceState = state;
                LastRelatedNode = lastRelatedNode;
            }

            /// <summary>
            /// Steps the relation sequence. State 0 starts a fresh walk over the graph's nodes, 1
            /// means between nodes, 2 means a node's relation enumerator was opened but not yet
            /// advanced, 3 means a relation was just yielded and the walk resumes in that
            /// enumerator, and 4 means finished. Returns 1 when a relation is placed in
            /// LastRelatedNode and 0 when the sequence is done.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<RelationPair> next)
            {
                // Tells the loop below whether to resume the current relation enumerator before
                // advancing the node enumerator.
                bool inRelations;
                switch (SequenceState)
                {
                    // Entering GenerateNext in state 1 ends the walk through Finish, which
                    // disposes the node enumerator and returns 0.
                    case 1:
                        return Finish();
                    // State 2 is only seen if the caller re-enters after the relation enumerator
                    // was opened but before it yielded. The enumerator is closed and the walk
                    // moves on to the next node.
                    case 2:
                        CloseRelations();
                        inRelations = false;
                        break;
                    // Resume inside the current node's relations just after the last yielded one,
                    // without calling the node enumerator again.
                    case 3:
                        inRelations = true;
                        break;
                    // A finished sequence keeps returning 0 without touching any enumerator.
                    case 4:
                        LastRelatedNode = null;
                        return 0;
                    default:
                        // First call only: the node enumerator is opened here and state 1 is set
                        // before any relation enumerator exists, so Close can dispose the right
                        // enumerators if it is called partway.
                        IEnumerable<GraphNode> nodes = graph;
                        nodeEnumerator = nodes.GetEnumerator();
                        SequenceState = 1;
                        inRelations = false;
                        break;
                }

                // Each pass either yields one relation of the current node or moves on to the next
                // node, and the loop is left only by returning. Example: nodes A and B, with
                // A.Owner() = [A->B] and B.Owner() = [A->B]. A->B is yielded while the walk is on
                // A and skipped on B, because its source is not B.
                while (true)
                {
                    if (inRelations)
                    {
                        while (CurrentRelationEnumerator.MoveNext())
                        {
                            RelationPair relation = CurrentRelationEnumerator.Current;
                            // A node's Owner() can list relations where that node is not the
                            // source. Only relations whose source is the current node are yielded,
                            // so a relation is not produced once for each of its two ends.
                            if (Equals(relation.Source, currentNode))
                            {
                                SequenceState = 3;
                                LastRelatedNode = relation;
                                return 1;
                            }
                        }
                        // The relations of this node are used up. The enumerator is disposed and
                        // the node cleared before the outer enumerator advances.
                        CloseRelations();
                    }

                    // When no node is left, Finish moves to state 4 and the sequence reports its
                    // end with 0.
                    if (!nodeEnumerator.MoveNext())
                    {
                        return Finish();
                    }

                    // currentNode must be set before the inner loop runs, because the source test
                    // compares each relation with it.
                    currentNode = nodeEnumerator.Current;
                    IEnumerable<RelationPair> relations = currentNode.Owner();
                    CurrentRelationEnumerator = relations.GetEnumerator();
                    // State 2 is recorded before the inner loop runs, so an exception thrown by
                    // MoveNext still leaves a state that tells Close to dispose this relation
                    // enumerator.
                    SequenceState = 2;
                    inRelations = true;
                }
            }

            /// <summary>
            /// Disposes and drops the current relation enumerator and returns to state 1. The node
            /// enumerator stays open.
            /// </summary>
            private void CloseRelations()
            {
                // State 1 is set before Dispose. If Dispose throws, Close then sees state 1 and
                // disposes only the node enumerator.
                SequenceState = 1;
                CurrentRelationEnumerator?.Dispose();
                CurrentRelationEnumerator = null;
                currentNode = null;
            }

            /// <summary>
            /// Terminal state: disposes the node enumerator and clears the last value. Later calls
            /// to GenerateNext return 0 at once through case 1 or case 4.
            /// </summary>
            private int Finish()
            {
                // State 4 is set first, so a throw from the node enumerator's Dispose still leaves
                // the sequence finished.
                SequenceState = 4;
                nodeEnumerator?.Dispose();
                nodeEnumerator = null;
                LastRelatedNode = null;
                return 0;
            }

            /// <summary>
            /// Tears down in reverse order of opening: the relation enumerator first, then the node
            /// enumerator. The loop keeps going until state 4 even if a Dispose throws. Only the
            /// last exception caught is rethrown after every enumerator has been given its chance.
            /// </summary>
            public override void Close()
            {
                // Holds the most recent exception caught. An earlier one is overwritten if a later
                // pass also throws.
                Exception error = null;
                while (SequenceState != 4)
                {
                    try
                    {
                        // States 2 and 3 both hold an open relation enumerator. The state drops to
                        // 1 before disposing, so a throw here does not cause a second dispose on
                        // the next pass.
                        if (SequenceState != 0 && SequenceState != 1)
                        {
                            SequenceState = 1;
                            CurrentRelationEnumerator?.Dispose();
                        }
                        // Also reached straight from state 1, when no relation enumerator is open.
                        // State 0 opened nothing and skips both branches.
                        if (SequenceState == 1)
                        {
                            SequenceState = 4;
                            nodeEnumerator?.Dispose();
                        }
                        // Ends the loop even from state 0, where neither enumerator was opened.
                        SequenceState = 4;
                        LastRelatedNode = null;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            /// <summary>
            /// A sequence that was never started (0) or is already finished (4) holds no
            /// enumerators, so it needs no Close.
            /// </summary>
            public override bool CheckClose
            {
                get { return SequenceState != 0 && SequenceState != 4; }
            }

            public override RelationPair LastGenerated
            {
                // Meaningful only right after GenerateNext returned 1. Otherwise it is null.
                get { return LastRelatedNode; }
            }

            /// <summary>
            /// Each fresh enumerator starts at state 0 over the same graph, so the sequence can be
            /// walked more than once on its own.
            /// </summary>
            public override IEnumerator<RelationPair> GetFreshEnumerator()
            {
                return new RelatedNodesSequence(graph, null, null, null, 0, null);
            }
        }

        internal sealed partial class NamePairCollector : FSharpFunc<LinkChangedArgs, Unit>
        {
            /// <summary>
            /// names and keys are references to the caller's lists, not copies, so the caller sees
            /// every item added to them.
            /// </summary>
            public List<string> names;
            public List<string> keys;

            internal NamePairCollector(List<string> names, List<string> keys)
            {
                this.names = names;
                this.keys = keys;
            }
        }

        internal sealed partial class NamePairCollector2 : FSharpFunc<LinkChangedArgs, Unit>
        {
            /// <summary>
            /// Holds the same two caller-owned lists as NamePairCollector. Whatever is added
            /// reaches the caller's lists directly.
            /// </summary>
            public List<string> names;
            public List<string> keys;

            internal NamePairCollector2(List<string> names, List<string> keys)
            {
                this.names = names;
                this.keys = keys;
            }
        }

        internal sealed partial class PresentableCollector : FSharpFunc<EventArgs, Unit>
        {
            /// <summary>
            /// Keeps the node as well as the two lists it shares with its creator.
            /// </summary>
            public Node node;
            public List<string> names;
            public List<string> keys;

            internal PresentableCollector(Node node, List<string> names, List<string> keys)
            {
                this.node = node;
                this.names = names;
                this.keys = keys;
            }
        }

        /// <summary>
        /// Dispose does nothing, so an instance can be returned wherever an IDisposable is required
        /// and there is nothing to release.
        /// </summary>
        internal sealed class NoOpDisposable : IDisposable
        {
            void IDisposable.Dispose()
            {
            }
        }

        /// <summary>
        /// sets is typed as object and passed on unchanged to UnionComparer, which alone decides
        /// what it holds and how it is tested.
        /// </summary>
        internal sealed class NotInUnionSetsFilter : FSharpFunc<RelationPair, bool>
        {
            public object sets;

            internal NotInUnionSetsFilter(object sets)
            {
                this.sets = sets;
            }

            public override bool Invoke(RelationPair relation)
            {
                // Negated form of UnionSetsFilter. Each pair of filters splits a relation list
                // into the relations kept and the relations removed.
                return !UnionComparer.NotInUnionSets(sets, relation);
            }
        }

        /// <summary>
        /// Captures the graph, so every relation passed in is removed from that one graph through
        /// UnionComparer.RemoveWithEvent.
        /// </summary>
        internal sealed class RelationRemover : FSharpFunc<RelationPair, Unit>
        {
            public Graph graph;

            internal RelationRemover(Graph graph)
            {
                this.graph = graph;
            }

            public override Unit Invoke(RelationPair relation)
            {
                // Removal goes through UnionComparer with an event. RelationSignalRemover raises a
                // signal in its place.
                UnionComparer.RemoveWithEvent(graph, relation);
                return null;
            }
        }

        /// <summary>
        /// Passes a relation when UnionComparer.NotInUnionSets is true. NotInUnionSetsFilter
        /// returns the opposite for the same sets, so each relation passes exactly one of the two.
        /// </summary>
        internal sealed class UnionSetsFilter : FSharpFunc<RelationPair, bool>
        {
            public object sets;

            internal UnionSetsFilter(object sets)
            {
                this.sets = sets;
            }

            public override bool Invoke(RelationPair relation)
            {
                return UnionComparer.NotInUnionSets(sets, relation);
            }
        }

        /// <summary>
        /// Stateless, so the single shared Instance serves every caller. The relation is removed
        /// from the owner of its source end.
        /// </summary>
        internal sealed class EdgeDeleteAction3 : FSharpFunc<RelationPair, Unit>
        {
            public override Unit Invoke(RelationPair relation)
            {
                // Removes the relation from the owner of its source end.
                relation.Source.Owner().DeleteRelation(relation);
                return null;
            }

            internal static readonly EdgeDeleteAction3 Instance = new EdgeDeleteAction3();
        }

        internal sealed partial class NodeCollectingVisitor : INodeVisitor
        {
            /// <summary>
            /// visited must be set before the visitor is used, since VisitNode appends to it
            /// without a null check.
            /// </summary>
            public List<GraphNode> visited;

            /// <summary>
            /// Records every node reached and raises its visited event. Returning true lets the
            /// walk go on through all nodes and relations.
            /// </summary>
            bool INodeVisitor.VisitNode(GraphNode node)
            {
                // Duplicates are not checked, so a node reached twice is added twice.
                visited.Add(node);
                node.RaiseVisitedInternal(EventArgs.Empty);
                return true;
            }

            /// <summary>
            /// Relations are not recorded. Returning true lets the walk follow every relation.
            /// </summary>
            bool INodeVisitor.VisitRelation(GraphNode node, RelationPair relation)
            {
                return true;
            }
        }

        /// <summary>
        /// Wraps UnionComparer.IsSetOrEmpty with a fixed node so it can be passed as a relation
        /// predicate.
        /// </summary>
        internal sealed class SetOrEmptyFilter : FSharpFunc<RelationPair, bool>
        {
            public GraphNode node;

            internal SetOrEmptyFilter(GraphNode node)
            {
                this.node = node;
            }

            public override bool Invoke(RelationPair relation)
            {
                return UnionComparer.IsSetOrEmpty(node, relation);
            }
        }

        /// <summary>
        /// Combines the shared sets with a fixed node. The test itself is in
        /// UnionComparer.IsMemberOrAbsent.
        /// </summary>
        internal sealed class MemberOrAbsentFilter : FSharpFunc<RelationPair, bool>
        {
            public object sets;
            public GraphNode node;

            internal MemberOrAbsentFilter(object sets, GraphNode node)
            {
                this.sets = sets;
                this.node = node;
            }

            public override bool Invoke(RelationPair relation)
            {
                return UnionComparer.IsMemberOrAbsent(sets, node, relation);
            }
        }

        /// <summary>
        /// Passes relations for which UnionComparer.NotInEitherSet holds. NotEitherSetFilter is its
        /// exact negation over the same sets.
        /// </summary>
        internal sealed class EitherSetFilter : FSharpFunc<RelationPair, bool>
        {
            public object sets;

            internal EitherSetFilter(object sets)
            {
                this.sets = sets;
            }

            public override bool Invoke(RelationPair relation)
            {
                return UnionComparer.NotInEitherSet(sets, relation);
            }
        }

        /// <summary>
        /// Asks the owner of the relation's source end to check it, just as the delete actions ask
        /// the same owner to delete it.
        /// </summary>
        internal sealed class EdgeCheckAction3 : FSharpFunc<RelationPair, Unit>
        {
            public override Unit Invoke(RelationPair relation)
            {
                relation.Source.Owner().CheckRelation(relation);
                return null;
            }

            internal static readonly EdgeCheckAction3 Instance = new EdgeCheckAction3();
        }

        /// <summary>
        /// Negation of EitherSetFilter over the same sets, so the two filters split a relation list
        /// into two parts with no overlap.
        /// </summary>
        internal sealed class NotEitherSetFilter : FSharpFunc<RelationPair, bool>
        {
            public object sets;

            internal NotEitherSetFilter(object sets)
            {
                this.sets = sets;
            }

            public override bool Invoke(RelationPair relation)
            {
                return !UnionComparer.NotInEitherSet(sets, relation);
            }
        }

        /// <summary>
        /// Counterpart of RelationRemover that goes through UnionComparer.RemoveWithSignal for the
        /// captured graph.
        /// </summary>
        internal sealed class RelationSignalRemover : FSharpFunc<RelationPair, Unit>
        {
            public Graph graph;

            internal RelationSignalRemover(Graph graph)
            {
                this.graph = graph;
            }

            public override Unit Invoke(RelationPair relation)
            {
                UnionComparer.RemoveWithSignal(graph, relation);
                return null;
            }
        }

        internal sealed class RelationMatcher : FSharpFunc<RelationPair, bool>
        {
            /// <summary>
            /// exists and lookup receive the same name, and lookup is called only for a name that
            /// exists accepted.
            /// </summary>
            public FSharpFunc<string, bool> exists;
            public FSharpFunc<string, GraphNode> lookup;
            public GraphNode replacement;
            public GraphNode original;

            internal RelationMatcher(FSharpFunc<string, bool> exists, FSharpFunc<string, GraphNode> lookup, GraphNode replacement, GraphNode original)
            {
                this.exists = exists;
                this.lookup = lookup;
                this.replacement = replacement;
                this.original = original;
            }

            /// <summary>
            /// Takes a relation touching original and rebuilds it with original swapped for
            /// replacement and the other end swapped for its mapped counterpart, looked up by name.
            /// The result is kept only when an equivalent exists under that name and the rebuilt
            /// pair is valid. A self-relation maps both ends to replacement.
            /// </summary>
            public override bool Invoke(RelationPair relation)
            {
                // If original is the source, the far end is the target. In every other case,
                // including relations that do not touch original, the source is taken as the far
                // end.
                GraphNode other = Equals(original, relation.Source) ? relation.Target : relation.Source;
                // Example: node O is being replaced and the relation is O->X, with X named "x".
                // other is X. If exists("x") is true, the source becomes replacement and the
                // target becomes lookup("x"). For X->O the source is lookup("x") and the target is
                // replacement.
                if (exists.Invoke(other.GetName()))
                {
                    GraphNode mapped = lookup.Invoke(other.GetName());
                    GraphNode source = Equals(original, relation.Source) ? replacement : mapped;
                    GraphNode target = Equals(original, relation.Target) ? replacement : mapped;
                    // IsValid gives the final answer, so a pair whose ends were both found can
                    // still be rejected.
                    return new RelationPair(relation.Kind, source, target).IsValid();
                }
                // A far end with no counterpart under its name drops the relation.
                return false;
            }
        }

        internal sealed class NodeExistsMatcher : FSharpFunc<string, bool>
        {
            public Graph graph;
            public IDocumentNode document;

            internal NodeExistsMatcher(Graph graph, IDocumentNode document)
            {
                this.graph = graph;
                this.document = document;
            }

            /// <summary>
            /// A key counts only when a child exists under it and that child passes the graph's tag
            /// match. The cast assumes every such child is a GraphNode.
            /// </summary>
            public override bool Invoke(string key)
            {
                if (document.Children().ContainsKey(key))
                {
                    return graph.MatchesTag((GraphNode)document.Children()[key]);
                }
                return false;
            }
        }

        /// <summary>
        /// Checks a key against the nodes dictionary only, without the tag test that
        /// NodeExistsMatcher applies to document children.
        /// </summary>
        internal sealed class NodeKeyMatcher : FSharpFunc<string, bool>
        {
            public Dictionary<string, GraphNode> nodes;

            internal NodeKeyMatcher(Dictionary<string, GraphNode> nodes)
            {
                this.nodes = nodes;
            }

            public override bool Invoke(string key)
            {
                return nodes.ContainsKey(key);
            }
        }

        /// <summary>
        /// Negation of BothSetsFilter for the same sets. A relation passes exactly one of the two.
        /// </summary>
        internal sealed class NotBothSetsFilter : FSharpFunc<RelationPair, bool>
        {
            public object sets;

            internal NotBothSetsFilter(object sets)
            {
                this.sets = sets;
            }

            public override bool Invoke(RelationPair relation)
            {
                return !UnionComparer.NotInBothSets(sets, relation);
            }
        }

        /// <summary>
        /// Same body as EdgeDeleteAction2 and EdgeDeleteAction3: the relation is removed from the
        /// owner of its source end.
        /// </summary>
        internal sealed class EdgeDeleteAction : FSharpFunc<RelationPair, Unit>
        {
            public override Unit Invoke(RelationPair relation)
            {
                relation.Source.Owner().DeleteRelation(relation);
                return null;
            }

            internal static readonly EdgeDeleteAction Instance = new EdgeDeleteAction();
        }

        /// <summary>
        /// Passes relations for which UnionComparer.NotInBothSets holds.
        /// </summary>
        internal sealed class BothSetsFilter : FSharpFunc<RelationPair, bool>
        {
            public object sets;

            internal BothSetsFilter(object sets)
            {
                this.sets = sets;
            }

            public override bool Invoke(RelationPair relation)
            {
                return UnionComparer.NotInBothSets(sets, relation);
            }
        }

        /// <summary>
        /// Stateless shared instance, like the other delete actions.
        /// </summary>
        internal sealed class EdgeDeleteAction2 : FSharpFunc<RelationPair, Unit>
        {
            public override Unit Invoke(RelationPair relation)
            {
                relation.Source.Owner().DeleteRelation(relation);
                return null;
            }

            internal static readonly EdgeDeleteAction2 Instance = new EdgeDeleteAction2();
        }

        /// <summary>
        /// Like MemberOrAbsentFilter with the same sets and node, but tests with
        /// UnionComparer.IsOwnerOrAbsent.
        /// </summary>
        internal sealed class OwnerOrAbsentFilter : FSharpFunc<RelationPair, bool>
        {
            public object sets;
            public GraphNode node;

            internal OwnerOrAbsentFilter(object sets, GraphNode node)
            {
                this.sets = sets;
                this.node = node;
            }

            public override bool Invoke(RelationPair relation)
            {
                return UnionComparer.IsOwnerOrAbsent(sets, node, relation);
            }
        }

        /// <summary>
        /// Passes relations for which UnionComparer.NotInFirstSet holds. NotFirstSetFilter is its
        /// negation.
        /// </summary>
        internal sealed class FirstSetFilter : FSharpFunc<RelationPair, bool>
        {
            public object sets;

            internal FirstSetFilter(object sets)
            {
                this.sets = sets;
            }

            public override bool Invoke(RelationPair relation)
            {
                return UnionComparer.NotInFirstSet(sets, relation);
            }
        }

        /// <summary>
        /// Stateless check action. It delegates to CheckRelation on the owner of the source end.
        /// </summary>
        internal sealed class EdgeCheckAction : FSharpFunc<RelationPair, Unit>
        {
            public override Unit Invoke(RelationPair relation)
            {
                relation.Source.Owner().CheckRelation(relation);
                return null;
            }

            internal static readonly EdgeCheckAction Instance = new EdgeCheckAction();
        }

        /// <summary>
        /// Negation of FirstSetFilter for the same sets.
        /// </summary>
        internal sealed class NotFirstSetFilter : FSharpFunc<RelationPair, bool>
        {
            public object sets;

            internal NotFirstSetFilter(object sets)
            {
                this.sets = sets;
            }

            public override bool Invoke(RelationPair relation)
            {
                return !UnionComparer.NotInFirstSet(sets, relation);
            }
        }

        /// <summary>
        /// Same check action as EdgeCheckAction and EdgeCheckAction3.
        /// </summary>
        internal sealed class EdgeCheckAction2 : FSharpFunc<RelationPair, Unit>
        {
            public override Unit Invoke(RelationPair relation)
            {
                relation.Source.Owner().CheckRelation(relation);
                return null;
            }

            internal static readonly EdgeCheckAction2 Instance = new EdgeCheckAction2();
        }

        internal sealed class NodeAddedRouter : FSharpFunc<ItemChangedArgs, Unit>
        {
            public GraphNode node;

            internal NodeAddedRouter(GraphNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// When this node is the source and both ends share one parent, the addition is
            /// forwarded to that parent. If exactly one end has a parent, the ends belong to
            /// different graphs and this is an error. If neither has a parent, nothing is
            /// forwarded. The local rebind and notify then always run.
            /// </summary>
            public override Unit Invoke(ItemChangedArgs args)
            {
                // Both ends are taken from the event's item before any test is made.
                GraphNode source = args.Item().Source;
                GraphNode target = args.Item().Target;
                // Example: source S equals this node's contents, and S and target T both have
                // parent P, so P.RaiseNodeAdded runs. If S has parent P and T has none, "Graph
                // mismatch" is thrown before any of the local steps below. If this node is the
                // target, no parent is involved.
                if (Equals(source, node.context.contents))
                {
                    FSharpOption<Node> sourceParent = source.Parent2();
                    FSharpOption<Node> targetParent = target.Parent2();
                    // The parents are compared with Equals only after both options are known to
                    // hold a value, since a None option is null.
                    if (sourceParent != null && targetParent != null && Equals(sourceParent.Value, targetParent.Value))
                    {
                        sourceParent.Value.RaiseNodeAdded(args);
                    }
                    else if (sourceParent != null || targetParent != null)
                    {
                        throw new Exception("Graph mismatch");
                    }
                }
                // The binding is detached before the children are rebound and the event is raised,
                // so handlers see the updated bindings.
                node.context.contents.DetachBinding();
                node.context.contents.RebindChildren();
                node.context.contents.OnNodeAdded(args);
                return null;
            }
        }

        internal sealed class NodeRemovedRouter : FSharpFunc<ItemChangedArgs, Unit>
        {
            public GraphNode node;

            internal NodeRemovedRouter(GraphNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// Mirror of NodeAddedRouter for removals, with the same parent-matching rule and the
            /// same rebind order.
            /// </summary>
            public override Unit Invoke(ItemChangedArgs args)
            {
                GraphNode source = args.Item().Source;
                GraphNode target = args.Item().Target;
                if (Equals(source, node.context.contents))
                {
                    FSharpOption<Node> sourceParent = source.Parent2();
                    FSharpOption<Node> targetParent = target.Parent2();
                    if (sourceParent != null && targetParent != null && Equals(sourceParent.Value, targetParent.Value))
                    {
                        // The parent raises the removal before this node detaches and rebinds, the
                        // same order as the add path.
                        sourceParent.Value.RaiseNodeRemoved(args);
                    }
                    else if (sourceParent != null || targetParent != null)
                    {
                        throw new Exception("Graph mismatch");
                    }
                }
                node.context.contents.DetachBinding();
                node.context.contents.RebindChildren();
                node.context.contents.OnNodeRemoved(args);
                return null;
            }
        }

        internal sealed class BindingChangedHandler : FSharpFunc<EventArgs, Unit>
        {
            public GraphNode node;

            internal BindingChangedHandler(GraphNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// Registers the node under its key as both an attribute and a child of its bound
            /// document. A node with no binding is an error here. Removal in BindingClosedHandler
            /// undoes these two steps in reverse order.
            /// </summary>
            public override Unit Invoke(EventArgs args)
            {
                // GetBindingOption is read when the event fires, so the document used is whatever
                // binding the contents hold at that moment.
                FSharpOption<IDocumentNode> binding = node.context.contents.GetBindingOption();
                if (binding == null)
                {
                    throw new Exception("Unset context");
                }
                IDocumentNode document = binding.Value;
                // The key comes from node.GetName() and the value stored is node.context.contents,
                // so key and value come from two different objects.
                document.AddAttribute(node.GetName(), node.context.contents);
                document.AddChild(node.GetName(), node.context.contents);
                return null;
            }
        }

        /// <summary>
        /// The key is read again from GetName when this fires, not kept from the add, so both
        /// removals use the name the node has now.
        /// </summary>
        internal sealed class BindingClosedHandler : FSharpFunc<EventArgs, Unit>
        {
            public GraphNode node;

            internal BindingClosedHandler(GraphNode node)
            {
                this.node = node;
            }

            public override Unit Invoke(EventArgs args)
            {
                FSharpOption<IDocumentNode> binding = node.context.contents.GetBindingOption();
                if (binding == null)
                {
                    throw new Exception("Unset context");
                }
                IDocumentNode document = binding.Value;
                document.RemoveChild(node.GetName());
                document.RemoveAttribute(node.GetName());
                return null;
            }
        }

        internal sealed class ChildReaderFactory2 : FSharpFunc<XmlReader, UnitParser>
        {
            public GraphNode node;

            internal ChildReaderFactory2(GraphNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// The node reads the element itself when it recognizes it. Unknown elements are
            /// skipped, so content from later formats does not stop the load.
            /// </summary>
            public override UnitParser Invoke(XmlReader reader)
            {
                // A true result ends this step with Zero. A false result leaves the element to
                // Skip.
                if (node.ReadXml(reader))
                {
                    return XmlDefaults.Default.Zero();
                }
                return XmlParser.Skip<Unit>();
            }
        }

        /// <summary>
        /// Delays the read so that each child element gets the current XmlReader through
        /// XmlParser.Reader before ChildReaderFactory2 decides what to do with it.
        /// </summary>
        internal sealed class ChildReaderFactory : FSharpFunc<Unit, UnitParser>
        {
            public GraphNode node;

            internal ChildReaderFactory(GraphNode node)
            {
                this.node = node;
            }

            public override UnitParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Reader, new ChildReaderFactory2(node));
            }
        }

        /// <summary>
        /// Reads an op element for RawGraphOperation through InnerRangeNameReader,
        /// InnerRangeGuidReader, InnerRangeXmlReader, InnerRangeOpBuilder and InnerRangeOpFactory.
        /// These steps add, in turn, the name, the graph-guid, the inner XML, the name check and
        /// the operation.
        /// </summary>
        internal sealed class NodeInnerRangeOpReader : IOperationReader
        {
            string IOperationReader.Name()
            {
                // KindName is read on each call, so this returns the value the static constructor
                // assigned.
                return RawGraphOperation.KindName;
            }

            OperationParser IOperationReader.Parser()
            {
                // Delay keeps the chain from being built until an op element is actually read.
                return XmlParser.Element("op", XmlDefaults.Default.Delay(InnerRangeNameReader.Instance));
            }
        }

        /// <summary>
        /// Receives the name attribute and reads graph-guid next. The name is carried unchecked
        /// until InnerRangeOpBuilder.
        /// </summary>
        internal sealed class InnerRangeGuidReader : FSharpFunc<string, OperationParser>
        {
            public override OperationParser Invoke(string name)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("graph-guid"), new InnerRangeXmlReader(name));
            }

            internal static readonly InnerRangeGuidReader Instance = new InnerRangeGuidReader();
        }

        /// <summary>
        /// Reads the op element's inner XML as a single string once name and graph-guid are known.
        /// </summary>
        internal sealed class InnerRangeXmlReader : FSharpFunc<string, OperationParser>
        {
            public string name;

            internal InnerRangeXmlReader(string name)
            {
                this.name = name;
            }

            public override OperationParser Invoke(string graphGuid)
            {
                return XmlDefaults.Default.Bind(XmlParser.InnerXml, new InnerRangeOpBuilder(name, graphGuid));
            }
        }

        internal sealed class InnerRangeOpBuilder : FSharpFunc<string, OperationParser>
        {
            public string name;
            public string graphGuid;

            internal InnerRangeOpBuilder(string name, string graphGuid)
            {
                this.name = name;
                this.graphGuid = graphGuid;
            }

            /// <summary>
            /// Rejects an op whose name attribute does not match the registered kind. The raw inner
            /// XML is kept as text, not parsed.
            /// </summary>
            public override OperationParser Invoke(string innerXml)
            {
                ElementReader reader = XmlDefaults.Default;
                // The static string.Equals is ordinal and case-sensitive, so a name that differs
                // from KindName only in letter case still throws.
                if (!string.Equals(RawGraphOperation.KindName, name))
                {
                    throw new Exception("Illegal name attribute");
                }
                // Combine runs Zero and then the delayed factory, so the result carried is the
                // operation that InnerRangeOpFactory returns.
                return reader.Combine(reader.Zero(), reader.Delay(new InnerRangeOpFactory(graphGuid, innerXml)));
            }
        }

        /// <summary>
        /// First step of the chain. It reads the name attribute and passes it to the shared
        /// InnerRangeGuidReader.
        /// </summary>
        internal sealed class InnerRangeNameReader : FSharpFunc<Unit, OperationParser>
        {
            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("name"), InnerRangeGuidReader.Instance);
            }

            internal static readonly InnerRangeNameReader Instance = new InnerRangeNameReader();
        }

        /// <summary>
        /// Builds RawGraphOperation from the graph guid and the unparsed inner XML. The name is not
        /// stored, since only KindName gets this far.
        /// </summary>
        internal sealed class InnerRangeOpFactory : FSharpFunc<Unit, OperationParser>
        {
            public string graphGuid;
            public string innerXml;

            internal InnerRangeOpFactory(string graphGuid, string innerXml)
            {
                this.graphGuid = graphGuid;
                this.innerXml = innerXml;
            }

            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Return<IOperationWriter>(new RawGraphOperation(graphGuid, innerXml));
            }
        }

        /// <summary>
        /// Reads an op element for NodeListOperation in this order: name, op parsed into a
        /// NodeRangeOp, graph-guid, the node-guids list, then the name check.
        /// </summary>
        internal sealed class NodeInnerRangeOpReader2 : IOperationReader
        {
            string IOperationReader.Name()
            {
                return NodeListOperation.KindName;
            }

            OperationParser IOperationReader.Parser()
            {
                return XmlParser.Element("op", XmlDefaults.Default.Delay(NodeListNameReader.Instance));
            }
        }

        /// <summary>
        /// Map applies LinkChangeParser to the op attribute, so the next step receives a
        /// NodeRangeOp, not text. Any failure of NodeRangeOpNames.Parse surfaces here, before
        /// graph-guid is read.
        /// </summary>
        internal sealed class NodeListKindReader : FSharpFunc<string, OperationParser>
        {
            public override OperationParser Invoke(string name)
            {
                return XmlDefaults.Default.Bind(XmlParser.Map(LinkChangeParser.Instance, XmlParser.Attribute("op")), new NodeListGuidReader(name));
            }

            internal static readonly NodeListKindReader Instance = new NodeListKindReader();
        }

        /// <summary>
        /// Stateless adapter that exposes NodeRangeOpNames.Parse as an F# function, shared through
        /// Instance.
        /// </summary>
        internal sealed class LinkChangeParser : FSharpFunc<string, NodeRangeOp>
        {
            public override NodeRangeOp Invoke(string value)
            {
                return NodeRangeOpNames.Parse(value);
            }

            internal static readonly LinkChangeParser Instance = new LinkChangeParser();
        }

        /// <summary>
        /// Carries name and the parsed change forward while graph-guid is read.
        /// </summary>
        internal sealed class NodeListGuidReader : FSharpFunc<NodeRangeOp, OperationParser>
        {
            public string name;

            internal NodeListGuidReader(string name)
            {
                this.name = name;
            }

            public override OperationParser Invoke(NodeRangeOp change)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("graph-guid"), new NodeListGuidsReader(name, change));
            }
        }

        /// <summary>
        /// Collects the text of every guid element inside node-guids, in document order, into an F#
        /// list.
        /// </summary>
        internal sealed class NodeListGuidsReader : FSharpFunc<string, OperationParser>
        {
            public string name;
            public NodeRangeOp change;

            internal NodeListGuidsReader(string name, NodeRangeOp change)
            {
                this.name = name;
                this.change = change;
            }

            public override OperationParser Invoke(string graphGuid)
            {
                return XmlDefaults.Default.Bind(
                    XmlParser.FindContents(XmlParser.Element("node-guids", XmlParser.Many(XmlParser.Element("guid", XmlParser.Text)))),
                    new NodeListOpBuilder(name, change, graphGuid));
            }
        }

        internal sealed class NodeListOpBuilder : FSharpFunc<FSharpList<string>, OperationParser>
        {
            public string name;
            public NodeRangeOp change;
            public string graphGuid;

            internal NodeListOpBuilder(string name, NodeRangeOp change, string graphGuid)
            {
                this.name = name;
                this.change = change;
                this.graphGuid = graphGuid;
            }

            /// <summary>
            /// The node-guids list may be empty. FindContents searches the children for it and does
            /// not need it to come first.
            /// </summary>
            public override OperationParser Invoke(FSharpList<string> nodeGuids)
            {
                ElementReader reader = XmlDefaults.Default;
                // Same ordinal check as the other op builders, here against
                // NodeListOperation.KindName.
                if (!string.Equals(NodeListOperation.KindName, name))
                {
                    throw new Exception("Illegal name attribute");
                }
                return reader.Combine(reader.Zero(), reader.Delay(new NodeListOpFactory(change, graphGuid, nodeGuids)));
            }
        }

        /// <summary>
        /// First step of the node-list chain. It reads the name attribute and hands it to
        /// NodeListKindReader.
        /// </summary>
        internal sealed class NodeListNameReader : FSharpFunc<Unit, OperationParser>
        {
            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("name"), NodeListKindReader.Instance);
            }

            internal static readonly NodeListNameReader Instance = new NodeListNameReader();
        }

        /// <summary>
        /// The list is stored as read, so duplicate guids in the XML stay in the operation.
        /// </summary>
        internal sealed class NodeListOpFactory : FSharpFunc<Unit, OperationParser>
        {
            public NodeRangeOp change;
            public string graphGuid;
            public FSharpList<string> nodeGuids;

            internal NodeListOpFactory(NodeRangeOp change, string graphGuid, FSharpList<string> nodeGuids)
            {
                this.change = change;
                this.graphGuid = graphGuid;
                this.nodeGuids = nodeGuids;
            }

            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Return<IOperationWriter>(new NodeListOperation(change, graphGuid, nodeGuids));
            }
        }

        /// <summary>
        /// Holds the XmlWriter that each guid is written to, one element per Invoke.
        /// </summary>
        internal sealed class GuidElementWriter : FSharpFunc<string, Unit>
        {
            public XmlWriter writer;

            internal GuidElementWriter(XmlWriter writer)
            {
                this.writer = writer;
            }

            public override Unit Invoke(string guid)
            {
                // Writes each guid as its own guid element, the same shape the node-guids reader
                // expects.
                writer.WriteElementString("guid", guid);
                return null;
            }
        }

        /// <summary>
        /// Reads an op element for FilteredNodeOperation. It follows the node-list chain without
        /// the op attribute: name, graph-guid, node-guids, then the name check.
        /// </summary>
        internal sealed class NodeOuterRangeReader : IOperationReader
        {
            string IOperationReader.Name()
            {
                return FilteredNodeOperation.KindName;
            }

            OperationParser IOperationReader.Parser()
            {
                return XmlParser.Element("op", XmlDefaults.Default.Delay(OuterRangeNameReader.Instance));
            }
        }

        /// <summary>
        /// Receives the name and reads graph-guid, then continues in OuterRangeGuidsReader.
        /// </summary>
        internal sealed class OuterRangeGuidReader : FSharpFunc<string, OperationParser>
        {
            public override OperationParser Invoke(string name)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("graph-guid"), new OuterRangeGuidsReader(name));
            }

            internal static readonly OuterRangeGuidReader Instance = new OuterRangeGuidReader();
        }

        /// <summary>
        /// Uses the same node-guids parser as NodeListGuidsReader, so both operations accept the
        /// same list shape.
        /// </summary>
        internal sealed class OuterRangeGuidsReader : FSharpFunc<string, OperationParser>
        {
            public string name;

            internal OuterRangeGuidsReader(string name)
            {
                this.name = name;
            }

            public override OperationParser Invoke(string graphGuid)
            {
                return XmlDefaults.Default.Bind(
                    XmlParser.FindContents(XmlParser.Element("node-guids", XmlParser.Many(XmlParser.Element("guid", XmlParser.Text)))),
                    new OuterRangeOpBuilder(name, graphGuid));
            }
        }

        /// <summary>
        /// Rejects any name except FilteredNodeOperation.KindName before the operation is built.
        /// </summary>
        internal sealed class OuterRangeOpBuilder : FSharpFunc<FSharpList<string>, OperationParser>
        {
            public string name;
            public string graphGuid;

            internal OuterRangeOpBuilder(string name, string graphGuid)
            {
                this.name = name;
                this.graphGuid = graphGuid;
            }

            public override OperationParser Invoke(FSharpList<string> nodeGuids)
            {
                ElementReader reader = XmlDefaults.Default;
                if (!string.Equals(FilteredNodeOperation.KindName, name))
                {
                    throw new Exception("Illegal name attribute");
                }
                return reader.Combine(reader.Zero(), reader.Delay(new OuterRangeOpFactory(graphGuid, nodeGuids)));
            }
        }

        /// <summary>
        /// First step of the outer-range chain. It reads the name attribute and hands it to
        /// OuterRangeGuidReader.
        /// </summary>
        internal sealed class OuterRangeNameReader : FSharpFunc<Unit, OperationParser>
        {
            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("name"), OuterRangeGuidReader.Instance);
            }

            internal static readonly OuterRangeNameReader Instance = new OuterRangeNameReader();
        }

        /// <summary>
        /// Builds FilteredNodeOperation from the graph guid and the guid list, without the name.
        /// </summary>
        internal sealed class OuterRangeOpFactory : FSharpFunc<Unit, OperationParser>
        {
            public string graphGuid;
            public FSharpList<string> nodeGuids;

            internal OuterRangeOpFactory(string graphGuid, FSharpList<string> nodeGuids)
            {
                this.graphGuid = graphGuid;
                this.nodeGuids = nodeGuids;
            }

            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Return<IOperationWriter>(new FilteredNodeOperation(graphGuid, nodeGuids));
            }
        }

        /// <summary>
        /// True when the document already has a child under the key.
        /// </summary>
        internal sealed class ChildKeyPredicate : FSharpFunc<string, bool>
        {
            public IDocumentNode document;

            internal ChildKeyPredicate(IDocumentNode document)
            {
                this.document = document;
            }

            public override bool Invoke(string key)
            {
                return document.Children().ContainsKey(key);
            }
        }

        /// <summary>
        /// Writes each guid as a guid element, the same output as GuidElementWriter.
        /// </summary>
        internal sealed class GuidElementWriter2 : FSharpFunc<string, Unit>
        {
            public XmlWriter writer;

            internal GuidElementWriter2(XmlWriter writer)
            {
                this.writer = writer;
            }

            public override Unit Invoke(string guid)
            {
                writer.WriteElementString("guid", guid);
                return null;
            }
        }

        /// <summary>
        /// Reads an op element for RawDescriptionOperation in this order: name, inner XML, then the
        /// check. This form has no graph-guid attribute.
        /// </summary>
        internal sealed class NodeOuterGraphReader : IOperationReader
        {
            string IOperationReader.Name()
            {
                return RawDescriptionOperation.KindName;
            }

            OperationParser IOperationReader.Parser()
            {
                return XmlParser.Element("op", XmlDefaults.Default.Delay(OuterGraphNameReader.Instance));
            }
        }

        /// <summary>
        /// Receives the name and reads the inner XML as text.
        /// </summary>
        internal sealed class OuterGraphXmlReader : FSharpFunc<string, OperationParser>
        {
            public override OperationParser Invoke(string name)
            {
                return XmlDefaults.Default.Bind(XmlParser.InnerXml, new OuterGraphOpBuilder(name));
            }

            internal static readonly OuterGraphXmlReader Instance = new OuterGraphXmlReader();
        }

        /// <summary>
        /// Checks the name against RawDescriptionOperation.KindName once the inner XML is in hand.
        /// </summary>
        internal sealed class OuterGraphOpBuilder : FSharpFunc<string, OperationParser>
        {
            public string name;

            internal OuterGraphOpBuilder(string name)
            {
                this.name = name;
            }

            public override OperationParser Invoke(string innerXml)
            {
                ElementReader reader = XmlDefaults.Default;
                if (!string.Equals(RawDescriptionOperation.KindName, name))
                {
                    throw new Exception("Illegal name attribute");
                }
                return reader.Combine(reader.Zero(), reader.Delay(new OuterGraphOpFactory(innerXml)));
            }
        }

        /// <summary>
        /// First step of the outer-graph chain. It reads the name attribute.
        /// </summary>
        internal sealed class OuterGraphNameReader : FSharpFunc<Unit, OperationParser>
        {
            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("name"), OuterGraphXmlReader.Instance);
            }

            internal static readonly OuterGraphNameReader Instance = new OuterGraphNameReader();
        }

        /// <summary>
        /// Keeps the inner XML as text in the RawDescriptionOperation.
        /// </summary>
        internal sealed class OuterGraphOpFactory : FSharpFunc<Unit, OperationParser>
        {
            public string innerXml;

            internal OuterGraphOpFactory(string innerXml)
            {
                this.innerXml = innerXml;
            }

            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Return<IOperationWriter>(new RawDescriptionOperation(innerXml));
            }
        }

        /// <summary>
        /// Same test as ChildKeyPredicate: true when the key is already a child of the document.
        /// </summary>
        internal sealed class ChildKeyPredicate2 : FSharpFunc<string, bool>
        {
            public IDocumentNode document;

            internal ChildKeyPredicate2(IDocumentNode document)
            {
                this.document = document;
            }

            public override bool Invoke(string key)
            {
                return document.Children().ContainsKey(key);
            }
        }

        internal sealed class SubgraphReader : FSharpFunc<string, UnitParser>
        {
            public IDocumentNode document;

            internal SubgraphReader(IDocumentNode document)
            {
                this.document = document;
            }

            /// <summary>
            /// Reads the nodes and relations sections, in any order and any number of times, into
            /// fresh collections. The Node stored under the given key is then loaded with them. The
            /// key must already be a child of the document, or the cast and indexer fail.
            /// </summary>
            public override UnitParser Invoke(string key)
            {
                // The cast runs when the parser for this key is built, before any nodes or
                // relations element is read.
                Node node = (Node)document.Children()[key];
                // Fresh collections for each key, so two subgraphs read in one pass share nothing.
                Dictionary<string, GraphNode> nodes = new Dictionary<string, GraphNode>();
                List<RelationPair> relations = new List<RelationPair>();
                List<DanglingRelation> dangling = new List<DanglingRelation>();
                // Every node element goes through NodeEntryReader, which passes on only guids the
                // document does not yet hold.
                UnitParser nodesReader = XmlParser.Element("nodes",
                    XmlParser.Contents(XmlParser.Element("node", XmlDefaults.Default.Delay(new NodeEntryReader(document, nodes)))));
                // RelationEntryBinder sorts each relation into the complete or dangling list as
                // soon as it is read.
                UnitParser relationsReader = XmlParser.Element("relations",
                    XmlParser.Contents(XmlDefaults.Default.Delay(new RelationEntryReader(document, nodes, relations, dangling))));
                // The resolver runs only after every section has been read, so relations may refer
                // to nodes from a nodes section that comes later.
                return XmlDefaults.Default.Bind(
                    XmlParser.Contents(XmlCombinators.op_PlusPlusPlus(nodesReader, relationsReader)),
                    new ReferenceResolver(node, nodes, relations, dangling));
            }
        }

        internal sealed class SubgraphGuidReader : FSharpFunc<Unit, UnitParser>
        {
            public IDocumentNode document;
            public FSharpFunc<string, bool> predicate;

            internal SubgraphGuidReader(IDocumentNode document, FSharpFunc<string, bool> predicate)
            {
                this.document = document;
                this.predicate = predicate;
            }

            /// <summary>
            /// The filter drops guid values that fail the predicate, so only subgraphs whose key
            /// passes it are read.
            /// </summary>
            public override UnitParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Filter(predicate, XmlParser.Attribute("guid")), new SubgraphReader(document));
            }
        }

        /// <summary>
        /// Opposite of ChildKeyPredicate: true when the key is not yet a child of the document.
        /// </summary>
        internal sealed class MissingChildPredicate : FSharpFunc<string, bool>
        {
            public IDocumentNode document;

            internal MissingChildPredicate(IDocumentNode document)
            {
                this.document = document;
            }

            public override bool Invoke(string key)
            {
                return !document.Children().ContainsKey(key);
            }
        }

        /// <summary>
        /// Reads the node body for a guid that passed the filter and registers it through
        /// NodeRegistrarSecond under that guid, in the subgraph's own nodes dictionary.
        /// </summary>
        internal sealed class NodeGuidBinder : FSharpFunc<string, UnitParser>
        {
            public Dictionary<string, GraphNode> nodes;

            internal NodeGuidBinder(Dictionary<string, GraphNode> nodes)
            {
                this.nodes = nodes;
            }

            public override UnitParser Invoke(string guid)
            {
                return XmlDefaults.Default.Bind(NodeReaders.ReadNode(), new NodeRegistrarSecond(nodes, guid));
            }
        }

        internal sealed class NodeEntryReader : FSharpFunc<Unit, UnitParser>
        {
            public IDocumentNode document;
            public Dictionary<string, GraphNode> nodes;

            internal NodeEntryReader(IDocumentNode document, Dictionary<string, GraphNode> nodes)
            {
                this.document = document;
                this.nodes = nodes;
            }

            /// <summary>
            /// Only node guids that are not yet children of the document are read. Nodes that
            /// already exist are kept as they are, not loaded again.
            /// </summary>
            public override UnitParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(
                    XmlParser.Filter(new MissingChildPredicate(document), XmlParser.Attribute("guid")),
                    new NodeGuidBinder(nodes));
            }
        }

        internal sealed class RelationEntryBinder : FSharpFunc<RelationEntry, UnitParser>
        {
            public IDocumentNode document;
            public Dictionary<string, GraphNode> nodes;
            public List<RelationPair> relations;
            public List<DanglingRelation> dangling;

            internal RelationEntryBinder(IDocumentNode document, Dictionary<string, GraphNode> nodes, List<RelationPair> relations, List<DanglingRelation> dangling)
            {
                this.document = document;
                this.nodes = nodes;
                this.relations = relations;
                this.dangling = dangling;
            }

            /// <summary>
            /// Sorts one relation read from a subgraph. Both ends must resolve, through the
            /// document or the local nodes, and at least one end must be new in this load, or the
            /// relation is ignored. If only the source is new and the target cannot be resolved
            /// anywhere, the relation becomes a dangling one with no target. If only the target is
            /// new, it becomes a dangling one with no source. Anything else is silently dropped.
            /// </summary>
            public override UnitParser Invoke(RelationEntry relation)
            {
                string targetGuid = relation.Item2;
                string sourceGuid = relation.Item1;
                RelationFunctor kind = relation.Item3;
                // Example: source s is in nodes and target t is only in the document. Both resolve
                // and s is local, so a full RelationPair is added. If s and t are both only in the
                // document, this branch adds nothing and neither test below matches, so the
                // relation is dropped.
                if (UnionComparer.ContainsKeyInSource(document, nodes, sourceGuid) && UnionComparer.ContainsKeyInSource(document, nodes, targetGuid))
                {
                    // A relation whose two ends both come only from the document already belongs
                    // to the existing graph, so it is not added again.
                    if (nodes.ContainsKey(sourceGuid) || nodes.ContainsKey(targetGuid))
                    {
                        relations.Add(new RelationPair(kind,
                            UnionComparer.GetFromSource(document, nodes, sourceGuid),
                            UnionComparer.GetFromSource(document, nodes, targetGuid)));
                        return XmlDefaults.Default.Zero();
                    }
                }
                // Example: s is local and t is not found anywhere. The first test fails on t, this
                // one matches, and a dangling relation with only a source is kept.
                if (nodes.ContainsKey(sourceGuid) && !UnionComparer.ContainsKeyInSource(document, nodes, targetGuid))
                {
                    dangling.Add(new DanglingRelation(kind,
                        FSharpOption<GraphNode>.Some(UnionComparer.GetFromSource(document, nodes, sourceGuid)),
                        FSharpOption<GraphNode>.None));
                    return XmlDefaults.Default.Zero();
                }
                // The source's resolvability is not checked here. Any source that is not local and
                // was not caught above is treated as missing.
                if (nodes.ContainsKey(targetGuid) && !nodes.ContainsKey(sourceGuid))
                {
                    dangling.Add(new DanglingRelation(kind,
                        FSharpOption<GraphNode>.None,
                        FSharpOption<GraphNode>.Some(UnionComparer.GetFromSource(document, nodes, targetGuid))));
                    return XmlDefaults.Default.Zero();
                }
                return XmlDefaults.Default.Zero();
            }
        }

        /// <summary>
        /// Binds the reader from GetRelationReader to a RelationEntryBinder that shares the
        /// subgraph's nodes, relations and dangling lists.
        /// </summary>
        internal sealed class RelationEntryReader : FSharpFunc<Unit, UnitParser>
        {
            public IDocumentNode document;
            public Dictionary<string, GraphNode> nodes;
            public List<RelationPair> relations;
            public List<DanglingRelation> dangling;

            internal RelationEntryReader(IDocumentNode document, Dictionary<string, GraphNode> nodes, List<RelationPair> relations, List<DanglingRelation> dangling)
            {
                this.document = document;
                this.nodes = nodes;
                this.relations = relations;
                this.dangling = dangling;
            }

            public override UnitParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(RelationReaders.GetRelationReader(), new RelationEntryBinder(document, nodes, relations, dangling));
            }
        }

        /// <summary>
        /// Runs once per subgraph, after all of its contents, and hands the three collections to
        /// the node's network in a single call.
        /// </summary>
        internal sealed class ReferenceResolver : FSharpFunc<Unit, UnitParser>
        {
            public Node node;
            public Dictionary<string, GraphNode> nodes;
            public List<RelationPair> relations;
            public List<DanglingRelation> dangling;

            internal ReferenceResolver(Node node, Dictionary<string, GraphNode> nodes, List<RelationPair> relations, List<DanglingRelation> dangling)
            {
                this.node = node;
                this.nodes = nodes;
                this.relations = relations;
                this.dangling = dangling;
            }

            public override UnitParser Invoke(Unit unit)
            {
                // The whole batch is loaded at once, after parsing, so the network sees every node
                // before any relation.
                node.Network().Load(nodes.Values, relations, dangling);
                return XmlDefaults.Default.Zero();
            }
        }

        /// <summary>
        /// Like MissingChildPredicate, but reads the document from the ToggleOperation on each
        /// call.
        /// </summary>
        internal sealed class MissingNodeFilter : FSharpFunc<string, bool>
        {
            public ToggleOperation operation;

            internal MissingNodeFilter(ToggleOperation operation)
            {
                this.operation = operation;
            }

            public override bool Invoke(string key)
            {
                return !operation.Document.Children().ContainsKey(key);
            }
        }

        internal sealed class ResolvableRelationFilter : FSharpFunc<RelationEntry, bool>
        {
            public ToggleOperation operation;
            public Dictionary<string, GraphNode> nodes;

            internal ResolvableRelationFilter(ToggleOperation operation, Dictionary<string, GraphNode> nodes)
            {
                this.operation = operation;
                this.nodes = nodes;
            }

            /// <summary>
            /// Same rule as the subgraph reader: both ends must resolve, and at least one end must
            /// be local. Relations with both ends only in the existing document are excluded.
            /// </summary>
            public override bool Invoke(RelationEntry relation)
            {
                string sourceGuid = relation.Item1;
                string targetGuid = relation.Item2;
                if (UnionComparer.ContainsKeyInProvider(operation, nodes, sourceGuid) && UnionComparer.ContainsKeyInProvider(operation, nodes, targetGuid))
                {
                    // Example: s is local and t is only in the document, so this returns true. If
                    // s and t both resolve only through the document, neither is local and the
                    // result is false.
                    if (nodes.ContainsKey(sourceGuid))
                    {
                        return true;
                    }
                    return nodes.ContainsKey(targetGuid);
                }
                return false;
            }
        }

        /// <summary>
        /// Both ends are looked up through GetFromProvider, so both must resolve, which is what
        /// ResolvableRelationFilter checks.
        /// </summary>
        internal sealed class RelationResolver : FSharpFunc<RelationEntry, RelationPair>
        {
            public ToggleOperation operation;
            public Dictionary<string, GraphNode> nodes;

            internal RelationResolver(ToggleOperation operation, Dictionary<string, GraphNode> nodes)
            {
                this.operation = operation;
                this.nodes = nodes;
            }

            public override RelationPair Invoke(RelationEntry relation)
            {
                string sourceGuid = relation.Item1;
                string targetGuid = relation.Item2;
                RelationFunctor kind = relation.Item3;
                return new RelationPair(kind,
                    UnionComparer.GetFromProvider(operation, nodes, sourceGuid),
                    UnionComparer.GetFromProvider(operation, nodes, targetGuid));
            }
        }

        internal sealed class DanglingTargetFilter : FSharpFunc<RelationEntry, bool>
        {
            public ToggleOperation operation;
            public Dictionary<string, GraphNode> nodes;

            internal DanglingTargetFilter(ToggleOperation operation, Dictionary<string, GraphNode> nodes)
            {
                this.operation = operation;
                this.nodes = nodes;
            }

            /// <summary>
            /// Picks relations whose source is local and whose target cannot be resolved, which are
            /// the ones left hanging at the target end.
            /// </summary>
            public override bool Invoke(RelationEntry relation)
            {
                string sourceGuid = relation.Item1;
                string targetGuid = relation.Item2;
                if (nodes.ContainsKey(sourceGuid))
                {
                    return !UnionComparer.ContainsKeyInProvider(operation, nodes, targetGuid);
                }
                return false;
            }
        }

        internal sealed class DanglingSourceFilter : FSharpFunc<RelationEntry, bool>
        {
            public ToggleOperation operation;
            public Dictionary<string, GraphNode> nodes;

            internal DanglingSourceFilter(ToggleOperation operation, Dictionary<string, GraphNode> nodes)
            {
                this.operation = operation;
                this.nodes = nodes;
            }

            /// <summary>
            /// Picks relations whose target is local and whose source cannot be resolved. This is
            /// the mirror case of DanglingTargetFilter.
            /// </summary>
            public override bool Invoke(RelationEntry relation)
            {
                string sourceGuid = relation.Item1;
                string targetGuid = relation.Item2;
                if (nodes.ContainsKey(targetGuid))
                {
                    return !UnionComparer.ContainsKeyInProvider(operation, nodes, sourceGuid);
                }
                return false;
            }
        }

        /// <summary>
        /// Negation of MissingNodeFilter for the same operation.
        /// </summary>
        internal sealed class ExistingNodeFilter : FSharpFunc<string, bool>
        {
            public ToggleOperation operation;

            internal ExistingNodeFilter(ToggleOperation operation)
            {
                this.operation = operation;
            }

            public override bool Invoke(string key)
            {
                return operation.Document.Children().ContainsKey(key);
            }
        }

        /// <summary>
        /// Same output as RelationWriteAction: source name, target name and kind.
        /// </summary>
        internal sealed class RelationWriteAction2 : FSharpFunc<RelationPair, Unit>
        {
            public XmlWriter writer;

            internal RelationWriteAction2(XmlWriter writer)
            {
                this.writer = writer;
            }

            public override Unit Invoke(RelationPair relation)
            {
                RelationWriter.WriteRelation(writer, relation.Source.GetName(), relation.Target.GetName(), relation.Kind);
                return null;
            }
        }

        /// <summary>
        /// Reads a graph-name element: the guid attribute, then the element text, which
        /// GraphNameOpFactory receives.
        /// </summary>
        internal sealed class GraphNameChangedReader : IOperationReader
        {
            string IOperationReader.Name()
            {
                return "GraphNameChanged";
            }

            OperationParser IOperationReader.Parser()
            {
                return XmlParser.Element("graph-name", XmlDefaults.Default.Delay(GraphNameGuidReader.Instance));
            }
        }

        /// <summary>
        /// Receives the guid and reads the element text next.
        /// </summary>
        internal sealed class GraphNameTextReader : FSharpFunc<string, OperationParser>
        {
            public override OperationParser Invoke(string guid)
            {
                return XmlDefaults.Default.Bind(XmlParser.Text, new GraphNameOpFactory(guid));
            }

            internal static readonly GraphNameTextReader Instance = new GraphNameTextReader();
        }

        internal sealed partial class GraphNameOpFactory : FSharpFunc<string, OperationParser>
        {
            /// <summary>
            /// Holds the graph-name element's guid attribute until the text has been read.
            /// </summary>
            public string guid;

            internal GraphNameOpFactory(string guid)
            {
                this.guid = guid;
            }
        }

        /// <summary>
        /// First step of the graph-name chain. It reads the guid attribute.
        /// </summary>
        internal sealed class GraphNameGuidReader : FSharpFunc<Unit, OperationParser>
        {
            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("guid"), GraphNameTextReader.Instance);
            }

            internal static readonly GraphNameGuidReader Instance = new GraphNameGuidReader();
        }

        /// <summary>
        /// Same shape as the graph-name reader, for graph-description elements, ending in a
        /// GraphDescriptionOperation.
        /// </summary>
        internal sealed class GraphDescriptionChangedReader : IOperationReader
        {
            string IOperationReader.Name()
            {
                return "GraphDescriptionChanged";
            }

            OperationParser IOperationReader.Parser()
            {
                return XmlParser.Element("graph-description", XmlDefaults.Default.Delay(GraphDescriptionGuidReader.Instance));
            }
        }

        /// <summary>
        /// Receives the guid and reads the element text as the description.
        /// </summary>
        internal sealed class GraphDescriptionTextReader : FSharpFunc<string, OperationParser>
        {
            public override OperationParser Invoke(string guid)
            {
                return XmlDefaults.Default.Bind(XmlParser.Text, new GraphGuidReader(guid));
            }

            internal static readonly GraphDescriptionTextReader Instance = new GraphDescriptionTextReader();
        }

        /// <summary>
        /// Receives the description text and returns a GraphDescriptionOperation with the guid read
        /// earlier.
        /// </summary>
        internal sealed class GraphGuidReader : FSharpFunc<string, OperationParser>
        {
            public string guid;

            internal GraphGuidReader(string guid)
            {
                this.guid = guid;
            }

            public override OperationParser Invoke(string text)
            {
                return XmlDefaults.Default.Return<IOperationWriter>(new GraphDescriptionOperation(guid, text));
            }
        }

        /// <summary>
        /// First step of the graph-description chain. It reads the guid attribute.
        /// </summary>
        internal sealed class GraphDescriptionGuidReader : FSharpFunc<Unit, OperationParser>
        {
            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("guid"), GraphDescriptionTextReader.Instance);
            }

            internal static readonly GraphDescriptionGuidReader Instance = new GraphDescriptionGuidReader();
        }

        /// <summary>
        /// Same shape again, for graph-presentable elements. The text becomes a bool in
        /// GraphPresentableOpFactory.
        /// </summary>
        internal sealed class GraphPresentableChangedReader : IOperationReader
        {
            string IOperationReader.Name()
            {
                return "GraphPresentableChanged";
            }

            OperationParser IOperationReader.Parser()
            {
                return XmlParser.Element("graph-presentable", XmlDefaults.Default.Delay(GraphPresentableGuidReader.Instance));
            }
        }

        /// <summary>
        /// Receives the guid and reads the element text that decides the flag.
        /// </summary>
        internal sealed class GraphPresentableTextReader : FSharpFunc<string, OperationParser>
        {
            public override OperationParser Invoke(string guid)
            {
                return XmlDefaults.Default.Bind(XmlParser.Text, new GraphPresentableOpFactory(guid));
            }

            internal static readonly GraphPresentableTextReader Instance = new GraphPresentableTextReader();
        }

        internal sealed class GraphPresentableOpFactory : FSharpFunc<string, OperationParser>
        {
            public string guid;

            internal GraphPresentableOpFactory(string guid)
            {
                this.guid = guid;
            }

            public override OperationParser Invoke(string text)
            {
                // Only the exact lowercase text "true" counts as presentable. "True", "1" and
                // whitespace all read as false.
                bool presentable = string.Equals(text, "true");
                return XmlDefaults.Default.Return<IOperationWriter>(new GraphPresentable(guid, presentable));
            }
        }

        /// <summary>
        /// First step of the graph-presentable chain. It reads the guid attribute.
        /// </summary>
        internal sealed class GraphPresentableGuidReader : FSharpFunc<Unit, OperationParser>
        {
            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("guid"), GraphPresentableTextReader.Instance);
            }

            internal static readonly GraphPresentableGuidReader Instance = new GraphPresentableGuidReader();
        }

        internal sealed class OutgoingKindFilter : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;

            internal OutgoingKindFilter(MemberSequence sequence, RelationFunctor kind)
            {
                this.sequence = sequence;
                this.kind = kind;
            }

            /// <summary>
            /// Matches relations that leave the sequence's node and have exactly this kind, using
            /// structural equality on the functor.
            /// </summary>
            public override bool Invoke(RelationPair relation)
            {
                // The source is compared first. The kind comparison runs only for relations that
                // leave the node.
                if (Equals(relation.Source, sequence.Node))
                {
                    return relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }

        /// <summary>
        /// Mirror of OutgoingKindFilter on the target end: relations entering the sequence's node
        /// with exactly this kind.
        /// </summary>
        internal sealed class IncomingKindFilter : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;

            internal IncomingKindFilter(MemberSequence sequence, RelationFunctor kind)
            {
                this.sequence = sequence;
                this.kind = kind;
            }

            public override bool Invoke(RelationPair relation)
            {
                if (Equals(relation.Target, sequence.Node))
                {
                    return relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }

        /// <summary>
        /// Captures the relation that every candidate is compared with.
        /// </summary>
        internal sealed class SameRelationFilter : FSharpFunc<RelationPair, bool>
        {
            public RelationPair other;

            internal SameRelationFilter(RelationPair other)
            {
                this.other = other;
            }

            public override bool Invoke(RelationPair relation)
            {
                // Structural equality on the whole relation: kind, source and target.
                return relation.Equals(other, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Same test as IncomingKindFilter: the target is compared first, then the kind.
        /// </summary>
        internal sealed class IncomingKindFilter2 : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;

            internal IncomingKindFilter2(MemberSequence sequence, RelationFunctor kind)
            {
                this.sequence = sequence;
                this.kind = kind;
            }

            public override bool Invoke(RelationPair relation)
            {
                if (Equals(relation.Target, sequence.Node))
                {
                    return relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as OutgoingKindFilter: the source is compared first, then the kind.
        /// </summary>
        internal sealed class OutgoingKindFilter2 : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;

            internal OutgoingKindFilter2(MemberSequence sequence, RelationFunctor kind)
            {
                this.sequence = sequence;
                this.kind = kind;
            }

            public override bool Invoke(RelationPair relation)
            {
                if (Equals(relation.Source, sequence.Node))
                {
                    return relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }

        /// <summary>
        /// Same structural comparison as SameRelationFilter.
        /// </summary>
        internal sealed class SameRelationFilter2 : FSharpFunc<RelationPair, bool>
        {
            public RelationPair other;

            internal SameRelationFilter2(RelationPair other)
            {
                this.other = other;
            }

            public override bool Invoke(RelationPair relation)
            {
                return relation.Equals(other, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Same structural comparison again, kind, source and target.
        /// </summary>
        internal sealed class SameRelationFilter3 : FSharpFunc<RelationPair, bool>
        {
            public RelationPair other;

            internal SameRelationFilter3(RelationPair other)
            {
                this.other = other;
            }

            public override bool Invoke(RelationPair relation)
            {
                return relation.Equals(other, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        internal sealed class KindTargetFilter : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;

            internal KindTargetFilter(MemberSequence sequence, RelationFunctor kind)
            {
                this.sequence = sequence;
                this.kind = kind;
            }

            /// <summary>
            /// Kind is checked before the end. The result is the same as the target-first filters,
            /// but the cheaper test is dropped.
            /// </summary>
            public override bool Invoke(RelationPair relation)
            {
                if (relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer))
                {
                    return Equals(relation.Target, sequence.Node);
                }
                return false;
            }
        }

        /// <summary>
        /// Matches one triple only: this kind, a target equal to the sequence's node, and a source
        /// equal to other. Example: with kind k, node N and other M, M-&gt;N with k passes and
        /// N-&gt;M with k fails.
        /// </summary>
        internal sealed class KindTargetSourceFilter : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;
            public GraphNode other;

            internal KindTargetSourceFilter(MemberSequence sequence, RelationFunctor kind, GraphNode other)
            {
                this.sequence = sequence;
                this.kind = kind;
                this.other = other;
            }

            public override bool Invoke(RelationPair relation)
            {
                if (relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer) && Equals(relation.Target, sequence.Node))
                {
                    return Equals(relation.Source, other);
                }
                return false;
            }
        }

        /// <summary>
        /// Kind first, then the source against the sequence's node.
        /// </summary>
        internal sealed class KindSourceFilter : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;

            internal KindSourceFilter(MemberSequence sequence, RelationFunctor kind)
            {
                this.sequence = sequence;
                this.kind = kind;
            }

            public override bool Invoke(RelationPair relation)
            {
                if (relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer))
                {
                    return Equals(relation.Source, sequence.Node);
                }
                return false;
            }
        }

        /// <summary>
        /// Outgoing counterpart of KindTargetSourceFilter: kind k, source equal to the sequence's
        /// node, and target equal to other.
        /// </summary>
        internal sealed class KindSourceTargetFilter : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;
            public GraphNode other;

            internal KindSourceTargetFilter(MemberSequence sequence, RelationFunctor kind, GraphNode other)
            {
                this.sequence = sequence;
                this.kind = kind;
                this.other = other;
            }

            public override bool Invoke(RelationPair relation)
            {
                if (relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer) && Equals(relation.Source, sequence.Node))
                {
                    return Equals(relation.Target, other);
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as KindTargetFilter.
        /// </summary>
        internal sealed class KindTargetFilter2 : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;

            internal KindTargetFilter2(MemberSequence sequence, RelationFunctor kind)
            {
                this.sequence = sequence;
                this.kind = kind;
            }

            public override bool Invoke(RelationPair relation)
            {
                if (relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer))
                {
                    return Equals(relation.Target, sequence.Node);
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as KindSourceFilter.
        /// </summary>
        internal sealed class KindSourceFilter2 : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;

            internal KindSourceFilter2(MemberSequence sequence, RelationFunctor kind)
            {
                this.sequence = sequence;
                this.kind = kind;
            }

            public override bool Invoke(RelationPair relation)
            {
                if (relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer))
                {
                    return Equals(relation.Source, sequence.Node);
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as KindTargetFilter, kind before target.
        /// </summary>
        internal sealed class KindTargetFilter3 : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;

            internal KindTargetFilter3(MemberSequence sequence, RelationFunctor kind)
            {
                this.sequence = sequence;
                this.kind = kind;
            }

            public override bool Invoke(RelationPair relation)
            {
                if (relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer))
                {
                    return Equals(relation.Target, sequence.Node);
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as KindSourceFilter, kind before source.
        /// </summary>
        internal sealed class KindSourceFilter3 : FSharpFunc<RelationPair, bool>
        {
            public MemberSequence sequence;
            public RelationFunctor kind;

            internal KindSourceFilter3(MemberSequence sequence, RelationFunctor kind)
            {
                this.sequence = sequence;
                this.kind = kind;
            }

            public override bool Invoke(RelationPair relation)
            {
                if (relation.Kind.Equals(kind, LanguagePrimitives.GenericEqualityComparer))
                {
                    return Equals(relation.Source, sequence.Node);
                }
                return false;
            }
        }

        /// <summary>
        /// Second step of a guid-format relation. It receives source-guid and reads target-guid.
        /// scheme is fixed when the chain is built and copied into every later step.
        /// </summary>
        internal sealed class TargetGuidReader : FSharpFunc<string, RelationParser>
        {
            public RelationType scheme;

            internal TargetGuidReader(RelationType scheme)
            {
                this.scheme = scheme;
            }

            public override RelationParser Invoke(string sourceGuid)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("target-guid"), new CardReader(scheme, sourceGuid));
            }
        }

        /// <summary>
        /// Reads the card attribute and keeps it as raw text until RelationCardParser maps it.
        /// </summary>
        internal sealed class CardReader : FSharpFunc<string, RelationParser>
        {
            public RelationType scheme;
            public string sourceGuid;

            internal CardReader(RelationType scheme, string sourceGuid)
            {
                this.scheme = scheme;
                this.sourceGuid = sourceGuid;
            }

            public override RelationParser Invoke(string targetGuid)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("card"), new RelationNameReader(scheme, sourceGuid, targetGuid));
            }
        }

        /// <summary>
        /// The relation name comes from a child name element, which FindContents looks for among
        /// the element's children, read as text.
        /// </summary>
        internal sealed class RelationNameReader : FSharpFunc<string, RelationParser>
        {
            public RelationType scheme;
            public string sourceGuid;
            public string targetGuid;

            internal RelationNameReader(RelationType scheme, string sourceGuid, string targetGuid)
            {
                this.scheme = scheme;
                this.sourceGuid = sourceGuid;
                this.targetGuid = targetGuid;
            }

            public override RelationParser Invoke(string card)
            {
                return XmlDefaults.Default.Bind(
                    XmlParser.FindContents(XmlParser.Element("name", XmlParser.Text)),
                    new RelationCardParser(scheme, sourceGuid, targetGuid, card));
            }
        }

        internal sealed class RelationCardParser : FSharpFunc<string, RelationParser>
        {
            public RelationType scheme;
            public string sourceGuid;
            public string targetGuid;
            public string card;

            internal RelationCardParser(RelationType scheme, string sourceGuid, string targetGuid, string card)
            {
                this.scheme = scheme;
                this.sourceGuid = sourceGuid;
                this.targetGuid = targetGuid;
                this.card = card;
            }

            /// <summary>
            /// Maps the card attribute to a cardinality. Only "1:1", "1:*", "*:1" and "*:*" are
            /// accepted, and any other value aborts the parse with the bad text in the message.
            /// </summary>
            public override RelationParser Invoke(string name)
            {
                // Example: card "*:1" with name n gives RelationFunctor.NewByPath(scheme, n),
                // while card "2:1" throws with the message "Illegal relation card 2:1".
                RelationFunctor functor;
                switch (card)
                {
                    case "1:1":
                        functor = RelationFunctor.NewByKey(scheme, name);
                        break;
                    case "1:*":
                        functor = RelationFunctor.NewByName(scheme, name);
                        break;
                    case "*:1":
                        functor = RelationFunctor.NewByPath(scheme, name);
                        break;
                    case "*:*":
                        functor = RelationFunctor.NewByRange(scheme, name);
                        break;
                    default:
                        throw new Exception("Illegal relation card " + card);
                }
                // The tuple order is source, target, functor, and RelationReader and
                // RelationEntryBinder read it back as Item1, Item2 and Item3.
                return XmlDefaults.Default.Return(new RelationEntry(sourceGuid, targetGuid, functor));
            }
        }

        /// <summary>
        /// First step of a guid-format relation: source-guid, target-guid, card, then the name
        /// element.
        /// </summary>
        internal sealed class SourceGuidReader : FSharpFunc<Unit, RelationParser>
        {
            public RelationType scheme;

            internal SourceGuidReader(RelationType scheme)
            {
                this.scheme = scheme;
            }

            public override RelationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("source-guid"), new TargetGuidReader(scheme));
            }
        }

        /// <summary>
        /// Id-format counterpart of TargetGuidReader. It receives source-id and reads target-id.
        /// </summary>
        internal sealed class TargetIdReader : FSharpFunc<string, RelationParser>
        {
            public RelationType scheme;

            internal TargetIdReader(RelationType scheme)
            {
                this.scheme = scheme;
            }

            public override RelationParser Invoke(string sourceId)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("target-id"), new CardIdReader(scheme, sourceId));
            }
        }

        /// <summary>
        /// Reads the card attribute for the id format, kept as text until RelationCardIdParser.
        /// </summary>
        internal sealed class CardIdReader : FSharpFunc<string, RelationParser>
        {
            public RelationType scheme;
            public string sourceId;

            internal CardIdReader(RelationType scheme, string sourceId)
            {
                this.scheme = scheme;
                this.sourceId = sourceId;
            }

            public override RelationParser Invoke(string targetId)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("card"), new RelationNameIdReader(scheme, sourceId, targetId));
            }
        }

        /// <summary>
        /// Finds the name element among the children, as in the guid format, and passes its text
        /// on.
        /// </summary>
        internal sealed class RelationNameIdReader : FSharpFunc<string, RelationParser>
        {
            public RelationType scheme;
            public string sourceId;
            public string targetId;

            internal RelationNameIdReader(RelationType scheme, string sourceId, string targetId)
            {
                this.scheme = scheme;
                this.sourceId = sourceId;
                this.targetId = targetId;
            }

            public override RelationParser Invoke(string card)
            {
                return XmlDefaults.Default.Bind(
                    XmlParser.FindContents(XmlParser.Element("name", XmlParser.Text)),
                    new RelationCardIdParser(scheme, sourceId, targetId, card));
            }
        }

        internal sealed class RelationCardIdParser : FSharpFunc<string, RelationParser>
        {
            public RelationType scheme;
            public string sourceId;
            public string targetId;
            public string card;

            internal RelationCardIdParser(RelationType scheme, string sourceId, string targetId, string card)
            {
                this.scheme = scheme;
                this.sourceId = sourceId;
                this.targetId = targetId;
                this.card = card;
            }

            /// <summary>
            /// The id format can carry older relation names. Names listed in NameAliases are
            /// rewritten to their current form before the functor is built. The guid format reader
            /// below applies no alias.
            /// </summary>
            public override RelationParser Invoke(string rawName)
            {
                // labelMap is the F# map set in the static constructor. A name with no entry is
                // kept unchanged, and a name with an entry is replaced by its mapped value before
                // the card switch.
                string name = RelationReaders.labelMap.ContainsKey(rawName) ? RelationReaders.labelMap[rawName] : rawName;
                RelationFunctor functor;
                switch (card)
                {
                    case "1:1":
                        functor = RelationFunctor.NewByKey(scheme, name);
                        break;
                    case "1:*":
                        functor = RelationFunctor.NewByName(scheme, name);
                        break;
                    case "*:1":
                        functor = RelationFunctor.NewByPath(scheme, name);
                        break;
                    case "*:*":
                        functor = RelationFunctor.NewByRange(scheme, name);
                        break;
                    default:
                        throw new Exception("Illegal relation card " + card);
                }
                return XmlDefaults.Default.Return(new RelationEntry(sourceId, targetId, functor));
            }
        }

        /// <summary>
        /// First step of an id-format relation: source-id, target-id, card, then the name element.
        /// </summary>
        internal sealed class SourceIdReader : FSharpFunc<Unit, RelationParser>
        {
            public RelationType scheme;

            internal SourceIdReader(RelationType scheme)
            {
                this.scheme = scheme;
            }

            public override RelationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("source-id"), new TargetIdReader(scheme));
            }
        }

        /// <summary>
        /// Reads an op element for OperationPresentable in this order: name, op parsed into a
        /// RelationOp, the inner and outer flags, a relation found among the children, then the
        /// name check.
        /// </summary>
        internal sealed class RelationOpReader : IOperationReader
        {
            string IOperationReader.Name()
            {
                return OperationPresentable.KindName;
            }

            OperationParser IOperationReader.Parser()
            {
                return XmlParser.Element("op", XmlDefaults.Default.Delay(RelationOpNameReader.Instance));
            }
        }

        /// <summary>
        /// Receives the name and reads the op attribute, mapped through NodeChangeParser into a
        /// RelationOp.
        /// </summary>
        internal sealed class NodeChangeReader : FSharpFunc<string, OperationParser>
        {
            public override OperationParser Invoke(string name)
            {
                return XmlDefaults.Default.Bind(XmlParser.Map(NodeChangeParser.Instance, XmlParser.Attribute("op")), new InnerFlagReader(name));
            }

            internal static readonly NodeChangeReader Instance = new NodeChangeReader();
        }

        /// <summary>
        /// Exposes RelationOpNames.OpFromName as an F# function, shared through Instance.
        /// </summary>
        internal sealed class NodeChangeParser : FSharpFunc<string, RelationOp>
        {
            public override RelationOp Invoke(string value)
            {
                return RelationOpNames.OpFromName(value);
            }

            internal static readonly NodeChangeParser Instance = new NodeChangeParser();
        }

        internal sealed class InnerFlagReader : FSharpFunc<RelationOp, OperationParser>
        {
            public string name;

            internal InnerFlagReader(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// The inner and outer attributes are read with XmlConvert, so "true", "false", "1" and
            /// "0" are allowed. Any other value throws.
            /// </summary>
            public override OperationParser Invoke(RelationOp change)
            {
                return XmlDefaults.Default.Bind(XmlParser.Map(BooleanParser.Instance, XmlParser.Attribute("inner")), new OuterFlagReader(name, change));
            }
        }

        /// <summary>
        /// XmlConvert.ToBoolean trims surrounding whitespace before it compares. For example, "
        /// true " gives true and "yes" throws a FormatException.
        /// </summary>
        internal sealed class BooleanParser : FSharpFunc<string, bool>
        {
            public override bool Invoke(string value)
            {
                return XmlConvert.ToBoolean(value);
            }

            internal static readonly BooleanParser Instance = new BooleanParser();
        }

        /// <summary>
        /// Carries name, change and the inner flag while the outer attribute is read.
        /// </summary>
        internal sealed class OuterFlagReader : FSharpFunc<bool, OperationParser>
        {
            public string name;
            public RelationOp change;

            internal OuterFlagReader(string name, RelationOp change)
            {
                this.name = name;
                this.change = change;
            }

            public override OperationParser Invoke(bool inner)
            {
                return XmlDefaults.Default.Bind(XmlParser.Map(BooleanParser2.Instance, XmlParser.Attribute("outer")), new RelationOpRelationReader(name, change, inner));
            }
        }

        /// <summary>
        /// Same conversion as BooleanParser, used for the outer attribute.
        /// </summary>
        internal sealed class BooleanParser2 : FSharpFunc<string, bool>
        {
            public override bool Invoke(string value)
            {
                return XmlConvert.ToBoolean(value);
            }

            internal static readonly BooleanParser2 Instance = new BooleanParser2();
        }

        /// <summary>
        /// With both flags read, it looks among the children for a relation that the
        /// GetRelationReader parser accepts and passes that tuple to RelationOpBuilder.
        /// </summary>
        internal sealed class RelationOpRelationReader : FSharpFunc<bool, OperationParser>
        {
            public string name;
            public RelationOp change;
            public bool inner;

            internal RelationOpRelationReader(string name, RelationOp change, bool inner)
            {
                this.name = name;
                this.change = change;
                this.inner = inner;
            }

            public override OperationParser Invoke(bool outer)
            {
                return XmlDefaults.Default.Bind(
                    XmlParser.FindContents(RelationReaders.GetRelationReader()),
                    new RelationOpBuilder(name, change, inner, outer));
            }
        }

        internal sealed class RelationOpBuilder : FSharpFunc<RelationEntry, OperationParser>
        {
            public string name;
            public RelationOp change;
            public bool inner;
            public bool outer;

            internal RelationOpBuilder(string name, RelationOp change, bool inner, bool outer)
            {
                this.name = name;
                this.change = change;
                this.inner = inner;
                this.outer = outer;
            }

            /// <summary>
            /// The name attribute must match the registered kind. The check runs only after every
            /// attribute and the relation have been read, so a mismatch fails late and not at the
            /// element start.
            /// </summary>
            public override OperationParser Invoke(RelationEntry relation)
            {
                string targetGuid = relation.Item2;
                string sourceGuid = relation.Item1;
                RelationFunctor kind = relation.Item3;
                ElementReader reader = XmlDefaults.Default;
                if (!string.Equals(OperationPresentable.KindName, name))
                {
                    throw new Exception("Illegal name attribute");
                }
                // RelationOpFactory takes targetGuid before sourceGuid, and OperationPresentable
                // then receives them in the order source, target.
                return reader.Combine(reader.Zero(), reader.Delay(new RelationOpFactory(change, inner, outer, targetGuid, sourceGuid, kind)));
            }
        }

        /// <summary>
        /// First step of the relation-op chain. It reads the name attribute.
        /// </summary>
        internal sealed class RelationOpNameReader : FSharpFunc<Unit, OperationParser>
        {
            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("name"), NodeChangeReader.Instance);
            }

            internal static readonly RelationOpNameReader Instance = new RelationOpNameReader();
        }

        /// <summary>
        /// Builds OperationPresentable from everything the chain read.
        /// </summary>
        internal sealed class RelationOpFactory : FSharpFunc<Unit, OperationParser>
        {
            public RelationOp change;
            public bool inner;
            public bool outer;
            public string targetGuid;
            public string sourceGuid;
            public RelationFunctor kind;

            internal RelationOpFactory(RelationOp change, bool inner, bool outer, string targetGuid, string sourceGuid, RelationFunctor kind)
            {
                this.change = change;
                this.inner = inner;
                this.outer = outer;
                this.targetGuid = targetGuid;
                this.sourceGuid = sourceGuid;
                this.kind = kind;
            }

            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Return<IOperationWriter>(new OperationPresentable(change, sourceGuid, targetGuid, kind, inner, outer));
            }
        }

        internal sealed partial class RelationTypeVisitor : INodeVisitor
        {
            /// <summary>
            /// The same predicate backs both visits, wrapped in a new adapter on each call.
            /// </summary>
            public FSharpFunc<GraphNode, bool> predicate;
            public RelationBaseType type;
            public App.Abstractions.RelationCollector scope;

            bool INodeVisitor.VisitNode(GraphNode node)
            {
                // Each call builds a fresh RelationPredicate delegate, and type.Evaluate's result
                // decides whether the walk goes on.
                return type.Evaluate(scope, new RelationPredicate(new NodePredicateAdapter(predicate).Test), node);
            }

            bool INodeVisitor.VisitRelation(GraphNode node, RelationPair relation)
            {
                return type.Evaluate(scope, new RelationPredicate(new NodePredicateAdapter2(predicate).Test), node, relation);
            }
        }

        /// <summary>
        /// Turns an F# function into an instance method that a RelationPredicate delegate can point
        /// to.
        /// </summary>
        internal sealed class NodePredicateAdapter
        {
            public FSharpFunc<GraphNode, bool> predicate;

            public NodePredicateAdapter(FSharpFunc<GraphNode, bool> predicate)
            {
                this.predicate = predicate;
            }

            internal bool Test(GraphNode node)
            {
                return predicate.Invoke(node);
            }
        }

        /// <summary>
        /// Same adapter, used for the relation visit.
        /// </summary>
        internal sealed class NodePredicateAdapter2
        {
            public FSharpFunc<GraphNode, bool> predicate;

            public NodePredicateAdapter2(FSharpFunc<GraphNode, bool> predicate)
            {
                this.predicate = predicate;
            }

            internal bool Test(GraphNode node)
            {
                return predicate.Invoke(node);
            }
        }

        /// <summary>
        /// Captures the relation to exclude.
        /// </summary>
        internal sealed class OtherRelationFilter : FSharpFunc<RelationPair, bool>
        {
            public RelationPair other;

            internal OtherRelationFilter(RelationPair other)
            {
                this.other = other;
            }

            public override bool Invoke(RelationPair relation)
            {
                // Keeps every relation except those structurally equal to other, so duplicates of
                // it are dropped too.
                return !relation.Equals(other, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        internal sealed class ReadOnlyEndFilter : FSharpFunc<RelationPair, bool>
        {
            public RelationPredicate predicate;
            public GraphNode node;

            internal ReadOnlyEndFilter(RelationPredicate predicate, GraphNode node)
            {
                this.predicate = predicate;
                this.node = node;
            }

            /// <summary>
            /// Keeps a relation when its far end is read-only or passes the predicate, whichever
            /// end node sits at. A relation that does not touch node at all is an error.
            /// </summary>
            public override bool Invoke(RelationPair relation)
            {
                GraphNode source = relation.Source;
                GraphNode target = relation.Target;
                if (Equals(source, node))
                {
                    // Example: for N->X with X read-only, the relation is kept without calling
                    // predicate. If X is not read-only, predicate(X) decides.
                    if (target.IsReadOnly())
                    {
                        return true;
                    }
                    return predicate.Invoke(target);
                }
                // Reached for relations that end at node. A self-relation N->N was already handled
                // by the source branch.
                if (Equals(target, node))
                {
                    if (source.IsReadOnly())
                    {
                        return true;
                    }
                    return predicate.Invoke(source);
                }
                throw new Exception("Illegal relation");
            }
        }

        internal sealed partial class BatchCollector : IBatchListener
        {
            /// <summary>
            /// All four lists must be set before the listener is used, and each callback writes to
            /// only one of them.
            /// </summary>
            public List<GraphNode> nodes;
            public List<RelationPair> relations;
            public List<ChangeItem> pushed;
            public List<ChangeItem> popped;

            /// <summary>
            /// Each callback only appends to its own list. No deduplication is done, so the same
            /// node or relation can be recorded twice.
            /// </summary>
            void IBatchListener.Collect(GraphNode node)
            {
                nodes.Add(node);
            }

            void IBatchListener.Flush(RelationPair relation)
            {
                relations.Add(relation);
            }

            void IBatchListener.Pop(ChangeItem item)
            {
                popped.Add(item);
            }

            void IBatchListener.Push(ChangeItem item)
            {
                pushed.Add(item);
            }
        }

        internal sealed partial class DirectionalVisitor : INodeVisitor
        {
            /// <summary>
            /// VisitNode and VisitRelation only read visitedNodes and visitedRelations and never
            /// add to them.
            /// </summary>
            public FSharpFunc<GraphNode, bool> predicate;
            public List<GraphNode> visitedNodes;
            public List<RelationPair> visitedRelations;
            public IBatchListener listener;
            public DirectionalBase direction;

            /// <summary>
            /// Nodes and relations already seen are rejected without asking direction, which stops
            /// endless revisits on cyclic graphs.
            /// </summary>
            bool INodeVisitor.VisitNode(GraphNode node)
            {
                // List.Contains is a linear scan using Equals, so the cost grows with the number
                // of nodes already seen.
                if (visitedNodes.Contains(node))
                {
                    return false;
                }
                return direction.EvaluateDirectional(listener, new RelationPredicate(new NodePredicateAdapter3(predicate).Test), node);
            }

            bool INodeVisitor.VisitRelation(GraphNode node, RelationPair relation)
            {
                // Same rule for relations, with Contains comparing through the relation's Equals.
                if (visitedRelations.Contains(relation))
                {
                    return false;
                }
                return direction.EvaluateDirectional(listener, new RelationPredicate(new NodePredicateAdapter4(predicate).Test), node, relation);
            }
        }

        /// <summary>
        /// Adapter that the node visit's RelationPredicate points to.
        /// </summary>
        internal sealed class NodePredicateAdapter3
        {
            public FSharpFunc<GraphNode, bool> predicate;

            public NodePredicateAdapter3(FSharpFunc<GraphNode, bool> predicate)
            {
                this.predicate = predicate;
            }

            internal bool Test(GraphNode node)
            {
                return predicate.Invoke(node);
            }
        }

        /// <summary>
        /// Adapter that the relation visit's RelationPredicate points to.
        /// </summary>
        internal sealed class NodePredicateAdapter4
        {
            public FSharpFunc<GraphNode, bool> predicate;

            public NodePredicateAdapter4(FSharpFunc<GraphNode, bool> predicate)
            {
                this.predicate = predicate;
            }

            internal bool Test(GraphNode node)
            {
                return predicate.Invoke(node);
            }
        }

        internal sealed class ElementReadStep : FSharpFunc<XmlReader, UnitParser>
        {
            public App.Bases.GraphNode node;

            internal ElementReadStep(App.Bases.GraphNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// Same rule as ChildReaderFactory2: recognized elements are read, and others are
            /// skipped.
            /// </summary>
            public override UnitParser Invoke(XmlReader reader)
            {
                if (node.ReadXml(reader))
                {
                    return XmlDefaults.Default.Zero();
                }
                return XmlParser.Skip<Unit>();
            }
        }

        /// <summary>
        /// Same wiring as ChildReaderFactory, binding the current reader to ElementReadStep.
        /// </summary>
        internal sealed class ElementReadFactory : FSharpFunc<Unit, UnitParser>
        {
            public App.Bases.GraphNode node;

            internal ElementReadFactory(App.Bases.GraphNode node)
            {
                this.node = node;
            }

            public override UnitParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Reader, new ElementReadStep(node));
            }
        }

        /// <summary>
        /// host is an F# ref cell. The handler reads host.Value when it fires, so it sees a context
        /// set after the handler was built.
        /// </summary>
        internal sealed class HostAttachHandler : FSharpFunc<EventArgs, Unit>
        {
            public CompositeGraphElement element;
            public FSharpRef<ModelContext> host;

            internal HostAttachHandler(CompositeGraphElement element, FSharpRef<ModelContext> host)
            {
                this.element = element;
                this.host = host;
            }

            public override Unit Invoke(EventArgs args)
            {
                // The three SetAction calls pass the binding value, the element itself and the
                // binding option to the host node. HostDetachHandler clears the same three slots
                // with None.
                host.Value.GetNode().SetAction(element.GetBindingValue());
                host.Value.GetNode().SetHandler(FSharpOption<INamedItem>.Some(element));
                host.Value.GetNode().SetFocus(element.GetBindingOption());
                return null;
            }
        }

        /// <summary>
        /// Clears focus, handler and action, the reverse of the order in which HostAttachHandler
        /// sets them.
        /// </summary>
        internal sealed class HostDetachHandler : FSharpFunc<EventArgs, Unit>
        {
            public FSharpRef<ModelContext> host;

            internal HostDetachHandler(FSharpRef<ModelContext> host)
            {
                this.host = host;
            }

            public override Unit Invoke(EventArgs args)
            {
                host.Value.GetNode().SetFocus(FSharpOption<IDocumentNode>.None);
                host.Value.GetNode().SetHandler(FSharpOption<INamedItem>.None);
                host.Value.GetNode().SetAction(FSharpOption<ActionRegister>.None);
                return null;
            }
        }

        /// <summary>
        /// Second step of the element chain: guid, text, presentable, description, then contents.
        /// </summary>
        internal sealed class ElementTextReader : FSharpFunc<string, UnitParser>
        {
            public ModelContext host;

            internal ElementTextReader(ModelContext host)
            {
                this.host = host;
            }

            public override UnitParser Invoke(string guid)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("text"), new ElementPresentableReader(host, guid));
            }
        }

        /// <summary>
        /// Carries guid and text while the presentable attribute is read as raw text.
        /// </summary>
        internal sealed class ElementPresentableReader : FSharpFunc<string, UnitParser>
        {
            public ModelContext host;
            public string guid;

            internal ElementPresentableReader(ModelContext host, string guid)
            {
                this.host = host;
                this.guid = guid;
            }

            public override UnitParser Invoke(string text)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("presentable"), new ElementDescriptionReader(host, guid, text));
            }
        }

        /// <summary>
        /// Carries guid, text and presentable while the description attribute is read.
        /// </summary>
        internal sealed class ElementDescriptionReader : FSharpFunc<string, UnitParser>
        {
            public ModelContext host;
            public string guid;
            public string text;

            internal ElementDescriptionReader(ModelContext host, string guid, string text)
            {
                this.host = host;
                this.guid = guid;
                this.text = text;
            }

            public override UnitParser Invoke(string presentable)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("description"), new ElementContentReader(host, guid, text, presentable));
            }
        }

        internal sealed class ElementContentReader : FSharpFunc<string, UnitParser>
        {
            public ModelContext host;
            public string guid;
            public string text;
            public string presentable;

            internal ElementContentReader(ModelContext host, string guid, string text, string presentable)
            {
                this.host = host;
                this.guid = guid;
                this.text = text;
                this.presentable = presentable;
            }

            public override UnitParser Invoke(string description)
            {
                // An empty or missing text attribute falls back to the default name "Module".
                string name = string.IsNullOrEmpty(text) ? "Module" : text;
                // Same exact "true" rule as graph-presentable. A missing or different value means
                // not presentable.
                bool isPresentable = string.Equals(presentable, "true");
                // Example: text "", presentable "True" and description d give name "Module" and
                // isPresentable false, which are passed with guid and d to ReferenceBinderThird.
                return XmlDefaults.Default.Bind(GraphReaders.ReadContents(), new ReferenceBinderThird(host, guid, description, name, isPresentable));
            }
        }

        /// <summary>
        /// First step of the element chain. It reads guid and starts the chain with the captured
        /// host.
        /// </summary>
        internal sealed class ElementGuidReader : FSharpFunc<Unit, UnitParser>
        {
            public ModelContext host;

            internal ElementGuidReader(ModelContext host)
            {
                this.host = host;
            }

            public override UnitParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("guid"), new ElementTextReader(host));
            }
        }

        /// <summary>
        /// Passes each item to the captured tracker.
        /// </summary>
        internal sealed class TrackAction : FSharpFunc<INamedItem, Unit>
        {
            public ItemTracker tracker;

            internal TrackAction(ItemTracker tracker)
            {
                this.tracker = tracker;
            }

            public override Unit Invoke(INamedItem item)
            {
                tracker.Track(item);
                return null;
            }
        }

        /// <summary>
        /// After the name attribute, it reads node-guid and continues in TemplateValueReader with
        /// the same template.
        /// </summary>
        internal sealed class TemplateGuidReader<T0> : FSharpFunc<string, OperationParser>
        {
            public App.Abstractions.OperationTemplate<T0> template;

            internal TemplateGuidReader(App.Abstractions.OperationTemplate<T0> template)
            {
                this.template = template;
            }

            public override OperationParser Invoke(string name)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("node-guid"), new TemplateValueReader<T0>(template, name));
            }
        }

        internal sealed partial class TemplateValueReader<T0> : FSharpFunc<string, OperationParser>
        {
            /// <summary>
            /// template and name are carried unchanged to the next step.
            /// </summary>
            public App.Abstractions.OperationTemplate<T0> template;
            public string name;

            internal TemplateValueReader(App.Abstractions.OperationTemplate<T0> template, string name)
            {
                this.template = template;
                this.name = name;
            }
        }

        internal sealed partial class TemplateOpBuilder<T0> : FSharpFunc<T0, OperationParser>
        {
            /// <summary>
            /// nodeGuid joins template and name as the state known before the T0 value arrives as
            /// this function's input.
            /// </summary>
            public App.Abstractions.OperationTemplate<T0> template;
            public string name;
            public string nodeGuid;

            internal TemplateOpBuilder(App.Abstractions.OperationTemplate<T0> template, string name, string nodeGuid)
            {
                this.template = template;
                this.name = name;
                this.nodeGuid = nodeGuid;
            }
        }

        /// <summary>
        /// Entry of the template chain: name, node-guid, value, then operation. The template fixes
        /// the type T0 of the value.
        /// </summary>
        internal sealed class TemplateNameReader<T0> : FSharpFunc<Unit, OperationParser>
        {
            public App.Abstractions.OperationTemplate<T0> template;

            internal TemplateNameReader(App.Abstractions.OperationTemplate<T0> template)
            {
                this.template = template;
            }

            public override OperationParser Invoke(Unit unit)
            {
                return XmlDefaults.Default.Bind(XmlParser.Attribute("name"), new TemplateGuidReader<T0>(template));
            }
        }

        internal sealed partial class TemplateOpFactory<T0> : FSharpFunc<Unit, OperationParser>
        {
            /// <summary>
            /// Holds template, name and the value read, ready for building the operation.
            /// </summary>
            public App.Abstractions.OperationTemplate<T0> template;
            public string name;
            public T0 value;

            internal TemplateOpFactory(App.Abstractions.OperationTemplate<T0> template, string name, T0 value)
            {
                this.template = template;
                this.name = name;
                this.value = value;
            }
        }

        /// <summary>
        /// Passes each item to operation.Include. ExcludeAction is the counterpart that calls
        /// Exclude.
        /// </summary>
        internal sealed class IncludeAction : FSharpFunc<INamedItem, Unit>
        {
            public ItemOperation operation;

            internal IncludeAction(ItemOperation operation)
            {
                this.operation = operation;
            }

            public override Unit Invoke(INamedItem item)
            {
                operation.Include(item);
                return null;
            }
        }

        /// <summary>
        /// Passes each item to operation.Exclude on the captured operation.
        /// </summary>
        internal sealed class ExcludeAction : FSharpFunc<INamedItem, Unit>
        {
            public ItemOperation operation;

            internal ExcludeAction(ItemOperation operation)
            {
                this.operation = operation;
            }

            public override Unit Invoke(INamedItem item)
            {
                operation.Exclude(item);
                return null;
            }
        }
    }
}
