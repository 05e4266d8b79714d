using System;
using Editing;
using Microsoft.FSharp.Collections;
using Nodes;

namespace Graph
{
    /// <summary>
    /// Collects the nodes and adds them to the graph at once.
    /// </summary>
    [Serializable]
    internal partial class ChangeBatch : ChangeTracker
    {
        /// <summary>
        /// Adds the node to the batch.
        /// </summary>
        internal void Add(GraphNode2 node)
        {
            // Cons prepends, so the list holds the nodes in the reverse order of their adding.
            nodes = FSharpList<GraphNode2>.Cons(node, nodes);
        }

        /// <summary>
        /// Passes the collected nodes to the graph.
        /// </summary>
        public override void Flush()
        {
            // Nodes go to the graph itself when toGraph is set, and otherwise to the parent link.
            if (toGraph)
            {
                owner.GraphRef.AddNodes(nodes);
                return;
            }
            owner.ParentLink.AddNodes(nodes);
        }
    }
}
