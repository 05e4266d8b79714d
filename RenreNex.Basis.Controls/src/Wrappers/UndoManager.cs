/*
 * Linear undo history of IDataSession entries: position points at the last applied entry, and
 * everything after it is redoable. Record adds an entry, then drops trailing breaks and empty
 * groups, settles any overwritten redo tail, trims the oldest steps and refreshes the CanUndo,
 * CanRedo and IsDirty flags, raising events on change. Group entries nest, and undo, redo and
 * trimming each move a whole group, plus chained pre- and post-actions, as one step. marks keeps
 * the start index of each applied top-level step. savedPosition follows entries as they are
 * removed, so IsDirty keeps comparing against the saved state.
 */
using App.Adapters;
using App.Rules;
using EditActions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Wrappers
{
    public class UndoManager : IColumnInfo, IDisposable
    {
        /// <summary>
        /// Entries 0 through position are applied; the rest form the redo tail.
        /// </summary>
        private ArrayList actions = new ArrayList(256);
        /// <summary>
        /// Stack of start indices, one per applied step begun at group depth zero; capacity
        /// trimming keeps at least one.
        /// </summary>
        private ArrayList marks = new ArrayList(16);
        /// <summary>
        /// Redo-tail entries overwritten during a recording, held until CommitPending either
        /// restores or disposes them.
        /// </summary>
        private ArrayList pending = new ArrayList(16);
        private Boolean disposed = false, cutPending = false;
        /// <summary>
        /// A maxActions of zero or less disables count trimming. groupDepth is nonzero while replay
        /// or recording is inside a group.
        /// </summary>
        private Int32 maxActions = 20000, groupDepth = 0, suspendCount = 0;
        /// <summary>
        /// position -1 means nothing is applied. recordBase is the position when a top-level Record
        /// began. savedPosition is -2147483648 once the saved state can no longer be reached.
        /// </summary>
        private Int32 position = -1, recordBase = -1, savedPosition = -1, redoLocks = 0, undoLocks = 0;
        private Boolean canRedo = false, canUndo = false, dirty = false;
        private EventHandler canRedoChanged, canUndoChanged, dirtyChanged;

        private Boolean HasCurrent =>
            0 <= position && position < actions.Count;

        private Boolean HasNext =>
            0 <= position + 1 && position + 1 < actions.Count;

        /// <summary>
        /// Needs position of at least 1, so Previous is null at the first entry.
        /// </summary>
        private Boolean HasPrevious =>
            0 < position && position < actions.Count;

        private IDataSession Current =>
            HasCurrent ? actions[position] as IDataSession : null;

        private IDataSession Next =>
            HasNext ? actions[position + 1] as IDataSession : null;

        private IDataSession Previous =>
            HasPrevious ? actions[position - 1] as IDataSession : null;

        private void StepForward() =>
            position++;

        private void StepBack() =>
            position--;

        private void ShiftPosition(Int32 count) =>
            position -= count;

        /// <summary>
        /// Only top-level steps get a mark; entries inside a group share the mark of their open
        /// entry.
        /// </summary>
        private void PushMark()
        {
            if (groupDepth == 0)
            {
                marks.Add(position + 1);
            }
        }

        /// <summary>
        /// Called after stepping back, so position + 1 is the index just undone and must be the top
        /// mark.
        /// </summary>
        private void PopMark()
        {
            if (groupDepth == 0)
            {
                if (marks[marks.Count - 1].Equals(position + 1))
                {
                    marks.RemoveAt(marks.Count - 1);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        private void ShiftMarks(Int32 count)
        {
            for (int index = 0; index < marks.Count; index++)
            {
                marks[index] = (int)marks[index] - count;
            }
        }

        /// <summary>
        /// After trimming, a saved position of -1 or less no longer means nothing is applied. For
        /// example, with saved at -1 and entry A trimmed away, position returns to -1 while A's
        /// change remains, so the saved point must be forgotten.
        /// </summary>
        private void ForgetNegativeSaved()
        {
            if (savedPosition < 0)
            {
                savedPosition = -2147483648;
            }
        }

        /// <summary>
        /// Handles removal of entries from start to start + count - 1. A saved point inside the
        /// range is forgotten, and one after it moves down by count; for example, saved 5 with
        /// entries 0 and 1 removed gives 3.
        /// </summary>
        private void AdjustSavedForRange(Int32 start, Int32 count)
        {
            if (savedPosition < start)
            {
                return;
            }

            if (savedPosition < start + count)
            {
                savedPosition = -2147483648;
            }
            else
            {
                savedPosition -= count;
            }
        }

        /// <summary>
        /// Single-entry form of AdjustSavedForRange.
        /// </summary>
        private void AdjustSavedAt(Int32 index)
        {
            if (savedPosition < index)
            {
                return;
            }

            if (savedPosition == index)
            {
                savedPosition = -2147483648;
            }
            else
            {
                savedPosition--;
            }
        }

        public void MarkSaved()
        {
            savedPosition = position;

            UpdateDirty();
        }

        public Boolean IsDirty =>
            dirty;

        public Int32 MaxActions
        {
            get => maxActions;
            // A changed limit trims immediately, unless a group is open.
            set
            {
                if (maxActions != value)
                {
                    maxActions = value;

                    TrimToCapacity();
                    UpdateCanRedo();
                    UpdateCanUndo();
                    UpdateDirty();
                }
            }
        }

        /// <summary>
        /// Same lock-free CompareExchange loop as the other five add and remove methods: retry
        /// until the field still holds the list the new one was built from.
        /// </summary>
        public void AddCanRedoChanged(EventHandler handler)
        {
            EventHandler current = canRedoChanged, previous;

            do
            {
                previous = current;

                EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);

                current = Interlocked.CompareExchange(ref canRedoChanged, combined, previous);
            }
            while (!Object.ReferenceEquals(current, previous));
        }

        public void RemoveCanRedoChanged(EventHandler handler)
        {
            EventHandler current = canRedoChanged, previous;

            do
            {
                previous = current;

                EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);

                current = Interlocked.CompareExchange(ref canRedoChanged, remaining, previous);
            }
            while (!Object.ReferenceEquals(current, previous));
        }

        public void AddCanUndoChanged(EventHandler handler)
        {
            EventHandler current = canUndoChanged, previous;

            do
            {
                previous = current;

                EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);

                current = Interlocked.CompareExchange(ref canUndoChanged, combined, previous);
            }
            while (!Object.ReferenceEquals(current, previous));
        }

        public void RemoveCanUndoChanged(EventHandler handler)
        {
            EventHandler current = canUndoChanged, previous;

            do
            {
                previous = current;

                EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);

                current = Interlocked.CompareExchange(ref canUndoChanged, remaining, previous);
            }
            while (!Object.ReferenceEquals(current, previous));
        }

        public void AddDirtyChanged(EventHandler handler)
        {
            EventHandler current = dirtyChanged, previous;

            do
            {
                previous = current;

                EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);

                current = Interlocked.CompareExchange(ref dirtyChanged, combined, previous);
            }
            while (!Object.ReferenceEquals(current, previous));
        }

        public void RemoveDirtyChanged(EventHandler handler)
        {
            EventHandler current = dirtyChanged, previous;

            do
            {
                previous = current;

                EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);

                current = Interlocked.CompareExchange(ref dirtyChanged, remaining, previous);
            }
            while (!Object.ReferenceEquals(current, previous));
        }

        protected virtual void OnCanRedoChanged(EventArgs args)
        {
            if (canRedoChanged != null)
            {
                canRedoChanged(this, args);
            }
        }

        protected virtual void OnCanUndoChanged(EventArgs args)
        {
            if (canUndoChanged != null)
            {
                canUndoChanged(this, args);
            }
        }

        protected virtual void OnDirtyChanged(EventArgs args)
        {
            if (dirtyChanged != null)
            {
                dirtyChanged(this, args);
            }
        }

        private void UpdateCanRedo()
        {
            // The flag is cached, and the event is raised only when it flips; the XOR is true
            // exactly when the cached and recomputed values differ.
            if (canRedo ^ (groupDepth == 0 && redoLocks == 0 && HasNext))
            {
                canRedo = !canRedo;

                OnCanRedoChanged(EventArgs.Empty);
            }
        }

        private void UpdateCanUndo()
        {
            if (canUndo ^ (groupDepth == 0 && undoLocks == 0 && HasCurrent))
            {
                canUndo = !canUndo;

                OnCanUndoChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Skipped inside a group, so IsDirty changes only at group depth zero; any savedPosition
        /// that differs from position counts as dirty.
        /// </summary>
        private void UpdateDirty()
        {
            if (groupDepth == 0 && dirty ^ !(savedPosition == position))
            {
                dirty = !dirty;

                OnDirtyChanged(EventArgs.Empty);
            }
        }

        public Boolean CanRedo =>
            canRedo;

        public Boolean CanUndo =>
            canUndo;

        /// <summary>
        /// Locks nest: only the first lock and the last unlock recompute the flag, and it reads
        /// false while any lock is held.
        /// </summary>
        public void LockRedo()
        {
            if (redoLocks++ == 0)
            {
                UpdateCanRedo();
            }
        }

        public void LockUndo()
        {
            if (undoLocks++ == 0)
            {
                UpdateCanUndo();
            }
        }

        public void UnlockRedo()
        {
            if (--redoLocks == 0)
            {
                UpdateCanRedo();
            }
        }

        public void UnlockUndo()
        {
            if (--undoLocks == 0)
            {
                UpdateCanUndo();
            }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                DisposeCore(true);
                disposed = true;
            }
        }

        /// <summary>
        /// Disposes every entry in actions, including the redo tail.
        /// </summary>
        protected virtual void DisposeCore(Boolean disposing)
        {
            if (disposing)
            {
                foreach (IDataSession action in actions)
                {
                    action.Dispose();
                }
            }
        }

        Boolean IColumnInfo.IsEnabled() =>
            IsEnabled;

        Boolean IColumnInfo.CanRecord() =>
            CanRecord;

        Boolean IColumnInfo.CanCapture() =>
            CanCapture;

        /// <summary>
        /// This is the manager identity that ManagerLinker compares.
        /// </summary>
        public IColumnInfo GetManager() =>
            this;

        public Boolean IsEnabled =>
            true;

        public Boolean CanRecord =>
            suspendCount == 0;

        public Boolean CanCapture =>
            suspendCount == 0;

        public void Suspend() =>
            suspendCount++;

        public void Resume() =>
            suspendCount--;

        /// <summary>
        /// The manager owns every action passed in, and a refused one is disposed. Trailing breaks
        /// must be gone before CommitPending compares position with recordBase, and trimming needs
        /// the settled list, hence this order.
        /// </summary>
        public void Record(IDataSession action)
        {
            if (suspendCount == 0)
            {
                RecordCore(action);

                RemoveTrailingBreaks();
                CommitPending();
                TrimToCapacity();
                UpdateCanRedo();
                UpdateCanUndo();
                UpdateDirty();
            }
            else
            {
                action.Dispose();
            }
        }

        private void RecordCore(IDataSession action)
        {
            // A saved point inside the redo tail is forgotten, since that tail may be replaced or
            // discarded by this recording.
            if (position + 1 < actions.Count)
            {
                AdjustSavedForRange(position + 1, actions.Count - (position + 1));
            }

            // Inside a group, recordBase keeps the position from before the group's open entry, so
            // CommitPending judges the group as a whole.
            if (groupDepth == 0)
            {
                recordBase = position;
            }

            IDataSession current = Current;

            // A merge folds the new action into the current entry and never pushes it. With
            // absorb, the current entry acts on the new action, which is still pushed.
            if (current != null && current.CanMerge(action))
            {
                MergeInto(action, current);
            }
            else
            {
                if (current != null && current.CanAbsorb(action))
                {
                    current.Absorb(action);
                }

                Push(action);
            }
        }

        public void Redo()
        {
            // CanRedo is a precondition, checked here only by Trace.Assert.
            Trace.Assert(CanRedo, "CanRedo");

            // Suspending makes any Record call made from inside an entry's Redo dispose that
            // action instead of adding it.
            suspendCount++;
            RedoCore();
            suspendCount--;
            UpdateCanUndo();
            UpdateCanRedo();
            UpdateDirty();
        }

        public void Undo()
        {
            Trace.Assert(CanUndo, "CanUndo");

            suspendCount++;
            UndoCore();
            suspendCount--;
            UpdateCanRedo();
            UpdateCanUndo();
            UpdateDirty();
        }

        /// <summary>
        /// Resets to an empty, clean history: position and savedPosition are both -1, so IsDirty
        /// becomes false.
        /// </summary>
        public void Clear()
        {
            for (int index = actions.Count - 1; index >= 0; index--)
            {
                (actions[index] as IDataSession).Dispose();
            }

            actions.Clear();
            marks.Clear();

            position = -1;
            savedPosition = -1;

            UpdateCanRedo();
            UpdateCanUndo();
            UpdateDirty();
        }

        /// <summary>
        /// Loops until the last applied entry is neither a BreakAction nor a close directly after
        /// an open. Each pass undoes and removes the last entry together with its group, so a break
        /// that closes a group drops the whole group. Recording is suspended so these undos cannot
        /// record anything.
        /// </summary>
        private void RemoveTrailingBreaks()
        {
            while (true)
            {
                IDataSession last = Current, previous = Previous;

                if (!(last is BreakAction || last is GroupCloseAction && previous is GroupOpenAction))
                {
                    break;
                }

                suspendCount++;
                UndoAndRemoveLast();
                suspendCount--;
            }
        }

        /// <summary>
        /// Removes the oldest steps while a cut is pending, so a cut empties the history. It also
        /// removes them while the first entry is a post-action, or while more than maxActions
        /// entries remain and more than one step is applied. The cut flag clears only when this
        /// runs at group depth zero.
        /// </summary>
        private void TrimToCapacity()
        {
            if (groupDepth == 0)
            {
                while (actions.Count > 0)
                {
                    if (!(cutPending || (actions[0] as IDataSession).IsPostAction()) && !(marks.Count > 1 && maxActions > 0 && actions.Count > maxActions))
                    {
                        break;
                    }

                    suspendCount++;
                    RemoveOldest();
                    suspendCount--;
                }

                cutPending = false;
            }
        }

        /// <summary>
        /// Redoes forward as one step, continuing while inside a group, after a pre-action, or when
        /// the next entry is a post-action. For example, [Open, X, Close] redoes all three, because
        /// depth stays above zero until Close.
        /// </summary>
        private void RedoCore()
        {
            IDataSession action = Next;

            while (action != null)
            {
                PushMark();
                StepForward();

                if (action is GroupOpenAction)
                {
                    groupDepth++;
                }
                else if (action is GroupCloseAction)
                {
                    groupDepth--;
                }

                Boolean chained = groupDepth != 0 || action.IsPreAction();

                action.Redo();

                action = Next;

                if (action == null || !(chained || action.IsPostAction()))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of RedoCore, walking backward; undoing a close enters the group. For example, [A,
        /// Open, X, Close] at position 3 undoes Close, X and Open, stops at A with position 0, and
        /// pops only Open's mark.
        /// </summary>
        private void UndoCore()
        {
            IDataSession action = Current;

            while (action != null)
            {
                if (action is GroupOpenAction)
                {
                    groupDepth--;
                }
                else if (action is GroupCloseAction)
                {
                    groupDepth++;
                }

                Boolean chained = groupDepth != 0 || action.IsPostAction();

                action.Undo();
                StepBack();
                PopMark();

                action = Current;

                if (action == null || ! (chained || action.IsPreAction()))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Undoes and deletes from the current entry backward until group depth returns to its
        /// starting value. A lone entry goes alone; a trailing close takes its whole group with it.
        /// </summary>
        private void UndoAndRemoveLast()
        {
            Int32 depth = groupDepth;

            do
            {
                IDataSession action = Current;

                if (action is GroupOpenAction)
                {
                    groupDepth--;
                }
                else if (action is GroupCloseAction)
                {
                    groupDepth++;
                }

                action.Undo();
                action.Dispose();

                AdjustSavedAt(position);

                actions.RemoveAt(position);

                StepBack();
                PopMark();
            }
            while (HasCurrent && groupDepth != depth);
        }

        /// <summary>
        /// Counts entries from the front until group depth is back to zero, so a leading group
        /// leaves whole; for example, [Open, X, Close, Y] gives a count of 3. Entries are disposed
        /// rather than undone, and position, marks and savedPosition shift down by the count.
        /// </summary>
        private void RemoveOldest()
        {
            Int32 depth = 0, count = 0;

            do
            {
                IDataSession action = (IDataSession)actions[count++];

                if (action is GroupOpenAction)
                {
                    depth++;
                }
                else if (action is GroupCloseAction)
                {
                    depth--;
                }

                action.Dispose();
            }
            while (depth > 0);

            AdjustSavedForRange(0, count);
            actions.RemoveRange(0, count);
            marks.RemoveAt(0);

            ForgetNegativeSaved();
            ShiftPosition(count);
            ShiftMarks(count);
        }

        /// <summary>
        /// With nothing stashed in pending, the redo tail is dropped now, and recordBase is put out
        /// of reach so CommitPending cannot restore anything.
        /// </summary>
        private void MergeInto(IDataSession action, IDataSession current)
        {
            if (pending.Count == 0)
            {
                while (position + 1 < actions.Count)
                {
                    var last = actions[actions.Count - 1] as IDataSession;
                    actions.RemoveAt(actions.Count - 1);
                    last.Dispose();
                }

                recordBase = -2147483648;
            }

            current.Merge(action);

            // A merge that cancels out also removes the current entry and steps back; recordBase
            // is forgotten if position falls below it.
            if (current.IsMerged())
            {
                AdjustSavedAt(position);

                actions.RemoveAt(position);
                current.Dispose();

                StepBack();
                PopMark();

                if (position < recordBase)
                {
                    recordBase = -2147483648;
                }
            }
        }

        /// <summary>
        /// With a redo tail, the next slot is overwritten and its old entry stashed in pending;
        /// otherwise the action is appended.
        /// </summary>
        private void Push(IDataSession action)
        {
            if (position + 1 < actions.Count)
            {
                pending.Add(actions[position + 1]);
                actions[position + 1] = action;
            }
            else
            {
                actions.Add(action);
            }

            PushMark();
            StepForward();

            if (action is GroupOpenAction)
            {
                groupDepth++;
            }
            else if (action is GroupCloseAction)
            {
                groupDepth--;
            }
            else if (action is CuttingAction)
            {
                // The cut itself is carried out later by TrimToCapacity, at group depth zero.
                cutPending = true;
            }
        }

        /// <summary>
        /// Runs only at group depth zero. If position is back at recordBase, the step left nothing,
        /// and the stashed tail is reinserted intact; otherwise the tail and the stash are
        /// disposed. For example, [A, B, C] at position 0 with D recorded: B is stashed, then C and
        /// B are disposed, leaving [A, D].
        /// </summary>
        private void CommitPending()
        {
            if (groupDepth == 0)
            {
                if (position == recordBase)
                {
                    actions.InsertRange(position + 1, pending);
                }
                else
                {
                    while (position + 1 < actions.Count)
                    {
                        var last = actions[actions.Count - 1] as IDataSession;
                        actions.RemoveAt(actions.Count - 1);
                        last.Dispose();
                    }

                    while (pending.Count > 0)
                    {
                        var waiting = pending[pending.Count - 1] as IDataSession;
                        pending.RemoveAt(pending.Count - 1);
                        waiting.Dispose();
                    }
                }

                pending.Clear();
                // Setting Capacity to 0 releases the list's storage between recordings.
                pending.Capacity = 0;
            }
        }
    }
}
