using System;
using Nodes;

namespace Graph
{
    /// <summary>
    /// Provides a base for the graph held by a component.
    /// </summary>
    [Serializable]
    public abstract class GraphItemBase : Editing.GraphNode
    {
        /// <summary>
        /// Clears the tag and unlinks the node of the owning component.
        /// </summary>
        public override void ClearTag()
        {
            base.ClearTag();
            // The owning component's node is unlinked after the base tag is cleared.
            Component component = ParentValue;
            component.Node.Unlink();
        }
    }
}
