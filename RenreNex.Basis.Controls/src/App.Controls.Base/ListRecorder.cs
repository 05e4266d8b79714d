/*
 * Makes a list of references undoable. Its base receives a ReferenceProvider whose handles are
 * ReferenceRecorder objects sharing this list's recorder, so the list and its handles record to
 * one recorder. Inserts, removes and moves become index-based UndoableRecorder actions, a clear is
 * bracketed by group actions, and an owner change is recorded as two halves that
 * ListReferenceAction merges into one.
 */
using Adapters;
using App.Adapters;
using App.Contexts;
using App.Events;
using App.Rules;
using EditActions;
using Core;
using Wrappers;

namespace App.Controls.Base;

public class ListRecorder : ReferenceList
{
    protected readonly ReferenceProvider provider;

    private IColumnInfo recorder;

    /// <summary>
    /// Builds a provider around the recorder so the handles and the list share it.
    /// </summary>
    public ListRecorder(IColumnInfo recorder) : this(new ReferenceProvider(recorder))
    {
    }

    public ListRecorder(ReferenceProvider provider) : base(provider)
    {
        this.provider = provider;
        this.recorder = provider.Recorder;
    }

    /// <summary>
    /// Hides the base member of this name and returns the recorder taken from the provider.
    /// </summary>
    public new IColumnInfo OnSuspended
    {
        get
        {
            return this.recorder;
        }
    }

    private void CheckItem(ReferenceRecorder item)
    {
    }

    /// <summary>
    /// Records through UndoableRecorder's ICounter overloads, passing this list and its recorder,
    /// before the base notification runs.
    /// </summary>
    protected override void OnInserting(IRecordNotifier item, int index)
    {
        this.CheckItem((ReferenceRecorder)item);
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(UndoableRecorder.CreateInsertAction(this, this.recorder, item, index));
        }

        base.OnInserting(item, index);
    }

    protected override void OnRemoving(IRecordNotifier item, int index)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(UndoableRecorder.CreateRemoveAction(this, this.recorder, item, index));
        }

        base.OnRemoving(item, index);
    }

    protected override void RaiseListChanged(IRecordNotifier item, int oldIndex, int newIndex)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(UndoableRecorder.CreateMoveAction(this, this.recorder, item, oldIndex, newIndex));
        }

        base.RaiseListChanged(item, oldIndex, newIndex);
    }

    /// <summary>
    /// Base hook first, group open second; OnCleared closes the group before its base hook, so
    /// removals made during the clear sit inside the group.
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
    /// Before the change, records an action holding only the old owner; after it, OnOwnerChanged
    /// records one holding only the new owner. Because the first has no new value yet, its CanMerge
    /// accepts the second when both share the list and recorder.
    /// </summary>
    protected override void OnOwnerChanging(IStorageProvider oldOwner, IStorageProvider newOwner)
    {
        base.OnOwnerChanging(oldOwner, newOwner);
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateAddAction(oldOwner, this));
        }
    }

    protected override void OnOwnerChanged(IStorageProvider oldOwner, IStorageProvider newOwner)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateSwapAction(this, newOwner));
        }

        base.OnOwnerChanged(oldOwner, newOwner);
    }

    public static IDataSession CreateAddAction(IStorageProvider oldOwner, ListRecorder list)
    {
        return new ListReferenceAction(oldOwner, list, list.recorder);
    }

    public static IDataSession CreateAddAction(IStorageProvider oldOwner, IPageHandler pageHandler, IColumnInfo recorder)
    {
        return new ListReferenceAction(oldOwner, pageHandler, recorder);
    }

    public static IDataSession CreateSwapAction(ListRecorder list, IStorageProvider newOwner)
    {
        return new ListReferenceAction(list, list.recorder, newOwner);
    }

    public static IDataSession CreateSwapAction(IPageHandler pageHandler, IColumnInfo recorder, IStorageProvider newOwner)
    {
        return new ListReferenceAction(pageHandler, recorder, newOwner);
    }

    /// <summary>
    /// A half or merged record of an owner change. Undo restores the old owner only if one was
    /// captured, and Redo applies the new owner only if one was captured, each with the recorder
    /// suspended. Example: a change from owner A to B records (old A) and then (new B), which merge
    /// into (old A, new B). A change from A back to A merges into (old A, new A), and IsMerged
    /// reports true for that no-op.
    /// </summary>
    private class ListReferenceAction : EditAction
    {
        private IPageHandler pageHandler;

        private IColumnInfo recorder;

        private bool hasOld;

        private bool hasNew;

        private IStorageProvider oldOwner;

        private IStorageProvider newOwner;

        public ListReferenceAction(IStorageProvider oldOwner, IPageHandler pageHandler, IColumnInfo recorder)
        {
            this.pageHandler = pageHandler;
            this.recorder = recorder;
            this.hasOld = true;
            this.oldOwner = oldOwner;
            this.hasNew = false;
            this.newOwner = null;
        }

        public ListReferenceAction(IPageHandler pageHandler, IColumnInfo recorder, IStorageProvider newOwner)
        {
            this.pageHandler = pageHandler;
            this.recorder = recorder;
            this.hasNew = true;
            this.newOwner = newOwner;
            this.hasOld = false;
            this.oldOwner = null;
        }

        public override void Undo()
        {
            base.Undo();
            if (this.hasOld)
            {
                this.recorder.Suspend();
                this.pageHandler.SetOwner(this.oldOwner);
                this.recorder.Resume();
            }
        }

        public override void Redo()
        {
            base.Redo();
            if (this.hasNew)
            {
                this.recorder.Suspend();
                this.pageHandler.SetOwner(this.newOwner);
                this.recorder.Resume();
            }
        }

        /// <summary>
        /// Only an action still lacking its new owner can absorb another, and only one for the same
        /// page handler and recorder, so a completed pair never absorbs a third.
        /// </summary>
        public override bool CanMerge(IDataSession other)
        {
            var action = other as ListReferenceAction;
            return action is not null && !this.hasNew && ReferenceEquals(action.pageHandler, this.pageHandler) && ReferenceEquals(action.recorder, this.recorder);
        }

        public override void Merge(IDataSession other)
        {
            var action = (ListReferenceAction)other;
            this.hasNew = action.hasNew;
            this.newOwner = action.newOwner;
        }

        public override bool IsMerged
        {
            get
            {
                return this.hasOld && this.hasNew && ReferenceEquals(this.oldOwner, this.newOwner);
            }
        }
    }
}
