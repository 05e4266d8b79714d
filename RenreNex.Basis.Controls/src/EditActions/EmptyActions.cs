/*
 * Two do-nothing marker entries whose Undo and Redo only run the EditAction bookkeeping.
 * UndoManager chains a post-action to the entry before it and a pre-action to the entry after it.
 * Each marker is therefore undone and redone in one step with its neighbour.
 */
using System;

namespace EditActions
{
    // MARK: - Empty Post-Action
    public class EmptyPostAction : Wrappers.EditAction
    {
        public EmptyPostAction()
        {
        }

        public sealed override void Redo()
        {
            base.Redo();
        }

        public sealed override void Undo()
        {
            base.Undo();
        }

        /// <summary>
        /// Also makes UndoManager's trimming drop this entry whenever it becomes the first entry,
        /// since no entry precedes it.
        /// </summary>
        public sealed override Boolean IsPostAction =>
            true;

        public sealed override Boolean IsPreAction =>
            false;

        public override String ToString() =>
            "Empty Post-Action";
    }

    // MARK: - Empty Pre-Action
    public class EmptyPreAction : Wrappers.EditAction
    {
        public EmptyPreAction()
        {
        }

        public sealed override void Redo()
        {
            base.Redo();
        }

        public sealed override void Undo()
        {
            base.Undo();
        }
        
        public sealed override Boolean IsPostAction =>
            false;

        public sealed override Boolean IsPreAction =>
            true;

        public override String ToString() =>
            "Empty Pre-Action";
    }
}
