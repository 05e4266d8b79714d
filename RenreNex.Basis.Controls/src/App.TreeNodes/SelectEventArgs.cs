using System;
using App.Contexts;

namespace App.TreeNodes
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
