using System;
using Editing;

namespace Graph
{
    /// <summary>
    /// Represents the undoable change of the node flag.
    /// </summary>
    [Serializable]
    public partial class ActionStep : EditBase
    {
        /// <summary>
        /// Sets the new flag value.
        /// </summary>
        public override void Execute(A.IEditContext editContext, A.IEditScope scope)
        {
            ((Editing.GraphNode)context.Elements[name]).SetEnabledFlag(newValue);
        }

        /// <summary>
        /// Restores the old flag value.
        /// </summary>
        public override void Undo(A.IEditContext editContext, A.IEditScope scope)
        {
            ((Editing.GraphNode)context.Elements[name]).SetEnabledFlag(oldValue);
        }

        /// <summary>
        /// Releases the node registered in the context.
        /// </summary>
        public override void SetDisposed(Boolean disposing)
        {
            // The node is released before the base disposal runs, matching the single registration
            // made when the edit was built.
            context.Release(name);
            base.SetDisposed(disposing);
        }
    }
}
