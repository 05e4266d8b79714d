namespace App.Contracts
{
    /// <summary>
    /// An entry of the undo history: it can be undone and redone, alone or merged with another
    /// entry.
    /// </summary>
    public interface IUndoable
    {
        bool IsUndoable();

        bool IsRedoable();

        void Undo();

        void Redo();

        bool CanUndoWith(IUndoable other);

        bool CanRedoWith(IUndoable other);

        void UndoWith(IUndoable other);

        void RedoWith(IUndoable other);

        bool GetCanUndo();

        bool CanUndoStack();

        bool CanRedoStack();

        string Description();
    }
}
