/*
 * An indexed record collection whose own members let handlers subscribe to and leave range moved
 * notifications through RecordItemHandler.
 */
using System.Collections;

namespace App.Contexts
{
    public interface ICursor : App.Events.IRecordIndex, ICollection, IEnumerable
    {
        [System.Runtime.CompilerServices.SpecialName]
        void AddRangeMovedHandler(App.Events.RecordItemHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveRangeMovedHandler(App.Events.RecordItemHandler p0);
    }
}
