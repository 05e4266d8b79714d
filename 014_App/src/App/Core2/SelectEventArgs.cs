using System;
using App.Contexts;

namespace App.Core2
{
    /// <summary>
    /// Carries the item of a tracked collection that an item event is about.
    /// </summary>
    public class SelectEventArgs : EventArgs
    {
        private StorageItem item;

        public SelectEventArgs(StorageItem item)
        {
            this.item = item;
        }

        public StorageItem Item
        {
            get { return item; }
        }
    }
}
