/*
 * Event data carrying one IDataSession, which Recorder passes to its group-opened and group-closed
 * handlers.
 */
using System;

namespace App.Adapters
{
    // MARK: - Action event
    public class ActionEventArgs : EventArgs
    {
        private IDataSession action;

        public IDataSession Action =>
            action;

        public ActionEventArgs(IDataSession action)
        {
            this.action = action;
        }
    }
}
