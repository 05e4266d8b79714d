/*
 * Event data holding a row as it was before a change and as it is after; the constructor sets
 * both, and the properties only read them.
 */
using System;

namespace Commands
{
    /// <summary>
    /// Carries the row before and after a change.
    /// </summary>
    public class RowChangedArgs : EventArgs
    {
        private RowInfo before;
        private RowInfo after;

        /// <summary>
        /// Neither argument is checked, so Before or After may be null.
        /// </summary>
        public RowChangedArgs(RowInfo before, RowInfo after)
        {
            this.before = before;
            this.after = after;
        }

        public RowInfo Before
        {
            get { return before; }
        }

        public RowInfo After
        {
            get { return after; }
        }
    }
}
