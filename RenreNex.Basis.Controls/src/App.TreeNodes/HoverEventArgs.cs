using System;
using System.Collections;

namespace App.TreeNodes
{
    /// <summary>
    /// Carries the items of a tracked collection that a batch event is about.
    /// </summary>
    public class HoverEventArgs : EventArgs
    {
        private ICollection items;

        public HoverEventArgs(ICollection items)
        {
            this.items = items;
        }

        public ICollection Items
        {
            get { return items; }
        }
    }
}
