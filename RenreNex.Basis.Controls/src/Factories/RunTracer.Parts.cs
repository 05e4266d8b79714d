/*
 * Ties run settings to a change history. The tracer keeps the history it was built with and
 * reports whether changes are being recorded now. Each nested change event holds the settings, the
 * history and one side of a changed value of type double, long, TaskMode, int or bool. Every event
 * type has two constructors that differ only in parameter order: the value-first one carries the
 * value from before the change, and the settings-first one the value after it.
 */
using Model;

namespace Factories
{
    public partial class RunTracer
    {
        /// <summary>
        /// May be null, so EventLoggingEnabled checks for that before asking it anything.
        /// </summary>
        private readonly ChangeHistory eventLog;

        /// <summary>
        /// Creates run settings that record their changes in the specified log.
        /// </summary>
        public RunTracer(ChangeHistory eventLog)
        {
            this.eventLog = eventLog;
        }

        /// <summary>
        /// Gets the log that records the changes of the settings.
        /// </summary>
        public ChangeHistory EventLog
        {
            get { return eventLog; }
        }

        /// <summary>
        /// Gets a value indicating whether changes are being recorded now.
        /// </summary>
        public bool EventLoggingEnabled
        {
            // This is false when there is no history, and also while the history is undoing or
            // redoing, since IsRecording holds only at restore depth zero. Changes replayed by
            // Undo or Redo are therefore not recorded again.
            get { return eventLog != null && eventLog.IsRecording(); }
        }

        private partial class DoubleChangeEvent
        {
            private ChangeHistory eventLog;

            /// <summary>
            /// A value-first call means the old value: only hasOldValue is set here, so a record
            /// made this way carries just the state before the change.
            /// </summary>
            public DoubleChangeEvent(double value, RunSettings settings, ChangeHistory eventLog)
            {
                this.settings = settings;
                this.eventLog = eventLog;
                this.hasOldValue = true;
                this.oldValue = value;
            }

            /// <summary>
            /// A settings-first call means the new value: only hasNewValue is set, which is the
            /// side after the change.
            /// </summary>
            public DoubleChangeEvent(RunSettings settings, ChangeHistory eventLog, double value)
            {
                this.settings = settings;
                this.eventLog = eventLog;
                this.hasNewValue = true;
                this.newValue = value;
            }
        }

        private partial class LongChangeEvent
        {
            private ChangeHistory eventLog;

            /// <summary>
            /// This follows the same pattern for long values. Swapping the argument order still
            /// compiles, because it picks the other overload, but it stores the value on the wrong
            /// side of the change.
            /// </summary>
            public LongChangeEvent(long value, RunSettings settings, ChangeHistory eventLog)
            {
                this.settings = settings;
                this.eventLog = eventLog;
                this.hasOldValue = true;
                this.oldValue = value;
            }

            public LongChangeEvent(RunSettings settings, ChangeHistory eventLog, long value)
            {
                this.settings = settings;
                this.eventLog = eventLog;
                this.hasNewValue = true;
                this.newValue = value;
            }
        }

        private partial class ObjectChangeEvent
        {
            private ChangeHistory eventLog;

            /// <summary>
            /// TaskMode values are stored the same way: the value-first overload picks the old side
            /// and the settings-first one the new side.
            /// </summary>
            public ObjectChangeEvent(TaskMode value, RunSettings settings, ChangeHistory eventLog)
            {
                this.settings = settings;
                this.eventLog = eventLog;
                this.hasOldValue = true;
                this.oldValue = value;
            }

            public ObjectChangeEvent(RunSettings settings, ChangeHistory eventLog, TaskMode value)
            {
                this.settings = settings;
                this.eventLog = eventLog;
                this.hasNewValue = true;
                this.newValue = value;
            }
        }

        private partial class IntChangeEvent
        {
            private ChangeHistory eventLog;

            /// <summary>
            /// Through implicit conversion, an int argument would also compile against the double
            /// or long events, so the event type chosen decides how the value is kept.
            /// </summary>
            public IntChangeEvent(int value, RunSettings settings, ChangeHistory eventLog)
            {
                this.settings = settings;
                this.eventLog = eventLog;
                this.hasOldValue = true;
                this.oldValue = value;
            }

            public IntChangeEvent(RunSettings settings, ChangeHistory eventLog, int value)
            {
                this.settings = settings;
                this.eventLog = eventLog;
                this.hasNewValue = true;
                this.newValue = value;
            }
        }

        private partial class BoolChangeEvent
        {
            private ChangeHistory eventLog;

            /// <summary>
            /// Bool events follow the same rule: value first sets hasOldValue and oldValue, and
            /// settings first sets hasNewValue and newValue.
            /// </summary>
            public BoolChangeEvent(bool value, RunSettings settings, ChangeHistory eventLog)
            {
                this.settings = settings;
                this.eventLog = eventLog;
                this.hasOldValue = true;
                this.oldValue = value;
            }

            public BoolChangeEvent(RunSettings settings, ChangeHistory eventLog, bool value)
            {
                this.settings = settings;
                this.eventLog = eventLog;
                this.hasNewValue = true;
                this.newValue = value;
            }
        }
    }
}
