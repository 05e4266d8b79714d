/*
 * Declares storage-side contracts in Nodes. A storage record extends IStorageProvider with a
 * Partition descriptor, a binding-source payload and save/delete notifications. A listener extends
 * IRecordList with value, store, purge, item and record notifications. Two indexed collections map
 * providers or records to tree or storage items. Each notification is registered through an Add
 * method and withdrawn through the matching Remove method, and the delegate type fixes which args
 * object subscribers receive.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text;

namespace Nodes
{
    public interface IStorageRecord : global::Core.IStorageProvider
    {
        global::Core.Partition Descriptor();

        global::Wrappers.IBindingSource Data();

        /// <summary>
        /// Saved and Deleted use the plain EventHandler, so subscribers get no record-specific
        /// args, and any detail has to come from the sender or other state.
        /// </summary>
        void AddSaved(global::System.EventHandler handler);

        void RemoveSaved(global::System.EventHandler handler);

        void AddDeleted(global::System.EventHandler handler);

        void RemoveDeleted(global::System.EventHandler handler);
    }

    /// <summary>
    /// Because it extends IRecordList, an implementation also provides Exists and GetItem by
    /// VersionedName alongside these subscriptions.
    /// </summary>
    public interface IStorageListener : global::Core.IRecordList, global::System.Collections.ICollection, global::System.Collections.IEnumerable
    {
        void AddValueChanged(global::Core.ValueChangedHandler handler);

        void RemoveValueChanged(global::Core.ValueChangedHandler handler);

        /// <summary>
        /// Stored and Purged share Core.ValueHandler, and ItemAdded and ItemRemoved share
        /// ItemAddedHandler. One handler method can therefore be registered for both events of a
        /// pair, but it cannot tell them apart from the delegate type alone.
        /// </summary>
        void AddStored(global::Core.ValueHandler handler);

        void AddPurged(global::Core.ValueHandler handler);

        void RemoveStored(global::Core.ValueHandler handler);

        void RemovePurged(global::Core.ValueHandler handler);

        void AddItemAdded(global::Core.ItemAddedHandler handler);

        void AddItemRemoved(global::Core.ItemAddedHandler handler);

        void RemoveItemAdded(global::Core.ItemAddedHandler handler);

        void RemoveItemRemoved(global::Core.ItemAddedHandler handler);

        void AddRecordRemoved(global::Core.RecordRemovedHandler handler);

        void RemoveRecordRemoved(global::Core.RecordRemovedHandler handler);

        void AddRecordCleared(global::Core.RecordRemovedHandler handler);

        void RemoveRecordCleared(global::Core.RecordRemovedHandler handler);
    }

    [global::System.Reflection.DefaultMember("Item")]
    public interface IStorageIndexer : global::App.TreeNodes.IChangeNotifier, System.Collections.ICollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// GetEntry maps a provider to its TreeItem, and HasEntry tests membership; the type also
        /// inherits the IChangeNotifier contract.
        /// </summary>
        global::App.TreeNodes.TreeItem GetEntry(global::Core.IStorageProvider provider);

        bool HasEntry(global::Core.IStorageProvider provider);

        void AddEntryHandler(global::App.TreeNodes.ItemAddedHandler handler);

        void RemoveEntryHandler(global::App.TreeNodes.ItemAddedHandler handler);

        void AddEntryChanged(global::App.TreeNodes.ItemAddedHandler handler);

        void RemoveEntryChanged(global::App.TreeNodes.ItemAddedHandler handler);

        void AddEntryDeleted(global::App.TreeNodes.ItemAddedHandler handler);

        void RemoveEntryDeleted(global::App.TreeNodes.ItemAddedHandler handler);

        void AddEntryMoved(global::App.TreeNodes.ItemAddedHandler handler);

        void RemoveEntryMoved(global::App.TreeNodes.ItemAddedHandler handler);

        /// <summary>
        /// Renamed, copied, locked and unlocked subscriptions take ResizeHandler, while the other
        /// entry notifications take App.TreeNodes.ItemAddedHandler, a different type from
        /// Core.ItemAddedHandler despite the shared name.
        /// </summary>
        void AddEntryRenamed(global::App.TreeNodes.ResizeHandler handler);

        void RemoveEntryRenamed(global::App.TreeNodes.ResizeHandler handler);

        void AddEntryCopied(global::App.TreeNodes.ResizeHandler handler);

        void RemoveEntryCopied(global::App.TreeNodes.ResizeHandler handler);

        void AddEntryLocked(global::App.TreeNodes.ResizeHandler handler);

        void RemoveEntryLocked(global::App.TreeNodes.ResizeHandler handler);

        void AddEntryUnlocked(global::App.TreeNodes.ResizeHandler handler);

        void RemoveEntryUnlocked(global::App.TreeNodes.ResizeHandler handler);

        void AddEntryPinned(global::App.TreeNodes.ItemAddedHandler handler);

        void RemoveEntryPinned(global::App.TreeNodes.ItemAddedHandler handler);

        void AddEntryTagged(global::App.TreeNodes.ItemAddedHandler handler);

        void RemoveEntryTagged(global::App.TreeNodes.ItemAddedHandler handler);
    }

    [global::System.Reflection.DefaultMember("Item")]
    public interface IStorageCollection : global::App.TreeNodes.ISelectionSource, System.Collections.ICollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// Maps an IStorageRecord to a StorageItem, with ContainsItem as the membership test; the
        /// change, store, purge, move and rename subscriptions all take SelectHandler.
        /// </summary>
        global::App.Contexts.StorageItem GetItem(IStorageRecord record);

        bool ContainsItem(IStorageRecord record);

        void AddItemChanged(global::App.TreeNodes.SelectHandler handler);

        void RemoveItemChanged(global::App.TreeNodes.SelectHandler handler);

        void AddItemStored(global::App.TreeNodes.SelectHandler handler);

        void RemoveItemStored(global::App.TreeNodes.SelectHandler handler);

        void AddItemPurged(global::App.TreeNodes.SelectHandler handler);

        void RemoveItemPurged(global::App.TreeNodes.SelectHandler handler);

        void AddItemMoved(global::App.TreeNodes.SelectHandler handler);

        void RemoveItemMoved(global::App.TreeNodes.SelectHandler handler);

        void AddItemRenamed(global::App.TreeNodes.SelectHandler handler);

        void RemoveItemRenamed(global::App.TreeNodes.SelectHandler handler);
    }
}
