/*
 * Keeps StorageItem objects in a hash table keyed by each item's record and moves them through a
 * fixed activation and deactivation sequence. Activating one item or a batch runs Suspend, store
 * insertion with a before-event, item initialization, freezing, the item's own raise, then an
 * after-event and Resume; deactivation runs the mirror order. The protected virtual hooks forward
 * to the nested TrackedItemStore, which owns the table and one delegate field per event. Handlers
 * are attached and detached with lock-free compare-and-swap loops. Derived classes supply
 * ResolveItem, and the internal Core wrappers let other classes in the assembly reach the
 * protected members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Threading;
using App.TreeNodes;
using Nodes;
using Wrappers;

namespace App.Contexts
{
    // Represents a basic collection that keeps its items in an inner store.
    public abstract class TrackedCollectionBase : CacheBase
    {
        // The binding source.
        protected readonly IBindingSource owner;

        // The inner store of items.
        private readonly TrackedItemStore store;

        // Resolve the item by its record.
        protected abstract StorageItem ResolveItem(IStorageRecord record);

        // Create the collection.
        protected TrackedCollectionBase(IBindingSource owner) : base(owner)
        {
            // The base constructor has already run with the same owner before this field is set.
            this.owner = owner;
            // CreateStore is virtual and is called from the constructor, so an override runs
            // before the derived class's constructor body and must not rely on fields that body
            // sets.
            store = CreateStore();
        }

        // Create the inner store.
        protected virtual TrackedItemStore CreateStore() => new TrackedItemStore(this);

        // Return the binding source.
        public IBindingSource GetOwner() => owner;

        // Return itself.
        public override TrackedCollectionBase Parent() => this;

        // Return the inner store.
        public IStorageCollection GetStore() => store;

        // Activate the collection.
        public void Activate()
        {
            // The guard makes Activate do nothing on a second call while the collection is still
            // frozen.
            if (!IsFrozen)
            {
                // Initialization runs before the frozen flag is set, so OnInitialize still sees
                // the collection as unfrozen.
                OnInitialize();
                base.SetFrozen(true);
                // Only after the state has changed are listeners told the collection opened.
                RaiseOpened();
            }
        }

        // Deactivate the collection.
        public void Deactivate()
        {
            // This is the mirror of Activate. Calling it on an unfrozen collection has no effect,
            // so Activate and Deactivate can alternate safely any number of times.
            if (IsFrozen)
            {
                OnFinalize();
                base.SetFrozen(false);
                // This runs after the frozen flag is cleared, so listeners see the collection
                // already deactivated.
                RaiseOpenedInternal();
            }
        }

        // Notify that the item is being added.
        protected virtual void AddItem(StorageItem item)
        {
            // This raises the adding event, inserts the item under its record and marks it
            // initializing, all inside the store. An override that skips the base call leaves the
            // item out of the table.
            store.StoreItem(item);
        }

        // Notify that the item has been added.
        protected virtual void OnItemAdded(StorageItem item)
        {
            // The store only raises its added event here; the table is not touched.
            store.NotifyItemAdded(item);
        }

        // Notify that the item is being removed.
        protected virtual void OnItemRemoving(StorageItem item)
        {
            // The removing event fires while the item is still in the table.
            store.NotifyItemRemoving(item);
        }

        // Notify that the item has been removed.
        protected virtual void RemoveItem(StorageItem item)
        {
            // This removes the item from the table, clears its initializing mark and then raises
            // the removed event. An override must call the base or the item stays in the table.
            store.RemoveItem(item);
        }

        // Notify that the collection of items is being added.
        protected virtual void AddItems(ICollection items)
        {
            // The store raises one collection-adding event for the whole batch before inserting
            // each item.
            store.StoreItems(items);
        }

        // Notify that the collection of items has been added.
        protected virtual void OnCollectionAdded(ICollection items)
        {
            // This is one event for the whole batch, not one per item.
            store.NotifyCollectionAdded(items);
        }

        // Notify that the collection of items is being removed.
        protected virtual void OnCollectionRemoving(ICollection items)
        {
            // The batch is still in the table when this event fires.
            store.NotifyCollectionRemoving(items);
        }

        // Notify that the collection of items has been removed.
        protected virtual void RemoveItems(ICollection items)
        {
            // Every item is removed first, and then a single removed event is raised for the
            // batch.
            store.RemoveItems(items);
        }

        // Notify that the item is being enabled.
        protected virtual void OnItemEnabling(StorageItem item)
        {
            // The enabling, enabled, disabling, disabled, pinning and pinned hooks only raise
            // store events; none of them changes the table.
            store.NotifyItemEnabling(item);
        }

        // Notify that the item has been enabled.
        protected virtual void OnItemEnabled(StorageItem item)
        {
            store.NotifyItemEnabled(item);
        }

        // Notify that the item is being disabled.
        protected virtual void OnItemDisabling(StorageItem item)
        {
            store.NotifyItemDisabling(item);
        }

        // Notify that the item has been disabled.
        protected virtual void OnItemDisabled(StorageItem item)
        {
            store.NotifyItemDisabled(item);
        }

        // Notify that the item is being pinned.
        protected virtual void OnItemPinning(StorageItem item)
        {
            // This hook only raises the store's pinning event and leaves the table unchanged.
            store.NotifyItemPinning(item);
        }

        // Notify that the item has been pinned.
        protected virtual void OnItemPinned(StorageItem item)
        {
            store.NotifyItemPinned(item);
        }

        // Return the stored item by its record.
        protected StorageItem FindItem(IStorageRecord record)
        {
            // Hashtable returns null for a record that has no entry, so a missing item comes back
            // as null rather than an exception.
            return store.GetItem(record);
        }

        // Return the collection of resolved items.
        protected ICollection RemoveEntries(ICollection records)
        {
            // The list is presized to the record count, and the result keeps the same order as the
            // input enumeration.
            IList list = new ArrayList(records.Count);
            // Every element must be an IStorageRecord, otherwise the foreach cast throws
            // InvalidCastException.
            foreach (IStorageRecord record in records)
            {
                // Each record goes through the abstract ResolveItem, so the derived class decides
                // whether a new or an existing item is returned. The store is not consulted.
                list.Add(ResolveItem(record));
            }
            return list;
        }

        // Return the collection of stored items.
        protected ICollection DetachEntries(ICollection records)
        {
            // This differs from RemoveEntries: records are looked up in the existing table, not
            // resolved.
            IList list = new ArrayList(records.Count);
            foreach (IStorageRecord record in records)
            {
                // A record with no stored item adds null, so the output count always equals the
                // input count. For three records where only two are stored, the result holds two
                // items and one null.
                list.Add(store.GetItem(record));
            }
            return list;
        }

        // Activate the item.
        protected void ActivateItem(StorageItem item)
        {
            // Suspend and Resume bracket the whole sequence, so every step runs between them.
            Suspend();
            // Insertion comes first, so the item is already findable by its record while it
            // initializes.
            AddItem(item);
            // The order is initialize, then freeze, then raise; each step sees the item in the
            // state the previous step left.
            item.InitializeInternal();
            item.SetFrozen(true);
            item.RaiseCleared();
            // The added event fires last, after the item is fully initialized and frozen.
            OnItemAdded(item);
            Resume();
        }

        // Deactivate the item.
        protected void DeactivateItem(StorageItem item)
        {
            // Deactivation is the reverse of ActivateItem: listeners hear of the removal first,
            // and the item leaves the table last.
            Suspend();
            // This runs while the item is still stored and frozen.
            OnItemRemoving(item);
            item.FinalizeInternal();
            item.SetFrozen(false);
            item.RaiseClearedInternal();
            // The item is removed only after finalization and unfreezing, so a lookup by record
            // still finds it during those steps.
            RemoveItem(item);
            Resume();
        }

        // Activate the collection of items.
        protected void ReleaseEntries(ICollection items)
        {
            // This is the batch form of ActivateItem, with a single collection event on each side
            // instead of per-item events.
            Suspend();
            AddItems(items);
            // Three separate passes ensure every item is initialized before any is frozen, and all
            // are frozen before any raises. For items A and B the order is A.Init, B.Init,
            // A.Freeze, B.Freeze, A.Raise, B.Raise.
            foreach (StorageItem item in items)
            {
                item.InitializeInternal();
            }
            foreach (StorageItem item in items)
            {
                item.SetFrozen(true);
            }
            foreach (StorageItem item in items)
            {
                item.RaiseCleared();
            }
            // One added event covers the whole batch after all items finished their three passes.
            OnCollectionAdded(items);
            Resume();
        }

        // Deactivate the collection of items.
        protected void DeactivateItems(ICollection items)
        {
            // This is the batch mirror of ReleaseEntries. Every element must be a StorageItem or
            // the foreach casts throw.
            Suspend();
            OnCollectionRemoving(items);
            // As in activation, each stage completes for all items before the next stage starts on
            // any of them.
            foreach (StorageItem item in items)
            {
                item.FinalizeInternal();
            }
            foreach (StorageItem item in items)
            {
                item.SetFrozen(false);
            }
            foreach (StorageItem item in items)
            {
                item.RaiseClearedInternal();
            }
            // Items leave the table only after every one has been finalized, unfrozen and raised.
            RemoveItems(items);
            Resume();
        }

        // For internal use.
        internal StorageItem ResolveItemCore(IStorageRecord record)
        {
            // The internal Core wrappers expose protected members to other classes in the
            // assembly. They call the virtual members, so derived overrides still apply.
            return ResolveItem(record);
        }

        // For internal use.
        internal StorageItem FindItemCore(IStorageRecord record)
        {
            return FindItem(record);
        }

        // For internal use.
        internal ICollection ResolveItemsCore(ICollection records)
        {
            // This goes through the resolving path, not the table lookup.
            return RemoveEntries(records);
        }

        // For internal use.
        internal ICollection LookupItemsCore(ICollection records)
        {
            // This goes through the table lookup, so unknown records yield nulls.
            return DetachEntries(records);
        }

        // For internal use.
        internal void ActivateItemCore(StorageItem item)
        {
            // This runs the full bracketed single-item sequence, including Suspend and Resume.
            ActivateItem(item);
        }

        // For internal use.
        internal void ActivateItemsCore(ICollection items)
        {
            ReleaseEntries(items);
        }

        // For internal use.
        internal void DeactivateItemCore(StorageItem item)
        {
            DeactivateItem(item);
        }

        // For internal use.
        internal void DeactivateItemsCore(ICollection items)
        {
            DeactivateItems(items);
        }

        // For internal use.
        internal void AddItemCore(StorageItem item)
        {
            // This reaches only the insertion step, without initialization, freezing or Suspend
            // and Resume.
            AddItem(item);
        }

        // For internal use.
        internal void OnItemAddedCore(StorageItem item)
        {
            OnItemAdded(item);
        }

        // For internal use.
        internal void OnItemRemovingCore(StorageItem item)
        {
            OnItemRemoving(item);
        }

        // For internal use.
        internal void RemoveItemCore(StorageItem item)
        {
            RemoveItem(item);
        }

        // For internal use.
        internal void AddItemsCore(ICollection items)
        {
            // This is the batch insertion only; no items are initialized or frozen by this path.
            AddItems(items);
        }

        // For internal use.
        internal void OnCollectionAddedCore(ICollection items)
        {
            OnCollectionAdded(items);
        }

        // For internal use.
        internal void OnCollectionRemovingCore(ICollection items)
        {
            OnCollectionRemoving(items);
        }

        // For internal use.
        internal void RemoveItemsCore(ICollection items)
        {
            RemoveItems(items);
        }

        // For internal use.
        internal void OnItemEnablingCore(StorageItem item)
        {
            OnItemEnabling(item);
        }

        // For internal use.
        internal void OnItemEnabledCore(StorageItem item)
        {
            OnItemEnabled(item);
        }

        // For internal use.
        internal void OnItemDisablingCore(StorageItem item)
        {
            OnItemDisabling(item);
        }

        // For internal use.
        internal void OnItemDisabledCore(StorageItem item)
        {
            OnItemDisabled(item);
        }

        // For internal use.
        internal void OnItemPinningCore(StorageItem item)
        {
            OnItemPinning(item);
        }

        // Represents the inner store of items.
        protected class TrackedItemStore : IStorageCollection, ISelectionSource, ICollection, IEnumerable
        {
            // The owning collection.
            private TrackedCollectionBase parent;

            // The items by their records.
            private IDictionary items;

            // The handlers.
            private SelectHandler onSelected;
            /// <summary>
            /// The item-level select handlers pair with raisers: onSelected is invoked by
            /// RaiseItemAdding, onHovered by RaiseItemAdded, onFocused by RaiseItemRemoving and
            /// onPressed by RaiseItemRemoved.
            /// </summary>
            private SelectHandler onHovered;
            private SelectHandler onFocused;
            private SelectHandler onPressed;
            /// <summary>
            /// The collection-level handlers take HoverEventArgs: onReleased is invoked by
            /// RaiseCollectionAdding, onDragged by RaiseCollectionAdded, onDropped by
            /// RaiseCollectionRemoving and onCancelled by RaiseCollectionRemoved.
            /// </summary>
            private HoverHandler onReleased;
            private HoverHandler onDragged;
            private HoverHandler onDropped;
            private HoverHandler onCancelled;
            /// <summary>
            /// These pair as follows: itemChanged is invoked by RaiseItemEnabling, itemStored by
            /// RaiseItemEnabled, itemPurged by RaiseItemDisabling, itemMoved by RaiseItemDisabled,
            /// itemRenamed by RaiseItemPinning and itemPinned by RaiseItemPinned.
            /// </summary>
            private SelectHandler itemChanged;
            private SelectHandler itemStored;
            private SelectHandler itemPurged;
            private SelectHandler itemMoved;
            private SelectHandler itemRenamed;
            private SelectHandler itemPinned;

            // Create the inner store.
            public TrackedItemStore(TrackedCollectionBase parent)
            {
                // The parent serves as the lock object returned by SyncRoot.
                this.parent = parent;
                // The table maps each item's record to the item; a record can appear at most once,
                // because Hashtable.Add rejects duplicates.
                items = new Hashtable();
            }

            /// <summary>
            /// The store reports itself as not synchronized, so callers that need thread safety
            /// must lock SyncRoot.
            /// </summary>
            public bool IsSynchronized
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Locking SyncRoot locks the owning collection object, which is shared with anything
            /// else that locks the parent.
            /// </summary>
            public object SyncRoot
            {
                get
                {
                    return parent;
                }
            }

            /// <summary>
            /// This is the number of distinct records currently stored.
            /// </summary>
            public int Count
            {
                get
                {
                    return items.Count;
                }
            }

            /// <summary>
            /// Only the items (the table values) are copied, not the records, in the table's hash
            /// order rather than insertion order.
            /// </summary>
            public void CopyTo(Array array, int index)
            {
                items.Values.CopyTo(array, index);
            }

            /// <summary>
            /// This enumerates the items, not the records. Hashtable enumerators throw
            /// InvalidOperationException if the table changes during enumeration, for example
            /// through StoreItem.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return items.Values.GetEnumerator();
            }

            // Return the item by its record.
            public StorageItem GetItem(IStorageRecord record)
            {
                // An unknown record gives null. A null record makes the Hashtable indexer throw
                // ArgumentNullException.
                return (StorageItem)items[record];
            }

            // Test whether there is an item with such a record.
            public bool ContainsItem(IStorageRecord record)
            {
                // This tests only the key; it is true even if a different item instance is stored
                // under that record.
                return items.Contains(record);
            }

            // Test whether the store holds this item.
            public bool Contains(StorageItem item)
            {
                // The comparison is by reference, so it is true only when this exact instance is
                // stored under its record. Null is rejected before GetRecord is called.
                return item != null && items[item.GetRecord()] == item;
            }

            /// <summary>
            /// Every Attach, Detach, Add and Remove method below uses this same compare-and-swap
            /// loop on its own field.
            /// </summary>
            public void AttachOnSelected(SelectHandler handler)
            {
                // The field is read once, and the loop then retries against the latest value it
                // observes.
                SelectHandler current = onSelected;
                SelectHandler original;
                do
                {
                    original = current;
                    // Delegate.Combine with a null original returns the handler itself, so the
                    // first attach needs no special case.
                    SelectHandler combined = (SelectHandler)Delegate.Combine(original, handler);
                    // CompareExchange stores the combined delegate only if the field still holds
                    // original, and it returns the field's actual value. If another thread changed
                    // the field in between, current differs from original and the loop recombines
                    // against the new value.
                    current = Interlocked.CompareExchange(ref onSelected, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            /// <summary>
            /// Delegate.Remove removes the last matching occurrence. If the handler was never
            /// attached, it returns the original unchanged, so the swap succeeds without any
            /// effect.
            /// </summary>
            public void DetachOnSelected(SelectHandler handler)
            {
                SelectHandler current = onSelected;
                SelectHandler original;
                do
                {
                    original = current;
                    // Removing the only handler yields null, which leaves the field empty again.
                    SelectHandler combined = (SelectHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref onSelected, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AttachOnHovered(SelectHandler handler)
            {
                SelectHandler current = onHovered;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref onHovered, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void DetachOnHovered(SelectHandler handler)
            {
                SelectHandler current = onHovered;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref onHovered, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AttachOnFocused(SelectHandler handler)
            {
                SelectHandler current = onFocused;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref onFocused, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void DetachOnFocused(SelectHandler handler)
            {
                SelectHandler current = onFocused;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref onFocused, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AttachOnPressed(SelectHandler handler)
            {
                SelectHandler current = onPressed;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref onPressed, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void DetachOnPressed(SelectHandler handler)
            {
                SelectHandler current = onPressed;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref onPressed, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AttachOnReleased(HoverHandler handler)
            {
                HoverHandler current = onReleased;
                HoverHandler original;
                do
                {
                    original = current;
                    HoverHandler combined = (HoverHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref onReleased, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void DetachOnReleased(HoverHandler handler)
            {
                HoverHandler current = onReleased;
                HoverHandler original;
                do
                {
                    original = current;
                    HoverHandler combined = (HoverHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref onReleased, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AttachOnDragged(HoverHandler handler)
            {
                HoverHandler current = onDragged;
                HoverHandler original;
                do
                {
                    original = current;
                    HoverHandler combined = (HoverHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref onDragged, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void DetachOnDragged(HoverHandler handler)
            {
                HoverHandler current = onDragged;
                HoverHandler original;
                do
                {
                    original = current;
                    HoverHandler combined = (HoverHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref onDragged, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AttachOnDropped(HoverHandler handler)
            {
                HoverHandler current = onDropped;
                HoverHandler original;
                do
                {
                    original = current;
                    HoverHandler combined = (HoverHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref onDropped, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void DetachOnDropped(HoverHandler handler)
            {
                HoverHandler current = onDropped;
                HoverHandler original;
                do
                {
                    original = current;
                    HoverHandler combined = (HoverHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref onDropped, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AttachOnCancelled(HoverHandler handler)
            {
                HoverHandler current = onCancelled;
                HoverHandler original;
                do
                {
                    original = current;
                    HoverHandler combined = (HoverHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref onCancelled, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void DetachOnCancelled(HoverHandler handler)
            {
                HoverHandler current = onCancelled;
                HoverHandler original;
                do
                {
                    original = current;
                    HoverHandler combined = (HoverHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref onCancelled, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AddItemChanged(SelectHandler handler)
            {
                SelectHandler current = itemChanged;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref itemChanged, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void RemoveItemChanged(SelectHandler handler)
            {
                SelectHandler current = itemChanged;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref itemChanged, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AddItemStored(SelectHandler handler)
            {
                SelectHandler current = itemStored;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref itemStored, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void RemoveItemStored(SelectHandler handler)
            {
                SelectHandler current = itemStored;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref itemStored, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AddItemPurged(SelectHandler handler)
            {
                SelectHandler current = itemPurged;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref itemPurged, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void RemoveItemPurged(SelectHandler handler)
            {
                SelectHandler current = itemPurged;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref itemPurged, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AddItemMoved(SelectHandler handler)
            {
                SelectHandler current = itemMoved;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref itemMoved, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void RemoveItemMoved(SelectHandler handler)
            {
                SelectHandler current = itemMoved;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref itemMoved, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AddItemRenamed(SelectHandler handler)
            {
                SelectHandler current = itemRenamed;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref itemRenamed, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void RemoveItemRenamed(SelectHandler handler)
            {
                SelectHandler current = itemRenamed;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref itemRenamed, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void AddItemPinned(SelectHandler handler)
            {
                SelectHandler current = itemPinned;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Combine(original, handler);
                    current = Interlocked.CompareExchange(ref itemPinned, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            public void RemoveItemPinned(SelectHandler handler)
            {
                SelectHandler current = itemPinned;
                SelectHandler original;
                do
                {
                    original = current;
                    SelectHandler combined = (SelectHandler)Delegate.Remove(original, handler);
                    current = Interlocked.CompareExchange(ref itemPinned, combined, original);
                } while (!ReferenceEquals(current, original));
            }

            // Raise the event.
            protected virtual void RaiseItemAdding(StorageItem item)
            {
                // The field is checked for null and then invoked. The sender is the store, not the
                // owning collection, and a new argument object is built for each raise.
                if (onSelected != null)
                {
                    onSelected(this, new SelectEventArgs(item));
                }
            }

            // Raise the event.
            protected virtual void RaiseItemAdded(StorageItem item)
            {
                if (onHovered != null)
                {
                    onHovered(this, new SelectEventArgs(item));
                }
            }

            // Raise the event.
            protected virtual void RaiseItemRemoving(StorageItem item)
            {
                if (onFocused != null)
                {
                    onFocused(this, new SelectEventArgs(item));
                }
            }

            // Raise the event.
            protected virtual void RaiseItemRemoved(StorageItem item)
            {
                if (onPressed != null)
                {
                    onPressed(this, new SelectEventArgs(item));
                }
            }

            // Raise the event.
            protected virtual void RaiseCollectionAdding(ICollection collection)
            {
                // Collection raisers pass the same collection that was given to the store, wrapped
                // in HoverEventArgs.
                if (onReleased != null)
                {
                    onReleased(this, new HoverEventArgs(collection));
                }
            }

            // Raise the event.
            protected virtual void RaiseCollectionAdded(ICollection collection)
            {
                if (onDragged != null)
                {
                    onDragged(this, new HoverEventArgs(collection));
                }
            }

            // Raise the event.
            protected virtual void RaiseCollectionRemoving(ICollection collection)
            {
                if (onDropped != null)
                {
                    onDropped(this, new HoverEventArgs(collection));
                }
            }

            // Raise the event.
            protected virtual void RaiseCollectionRemoved(ICollection collection)
            {
                if (onCancelled != null)
                {
                    onCancelled(this, new HoverEventArgs(collection));
                }
            }

            // Raise the event.
            protected virtual void RaiseItemEnabling(StorageItem item)
            {
                if (itemChanged != null)
                {
                    itemChanged(this, new SelectEventArgs(item));
                }
            }

            // Raise the event.
            protected virtual void RaiseItemEnabled(StorageItem item)
            {
                if (itemStored != null)
                {
                    itemStored(this, new SelectEventArgs(item));
                }
            }

            // Raise the event.
            protected virtual void RaiseItemDisabling(StorageItem item)
            {
                if (itemPurged != null)
                {
                    itemPurged(this, new SelectEventArgs(item));
                }
            }

            // Raise the event.
            protected virtual void RaiseItemDisabled(StorageItem item)
            {
                if (itemMoved != null)
                {
                    itemMoved(this, new SelectEventArgs(item));
                }
            }

            // Raise the event.
            protected virtual void RaiseItemPinning(StorageItem item)
            {
                if (itemRenamed != null)
                {
                    itemRenamed(this, new SelectEventArgs(item));
                }
            }

            // Raise the event.
            protected virtual void RaiseItemPinned(StorageItem item)
            {
                if (itemPinned != null)
                {
                    itemPinned(this, new SelectEventArgs(item));
                }
            }

            // For internal use.
            internal void StoreItem(StorageItem item)
            {
                // Handlers run before the insert, so they see the table without the item. A
                // duplicate record makes Add throw ArgumentException after they have already run.
                RaiseItemAdding(item);
                items.Add(item.GetRecord(), item);
                // The initializing mark is set only after the item is in the table.
                item.SetInitializing(true);
            }

            // For internal use.
            internal void NotifyItemAdded(StorageItem item)
            {
                RaiseItemAdded(item);
            }

            // For internal use.
            internal void NotifyItemRemoving(StorageItem item)
            {
                RaiseItemRemoving(item);
            }

            // For internal use.
            internal void RemoveItem(StorageItem item)
            {
                // Removing a record that is not present does nothing in Hashtable, but the item's
                // mark is still cleared and the removed event still fires.
                items.Remove(item.GetRecord());
                item.SetInitializing(false);
                // The removed event fires last, when the item is already gone from the table.
                RaiseItemRemoved(item);
            }

            // For internal use.
            internal void StoreItems(ICollection collection)
            {
                // A single adding event precedes all inserts for the batch.
                RaiseCollectionAdding(collection);
                foreach (StorageItem item in collection)
                {
                    // If a duplicate record appears partway through the batch, Add throws and the
                    // items inserted before it stay in the table and stay marked.
                    items.Add(item.GetRecord(), item);
                    item.SetInitializing(true);
                }
            }

            // For internal use.
            internal void NotifyCollectionAdded(ICollection collection)
            {
                RaiseCollectionAdded(collection);
            }

            // For internal use.
            internal void NotifyCollectionRemoving(ICollection collection)
            {
                RaiseCollectionRemoving(collection);
            }

            // For internal use.
            internal void RemoveItems(ICollection collection)
            {
                // Each record is removed and its item unmarked; the removed event waits until the
                // loop ends.
                foreach (StorageItem item in collection)
                {
                    items.Remove(item.GetRecord());
                    item.SetInitializing(false);
                }
                RaiseCollectionRemoved(collection);
            }

            // For internal use.
            internal void NotifyItemEnabling(StorageItem item)
            {
                RaiseItemEnabling(item);
            }

            // For internal use.
            internal void NotifyItemEnabled(StorageItem item)
            {
                RaiseItemEnabled(item);
            }

            // For internal use.
            internal void NotifyItemDisabling(StorageItem item)
            {
                RaiseItemDisabling(item);
            }

            // For internal use.
            internal void NotifyItemDisabled(StorageItem item)
            {
                RaiseItemDisabled(item);
            }

            // For internal use.
            internal void NotifyItemPinning(StorageItem item)
            {
                // This only raises the pinning event; the table is unchanged.
                RaiseItemPinning(item);
            }

            // For internal use.
            internal void NotifyItemPinned(StorageItem item)
            {
                RaiseItemPinned(item);
            }
        }
    }
}
