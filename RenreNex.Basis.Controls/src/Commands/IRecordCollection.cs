/*
 * Holds elements bound to storage records. Lookup goes by record through Item and GetBindingItem,
 * and membership can be tested from either side of the binding. Adding and removing each raise a
 * before and an after event, in a single-item form and a batch form. Handlers for these events are
 * attached and detached through Add/Remove method pairs.
 */
using System.Collections;

namespace Commands
{
    /// <summary>
    /// Indexed by a storage record through the DefaultMember Item.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public interface IRecordCollection : ICollection, IEnumerable
    {
        /// <summary>
        /// ContainsEntity checks by storage record, ContainsBindingItem by the bound element.
        /// </summary>
        bool ContainsEntity(global::Nodes.IStorageRecord p0);

        /// <summary>
        /// Use this when only the bound element is at hand; ContainsEntity needs the storage
        /// record.
        /// </summary>
        bool ContainsBindingItem(App.Contexts.Element p0);

        /// <summary>
        /// Returns the element bound to a storage record.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        App.Contexts.Element GetBindingItem(global::Nodes.IStorageRecord p0);

        /// <summary>
        /// Single-item events use ClickHandler with ItemEventArgs.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemAddingHandler(ClickHandler p0);

        /// <summary>
        /// Each Remove...Handler pairs with the Add...Handler just above it and takes the same
        /// delegate type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemAddingHandler(ClickHandler p0);

        /// <summary>
        /// ItemAdded is the after counterpart of ItemAdding, and both take ClickHandler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemAddedHandler(ClickHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemAddedHandler(ClickHandler p0);

        /// <summary>
        /// Batch events use CloseHandler with ItemsEventArgs.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsAddingHandler(CloseHandler p0);

        /// <summary>
        /// Pairs with AddItemsAddingHandler above and takes the same CloseHandler type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsAddingHandler(CloseHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsAddedHandler(CloseHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsAddedHandler(CloseHandler p0);

        /// <summary>
        /// Removal mirrors addition: the single-item Removing/Removed events take ClickHandler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemRemovingHandler(ClickHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemRemovingHandler(ClickHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemRemovedHandler(ClickHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemRemovedHandler(ClickHandler p0);

        /// <summary>
        /// Batch removal takes CloseHandler, like batch addition.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsRemovingHandler(CloseHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsRemovingHandler(CloseHandler p0);

        /// <summary>
        /// ItemsRemoved is the after counterpart of ItemsRemoving.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsRemovedHandler(CloseHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsRemovedHandler(CloseHandler p0);
    }
}
