using System;

namespace App.Core2
{
    /// <summary>
    /// Carries the link entry a change of a model element's links is about.
    /// </summary>
    public class TreeItemEventArgs : EventArgs
    {
        private TreeItem item;

        public TreeItemEventArgs(TreeItem item)
        {
            this.item = item;
        }

        public TreeItem Item
        {
            get { return item; }
        }
    }
}
