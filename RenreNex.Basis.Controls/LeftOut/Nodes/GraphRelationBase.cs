/*
 * Rules whether a directed edge is allowed for one of its two nodes, by the numeric tag of its
 * direction's kind.
 */
using System;
using Editing;

namespace Nodes
{
    /// <summary>
    /// Provides a base for evaluating the relation between nodes.
    /// </summary>
    [Serializable]
    public abstract class GraphRelationBase : global::a.Transform
    {
        /// <summary>
        /// Evaluates the relation from the side of the given node.
        /// </summary>
        public virtual Boolean EvaluateRelation(global::a.Template template, global::a.Matcher matcher, GraphNode2 node, global::a.EdgeLinker linker)
        {
            // As source, only tag 4 is refused; a node at both ends gets these rules.
            if (Equals(linker.Source, node))
            {
                switch (linker.Direction.Kind.Tag)
                {
                    case 4:
                        return false;
                    default:
                        return true;
                }
            }
            if (Equals(linker.Target, node))
            {
                switch (linker.Direction.Kind.Tag)
                {
                    case 1:
                        // Tag 1 asks the matcher about this node, the target itself.
                        return matcher.Invoke(node);
                    case 3:
                    case 4:
                        return false;
                    default:
                        return true;
                }
            }
            // Reached when the node is at neither end of the linker.
            throw new Exception("Illegal relation");
        }
    }
}
