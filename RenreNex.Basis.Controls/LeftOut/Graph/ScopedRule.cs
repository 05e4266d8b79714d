using System;
using Editing;
using EventHandlers;

namespace Graph
{
    /// <summary>
    /// Provides a base for edits applied to one element of the context.
    /// </summary>
    [Serializable]
    public abstract partial class ScopedRule : EditBase
    {
        /// <summary>
        /// Applies the edit to the element.
        /// </summary>
        public override void Execute(A.IEditContext editContext, A.IEditScope scope)
        {
            // Execute and undo call the same helper on the named element and differ only in the
            // handler passed to it.
            RelationHelpers.Apply(editContext, name, new XmlNodes.ReferenceHandler(this), context);
        }

        /// <summary>
        /// Reverts the edit of the element.
        /// </summary>
        public override void Undo(A.IEditContext editContext, A.IEditScope scope)
        {
            RelationHelpers.Apply(editContext, name, new XmlNodes.SecondHandler(this), context);
        }
    }
}
