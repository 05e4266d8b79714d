/*
 * Puts undo records into the project history around each change to the project's theme, layout,
 * left, top, width and weight, and puts a log entry around a reset. Each Before hook records first
 * and then calls the base hook. Each After hook calls the base hook first and then records, so the
 * record is built from the values as they are once the base has run. Nothing is recorded unless
 * history.IsRecording() returns true. The nested record classes restore a value on Undo or Redo,
 * and they merge with a later record of the same kind for the same target and project.
 */
using System;
using App.Layout;
using Arcs;
using Model;

namespace Factories;

/// <summary>
/// Records the changes of the project parameters in the history.
/// </summary>
public partial class ProjectHistoryTracker : ProjectHistoryBase
{
    /// <summary>
    /// The base runs before the log message is written, so the message lands in the history after
    /// anything the base reset itself records.
    /// </summary>
    protected override void AfterReset(EventArgs e)
    {
        base.AfterReset(e);
        if (history.IsRecording())
        {
            history.Record(new LogMessage("Resetting the project parameters"));
        }
    }

    /// <summary>
    /// The ResetNotice goes in before base.BeforeReset, so it comes ahead of any record the base
    /// produces while it prepares the reset.
    /// </summary>
    protected override void BeforeReset(EventArgs e)
    {
        if (history.IsRecording())
        {
            history.Record(new ResetNotice());
        }
        base.BeforeReset(e);
    }

    /// <summary>
    /// Calling the base first means the record is built from the tracker's state after the base
    /// hook has run, not before it.
    /// </summary>
    protected override void AfterObjectChange(EventArgs e)
    {
        base.AfterObjectChange(e);
        if (history.IsRecording())
        {
            history.Record(CreateAfterObjectChange(this, e));
        }
    }

    /// <summary>
    /// Recording before the base call captures the theme as it was before the base hook runs;
    /// swapping the two steps would capture the state after the base hook.
    /// </summary>
    protected override void BeforeObjectChange(EventArgs e)
    {
        if (history.IsRecording())
        {
            history.Record(CreateBeforeObjectChange(this, e));
        }
        base.BeforeObjectChange(e);
    }

    protected override void AfterEnumChange(EventArgs e)
    {
        base.AfterEnumChange(e);
        if (history.IsRecording())
        {
            history.Record(CreateAfterEnumChange(this, e));
        }
    }

    /// <summary>
    /// This follows the same order as the other Before hooks, here for the layout value that
    /// GetLayout returns.
    /// </summary>
    protected override void BeforeEnumChange(EventArgs e)
    {
        if (history.IsRecording())
        {
            history.Record(CreateBeforeEnumChange(this, e));
        }
        base.BeforeEnumChange(e);
    }

    protected override void AfterLeftChange(EventArgs e)
    {
        base.AfterLeftChange(e);
        if (history.IsRecording())
        {
            history.Record(CreateAfterLeftChange(this, e));
        }
    }

    /// <summary>
    /// This hook and the other position and size hooks work like the object and enum hooks, each
    /// with its own getter and record type.
    /// </summary>
    protected override void BeforeLeftChange(EventArgs e)
    {
        if (history.IsRecording())
        {
            history.Record(CreateBeforeLeftChange(this, e));
        }
        base.BeforeLeftChange(e);
    }

    protected override void AfterTopChange(EventArgs e)
    {
        base.AfterTopChange(e);
        if (history.IsRecording())
        {
            history.Record(CreateAfterTopChange(this, e));
        }
    }

    protected override void BeforeTopChange(EventArgs e)
    {
        if (history.IsRecording())
        {
            history.Record(CreateBeforeTopChange(this, e));
        }
        base.BeforeTopChange(e);
    }

    protected override void AfterWidthChange(EventArgs e)
    {
        base.AfterWidthChange(e);
        if (history.IsRecording())
        {
            history.Record(CreateAfterWidthChange(this, e));
        }
    }

    protected override void BeforeWidthChange(EventArgs e)
    {
        if (history.IsRecording())
        {
            history.Record(CreateBeforeWidthChange(this, e));
        }
        base.BeforeWidthChange(e);
    }

    /// <summary>
    /// The weight hooks record int values through WeightChange, where the other numeric hooks
    /// record doubles.
    /// </summary>
    protected override void AfterWeightChange(EventArgs e)
    {
        base.AfterWeightChange(e);
        if (history.IsRecording())
        {
            history.Record(CreateAfterWeightChange(this, e));
        }
    }

    protected override void BeforeWeightChange(EventArgs e)
    {
        if (history.IsRecording())
        {
            history.Record(CreateBeforeWeightChange(this, e));
        }
        base.BeforeWeightChange(e);
    }

    /// <summary>
    /// The After factories pass the value first and then the tracker and project, while the Before
    /// factories pass the tracker and project first and then the value. The two argument orders
    /// pick different constructor overloads of each record type. None of the factories reads the
    /// EventArgs.
    /// </summary>
    private static ChangeRecord CreateAfterObjectChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new ObjectChange(tracker.GetTheme(), tracker, tracker.GetProject());
    }

    private static ChangeRecord CreateBeforeObjectChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new ObjectChange(tracker, tracker.GetProject(), tracker.GetTheme());
    }

    private static ChangeRecord CreateAfterEnumChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new EnumChange(tracker.GetLayout(), tracker, tracker.GetProject());
    }

    private static ChangeRecord CreateBeforeEnumChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new EnumChange(tracker, tracker.GetProject(), tracker.GetLayout());
    }

    private static ChangeRecord CreateAfterLeftChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new LeftChange(tracker.GetLeft(), tracker, tracker.GetProject());
    }

    private static ChangeRecord CreateBeforeLeftChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new LeftChange(tracker, tracker.GetProject(), tracker.GetLeft());
    }

    private static ChangeRecord CreateAfterTopChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new TopChange(tracker.GetTop(), tracker, tracker.GetProject());
    }

    private static ChangeRecord CreateBeforeTopChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new TopChange(tracker, tracker.GetProject(), tracker.GetTop());
    }

    private static ChangeRecord CreateAfterWidthChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new WidthChange(tracker.GetWidth(), tracker, tracker.GetProject());
    }

    private static ChangeRecord CreateBeforeWidthChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new WidthChange(tracker, tracker.GetProject(), tracker.GetWidth());
    }

    private static ChangeRecord CreateAfterWeightChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new WeightChange(tracker.GetWeight(), tracker, tracker.GetProject());
    }

    private static ChangeRecord CreateBeforeWeightChange(ProjectHistoryTracker tracker, EventArgs e)
    {
        return new WeightChange(tracker, tracker.GetProject(), tracker.GetWeight());
    }

    private partial class ObjectChange : UndoableCommand
    {
        /// <summary>
        /// This is the tracker whose setter Undo and Redo call. CanMergeWith compares it by
        /// reference, so only records about the same tracker can merge.
        /// </summary>
        private ProjectHistoryBase target;
        /// <summary>
        /// These flags say which side of the change the record holds. Undo does nothing without an
        /// old value, and Redo does nothing without a new value.
        /// </summary>
        private bool hasOldValue;
        private bool hasNewValue;
        private Theme oldValue;
        private Theme newValue;

        /// <summary>
        /// base.Undo runs first. The old theme is then set between project.BeginUpdate and
        /// project.EndUpdate, so the set is bracketed as one project update.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            if (hasOldValue)
            {
                project.BeginUpdate();
                target.SetTheme(oldValue);
                project.EndUpdate();
            }
        }

        /// <summary>
        /// Redo mirrors Undo: it sets newValue, and only when hasNewValue is set.
        /// </summary>
        public override void Redo()
        {
            base.Redo();
            if (hasNewValue)
            {
                project.BeginUpdate();
                target.SetTheme(newValue);
                project.EndUpdate();
            }
        }

        /// <summary>
        /// This returns true only while this record still lacks a new value and the other record is
        /// also an ObjectChange for the same target and project. A null record, a different record
        /// type, a different target or project, or a record that already has a new value gives
        /// false.
        /// </summary>
        public override bool CanMergeWith(ChangeRecord record)
        {
            ObjectChange other = record as ObjectChange;
            return other != null && !hasNewValue && other.target == target && other.project == project;
        }

        /// <summary>
        /// The cast throws if the record is not an ObjectChange, so callers must check CanMergeWith
        /// first. Only the new side is copied, so the old value captured first is kept. If the
        /// other record has no new value either, this record still has none afterwards and can
        /// merge again.
        /// </summary>
        public override void MergeWith(ChangeRecord record)
        {
            ObjectChange other = (ObjectChange)record;
            hasNewValue = other.hasNewValue;
            newValue = other.newValue;
        }

        public override bool IsNoOp()
        {
            // A record that is missing either side is never treated as a no-op, even if the fields
            // compare equal.
            return hasOldValue && hasNewValue && oldValue == newValue;
        }
    }

    private partial class EnumChange : UndoableCommand
    {
        /// <summary>
        /// The fields match ObjectChange, but hold Layout2 values that are applied through
        /// SetLayout.
        /// </summary>
        private ProjectHistoryBase target;
        private bool hasOldValue;
        private bool hasNewValue;
        private Layout2 oldValue;
        private Layout2 newValue;

        public override void Undo()
        {
            base.Undo();
            if (hasOldValue)
            {
                project.BeginUpdate();
                target.SetLayout(oldValue);
                project.EndUpdate();
            }
        }

        public override void Redo()
        {
            base.Redo();
            if (hasNewValue)
            {
                project.BeginUpdate();
                target.SetLayout(newValue);
                project.EndUpdate();
            }
        }

        /// <summary>
        /// The merge rule is the same as in ObjectChange: it needs no new value yet, and the same
        /// target and project.
        /// </summary>
        public override bool CanMergeWith(ChangeRecord record)
        {
            EnumChange other = record as EnumChange;
            return other != null && !hasNewValue && other.target == target && other.project == project;
        }

        public override void MergeWith(ChangeRecord record)
        {
            EnumChange other = (EnumChange)record;
            hasNewValue = other.hasNewValue;
            newValue = other.newValue;
        }

        public override bool IsNoOp()
        {
            return hasOldValue && hasNewValue && oldValue == newValue;
        }
    }

    private partial class LeftChange : UndoableCommand
    {
        /// <summary>
        /// The left position is held as a double. IsNoOp compares the values exactly, so an old
        /// value of 10.0 and a new value of 10.0 make a no-op, while 0.1 + 0.2 against 0.3 does
        /// not.
        /// </summary>
        private ProjectHistoryBase target;
        private bool hasOldValue;
        private bool hasNewValue;
        private double oldValue;
        private double newValue;

        /// <summary>
        /// Undo restores the left value through target.SetLeft inside one BeginUpdate/EndUpdate
        /// pair on the project.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            if (hasOldValue)
            {
                project.BeginUpdate();
                target.SetLeft(oldValue);
                project.EndUpdate();
            }
        }

        public override void Redo()
        {
            base.Redo();
            if (hasNewValue)
            {
                project.BeginUpdate();
                target.SetLeft(newValue);
                project.EndUpdate();
            }
        }

        public override bool CanMergeWith(ChangeRecord record)
        {
            LeftChange other = record as LeftChange;
            return other != null && !hasNewValue && other.target == target && other.project == project;
        }

        /// <summary>
        /// Merging a drag made of several left changes keeps the first old value and takes the
        /// latest new value. For example, 5 to 8 and then 8 to 12 gives one record that undoes to 5
        /// and redoes to 12.
        /// </summary>
        public override void MergeWith(ChangeRecord record)
        {
            LeftChange other = (LeftChange)record;
            hasNewValue = other.hasNewValue;
            newValue = other.newValue;
        }

        public override bool IsNoOp()
        {
            return hasOldValue && hasNewValue && oldValue == newValue;
        }
    }

    private partial class TopChange : UndoableCommand
    {
        /// <summary>
        /// The top position is handled like left: doubles, exact equality in IsNoOp, and restoring
        /// through SetTop.
        /// </summary>
        private ProjectHistoryBase target;
        private bool hasOldValue;
        private bool hasNewValue;
        private double oldValue;
        private double newValue;

        public override void Undo()
        {
            base.Undo();
            if (hasOldValue)
            {
                project.BeginUpdate();
                target.SetTop(oldValue);
                project.EndUpdate();
            }
        }

        public override void Redo()
        {
            base.Redo();
            if (hasNewValue)
            {
                project.BeginUpdate();
                target.SetTop(newValue);
                project.EndUpdate();
            }
        }

        public override bool CanMergeWith(ChangeRecord record)
        {
            TopChange other = record as TopChange;
            return other != null && !hasNewValue && other.target == target && other.project == project;
        }

        public override void MergeWith(ChangeRecord record)
        {
            TopChange other = (TopChange)record;
            hasNewValue = other.hasNewValue;
            newValue = other.newValue;
        }

        public override bool IsNoOp()
        {
            return hasOldValue && hasNewValue && oldValue == newValue;
        }
    }

    private partial class WidthChange : UndoableCommand
    {
        /// <summary>
        /// The width is handled like left and top and is applied through SetWidth.
        /// </summary>
        private ProjectHistoryBase target;
        private bool hasOldValue;
        private bool hasNewValue;
        private double oldValue;
        private double newValue;

        public override void Undo()
        {
            base.Undo();
            if (hasOldValue)
            {
                project.BeginUpdate();
                target.SetWidth(oldValue);
                project.EndUpdate();
            }
        }

        public override void Redo()
        {
            base.Redo();
            if (hasNewValue)
            {
                project.BeginUpdate();
                target.SetWidth(newValue);
                project.EndUpdate();
            }
        }

        /// <summary>
        /// The merge check is the same as in the other records. A WidthChange never merges with a
        /// LeftChange or TopChange, because the as-cast fails on a different type.
        /// </summary>
        public override bool CanMergeWith(ChangeRecord record)
        {
            WidthChange other = record as WidthChange;
            return other != null && !hasNewValue && other.target == target && other.project == project;
        }

        public override void MergeWith(ChangeRecord record)
        {
            WidthChange other = (WidthChange)record;
            hasNewValue = other.hasNewValue;
            newValue = other.newValue;
        }

        public override bool IsNoOp()
        {
            return hasOldValue && hasNewValue && oldValue == newValue;
        }
    }

    private partial class WeightChange : UndoableCommand
    {
        /// <summary>
        /// The weight is an int, so IsNoOp compares whole numbers. An old weight of 3 and a new
        /// weight of 3 make a no-op.
        /// </summary>
        private ProjectHistoryBase target;
        private bool hasOldValue;
        private bool hasNewValue;
        private int oldValue;
        private int newValue;

        public override void Undo()
        {
            base.Undo();
            if (hasOldValue)
            {
                project.BeginUpdate();
                target.SetWeight(oldValue);
                project.EndUpdate();
            }
        }

        /// <summary>
        /// Redo sets the new weight inside the project's update bracket, and only if the record
        /// holds one.
        /// </summary>
        public override void Redo()
        {
            base.Redo();
            if (hasNewValue)
            {
                project.BeginUpdate();
                target.SetWeight(newValue);
                project.EndUpdate();
            }
        }

        public override bool CanMergeWith(ChangeRecord record)
        {
            WeightChange other = record as WeightChange;
            return other != null && !hasNewValue && other.target == target && other.project == project;
        }

        /// <summary>
        /// As in the other records, only the new side is overwritten, and the cast requires a
        /// WeightChange.
        /// </summary>
        public override void MergeWith(ChangeRecord record)
        {
            WeightChange other = (WeightChange)record;
            hasNewValue = other.hasNewValue;
            newValue = other.newValue;
        }

        public override bool IsNoOp()
        {
            return hasOldValue && hasNewValue && oldValue == newValue;
        }
    }
}
