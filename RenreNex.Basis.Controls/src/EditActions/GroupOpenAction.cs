/*
 * Entry that opens a group and carries its message as both Description and ToString text.
 * UndoManager and Recorder raise their nesting depth when they meet it. With append set it reports
 * IsPostAction, so the whole group undoes and redoes in one step with the entry recorded just
 * before it.
 */
using System;

namespace EditActions
{
    public class GroupOpenAction : Wrappers.EditAction
    {
        private String message;
        private Boolean append;

        public GroupOpenAction(String message)
        {
            this.message = message;
            this.append = false;
        }

        public GroupOpenAction(String message, Boolean append)
        {
            this.message = message;
            this.append = append;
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
            append;

        public sealed override Boolean IsPreAction =>
            false;

        public override String Description =>
            this.message;

        public override String ToString()
        {
            if (!append)
            {
                return this.message;
            }
            else
            {
                return this.message + " (append)";
            }
        }
    }
}
