/*
 * Makes a range list undoable: adding a range records a SetNameAction and removing one records a
 * ClearNameAction, while clearing and resetting open a group that OnCleared closes. The actions
 * store the range but no position. Undo and Redo find the range again with IndexOf and put it back
 * through Insert, so the handler decides where a restored range goes.
 */
using Adapters;
using App.Adapters;
using App.Contexts;
using App.Rules;
using EditActions;
using Wrappers;

namespace App.Controls.Base;

public class NamedRecorder : RangeListBase
{
    protected readonly IColumnInfo recorder;

    public NamedRecorder(IColumnInfo recorder)
    {
        this.recorder = recorder;
    }

    /// <summary>
    /// The capacity is only handed to the base list.
    /// </summary>
    public NamedRecorder(IColumnInfo recorder, int capacity) : base(capacity)
    {
        this.recorder = recorder;
    }

    protected override void RaiseRangeAdded(IRangeSource range, int index)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateSetNameAction(this, range));
        }

        base.RaiseRangeAdded(range, index);
    }

    protected override void RaiseRangeRemoved(IRangeSource range, int index)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateClearNameAction(this, range));
        }

        base.RaiseRangeRemoved(range, index);
    }

    /// <summary>
    /// Base hook first, then a group open that carries the same description and flag.
    /// </summary>
    protected override void OnClearing(string description, bool flag)
    {
        base.OnClearing(description, flag);
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(new GroupOpenAction(description, flag));
        }
    }

    /// <summary>
    /// Same as OnClearing, but the group action gets no flag.
    /// </summary>
    protected override void OnResetting(string description)
    {
        base.OnResetting(description);
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(new GroupOpenAction(description));
        }
    }

    /// <summary>
    /// Closes the group before the base hook runs.
    /// </summary>
    protected override void OnCleared()
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(new GroupCloseAction());
        }

        base.OnCleared();
    }

    /// <summary>
    /// The overloads taking IReportHandler and a recorder build the same actions for other
    /// handlers; the NamedRecorder overloads use the list's own recorder.
    /// </summary>
    public static IDataSession CreateSetNameAction(NamedRecorder list, IRangeSource range)
    {
        return new SetNameAction(list, list.recorder, range);
    }

    public static IDataSession CreateSetNameAction(IReportHandler handler, IColumnInfo recorder, IRangeSource range)
    {
        return new SetNameAction(handler, recorder, range);
    }

    public static IDataSession CreateClearNameAction(NamedRecorder list, IRangeSource range)
    {
        return new ClearNameAction(list, list.recorder, range);
    }

    public static IDataSession CreateClearNameAction(IReportHandler handler, IColumnInfo recorder, IRangeSource range)
    {
        return new ClearNameAction(handler, recorder, range);
    }

    private class SetNameAction : EditAction
    {
        private IReportHandler handler;

        private IColumnInfo recorder;

        private IRangeSource range;

        public SetNameAction(IReportHandler handler, IColumnInfo recorder, IRangeSource range)
        {
            this.handler = handler;
            this.recorder = recorder;
            this.range = range;
        }

        /// <summary>
        /// Finds the range's current position at undo time instead of using the index it was added
        /// at; the edit runs with the recorder suspended.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            this.recorder.Suspend();
            this.handler.RemoveFrom(this.handler.IndexOf(this.range));
            this.recorder.Resume();
        }

        public override void Redo()
        {
            base.Redo();
            this.recorder.Suspend();
            this.handler.Insert(this.range);
            this.recorder.Resume();
        }
    }

    private class ClearNameAction : EditAction
    {
        private IReportHandler handler;

        private IColumnInfo recorder;

        private IRangeSource range;

        public ClearNameAction(IReportHandler handler, IColumnInfo recorder, IRangeSource range)
        {
            this.handler = handler;
            this.recorder = recorder;
            this.range = range;
        }

        /// <summary>
        /// Restores a removed range through Insert, which takes no index.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            this.recorder.Suspend();
            this.handler.Insert(this.range);
            this.recorder.Resume();
        }

        /// <summary>
        /// Looks the range up again before removing it.
        /// </summary>
        public override void Redo()
        {
            base.Redo();
            this.recorder.Suspend();
            this.handler.RemoveFrom(this.handler.IndexOf(this.range));
            this.recorder.Resume();
        }
    }
}
