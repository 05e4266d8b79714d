/*
 * Keeps a set of bound elements in step with the records of a binding source. Each record that
 * WrapItem turns into an element is registered, tagged onto that record and bound, and it is
 * unbound and untagged again when the record goes away. Attach hooks the record list's add and
 * remove events through two forwarder objects and wraps every record already present; Detach
 * unhooks them and detaches every element still registered. Each single or batch add and remove
 * runs as one fixed sequence: registry hooks before, the element's begin, bind-flag and end steps,
 * then registry hooks after. The list-change overrides relay notifications to an ObservableNode,
 * and the paired clear, sort and filter methods open and close scopes on that node.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;

using Commands;
using Core;
using Nodes;
using Wrappers;

namespace App.Contexts
{
    using ItemEventArgs = global::Commands.ItemEventArgs;
    using NodeEventArgs = global::Core.NodeEventArgs;
    using ItemChangedHandler = global::Core.ItemChangedHandler;

    /// <summary>Represents a collection of bound elements kept in step with a record store.</summary>
    public abstract class BindableCollection : BindingBase
    {
        /// <summary>The source holder.</summary>
        protected readonly IValueHolder source;

        /// <summary>The binding source taken from the holder.</summary>
        protected readonly IBindingSource model;

        /// <summary>The registry of bound elements by record.</summary>
        private ItemRegistry registry;

        /// <summary>The events node.</summary>
        private ObservableNode events;

        /// <summary>Forwards additions of records.</summary>
        private AddForwarder addForwarder;

        /// <summary>Forwards removals of records.</summary>
        private RemoveForwarder removeForwarder;

        /// <summary>Wraps the specified record into a new element.</summary>
        protected abstract Element WrapItem(IStorageRecord record);

        /// <summary>Return a new collection for the specified holder.</summary>
        public BindableCollection(IValueHolder holder)
        {
            source = holder;
            // The holder's value is read only here, so model is not re-read from the holder for
            // the rest of the collection's life.
            model = holder.Value();
            // The registry and both forwarders hold a reference back to this collection. The
            // forwarders are created once, so the handlers built from them in SubscribeItems and
            // UnsubscribeItems name the same target objects.
            registry = new ItemRegistry(this);
            events = new ObservableNode(this);
            addForwarder = new AddForwarder(this);
            removeForwarder = new RemoveForwarder(this);
        }

        /// <summary>Return this collection.</summary>
        public override BindableCollection AsBindable()
        {
            return this;
        }

        /// <summary>Return the events node.</summary>
        public override ObservableNode GetEvents()
        {
            return events;
        }

        /// <summary>Return the source holder.</summary>
        public IValueHolder GetSource()
        {
            return source;
        }

        /// <summary>Return the binding source.</summary>
        public IBindingSource GetModel()
        {
            return model;
        }

        /// <summary>Return the registry of bound elements.</summary>
        public ICacheStore GetRegistry()
        {
            return registry;
        }

        /// <summary>
        /// Lets the base class act first and then relays the coming list change on the events node.
        /// Of the other relays, only A(ItemMovedArgs) uses this order; the rest fire first and then
        /// call the base.
        /// </summary>
        protected override void OnListChanging(PairChangeEventArgs e)
        {
            base.OnListChanging(e);

            // A non-null value from GetCurrent suppresses the relay. The same test guards every
            // relay in this class except A(ClearArgs).
            if (events.GetCurrent() == null)
            {
                events.FireLayerInserting(e);
            }
        }

        /// <summary>
        /// Fires the inserted notification before the base handles the change, the reverse of
        /// OnListChanging's order.
        /// </summary>
        protected override void OnListChanged(PairChangeEventArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireLayerInserted(e);
            }

            base.OnListChanged(e);
        }

        /// <summary>
        /// The item-level relays from here on share one pattern: fire the matching node event when
        /// GetCurrent is null, then pass to the base, so node listeners see the event before the
        /// base runs.
        /// </summary>
        protected override void OnItemAdding(ChangeEventArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireLayerOpening(e);
            }

            base.OnItemAdding(e);
        }

        protected override void OnItemAdded(ChangeEventArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireLayerOpened(e);
            }

            base.OnItemAdded(e);
        }

        protected override void OnItemRemoving(ChangeEventArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireLayerClosing(e);
            }

            base.OnItemRemoving(e);
        }

        protected override void OnItemRemoved(ChangeEventArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireLayerClosed(e);
            }

            base.OnItemRemoved(e);
        }

        protected override void OnItemMoving(ChangeEventArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireLayerSizing(e);
            }

            base.OnItemMoving(e);
        }

        protected override void OnItemMoved(ChangeEventArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireLayerSized(e);
            }

            base.OnItemMoved(e);
        }

        protected override void OnItemReplacing(ChangeEventArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireLayerDropping(e);
            }

            base.OnItemReplacing(e);
        }

        /// <summary>
        /// Calls the base first and relays afterward, like OnListChanging; the lower-case a
        /// overload below relays first.
        /// </summary>
        protected override void A(ItemMovedArgs e)
        {
            base.A(e);

            if (events.GetCurrent() == null)
            {
                events.FireSectionRebinding(e);
            }
        }

        protected override void a(ItemMovedArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireSectionRebound(e);
            }

            base.a(e);
        }

        protected override void A(ItemReplacedArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireItemSelecting(e);
            }

            base.A(e);
        }

        protected override void a(ItemReplacedArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireItemSelected(e);
            }

            base.a(e);
        }

        protected override void B(ItemReplacedArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireItemHovering(e);
            }

            base.B(e);
        }

        protected override void b(ItemReplacedArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireItemHovered(e);
            }

            base.b(e);
        }

        protected override void A(ClearArgs e)
        {
            // Unlike every other relay here, FireDrawing runs whatever GetCurrent returns, and it
            // runs before the base call.
            events.FireDrawing(e);
            base.A(e);
        }

        protected override void A(SortArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireTextPainting(e);
            }

            base.A(e);
        }

        protected override void a(SortArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireTextPainted(e);
            }

            base.a(e);
        }

        protected override void A(FilterArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireScrollMeasuring(e);
            }

            base.A(e);
        }

        protected override void a(FilterArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireScrollMeasured(e);
            }

            base.a(e);
        }

        protected override void A(GroupArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireDragging(e);
            }

            base.A(e);
        }

        protected override void a(GroupArgs e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireDragged(e);
            }

            base.a(e);
        }

        protected override void A(SourceRef e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireExporting(e);
            }

            base.A(e);
        }

        protected override void a(SourceRef e)
        {
            if (events.GetCurrent() == null)
            {
                events.FireExported(e);
            }

            base.a(e);
        }

        protected override void ClearItems()
        {
            // ClearItems and ClearedItems open and close an update scope on the events node, so
            // they must be called in pairs. The sort pair and the filter pair below do the same
            // with batch and lock scopes.
            events.BeginUpdateScope();
        }

        protected override void ClearedItems()
        {
            events.EndUpdateScope();
        }

        protected override void SortItems()
        {
            events.BeginBatchScope();
        }

        protected override void SortedItems()
        {
            events.EndBatchScope();
        }

        protected override void FilterItems()
        {
            events.BeginLockScope();
        }

        protected override void FilteredItems()
        {
            events.EndLockScope();
        }

        /// <summary>Attach the collection to the record store.</summary>
        public void Attach()
        {
            // The subscribed flag turns a repeated Attach into a no-op, so the record events are
            // not hooked twice and existing records are not wrapped a second time.
            if (!base.IsSubscribed())
            {
                SubscribeItems();
                // The flag is set only after SubscribeItems has hooked the events and wrapped the
                // existing records, and OnSubscribed runs last, once the registry is filled.
                base.SetSubscribed(true);
                OnSubscribed();
            }
        }

        /// <summary>Detach the collection from the record store.</summary>
        public void Detach()
        {
            // Mirrors Attach: skipped when not attached, so a second Detach neither unhooks nor
            // detaches again.
            if (base.IsSubscribed())
            {
                UnsubscribeItems();
                base.SetSubscribed(false);
                OnUnsubscribed();
            }
        }

        protected override void SubscribeItems()
        {
            base.SubscribeItems();

            // The record list is tested as INodeCollection first. A list that is also an
            // IStorageListener gets only the node-collection handlers.
            if (model.GetRecords() is INodeCollection nodes)
            {
                // Each handler is a new delegate over a forwarder method. UnsubscribeItems can
                // still remove it with an equal delegate, because delegate equality compares
                // target and method.
                nodes.AddAttached(new ItemChangedHandler(addForwarder.OnItemAttached));
                nodes.AddDetached(new ItemChangedHandler(removeForwarder.OnItemDetached));
            }
            else if (model.GetRecords() is IStorageListener listener)
            {
                listener.AddItemAdded(new ItemAddedHandler(addForwarder.OnNodeAdded));
                listener.AddItemRemoved(new ItemAddedHandler(removeForwarder.OnNodeRemoved));

                // The listener's RecordRemoved and RecordCleared events go to OnBatchAdded and
                // OnBatchRemoved. These take the event's Items collection and wrap or resolve it
                // as one batch.
                listener.AddRecordRemoved(new RecordRemovedHandler(addForwarder.OnBatchAdded));
                listener.AddRecordCleared(new RecordRemovedHandler(removeForwarder.OnBatchRemoved));
            }

            // Records already in the list at attach time are wrapped here as one batch; with an
            // empty list nothing is wrapped or raised.
            if (model.GetRecords().Count > 0)
            {
                AddEntities(model.GetRecords());
            }
        }

        protected override void UnsubscribeItems()
        {
            base.UnsubscribeItems();

            if (model.GetRecords() is INodeCollection nodes)
            {
                // The handlers are rebuilt here rather than stored. They still match the ones
                // added in SubscribeItems, because they use the same forwarder instance and
                // method.
                nodes.RemoveAttached(new ItemChangedHandler(addForwarder.OnItemAttached));
                nodes.RemoveDetached(new ItemChangedHandler(removeForwarder.OnItemDetached));
            }
            else if (model.GetRecords() is IStorageListener listener)
            {
                listener.RemoveItemAdded(new ItemAddedHandler(addForwarder.OnNodeAdded));
                listener.RemoveItemRemoved(new ItemAddedHandler(removeForwarder.OnNodeRemoved));

                listener.RemoveRecordRemoved(new RecordRemovedHandler(addForwarder.OnBatchAdded));
                listener.RemoveRecordCleared(new RecordRemovedHandler(removeForwarder.OnBatchRemoved));
            }

            if (model.GetRecords().Count > 0)
            {
                // Every record still in the list is resolved to its registered element, and those
                // elements are detached as one batch. Records that never got an element are
                // skipped by ResolveItems.
                RemoveEntities(model.GetRecords());
            }
        }

        /// <summary>Wrap and add the specified record.</summary>
        private void AddEntity(IStorageRecord record)
        {
            // WrapItem may return null to leave a record unbound; such a record gets no element
            // and raises nothing.
            Element item = WrapItem(record);
            if (item != null)
            {
                AddBindingItem(item);
            }
        }

        /// <summary>Wrap and add the specified collection of records.</summary>
        private void AddEntities(ICollection records)
        {
            // WrapItems returns null rather than an empty list when nothing is wrapped, so this
            // null test is what skips an empty batch.
            ICollection items = WrapItems(records);
            if (items != null)
            {
                AddBindingItems(items);
            }
        }

        /// <summary>Find and remove the element of the specified record.</summary>
        private void RemoveEntity(IStorageRecord record)
        {
            // A record with no registered element resolves to null and is ignored without raising
            // anything.
            Element item = ResolveItem(record);
            if (item != null)
            {
                DetachBindingItem(item);
            }
        }

        /// <summary>Find and remove the elements of the specified collection of records.</summary>
        private void RemoveEntities(ICollection records)
        {
            ICollection items = ResolveItems(records);
            if (items != null)
            {
                DetachBindingItems(items);
            }
        }

        /// <summary>
        /// Each Raise method only forwards to the registry. A subclass may override it, but an
        /// override that skips the base call also skips the registry step, such as tagging the
        /// record in RegisterItem.
        /// </summary>
        protected virtual void RaiseItemAdding(ItemEventArgs e)
        {
            // RegisterItem raises the adding handlers first, then tags the record, counts the
            // element and marks it registered.
            registry.RegisterItem(e);
        }

        protected virtual void RaiseItemAdded(ItemEventArgs e)
        {
            // UnregisterItemAdded only raises the registry's added handlers; it changes no
            // registration state.
            registry.UnregisterItemAdded(e);
        }

        protected virtual void RaiseItemRemoving(ItemEventArgs e)
        {
            // Only raises the removing handlers; the element stays tagged and counted until
            // RaiseItemRemoved runs.
            registry.OnItemRemovedRegistered(e);
        }

        protected virtual void RaiseItemRemoved(ItemEventArgs e)
        {
            // UnregisterItem removes the tag, lowers the count and clears the registered mark,
            // then raises the removed handlers.
            registry.UnregisterItem(e);
        }

        protected virtual void RaiseItemsAdding(ItemsEventArgs e)
        {
            // The adding handlers run once for the whole batch, and then every element of the
            // batch is tagged.
            registry.RegisterItems(e);
        }

        protected virtual void RaiseItemsAdded(ItemsEventArgs e)
        {
            registry.UnregisterItemsAdded(e);
        }

        protected virtual void RaiseItemsRemoving(ItemsEventArgs e)
        {
            // OnItemsRegistered only raises the batch removing handlers.
            registry.OnItemsRegistered(e);
        }

        protected virtual void RaiseItemsRemoved(ItemsEventArgs e)
        {
            // Untags each element of the batch, then raises the removed handlers once.
            registry.UnregisterItems(e);
        }

        protected virtual void RaiseItemMoving(ItemEventArgs e)
        {
            // The moving and moved pair only raise the registry's changing and changed handlers;
            // registration state does not change.
            registry.OnItemChangingRegistered(e);
        }

        protected virtual void RaiseItemMoved(ItemEventArgs e)
        {
            registry.OnItemChangedRegistered(e);
        }

        /// <summary>
        /// The order is: the registry adding step, which tags the record; then BeginAttach,
        /// SetBound(true) and EndAttach; then the added handlers. The element can already be found
        /// through ResolveItem while it is being bound.
        /// </summary>
        protected void AddBindingItem(Element item)
        {
            ItemEventArgs e = new ItemEventArgs(item);
            RaiseItemAdding(e);
            item.BeginAttach();
            item.SetBound(true);
            item.EndAttach();
            RaiseItemAdded(e);
        }

        /// <summary>
        /// Each phase runs across all elements before the next one starts: every element gets
        /// BeginAttach before any is bound, and every element is bound before any gets EndAttach.
        /// With three elements that is three Begin calls, then three SetBound calls, then three End
        /// calls.
        /// </summary>
        protected void AddBindingItems(ICollection items)
        {
            ItemsEventArgs e = new ItemsEventArgs(items);
            RaiseItemsAdding(e);
            // Each item is cast to Element, so the collection must hold only elements.
            foreach (object item in items)
            {
                ((Element)item).BeginAttach();
            }

            foreach (object item in items)
            {
                ((Element)item).SetBound(true);
            }

            foreach (object item in items)
            {
                ((Element)item).EndAttach();
            }
            RaiseItemsAdded(e);
        }

        /// <summary>
        /// Removing handlers run while the element is still registered. Then come BeginDetach,
        /// SetBound(false) and EndDetach, and only after those is the record untagged.
        /// </summary>
        protected void DetachBindingItem(Element item)
        {
            ItemEventArgs e = new ItemEventArgs(item);
            RaiseItemRemoving(e);
            item.BeginDetach();
            item.SetBound(false);
            item.EndDetach();
            RaiseItemRemoved(e);
        }

        /// <summary>
        /// As in AddBindingItems, each phase finishes for the whole batch before the next begins.
        /// </summary>
        protected void DetachBindingItems(ICollection items)
        {
            ItemsEventArgs e = new ItemsEventArgs(items);
            RaiseItemsRemoving(e);
            foreach (object item in items)
            {
                ((Element)item).BeginDetach();
            }

            foreach (object item in items)
            {
                ((Element)item).SetBound(false);
            }

            foreach (object item in items)
            {
                ((Element)item).EndDetach();
            }
            RaiseItemsRemoved(e);
        }

        /// <summary>
        /// Returns null when no record gives an element, not an empty list. Null results of
        /// WrapItem are left out, so the output holds only elements, in record order.
        /// </summary>
        protected ICollection WrapItems(ICollection records)
        {
            // Starts as null, so an empty batch, or a batch where WrapItem returns null for every
            // record, gives null instead of an empty list.
            IList result = null;
            foreach (IStorageRecord record in records)
            {
                Element item = WrapItem(record);
                if (item == null) continue;

                if (result == null)
                {
                    // The list is created only once a first element is made, sized to the record
                    // count.
                    result = new ArrayList(records.Count);
                }

                // For example, three records where WrapItem returns null for the second give a
                // two-element list (the first and third) with capacity three.
                result.Add(item);
            }
            return result;
        }

        protected Element ResolveItem(IStorageRecord record)
        {
            // Reads the tag the registry stored on the record; a null record, or one without an
            // element, gives null.
            return registry.GetBindingItem(record);
        }

        /// <summary>
        /// Returns null when no record has an element. Records with no registered element are
        /// left out of the result.
        /// </summary>
        protected ICollection ResolveItems(ICollection records)
        {
            // Same shape as WrapItems, but it looks up existing elements instead of making new
            // ones. If two of five records are registered, the result has two elements; if none
            // are, the result is null.
            IList result = null;
            foreach (IStorageRecord record in records)
            {
                Element item = registry.GetBindingItem(record);
                if (item == null) continue;

                if (result == null)
                {
                    result = new ArrayList(records.Count);
                }

                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// These internal methods expose the protected add, remove, wrap and find steps to other
        /// code in the assembly without changing their behavior.
        /// </summary>
        internal void AddItem(Element item)
        {
            AddBindingItem(item);
        }

        internal void AddItems(ICollection items)
        {
            AddBindingItems(items);
        }

        internal void RemoveItem(Element item)
        {
            DetachBindingItem(item);
        }

        internal void OnItemReplaced(ICollection items)
        {
            // OnItemReplaced detaches the given elements as one batch; it adds no replacement.
            DetachBindingItems(items);
        }

        internal Element CreateItem(IStorageRecord record)
        {
            return WrapItem(record);
        }

        internal ICollection CreateItems(ICollection records)
        {
            return WrapItems(records);
        }

        internal Element FindItem(IStorageRecord record)
        {
            return ResolveItem(record);
        }

        internal ICollection FindItems(ICollection records)
        {
            return ResolveItems(records);
        }

        internal void NotifyItemChanging(Element item)
        {
            // Change notifications go through RaiseItemMoving and RaiseItemMoved and reach the
            // registry's changing and changed handlers.
            RaiseItemMoving(new ItemEventArgs(item));
        }

        internal void NotifyItemChanged(Element item)
        {
            RaiseItemMoved(new ItemEventArgs(item));
        }

        /// <summary>Stores the bound elements by record.</summary>
        private class ItemRegistry : ICacheStore, IRecordCollection, ICollection, IEnumerable
        {
            /// <summary>Holds the count of registered elements.</summary>
            private int count;

            /// <summary>Holds the version of the collection to support the enumerator.</summary>
            private long version;

            /// <summary>The collection where the registry is defined.</summary>
            protected readonly BindableCollection owner;

            /// <summary>The handlers called before adding an element.</summary>
            private ClickHandler itemAdding;

            /// <summary>The handlers called after adding an element.</summary>
            private ClickHandler itemAdded;

            /// <summary>The handlers called before removing an element.</summary>
            private ClickHandler itemRemoving;

            /// <summary>The handlers called after removing an element.</summary>
            private ClickHandler itemRemoved;

            /// <summary>The handlers called before adding a collection of elements.</summary>
            private CloseHandler itemsAdding;

            /// <summary>The handlers called after adding a collection of elements.</summary>
            private CloseHandler itemsAdded;

            /// <summary>The handlers called before removing a collection of elements.</summary>
            private CloseHandler itemsRemoving;

            /// <summary>The handlers called after removing a collection of elements.</summary>
            private CloseHandler itemsRemoved;

            /// <summary>The handlers called before changing an element.</summary>
            private ClickHandler itemChanging;

            /// <summary>The handlers called after changing an element.</summary>
            private ClickHandler itemChanged;

            /// <summary>The key under which an element is tagged on its record.</summary>
            private readonly object key = new object();

            /// <summary>Return a new registry for the specified collection.</summary>
            public ItemRegistry(BindableCollection owner)
            {
                // The owner supplies both SyncRoot and the record list that the enumerator walks.
                this.owner = owner;
            }

            /// <summary>The registry is not synchronized.</summary>
            public bool IsSynchronized
            {
                get
                {
                    // The registry takes no lock of its own; SyncRoot returns the owning
                    // collection for callers to lock on.
                    return false;
                }
            }

            /// <summary>Return the owning collection.</summary>
            public object SyncRoot
            {
                get
                {
                    return owner;
                }
            }

            /// <summary>Return a count of the registered elements.</summary>
            public int Count
            {
                get
                {
                    // The register and unregister steps keep this count up to date, so reading it
                    // does not walk the records.
                    return count;
                }
            }

            /// <summary>Copies the contents of the registry to the specified array.</summary>
            public void CopyTo(Array array, int index)
            {
                // Elements are written in the order of the owner's record list, skipping records
                // without an element. index advances once per element, so with two elements and
                // index 5, slots 5 and 6 are filled.
                if (count > 0)
                {
                    foreach (Element item in this)
                    {
                        array.SetValue(item, index++);
                    }
                }
            }

            /// <summary>Return a registry enumerator.</summary>
            public IEnumerator GetEnumerator()
            {
                // Each enumerator keeps the version it saw at creation; registering or
                // unregistering an element afterward fails its assertion on the next MoveNext or
                // Reset.
                return new RegistryEnumerator(this);
            }

            /// <summary>Return the element bound to the specified record.</summary>
            public Element GetBindingItem(IStorageRecord record)
            {
                if (record == null)
                {
                    // A null record has no tags to read, so it reports no element.
                    return null;
                }

                // The key object belongs to this registry alone, so another registry tagging the
                // same record uses a different key. as yields null for a tag that is not an
                // Element.
                return record.Tags()[key] as Element;
            }

            /// <summary>Return true if an element is bound to the specified record.</summary>
            public bool ContainsEntity(IStorageRecord record)
            {
                return GetBindingItem(record) != null;
            }

            /// <summary>Return true if the specified element stays in the registry.</summary>
            public bool ContainsBindingItem(Element item)
            {
                // True only when the element's own record points back to this same element through
                // the registry's tag.
                return item != null && GetBindingItem(item.Record()) == item;
            }

            public void AddItemAddingHandler(ClickHandler handler)
            {
                // Lock-free add: read the list, build a combined list, and store it only if the
                // field still holds what was read. If another thread changed the field in between,
                // CompareExchange returns that newer value and the loop retries on it. For
                // example, if this thread reads A and another stores A+B, this store fails and the
                // next pass combines onto A+B.
                ClickHandler current = itemAdding;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Combine(expected, handler);
                    current = Interlocked.CompareExchange(ref itemAdding, combined, expected);
                }
                while ((object)current != expected);
            }

            public void RemoveItemAddingHandler(ClickHandler handler)
            {
                // Same loop with Delegate.Remove. Removing a handler that is not in the list
                // leaves the list as it was, and removing the last handler leaves null.
                ClickHandler current = itemAdding;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Remove(expected, handler);
                    current = Interlocked.CompareExchange(ref itemAdding, combined, expected);
                }
                while ((object)current != expected);
            }

            /// <summary>
            /// Each of the remaining handler add and remove methods repeats the same
            /// compare-exchange loop on its own field.
            /// </summary>
            public void AddItemAddedHandler(ClickHandler handler)
            {
                ClickHandler current = itemAdded;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Combine(expected, handler);
                    current = Interlocked.CompareExchange(ref itemAdded, combined, expected);
                }
                while ((object)current != expected);
            }

            public void RemoveItemAddedHandler(ClickHandler handler)
            {
                ClickHandler current = itemAdded;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Remove(expected, handler);
                    current = Interlocked.CompareExchange(ref itemAdded, combined, expected);
                }
                while ((object)current != expected);
            }

            public void AddItemRemovingHandler(ClickHandler handler)
            {
                ClickHandler current = itemRemoving;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Combine(expected, handler);
                    current = Interlocked.CompareExchange(ref itemRemoving, combined, expected);
                }
                while ((object)current != expected);
            }

            public void RemoveItemRemovingHandler(ClickHandler handler)
            {
                ClickHandler current = itemRemoving;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Remove(expected, handler);
                    current = Interlocked.CompareExchange(ref itemRemoving, combined, expected);
                }
                while ((object)current != expected);
            }

            public void AddItemRemovedHandler(ClickHandler handler)
            {
                ClickHandler current = itemRemoved;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Combine(expected, handler);
                    current = Interlocked.CompareExchange(ref itemRemoved, combined, expected);
                }
                while ((object)current != expected);
            }

            public void RemoveItemRemovedHandler(ClickHandler handler)
            {
                ClickHandler current = itemRemoved;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Remove(expected, handler);
                    current = Interlocked.CompareExchange(ref itemRemoved, combined, expected);
                }
                while ((object)current != expected);
            }

            /// <summary>
            /// The batch handler lists use the CloseHandler type but the same retry loop.
            /// </summary>
            public void AddItemsAddingHandler(CloseHandler handler)
            {
                CloseHandler current = itemsAdding;
                CloseHandler expected;
                do
                {
                    expected = current;
                    CloseHandler combined = (CloseHandler)Delegate.Combine(expected, handler);
                    current = Interlocked.CompareExchange(ref itemsAdding, combined, expected);
                }
                while ((object)current != expected);
            }

            public void RemoveItemsAddingHandler(CloseHandler handler)
            {
                CloseHandler current = itemsAdding;
                CloseHandler expected;
                do
                {
                    expected = current;
                    CloseHandler combined = (CloseHandler)Delegate.Remove(expected, handler);
                    current = Interlocked.CompareExchange(ref itemsAdding, combined, expected);
                }
                while ((object)current != expected);
            }

            public void AddItemsAddedHandler(CloseHandler handler)
            {
                CloseHandler current = itemsAdded;
                CloseHandler expected;
                do
                {
                    expected = current;
                    CloseHandler combined = (CloseHandler)Delegate.Combine(expected, handler);
                    current = Interlocked.CompareExchange(ref itemsAdded, combined, expected);
                }
                while ((object)current != expected);
            }

            public void RemoveItemsAddedHandler(CloseHandler handler)
            {
                CloseHandler current = itemsAdded;
                CloseHandler expected;
                do
                {
                    expected = current;
                    CloseHandler combined = (CloseHandler)Delegate.Remove(expected, handler);
                    current = Interlocked.CompareExchange(ref itemsAdded, combined, expected);
                }
                while ((object)current != expected);
            }

            public void AddItemsRemovingHandler(CloseHandler handler)
            {
                CloseHandler current = itemsRemoving;
                CloseHandler expected;
                do
                {
                    expected = current;
                    CloseHandler combined = (CloseHandler)Delegate.Combine(expected, handler);
                    current = Interlocked.CompareExchange(ref itemsRemoving, combined, expected);
                }
                while ((object)current != expected);
            }

            public void RemoveItemsRemovingHandler(CloseHandler handler)
            {
                CloseHandler current = itemsRemoving;
                CloseHandler expected;
                do
                {
                    expected = current;
                    CloseHandler combined = (CloseHandler)Delegate.Remove(expected, handler);
                    current = Interlocked.CompareExchange(ref itemsRemoving, combined, expected);
                }
                while ((object)current != expected);
            }

            public void AddItemsRemovedHandler(CloseHandler handler)
            {
                CloseHandler current = itemsRemoved;
                CloseHandler expected;
                do
                {
                    expected = current;
                    CloseHandler combined = (CloseHandler)Delegate.Combine(expected, handler);
                    current = Interlocked.CompareExchange(ref itemsRemoved, combined, expected);
                }
                while ((object)current != expected);
            }

            public void RemoveItemsRemovedHandler(CloseHandler handler)
            {
                CloseHandler current = itemsRemoved;
                CloseHandler expected;
                do
                {
                    expected = current;
                    CloseHandler combined = (CloseHandler)Delegate.Remove(expected, handler);
                    current = Interlocked.CompareExchange(ref itemsRemoved, combined, expected);
                }
                while ((object)current != expected);
            }

            public void AddItemChangingHandler(ClickHandler handler)
            {
                ClickHandler current = itemChanging;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Combine(expected, handler);
                    current = Interlocked.CompareExchange(ref itemChanging, combined, expected);
                }
                while ((object)current != expected);
            }

            public void RemoveItemChangingHandler(ClickHandler handler)
            {
                ClickHandler current = itemChanging;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Remove(expected, handler);
                    current = Interlocked.CompareExchange(ref itemChanging, combined, expected);
                }
                while ((object)current != expected);
            }

            public void AddItemChangedHandler(ClickHandler handler)
            {
                ClickHandler current = itemChanged;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Combine(expected, handler);
                    current = Interlocked.CompareExchange(ref itemChanged, combined, expected);
                }
                while ((object)current != expected);
            }

            public void RemoveItemChangedHandler(ClickHandler handler)
            {
                ClickHandler current = itemChanged;
                ClickHandler expected;
                do
                {
                    expected = current;
                    ClickHandler combined = (ClickHandler)Delegate.Remove(expected, handler);
                    current = Interlocked.CompareExchange(ref itemChanged, combined, expected);
                }
                while ((object)current != expected);
            }

            /// <summary>
            /// Handlers are invoked only when at least one is registered, with the registry itself
            /// as sender; the other raise methods below do the same for their own lists.
            /// </summary>
            protected virtual void OnItemAddingRaised(ItemEventArgs e)
            {
                if (itemAdding != null)
                {
                    itemAdding(this, e);
                }
            }

            protected virtual void OnItemAddedRaised(ItemEventArgs e)
            {
                if (itemAdded != null)
                {
                    itemAdded(this, e);
                }
            }

            protected virtual void OnItemRemovingRaised(ItemEventArgs e)
            {
                if (itemRemoving != null)
                {
                    itemRemoving(this, e);
                }
            }

            protected virtual void OnItemRemovedRaised(ItemEventArgs e)
            {
                if (itemRemoved != null)
                {
                    itemRemoved(this, e);
                }
            }

            protected virtual void OnItemsAddingRaised(ItemsEventArgs e)
            {
                if (itemsAdding != null)
                {
                    itemsAdding(this, e);
                }
            }

            protected virtual void OnItemsAddedRaised(ItemsEventArgs e)
            {
                if (itemsAdded != null)
                {
                    itemsAdded(this, e);
                }
            }

            protected virtual void OnItemsRemovingRaised(ItemsEventArgs e)
            {
                if (itemsRemoving != null)
                {
                    itemsRemoving(this, e);
                }
            }

            protected virtual void OnItemsRemovedRaised(ItemsEventArgs e)
            {
                if (itemsRemoved != null)
                {
                    itemsRemoved(this, e);
                }
            }

            protected virtual void OnItemChangingRaised(ItemEventArgs e)
            {
                if (itemChanging != null)
                {
                    itemChanging(this, e);
                }
            }

            protected virtual void OnItemChangedRaised(ItemEventArgs e)
            {
                if (itemChanged != null)
                {
                    itemChanged(this, e);
                }
            }

            /// <summary>Registers a new element.</summary>
            internal void RegisterItem(ItemEventArgs e)
            {
                // Adding handlers run before the record is tagged, so they still see the element
                // as unregistered.
                OnItemAddingRaised(e);
                Element item = e.A();
                // The element is found later through this tag on its own record, keyed by the
                // registry's private key object.
                item.Record().Tags().Add(key, item);
                count++;
                // Each change bumps version so that open enumerators can detect it.
                version++;
                item.SetRegistered(true);
            }

            internal void UnregisterItemAdded(ItemEventArgs e)
            {
                OnItemAddedRaised(e);
            }

            internal void OnItemRemovedRegistered(ItemEventArgs e)
            {
                OnItemRemovingRaised(e);
            }

            /// <summary>Unregisters an old element.</summary>
            internal void UnregisterItem(ItemEventArgs e)
            {
                Element item = e.A();
                // The record is untagged first, so ResolveItem no longer finds the element by the
                // time the removed handlers run.
                item.Record().Tags().Remove(key);
                // count drops by one per element, and because version changes, open enumerators
                // fail their next assertion.
                count--;
                version++;
                item.SetRegistered(false);
                // Removed handlers run last, after the element is fully unregistered.
                OnItemRemovedRaised(e);
            }

            /// <summary>Registers a collection of new elements.</summary>
            internal void RegisterItems(ItemsEventArgs e)
            {
                // Adding handlers run once for the whole batch, before any record is tagged.
                OnItemsAddingRaised(e);
                foreach (Element item in e.A())
                {
                    item.Record().Tags().Add(key, item);
                    // count and version rise once per element, so a batch of three adds three to
                    // each.
                    count++;
                    version++;
                    item.SetRegistered(true);
                }
            }

            internal void UnregisterItemsAdded(ItemsEventArgs e)
            {
                OnItemsAddedRaised(e);
            }

            internal void OnItemsRegistered(ItemsEventArgs e)
            {
                OnItemsRemovingRaised(e);
            }

            /// <summary>Unregisters a collection of old elements.</summary>
            internal void UnregisterItems(ItemsEventArgs e)
            {
                foreach (Element item in e.A())
                {
                    item.Record().Tags().Remove(key);
                    count--;
                    version++;
                    item.SetRegistered(false);
                }
                // Removed handlers run once, after every element of the batch is untagged.
                OnItemsRemovedRaised(e);
            }

            internal void OnItemChangingRegistered(ItemEventArgs e)
            {
                OnItemChangingRaised(e);
            }

            internal void OnItemChangedRegistered(ItemEventArgs e)
            {
                OnItemChangedRaised(e);
            }

            /// <summary>Enumerates the registered elements.</summary>
            protected class RegistryEnumerator : IEnumerator
            {
                /// <summary>The enumerated registry.</summary>
                private ItemRegistry registry;

                /// <summary>The expected version of the registry.</summary>
                private long expectedVersion;

                /// <summary>The enumerator of records.</summary>
                private IEnumerator enumerator;

                /// <summary>The current element.</summary>
                private Element current;

                /// <summary>Returns a new enumerator of the registry.</summary>
                public RegistryEnumerator(ItemRegistry registry)
                {
                    // The enumerator walks the owner's record list rather than a list of its own,
                    // so registry order follows record order.
                    IRecordList records = registry.owner.model.GetRecords();
                    this.registry = registry;
                    // The version is captured only here; Reset does not refresh it.
                    expectedVersion = registry.version;
                    enumerator = records.GetEnumerator();
                    current = null;
                }

                /// <summary>Move the enumerator to its initial position.</summary>
                public void Reset()
                {
                    // Fails the assertion when the registry has changed since this enumerator was
                    // created.
                    Trace.Assert(expectedVersion == registry.version, "state == domains.version");
                    enumerator.Reset();
                    current = null;
                }

                public bool MoveNext()
                {
                    Trace.Assert(expectedVersion == registry.version, "state == domains.version");
                    // Records with no element are skipped, so each true result leaves an element
                    // in current. For example, records r1, r2 and r3 with only r2 wrapped give one
                    // true with r2's element, then false.
                    while (enumerator.MoveNext())
                    {
                        current = registry.GetBindingItem((IStorageRecord)enumerator.Current);
                        if (current != null)
                        {
                            return true;
                        }
                    }

                    return false;
                }

                public object Current
                {
                    get
                    {
                        // null before the first MoveNext and after Reset.
                        return current;
                    }
                }
            }
        }

        /// <summary>Forwards additions of records to the collection.</summary>
        private class AddForwarder : IEventSink, IAddSink, IRemoveSink
        {
            /// <summary>The collection to forward to.</summary>
            private BindableCollection owner;

            /// <summary>Return a new forwarder.</summary>
            public AddForwarder(BindableCollection owner)
            {
                this.owner = owner;
            }

            public void OnItemAttached(object sender, IndexedItem e)
            {
                // The event args are cast to NodeEventArgs and the node to IStorageRecord; args or
                // nodes of other types throw InvalidCastException here.
                owner.AddEntity((IStorageRecord)((NodeEventArgs)e).Node());
            }

            public void OnNodeAdded(object sender, NodeEventArgs e)
            {
                // Each added node is wrapped and added on its own, so the single-item hooks run.
                owner.AddEntity((IStorageRecord)e.Node());
            }

            public void OnBatchAdded(object sender, CollectionEventArgs e)
            {
                // The whole batch goes through AddEntities, so the batch hooks run once and
                // records that WrapItem declines are skipped.
                owner.AddEntities(e.Items);
            }
        }

        /// <summary>Forwards removals of records to the collection.</summary>
        private class RemoveForwarder : IEventSource, IRemoveSource, IRemoveSinkBase
        {
            /// <summary>The collection to forward to.</summary>
            private BindableCollection owner;

            /// <summary>Return a new forwarder.</summary>
            public RemoveForwarder(BindableCollection owner)
            {
                this.owner = owner;
            }

            public void OnItemDetached(object sender, IndexedItem e)
            {
                // Removal looks up the element already tagged on the record; nothing new is
                // wrapped.
                owner.RemoveEntity((IStorageRecord)((NodeEventArgs)e).Node());
            }

            public void OnNodeRemoved(object sender, NodeEventArgs e)
            {
                // A node whose record was never wrapped resolves to null and is ignored.
                owner.RemoveEntity((IStorageRecord)e.Node());
            }

            public void OnBatchRemoved(object sender, CollectionEventArgs e)
            {
                // Records in the batch that have no element are left out by ResolveItems, so
                // only registered elements are passed on to DetachBindingItems.
                owner.RemoveEntities(e.Items);
            }
        }
    }
}
