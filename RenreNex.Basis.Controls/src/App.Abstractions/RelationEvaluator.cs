/*
 * Decides whether a relation between graph nodes applies, based on the direction tag of the
 * relation kind and which end of the pair a node sits on. Evaluate and EvaluateDirectional take a
 * node that must be the source or the target of the pair. IsAllowed takes two optional nodes, of
 * which exactly one must be present. Each method throws when its input fits none of these cases,
 * and conditional relations defer to a predicate or to the owner count of a node.
 */
using System;

using Microsoft.FSharp.Core;

using App.Events;

#nullable enable

namespace App.Abstractions;

public abstract class RelationEvaluator : RelationBaseType {

    /// <summary>
    /// On the source side, a conditional relation asks Accepts about the far end (the target),
    /// backward and none give false, and every other tag gives true. On the target side, forward
    /// and none give false and every other tag gives true. A node equal to both ends is judged as
    /// the source.
    /// </summary>
    public virtual bool Evaluate(IScopeListener scope, RelationPredicate predicate, App.Bases.GraphNode node, RelationPair pair) {
        if (Equals(pair.Source, node)) {
            switch (pair.Kind.Direction.Tag) {
                case RelationDirection.Tags.Conditional:
                    return Accepts(predicate, pair.Target, pair);
                case RelationDirection.Tags.Backward:
                case RelationDirection.Tags.None:
                    return false;
                default:
                    return true;
            }
        }
        if (Equals(pair.Target, node)) {
            switch (pair.Kind.Direction.Tag) {
                case RelationDirection.Tags.Forward:
                case RelationDirection.Tags.None:
                    return false;
                default:
                    return true;
            }
        }
        throw new Exception("Illegal relation");
    }

    /// <summary>
    /// Whether the node at the far end of a conditional relation is taken.
    /// </summary>
    public virtual bool Accepts(RelationPredicate predicate, App.Bases.GraphNode node, RelationPair pair) {
        return predicate.Invoke(node);
    }

    /// <summary>
    /// A null option means absent. With only first present, forward and none are refused. With only
    /// second present, a conditional relation is allowed only when the owner of the second node has
    /// a count of zero. Both present or both absent throws.
    /// </summary>
    public static bool IsAllowed(RelationFunctor relation, FSharpOption<App.Bases.GraphNode>? first, FSharpOption<App.Bases.GraphNode>? second) {
        if (first != null && second == null) {
            switch (relation.Direction.Tag) {
                case RelationDirection.Tags.Forward:
                case RelationDirection.Tags.None:
                    return false;
                default:
                    return true;
            }
        }
        if (first == null && second != null) {
            App.Bases.GraphNode node = second.Value;
            switch (relation.Direction.Tag) {
                case RelationDirection.Tags.Conditional:
                    return node.Owner().Count() == 0;
                case RelationDirection.Tags.Backward:
                case RelationDirection.Tags.None:
                    return false;
                default:
                    return true;
            }
        }
        throw new Exception("Illegal relation");
    }

}

public abstract class DirectionalRelationEvaluator : DirectionalBase {

    public virtual bool EvaluateDirectional(IBatchListener listener, RelationPredicate predicate, App.Bases.GraphNode node, RelationPair pair) {
        if (Equals(pair.Source, node)) {
            switch (pair.Kind.Direction.Tag) {
                case RelationDirection.Tags.None:
                    return false;
                default:
                    return true;
            }
        }
        if (Equals(pair.Target, node)) {
            switch (pair.Kind.Direction.Tag) {
                case RelationDirection.Tags.Conditional:
                    // Unlike Evaluate, the predicate here is tested on the given node itself,
                    // which is the target, and only on the target side. On the source side every
                    // tag except none gives true.
                    return predicate.Invoke(node);
                case RelationDirection.Tags.Backward:
                case RelationDirection.Tags.None:
                    return false;
                default:
                    return true;
            }
        }
        throw new Exception("Illegal relation");
    }

}
