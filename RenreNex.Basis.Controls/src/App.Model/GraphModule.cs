/*
 * Implements undoable document operations on graph nodes, along with the composite and subgraph
 * elements they act on. Factories turn a node or relation pair into either a writer, which replays
 * a change and serialises it as XML, or a patch step. Before building a step, a factory registers
 * the involved nodes as document attributes so that Execute and Undo can look them up by key, and
 * the step's SetDirty removes those attributes again. Relation steps and writers add or remove a
 * pair in the source node's owner only at the marker level that their inner and outer flags match.
 * Composite elements forward serialisation, reading, attachment and lifecycle calls to their child
 * elements after the base class, and subgraph elements carry a nested graph that is copied,
 * connected or merged along with them.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using App.Bases;
using App.Contracts;
using App.Events;
using XmlParsing;

#nullable enable

namespace App.Model
{
    public partial class GraphPresentable : OperationWriterBase
    {
        /// <summary>
        /// Looks the node up in the document's children by key and casts it to Node, so the key
        /// must resolve to a Node or the cast throws.
        /// </summary>
        public override void Execute(IDocumentNode document, Marker marker)
        {
            ((Node)document.Children()[key]).SetVisible(visible);
        }

        /// <summary>
        /// Writes a single graph-presentable element with the key as its guid attribute and the
        /// visibility as the text true or false.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("graph-presentable");
            writer.WriteAttributeString("guid", key);
            writer.WriteString(visible ? "true" : "false");
            writer.WriteEndElement();
        }

        /// <summary>
        /// The instance kind and the static descriptor both return the same Reader, so the reader
        /// is reachable without an instance.
        /// </summary>
        public override IOperationReader OperationKind => Reader;

        public static IOperationReader SharedDescriptor => Reader;
    }

    public partial class OperationRule : PatchStepBase
    {
        /// <summary>
        /// Undo restores oldValue and Execute applies newValue on the node found under key, so the
        /// key must still be registered in the document when either one runs.
        /// </summary>
        public override void Undo(Marker marker, ElementMode mode)
        {
            ((Node)document.Children()[key]).SetVisible(oldValue);
        }

        public override void Execute(Marker marker, ElementMode mode)
        {
            ((Node)document.Children()[key]).SetVisible(newValue);
        }

        /// <summary>
        /// Drops the document attribute that PresentableFactory.CreateFor registered under this
        /// key, then lets the base handle the flag.
        /// </summary>
        public override void SetDirty(bool dirty)
        {
            document.RemoveAttribute(key);
            base.SetDirty(dirty);
        }
    }

    public partial class PresentableFactory : OperationSourceBase
    {
        /// <summary>
        /// Always ready and never complete, unlike OperationFactory, whose flags follow its forward
        /// and backward settings.
        /// </summary>
        public override bool IsReady => true;

        public override bool IsComplete => false;

        /// <summary>
        /// The writer carries only the node label and the new value; it keeps no old value.
        /// </summary>
        public override IOperationWriter Create()
        {
            return new GraphPresentable(node.GetLabel(), newValue);
        }

        /// <summary>
        /// Registers the node under its label first, because the returned step resolves the node
        /// through document.Children()[key] using that same label.
        /// </summary>
        public override IPatchStep CreateFor(IDocumentNode document)
        {
            document.AddAttribute(node.GetLabel(), node);
            return new OperationRule(document, node.GetLabel(), oldValue, newValue);
        }
    }

    public partial class RelationOperation : PatchStepBase
    {
        /// <summary>
        /// Undo adds when the operation is a removal and removes when it is an add. Execute below
        /// does the reverse, and Execute in OperationPresentable matches this Execute.
        /// </summary>
        public override void Undo(Marker marker, ElementMode mode)
        {
            // Exactly one of inner and outer may be set, and it must match the marker. An outer
            // marker needs outer true and inner false, and an inner marker needs the reverse. Any
            // other combination throws before the document is touched.
            if (inner != !marker.IsOuter)
            {
                throw new Exception("Illegal inner level");
            }
            if (outer != marker.IsOuter)
            {
                throw new Exception("Illegal outer level");
            }
            // Nothing changes unless both keys pass RequireElement, and the && skips the target
            // check once the source check fails.
            if (ElementChecks.RequireElement(marker, sourceKey, document) && ElementChecks.RequireElement(marker, targetKey, document))
            {
                GraphNode source = (GraphNode)document.Children()[sourceKey];
                GraphNode target = (GraphNode)document.Children()[targetKey];
                // The pair is built anew from the relation kind and the two resolved nodes on
                // every call, and the change always goes to the source node's owner, never the
                // target's.
                RelationPair pair = new RelationPair(relation, source, target);
                if (operation.IsRemove)
                {
                    source.Owner().Add(pair);
                }
                else
                {
                    source.Owner().Remove(pair);
                }
            }
        }

        public override void Execute(Marker marker, ElementMode mode)
        {
            if (inner != !marker.IsOuter)
            {
                throw new Exception("Illegal inner level");
            }
            if (outer != marker.IsOuter)
            {
                throw new Exception("Illegal outer level");
            }
            if (ElementChecks.RequireElement(marker, sourceKey, document) && ElementChecks.RequireElement(marker, targetKey, document))
            {
                GraphNode source = (GraphNode)document.Children()[sourceKey];
                GraphNode target = (GraphNode)document.Children()[targetKey];
                RelationPair pair = new RelationPair(relation, source, target);
                if (operation.IsRemove)
                {
                    source.Owner().Remove(pair);
                }
                else
                {
                    source.Owner().Add(pair);
                }
            }
        }

        /// <summary>
        /// Removes both endpoint attributes registered by OperationFactory.CreateFor before the
        /// base handles the flag.
        /// </summary>
        public override void SetDirty(bool dirty)
        {
            document.RemoveAttribute(sourceKey);
            document.RemoveAttribute(targetKey);
            base.SetDirty(dirty);
        }
    }

    public partial class OperationPresentable : OperationWriterBase
    {
        /// <summary>
        /// Applies the same level rule and element checks as RelationOperation.Execute, but works
        /// on the document passed in rather than a stored one.
        /// </summary>
        public override void Execute(IDocumentNode document, Marker marker)
        {
            if (inner != !marker.IsOuter)
            {
                throw new Exception("Illegal inner level");
            }
            if (outer != marker.IsOuter)
            {
                throw new Exception("Illegal outer level");
            }
            if (ElementChecks.RequireElement(marker, sourceKey, document) && ElementChecks.RequireElement(marker, targetKey, document))
            {
                GraphNode source = (GraphNode)document.Children()[sourceKey];
                GraphNode target = (GraphNode)document.Children()[targetKey];
                RelationPair pair = new RelationPair(relation, source, target);
                if (operation.IsRemove)
                {
                    source.Owner().Remove(pair);
                }
                else
                {
                    source.Owner().Add(pair);
                }
            }
        }

        /// <summary>
        /// Writes an op element whose op attribute is RemoveRelation or AddRelation, with inner and
        /// outer as XML booleans. The endpoints and relation are then written inside the same
        /// element through RelationWriter.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("op");
            writer.WriteAttributeString("name", KindName);
            writer.WriteAttributeString("op", operation.IsRemove ? "RemoveRelation" : "AddRelation");
            writer.WriteAttributeString("inner", XmlConvert.ToString(inner));
            writer.WriteAttributeString("outer", XmlConvert.ToString(outer));
            RelationWriter.WriteRelation(writer, sourceKey, targetKey, relation);
            writer.WriteEndElement();
        }

        public override IOperationReader OperationKind => Reader;

        public static IOperationReader SharedDescriptor => Reader;
    }

    public partial class OperationFactory : OperationSourceBase
    {
        /// <summary>
        /// Readiness and completion mirror the forward and backward flags, which are also passed on
        /// to the writer and step this factory creates.
        /// </summary>
        public override bool IsReady => forward;

        public override bool IsComplete => backward;

        /// <summary>
        /// The writer stores node names rather than nodes, so those names must resolve in whatever
        /// document it later runs against.
        /// </summary>
        public override IOperationWriter Create()
        {
            GraphNode source = pair.Source;
            GraphNode target = pair.Target;
            return new OperationPresentable(operation, source.GetName(), target.GetName(), pair.Kind, forward, backward);
        }

        public override IPatchStep CreateFor(IDocumentNode document)
        {
            GraphNode source = pair.Source;
            GraphNode target = pair.Target;
            // Both endpoints are registered under their names so that document.Children()[name]
            // resolves them during Execute and Undo.
            document.AddAttribute(source.GetName(), source);
            document.AddAttribute(target.GetName(), target);
            return new RelationOperation(document, operation, source.GetName(), target.GetName(), pair.Kind, forward, backward);
        }
    }

    internal partial class RelationBatch : App.Abstractions.GraphNodeBase
    {
        /// <summary>
        /// Cons prepends, so items holds nodes in reverse order of addition; adding a and then b
        /// gives [b; a].
        /// </summary>
        internal void Add(GraphNode node)
        {
            items = FSharpList<GraphNode>.Cons(node, items);
        }

        /// <summary>
        /// Hands the whole list to the target's scope when scoped is set and to its network
        /// otherwise, never both.
        /// </summary>
        public override void Flush()
        {
            if (scoped)
            {
                target.Scope().AddNodes(items);
                return;
            }
            target.Network().AddNodes(items);
        }
    }

    public abstract partial class CompositeGraphElement : GraphNode
    {
        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            foreach (App.Bases.GraphNode element in Elements)
            {
                element.WriteXml(writer);
            }
        }

        /// <summary>
        /// Folds from the last element to the first. With elements e0 and e1 the result is e0 +++
        /// (e1 +++ base), so each child reader is combined ahead of the base reader in element
        /// order.
        /// </summary>
        public override FSharpFunc<XmlReader, ParseResult<Unit>> CreateReaderFunction()
        {
            FSharpFunc<XmlReader, ParseResult<Unit>> reader = base.CreateReaderFunction();
            FSharpFunc<XmlReader, ParseResult<Unit>>[] readers =
                Array.ConvertAll(Elements, element => element.CreateReaderFunction());
            for (int i = readers.Length - 1; i >= 0; i--)
            {
                reader = XmlCombinators.op_PlusPlusPlus<Unit>(readers[i], reader);
            }
            return reader;
        }

        public override void Refresh()
        {
            base.Refresh();
            foreach (App.Bases.GraphNode element in Elements)
            {
                element.Refresh();
            }
        }

        /// <summary>
        /// The other node is cast to CompositeGraphElement and its elements are zipped with these
        /// by position. F# Array.zip throws when the two arrays differ in length, so both
        /// composites need the same number of elements.
        /// </summary>
        public override void Attach(GraphNode other)
        {
            base.Attach(other);
            Tuple<App.Bases.GraphNode, App.Bases.GraphNode>[] pairs =
                ArrayModule.Zip(Elements, ((CompositeGraphElement)other).Elements);
            foreach (Tuple<App.Bases.GraphNode, App.Bases.GraphNode> pair in pairs)
            {
                pair.Item1.Attach(pair.Item2);
            }
        }

        /// <summary>
        /// Uses the same pairing as Attach: the base link runs first, then each child links to the
        /// child at the same position, sharing one change set and mode.
        /// </summary>
        public override void Link(GraphNode other, ChangeSet changes, ChangeMode mode)
        {
            base.Link(other, changes, mode);
            Tuple<App.Bases.GraphNode, App.Bases.GraphNode>[] pairs =
                ArrayModule.Zip(Elements, ((CompositeGraphElement)other).Elements);
            foreach (Tuple<App.Bases.GraphNode, App.Bases.GraphNode> pair in pairs)
            {
                pair.Item1.Link(pair.Item2, changes, mode);
            }
        }

        /// <summary>
        /// The base connect runs first, then children connect pairwise by position with the same
        /// change set.
        /// </summary>
        public override void Connect(GraphNode other, ChangeSet changes)
        {
            base.Connect(other, changes);
            Tuple<App.Bases.GraphNode, App.Bases.GraphNode>[] pairs =
                ArrayModule.Zip(Elements, ((CompositeGraphElement)other).Elements);
            foreach (Tuple<App.Bases.GraphNode, App.Bases.GraphNode> pair in pairs)
            {
                pair.Item1.Connect(pair.Item2, changes);
            }
        }

        /// <summary>
        /// Children are compared only when the base allows detaching, and the result then comes
        /// from UnionComparer over all position-matched pairs.
        /// </summary>
        public override bool CanDetach(GraphNode other)
        {
            if (base.CanDetach(other))
            {
                Tuple<App.Bases.GraphNode, App.Bases.GraphNode>[] pairs =
                    ArrayModule.Zip(Elements, ((CompositeGraphElement)other).Elements);
                return UnionComparer.AllPairsEqual(pairs, pairs.Length, 0);
            }
            return false;
        }

        /// <summary>
        /// Runs the base first, then each child in element order; OnDetached below keeps the same
        /// order.
        /// </summary>
        public override void OnAttached()
        {
            base.OnAttached();
            foreach (App.Bases.GraphNode element in Elements)
            {
                element.OnAttached();
            }
        }

        public override void OnDetached()
        {
            base.OnDetached();
            foreach (App.Bases.GraphNode element in Elements)
            {
                element.OnDetached();
            }
        }
    }

    public abstract partial class GraphElementHolder : Node
    {
        /// <summary>
        /// Runs the base ClearPath before the held Element is detached.
        /// </summary>
        public override void ClearPath()
        {
            base.ClearPath();
            App.Bases.GraphNode element = Element;
            // Detaches the node that holds the graph after the base path is cleared.
            element.Detach();
        }
    }

    public partial class SubgraphElement : App.Bases.GraphNode
    {
        /// <summary>
        /// The id is created lazily: the first read stores a new lower-case GUID string. The setter
        /// works only while no id exists, so setting after any read, or setting twice, throws.
        /// </summary>
        internal string GraphId
        {
            get
            {
                if (graphId == null)
                {
                    graphId = FSharpOption<string>.Some(Guid.NewGuid().ToString().ToLower());
                }
                return graphId.Value;
            }
            set
            {
                if (graphId != null)
                {
                    throw new Exception("Cannot update the graph id.");
                }
                graphId = FSharpOption<string>.Some(value);
            }
        }

        public GraphElementHolder Graph => graph.Value;

        /// <summary>
        /// The nested graph is written by GraphXml after the base content.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            GraphXml.Write(writer, Graph);
        }

        /// <summary>
        /// Reads a graph element whose content goes through GraphContentReader wrapped in Delay,
        /// then combines it with the base reader via +++.
        /// </summary>
        public override FSharpFunc<XmlReader, ParseResult<Unit>> CreateReaderFunction() =>
            XmlCombinators.op_PlusPlusPlus<Unit>(
                XmlParser.Element<Unit>("graph", XmlDefaults.Default.Delay<Unit>(GraphContentReader)),
                base.CreateReaderFunction());

        /// <summary>
        /// Copies the other subgraph's contents by exporting the nodes and relation pairs of its
        /// network and importing them into this graph's network.
        /// </summary>
        public override void Attach(App.Bases.GraphNode other)
        {
            base.Attach(other);
            SubgraphElement source = (SubgraphElement)other;
            Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>> contents = source.Graph.Network().Export();
            Graph.Network().Import(contents.Item1, contents.Item2);
        }

        /// <summary>
        /// After the base link, the nested graphs are connected only when the change set is
        /// backward; forward changes stop at the base.
        /// </summary>
        public override void Link(App.Bases.GraphNode other, ChangeSet changes, ChangeMode mode)
        {
            base.Link(other, changes, mode);
            if (!changes.IsBackward)
            {
                return;
            }
            SubgraphElement source = (SubgraphElement)other;
            Graph.Connect(source.Graph, mode);
        }

        /// <summary>
        /// As with Link, the nested graph is merged with the other's only for a backward change
        /// set.
        /// </summary>
        public override void Connect(App.Bases.GraphNode other, ChangeSet changes)
        {
            base.Connect(other, changes);
            if (!changes.IsBackward)
            {
                return;
            }
            SubgraphElement source = (SubgraphElement)other;
            Graph.Merge(source.Graph);
        }
    }

    public abstract partial class ElementStep : PatchStepBase
    {
        /// <summary>
        /// Both directions go through InvokeOnElement with the same key and document, differing
        /// only in whether UndoAction or ExecuteAction is passed.
        /// </summary>
        public override void Undo(Marker marker, ElementMode mode)
        {
            ElementChecks.InvokeOnElement(marker, key, UndoAction, document);
        }

        public override void Execute(Marker marker, ElementMode mode)
        {
            ElementChecks.InvokeOnElement(marker, key, ExecuteAction, document);
        }
    }
}
