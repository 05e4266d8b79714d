/*
 * History entry that can be neither undone nor redone. Once the manager is at group depth zero,
 * recording one makes UndoManager discard its recorded entries from the front.
 */
using System;

namespace EditActions
{
    public class CuttingAction : Wrappers.EditAction
    {
        public sealed override void Redo() =>
            throw new InvalidOperationException();

        public sealed override void Undo() =>
            throw new InvalidOperationException();

        public override string ToString() =>
            "Cutting";
    }
}
