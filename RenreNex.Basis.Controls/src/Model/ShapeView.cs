namespace Model
{
    /// <summary>
    /// The view of an element: it follows the element while it is active.
    /// </summary>
    public abstract class ShapeView
    {
        private int activeCount;

        /// <summary>
        /// Starts following the element; calls nest.
        /// </summary>
        public void Activate()
        {
            if (activeCount++ == 0)
            {
                OnActivate();
            }
        }

        /// <summary>
        /// Stops following the element once every Activate has been matched.
        /// </summary>
        public void Deactivate()
        {
            if (--activeCount == 0)
            {
                OnDeactivate();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the view follows the element.
        /// </summary>
        public bool IsActive
        {
            get { return activeCount > 0; }
        }

        /// <summary>
        /// Brings the view up to date with the element.
        /// </summary>
        public virtual void Refresh()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }
    }
}
