/*
 * Declares a collection of record notifiers with sorted insertion, removal by item or by index,
 * and clearing.
 */
using System.Collections;

namespace Adapters
{
    public interface IBatchHandler : App.Contexts.IBatchSource, App.Events.IRecordIndex, ICollection, IEnumerable
    {
        int InsertSorted(App.Events.IRecordNotifier p0);

        void RemoveItem(App.Events.IRecordNotifier p0);

        void RemoveAt(int p0);

        void Clear();
    }
}
