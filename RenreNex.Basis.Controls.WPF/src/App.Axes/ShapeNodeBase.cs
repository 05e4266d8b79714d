/*
 * Base for shape nodes that gives each one a ShapeNodeStateProvider owned by the node and
 * reporting the fixed state id 19, and that turns editing off by answering false.
 */
using Presentation;

namespace App.Axes
{
    /// <summary>
    /// Represents a base for shape nodes.
    /// </summary>
    public abstract class ShapeNodeBase : DiagramNodeBase
    {
        public ShapeNodeBase(string name) : base(name)
        {
        }

        protected override LayoutHelper CreateState()
        {
            return new ShapeNodeStateProvider(this);
        }

        protected override bool AllowsEditing()
        {
            // Every derived shape node reports false unless a subclass overrides this again.
            return false;
        }

        protected class ShapeNodeStateProvider : ResizableNode.ResizableNodeBounds
        {
            private static readonly int stateId = 19;

            public ShapeNodeStateProvider(ShapeNodeBase node) : base(node)
            {
                this.Owner = node;
            }

            public override int GetStateId()
            {
                return stateId;
            }
        }
    }
}
