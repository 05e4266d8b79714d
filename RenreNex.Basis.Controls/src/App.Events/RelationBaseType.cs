using System;
using App.Bases;
using Microsoft.FSharp.Core;

namespace App.Events
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public delegate bool RelationPredicate(GraphNode node);

    /// <summary>
    /// What a walk over nodes and their relations is told of each.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface INodeVisitor
    {
        /// <summary>
        /// False stops the walk at the node.
        /// </summary>
        bool VisitNode(GraphNode node);

        /// <summary>
        /// False keeps the walk from following the relation.
        /// </summary>
        bool VisitRelation(GraphNode node, RelationPair relation);
    }

    /// <summary>
    /// A rule that decides for the nodes and relations it is shown whether they take part in a
    /// change of the graph, and tells the scope listener of them.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class RelationBaseType
    {
        public abstract bool Evaluate(IScopeListener scope, RelationPredicate predicate, GraphNode node);

        public virtual bool Evaluate(IScopeListener scope, RelationPredicate predicate, GraphNode node, RelationPair pair)
        {
            return true;
        }
    }

    /// <summary>
    /// A rule that decides which nodes and relations a collection follows, and hands them to the
    /// batch listener.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class DirectionalBase
    {
        public abstract bool EvaluateDirectional(IBatchListener listener, RelationPredicate predicate, GraphNode node);

        public virtual bool EvaluateDirectional(IBatchListener listener, RelationPredicate predicate, GraphNode node, RelationPair pair)
        {
            return true;
        }
    }

    /// <summary>
    /// Which way a relation carries the nodes it joins along when one of them is taken: from
    /// source to target, from target to source, from source to target while the target has no
    /// other relation, or not at all.
    /// </summary>
    [Serializable]
    public sealed class RelationDirection
    {
        public static class Tags
        {
            public const int None = 0;

            public const int Forward = 1;

            public const int Backward = 2;

            public const int Conditional = 3;
        }

        internal readonly int tag;

        private RelationDirection(int tag)
        {
            this.tag = tag;
        }

        public static readonly RelationDirection None = new RelationDirection(Tags.None);

        public static readonly RelationDirection Forward = new RelationDirection(Tags.Forward);

        public static readonly RelationDirection Backward = new RelationDirection(Tags.Backward);

        public static readonly RelationDirection Conditional = new RelationDirection(Tags.Conditional);

        public int Tag
        {
            get { return this.tag; }
        }

        /// <summary>
        /// A composition carries its parts, an aggregation its parts that no one else holds, an
        /// addition and a reference carry what they point to back to the node that points, and an
        /// association carries nothing.
        /// </summary>
        public static RelationDirection Of(RelationType type)
        {
            switch (type.Tag)
            {
                case 0:
                    return Forward;
                case 1:
                    return Conditional;
                case 2:
                case 4:
                    return Backward;
                default:
                    return None;
            }
        }
    }
}
