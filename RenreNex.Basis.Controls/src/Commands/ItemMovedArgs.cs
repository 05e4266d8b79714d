using System;

namespace Commands
{
    /// <summary>
    /// Carries the section a change leaves and the section it enters.
    /// </summary>
    public class ItemMovedArgs : EventArgs
    {
        private ChangeTracker before;
        private ChangeTracker after;

        public ItemMovedArgs(ChangeTracker before, ChangeTracker after)
        {
            this.before = before;
            this.after = after;
        }

        public ChangeTracker Before()
        {
            return before;
        }

        public ChangeTracker After()
        {
            return after;
        }
    }
}
