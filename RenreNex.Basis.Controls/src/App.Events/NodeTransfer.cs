using System;
using System.Collections.Generic;
using App.Bases;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Events
{
    /// <summary>
    /// Takes the nodes the predicate picks out of a graph, with their relations: prototypes from
    /// its prototypes, other nodes from its ordinary nodes.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public static class NodeTransfer
    {
        public static void Transfer(Node parent, IEnumerable<GraphNode> nodes, FSharpFunc<GraphNode, bool> predicate, bool prototype)
        {
            FSharpList<GraphNode> picked = ListModule.OfSeq(SeqModule.Filter(predicate, nodes));
            if (prototype)
            {
                parent.RemoveDependencies(picked);
            }
            else
            {
                parent.RemoveInputs(picked);
            }
        }
    }

    /// <summary>
    /// The nodes of a view of a graph that the predicate picks, and the relations among them.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public static class NodePartition
    {
        public static Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>> Split(Node parent, IEnumerable<GraphNode> view, FSharpFunc<GraphNode, bool> predicate)
        {
            List<GraphNode> nodes = new List<GraphNode>(SeqModule.Filter(predicate, view));
            HashSet<GraphNode> members = new HashSet<GraphNode>(nodes, GraphNode.ReferenceComparer.Instance);
            List<RelationPair> relations = new List<RelationPair>();
            foreach (GraphNode node in nodes)
            {
                foreach (RelationPair relation in node.Owner())
                {
                    if (object.ReferenceEquals(relation.Source, node) && members.Contains(relation.Target))
                    {
                        relations.Add(relation);
                    }
                }
            }
            return new Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>>(nodes, relations);
        }
    }
}
