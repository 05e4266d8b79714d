namespace App.Events;

using System;
using System.Collections.Generic;
using App.Bases;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using XmlParsing;

/// <summary>
/// Keeps the registered shape handlers.
/// </summary>
[Serializable]
public static class ShapeRegistry
{
    /// <summary>
    /// The order of this list is the order in which Collect runs the handlers. Prepend puts a
    /// handler first.
    /// </summary>
    internal static FSharpList<DirectionalBase> Items;

    internal static int InitState;

    /// <summary>
    /// Touching GraphSerializerSetup.InitStage runs that type's static initialization before any
    /// registry member is used.
    /// </summary>
    static ShapeRegistry()
    {
        GraphSerializerSetup.InitStage = 0;
        _ = GraphSerializerSetup.InitStage;
    }

    /// <summary>
    /// Adds a handler in front of the others.
    /// </summary>
    public static void Prepend(DirectionalBase shape)
    {
        Items = FSharpList<DirectionalBase>.Cons(shape, Items);
    }

    /// <summary>
    /// Adds a handler after the others.
    /// </summary>
    public static void Append(DirectionalBase shape)
    {
        // Appending copies the whole list, while Prepend only adds one cell.
        Items = Operators.op_Append(Items,
            FSharpList<DirectionalBase>.Cons(shape, FSharpList<DirectionalBase>.Empty));
    }

    /// <summary>
    /// Collects the elements and links from the given nodes.
    /// </summary>
    /// <param name="diagram">The diagram node.</param>
    /// <param name="nodes">The nodes to visit.</param>
    /// <param name="filter">Determines whether a node is taken.</param>
    public static Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>> Collect(
        Node diagram, IEnumerable<GraphNode> nodes, FSharpFunc<GraphNode, bool> filter)
    {
        var elements = new List<GraphNode>();
        var relations = new List<RelationPair>();
        var pending = new List<ChangeItem>();
        var deferred = new List<ChangeItem>();

        IBatchListener listener = new GraphSerializerSetup.BatchCollector(
            elements, relations, pending, deferred);

        // Every handler traverses all the nodes, so the sequence is enumerated once per handler.
        foreach (var shape in Items)
        {
            var visitor = new GraphSerializerSetup.DirectionalVisitor(
                filter, elements, relations, listener, shape);
            GraphNode.Traverse(nodes, visitor);
        }

        var resolved = new Dictionary<GraphNode, GraphNode>();
        var links = new List<RelationPair>();

        // Deferred relations resolve before pending ones. Both passes share one map, so pending
        // entries see what the deferred pass added.
        foreach (var item in deferred)
        {
            item.Resolve(resolved, links);
        }

        foreach (var item in pending)
        {
            item.Resolve(resolved, links);
        }

        // Only nodes placed in the resolved map are returned, not the collected elements. The
        // values come from the dictionary in no set order.
        return new Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>>(
            resolved.Values, links);
    }
}
