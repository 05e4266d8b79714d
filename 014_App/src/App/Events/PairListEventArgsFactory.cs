using System.Collections;
using App.Core2;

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
