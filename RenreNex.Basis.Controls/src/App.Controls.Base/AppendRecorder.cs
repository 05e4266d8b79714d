/*
 * Makes a sorted observable list undoable: each added or removed item is recorded as an action on
 * the recorder when recording is allowed, and a clear is bracketed by group open and close
 * actions. Undoing an append removes the item, and redoing it reinserts with InsertSorted, so
 * positions come from the sort order and not from a stored index. Each list change made during
 * undo or redo runs between the recorder's Suspend and Resume.
 */
using Adapters;
using App.Adapters;
using App.Events;
using App.Rules;
using EditActions;
using Wrappers;

namespace App.Controls.Base;

public class AppendRecorder : SortedObservableList
{
    protected readonly IColumnInfo recorder;

    public AppendRecorder(IColumnInfo recorder)
    {
        this.recorder = recorder;
    }

    /// <summary>
    /// The action is recorded before the base class raises its notification.
    /// </summary>
    protected override void RaiseItemAdded(IRecordNotifier item, int index)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateAppendAction(this, item));
        }

        base.RaiseItemAdded(item, index);
    }

    protected override void RaiseItemRemoved(IRecordNotifier item, int index)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateDeleteAction(this, item));
        }

        base.RaiseItemRemoved(item, index);
    }

    /// <summary>
    /// The base hook runs first, then the group opens; OnCleared closes the group before its base
    /// hook, so the item removals recorded while clearing fall inside the group.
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
    /// The overloads taking IBatchHandler and an explicit recorder let other lists build the same
    /// actions; the AppendRecorder overloads use the list's own recorder.
    /// </summary>
    public static IDataSession CreateAppendAction(AppendRecorder list, IRecordNotifier item)
    {
        return new AppendAction(list, list.recorder, item);
    }

    public static IDataSession CreateAppendAction(IBatchHandler list, IColumnInfo recorder, IRecordNotifier item)
    {
        return new AppendAction(list, recorder, item);
    }

    public static IDataSession CreateDeleteAction(AppendRecorder list, IRecordNotifier item)
    {
        return new DeleteAction(list, list.recorder, item);
    }

    public static IDataSession CreateDeleteAction(IBatchHandler list, IColumnInfo recorder, IRecordNotifier item)
    {
        return new DeleteAction(list, recorder, item);
    }

    /// <summary>
    /// Holds the list, recorder and item; Undo removes the item and Redo puts it back at its sorted
    /// place.
    /// </summary>
    private class AppendAction : EditAction
    {
        private IBatchHandler list;

        private IColumnInfo recorder;

        private IRecordNotifier item;

        public AppendAction(IBatchHandler list, IColumnInfo recorder, IRecordNotifier item)
        {
            this.list = list;
            this.recorder = recorder;
            this.item = item;
        }

        public override void Undo()
        {
            base.Undo();
            this.recorder.Suspend();
            this.list.RemoveItem(this.item);
            this.recorder.Resume();
        }

        public override void Redo()
        {
            base.Redo();
            this.recorder.Suspend();
            this.list.InsertSorted(this.item);
            this.recorder.Resume();
        }
    }

    /// <summary>
    /// Mirror of AppendAction: Undo reinserts the deleted item in sort order, and Redo removes it
    /// again.
    /// </summary>
    private class DeleteAction : EditAction
    {
        private IBatchHandler list;

        private IColumnInfo recorder;

        private IRecordNotifier item;

        public DeleteAction(IBatchHandler list, IColumnInfo recorder, IRecordNotifier item)
        {
            this.list = list;
            this.recorder = recorder;
            this.item = item;
        }

        public override void Undo()
        {
            base.Undo();
            this.recorder.Suspend();
            this.list.InsertSorted(this.item);
            this.recorder.Resume();
        }

        public override void Redo()
        {
            base.Redo();
            this.recorder.Suspend();
            this.list.RemoveItem(this.item);
            this.recorder.Resume();
        }
    }
}
