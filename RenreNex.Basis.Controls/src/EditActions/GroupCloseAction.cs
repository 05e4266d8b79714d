/*
 * Entry that closes a group, which UndoManager and Recorder count as one level of nesting ending;
 * this includes subclasses such as BreakAction. With prepend set it reports IsPreAction, so redo
 * carries on into the entry after it.
 */
using Wrappers;
using System;

namespace EditActions
{
    public class GroupCloseAction : EditAction
    {
        private Boolean prepend;

        public GroupCloseAction() 
        {
            this.prepend = false;
        }

        public GroupCloseAction(Boolean prepend)
        {
            this.prepend = prepend;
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
            this.prepend;

        public override String ToString()
        {
            if (!this.prepend)
            {
                return "Closing";
            }
            else
            {
                return "Closing (prepend)";
            }
        }
    }
}
