namespace RenreNex.UI.Projects;

using System;

public partial class ProjectSimulation
{
    /// <summary>
    /// Posts actions to the thread of the owning control.
    /// </summary>
    private partial class UiDispatcher : global::Dispatching.DispatchTarget
    {
        protected System.Windows.Controls.Control control;

        /// <summary>
        /// Queue the action on the control's dispatcher.
        /// </summary>
        public override void Post(Action action)
        {
            // BeginInvoke queues the action and returns at once, without waiting for the action to
            // run.
            this.control.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Tells whether the caller is not on the control's thread.
        /// </summary>
        public override bool NeedsDispatch
        {
            // CheckAccess is true on the dispatcher's own thread, so only calls from other threads
            // need posting.
            get { return !this.control.Dispatcher.CheckAccess(); }
        }
    }
}
