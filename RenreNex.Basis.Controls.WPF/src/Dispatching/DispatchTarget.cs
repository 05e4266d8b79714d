using System;

namespace Dispatching
{
    /// <summary>
    /// Runs actions on the thread that owns a target, posting them there when the caller is on
    /// another thread. A simulation job hands its news to the window through it.
    /// </summary>
    public abstract class DispatchTarget : global::Commands.ModelOptions
    {
        /// <summary>
        /// Queues the action on the owning thread.
        /// </summary>
        public abstract void Post(Action action);

        /// <summary>
        /// Tells whether the caller is on another thread than the owning one.
        /// </summary>
        public abstract bool NeedsDispatch { get; }

        public override void SendTo(Action action)
        {
            Post(action);
        }

        public override bool CheckAccess
        {
            get { return NeedsDispatch; }
        }
    }
}
