using System;

namespace App.Core2
{
    /// <summary>
    /// An observer that related view nodes share: it watches one target node at a time and tells
    /// its listeners when the target is updated or the observation is reset.
    /// </summary>
    public class NodeObserver
    {
        private object target;

        public NodeObserver(object target)
        {
            this.target = target;
        }

        public object GetTarget()
        {
            return target;
        }

        public void SetTarget(object value)
        {
            target = value;
        }

        public event EventHandler Updated;

        public event EventHandler Cleared;

        /// <summary>
        /// Tells the listeners that the target changed.
        /// </summary>
        public void Update()
        {
            if (Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Ends the observation of the current target.
        /// </summary>
        public void Reset()
        {
            target = null;
            if (Cleared != null)
            {
                Cleared(this, EventArgs.Empty);
            }
        }
    }
}
