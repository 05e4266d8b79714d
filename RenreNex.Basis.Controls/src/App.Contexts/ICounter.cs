/*
 * An ordered list of record notifiers: Add returns an int, Insert, RemoveAt and Move work by
 * position, Remove works by item, and list changed subscriptions take RecordEventHandler.
 */
using System.Collections;

namespace App.Contexts
{
    public interface ICounter : App.Events.IRecordIndex, ICollection, IEnumerable
    {
        int Add(App.Events.IRecordNotifier p0);

        void Insert(int p0, App.Events.IRecordNotifier p1);

        void Move(int p0, int p1);

        void Remove(App.Events.IRecordNotifier p0);

        void RemoveAt(int p0);

        void Clear();

        [System.Runtime.CompilerServices.SpecialName]
        void AddListChangedHandler(App.Events.RecordEventHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveListChangedHandler(App.Events.RecordEventHandler p0);
    }
}
