using System;
using System.Collections;

namespace Commands
{
    /// <summary>
    /// Carries the bound elements a batch event is about.
    /// </summary>
    public class ItemsEventArgs : EventArgs
    {
        private ICollection items;

        public ItemsEventArgs(ICollection items)
        {
            this.items = items;
        }

        public ICollection A()
        {
            return items;
        }
    }
}
