/*
 * An object with a readable and settable title and three subscriptions, each with add and remove
 * methods: status, through StatusHandler, and item added and item removed, which share
 * ItemEventHandler so one method can serve both.
 */
namespace App.Adapters
{
    public interface ITitled
    {
        [System.Runtime.CompilerServices.SpecialName]
        string GetTitle();

        [System.Runtime.CompilerServices.SpecialName]
        void SetTitle(string p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddStatusHandler(StatusHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveStatusHandler(StatusHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemAddedHandler(ItemEventHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemAddedHandler(ItemEventHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemRemovedHandler(ItemEventHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemRemovedHandler(ItemEventHandler p0);
    }
}
