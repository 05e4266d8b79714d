/*
 * A record collection with item changing and item changed subscriptions, each with add and remove
 * methods; both take ClickHandler, so one method can be subscribed to either side of a change.
 */
using System.Collections;

namespace App.Contexts
{
    public interface ICacheStore : Commands.IRecordCollection, ICollection, IEnumerable
    {
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemChangingHandler(Commands.ClickHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemChangingHandler(Commands.ClickHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemChangedHandler(Commands.ClickHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemChangedHandler(Commands.ClickHandler p0);
    }
}
