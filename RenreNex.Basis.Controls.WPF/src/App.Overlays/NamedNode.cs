/*
 * Base for named nodes that creates a NamedNodeStateProvider with the fixed state id 5 as its
 * view, never reports itself locked, and releases its held reference when deleted.
 */
using System;
using App.Axes;
using Presentation;

namespace App.Overlays
{
    /// <summary>
    /// Represents a named node.
    /// </summary>
    public abstract class NamedNode : ReferenceWrapper
    {
        public NamedNode(string name) : base(name)
        {
        }

        protected override LayoutHelper CreateView()
        {
            return new NamedNodeStateProvider(this);
        }

        protected override bool IsLocked()
        {
            return false;
        }

        public override void OnDeleted(EventArgs e)
        {
            // The reference is released before the base deletion runs, so the base deletion logic
            // sees a node that no longer holds it.
            base.ReleaseReference();
            base.OnDeleted(e);
        }

        protected class NamedNodeStateProvider : NodeShape.NodeShapeView
        {
            private static readonly int stateId = 5;

            public NamedNodeStateProvider(NamedNode node) : base(node)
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
