using System;
using Editing;

namespace Graph
{
    /// <summary>
    /// Creates the edits that change the node flag.
    /// </summary>
    [Serializable]
    public partial class RelationFactory : Factory
    {
        /// <summary>
        /// Gets whether the factory is enabled.
        /// </summary>
        public override Boolean IsEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets whether the factory is disabled.
        /// </summary>
        public override Boolean IsDisabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the operation that keeps the new flag value.
        /// </summary>
        public override A.EntryTemplate CreateState()
        {
            // Only the new value is kept, so replaying the saved state sets the flag and never
            // restores the old one.
            return new PresentableGraph(node.Label, newValue);
        }

        /// <summary>
        /// Registers the node in the context and creates the edit.
        /// </summary>
        public override A.IEdit Build(A.Context context)
        {
            // The node must be registered under its label before the edit is created, because the
            // edit looks it up by that label on execute and undo.
            context.Register(node.Label, node);
            return new ActionStep(context, node.Label, oldValue, newValue);
        }
    }
}
