using System;
using App.Contracts;

namespace App.Recording.Records
{
    /// <summary>
    /// A record that changes nothing when undone or redone: the brackets and fillers of the
    /// history, around and beside the records that do.
    /// </summary>
    [Serializable]
    public abstract class BracketRecord : IUndoable
    {
        public bool IsUndoable()
        {
            return true;
        }

        public bool IsRedoable()
        {
            return true;
        }

        public void Undo()
        {
        }

        public void Redo()
        {
        }

        public bool CanUndoWith(IUndoable other)
        {
            return false;
        }

        public bool CanRedoWith(IUndoable other)
        {
            return false;
        }

        public void UndoWith(IUndoable other)
        {
            throw new NotSupportedException("Not Supported Operation");
        }

        public void RedoWith(IUndoable other)
        {
            throw new NotSupportedException("Not Supported Operation");
        }

        public bool GetCanUndo()
        {
            return true;
        }

        public bool CanUndoStack()
        {
            return false;
        }

        public bool CanRedoStack()
        {
            return false;
        }

        public abstract string Description();
    }

    /// <summary>
    /// Opens a named compound edit; append joins it to the compound edit before it.
    /// </summary>
    [Serializable]
    public sealed class AppendTextRecord : BracketRecord
    {
        internal readonly string text;

        internal readonly bool append;

        public AppendTextRecord(string text, bool append)
        {
            this.text = text;
            this.append = append;
        }

        public override string Description()
        {
            return this.text;
        }
    }

    /// <summary>
    /// Closes the compound edit last opened; prepend joins it to the compound edit after it.
    /// </summary>
    [Serializable]
    public sealed class EndRecord : BracketRecord
    {
        internal readonly bool prepend;

        public EndRecord(bool prepend)
        {
            this.prepend = prepend;
        }

        public override string Description()
        {
            return "End";
        }
    }

    /// <summary>
    /// Closes every compound edit still open.
    /// </summary>
    [Serializable]
    public sealed class MarkerRecord : BracketRecord
    {
        public override string Description()
        {
            return "Close";
        }
    }

    /// <summary>
    /// Takes the further slots of a record that weighs more than one.
    /// </summary>
    [Serializable]
    public sealed class FillerRecord : BracketRecord
    {
        public override string Description()
        {
            return string.Empty;
        }
    }
}
