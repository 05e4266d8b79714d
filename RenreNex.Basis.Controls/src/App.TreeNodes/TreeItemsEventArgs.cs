using System;
using System.Collections;

namespace App.TreeNodes
{
    /// <summary>
    /// Carries the link entries a batch change of a model element's links is about.
    /// </summary>
    public class TreeItemsEventArgs : EventArgs
    {
        private ICollection items;

        public TreeItemsEventArgs(ICollection items)
        {
            this.items = items;
        }

        public ICollection Items
        {
            get { return items; }
        }
    }
}
