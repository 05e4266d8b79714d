using System;
using System.Collections;

namespace App.TreeNodes
{
    /// <summary>
    /// Carries the link entries a batch change of the pairs of a model adapter is about.
    /// </summary>
    public class DragEventArgs : EventArgs
    {
        private ICollection items;

        public DragEventArgs(ICollection items)
        {
            this.items = items;
        }

        public ICollection Items
        {
            get { return items; }
        }
    }
}
