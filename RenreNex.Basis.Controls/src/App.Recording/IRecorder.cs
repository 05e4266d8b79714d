using App.Contracts;
using Microsoft.FSharp.Core;

namespace App.Recording
{
    /// <summary>
    /// Where the recorded edits go, one undoable record after another.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface IRecorder
    {
        IRecorder Inner { get; }

        /// <summary>
        /// True while no scope is open, when records are taken.
        /// </summary>
        bool IsSettled { get; }

        bool IsChanging { get; }

        bool IsReady { get; }

        void Enqueue(IUndoable d);

        void BeginDefault();

        void FinishDefault();
    }

    [System.Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public delegate void ChangeHandler(object sender, ChangeArgs e);

    /// <summary>
    /// The events raised around each edit that passes a broadcaster.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface IChangeEvents
    {
        Microsoft.FSharp.Control.IEvent<ChangeHandler, ChangeArgs> Changed { get; }

        Microsoft.FSharp.Control.IEvent<ChangeHandler, ChangeArgs> Changing { get; }
    }
}
