/*
 * Adds rename recording to a storage node. After a rename it records a command holding the old
 * name, and before a commit it records a command holding the new name. One RangeToggleCommand
 * keeps either or both names: Undo restores the old name and Redo applies the new one, each
 * between recorder.Suspend and Resume. The merge methods combine an old-name command with the
 * new-name command that follows it for the same node and recorder.
 */
using App.Adapters;
using Core;
using Nodes;

namespace Wrappers
{
	/// <summary>
    /// Extends the node to record its name changes as undoable commands.
    /// </summary>
    public abstract class PartitionRange : StorageNodeBase
    {
        /// <summary>
        /// The recorder of the commands.
        /// </summary>
        protected readonly IColumnInfo recorder;

        /// <summary>
        /// Creates a new node.
        /// </summary>
        protected PartitionRange(IColumnInfo recorder)
        {
            this.recorder = recorder;
        }

        /// <summary>
        /// The activation command is built after the base hook runs, and args.Node() is passed as
        /// the old name.
        /// </summary>
        protected override void OnRenamed(NameChangedArgs args)
        {
            base.OnRenamed(args);

            if (recorder.CanRecord()) {
                recorder.Record(CreateActivation(this, args));
            }
        }

        /// <summary>
        /// Recorded before the base hook runs, taking the name from args.NewName().
        /// </summary>
        protected override void OnCommitted(NameChangedArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(CreateDeactivation(this, args));
            }

            base.OnCommitted(args);
        }

        public static IDataSession CreateActivation(PartitionRange range, NameChangedArgs args)
        {
            return new RangeToggleCommand(args.Node(), range, range.recorder);
        }

        public static IDataSession CreateActivation(StorageNodeBase node, IColumnInfo recorder, NameChangedArgs args)
        {
            return new RangeToggleCommand(args.Node(), node, recorder);
        }

        public static IDataSession CreateDeactivation(PartitionRange range, NameChangedArgs args)
        {
            return new RangeToggleCommand(range, range.recorder, args.NewName());
        }

        public static IDataSession CreateDeactivation(StorageNodeBase node, IColumnInfo recorder, NameChangedArgs args)
        {
            return new RangeToggleCommand(node, recorder, args.NewName());
        }

        private class RangeToggleCommand : EditAction
        {
            private StorageNodeBase node;
            private IColumnInfo recorder;
            /// <summary>
            /// These flags record which names were captured. Each constructor sets exactly one of
            /// them, and only Merge can add the other.
            /// </summary>
            private bool hasOldName;
            private bool hasNewName;
            private VersionedName oldName;
            private VersionedName newName;

            public RangeToggleCommand(VersionedName oldName, StorageNodeBase node, IColumnInfo recorder)
            {
                this.node = node;
                this.recorder = recorder;
                hasOldName = true;
                this.oldName = oldName;
                hasNewName = false;
                newName = null;
            }

            public RangeToggleCommand(StorageNodeBase node, IColumnInfo recorder, VersionedName newName)
            {
                this.node = node;
                this.recorder = recorder;
                hasNewName = true;
                this.newName = newName;
                hasOldName = false;
                oldName = null;
            }

            /// <summary>
            /// With no old name captured, Undo does nothing beyond the base call.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                if (hasOldName) {
                    recorder.Suspend();
                    node.ChangeName(oldName);
                    recorder.Resume();
                }
            }

            public override void Redo()
            {
                base.Redo();
                if (hasNewName) {
                    recorder.Suspend();
                    node.ChangeName(newName);
                    recorder.Resume();
                }
            }

            /// <summary>
            /// Only a command that still lacks a new name absorbs another, and only one for the
            /// same node and the same recorder.
            /// </summary>
            public override bool CanMerge(IDataSession action)
            {
                RangeToggleCommand theAction = action as RangeToggleCommand;
                return theAction != null && !hasNewName && theAction.node == node && theAction.recorder == recorder;
            }

            /// <summary>
            /// Copies the later command's new name. An old-name command for A merged with a
            /// new-name command for B undoes to A and redoes to B.
            /// </summary>
            public override void Merge(IDataSession action)
            {
                RangeToggleCommand theAction = (RangeToggleCommand)action;
                hasNewName = theAction.hasNewName;
                newName = theAction.newName;
            }

            /// <summary>
            /// True once both names are present and compare equal with ==, as when a node renamed
            /// from A is committed with the name A again.
            /// </summary>
            public override bool IsMerged {
                get { return hasOldName && hasNewName && oldName == newName; }
            }
        }
    }
}
