/*
 * Judges whether a directed edge between graph nodes is allowed, by the numeric tag of its
 * direction's kind. CheckRelation answers for a node on a given linker, and IsCompatible answers
 * for a single given end; tag 4 is refused in every branch of both.
 */
using System;
using Microsoft.FSharp.Core;

namespace Editing
{
    /// <summary>
    /// Decides whether the relation is allowed for its direction.
    /// </summary>
    [Serializable]
    public abstract class RelationEvaluator : a.Handler
    {
        /// <summary>
        /// Checks the relation from the side of the given node.
        /// </summary>
        public virtual Boolean CheckRelation(a.Context context, a.Matcher matcher, GraphNode2 node, a.EdgeLinker linker)
        {
            // Source is tested first, so a node at both ends of the linker gets the source rules.
            if (Equals(linker.Source, node))
            {
                switch (linker.Direction.Kind.Tag)
                {
                    // Tag 1 defers to Matches with the other end and the linker.
                    case 1:
                        return Matches(matcher, linker.Target, linker);
                    case 3:
                    case 4:
                        return false;
                    default:
                        return true;
                }
            }
            // As target, tags 2 and 4 are refused, which differs from the source rules above.
            if (Equals(linker.Target, node))
            {
                switch (linker.Direction.Kind.Tag)
                {
                    case 2:
                    case 4:
                        return false;
                    default:
                        return true;
                }
            }
            throw new Exception("Illegal relation");
        }

        /// <summary>
        /// Checks whether exactly one end of the relation fits the direction.
        /// </summary>
        public static Boolean IsCompatible(a.Direction direction, FSharpOption<GraphNode2> source, FSharpOption<GraphNode2> target)
        {
            // A null FSharpOption is None, so exactly one end must be Some; both or neither
            // throws.
            if (source != null)
            {
                if (target != null)
                {
                    throw new Exception("Illegal relation");
                }
                switch (direction.Kind.Tag)
                {
                    case 2:
                    case 4:
                        return false;
                    default:
                        return true;
                }
            }
            if (target == null)
            {
                throw new Exception("Illegal relation");
            }
            GraphNode2 node = target.Value;
            switch (direction.Kind.Tag)
            {
                case 1:
                    // With only a target, tag 1 passes only while that node has no links: a count
                    // of 0 gives true, 2 gives false.
                    return node.Links.Items.Count == 0;
                case 3:
                case 4:
                    return false;
                default:
                    return true;
            }
        }
    }
}
