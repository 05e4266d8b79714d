/*
 * Event data carrying one IAnimatable item, set in the constructor and read back through GetItem.
 */
using System;

namespace Abstractions
{
    public class ItemChangedArgs : EventArgs
    {
        private IAnimatable item;

        public IAnimatable GetItem()
        {
            return item;
        }

        public ItemChangedArgs(IAnimatable item)
        {
            this.item = item;
        }
    }
}
