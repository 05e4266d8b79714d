using App.Contexts;

namespace Commands
{
    /// <summary>
    /// The element a binding hosts: it keeps the tracker of its current state, which a host
    /// creates on demand and drops on reset.
    /// </summary>
    public abstract class Element
    {
        private readonly BindingBase owner;
        private ChangeTracker tracker;

        protected Element(BindingBase owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The binding that hosts this element.
        /// </summary>
        public BindingBase Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// The tracker of the current state, or null when none was created.
        /// </summary>
        public ChangeTracker Tracker
        {
            get { return tracker; }
        }

        public ChangeTracker GetTracker()
        {
            return tracker;
        }

        protected void SetTracker(ChangeTracker value)
        {
            tracker = value;
        }

        /// <summary>
        /// Whether a state can be handed out: the element must belong to a binding.
        /// </summary>
        public virtual bool IsReady
        {
            get { return owner != null; }
        }

        /// <summary>
        /// Whether the current state is being run.
        /// </summary>
        public virtual bool IsRunning
        {
            get { return tracker != null && tracker.IsRunning; }
        }

        public bool HasLayers()
        {
            return tracker != null && tracker.HasLayers();
        }

        public bool HasSections()
        {
            return tracker != null && tracker.HasSections();
        }

        public bool HasRows()
        {
            return tracker != null && tracker.HasRows();
        }

        public void RefreshColumns()
        {
            if (tracker != null)
            {
                tracker.RefreshColumns();
            }
        }

        /// <summary>
        /// Returns the state for the given settings; the base keeps whatever state it has.
        /// </summary>
        public virtual ChangeTracker GetOrCreateState(ListSettings settings, SortMode mode, string name)
        {
            return tracker;
        }

        /// <summary>
        /// Drops the current state.
        /// </summary>
        public virtual void ResetState()
        {
            SetTracker(null);
        }
    }
}
