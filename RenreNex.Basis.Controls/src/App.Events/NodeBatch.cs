using System;
using System.Collections.Generic;
using App.Bases;
using Microsoft.FSharp.Collections;

namespace App.Events
{
    /// <summary>
    /// The nodes of one registration with a graph, the same for the calls before and after it.
    /// </summary>
    [Serializable]
    public class NodeBatch : EventArgs
    {
        internal readonly FSharpList<GraphNode> nodes;

        public NodeBatch(IEnumerable<GraphNode> nodes)
        {
            this.nodes = ListModule.OfSeq(nodes);
        }

        public FSharpList<GraphNode> Nodes()
        {
            return this.nodes;
        }
    }
}
