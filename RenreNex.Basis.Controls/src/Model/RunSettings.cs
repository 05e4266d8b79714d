/*
 * RunSettings holds five run parameters: step, tick, task mode, run count and live flag. Each
 * parameter has a virtual default, a getter, and a setter that raises a changing and a changed
 * event around the assignment, but only when the new value differs. Reset puts the defaults back
 * through the setters, so every value that actually changes fires its events. WriteXml stores only
 * the values that differ from their defaults inside a run-specs element. ReadXml reads that
 * element back, fills every absent child with its default, and assigns the fields directly without
 * raising events. Handler lists are updated with compare-exchange loops, so concurrent add and
 * remove calls do not lose each other's changes.
 */
namespace Model
{
    using System;
    using System.Xml;
    using Bindings;

    /// <summary>
    /// It represents the settings for running computations.
    /// </summary>
    public class RunSettings
    {

        // Fields

        private double runStep;

        /// <summary>
        /// Tick of the simulation period. It defaults to 0, so WriteXml omits it until it is set to
        /// something else.
        /// </summary>
        private long runTick;

        /// <summary>
        /// Compared with != in the setter and in WriteXml. Its default is default(TaskMode).
        /// </summary>
        private TaskMode taskMode;

        /// <summary>
        /// Count of runs. It defaults to 1, and the setter accepts any int, including zero and
        /// negative values, without checking.
        /// </summary>
        private int runCount;

        /// <summary>
        /// Live flag. It defaults to false.
        /// </summary>
        private bool runLive;

        // Constructors

        public RunSettings()
        {

            // The virtual Default methods run here, before any derived constructor body. An
            // override must therefore not depend on fields that a subclass sets in its own
            // constructor. The fields are assigned directly, so no event fires during
            // construction.
            this.runStep = this.DefaultRunStep();
            this.runTick = this.DefaultRunTick();
            this.taskMode = this.DefaultTaskMode();
            this.runCount = this.DefaultRunCount();
            this.runLive = this.DefaultRunLive();
        }

        // Properties

        /// <summary>
        /// The default step between simulation points.
        /// </summary>
        protected virtual double DefaultRunStep()
        {

            // Baseline for the step. WriteXml compares runStep against this exact double, so only
            // a stored 0.25 counts as unchanged.
            return 0.25;
        }

        /// <summary>
        /// The default tick value of the simulation period.
        /// </summary>
        protected virtual long DefaultRunTick()
        {

            // Baseline tick. A tick of 0 is never written to XML.
            return 0;
        }

        /// <summary>
        /// The default task mode.
        /// </summary>
        protected virtual TaskMode DefaultTaskMode()
        {

            // Baseline task mode. Overriding it changes what Reset applies, what WriteXml treats
            // as unchanged, and what ReadXml fills in for a missing task-mode element.
            return default(TaskMode);
        }

        /// <summary>
        /// The default count of runs.
        /// </summary>
        protected virtual int DefaultRunCount()
        {

            // Baseline of one run. With the default in place, a run-count element is neither
            // written nor needed on read.
            return 1;
        }

        /// <summary>
        /// Return True if the simulation run must be live.
        /// </summary>
        protected virtual bool DefaultRunLive()
        {

            // Live runs are off by default.
            return false;
        }

        /// <summary>
        /// Gets the step between simulation points.
        /// </summary>
        public double GetRunStep()
        {

            // Returns the stored value. During the step-changing event it still returns the old
            // value, and during the step-changed event it returns the new one.
            return this.runStep;
        }

        /// <summary>
        /// Sets the step between simulation points.
        /// </summary>
        public void SetRunStep(double value)
        {
            // Exact double comparison. Setting 0.25 when the step is already 0.25 raises nothing.
            // NaN never equals itself, so assigning NaN raises both events every time.
            if (this.runStep != value)
            {

                // sending the event
                this.OnStepChanging(EventArgs.Empty);

                // setting the value
                this.runStep = value;

                // sending the event
                this.OnStepChanged(EventArgs.Empty);

            }
        }

        /// <summary>
        /// Gets the tick value of the simulation period.
        /// </summary>
        public long GetRunTick()
        {

            // Returns the stored tick without any conversion.
            return this.runTick;
        }

        /// <summary>
        /// Sets the tick value of the simulation period.
        /// </summary>
        public void SetRunTick(long value)
        {
            // Changing fires before the field is written, so its handlers still read the old tick.
            // Changed fires after, so its handlers read the new one.
            if (this.runTick != value)
            {

                // sending the event
                this.OnTickChanging(EventArgs.Empty);

                // setting the value
                this.runTick = value;

                // sending the event
                this.OnTickChanged(EventArgs.Empty);

            }
        }

        /// <summary>
        /// Gets the task mode.
        /// </summary>
        public TaskMode GetTaskMode()
        {

            // Returns the stored task mode as it is.
            return this.taskMode;
        }

        /// <summary>
        /// Sets the task mode.
        /// </summary>
        public void SetTaskMode(TaskMode value)
        {
            // Same guard as the other setters. An equal value raises no events and leaves the
            // field untouched.
            if (this.taskMode != value)
            {

                // sending the event
                this.OnTaskModeChanging(EventArgs.Empty);

                // setting the value
                this.taskMode = value;

                // sending the event
                this.OnTaskModeChanged(EventArgs.Empty);

            }
        }

        /// <summary>
        /// Gets the count of runs.
        /// </summary>
        public int GetRunCount()
        {

            // Returns the stored count. No range check has been applied to it.
            return this.runCount;
        }

        /// <summary>
        /// Sets the count of runs.
        /// </summary>
        public void SetRunCount(int value)
        {
            // A value of 0 or -5 is stored the same way as any other. Only equality with the
            // current count suppresses the events.
            if (this.runCount != value)
            {

                // sending the event
                this.OnRunCountChanging(EventArgs.Empty);

                // setting the value
                this.runCount = value;

                // sending the event
                this.OnRunCountChanged(EventArgs.Empty);

            }
        }

        /// <summary>
        /// Gets the value indicating whether the simulation run must be live.
        /// </summary>
        public bool GetRunLive()
        {

            // Returns the live flag.
            return this.runLive;
        }

        /// <summary>
        /// Sets the value indicating whether the simulation run must be live.
        /// </summary>
        public void SetRunLive(bool value)
        {
            // At most one changing/changed pair fires for each real flip of the flag.
            if (this.runLive != value)
            {

                // sending the event
                this.OnRunLiveChanging(EventArgs.Empty);

                // setting the value
                this.runLive = value;

                // sending the event
                this.OnRunLiveChanged(EventArgs.Empty);

            }
        }

        // Callback and event handlers

        private EventHandler stepChanging;

        /// <summary>
        /// Adds a handler to the step-changing list without a lock.
        /// </summary>
        public void AddStepChanging(EventHandler value)
        {
            // handler2 holds the snapshot that the compare-exchange expects to find still in the
            // field.
            EventHandler handler2;
            // The first snapshot of the current list, which may be null when no handler is
            // registered.
            EventHandler handler = this.stepChanging;
            // The loop repeats until the combined list is installed over an unchanged snapshot.
            do
            {
                handler2 = handler;
                // Delegate.Combine with a null snapshot returns value itself. Adding the same
                // handler twice registers it twice, and it will be called twice.
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                // CompareExchange writes handler3 only if the field still equals handler2, and
                // returns what the field held. If another thread changed the list in between, the
                // returned value differs from handler2 and the loop retries with it, so neither
                // update is lost.
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.stepChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Removes a handler from the step-changing list with the same retry loop as the add
        /// method.
        /// </summary>
        public void RemoveStepChanging(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.stepChanging;
            do
            {
                handler2 = handler;
                // Delegate.Remove drops the last matching entry. An unregistered handler leaves
                // the list as it is, and removing the only handler yields null.
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                // A null result installed here is what makes OnStepChanging skip the call.
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.stepChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Handlers notified after the step has been written.
        /// </summary>
        private EventHandler stepChanged;

        /// <summary>
        /// Uses the same lock-free combine loop as AddStepChanging, but on the stepChanged list.
        /// </summary>
        public void AddStepChanged(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.stepChanged;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.stepChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Uses the same lock-free remove loop, but on the stepChanged list.
        /// </summary>
        public void RemoveStepChanged(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.stepChanged;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.stepChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Handlers notified before the tick is written.
        /// </summary>
        private EventHandler tickChanging;

        public void AddTickChanging(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.tickChanging;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                // The compare-exchange retry keeps concurrent registrations on this list from
                // overwriting each other.
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.tickChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void RemoveTickChanging(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.tickChanging;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.tickChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Handlers notified after the tick is written.
        /// </summary>
        private EventHandler tickChanged;

        public void AddTickChanged(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.tickChanged;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.tickChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void RemoveTickChanged(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.tickChanged;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.tickChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Handlers notified before the task mode is written.
        /// </summary>
        private EventHandler taskModeChanging;

        public void AddTaskModeChanging(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.taskModeChanging;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.taskModeChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void RemoveTaskModeChanging(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.taskModeChanging;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.taskModeChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Handlers notified after the task mode is written.
        /// </summary>
        private EventHandler taskModeChanged;

        public void AddTaskModeChanged(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.taskModeChanged;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.taskModeChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void RemoveTaskModeChanged(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.taskModeChanged;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.taskModeChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Handlers notified before the run count is written.
        /// </summary>
        private EventHandler runCountChanging;

        public void AddRunCountChanging(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.runCountChanging;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.runCountChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void RemoveRunCountChanging(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.runCountChanging;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.runCountChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Handlers notified after the run count is written.
        /// </summary>
        private EventHandler runCountChanged;

        public void AddRunCountChanged(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.runCountChanged;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.runCountChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void RemoveRunCountChanged(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.runCountChanged;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.runCountChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Handlers notified before the live flag is written.
        /// </summary>
        private EventHandler runLiveChanging;

        public void AddRunLiveChanging(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.runLiveChanging;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.runLiveChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void RemoveRunLiveChanging(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.runLiveChanging;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.runLiveChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Handlers notified after the live flag is written.
        /// </summary>
        private EventHandler runLiveChanged;

        public void AddRunLiveChanged(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.runLiveChanged;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.runLiveChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void RemoveRunLiveChanged(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.runLiveChanged;
            do
            {
                handler2 = handler;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.runLiveChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>Raises the event before the step changes.</summary>
        protected virtual void OnStepChanging(EventArgs e)
        {

            // The list is copied to a local first. A concurrent removal that sets the field to
            // null between the check and the call therefore cannot cause a null invocation.
            // Handlers removed after the copy may still receive this one event.
            EventHandler handler2 = this.stepChanging;
            if (handler2 != null)
            {
                handler2(this, e);
            }
        }

        /// <summary>Raises the event after the step has changed.</summary>
        protected virtual void OnStepChanged(EventArgs e)
        {

            // Copied to a local for the same reason as in OnStepChanging.
            EventHandler handler2 = this.stepChanged;
            if (handler2 != null)
            {
                handler2(this, e);
            }
        }

        /// <summary>Raises the event before the tick changes.</summary>
        protected virtual void OnTickChanging(EventArgs e)
        {

            // Copied to a local for the same null-race reason.
            EventHandler handler2 = this.tickChanging;
            if (handler2 != null)
            {
                handler2(this, e);
            }
        }

        /// <summary>Raises the event after the tick has changed.</summary>
        protected virtual void OnTickChanged(EventArgs e)
        {

            EventHandler handler2 = this.tickChanged;
            if (handler2 != null)
            {
                handler2(this, e);
            }
        }

        /// <summary>Raises the event before the task mode changes.</summary>
        protected virtual void OnTaskModeChanging(EventArgs e)
        {

            // Copied to a local so the check and the call use the same list.
            EventHandler handler2 = this.taskModeChanging;
            if (handler2 != null)
            {
                handler2(this, e);
            }
        }

        /// <summary>Raises the event after the task mode has changed.</summary>
        protected virtual void OnTaskModeChanged(EventArgs e)
        {

            EventHandler handler2 = this.taskModeChanged;
            if (handler2 != null)
            {
                handler2(this, e);
            }
        }

        /// <summary>Raises the event before the count of runs changes.</summary>
        protected virtual void OnRunCountChanging(EventArgs e)
        {

            // The local copy keeps the call consistent with the null check.
            EventHandler handler2 = this.runCountChanging;
            if (handler2 != null)
            {
                handler2(this, e);
            }
        }

        /// <summary>Raises the event after the count of runs has changed.</summary>
        protected virtual void OnRunCountChanged(EventArgs e)
        {

            EventHandler handler2 = this.runCountChanged;
            if (handler2 != null)
            {
                handler2(this, e);
            }
        }

        /// <summary>Raises the event before the live flag changes.</summary>
        protected virtual void OnRunLiveChanging(EventArgs e)
        {

            // Same local-copy pattern as the other raisers.
            EventHandler handler2 = this.runLiveChanging;
            if (handler2 != null)
            {
                handler2(this, e);
            }
        }

        /// <summary>Raises the event after the live flag has changed.</summary>
        protected virtual void OnRunLiveChanged(EventArgs e)
        {

            EventHandler handler2 = this.runLiveChanged;
            if (handler2 != null)
            {
                handler2(this, e);
            }
        }

        // Event-invoking methods

        protected virtual void OnResetting(EventArgs e)
        {

        }

        /// <summary>
        /// An empty hook that Reset calls last, after all five setters. Together with OnResetting
        /// it brackets the whole reset.
        /// </summary>
        protected virtual void OnReset(EventArgs e)
        {

        }

        // Methods

        public void Reset()
        {

            // invoking the event handler
            this.OnResetting(EventArgs.Empty);

            // preset the values
            this.SetRunStep(this.DefaultRunStep());
            // Each setter fires its own event pair, one parameter at a time in this order. A
            // handler for the tick events can see that the step has already been reset, while the
            // task mode, count and live flag still hold their old values.
            this.SetRunTick(this.DefaultRunTick());
            this.SetTaskMode(this.DefaultTaskMode());
            this.SetRunCount(this.DefaultRunCount());
            this.SetRunLive(this.DefaultRunLive());

            // invoking the event handler
            this.OnReset(EventArgs.Empty);

        }

        /// <summary>
        /// Writes nothing at all when every value equals its default. Otherwise it writes one
        /// run-specs element containing only the changed values.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {

            // Each flag compares against the current virtual default. A subclass with other
            // defaults therefore writes a different set of elements for the same values.
            bool changed1 = (this.runStep != this.DefaultRunStep());
            bool changed2 = (this.runTick != this.DefaultRunTick());
            bool changed3 = (this.taskMode != this.DefaultTaskMode());
            bool changed4 = (this.runCount != this.DefaultRunCount());
            bool changed5 = (this.runLive != this.DefaultRunLive());

            // Example: with step 0.5 and the rest at their defaults, only changed1 is true, and
            // the output is run-specs containing one run-step element whose text comes from
            // XmlConvert.ToString(0.5).
            if (changed1 || changed2 || changed3 || changed4 || changed5)
            {

                // The element name is public, so callers can look for it before calling ReadXml.
                writer.WriteStartElement(RunSettings.RootElement);

                if (changed1)
                {
                    writer.WriteElementString(RunStepElement, XmlConvert.ToString(this.runStep));
                }

                if (changed2)
                {
                    writer.WriteElementString(RunTickElement, XmlConvert.ToString(this.runTick));
                }

                if (changed3)
                {
                    // The task mode is turned into text with TaskModeConverter.A. The read side
                    // passes the text back through TaskModeConverter.A.
                    writer.WriteElementString(TaskModeElement, TaskModeConverter.A(this.taskMode));
                }

                if (changed4)
                {
                    writer.WriteElementString(RunCountElement, XmlConvert.ToString(this.runCount));
                }

                if (changed5)
                {
                    writer.WriteElementString(RunLiveElement, XmlConvert.ToString(this.runLive));
                }

                // Closes run-specs. The children are always written in a fixed order, although the
                // reader accepts them in any order.
                writer.WriteEndElement();

            }
        }

        /// <summary>
        /// Returns true and consumes the run-specs content when the reader is on that start
        /// element. Returns false otherwise and changes no field.
        /// </summary>
        public bool ReadXml(XmlReader reader)
        {
            if (reader.IsStartElement(RunSettings.RootElement))
            {
                // flags of the values that were read
                bool needNew1 = false;
                // Each flag marks a value as already read. A later duplicate of the same child is
                // then ignored, so the first occurrence wins.
                bool needNew2 = false;
                bool needNew3 = false;
                bool needNew4 = false;
                bool needNew5 = false;

                // For an empty element such as <run-specs/>, no child is read, and the code below
                // sets all five values to their defaults.
                if (!reader.IsEmptyElement)
                {
                    // Stores the depth of run-specs. The loop ends when Read reaches the matching
                    // end tag, which is back at this depth, or reaches the end of the input.
                    int d = reader.Depth;
                    while (reader.Read() && (reader.Depth > d))
                    {
                        // Only direct children count. Elements nested deeper are skipped, and
                        // unknown child names are ignored.
                        if (reader.Depth == (1 + d))
                        {
                            if (!needNew1 && reader.IsStartElement(RunStepElement))
                            {
                                this.runStep = XmlConvert.ToDouble(reader.ReadString());
                                needNew1 = true;
                            }

                            if (!needNew2 && reader.IsStartElement(RunTickElement))
                            {
                                // XmlConvert.ToInt64 throws on malformed text or on a number
                                // outside the long range.
                                this.runTick = XmlConvert.ToInt64(reader.ReadString());
                                needNew2 = true;
                            }

                            if (!needNew3 && reader.IsStartElement(TaskModeElement))
                            {
                                // Task mode text read back through the same converter that
                                // WriteXml used.
                                this.taskMode = TaskModeConverter.A(reader.ReadString());
                                needNew3 = true;
                            }

                            if (!needNew4 && reader.IsStartElement(RunCountElement))
                            {
                                // XmlConvert.ToInt32 throws on text outside the int range, such as
                                // "3000000000".
                                this.runCount = XmlConvert.ToInt32(reader.ReadString());
                                needNew4 = true;
                            }

                            if (!needNew5 && reader.IsStartElement(RunLiveElement))
                            {
                                // Expects XML boolean text as produced by
                                // XmlConvert.ToString(bool).
                                this.runLive = XmlConvert.ToBoolean(reader.ReadString());
                                needNew5 = true;
                            }
                        }
                    }
                }

                // use the default values for the missing elements

                if (!needNew1)
                {
                    // A missing child means the value was at its default when written, so the
                    // default is restored. The field is assigned directly, so no changing or
                    // changed event fires while reading.
                    this.runStep = this.DefaultRunStep();
                }

                if (!needNew2)
                {
                    this.runTick = this.DefaultRunTick();
                }

                if (!needNew3)
                {
                    this.taskMode = this.DefaultTaskMode();
                }

                if (!needNew4)
                {
                    this.runCount = this.DefaultRunCount();
                }

                if (!needNew5)
                {
                    this.runLive = this.DefaultRunLive();
                }

                // Reports that the run-specs element was found and handled.
                return true;
            }
            else
            {

                // The absent-element case. Because WriteXml omits run-specs when everything is
                // default, a caller that gets false keeps whatever values the object already had.
                return false;
            }
        }

        // Constants

        public const string RootElement = "run-specs";
        /// <summary>
        /// WriteXml and ReadXml share these child names. Renaming one makes previously written
        /// documents load with defaults instead of their stored values.
        /// </summary>
        private const string RunStepElement = "run-step";
        private const string RunTickElement = "run-tick";
        private const string TaskModeElement = "task-mode";
        private const string RunCountElement = "run-count";
        private const string RunLiveElement = "run-live";
    }

}
