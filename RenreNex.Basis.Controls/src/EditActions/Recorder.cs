/*
 * Wraps another IColumnInfo and forwards every entry to it, tracking group nesting so handlers
 * hear when a top-level unit of work begins and ends. An outermost GroupOpenAction moves it from
 * Idle to Started and raises group-opened; the matching close raises group-closed and returns to
 * Idle. A plain action recorded outside any group is wrapped in both events by itself. It keeps
 * its own suspend counter, separate from the inner manager's, and disposes entries refused while
 * suspended.
 */
using App.Adapters;
using App.Rules;
using Wrappers;
using System;
using System.Collections.Generic;
using System.Threading;

namespace EditActions
{
    public class Recorder : IBindingSink, IColumnInfo
    {
        private IColumnInfo inner;
        /// <summary>
        /// depth is the count of forwarded GroupOpenAction entries minus GroupCloseAction entries,
        /// including those recorded inside nested groups.
        /// </summary>
        private Int32 suspendCount = 0, depth = 0;
        private CollapseHandler groupOpened;
        private CollapseHandler groupClosed;
        private RecorderState state;

        public Recorder(IColumnInfo inner)
        {
            this.inner = inner;
        }

        Boolean IColumnInfo.IsEnabled() =>
            IsEnabled;

        Boolean IColumnInfo.CanRecord() =>
            CanRecord;

        Boolean IColumnInfo.CanCapture() =>
            CanCapture;

        /// <summary>
        /// Returns the inner manager, so ManagerLinker treats this recorder and what it wraps as
        /// one history.
        /// </summary>
        public IColumnInfo GetManager() =>
            inner.GetManager();

        public Boolean IsEnabled =>
            inner.IsEnabled();

        public Boolean CanRecord =>
            suspendCount == 0 && inner.CanRecord();

        public Boolean CanCapture =>
            suspendCount == 0 && inner.CanCapture();

        /// <summary>
        /// The message, close and break helpers check CanRecord, which also asks the inner manager,
        /// and do nothing when it is false. Record below checks only this recorder's own counter.
        /// </summary>
        public void RecordMessage(String message)
        {
            if (CanRecord)
            {
                RecordCore(new GroupOpenAction(message));
            }
        }

        public void RecordAppendMessage(String message, Boolean append)
        {
            if (CanRecord)
            {
                RecordCore(new GroupOpenAction(message, append));
            }
        }

        public void RecordClose()
        {
            if (CanRecord)
            {
                RecordCore(new GroupCloseAction());
            }
        }

        public void RecordPrependClose(Boolean prepend)
        {
            if (CanRecord)
            {
                RecordCore(new GroupCloseAction(prepend));
            }
        }

        public void RecordBreak()
        {
            if (CanRecord)
            {
                RecordCore(new BreakAction());
            }
        }

        /// <summary>
        /// Ownership passes in here: a refused action is disposed, not handed back to the caller.
        /// </summary>
        public void Record(IDataSession action)
        {
            if (suspendCount == 0)
            {
                RecordCore(action);
            }
            else
            {
                action.Dispose();
            }
        }

        /// <summary>
        /// Suspend and Resume must balance; any nonzero count blocks recording.
        /// </summary>
        public void Suspend() =>
            suspendCount++;

        public void Resume() =>
            suspendCount--;

        /// <summary>
        /// Lock-free add: the handler is combined onto the list that was read, and CompareExchange
        /// stores the result only if the field still holds that list. Otherwise the loop retries
        /// with the newer list.
        /// </summary>
        public void AddGroupOpenedHandler(CollapseHandler handler)
        {
            CollapseHandler current = groupOpened, previous;

            do
            {
                previous = current;

                CollapseHandler combined = (CollapseHandler)Delegate.Combine(previous, handler);

                current = Interlocked.CompareExchange(ref groupOpened, combined, previous);
            }
            while (!Object.ReferenceEquals(current, previous));
        }

        /// <summary>
        /// Same retry loop using Delegate.Remove; removing a handler that is not in the list leaves
        /// the list unchanged.
        /// </summary>
        public void RemoveGroupOpenedHandler(CollapseHandler handler)
        {
            CollapseHandler current = groupOpened, previous;

            do
            {
                previous = current;

                CollapseHandler remaining = (CollapseHandler)Delegate.Remove(previous, handler);

                current = Interlocked.CompareExchange(ref groupOpened, remaining, previous);
            }
            while (!Object.ReferenceEquals(current, previous));
        }

        public void AddGroupClosedHandler(CollapseHandler handler)
        {
            CollapseHandler current = groupClosed, previous;

            do
            {
                previous = current;

                CollapseHandler combined = (CollapseHandler)Delegate.Combine(previous, handler);

                current = Interlocked.CompareExchange(ref groupClosed, combined, previous);
            }
            while (!Object.ReferenceEquals(current, previous));
        }

        public void RemoveGroupClosedHandler(CollapseHandler handler)
        {
            CollapseHandler current = groupClosed, previous;

            do
            {
                previous = current;

                CollapseHandler remaining = (CollapseHandler)Delegate.Remove(previous, handler);

                current = Interlocked.CompareExchange(ref groupClosed, remaining, previous);
            }
            while (!Object.ReferenceEquals(current, previous));
        }

        protected virtual void OnGroupOpened(ActionEventArgs args)
        {
            if (groupOpened != null)
            {
                groupOpened(this, args);
            }
        }

        protected virtual void OnGroupClosed(ActionEventArgs args)
        {
            if (groupClosed != null)
            {
                groupClosed(this, args);
            }
        }

        /// <summary>
        /// Order matters here. Group markers are tested first, so an appended open or a prepended
        /// close still changes depth and can raise events. Only after that do pre- and post-actions
        /// bypass the events.
        /// </summary>
        private void RecordCore(IDataSession action)
        {
            if (action is GroupOpenAction)
            {
                depth++;

                // Only the outermost open starts a unit, and group-opened fires after the open
                // entry has reached the inner manager.
                if (depth == 1 && state == RecorderState.Idle)
                {
                    state = RecorderState.Started;

                    inner.Record(action);
                    OnGroupOpened(new ActionEventArgs(action));
                }
                else
                {
                    inner.Record(action);
                }
            }
            else if (action is GroupCloseAction)
            {
                // group-closed fires before the close entry is forwarded, so handlers run while
                // the group is still open. depth drops afterwards in both branches.
                if (depth == 1 && state == RecorderState.Started)
                {
                    OnGroupClosed(new ActionEventArgs(action));

                    inner.Record(action);

                    state = RecorderState.Idle;
                }
                else
                {
                    inner.Record(action);
                }

                depth--;
            }
            else if (action.IsPreAction())
            {
                // Pre- and post-actions belong to a neighbouring entry, so they are forwarded
                // without events of their own.
                inner.Record(action);
            }
            else if (action.IsPostAction())
            {
                inner.Record(action);
            }
            else if (depth == 0 && state == RecorderState.Idle)
            {
                // A lone entry at depth 0 becomes its own unit: opened, record and closed run in
                // that order and share one args object.
                ActionEventArgs args = new ActionEventArgs(action);

                // Setting Capturing first means an action recorded from a handler finds a non-Idle
                // state and takes the last branch, so no nested events fire.
                state = RecorderState.Capturing;

                OnGroupOpened(args);
                inner.Record(action);
                OnGroupClosed(args);

                state = RecorderState.Idle;
            }
            else
            {
                inner.Record(action);
            }
        }

        /// <summary>
        /// Idle means no unit is open; Started means an outermost group is open; Capturing means a
        /// lone entry is being forwarded between its two events.
        /// </summary>
        private enum RecorderState
        {
            Idle = 0,
            Started = 1,
            Capturing = 2
        }
    }
}
