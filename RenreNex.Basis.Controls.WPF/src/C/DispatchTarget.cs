using System;

namespace C
{
    /// <summary>
    /// Runs actions on the thread that owns a target, posting them there when the caller is on
    /// another thread.
    /// </summary>
    public abstract class DispatchTarget
    {
        /// <summary>
        /// Queues the action on the owning thread.
        /// </summary>
        public abstract void Post(Action action);

        /// <summary>
        /// Tells whether the caller is on another thread than the owning one.
        /// </summary>
        public abstract bool NeedsDispatch { get; }
    }
}
