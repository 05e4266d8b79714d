using System;

namespace App.TreeNodes
{
    /// <summary>
    /// Carries the link entry a change of a pair of a model adapter is about.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        private TreeItem item;

        public SelectionChangedEventArgs(TreeItem item)
        {
            this.item = item;
        }

        public TreeItem Item
        {
            get { return item; }
        }
    }
}
