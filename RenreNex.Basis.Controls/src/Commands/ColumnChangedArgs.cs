/*
 * Event data holding the column before and after a change; both are set once by the constructor,
 * which accepts null for either, and exposed read-only.
 */
using System;

namespace Commands
{
    /// <summary>
    /// Carries the column before and after a change.
    /// </summary>
    public class ColumnChangedArgs : EventArgs
    {
        private ColumnInfo before;
        private ColumnInfo after;

        public ColumnChangedArgs(ColumnInfo before, ColumnInfo after)
        {
            this.before = before;
            this.after = after;
        }

        public ColumnInfo Before
        {
            get { return before; }
        }

        public ColumnInfo After
        {
            get { return after; }
        }
    }
}
