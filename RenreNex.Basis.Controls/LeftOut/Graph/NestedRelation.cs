/*
 * Undoable edit that adds or removes one linker between two named nodes held in a shared context.
 * Execute and Undo run the same level checks and lookup, then do opposite list operations chosen
 * by kind, so Undo reverses what Execute did. SetDisposed releases both names from that context.
 */
using System;
using Editing;
using EventHandlers;

namespace Graph
{
    /// <summary>
    /// Represents the undoable addition or removal of the relation between two nodes.
    /// </summary>
    [Serializable]
    public partial class NestedRelation : EditBase
    {
        /// <summary>
        /// Applies the change of the relation.
        /// </summary>
        public override void Execute(A.IEditContext editContext, A.IEditScope scope)
        {
            // inner must differ from whether the edit context's tag is 1: with tag 1, inner true
            // throws; with any other tag, inner false throws.
            if (inner == (editContext.Tag == 1))
            {
                throw new Exception("Illegal inner level");
            }
            // outer must match it: tag 1 needs outer true, and any other tag needs outer false.
            if (outer != (editContext.Tag == 1))
            {
                throw new Exception("Illegal outer level");
            }
            // If either name is not present, the edit does nothing and raises no error.
            if (RelationHelpers.IsPresent(editContext, sourceName, context)
                && RelationHelpers.IsPresent(editContext, targetName, context))
            {
                GraphNode2 source = (GraphNode2)context.Elements[sourceName];
                GraphNode2 target = (GraphNode2)context.Elements[targetName];
                a.EdgeLinker linker = new a.EdgeLinker(direction, source, target);
                // Kind tag 1 removes the linker; any other kind adds it.
                if (kind.Tag == 1)
                {
                    source.Links.Remove(linker);
                }
                else
                {
                    source.Links.Add(linker);
                }
            }
        }

        /// <summary>
        /// Reverts the change of the relation.
        /// </summary>
        public override void Undo(A.IEditContext editContext, A.IEditScope scope)
        {
            if (inner == (editContext.Tag == 1))
            {
                throw new Exception("Illegal inner level");
            }
            if (outer != (editContext.Tag == 1))
            {
                throw new Exception("Illegal outer level");
            }
            if (RelationHelpers.IsPresent(editContext, sourceName, context)
                && RelationHelpers.IsPresent(editContext, targetName, context))
            {
                GraphNode2 source = (GraphNode2)context.Elements[sourceName];
                GraphNode2 target = (GraphNode2)context.Elements[targetName];
                a.EdgeLinker linker = new a.EdgeLinker(direction, source, target);
                // This mirrors Execute: a removal is undone by adding, and an addition by
                // removing.
                if (kind.Tag == 1)
                {
                    source.Links.Add(linker);
                }
                else
                {
                    source.Links.Remove(linker);
                }
            }
        }

        /// <summary>
        /// Releases both nodes registered in the context.
        /// </summary>
        public override void SetDisposed(Boolean disposing)
        {
            // Both names are released before the base disposal runs.
            context.Release(sourceName);
            context.Release(targetName);
            base.SetDisposed(disposing);
        }
    }
}
