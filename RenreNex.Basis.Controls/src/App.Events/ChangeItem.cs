using System;
using System.Collections.Generic;
using App.Bases;
using Microsoft.FSharp.Core;

namespace App.Events
{
    /// <summary>
    /// What a collection of related nodes takes along, resolved once the collection is complete:
    /// a node is taken as itself, a relation only when both of its ends were taken.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class ChangeItem
    {
        public abstract void Resolve(Dictionary<GraphNode, GraphNode> resolved, List<RelationPair> links);
    }

    [Serializable]
    public sealed class RelationBatchItem : ChangeItem
    {
        internal readonly RelationPair relation;

        public RelationBatchItem(RelationPair relation)
        {
            this.relation = relation;
        }

        public override void Resolve(Dictionary<GraphNode, GraphNode> resolved, List<RelationPair> links)
        {
            GraphNode source;
            GraphNode target;
            if (resolved.TryGetValue(this.relation.Source, out source) && resolved.TryGetValue(this.relation.Target, out target))
            {
                links.Add(new RelationPair(this.relation.Kind, source, target));
            }
        }
    }
}
