namespace Elements
{
    /// <summary>
    /// The abstract element that represents a process.
    /// </summary>
    public abstract partial class ProcessElement : O
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ProcessElement(string name) : base(name) {
        }

        protected override a CreateHandler() {
            return new ProcessHandler(this);
        }

        protected partial class ProcessHandler : global::g.m.om
        {
            /// <summary>
            /// Keeps the element in A for the handler's later use.
            /// </summary>
            public ProcessHandler(ProcessElement element) : base(element) {
                this.A = element;
            }

            public override int Priority { get { return priority; } }

            static ProcessHandler() {
                // Set once, so every ProcessHandler reports priority 20.
                priority = 20;
            }
        }
    }
}
