/*
 * Makes an observable list undoable by recording an index-based action before each insert, remove
 * and move is announced, and by bracketing a clear with group open and close actions. The actions
 * store absolute positions and apply them through ICounter. Each one therefore assumes the list is
 * as it was right after the original edit (for Undo) or right before it (for Redo), and the
 * actions must be replayed in order. Each replayed edit runs between Suspend and Resume on the
 * recorder.
 */
using Adapters;
using App.Adapters;
using App.Contexts;
using App.Events;
using EditActions;
using Wrappers;

namespace App.Rules;

public class UndoableRecorder : ObservableList
{
    protected readonly IColumnInfo recorder;

    public UndoableRecorder(IColumnInfo recorder)
    {
        this.recorder = recorder;
    }

    /// <summary>
    /// Recording happens before the base call, so the action is in place before any base
    /// notification.
    /// </summary>
    protected override void OnInserting(IRecordNotifier item, int index)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateInsertAction(this, item, index));
        }

        base.OnInserting(item, index);
    }

    protected override void OnRemoving(IRecordNotifier item, int index)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateRemoveAction(this, item, index));
        }

        base.OnRemoving(item, index);
    }

    /// <summary>
    /// Moves are recorded with both indices before the base notification.
    /// </summary>
    protected override void RaiseListChanged(IRecordNotifier item, int oldIndex, int newIndex)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateMoveAction(this, item, oldIndex, newIndex));
        }

        base.RaiseListChanged(item, oldIndex, newIndex);
    }

    /// <summary>
    /// Base hook, then group open; OnCleared closes the group before its own base hook, so the
    /// removals of a clear fall inside the group.
    /// </summary>
    protected override void OnClearing(string description)
    {
        base.OnClearing(description);
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(new GroupOpenAction(description));
        }
    }

    protected override void OnCleared()
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(new GroupCloseAction());
        }

        base.OnCleared();
    }

    /// <summary>
    /// Each factory has an overload for this class, using its recorder, and one for any ICounter
    /// with an explicit recorder; ListRecorder uses the latter.
    /// </summary>
    public static IDataSession CreateInsertAction(UndoableRecorder list, IRecordNotifier item, int index)
    {
        return new InsertAction(list, list.recorder, item, index);
    }

    public static IDataSession CreateInsertAction(ICounter list, IColumnInfo recorder, IRecordNotifier item, int index)
    {
        return new InsertAction(list, recorder, item, index);
    }

    public static IDataSession CreateRemoveAction(UndoableRecorder list, IRecordNotifier item, int index)
    {
        return new RemoveAction(list, list.recorder, item, index);
    }

    public static IDataSession CreateRemoveAction(ICounter list, IColumnInfo recorder, IRecordNotifier item, int index)
    {
        return new RemoveAction(list, recorder, item, index);
    }

    public static IDataSession CreateMoveAction(UndoableRecorder list, IRecordNotifier item, int oldIndex, int newIndex)
    {
        return new MoveAction(list, list.recorder, item, oldIndex, newIndex);
    }

    public static IDataSession CreateMoveAction(ICounter list, IColumnInfo recorder, IRecordNotifier item, int oldIndex, int newIndex)
    {
        return new MoveAction(list, recorder, item, oldIndex, newIndex);
    }

    private class InsertAction : EditAction
    {
        private ICounter list;

        private IColumnInfo recorder;

        private IRecordNotifier item;

        private int index;

        public InsertAction(ICounter list, IColumnInfo recorder, IRecordNotifier item, int index)
        {
            this.list = list;
            this.recorder = recorder;
            this.item = item;
            this.index = index;
        }

        /// <summary>
        /// Removes the element at the stored index, relying on the list being as the insert left
        /// it.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            this.recorder.Suspend();
            this.list.RemoveAt(this.index);
            this.recorder.Resume();
        }

        public override void Redo()
        {
            base.Redo();
            this.recorder.Suspend();
            this.list.Insert(this.index, this.item);
            this.recorder.Resume();
        }
    }

    private class RemoveAction : EditAction
    {
        private ICounter list;

        private IColumnInfo recorder;

        private IRecordNotifier item;

        private int index;

        public RemoveAction(ICounter list, IColumnInfo recorder, IRecordNotifier item, int index)
        {
            this.list = list;
            this.recorder = recorder;
            this.item = item;
            this.index = index;
        }

        /// <summary>
        /// Puts the item back at its old index; Redo removes at that index again.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            this.recorder.Suspend();
            this.list.Insert(this.index, this.item);
            this.recorder.Resume();
        }

        public override void Redo()
        {
            base.Redo();
            this.recorder.Suspend();
            this.list.RemoveAt(this.index);
            this.recorder.Resume();
        }
    }

    /// <summary>
    /// Keeps both positions so Undo and Redo can run the move in either direction.
    /// </summary>
    private class MoveAction : EditAction
    {
        private ICounter list;

        private IColumnInfo recorder;

        private IRecordNotifier item;

        private int oldIndex;

        private int newIndex;

        public MoveAction(ICounter list, IColumnInfo recorder, IRecordNotifier item, int oldIndex, int newIndex)
        {
            this.list = list;
            this.recorder = recorder;
            this.item = item;
            this.oldIndex = oldIndex;
            this.newIndex = newIndex;
        }

        /// <summary>
        /// Moves the item back by swapping the stored indices. Example: a move from 1 to 3 is
        /// undone with Move(3, 1) and redone with Move(1, 3).
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            this.recorder.Suspend();
            this.list.Move(this.newIndex, this.oldIndex);
            this.recorder.Resume();
        }

        public override void Redo()
        {
            base.Redo();
            this.recorder.Suspend();
            this.list.Move(this.oldIndex, this.newIndex);
            this.recorder.Resume();
        }
    }
}
