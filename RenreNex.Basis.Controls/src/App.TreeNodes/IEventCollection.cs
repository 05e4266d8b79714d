/*
 * A collection that finds an item node for a storage provider and offers a long set of change
 * subscriptions, each as an Add and Remove method pair taking the handler to attach or detach.
 * Subscriptions named for a single Item take ItemChangedHandler, whose arguments are
 * NodeEventArgs; those named for plural Items take App.Events.RecordHandler. Most names come in
 * -ing and -ed pairs, covering adds, removes, changes, moves, sets, replacements, flushes and
 * clears, with swapping and setting on single items as well.
 */
namespace App.TreeNodes
{
    /// <summary>
    /// DefaultMember names Item as the default member, the name that languages such as C# use for
    /// indexer access.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public interface IEventCollection : System.Collections.ICollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// FindItem looks up the ItemNode that belongs to the given storage provider; it takes the
        /// provider, not a position.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        ItemNode FindItem(global::Core.IStorageProvider p0);

        /// <summary>
        /// ItemAdding and ItemAdded take ItemChangedHandler, so one handler body can be subscribed
        /// to both and receives NodeEventArgs from each.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemAdding(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemAdding(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemAdded(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemAdded(ItemChangedHandler p0);

        /// <summary>
        /// ItemRemoving and ItemRemoved follow the same single-item pattern for removals, again
        /// with ItemChangedHandler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemRemoving(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemRemoving(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemRemoved(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemRemoved(ItemChangedHandler p0);

        /// <summary>
        /// From here the plural Items subscriptions take App.Events.RecordHandler, so a method
        /// written for ItemChangedHandler does not fit them without a wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsAdding(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsAdding(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsAdded(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsAdded(App.Events.RecordHandler p0);

        /// <summary>
        /// ItemsRemoving and ItemsRemoved are the plural counterparts of the single removal
        /// subscriptions above.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsRemoving(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsRemoving(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsRemoved(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsRemoved(App.Events.RecordHandler p0);

        /// <summary>
        /// ItemChanging and ItemChanged return to ItemChangedHandler; the delegate type, not the
        /// place in this list, decides which handlers fit.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemChanging(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemChanging(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemChanged(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemChanged(ItemChangedHandler p0);

        /// <summary>
        /// ItemMoving and ItemMoved are single-item; ItemsMoving and ItemsMoved further down are
        /// their plural RecordHandler forms.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemMoving(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemMoving(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemMoved(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemMoved(ItemChangedHandler p0);

        /// <summary>
        /// ItemsSetting and ItemsSet, like ItemsReplacing and ItemsReplaced below, are plural
        /// subscriptions taking RecordHandler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsSetting(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsSetting(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsSet(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsSet(App.Events.RecordHandler p0);

        /// <summary>
        /// ItemsReplacing and ItemsReplaced have single-item counterparts, ItemReplacing and
        /// ItemReplaced, further down.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsReplacing(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsReplacing(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsReplaced(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsReplaced(App.Events.RecordHandler p0);

        /// <summary>
        /// ItemSwapping through ItemReplaced are single-item subscriptions again, all taking
        /// ItemChangedHandler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemSwapping(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemSwapping(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemSet(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemSet(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemReplacing(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemReplacing(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemReplaced(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemReplaced(ItemChangedHandler p0);

        /// <summary>
        /// ItemsChanging through ItemsMoved take RecordHandler; ItemsChanging and ItemsChanged are
        /// the plural forms of ItemChanging and ItemChanged.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsChanging(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsChanging(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsChanged(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsChanged(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsMoving(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsMoving(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsMoved(App.Events.RecordHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsMoved(App.Events.RecordHandler p0);

        /// <summary>
        /// The remaining subscriptions, flushing, flushed, clearing, cleared and setting, are all
        /// single-item and take ItemChangedHandler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemFlushing(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemFlushing(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemFlushed(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemFlushed(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemClearing(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemClearing(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemCleared(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemCleared(ItemChangedHandler p0);

        /// <summary>
        /// ItemSetting pairs by name with ItemSet above; a handler that wants both must be added
        /// through each method.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemSetting(ItemChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemSetting(ItemChangedHandler p0);
    }
}
