/*
 * An observable record list whose Add overloads return a record for a run state, each longer
 * overload adding one argument in turn: a priority, two comparable values and then an object;
 * Remove and Clear drop records.
 */
using System;
using System.Collections;

namespace App.Adapters
{
    public interface IRecordSet : App.Core.IObservableList, ICollection, IEnumerable
    {
        App.Core.IRecord Add(App.Core.RunState p0);

        App.Core.IRecord Add(App.Core.RunState p0, App.Core.Priority p1);

        App.Core.IRecord Add(App.Core.RunState p0, App.Core.Priority p1, IComparable p2);

        App.Core.IRecord Add(App.Core.RunState p0, App.Core.Priority p1, IComparable p2, IComparable p3);

        App.Core.IRecord Add(App.Core.RunState p0, App.Core.Priority p1, IComparable p2, IComparable p3, object p4);

        void Remove(App.Core.IRecord p0);

        void Clear();
    }
}
