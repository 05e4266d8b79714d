/*
 * Makes a reference undoable by recording a pair of half actions around each key change and each
 * storage change, which merge into one action holding both the old and the new value. Going
 * inactive records a ReactivationAction, and reactivating records an InactivationAction. When that
 * ReactivationAction is asked to merge an InactivationAction for the same reference, it empties
 * itself so it undoes nothing. Each undo or redo that changes the reference does so with the
 * recorder suspended.
 */
using Adapters;
using App.Adapters;
using App.Rules;
using Core;
using Wrappers;

namespace App.Controls.Base;

public class ReferenceRecorder : ReferenceBase
{
    /// <summary>
    /// When created through ReferenceProvider.CreateHandle, this is the provider's recorder.
    /// </summary>
    protected readonly IColumnInfo recorder;

    public ReferenceRecorder(IColumnInfo recorder)
    {
        this.recorder = recorder;
    }

    /// <summary>
    /// Before a change an action holding only the old value is recorded, after it one holding only
    /// the new value; the two merge into a single set action.
    /// </summary>
    protected override void OnKeyChanged(VersionedName oldKey, VersionedName newKey)
    {
        // The post-change half is recorded after the base call, and the pre-change half is
        // recorded in OnKeyChanging before it, so the pair brackets whatever the base
        // notifications do.
        base.OnKeyChanged(oldKey, newKey);
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateSetAction(this, newKey));
        }
    }

    protected override void OnKeyChanging(VersionedName oldKey, VersionedName newKey)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateSetAction(oldKey, this));
        }

        base.OnKeyChanging(oldKey, newKey);
    }

    /// <summary>
    /// Same two-half scheme as the key: OnStorageChanging records the old storage before its base
    /// call, this override records the new storage after its base call, and ReferenceAddAction
    /// merges the two.
    /// </summary>
    protected override void OnStorageChanged(IStorageProvider oldStorage, IStorageProvider newStorage)
    {
        base.OnStorageChanged(oldStorage, newStorage);
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateAddAction(this, newStorage));
        }
    }

    protected override void OnStorageChanging(IStorageProvider oldStorage, IStorageProvider newStorage)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateAddAction(oldStorage, this));
        }

        base.OnStorageChanging(oldStorage, newStorage);
    }

    /// <summary>
    /// Recorded before the base call, the ReactivationAction lets an undo bring the reference back
    /// to active.
    /// </summary>
    protected override void OnInactivating()
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateReactivationAction(this));
        }

        base.OnInactivating();
    }

    /// <summary>
    /// Records the InactivationAction, then calls ManagerLinker.CutBetween with this recorder and
    /// with the storage as IColumnInfo, which is null when the storage does not implement that
    /// interface; neither step runs while CanRecord() is false.
    /// </summary>
    protected override void OnReactivating(IStorageProvider storage)
    {
        if (this.recorder.CanRecord())
        {
            this.recorder.Record(CreateInactivationAction(this));
            ManagerLinker.CutBetween(this.recorder, storage as IColumnInfo);
        }

        base.OnReactivating(storage);
    }

    /// <summary>
    /// Four CreateSetAction overloads: with the old key first they build the pre-change half, and
    /// with the new key last they build the post-change half. Each half is built either for a
    /// ReferenceRecorder, using its recorder, or for any IHandleSource with an explicit recorder.
    /// </summary>
    public static IDataSession CreateSetAction(VersionedName oldKey, ReferenceRecorder reference)
    {
        return new ReferenceSetAction(oldKey, reference, reference.recorder);
    }

    public static IDataSession CreateSetAction(VersionedName oldKey, IHandleSource handleSource, IColumnInfo recorder)
    {
        return new ReferenceSetAction(oldKey, handleSource, recorder);
    }

    public static IDataSession CreateSetAction(ReferenceRecorder reference, VersionedName newKey)
    {
        return new ReferenceSetAction(reference, reference.recorder, newKey);
    }

    public static IDataSession CreateSetAction(IHandleSource handleSource, IColumnInfo recorder, VersionedName newKey)
    {
        return new ReferenceSetAction(handleSource, recorder, newKey);
    }

    /// <summary>
    /// Same pattern for storage: a leading IStorageProvider gives the old-storage half, and a
    /// trailing one gives the new-storage half.
    /// </summary>
    public static IDataSession CreateAddAction(IStorageProvider oldStorage, ReferenceRecorder reference)
    {
        return new ReferenceAddAction(oldStorage, reference, reference.recorder);
    }

    public static IDataSession CreateAddAction(IStorageProvider oldStorage, IHandleSource handleSource, IColumnInfo recorder)
    {
        return new ReferenceAddAction(oldStorage, handleSource, recorder);
    }

    public static IDataSession CreateAddAction(ReferenceRecorder reference, IStorageProvider newStorage)
    {
        return new ReferenceAddAction(reference, reference.recorder, newStorage);
    }

    public static IDataSession CreateAddAction(IHandleSource handleSource, IColumnInfo recorder, IStorageProvider newStorage)
    {
        return new ReferenceAddAction(handleSource, recorder, newStorage);
    }

    protected static IDataSession CreateReactivationAction(ReferenceRecorder reference)
    {
        return new ReactivationAction(reference);
    }

    protected static IDataSession CreateInactivationAction(ReferenceRecorder reference)
    {
        return new InactivationAction(reference);
    }

    /// <summary>
    /// Storage-change action. Undo and Redo cast handleSource to ReferenceBase to call SetStorage,
    /// so the source must be one; each side acts only if that half was captured.
    /// </summary>
    private class ReferenceAddAction : EditAction
    {
        private IHandleSource handleSource;

        private IColumnInfo recorder;

        private bool hasOld;

        private bool hasNew;

        private IStorageProvider oldStorage;

        private IStorageProvider newStorage;

        /// <summary>
        /// Old-half constructor: sets hasOld and leaves the new side empty until Merge fills it.
        /// </summary>
        public ReferenceAddAction(IStorageProvider oldStorage, IHandleSource handleSource, IColumnInfo recorder)
        {
            this.handleSource = handleSource;
            this.recorder = recorder;
            this.hasOld = true;
            this.oldStorage = oldStorage;
            this.hasNew = false;
            this.newStorage = null;
        }

        public ReferenceAddAction(IHandleSource handleSource, IColumnInfo recorder, IStorageProvider newStorage)
        {
            this.handleSource = handleSource;
            this.recorder = recorder;
            this.hasNew = true;
            this.newStorage = newStorage;
            this.hasOld = false;
            this.oldStorage = null;
        }

        /// <summary>
        /// Restores the old storage only when this action captured it; a new-only half that was
        /// never merged does nothing on undo.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            if (this.hasOld)
            {
                this.recorder.Suspend();
                ((ReferenceBase)this.handleSource).SetStorage(this.oldStorage);
                this.recorder.Resume();
            }
        }

        public override void Redo()
        {
            base.Redo();
            if (this.hasNew)
            {
                this.recorder.Suspend();
                ((ReferenceBase)this.handleSource).SetStorage(this.newStorage);
                this.recorder.Resume();
            }
        }

        /// <summary>
        /// Accepts another ReferenceAddAction for the same source and recorder only while this one
        /// has no new storage yet.
        /// </summary>
        public override bool CanMerge(IDataSession other)
        {
            var action = other as ReferenceAddAction;
            return action is not null && !this.hasNew && ReferenceEquals(action.handleSource, this.handleSource) && ReferenceEquals(action.recorder, this.recorder);
        }

        public override void Merge(IDataSession other)
        {
            var action = (ReferenceAddAction)other;
            this.hasNew = action.hasNew;
            this.newStorage = action.newStorage;
        }

        /// <summary>
        /// True when both halves are set and the storage ended where it started, compared by
        /// reference; for example, a change from storage A to A yields a no-op.
        /// </summary>
        public override bool IsMerged
        {
            get
            {
                return this.hasOld && this.hasNew && ReferenceEquals(this.oldStorage, this.newStorage);
            }
        }
    }

    /// <summary>
    /// Key-change action with the same scheme as ReferenceAddAction, but it calls SetKey on the
    /// IHandleSource, so no cast is needed.
    /// </summary>
    private class ReferenceSetAction : EditAction
    {
        private IHandleSource handleSource;

        private IColumnInfo recorder;

        private bool hasOld;

        private bool hasNew;

        private VersionedName oldKey;

        private VersionedName newKey;

        public ReferenceSetAction(VersionedName oldKey, IHandleSource handleSource, IColumnInfo recorder)
        {
            this.handleSource = handleSource;
            this.recorder = recorder;
            this.hasOld = true;
            this.oldKey = oldKey;
            this.hasNew = false;
            this.newKey = null;
        }

        public ReferenceSetAction(IHandleSource handleSource, IColumnInfo recorder, VersionedName newKey)
        {
            this.handleSource = handleSource;
            this.recorder = recorder;
            this.hasNew = true;
            this.newKey = newKey;
            this.hasOld = false;
            this.oldKey = null;
        }

        public override void Undo()
        {
            base.Undo();
            if (this.hasOld)
            {
                this.recorder.Suspend();
                this.handleSource.SetKey(this.oldKey);
                this.recorder.Resume();
            }
        }

        /// <summary>
        /// Applies the new key only when it was captured; a lone pre-change half redoes nothing.
        /// </summary>
        public override void Redo()
        {
            base.Redo();
            if (this.hasNew)
            {
                this.recorder.Suspend();
                this.handleSource.SetKey(this.newKey);
                this.recorder.Resume();
            }
        }

        public override bool CanMerge(IDataSession other)
        {
            var action = other as ReferenceSetAction;
            return action is not null && !this.hasNew && ReferenceEquals(action.handleSource, this.handleSource) && ReferenceEquals(action.recorder, this.recorder);
        }

        public override void Merge(IDataSession other)
        {
            var action = (ReferenceSetAction)other;
            this.hasNew = action.hasNew;
            this.newKey = action.newKey;
        }

        /// <summary>
        /// Keys are compared with == on VersionedName, whereas storage is compared by reference; a
        /// change from key K to a key that == reports equal counts as merged.
        /// </summary>
        public override bool IsMerged
        {
            get
            {
                return this.hasOld && this.hasNew && this.oldKey == this.newKey;
            }
        }
    }

    /// <summary>
    /// Recorded when the reference goes inactive; its Undo reactivates the reference. It is flagged
    /// as a pre-action, and Description and ToString label it for display.
    /// </summary>
    private class ReactivationAction : EditAction
    {
        private ReferenceRecorder reference;

        public ReactivationAction(ReferenceRecorder reference)
        {
            this.reference = reference;
        }

        public override void Undo()
        {
            base.Undo();
            if (this.reference is not null)
            {
                this.reference.Reactivate();
            }
        }

        /// <summary>
        /// Merges only with an InactivationAction whose Reference is the same object, which is the
        /// action OnReactivating records.
        /// </summary>
        public override bool CanMerge(IDataSession other)
        {
            var action = other as InactivationAction;
            return action is not null && ReferenceEquals(action.Reference, this.Reference);
        }

        /// <summary>
        /// Merging drops the reference, which makes IsMerged true, turns Undo into a no-op and
        /// makes ToString return "Nothing".
        /// </summary>
        public override void Merge(IDataSession other)
        {
            this.reference = null;
        }

        public override bool IsMerged
        {
            get
            {
                return this.reference is null;
            }
        }

        public override bool IsPreAction
        {
            get
            {
                return true;
            }
        }

        public override string Description
        {
            get
            {
                return "Reactivation";
            }
        }

        public ReferenceRecorder Reference
        {
            get
            {
                return this.reference;
            }
        }

        public override string ToString()
        {
            if (this.reference is null)
            {
                return "Nothing";
            }

            return "Reactivating the reference to " + ((IHandleSource)this.reference).Owner() + "...";
        }
    }

    /// <summary>
    /// Recorded when the reference is reactivated; its Undo makes the reference inactive again. It
    /// is flagged as a post-action and has no merge logic of its own.
    /// </summary>
    private class InactivationAction : EditAction
    {
        private ReferenceRecorder reference;

        public InactivationAction(ReferenceRecorder reference)
        {
            this.reference = reference;
        }

        /// <summary>
        /// Does nothing when the reference is null.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            if (this.reference is not null)
            {
                this.reference.Inactivate();
            }
        }

        public override bool IsPostAction
        {
            get
            {
                return true;
            }
        }

        public override string Description
        {
            get
            {
                return "Inactivation";
            }
        }

        public ReferenceRecorder Reference
        {
            get
            {
                return this.reference;
            }
        }

        public override string ToString()
        {
            if (this.reference is null)
            {
                return "Nothing";
            }

            return "Inactivating the reference to " + ((IHandleSource)this.reference).Owner() + "...";
        }
    }
}
