namespace Abstractions
{
    /// <summary>
    /// Relays the notifications of an item source as events.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class EventHub : global::App.Layout.IItemSource
    {
        /// <summary>
        /// The command root passed on creation.
        /// </summary>
        private readonly CommandRoot snapshot;

        /// <summary>
        /// Initialize a new instance of the class.
        /// </summary>
        /// <param name="ac">The command root.</param>
        public EventHub(CommandRoot ac)
        {
            // Stored as given, without a null check.
            this.snapshot = ac;
        }

        /// <summary>
        /// Gets the command root.
        /// </summary>
        public CommandRoot GetSnapshot()
        {
            return this.snapshot;
        }

        /// <summary>
        /// Occurs when the operation has been started.
        /// </summary>
        public event OpenHandler Started;

        /// <summary>
        /// Occurs when the operation has been stopped.
        /// </summary>
        public event OpenHandler Stopped;

        /// <summary>
        /// Occurs when an update has been received.
        /// </summary>
        public event CloseHandler Updated;

        /// <summary>
        /// Occurs when typing has been reported.
        /// </summary>
        public event SaveHandler Typing;

        /// <summary>
        /// Occurs when the validation is starting.
        /// </summary>
        public event ToggleHandler Validating;

        /// <summary>
        /// Occurs when the validation has been completed.
        /// </summary>
        public event ToggleHandler Validated;

        /// <summary>
        /// Occurs when typing is reported.
        /// </summary>
        /// <param name="pa">The event data.</param>
        protected override void OnTyping(global::Arcs.TypingEventArgs pa)
        {
            // The event is null when nothing is subscribed, so it is tested before being raised.
            if (this.Typing != null)
            {
                // Subscribers hear typing before the base handling runs.
                this.Typing(this, pa);
            }
            base.OnTyping(pa);
        }

        /// <summary>
        /// Occurs when the validation is starting.
        /// </summary>
        /// <param name="pa">The event data.</param>
        protected override void OnValidating(global::App.Layout.ValidationEventArgs pa)
        {
            if (this.Validating != null)
            {
                // Validating subscribers run before the base validation logic, so they act on the
                // state as it was before.
                this.Validating(this, pa);
            }
            base.OnValidating(pa);
        }

        /// <summary>
        /// Occurs when the validation is complete.
        /// </summary>
        /// <param name="pa">The event data.</param>
        protected override void OnValidated(global::App.Layout.ValidationEventArgs pa)
        {
            // For Validated, the base runs first, so subscribers see the completed validation.
            base.OnValidated(pa);
            if (this.Validated != null)
            {
                this.Validated(this, pa);
            }
        }

        /// <summary>
        /// Occurs when an update is received.
        /// </summary>
        /// <param name="pa">The event data.</param>
        protected override void OnUpdated(global::SfmElements.UpdateEventArgs pa)
        {
            // As with Validated, the base handles the update before subscribers are told.
            base.OnUpdated(pa);
            if (this.Updated != null)
            {
                this.Updated(this, pa);
            }
        }

    }
}
