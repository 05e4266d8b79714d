using System;
using App.Axes;
using App.Overlays;
using Presentation;

namespace App.Overlays
{
    /// <summary>
    /// Represents the base type for link nodes.
    /// </summary>
    public abstract partial class LinkNodeBase : LinkShapeBase
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="id">the node identifier</param>
        public LinkNodeBase(string id) : base(id)
        {
        }

        /// <summary>
        /// Creates the state.
        /// </summary>
        protected override NodeState CreateState()
        {
            // The state carries type code 5, which marks link nodes.
            return new LinkTypeTag(this);
        }

        /// <summary>
        /// Links have no resize handles, so their size comes only from what they connect.
        /// </summary>
        protected override bool AllowsResize()
        {
            return false;
        }

        /// <summary>
        /// Links are detached before the base deletion runs, so no connection points at a deleted
        /// node.
        /// </summary>
        public override void OnDeleted(EventArgs e)
        {
            DetachLinks();
            base.OnDeleted(e);
        }

        /// <summary>
        /// Represents the state of the node.
        /// </summary>
        protected class LinkTypeTag : NodeShape.NodeShapeView
        {
            /// <summary>
            /// Shared by every link node. Rate states use 4 and polarity states use 19.
            /// </summary>
            private static readonly int typeCode = 5;

            private readonly LinkNodeBase node;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="node">the node being initialized</param>
            public LinkTypeTag(LinkNodeBase node) : base(node)
            {
                this.node = node;
            }

            public override int GetTypeCode()
            {
                return typeCode;
            }
        }
    }
}

namespace SfmNodes
{
    /// <summary>
    /// Represents the base type for link elements.
    /// </summary>
    public abstract class LinkElement : LinkNodeBase
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="id">the node identifier</param>
        public LinkElement(string id) : base(id)
        {
        }
    }
}
