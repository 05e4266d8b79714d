/*
 * Holds an element's state together with the settings and sort mode it was built with, which are
 * fixed at construction. Subclasses supply the state source and the run lifecycle from Prepare
 * through Resume, and set the running and completed flags. Context attach and detach notices go
 * out through protected virtual raisers, while input and output changes are raised through public
 * methods. Layer, section, row, column and cell support defaults to none.
 */
using System;

namespace Commands
{
    /// <summary>
    /// The state of an element: it is prepared, run, suspended and cancelled for an experiment
    /// context, and it may be laid out in layers, sections, rows, columns and cells.
    /// </summary>
    public abstract class ChangeTracker
    {
        private readonly Element element;
        private readonly ListSettings settings;
        private readonly SortMode mode;
        /// <summary>
        /// The two flags are independent. Setting one never clears the other, and only subclasses
        /// can change either.
        /// </summary>
        private bool running;
        private bool completed;
        private bool inputChanged;

        protected ChangeTracker(Element element, ListSettings settings, SortMode mode)
        {
            this.element = element;
            this.settings = settings;
            this.mode = mode;
        }

        public Element Element
        {
            get { return element; }
        }

        public ListSettings Settings
        {
            get { return settings; }
        }

        public SortMode Mode
        {
            get { return mode; }
        }

        public abstract ObservableSource State { get; }

        /// <summary>
        /// Context and Model stay null unless a subclass overrides them, so callers must allow for
        /// null.
        /// </summary>
        public virtual ExperimentContext Context
        {
            get { return null; }
        }

        public virtual ModelInfo Model
        {
            get { return null; }
        }

        public bool IsRunning
        {
            get { return running; }
        }

        public bool IsCompleted
        {
            get { return completed; }
        }

        protected void SetRunning(bool value)
        {
            running = value;
        }

        protected void SetCompleted(bool value)
        {
            completed = value;
        }

        /// <summary>
        /// The lifecycle order is not enforced here. Each subclass decides what Attach, Run,
        /// Suspend and ResumeAt do with the index and position.
        /// </summary>
        public abstract void Prepare(ExperimentContext experimentContext);

        public abstract void Attach(ExperimentContext experimentContext, int index);

        public abstract void Run(ExperimentContext experimentContext, int index, long position);

        public abstract void Reset();

        public abstract void Suspend(int index);

        public abstract void ResumeAt(int index, long position);

        public abstract void Pause();

        public abstract void Cancel();

        public abstract void Resume();

        /// <summary>
        /// Raised when an experiment context is attached to the state.
        /// </summary>
        public event SortHandler ContextAttached;

        /// <summary>
        /// Raised when the experiment context is detached from the state.
        /// </summary>
        public event SortHandler ContextDetached;

        protected virtual void OnContextAttached(SortArgs e)
        {
            // With no subscriber nothing is raised, and the sender is always this tracker.
            if (ContextAttached != null)
            {
                ContextAttached(this, e);
            }
        }

        protected virtual void OnContextDetached(SortArgs e)
        {
            if (ContextDetached != null)
            {
                ContextDetached(this, e);
            }
        }

        /// <summary>
        /// While set, the changes of the state's sources are passed on as input and output
        /// changes.
        /// </summary>
        public bool IsInputChanged
        {
            get { return inputChanged; }
            // Only subclasses set this flag. This class just stores it, and the raise methods
            // below do not consult it.
            protected set { inputChanged = value; }
        }

        public event EventHandler<SourceRef> InputChanged;

        public event EventHandler<SourceRef> OutputChanged;

        /// <summary>
        /// Handlers run synchronously on the caller's thread, whatever IsInputChanged holds.
        /// </summary>
        public void RaiseSynchInputChanged(SourceRef source)
        {
            if (InputChanged != null)
            {
                InputChanged(this, source);
            }
        }

        public void RaiseSynchOutputChanged(SourceRef source)
        {
            if (OutputChanged != null)
            {
                OutputChanged(this, source);
            }
        }

        /// <summary>
        /// ObservableNode refreshes layers, sections and rows only when the matching Has method
        /// returns true. An override of RefreshLayers without HasLayers is therefore never reached
        /// from there, while RefreshColumns has no such gate.
        /// </summary>
        public virtual bool HasLayers()
        {
            return false;
        }

        public virtual bool HasSections()
        {
            return false;
        }

        public virtual bool HasRows()
        {
            return false;
        }

        public virtual void RefreshLayers()
        {
        }

        public virtual void RefreshSections()
        {
        }

        public virtual void RefreshRows()
        {
        }

        public virtual void RefreshColumns()
        {
        }

        /// <summary>
        /// A null row, column or cell means none. ObservableNode treats two nulls as no change and
        /// raises nothing.
        /// </summary>
        public virtual RowInfo GetRow()
        {
            return null;
        }

        public virtual ColumnInfo GetColumn()
        {
            return null;
        }

        public virtual ObservableSource GetCell()
        {
            return null;
        }
    }
}
