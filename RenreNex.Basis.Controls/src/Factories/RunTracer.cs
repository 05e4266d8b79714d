using System;
using Model;
using Arcs;
using App.Layout;
using Bindings;

namespace Factories
{
    /// <summary>
    /// Represents the simulation run settings that record their changes in the event log.
    /// </summary>
    public partial class RunTracer : RunSettings
    {
        /// <summary>
        /// Raises the Resetting event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnResetting(EventArgs e)
        {
            // The base handler runs before the log entry here, so a Resetting listener sees the
            // settings before anything is recorded.
            base.OnResetting(e);

            if (this.EventLoggingEnabled)
            {
                this.EventLog.AppendEntry(new LogMessage("Resetting the run specs"));
            }
        }

        /// <summary>
        /// Raises the Reset event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnReset(EventArgs e)
        {
            if (this.EventLoggingEnabled)
            {
                // The reset notice is appended before the base handler runs, so it precedes any
                // records appended by listeners of the Reset event.
                this.EventLog.AppendEntry(new ResetNotice());
            }
            base.OnReset(e);
        }

        /// <summary>
        /// Raises the StepChanging event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnStepChanging(EventArgs e)
        {
            // Changing handlers call the base first and log afterwards, while Changed handlers log
            // first and call the base last. The paired records therefore surround whatever the
            // listeners do in between.
            base.OnStepChanging(e);

            if (this.EventLoggingEnabled)
            {
                // The record built here captures the step value still in effect, which is the
                // value an undo restores.
                this.EventLog.AppendEntry(OnStepChangingCore(this, e));
            }
        }

        /// <summary>
        /// Raises the StepChanged event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnStepChanged(EventArgs e)
        {
            if (this.EventLoggingEnabled)
            {
                // This record carries the value after the change. The log pairs it with the
                // earlier Changing record through IsEquivalentTo and CopyFrom.
                this.EventLog.AppendEntry(OnStepChangedCore(this, e));
            }
            base.OnStepChanged(e);
        }

        /// <summary>
        /// Raises the TickChanging event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnTickChanging(EventArgs e)
        {
            base.OnTickChanging(e);

            if (this.EventLoggingEnabled)
            {
                this.EventLog.AppendEntry(OnTickChangingCore(this, e));
            }
        }

        /// <summary>
        /// Raises the TickChanged event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnTickChanged(EventArgs e)
        {
            if (this.EventLoggingEnabled)
            {
                this.EventLog.AppendEntry(OnTickChangedCore(this, e));
            }
            base.OnTickChanged(e);
        }

        /// <summary>
        /// Raises the TaskModeChanging event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnTaskModeChanging(EventArgs e)
        {
            base.OnTaskModeChanging(e);

            if (this.EventLoggingEnabled)
            {
                this.EventLog.AppendEntry(OnTaskModeChangingCore(this, e));
            }
        }

        /// <summary>
        /// Raises the TaskModeChanged event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnTaskModeChanged(EventArgs e)
        {
            if (this.EventLoggingEnabled)
            {
                this.EventLog.AppendEntry(OnTaskModeChangedCore(this, e));
            }
            base.OnTaskModeChanged(e);
        }

        /// <summary>
        /// Raises the RunCountChanging event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnRunCountChanging(EventArgs e)
        {
            base.OnRunCountChanging(e);

            if (this.EventLoggingEnabled)
            {
                this.EventLog.AppendEntry(OnRunCountChangingCore(this, e));
            }
        }

        /// <summary>
        /// Raises the RunCountChanged event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnRunCountChanged(EventArgs e)
        {
            if (this.EventLoggingEnabled)
            {
                this.EventLog.AppendEntry(OnRunCountChangedCore(this, e));
            }
            base.OnRunCountChanged(e);
        }

        /// <summary>
        /// Raises the RunLiveChanging event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnRunLiveChanging(EventArgs e)
        {
            base.OnRunLiveChanging(e);

            if (this.EventLoggingEnabled)
            {
                this.EventLog.AppendEntry(OnRunLiveChangingCore(this, e));
            }
        }

        /// <summary>
        /// Raises the RunLiveChanged event of the <see cref="RunTracer"/> settings.
        /// </summary>
        protected override void OnRunLiveChanged(EventArgs e)
        {
            if (this.EventLoggingEnabled)
            {
                this.EventLog.AppendEntry(OnRunLiveChangedCore(this, e));
            }
            base.OnRunLiveChanged(e);
        }

        /// <summary>
        /// The core handler that records the old step before it changes.
        /// </summary>
        private static ChangeRecord OnStepChangingCore(RunTracer ctl, EventArgs e)
        {
            // The old value comes first in the argument list and the new value comes last. The
            // argument order tells the two constructors apart, and swapping them would record the
            // value on the wrong side of the change.
            return new DoubleChangeEvent(ctl.GetRunStep(), ctl, ctl.EventLog);
        }

        /// <summary>
        /// The core handler that records the new step after it has changed.
        /// </summary>
        private static ChangeRecord OnStepChangedCore(RunTracer ctl, EventArgs e)
        {
            return new DoubleChangeEvent(ctl, ctl.EventLog, ctl.GetRunStep());
        }

        /// <summary>
        /// The core handler that records the old tick before it changes.
        /// </summary>
        private static ChangeRecord OnTickChangingCore(RunTracer ctl, EventArgs e)
        {
            return new LongChangeEvent(ctl.GetRunTick(), ctl, ctl.EventLog);
        }

        /// <summary>
        /// The core handler that records the new tick after it has changed.
        /// </summary>
        private static ChangeRecord OnTickChangedCore(RunTracer ctl, EventArgs e)
        {
            return new LongChangeEvent(ctl, ctl.EventLog, ctl.GetRunTick());
        }

        /// <summary>
        /// The core handler that records the old task mode before it changes.
        /// </summary>
        private static ChangeRecord OnTaskModeChangingCore(RunTracer ctl, EventArgs e)
        {
            return new ObjectChangeEvent(ctl.GetTaskMode(), ctl, ctl.EventLog);
        }

        /// <summary>
        /// The core handler that records the new task mode after it has changed.
        /// </summary>
        private static ChangeRecord OnTaskModeChangedCore(RunTracer ctl, EventArgs e)
        {
            return new ObjectChangeEvent(ctl, ctl.EventLog, ctl.GetTaskMode());
        }

        /// <summary>
        /// The core handler that records the old run count before it changes.
        /// </summary>
        private static ChangeRecord OnRunCountChangingCore(RunTracer ctl, EventArgs e)
        {
            return new IntChangeEvent(ctl.GetRunCount(), ctl, ctl.EventLog);
        }

        /// <summary>
        /// The core handler that records the new run count after it has changed.
        /// </summary>
        private static ChangeRecord OnRunCountChangedCore(RunTracer ctl, EventArgs e)
        {
            return new IntChangeEvent(ctl, ctl.EventLog, ctl.GetRunCount());
        }

        /// <summary>
        /// The core handler that records the old live flag before it changes.
        /// </summary>
        private static ChangeRecord OnRunLiveChangingCore(RunTracer ctl, EventArgs e)
        {
            return new BoolChangeEvent(ctl.GetRunLive(), ctl, ctl.EventLog);
        }

        /// <summary>
        /// The core handler that records the new live flag after it has changed.
        /// </summary>
        private static ChangeRecord OnRunLiveChangedCore(RunTracer ctl, EventArgs e)
        {
            return new BoolChangeEvent(ctl, ctl.EventLog, ctl.GetRunLive());
        }

        /// <summary>
        /// An undoable change of the run step.
        /// </summary>
        private partial class DoubleChangeEvent : UndoableCommand
        {
            private RunSettings settings;
            private bool hasOldValue;
            private bool hasNewValue;
            private double oldValue;
            private double newValue;

            public override void NotifyStart()
            {
                base.NotifyStart();
                // A record made only from the Changed side has no old value, so undoing it leaves
                // the step untouched.
                if (hasOldValue)
                {
                    // Logging is suspended while the old value is written back. Otherwise
                    // SetRunStep would raise the change events again and append fresh records
                    // during the undo itself. If SetRunStep throws, Resume is skipped and logging
                    // stays suspended.
                    eventLog.Suspend();
                    settings.SetRunStep(oldValue);
                    eventLog.Resume();
                }
            }

            public override void NotifyEnd()
            {
                base.NotifyEnd();
                // A record that was never merged with its Changed side has no new value, so
                // redoing it does nothing.
                if (this.hasNewValue)
                {
                    eventLog.Suspend();
                    settings.SetRunStep(newValue);
                    eventLog.Resume();
                }
            }

            public override bool IsEquivalentTo(ChangeRecord record)
            {
                var other = record as DoubleChangeEvent;
                // A record accepts a merge only while it still lacks a new value, and only from a
                // record of the same type for the same settings and log. For example, a Changing
                // record for step 0.1 can take in the Changed record for 0.5, while a second
                // Changing record cannot.
                return other != null && !this.hasNewValue && ReferenceEquals(other.settings, settings) && ReferenceEquals(other.eventLog, eventLog);
            }

            public override void CopyFrom(ChangeRecord record)
            {
                // The cast assumes IsEquivalentTo returned true first. Any other record type
                // throws InvalidCastException.
                var other = (DoubleChangeEvent)record;
                // Only the new side is copied, so the merged record keeps its own old value and
                // ends up spanning old to new.
                this.hasNewValue = other.hasNewValue;
                newValue = other.newValue;
            }

            public override bool IsSettled
            {
                // The record counts as settled when both sides exist and are equal, for example
                // 0.1 to 0.1, since undoing it would change nothing. Step values are compared with
                // exact double equality.
                get { return hasOldValue && this.hasNewValue && oldValue == newValue; }
            }
        }

        /// <summary>
        /// An undoable change of the run tick.
        /// </summary>
        private partial class LongChangeEvent : UndoableCommand
        {
            /// <summary>
            /// This class has the same structure and rules as the step record, applied to the long
            /// tick value.
            /// </summary>
            private RunSettings settings;
            private bool hasOldValue;
            private bool hasNewValue;
            private long oldValue;
            private long newValue;

            public override void NotifyStart()
            {
                base.NotifyStart();
                if (hasOldValue)
                {
                    eventLog.Suspend();
                    settings.SetRunTick(oldValue);
                    eventLog.Resume();
                }
            }

            public override void NotifyEnd()
            {
                base.NotifyEnd();
                if (this.hasNewValue)
                {
                    eventLog.Suspend();
                    settings.SetRunTick(newValue);
                    eventLog.Resume();
                }
            }

            public override bool IsEquivalentTo(ChangeRecord record)
            {
                var other = record as LongChangeEvent;
                return other != null && !this.hasNewValue && ReferenceEquals(other.settings, settings) && ReferenceEquals(other.eventLog, eventLog);
            }

            public override void CopyFrom(ChangeRecord record)
            {
                var other = (LongChangeEvent)record;
                this.hasNewValue = other.hasNewValue;
                newValue = other.newValue;
            }

            public override bool IsSettled
            {
                get { return hasOldValue && this.hasNewValue && oldValue == newValue; }
            }
        }

        /// <summary>
        /// An undoable change of the task mode.
        /// </summary>
        private partial class ObjectChangeEvent : UndoableCommand
        {
            /// <summary>
            /// This class has the same structure and rules as the step record, applied to the task
            /// mode. IsSettled compares the modes with ==.
            /// </summary>
            private RunSettings settings;
            private bool hasOldValue;
            private bool hasNewValue;
            private TaskMode oldValue;
            private TaskMode newValue;

            public override void NotifyStart()
            {
                base.NotifyStart();
                if (hasOldValue)
                {
                    eventLog.Suspend();
                    settings.SetTaskMode(oldValue);
                    eventLog.Resume();
                }
            }

            public override void NotifyEnd()
            {
                base.NotifyEnd();
                if (this.hasNewValue)
                {
                    eventLog.Suspend();
                    settings.SetTaskMode(newValue);
                    eventLog.Resume();
                }
            }

            public override bool IsEquivalentTo(ChangeRecord record)
            {
                var other = record as ObjectChangeEvent;
                return other != null && !this.hasNewValue && ReferenceEquals(other.settings, settings) && ReferenceEquals(other.eventLog, eventLog);
            }

            public override void CopyFrom(ChangeRecord record)
            {
                var other = (ObjectChangeEvent)record;
                this.hasNewValue = other.hasNewValue;
                newValue = other.newValue;
            }

            public override bool IsSettled
            {
                get { return hasOldValue && this.hasNewValue && oldValue == newValue; }
            }
        }

        /// <summary>
        /// An undoable change of the run count.
        /// </summary>
        private partial class IntChangeEvent : UndoableCommand
        {
            /// <summary>
            /// This class has the same structure and rules as the step record, applied to the int
            /// run count.
            /// </summary>
            private RunSettings settings;
            private bool hasOldValue;
            private bool hasNewValue;
            private int oldValue;
            private int newValue;

            public override void NotifyStart()
            {
                base.NotifyStart();
                if (hasOldValue)
                {
                    eventLog.Suspend();
                    settings.SetRunCount(oldValue);
                    eventLog.Resume();
                }
            }

            public override void NotifyEnd()
            {
                base.NotifyEnd();
                if (this.hasNewValue)
                {
                    eventLog.Suspend();
                    settings.SetRunCount(newValue);
                    eventLog.Resume();
                }
            }

            public override bool IsEquivalentTo(ChangeRecord record)
            {
                var other = record as IntChangeEvent;
                return other != null && !this.hasNewValue && ReferenceEquals(other.settings, settings) && ReferenceEquals(other.eventLog, eventLog);
            }

            public override void CopyFrom(ChangeRecord record)
            {
                var other = (IntChangeEvent)record;
                this.hasNewValue = other.hasNewValue;
                newValue = other.newValue;
            }

            public override bool IsSettled
            {
                get { return hasOldValue && this.hasNewValue && oldValue == newValue; }
            }
        }

        /// <summary>
        /// An undoable change of the live flag.
        /// </summary>
        private partial class BoolChangeEvent : UndoableCommand
        {
            /// <summary>
            /// This class has the same structure and rules as the step record, applied to the live
            /// flag.
            /// </summary>
            private RunSettings settings;
            private bool hasOldValue;
            private bool hasNewValue;
            private bool oldValue;
            private bool newValue;

            public override void NotifyStart()
            {
                base.NotifyStart();
                if (hasOldValue)
                {
                    eventLog.Suspend();
                    settings.SetRunLive(oldValue);
                    eventLog.Resume();
                }
            }

            public override void NotifyEnd()
            {
                base.NotifyEnd();
                if (this.hasNewValue)
                {
                    eventLog.Suspend();
                    settings.SetRunLive(newValue);
                    eventLog.Resume();
                }
            }

            public override bool IsEquivalentTo(ChangeRecord record)
            {
                var other = record as BoolChangeEvent;
                return other != null && !this.hasNewValue && ReferenceEquals(other.settings, settings) && ReferenceEquals(other.eventLog, eventLog);
            }

            public override void CopyFrom(ChangeRecord record)
            {
                var other = (BoolChangeEvent)record;
                this.hasNewValue = other.hasNewValue;
                newValue = other.newValue;
            }

            public override bool IsSettled
            {
                get { return hasOldValue && this.hasNewValue && oldValue == newValue; }
            }
        }
    }
}
