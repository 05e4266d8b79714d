using System.Collections;
using App.TreeNodes;

namespace App.Events
{
    /// <summary>
    /// Builds the event data of a batch change of pairs.
    /// </summary>
    public static class PairListEventArgsFactory
    {
        public static DragEventArgs Create(ICollection items)
        {
            return new DragEventArgs(items);
        }
    }
}
