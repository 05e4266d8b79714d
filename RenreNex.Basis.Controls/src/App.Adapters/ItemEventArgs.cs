/*
 * Event data holding a single Permissions value, set in the constructor and exposed read-only.
 */
using System;

namespace App.Adapters
{
    public class ItemEventArgs : EventArgs
    {
        private Permissions item;

        public Permissions Item =>
            item;

        public ItemEventArgs(Permissions item)
        {
            this.item = item;
        }
    }
}
