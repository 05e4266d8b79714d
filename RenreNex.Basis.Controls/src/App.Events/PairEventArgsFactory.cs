using App.TreeNodes;

namespace App.Events
{
    /// <summary>
    /// Builds the event data of a pair change.
    /// </summary>
    public static class PairEventArgsFactory
    {
        public static SelectionChangedEventArgs Create(TreeItem item)
        {
            return new SelectionChangedEventArgs(item);
        }
    }
}
