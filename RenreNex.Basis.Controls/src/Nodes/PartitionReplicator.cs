/*
 * Wraps a partition so that its activation, selection, replica and notification hooks each record
 * a matching edit command on a recorder, and defines those commands. Name, subname and range hooks
 * come in begin/end pairs, and each command's Undo calls the opposite-phase partition method.
 * Undoing the later command first and the earlier one second therefore replays the reverse
 * operation in begin-then-end order. Every command brackets its partition call with
 * owner.GetParent and owner.EndChange, which here suspend and resume the recorder. A start-replica
 * or start-semi-replica command can merge with the matching complete command of the same
 * partition.
 */
using System;

using App.Adapters;
using EditActions;
using Core;
using Wrappers;

namespace Nodes
{
	/// <summary>
	/// Represents a partition that records its changes as undoable commands.
	/// </summary>
    public class PartitionReplicator : Partition
    {
        /// <summary>
        /// The recorder of the commands.
        /// </summary>
        protected readonly IColumnInfo recorder;

        /// <summary>
        /// Initializes a new instance of the <see cref="PartitionReplicator" /> class.
        /// </summary>
        /// <param name="provider">The storage provider.</param>
        /// <param name="recorder">The recorder of the commands.</param>
        public PartitionReplicator(IStorageProvider provider, IColumnInfo recorder) : base(provider)
        {
            // Every hook and every nested command reaches the recorder through this field. It is
            // not checked for null, so a null recorder fails at the first hook that uses it.
            this.recorder = recorder;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartitionReplicator" /> class.
        /// </summary>
        /// <param name="provider">The storage provider.</param>
        /// <param name="store">The attached value store.</param>
        /// <param name="recorder">The recorder of the commands.</param>
        public PartitionReplicator(IStorageProvider provider, AttachedValueStore store, IColumnInfo recorder) : base(provider, store)
        {
            // Same as the other constructor; the store is only passed on to the base partition.
            this.recorder = recorder;
        }

        /// <summary>
        /// These three methods pass the recorder's state on to the base partition.
        /// </summary>
        protected override bool IsReceiving() {
            // The mapping is IsReceiving to IsEnabled, IsRecording to CanRecord, and CanAttach to
            // CanCapture. The base partition's checks therefore follow the recorder's state at the
            // moment each one is asked.
            return recorder.IsEnabled();
        }

        protected override bool IsRecording() {
            return recorder.CanRecord();
        }

        protected override bool CanAttach() {
            return recorder.CanCapture();
        }

        /// <summary>
        /// Declared with new, so a call through a Partition-typed reference reaches the base member
        /// instead. The nested commands hold a PartitionReplicator, so their calls reach this one,
        /// which suspends the recorder before they touch the partition.
        /// </summary>
        protected new virtual void GetParent()
        {
            recorder.Suspend();
        }

        /// <summary>
        /// Counterpart of GetParent: each command calls it last to resume the recorder, after its
        /// single partition call.
        /// </summary>
        protected new virtual void EndChange()
        {
            recorder.Resume();
        }

        /// <summary>
        /// When recording is possible, records a group-open action labelled with the message. The
        /// base implementation is not called.
        /// </summary>
        public override void NotifyMessage(string message)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new GroupOpenAction(message));
            }
        }

        /// <summary>
        /// Same as the one-argument overload, but the flag is passed to the group-open action as
        /// well.
        /// </summary>
        public override void NotifyMessage(string message, bool flag)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new GroupOpenAction(message, flag));
            }
        }

        /// <summary>
        /// Records a plain group-close action, the counterpart of the group-open actions recorded
        /// by NotifyMessage.
        /// </summary>
        public override void NotifyEmpty()
        {
            if (recorder.CanRecord()) {
                recorder.Record(new GroupCloseAction());
            }
        }

        /// <summary>
        /// Flagged counterpart of NotifyEmpty, passing the flag to the group-close action.
        /// </summary>
        public override void NotifyFlag(bool flag)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new GroupCloseAction(flag));
            }
        }

        /// <summary>
        /// The start command's Redo calls TryActivate. If the command recorded after it is a
        /// complete command for this same partition, the two can merge.
        /// </summary>
        protected override void OnReplicaStarting(EventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new StartReplicaCommand(this));
            }
        }

        /// <summary>
        /// Records the counterpart command, whose Redo calls EnsureNotActive and whose Undo calls
        /// TryActivate.
        /// </summary>
        protected override void OnReplicaCompleting(EventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new CompleteReplicaCommand(this));
            }
        }

        /// <summary>
        /// Records a command whose Redo calls EndSuspend on this partition.
        /// </summary>
        protected override void OnSemiReplicaStarting(EventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new StartSemiReplicaCommand(this));
            }
        }

        /// <summary>
        /// Records the matching complete command, whose Redo calls BeginSuspend; it is the one the
        /// start command checks when merging.
        /// </summary>
        protected override void OnSemiReplicaCompleting(EventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new CompleteSemiReplicaCommand(this));
            }
        }

        /// <summary>
        /// Each name hook builds one command from this partition and the NodeEventArgs it received.
        /// The hooks ending in -ing record the begin-phase command and those ending in -ed the
        /// end-phase one. None of these hooks calls the base implementation.
        /// </summary>
        protected override void OnNameActivating(NodeEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new ActivatingNameCommand(this, args));
            }
        }

        /// <summary>
        /// For one name, this command is normally recorded after the activating command, so on undo
        /// it runs first.
        /// </summary>
        protected override void OnNameActivated(NodeEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new ActivatedNameCommand(this, args));
            }
        }

        /// <summary>
        /// Deactivation mirrors activation: its commands call the detach methods on redo and the
        /// attach methods on undo.
        /// </summary>
        protected override void OnNameDeactivating(NodeEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeactivatingNameCommand(this, args));
            }
        }

        protected override void OnNameDeactivated(NodeEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeactivatedNameCommand(this, args));
            }
        }

        /// <summary>
        /// Selection uses the same begin/end scheme, with the select and deselect partition
        /// methods.
        /// </summary>
        protected override void OnNameSelecting(NodeEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new SelectingNameCommand(this, args));
            }
        }

        protected override void OnNameSelected(NodeEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new SelectedNameCommand(this, args));
            }
        }

        /// <summary>
        /// Deselection commands run the deselect methods on redo and the select methods on undo.
        /// </summary>
        protected override void OnNameDeselecting(NodeEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeselectingNameCommand(this, args));
            }
        }

        protected override void OnNameDeselected(NodeEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeselectedNameCommand(this, args));
            }
        }

        /// <summary>
        /// Subname hooks carry OwnedItemEventArgs and map to the partition's item methods instead
        /// of its node methods.
        /// </summary>
        protected override void OnSubnameActivating(OwnedItemEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new ActivatingSubnameCommand(this, args));
            }
        }

        protected override void OnSubnameActivated(OwnedItemEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new ActivatedSubnameCommand(this, args));
            }
        }

        protected override void OnSubnameDeactivating(OwnedItemEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeactivatingSubnameCommand(this, args));
            }
        }

        protected override void OnSubnameDeactivated(OwnedItemEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeactivatedSubnameCommand(this, args));
            }
        }

        /// <summary>
        /// Subname selection follows the name selection scheme through BeginSelectItem,
        /// EndSelectItem and their deselect counterparts.
        /// </summary>
        protected override void OnSubnameSelecting(OwnedItemEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new SelectingSubnameCommand(this, args));
            }
        }

        protected override void OnSubnameSelected(OwnedItemEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new SelectedSubnameCommand(this, args));
            }
        }

        protected override void OnSubnameDeselecting(OwnedItemEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeselectingSubnameCommand(this, args));
            }
        }

        protected override void OnSubnameDeselected(OwnedItemEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeselectedSubnameCommand(this, args));
            }
        }

        /// <summary>
        /// Range hooks carry OwnedItemsEventArgs and map to the partition's range methods.
        /// </summary>
        protected override void OnRangeActivating(OwnedItemsEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new ActivatingRangeCommand(this, args));
            }
        }

        protected override void OnRangeActivated(OwnedItemsEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new ActivatedRangeCommand(this, args));
            }
        }

        protected override void OnRangeDeactivating(OwnedItemsEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeactivatingRangeCommand(this, args));
            }
        }

        protected override void OnRangeDeactivated(OwnedItemsEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeactivatedRangeCommand(this, args));
            }
        }

        /// <summary>
        /// Range selection commands call the select and deselect range methods in the same
        /// begin/end pairing.
        /// </summary>
        protected override void OnRangeSelecting(OwnedItemsEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new SelectingRangeCommand(this, args));
            }
        }

        protected override void OnRangeSelected(OwnedItemsEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new SelectedRangeCommand(this, args));
            }
        }

        protected override void OnRangeDeselecting(OwnedItemsEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeselectingRangeCommand(this, args));
            }
        }

        protected override void OnRangeDeselected(OwnedItemsEventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new DeselectedRangeCommand(this, args));
            }
        }

		/// <summary>
		/// Base for the name commands: keeps the partition and the event args, which every Redo and
		/// Undo pass back to the partition unchanged.
		/// </summary>
		private abstract class PartitionNameCommand : EditAction
		{
			protected readonly PartitionReplicator owner;
			protected readonly NodeEventArgs name;

			protected PartitionNameCommand(PartitionReplicator owner, 
				NodeEventArgs name)
			{
				this.owner = owner;
				this.name = name;
			}
		}

		/// <summary>
		/// Trace of an activation recorded as Activating then Activated. Redo runs BeginAttachNode,
		/// then EndAttachNode. Undo runs the Activated command first (BeginDetachNode) and this one
		/// second (EndDetachNode), so the node is detached in begin-then-end order.
		/// </summary>
		private class ActivatingNameCommand : PartitionNameCommand
		{
			public ActivatingNameCommand(PartitionReplicator owner, 
				NodeEventArgs name) : base(owner, name)
			{
			}

			public override void Redo()
			{
				// base.Redo runs before the recorder is suspended, so it runs with the recorder
				// still in its normal state.
				base.Redo();
				owner.GetParent();
				owner.BeginAttachNode(name);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndDetachNode(name);
				owner.EndChange();
			}

			public override string Description {
				get { return "Activating the partition name"; }
			}

			public override string ToString()
			{
				// The label shows the name taken from the stored args.
				return "Activating partition name " + name.Node();
			}
		}

		/// <summary>
		/// Redo completes the attach with EndAttachNode. Undo starts the detach with
		/// BeginDetachNode, the first step when the pair is undone.
		/// </summary>
		private class ActivatedNameCommand : PartitionNameCommand
		{
			public ActivatedNameCommand(PartitionReplicator owner,
				NodeEventArgs name) : base(owner, name)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndAttachNode(name);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginDetachNode(name);
				owner.EndChange();
			}

			public override string Description {
				get { return "Activated the partition name"; }
			}

			public override string ToString()
			{
				return "Activated partition name " + name.Node();
			}
		}

		/// <summary>
		/// Inverse of ActivatingNameCommand: Redo begins the detach, and Undo ends the re-attach as
		/// the last step of undoing a deactivation pair.
		/// </summary>
		private class DeactivatingNameCommand : PartitionNameCommand
		{
			public DeactivatingNameCommand(PartitionReplicator owner,
				NodeEventArgs name) : base(owner, name)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginDetachNode(name);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndAttachNode(name);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deactivating the partition name"; }
			}

			public override string ToString()
			{
				return "Deactivating partition name " + name.Node();
			}
		}

		/// <summary>
		/// Redo ends the detach. Undo begins the re-attach, which runs before
		/// DeactivatingNameCommand's Undo ends it.
		/// </summary>
		private class DeactivatedNameCommand : PartitionNameCommand
		{
			public DeactivatedNameCommand(PartitionReplicator owner,
				NodeEventArgs name) : base(owner, name)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndDetachNode(name);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginAttachNode(name);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deactivated the partition name"; }
			}

			public override string ToString()
			{
				return "Deactivated partition name " + name.Node();
			}
		}

		/// <summary>
		/// Redo begins the select. Undo ends the deselect, the last step when a Selecting/Selected
		/// pair is undone.
		/// </summary>
		private class SelectingNameCommand : PartitionNameCommand
		{
			public SelectingNameCommand(PartitionReplicator owner,
				NodeEventArgs name) : base(owner, name)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginSelectNode(name);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndDeselectNode(name);
				owner.EndChange();
			}

			public override string Description {
				get { return "Selecting the partition name"; }
			}

			public override string ToString()
			{
				return "Selecting partition name " + name.Node();
			}
		}

		/// <summary>
		/// Redo ends the select. Undo begins the deselect, which runs first when the pair is
		/// undone.
		/// </summary>
		private class SelectedNameCommand : PartitionNameCommand
		{
			public SelectedNameCommand(PartitionReplicator owner, 
				NodeEventArgs name) : base(owner, name)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndSelectNode(name);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginDeselectNode(name);
				owner.EndChange();
			}

			public override string Description {
				get { return "Selected the partition name"; }
			}

			public override string ToString()
			{
				return "Selected partition name " + name.Node();
			}
		}

		/// <summary>
		/// Redo begins the deselect, and Undo ends the re-select started by DeselectedNameCommand's
		/// Undo.
		/// </summary>
		private class DeselectingNameCommand : PartitionNameCommand
		{
			public DeselectingNameCommand(PartitionReplicator owner, 
				NodeEventArgs name) : base(owner, name)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginDeselectNode(name);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndSelectNode(name);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deselecting the partition name"; }
			}

			public override string ToString()
			{
				return "Deselecting partition name " + name.Node();
			}
		}

		/// <summary>
		/// Redo ends the deselect. Undo begins the re-select, the first step of undoing a
		/// deselection pair.
		/// </summary>
		private class DeselectedNameCommand : PartitionNameCommand
		{
			public DeselectedNameCommand(PartitionReplicator owner,
				NodeEventArgs name) : base(owner, name)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndDeselectNode(name);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginSelectNode(name);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deselected the partition name"; }
			}

			public override string ToString()
			{
				return "Deselected partition name " + name.Node();
			}
		}

		/// <summary>
		/// Base for the subname commands: same shape as the name commands, holding
		/// OwnedItemEventArgs.
		/// </summary>
		private abstract class PartitionSubnameCommand : EditAction
		{
			protected readonly PartitionReplicator owner;
			protected readonly OwnedItemEventArgs subname;

			protected PartitionSubnameCommand(PartitionReplicator owner, 
				OwnedItemEventArgs subname)
			{
				this.owner = owner;
				this.subname = subname;
			}
		}

		/// <summary>
		/// Redo begins attaching the item. Undo ends detaching it, after ActivatedSubnameCommand's
		/// Undo has begun the detach.
		/// </summary>
		private class ActivatingSubnameCommand : PartitionSubnameCommand
		{
			public ActivatingSubnameCommand(PartitionReplicator owner,
				OwnedItemEventArgs subname) : base(owner, subname)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginAttachItem(subname);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndDetachItem(subname);
				owner.EndChange();
			}

			public override string Description {
				get { return "Activating the partition subname"; }
			}

			public override string ToString()
			{
				// The cast to NodeEventArgs supplies the name shown, and throws
				// InvalidCastException if the args are not of that type.
				return "Activating partition subname " + ((NodeEventArgs)subname).Node();
			}
		}

		/// <summary>
		/// Redo ends the item attach. Undo begins the item detach.
		/// </summary>
		private class ActivatedSubnameCommand : PartitionSubnameCommand
		{
			public ActivatedSubnameCommand(PartitionReplicator owner,
				OwnedItemEventArgs subname) : base(owner, subname)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndAttachItem(subname);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginDetachItem(subname);
				owner.EndChange();
			}

			public override string Description {
				get { return "Activated the partition subname"; }
			}

			public override string ToString()
			{
				return "Activated partition subname " + ((NodeEventArgs)subname).Node();
			}
		}

		/// <summary>
		/// Redo begins the item detach. Undo ends the re-attach.
		/// </summary>
		private class DeactivatingSubnameCommand : PartitionSubnameCommand
		{
			public DeactivatingSubnameCommand(PartitionReplicator owner, 
				OwnedItemEventArgs subname) : base(owner, subname)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginDetachItem(subname);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndAttachItem(subname);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deactivating the partition subname"; }
			}

			public override string ToString()
			{
				return "Deactivating partition subname " + ((NodeEventArgs)subname).Node();
			}
		}

		/// <summary>
		/// Redo ends the item detach. Undo begins the re-attach.
		/// </summary>
		private class DeactivatedSubnameCommand : PartitionSubnameCommand
		{
			public DeactivatedSubnameCommand(PartitionReplicator owner,
				OwnedItemEventArgs subname) : base(owner, subname)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndDetachItem(subname);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginAttachItem(subname);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deactivated the partition subname"; }
			}

			public override string ToString()
			{
				return "Deactivated partition subname " + ((NodeEventArgs)subname).Node();
			}
		}

		/// <summary>
		/// Redo begins selecting the item. Undo ends deselecting it.
		/// </summary>
		private class SelectingSubnameCommand : PartitionSubnameCommand
		{
			public SelectingSubnameCommand(PartitionReplicator owner,
				OwnedItemEventArgs subname) : base(owner, subname)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginSelectItem(subname);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndDeselectItem(subname);
				owner.EndChange();
			}

			public override string Description {
				get { return "Selecting the partition subname"; }
			}

			public override string ToString()
			{
				return "Selecting partition subname " + ((NodeEventArgs)subname).Node();
			}
		}

		/// <summary>
		/// Redo ends the item select. Undo begins the item deselect.
		/// </summary>
		private class SelectedSubnameCommand : PartitionSubnameCommand
		{
			public SelectedSubnameCommand(PartitionReplicator owner, 
				OwnedItemEventArgs subname) : base(owner, subname)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndSelectItem(subname);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginDeselectItem(subname);
				owner.EndChange();
			}

			public override string Description {
				get { return "Selected the partition subname"; }
			}

			public override string ToString()
			{
				return "Selected partition subname " + ((NodeEventArgs)subname).Node();
			}
		}

		/// <summary>
		/// Redo begins the item deselect. Undo ends the re-select.
		/// </summary>
		private class DeselectingSubnameCommand : PartitionSubnameCommand
		{
			public DeselectingSubnameCommand(PartitionReplicator owner,
				OwnedItemEventArgs subname) : base(owner, subname)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginDeselectItem(subname);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndSelectItem(subname);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deselecting the partition subname"; }
			}

			public override string ToString()
			{
				return "Deselecting partition subname " + ((NodeEventArgs)subname).Node();
			}
		}

		/// <summary>
		/// Redo ends the item deselect. Undo begins the re-select.
		/// </summary>
		private class DeselectedSubnameCommand : PartitionSubnameCommand
		{
			public DeselectedSubnameCommand(PartitionReplicator owner,
				OwnedItemEventArgs subname) : base(owner, subname)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndDeselectItem(subname);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginSelectItem(subname);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deselected the partition subname"; }
			}

			public override string ToString()
			{
				return "Deselected partition subname " + ((NodeEventArgs)subname).Node();
			}
		}

		/// <summary>
		/// Base for the range commands: holds the partition and the OwnedItemsEventArgs describing
		/// the affected items.
		/// </summary>
		private abstract class PartitionRangeCommand : EditAction
		{
			protected readonly PartitionReplicator owner;
			protected readonly OwnedItemsEventArgs range;

			protected PartitionRangeCommand(PartitionReplicator owner, 
				OwnedItemsEventArgs range)
			{
				this.owner = owner;
				this.range = range;
			}
		}

		/// <summary>
		/// Redo begins attaching the range. Undo ends detaching it, completing what
		/// ActivatedRangeCommand's Undo began.
		/// </summary>
		private class ActivatingRangeCommand : PartitionRangeCommand
		{
			public ActivatingRangeCommand(PartitionReplicator owner, 
				OwnedItemsEventArgs range) : base(owner, range)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginAttachRange(range);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndDetachRange(range);
				owner.EndChange();
			}

			public override string Description {
				get { return "Activating the partition subrange"; }
			}

			public override string ToString()
			{
				// Shows the item count; for example, three items give "Activating the partition
				// subrange (3)". The cast throws if the args are not CollectionEventArgs.
				return "Activating the partition subrange (" + ((CollectionEventArgs)range).Items.Count + ")";
			}
		}

		/// <summary>
		/// Redo ends the range attach. Undo begins the range detach.
		/// </summary>
		private class ActivatedRangeCommand : PartitionRangeCommand
		{
			public ActivatedRangeCommand(PartitionReplicator owner,
				OwnedItemsEventArgs range) : base(owner, range)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndAttachRange(range);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginDetachRange(range);
				owner.EndChange();
			}

			public override string Description {
				get { return "Activated the partition subrange"; }
			}

			public override string ToString()
			{
				return "Activated the partition subrange (" + ((CollectionEventArgs)range).Items.Count + ")";
			}
		}

		/// <summary>
		/// Redo begins the range detach. Undo ends the re-attach.
		/// </summary>
		private class DeactivatingRangeCommand : PartitionRangeCommand
		{
			public DeactivatingRangeCommand(PartitionReplicator owner,
				OwnedItemsEventArgs range) : base(owner, range)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginDetachRange(range);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndAttachRange(range);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deactivating the partition subrange"; }
			}

			public override string ToString()
			{
				return "Deactivating the partition subrange (" + ((CollectionEventArgs)range).Items.Count + ")";
			}
		}

		/// <summary>
		/// Redo ends the range detach. Undo begins the re-attach.
		/// </summary>
		private class DeactivatedRangeCommand : PartitionRangeCommand
		{
			public DeactivatedRangeCommand(PartitionReplicator owner, 
				OwnedItemsEventArgs range) : base(owner, range)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndDetachRange(range);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginAttachRange(range);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deactivated the partition subrange"; }
			}

			public override string ToString()
			{
				return "Deactivated the partition subrange (" + ((CollectionEventArgs)range).Items.Count + ")";
			}
		}

		/// <summary>
		/// Redo begins the range select. Undo ends the range deselect.
		/// </summary>
		private class SelectingRangeCommand : PartitionRangeCommand
		{
			public SelectingRangeCommand(PartitionReplicator owner, 
				OwnedItemsEventArgs range) : base(owner, range)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginSelectRange(range);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndDeselectRange(range);
				owner.EndChange();
			}

			public override string Description {
				get { return "Selecting the partition subrange"; }
			}

			public override string ToString()
			{
				return "Selecting the partition subrange (" + ((CollectionEventArgs)range).Items.Count + ")";
			}
		}

		/// <summary>
		/// Redo ends the range select. Undo begins the range deselect.
		/// </summary>
		private class SelectedRangeCommand : PartitionRangeCommand
		{
			public SelectedRangeCommand(PartitionReplicator owner,
				OwnedItemsEventArgs range) : base(owner, range)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndSelectRange(range);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginDeselectRange(range);
				owner.EndChange();
			}

			public override string Description {
				get { return "Selected the partition subrange"; }
			}

			public override string ToString()
			{
				return "Selected the partition subrange (" + ((CollectionEventArgs)range).Items.Count + ")";
			}
		}

		/// <summary>
		/// Redo begins the range deselect. Undo ends the re-select.
		/// </summary>
		private class DeselectingRangeCommand : PartitionRangeCommand
		{
			public DeselectingRangeCommand(PartitionReplicator owner,
				OwnedItemsEventArgs range) : base(owner, range)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginDeselectRange(range);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EndSelectRange(range);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deselecting the partition subrange"; }
			}

			public override string ToString()
			{
				return "Deselecting the partition subrange (" + ((CollectionEventArgs)range).Items.Count + ")";
			}
		}

		/// <summary>
		/// Redo ends the range deselect. Undo begins the re-select.
		/// </summary>
		private class DeselectedRangeCommand : PartitionRangeCommand
		{
			public DeselectedRangeCommand(PartitionReplicator owner,
				OwnedItemsEventArgs range) : base(owner, range)
			{
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndDeselectRange(range);
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.BeginSelectRange(range);
				owner.EndChange();
			}

			public override string Description {
				get { return "Deselected the partition subrange"; }
			}

			public override string ToString()
			{
				return "Deselected the partition subrange (" + ((CollectionEventArgs)range).Items.Count + ")";
			}
		}

		/// <summary>
		/// Redo calls TryActivate and Undo calls EnsureNotActive, each between the recorder's
		/// suspend and resume.
		/// </summary>
		private class StartReplicaCommand : EditAction
        {
            private PartitionReplicator owner;

            public StartReplicaCommand(PartitionReplicator owner)
			{
                this.owner = owner;
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.TryActivate();
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.EnsureNotActive();
				owner.EndChange();
			}

			/// <summary>
			/// Matches only a CompleteReplicaCommand whose owner is this same partition, compared
			/// by reference through GetOwner.
			/// </summary>
			public override bool CanMerge(IDataSession action)
			{
				CompleteReplicaCommand theAction = action as CompleteReplicaCommand;
				return theAction != null && theAction.GetOwner == this.owner;
            }

            /// <summary>
            /// The other command is not read; only this command's owner is cleared, which IsMerged
            /// then reports.
            /// </summary>
            public override void Merge(IDataSession action)
            {
                this.owner = null;
            }

            /// <summary>
            /// True once Merge has run, since only Merge sets owner to null.
            /// </summary>
            public override bool IsMerged {
                get { return owner == null; }
            }

			public override string Description {
				get { return "Starting a replica"; }
			}

			public override string ToString()
			{
				return "Starting a replica";
			}
		}

		/// <summary>
		/// Inverse of StartReplicaCommand: Redo calls EnsureNotActive and Undo calls TryActivate.
		/// </summary>
		private class CompleteReplicaCommand : EditAction
		{
			private PartitionReplicator owner;

			public CompleteReplicaCommand(PartitionReplicator owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Exposes the owner so that a start command can confirm both commands belong to the
			/// same partition before merging.
			/// </summary>
			public PartitionReplicator GetOwner {
				get { return this.owner; }
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EnsureNotActive();
				owner.EndChange();
			}

			public override void Undo()
			{
				base.Undo();
				owner.GetParent();
				owner.TryActivate();
				owner.EndChange();
			}

			public override string Description {
				get { return "Completing a replica"; }
			}

			public override string ToString()
			{
				return "Completing a replica";
			}
		}

		/// <summary>
		/// Redo calls EndSuspend on the partition between the recorder's suspend and resume.
		/// </summary>
		private class StartSemiReplicaCommand : EditAction
        {
            private PartitionReplicator owner;

			public StartSemiReplicaCommand(PartitionReplicator owner)
			{
                this.owner = owner;
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.EndSuspend();
				owner.EndChange();
			}

			/// <summary>
			/// Same merge rule as StartReplicaCommand, matched against a CompleteSemiReplicaCommand
			/// for the same partition.
			/// </summary>
			public override bool CanMerge(IDataSession action)
			{
				CompleteSemiReplicaCommand theAction = action as CompleteSemiReplicaCommand;
				return theAction != null && theAction.GetOwner == this.owner;
            }

            /// <summary>
            /// As with the replica pair, merging only clears this command's owner.
            /// </summary>
            public override void Merge(IDataSession action)
            {
                this.owner = null;
            }

            public override bool IsMerged {
                get { return owner == null; }
            }

			public override string Description {
				get { return "Starting a semi-replica"; }
			}

			public override string ToString()
			{
				return "Starting a semi-replica";
			}
		}

		/// <summary>
		/// Redo calls BeginSuspend. GetOwner lets the start command match this one for merging.
		/// </summary>
		private class CompleteSemiReplicaCommand : EditAction
		{
			private PartitionReplicator owner;

			public CompleteSemiReplicaCommand(PartitionReplicator owner)
			{
				this.owner = owner;
			}

			public PartitionReplicator GetOwner {
				get { return this.owner; }
			}

			public override void Redo()
			{
				base.Redo();
				owner.GetParent();
				owner.BeginSuspend();
				owner.EndChange();
			}

			public override string Description {
				get { return "Completing a semi-replica"; }
			}

			public override string ToString()
			{
				return "Completing a semi-replica";
			}
		}
    }
}
