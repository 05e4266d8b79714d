/*
 * A cursor collection of range sources with lookup of an index, insertion, removal by position and
 * clearing.
 */
using System.Collections;

namespace Adapters
{
    public interface IReportHandler : App.Contexts.ICursor, App.Events.IRecordIndex, ICollection, IEnumerable
    {
        int IndexOf(App.Contexts.IRangeSource p0);

        void Insert(App.Contexts.IRangeSource p0);

        void RemoveFrom(int p0);

        void Clear();
    }
}
