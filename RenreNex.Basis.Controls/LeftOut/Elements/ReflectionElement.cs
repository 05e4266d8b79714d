namespace Elements
{
    /// <summary>
    /// The abstract element that reacts to the notifications
    /// of its measure port.
    /// </summary>
    public abstract class ReflectionElement : D
    {
        /// <summary>
        /// Does nothing by default. Subclasses override it to react.
        /// </summary>
        protected virtual void OnInputReceived(global::b.C reference) {
        }

        protected virtual void OnOutputReceived(global::b.C reference) {
        }

        void FlowChanged(global::Tracking.w port, global::b.C reference) {
            OnInputReceived(reference);
        }

        void FlowRemoved(global::Tracking.w port, global::b.C reference) {
            OnOutputReceived(reference);
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected ReflectionElement(string name) : base(name) {
            // MeasurePort is virtual, so this call reaches the subclass override before the
            // subclass constructor body runs. The port must already exist after base(name).
            MeasurePort.A(
                new global::b.b(FlowChanged));
            MeasurePort.B(
                new global::b.b(FlowRemoved));
        }
    }
}
