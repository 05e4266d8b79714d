/*
 * Keeps two registries of child links in step with the children's own lifecycle and forwards
 * change notifications to a root object. NodeLink and ViewLink report four lifecycle callbacks to
 * their owner, ObservableOwner or ItemOwner, which passes each one through a protected virtual
 * hook into a nested keyed collection. That collection stores or removes the child, raises the
 * matching event, and resumes, suspends, unlocks or locks the child according to the owner's
 * current state. When the owner changes state, it applies the same treatment to every stored child
 * in one pass. ForwardingLink overrides many base notifications and, only while its root reports
 * it as the current selection, raises a matching event on that root. Several overrides in
 * ObservableOwner, ReadOnlyLinkBase and ItemOwner throw InvalidOperationException, so those
 * lifecycle paths fail for these types.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using App.Contexts;
using App.TreeNodes;
using App.Events;
using ModelElement = App.Events.ModelElement;
using Core;
using Nodes;
using Wrappers;

namespace Adapters
{
    /// <summary>
    /// Abstract node whose constructor hands its element and storage straight to RequestBase; its
    /// only addition is the nested slot types below.
    /// </summary>
    public abstract class TreeNode : RequestBase
    {
        protected TreeNode(ModelElement element, IStorageProvider storage) : base(element, storage)
        {
        }

        /// <summary>
        /// Abstract change host that exists only to contain ExpandableChildSlot; it adds no members
        /// of its own.
        /// </summary>
        protected abstract class ChildSlot : RequestBase.ChangeHost
        {
            /// <summary>
            /// Change-host item that, once it completes, unlocks the node it belongs to if that
            /// node still has activations.
            /// </summary>
            protected abstract class ExpandableChildSlot : RequestBase.ChangeHost.ChangeHostItem
            {
                protected ExpandableChildSlot(TreeNode.ChildSlot owner) : base(owner)
                {
                }

                /// <summary>
                /// The base completion runs first, so the activation check below sees the node as
                /// it is after completion.
                /// </summary>
                protected override void OnCompleted()
                {
                    base.OnCompleted();
                    // GetNode's result is cast through object to TreeNode; if the runtime object
                    // is not a TreeNode, the cast throws InvalidCastException before any unlock is
                    // attempted.
                    ResumeIfReferenced((TreeNode)(object)GetNode());
                }

                private static void ResumeIfReferenced(TreeNode node)
                {
                    // Only a node that reports activations is unlocked; a node with none is left
                    // locked or unlocked as it already was.
                    if (node.HasActivations())
                    {
                        node.Unlock();
                    }
                }
            }
        }
    }
}

namespace App.Controls
{
    /// <summary>
    /// Child link that registers itself with an ObservableOwner under its dataItem key. Its four
    /// lifecycle callbacks map one to one onto the owner's insert, activate, swap and delete entry
    /// points.
    /// </summary>
    public abstract class NodeLink : TrackedNode
    {
        /// <summary>
        /// Key under which this link is stored in the container's ChildCollection; ViewLink also
        /// reads it through CreateChildCollection.
        /// </summary>
        protected readonly CacheBase dataItem;
        /// <summary>
        /// Owner whose ChildCollection holds this link; every lifecycle callback below reports to
        /// it.
        /// </summary>
        protected readonly ObservableOwner container;

        /// <summary>
        /// The same two objects go to the base constructor and are also kept here, so the key and
        /// owner cannot change after construction.
        /// </summary>
        protected NodeLink(CacheBase dataItem, ObservableOwner container) : base(dataItem, container)
        {
            this.dataItem = dataItem;
            this.container = container;
        }

        /// <summary>
        /// Returns the stored key object itself, not a new collection, so a ViewLink built from
        /// this link shares the identical key.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public CacheBase CreateChildCollection()
        {
            return dataItem;
        }

        /// <summary>
        /// Reports the container as owner; contrast ObservableOwner.GetOwner, which returns itself.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override ModelElement GetOwner()
        {
            return container;
        }

        /// <summary>
        /// A link keeps no keyed store of its own, so this returns null; ObservableOwner.GetStorage
        /// returns its ChildCollection instead.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override IKeyedStore GetStorage()
        {
            return null;
        }

        /// <summary>
        /// Base preparation runs first; then InsertLink leads to StoreLink, which raises the
        /// created event and adds this link to the owner's dictionary. Because HybridDictionary.Add
        /// throws ArgumentException on a duplicate key, preparing a second link with an equal key,
        /// without first removing the earlier one, throws.
        /// </summary>
        protected override void OnPrepare()
        {
            base.OnPrepare();
            container.InsertLink(dataItem, this);
        }

        /// <summary>
        /// Leads to NotifyLinkStored, which only raises an event; the owner's dictionary is not
        /// changed.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();
            container.ActivateLinkSlot(dataItem, this);
        }

        /// <summary>
        /// Leads to NotifyLinkReleased, which also only raises an event and leaves the dictionary
        /// as it is.
        /// </summary>
        protected override void OnCommit()
        {
            base.OnCommit();
            container.SwapLink(dataItem, this);
        }

        /// <summary>
        /// Leads to EraseLink, which suspends this link if the owner is unsuspended, removes it by
        /// key, and raises the changed event.
        /// </summary>
        protected override void RaiseChanged()
        {
            base.RaiseChanged();
            container.DeleteLink(dataItem, this);
        }
    }

    /// <summary>
    /// Counterpart of NodeLink for an ItemOwner. It is built from a NodeLink and registers under
    /// that link's key, mapping four lifecycle callbacks onto the owner's item entry points.
    /// </summary>
    public abstract class ViewLink : TrackedLink
    {
        protected readonly CacheBase dataItem;
        protected readonly ItemOwner owner;

        /// <summary>
        /// The key is taken from link.CreateChildCollection, so this view link and the NodeLink it
        /// came from are stored under the same key object in their two owners.
        /// </summary>
        protected ViewLink(NodeLink link, ItemOwner owner) : base(link, owner)
        {
            dataItem = link.CreateChildCollection();
            this.owner = owner;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public CacheBase GetViewDataItem()
        {
            return dataItem;
        }

        /// <summary>
        /// Returns the owning ItemOwner; ItemOwner.CreateDuplicate returns itself, so both resolve
        /// to the same object.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override TreeNode CreateDuplicate()
        {
            return owner;
        }

        /// <summary>
        /// A view link has no item list of its own and returns null; ItemOwner returns its
        /// ItemCollection here.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override IItemList CreateRenderer()
        {
            return null;
        }

        /// <summary>
        /// Base attach runs first; then StoreItem raises the created event, unlocks this link if
        /// the owner is active, and adds it under dataItem.
        /// </summary>
        protected override void OnAttaching()
        {
            base.OnAttaching();
            owner.InsertItem(dataItem, this);
        }

        /// <summary>
        /// Leads to NotifyItemStored, which only raises an event.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            owner.ActivateItemSlot(dataItem, this);
        }

        /// <summary>
        /// Leads to NotifyItemReleased, which only raises an event; the item stays in the owner's
        /// dictionary.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            owner.SwapItem(dataItem, this);
        }

        /// <summary>
        /// Leads to EraseItem, which locks this link if the owner is active, removes it by key, and
        /// raises the changed event.
        /// </summary>
        protected override void OnActivatedReset()
        {
            base.OnActivatedReset();
            owner.DeleteItem(dataItem, this);
        }
    }

    /// <summary>
    /// Abstract pass-through that forwards its constructor arguments to ForwardingLink and adds
    /// nothing else.
    /// </summary>
    public abstract class LinkBase : ForwardingLink
    {
        protected LinkBase(TrackedCollectionBase source, IStorageRecord record) : base(source, record)
        {
        }
    }

    /// <summary>
    /// Owner of NodeLinks. It keeps them in a ChildCollection keyed by CacheBase, exposes that
    /// collection through GetStorage, and resumes or suspends all of them to match its own
    /// unsuspended state.
    /// </summary>
    public abstract class ObservableOwner : TrackedNode
    {
        protected readonly TrackedCollectionBase dataSource;
        /// <summary>
        /// Created once in the constructor and assigned nowhere else, so GetStorage returns the
        /// same collection for the owner's whole life.
        /// </summary>
        private ObservableOwner.ChildCollection children;

        protected ObservableOwner(TrackedCollectionBase dataSource, INodeSource nodeSource) : base(dataSource, nodeSource)
        {
            this.dataSource = dataSource;
            children = new ObservableOwner.ChildCollection(this);
        }

        /// <summary>
        /// Returns the data source passed to the constructor, not a copy.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public TrackedCollectionBase CreateChildCollection()
        {
            return dataSource;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public override ModelElement GetOwner()
        {
            return this;
        }

        /// <summary>
        /// Callers that need the keyed children, such as ItemCollection.GetOrCreateItem through a
        /// host's GetStorage, receive this collection.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override IKeyedStore GetStorage()
        {
            return children;
        }

        /// <summary>
        /// After base unloading, the children are brought into line with the owner: if the owner is
        /// unsuspended every stored link is resumed, otherwise every one is suspended. The return
        /// keeps the resume path from falling through into StopLinks.
        /// </summary>
        protected override void OnUnloading()
        {
            base.OnUnloading();
            if (IsUnsuspended())
            {
                children.StartLinks();
                return;
            }
            children.StopLinks();
        }

        /// <summary>
        /// This and the following overrides all throw InvalidOperationException. Any base-class
        /// path that reaches one of these rollback, update, finish or entry callbacks on an
        /// ObservableOwner fails instead of running.
        /// </summary>
        protected override void OnRollback()
        {
            throw new InvalidOperationException();
        }

        protected override void OnUpdated()
        {
            throw new InvalidOperationException();
        }

        protected override void OnFinish()
        {
            throw new InvalidOperationException();
        }

        protected override void RaiseUpdated()
        {
            throw new InvalidOperationException();
        }

        protected override void OnEntryCommitted(TreeNode entry)
        {
            throw new InvalidOperationException();
        }

        protected override void OnEntryFlushing(TreeNode entry)
        {
            throw new InvalidOperationException();
        }

        protected override void OnEntryFlushed(TreeNode entry)
        {
            throw new InvalidOperationException();
        }

        protected override void OnEntryFinishing(TreeNode entry)
        {
            throw new InvalidOperationException();
        }

        protected override void OnEntriesUpdating(ICollection entries)
        {
            throw new InvalidOperationException();
        }

        protected override void OnEntriesUpdated(ICollection entries)
        {
            throw new InvalidOperationException();
        }

        protected override void OnEntriesReplacing(ICollection entries)
        {
            throw new InvalidOperationException();
        }

        protected override void OnEntriesRelinking(ICollection entries)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// The four virtual hooks are where a derived owner can intercept link registration; by
        /// default each one passes straight to the matching ChildCollection method.
        /// </summary>
        protected virtual void AddLink(CacheBase key, NodeLink link)
        {
            children.StoreLink(key, link);
        }

        protected virtual void ActivateLink(CacheBase key, NodeLink link)
        {
            children.NotifyLinkStored(key, link);
        }

        protected virtual void ReplaceLink(CacheBase key, NodeLink link)
        {
            children.NotifyLinkReleased(key, link);
        }

        protected virtual void RemoveLink(CacheBase key, NodeLink link)
        {
            children.EraseLink(key, link);
        }

        /// <summary>
        /// The internal entry points are called by NodeLink. They go through the virtual hooks
        /// rather than touching children directly, so an override of a hook sees every call.
        /// </summary>
        internal void InsertLink(CacheBase key, NodeLink link)
        {
            AddLink(key, link);
        }

        internal void ActivateLinkSlot(CacheBase key, NodeLink link)
        {
            ActivateLink(key, link);
        }

        internal void SwapLink(CacheBase key, NodeLink link)
        {
            ReplaceLink(key, link);
        }

        internal void DeleteLink(CacheBase key, NodeLink link)
        {
            RemoveLink(key, link);
        }

        /// <summary>
        /// Keyed store of links. The dictionary stays null until the first StoreLink, and every
        /// read member treats null as empty: Count is 0, enumeration yields nothing, CopyTo copies
        /// nothing, and lookups return null or false.
        /// </summary>
        protected class ChildCollection : IKeyedStore, IEntryCollection, ICollection, IEnumerable
        {
            private ObservableOwner owner;
            /// <summary>
            /// Maps CacheBase key to link and is created lazily; removal never sets it back to
            /// null.
            /// </summary>
            private IDictionary links;
            /// <summary>
            /// Event handler table, keyed by the four EventHandlers keys and built up by the Add
            /// accessors below.
            /// </summary>
            private IDictionary handlers;

            /// <summary>
            /// Shared empty list whose enumerator stands in when no dictionary exists yet.
            /// </summary>
            private static readonly IList EmptyList = new ArrayList(1);

            public ChildCollection(ObservableOwner owner)
            {
                this.owner = owner;
                links = null;
                handlers = null;
            }

            public bool IsSynchronized => false;

            /// <summary>
            /// Locks taken through SyncRoot lock the owning ObservableOwner, not this collection.
            /// </summary>
            public object SyncRoot => owner;

            public int Count => links?.Count ?? 0;

            /// <summary>
            /// Copies the stored links, not their keys, starting at index; with no dictionary the
            /// array is left untouched.
            /// </summary>
            public void CopyTo(Array array, int index)
            {
                links?.Values.CopyTo(array, index);
            }

            public IEnumerator GetEnumerator() => links?.Values.GetEnumerator() ?? EmptyList.GetEnumerator();

            /// <summary>
            /// HybridDictionary's indexer returns null for a missing key, so both "no dictionary"
            /// and "no such key" give null.
            /// </summary>
            public ModelElement FindElement(CacheBase key)
            {
                if (links == null)
                {
                    return null;
                }
                return (ModelElement)links[key];
            }

            public bool ContainsLink(CacheBase key)
            {
                return links != null && links.Contains(key);
            }

            /// <summary>
            /// Looks up the element's own context as the key and compares the stored value with ==.
            /// For example, if element E reports context K and E is stored under K, this is true;
            /// if another link is stored under K, or K is absent, it is false.
            /// </summary>
            public bool Matches(ModelElement element)
            {
                return links != null && element == links[element.GetContext()];
            }

            /// <summary>
            /// Returns the stored link when one exists; otherwise it asks the key to ensure an
            /// entry for the owner's key. The created entry is not added to this dictionary here,
            /// since only StoreLink adds.
            /// </summary>
            public ModelElement GetOrCreateLink(CacheBase key)
            {
                ModelElement link = this.FindElement(key);
                if (link == null)
                {
                    link = key.EnsureEntry(owner.GetKey());
                }
                return link;
            }

            /// <summary>
            /// The Failed, Cleared, Reset and Renamed accessor pairs have empty bodies; handlers
            /// passed to them are not kept, and nothing in this collection raises them.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddEntryFailed(RecordFailedHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveEntryFailed(RecordFailedHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddEntryCleared(RecordFailedHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveEntryCleared(RecordFailedHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddEntryReset(RecordFailedHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveEntryReset(RecordFailedHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddEntryRenamed(RecordFailedHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveEntryRenamed(RecordFailedHandler handler)
            {
            }

            /// <summary>
            /// Opened handlers go under HandlerKeyOne and are raised by OnLinkCreated. The field is
            /// replaced with whatever AddHandler returns.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddEntryOpened(RecordCountHandler handler)
            {
                handlers = EventHandlers.AddHandler(handlers, EventHandlers.HandlerKeyOne, handler);
            }

            /// <summary>
            /// Removal passes the current table and key; the field itself is not reassigned here.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveEntryOpened(RecordCountHandler handler)
            {
                EventHandlers.RemoveHandler(handlers, EventHandlers.HandlerKeyOne, handler);
            }

            /// <summary>
            /// Closed handlers go under HandlerKeyTwo and are raised by OnLinkUpdated, which runs
            /// when a NodeLink's OnChanged reaches NotifyLinkStored.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddEntryClosed(RecordCountHandler handler)
            {
                handlers = EventHandlers.AddHandler(handlers, EventHandlers.HandlerKeyTwo, handler);
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveEntryClosed(RecordCountHandler handler)
            {
                EventHandlers.RemoveHandler(handlers, EventHandlers.HandlerKeyTwo, handler);
            }

            /// <summary>
            /// Loaded handlers go under HandlerKeyThree and are raised by OnLinkDeleted, which runs
            /// when a NodeLink's OnCommit reaches NotifyLinkReleased.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddEntryLoaded(RecordCountHandler handler)
            {
                handlers = EventHandlers.AddHandler(handlers, EventHandlers.HandlerKeyThree, handler);
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveEntryLoaded(RecordCountHandler handler)
            {
                EventHandlers.RemoveHandler(handlers, EventHandlers.HandlerKeyThree, handler);
            }

            /// <summary>
            /// Saved handlers go under HandlerKeyFour and are raised by OnLinkChanged, which runs
            /// at the end of EraseLink.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddEntrySaved(RecordCountHandler handler)
            {
                handlers = EventHandlers.AddHandler(handlers, EventHandlers.HandlerKeyFour, handler);
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveEntrySaved(RecordCountHandler handler)
            {
                EventHandlers.RemoveHandler(handlers, EventHandlers.HandlerKeyFour, handler);
            }

            /// <summary>
            /// Each raise passes this collection as sender and the link as argument; derived
            /// collections can override these to add work around the raise.
            /// </summary>
            protected virtual void OnLinkCreated(ModelElement link)
            {
                EventHandlers.RaiseHandler(handlers, EventHandlers.HandlerKeyOne, this, link);
            }

            protected virtual void OnLinkUpdated(ModelElement link)
            {
                EventHandlers.RaiseHandler(handlers, EventHandlers.HandlerKeyTwo, this, link);
            }

            protected virtual void OnLinkDeleted(ModelElement link)
            {
                EventHandlers.RaiseHandler(handlers, EventHandlers.HandlerKeyThree, this, link);
            }

            protected virtual void OnLinkChanged(ModelElement link)
            {
                EventHandlers.RaiseHandler(handlers, EventHandlers.HandlerKeyFour, this, link);
            }

            /// <summary>
            /// Order matters. The created event fires first, so its handlers run before the link is
            /// in the dictionary and a FindElement by this key still returns null. The link is
            /// resumed only when the owner is unsuspended, matching what StartLinks would do. The
            /// link is added last, and Add throws on a duplicate key after the event and resume
            /// have already happened.
            /// </summary>
            internal void StoreLink(CacheBase key, ModelElement link)
            {
                OnLinkCreated(link);
                if (links == null)
                {
                    links = new HybridDictionary();
                }
                if (owner.IsUnsuspended())
                {
                    link.Resume();
                }
                links.Add(key, link);
            }

            /// <summary>
            /// Notification only: the link is neither added, moved nor resumed.
            /// </summary>
            internal void NotifyLinkStored(CacheBase key, ModelElement link)
            {
                OnLinkUpdated(link);
            }

            /// <summary>
            /// Notification only: the link stays stored under its key.
            /// </summary>
            internal void NotifyLinkReleased(CacheBase key, ModelElement link)
            {
                OnLinkDeleted(link);
            }

            /// <summary>
            /// With no dictionary, the suspend and remove steps are skipped but the changed event
            /// still fires. Otherwise the link is suspended only if the owner is unsuspended, so a
            /// link resumed by StoreLink or StartLinks is balanced by a suspend. Removing a missing
            /// key from an IDictionary does nothing. The event fires after removal, so handlers see
            /// the link gone.
            /// </summary>
            internal void EraseLink(CacheBase key, ModelElement link)
            {
                if (links != null)
                {
                    if (owner.IsUnsuspended())
                    {
                        link.Suspend();
                    }
                    links.Remove(key);
                }
                OnLinkChanged(link);
            }

            /// <summary>
            /// Resumes every stored link. Called from OnUnloading when the owner is unsuspended;
            /// does nothing before the first StoreLink.
            /// </summary>
            internal void StartLinks()
            {
                if (links != null)
                {
                    // Enumerating a HybridDictionary while it is added to or removed from throws
                    // InvalidOperationException, so no link may be stored or erased from inside
                    // this loop.
                    foreach (object link in links.Values)
                    {
                        ((ModelElement)link).Resume();
                    }
                }
            }

            /// <summary>
            /// Suspends every stored link, mirroring StartLinks; called from OnUnloading when the
            /// owner is not unsuspended.
            /// </summary>
            internal void StopLinks()
            {
                if (links != null)
                {
                    foreach (object link in links.Values)
                    {
                        ((ModelElement)link).Suspend();
                    }
                }
            }
        }
    }

    /// <summary>
    /// NodeSet whose eight element update and replace overrides, single and batch, each throw
    /// InvalidOperationException, so any base path that reaches them fails.
    /// </summary>
    public abstract class ReadOnlyLinkBase : NodeSet
    {
        protected ReadOnlyLinkBase(IBindingSource source) : base(source)
        {
        }

        protected override void OnElementUpdating(ModelElement element)
        {
            throw new InvalidOperationException();
        }

        protected override void OnElementUpdated(ModelElement element)
        {
            throw new InvalidOperationException();
        }

        protected override void OnElementReplacing(ModelElement element)
        {
            throw new InvalidOperationException();
        }

        protected override void OnElementReplaced(ModelElement element)
        {
            throw new InvalidOperationException();
        }

        protected override void OnElementsUpdating(ICollection elements)
        {
            throw new InvalidOperationException();
        }

        protected override void OnElementsUpdated(ICollection elements)
        {
            throw new InvalidOperationException();
        }

        protected override void OnElementsReplacing(ICollection elements)
        {
            throw new InvalidOperationException();
        }

        protected override void OnElementsReplaced(ICollection elements)
        {
            throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Owner of ViewLinks that mirrors ObservableOwner. It uses IsActive with Unlock and Lock where
    /// ObservableOwner uses IsUnsuspended with Resume and Suspend, and exposes its ItemCollection
    /// through CreateRenderer.
    /// </summary>
    public abstract class ItemOwner : TrackedLink
    {
        /// <summary>
        /// Created once in the constructor and assigned nowhere else, so CreateRenderer always
        /// returns the same collection.
        /// </summary>
        private ItemOwner.ItemCollection items;

        protected ItemOwner(ModelElement element, IStorageProvider storage) : base(element, storage)
        {
            items = new ItemOwner.ItemCollection(this);
        }

        /// <summary>
        /// Returns itself, so both an ItemOwner and its ViewLinks resolve to this same object.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override TreeNode CreateDuplicate()
        {
            return this;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public override IItemList CreateRenderer()
        {
            return items;
        }

        /// <summary>
        /// After base unloading, every stored item is unlocked when the owner is active and locked
        /// when it is not. The return stops the unlock path from reaching StopItems.
        /// </summary>
        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            if (IsActive())
            {
                items.StartItems();
                return;
            }
            items.StopItems();
        }

        /// <summary>
        /// This and the next three overrides throw InvalidOperationException, so enabling,
        /// deactivating, disabling and deactivate-and-exit fail on an ItemOwner.
        /// </summary>
        protected override void OnEnabling()
        {
            throw new InvalidOperationException();
        }

        protected override void OnDeactivated()
        {
            throw new InvalidOperationException();
        }

        protected override void OnDisabling()
        {
            throw new InvalidOperationException();
        }

        protected override void OnDeactivatedAndExit()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Virtual hooks where a derived owner can intercept item registration; by default each
        /// forwards to the matching ItemCollection method.
        /// </summary>
        protected virtual void AddItem(CacheBase key, ViewLink link)
        {
            items.StoreItem(key, link);
        }

        protected virtual void ActivateItem(CacheBase key, ViewLink link)
        {
            items.NotifyItemStored(key, link);
        }

        protected virtual void ReplaceItem(CacheBase key, ViewLink link)
        {
            items.NotifyItemReleased(key, link);
        }

        protected virtual void RemoveItem(CacheBase key, ViewLink link)
        {
            items.EraseItem(key, link);
        }

        /// <summary>
        /// Internal entry points called by ViewLink; they route through the virtual hooks so
        /// overrides see every call.
        /// </summary>
        internal void InsertItem(CacheBase key, ViewLink link)
        {
            AddItem(key, link);
        }

        internal void ActivateItemSlot(CacheBase key, ViewLink link)
        {
            ActivateItem(key, link);
        }

        internal void SwapItem(CacheBase key, ViewLink link)
        {
            ReplaceItem(key, link);
        }

        internal void DeleteItem(CacheBase key, ViewLink link)
        {
            RemoveItem(key, link);
        }

        /// <summary>
        /// Keyed store of items with the same lazy, null-means-empty design as ChildCollection.
        /// </summary>
        protected class ItemCollection : IItemList, IFilterCollection, ICollection, IEnumerable
        {
            private ItemOwner owner;
            /// <summary>
            /// Maps CacheBase key to item. It is created on the first StoreItem and never reset to
            /// null.
            /// </summary>
            private IDictionary items;
            private IDictionary handlers;

            private static readonly IList EmptyList = new ArrayList(1);

            public ItemCollection(ItemOwner owner)
            {
                this.owner = owner;
                items = null;
                handlers = null;
            }

            public bool IsSynchronized => false;

            /// <summary>
            /// Locks taken through SyncRoot lock the owning ItemOwner.
            /// </summary>
            public object SyncRoot => owner;

            public int Count => items?.Count ?? 0;

            public void CopyTo(Array array, int index)
            {
                items?.Values.CopyTo(array, index);
            }

            public IEnumerator GetEnumerator() => items?.Values.GetEnumerator() ?? EmptyList.GetEnumerator();

            /// <summary>
            /// Returns null when there is no dictionary or the key is absent, since the
            /// HybridDictionary indexer yields null for a missing key.
            /// </summary>
            public TreeNode GetItem(CacheBase key)
            {
                if (items == null)
                {
                    return null;
                }
                return (TreeNode)items[key];
            }

            public bool ContainsItem(CacheBase key)
            {
                return items != null && items.Contains(key);
            }

            /// <summary>
            /// Uses the context of the item's host as the lookup key and compares the stored value
            /// with ==. It is false when nothing is stored under that key or a different item is
            /// stored there.
            /// </summary>
            public bool Contains2(TreeNode item)
            {
                return items != null && item == items[item.GetHost().GetContext()];
            }

            /// <summary>
            /// Returns the stored item if present. Otherwise it asks the owner's host storage for
            /// the link under this key, which may create one, resolves an entry for the owner's
            /// context, and inserts that entry into the link. The host's storage must be non-null:
            /// NodeLink.GetStorage, for instance, returns null. The new item is not added to this
            /// dictionary; only StoreItem adds.
            /// </summary>
            public TreeNode GetOrCreateItem(CacheBase key)
            {
                TreeNode item = this.GetItem(key);
                if (item == null)
                {
                    ModelElement element = owner.GetHost().GetStorage().GetOrCreateLink(key);
                    item = element.ResolveEntry(owner.GetContext());
                    element.InsertEntry(item);
                }
                return item;
            }

            /// <summary>
            /// The Primary, Secondary, Tertiary and Quaternary observer accessors have empty
            /// bodies; handlers passed to them are not kept, and nothing here raises them.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddPrimaryObserver(CommandHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemovePrimaryObserver(CommandHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddSecondaryObserver(CommandHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveSecondaryObserver(CommandHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddTertiaryObserver(CommandHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveTertiaryObserver(CommandHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddQuaternaryObserver(CommandHandler handler)
            {
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveQuaternaryObserver(CommandHandler handler)
            {
            }

            /// <summary>
            /// Activating handlers go under InsertedKey and are raised by OnItemCreated, at the
            /// start of StoreItem. The field is replaced with AddItemHandler's return value.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddActivatingHandler(StateHandler handler)
            {
                handlers = ItemEvents.AddItemHandler(handlers, ItemEvents.InsertedKey, handler);
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveActivatingHandler(StateHandler handler)
            {
                ItemEvents.RemoveItemHandler(handlers, ItemEvents.InsertedKey, handler);
            }

            /// <summary>
            /// Activated handlers go under RemovedKey and are raised by OnItemUpdated, which runs
            /// when a ViewLink's OnActivated reaches NotifyItemStored.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddActivatedHandler(StateHandler handler)
            {
                handlers = ItemEvents.AddItemHandler(handlers, ItemEvents.RemovedKey, handler);
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveActivatedHandler(StateHandler handler)
            {
                ItemEvents.RemoveItemHandler(handlers, ItemEvents.RemovedKey, handler);
            }

            /// <summary>
            /// Deactivating handlers go under ModifiedKey and are raised by OnItemDeleted, which
            /// runs when a ViewLink's OnDetaching reaches NotifyItemReleased.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddDeactivatingHandler(StateHandler handler)
            {
                handlers = ItemEvents.AddItemHandler(handlers, ItemEvents.ModifiedKey, handler);
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveDeactivatingHandler(StateHandler handler)
            {
                ItemEvents.RemoveItemHandler(handlers, ItemEvents.ModifiedKey, handler);
            }

            /// <summary>
            /// Deactivated handlers go under ResetKey and are raised by OnItemChanged, at the end
            /// of EraseItem.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            public void AddDeactivatedHandler(StateHandler handler)
            {
                handlers = ItemEvents.AddItemHandler(handlers, ItemEvents.ResetKey, handler);
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void RemoveDeactivatedHandler(StateHandler handler)
            {
                ItemEvents.RemoveItemHandler(handlers, ItemEvents.ResetKey, handler);
            }

            /// <summary>
            /// Each raise passes this collection as sender and the item as argument.
            /// </summary>
            protected virtual void OnItemCreated(TreeNode item)
            {
                ItemEvents.RaiseItemEvent(handlers, ItemEvents.InsertedKey, this, item);
            }

            protected virtual void OnItemUpdated(TreeNode item)
            {
                ItemEvents.RaiseItemEvent(handlers, ItemEvents.RemovedKey, this, item);
            }

            protected virtual void OnItemDeleted(TreeNode item)
            {
                ItemEvents.RaiseItemEvent(handlers, ItemEvents.ModifiedKey, this, item);
            }

            protected virtual void OnItemChanged(TreeNode item)
            {
                ItemEvents.RaiseItemEvent(handlers, ItemEvents.ResetKey, this, item);
            }

            /// <summary>
            /// The created event fires before the item is stored, so handlers cannot yet find it by
            /// key. The item is unlocked only if the owner is active, matching StartItems. Add then
            /// throws on a duplicate key, after the event and the unlock have already run.
            /// </summary>
            internal void StoreItem(CacheBase key, TreeNode item)
            {
                OnItemCreated(item);
                if (items == null)
                {
                    items = new HybridDictionary();
                }
                if (owner.IsActive())
                {
                    item.Unlock();
                }
                items.Add(key, item);
            }

            /// <summary>
            /// Notification only; the dictionary is not changed.
            /// </summary>
            internal void NotifyItemStored(CacheBase key, TreeNode item)
            {
                OnItemUpdated(item);
            }

            internal void NotifyItemReleased(CacheBase key, TreeNode item)
            {
                OnItemDeleted(item);
            }

            /// <summary>
            /// With no dictionary, only the event fires. Otherwise the item is locked when the
            /// owner is active, balancing the unlock in StoreItem, and removed by key; a missing
            /// key is a no-op. The event follows the removal.
            /// </summary>
            internal void EraseItem(CacheBase key, TreeNode item)
            {
                if (items != null)
                {
                    if (owner.IsActive())
                    {
                        item.Lock();
                    }
                    items.Remove(key);
                }
                OnItemChanged(item);
            }

            /// <summary>
            /// Unlocks every stored item; called from OnUnloaded when the owner is active. Storing
            /// or erasing during the loop would invalidate the enumerator.
            /// </summary>
            internal void StartItems()
            {
                if (items != null)
                {
                    foreach (object item in items.Values)
                    {
                        ((TreeNode)item).Unlock();
                    }
                }
            }

            /// <summary>
            /// Locks every stored item; called from OnUnloaded when the owner is not active.
            /// </summary>
            internal void StopItems()
            {
                if (items != null)
                {
                    foreach (object item in items.Values)
                    {
                        ((TreeNode)item).Lock();
                    }
                }
            }
        }
    }

    /// <summary>
    /// ReplicaCounter subclass that relays its notifications to a root. Each override runs the base
    /// behaviour and, only if the root's CurrentSelection() is this instance at that moment, calls
    /// a matching Raise method on the root. Hooks for a coming add, remove, update or replace
    /// forward before the base call; their completed counterparts forward after it.
    /// </summary>
    public abstract class ForwardingLink : global::App.Controls.Base.ReplicaCounter
    {
        /// <summary>
        /// Root captured once from source.Root() in the constructor; Root() returns this stored
        /// value rather than asking the source again.
        /// </summary>
        protected readonly ModelAdapter bindingTarget;

        protected ForwardingLink(TrackedCollectionBase source, IStorageRecord record) : base(source, record)
        {
            bindingTarget = source.Root();
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public override ModelAdapter Root()
        {
            return bindingTarget;
        }

        /// <summary>
        /// These start, stop and close overrides forward after the base call, so the root is told
        /// only once the base state change has run.
        /// </summary>
        protected override void RaiseClosedInternal()
        {
            base.RaiseClosedInternal();
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.NotifyItemsChanged();
            }
        }

        protected override void RaiseClosed()
        {
            base.RaiseClosed();
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.NotifyRefreshed();
            }
        }

        protected override void RaiseStarted()
        {
            base.RaiseStarted();
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.NotifyFoldersChanged();
            }
        }

        protected override void RaiseStartedInternal()
        {
            base.RaiseStartedInternal();
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.NotifyComponentsChanged();
            }
        }

        protected override void RaiseStopped()
        {
            base.RaiseStopped();
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.NotifyStatusChanged();
            }
        }

        /// <summary>
        /// Relinking, state-change, load, detach and reattach of an element forward after the base
        /// call.
        /// </summary>
        protected override void OnElementRelinking(ModelElement element)
        {
            base.OnElementRelinking(element);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordNoted(element);
            }
        }

        protected override void OnReplicaStateChanged(ModelElement element)
        {
            base.OnReplicaStateChanged(element);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordCommented(element);
            }
        }

        protected override void LoadEntry(ModelElement element)
        {
            base.LoadEntry(element);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordAssigned(element);
            }
        }

        protected override void OnElementDetached(ModelElement element)
        {
            base.OnElementDetached(element);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordQueued(element);
            }
        }

        protected override void OnElementReattaching(ModelElement element)
        {
            base.OnElementReattaching(element);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordRetried(element);
            }
        }

        /// <summary>
        /// The selection is checked separately before and after the base call. If base changes the
        /// selection, only one half runs. For example, selected before but not after means
        /// RaiseRecordSynced fires but the record is not given its active source. When still
        /// selected afterwards, the element's record gets this element as active source, then
        /// Refreshing, then Refreshed.
        /// </summary>
        protected override void OnReplicaAdded(ModelElement element)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordSynced(element);
            }
            base.OnReplicaAdded(element);
            if (bindingTarget.CurrentSelection() == this)
            {
                element.GetRecord().SetActiveSource(element);
                element.GetRecord().RaiseRefreshing();
                element.GetRecord().RaiseRefreshed();
            }
        }

        /// <summary>
        /// Forwards after the element is added by base.
        /// </summary>
        protected override void OnElementAdded(ModelElement element)
        {
            base.OnElementAdded(element);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordExported(element);
            }
        }

        /// <summary>
        /// Forwards before base removal, while the element is still present.
        /// </summary>
        protected override void OnElementRemoving(ModelElement element)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordImported(element);
            }
            base.OnElementRemoving(element);
        }

        /// <summary>
        /// Reverse of OnReplicaAdded: the record's active source is cleared and refreshed before
        /// base removal, and RaiseRecordValidated fires afterwards if this is still the selection.
        /// </summary>
        protected override void OnReplicaRemoved(ModelElement element)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                element.GetRecord().SetActiveSource(null);
                element.GetRecord().RaiseRefreshing();
                element.GetRecord().RaiseRefreshed();
            }
            base.OnReplicaRemoved(element);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordValidated(element);
            }
        }

        /// <summary>
        /// RaiseRecordPinned fires before base. Afterwards, three separate passes ensure every
        /// record has its source set before any Refreshing, and every Refreshing before any
        /// Refreshed. With elements A and B the order is: set A, set B, Refreshing A, Refreshing B,
        /// Refreshed A, Refreshed B.
        /// </summary>
        protected override void OnReplicasAdded(ICollection elements)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordPinned(elements);
            }
            base.OnReplicasAdded(elements);
            if (bindingTarget.CurrentSelection() == this)
            {
                foreach (ModelElement element in elements)
                {
                    element.GetRecord().SetActiveSource(element);
                }
                foreach (ModelElement element in elements)
                {
                    element.GetRecord().RaiseRefreshing();
                }
                foreach (ModelElement element in elements)
                {
                    element.GetRecord().RaiseRefreshed();
                }
            }
        }

        /// <summary>
        /// Batch add forwards after base.
        /// </summary>
        protected override void OnElementsAdded(ICollection elements)
        {
            base.OnElementsAdded(elements);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordUnpinned(elements);
            }
        }

        /// <summary>
        /// Batch removal forwards before base, while the elements are still present.
        /// </summary>
        protected override void OnElementsRemoving(ICollection elements)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordTagged(elements);
            }
            base.OnElementsRemoving(elements);
        }

        /// <summary>
        /// Same three-pass order as OnReplicasAdded, but with a null source and done before base
        /// removal; RaiseRecordUntagged then fires after base if the selection is unchanged.
        /// </summary>
        protected override void OnReplicasRemoved(ICollection elements)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                foreach (ModelElement element in elements)
                {
                    element.GetRecord().SetActiveSource(null);
                }
                foreach (ModelElement element in elements)
                {
                    element.GetRecord().RaiseRefreshing();
                }
                foreach (ModelElement element in elements)
                {
                    element.GetRecord().RaiseRefreshed();
                }
            }
            base.OnReplicasRemoved(elements);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordUntagged(elements);
            }
        }

        /// <summary>
        /// Update and replace of single elements and batches follow the pairing rule: the -ing hook
        /// forwards first, then base runs; the -ed hook runs base first, then forwards.
        /// </summary>
        protected override void OnElementUpdating(ModelElement element)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordRenamed(element);
            }
            base.OnElementUpdating(element);
        }

        protected override void OnElementUpdated(ModelElement element)
        {
            base.OnElementUpdated(element);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordRelinked(element);
            }
        }

        protected override void OnElementReplacing(ModelElement element)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordShared(element);
            }
            base.OnElementReplacing(element);
        }

        protected override void OnElementReplaced(ModelElement element)
        {
            base.OnElementReplaced(element);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordHidden(element);
            }
        }

        /// <summary>
        /// Batch update starting: the root hears of it before base runs.
        /// </summary>
        protected override void OnElementsUpdating(ICollection elements)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordFlagged(elements);
            }
            base.OnElementsUpdating(elements);
        }

        protected override void OnElementsUpdated(ICollection elements)
        {
            base.OnElementsUpdated(elements);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordUnflagged(elements);
            }
        }

        protected override void OnElementsReplacing(ICollection elements)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordStarred(elements);
            }
            base.OnElementsReplacing(elements);
        }

        protected override void OnElementsReplaced(ICollection elements)
        {
            base.OnElementsReplaced(elements);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseRecordMarked(elements);
            }
        }

        /// <summary>
        /// Node relinking, detaching and reattaching forward after base even though their names
        /// mark an ongoing step.
        /// </summary>
        protected override void OnNodeRelinking(TreeNode entry)
        {
            base.OnNodeRelinking(entry);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemFlushing(entry);
            }
        }

        protected override void OnNodeRelinked(TreeNode entry)
        {
            base.OnNodeRelinked(entry);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemFlushed(entry);
            }
        }

        protected override void OnNodeDetaching(TreeNode entry)
        {
            base.OnNodeDetaching(entry);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemClearing(entry);
            }
        }

        protected override void OnNodeDetached(TreeNode entry)
        {
            base.OnNodeDetached(entry);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemCleared(entry);
            }
        }

        protected override void OnNodeReattaching(TreeNode entry)
        {
            base.OnNodeReattaching(entry);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemSetting(entry);
            }
        }

        /// <summary>
        /// Node adding forwards before base; the matching tracker-added hook forwards after.
        /// </summary>
        protected override void OnNodeAdding(TreeNode entry)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemChanging(entry);
            }
            base.OnNodeAdding(entry);
        }

        protected override void OnTrackerItemAdded(TreeNode entry)
        {
            base.OnTrackerItemAdded(entry);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemChanged(entry);
            }
        }

        /// <summary>
        /// Node removing forwards before base, while the node is still attached; the
        /// tracker-removed hook forwards after.
        /// </summary>
        protected override void OnNodeRemoving(TreeNode entry)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemMoving(entry);
            }
            base.OnNodeRemoving(entry);
        }

        protected override void OnTrackerItemRemoved(TreeNode entry)
        {
            base.OnTrackerItemRemoved(entry);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemMoved(entry);
            }
        }

        /// <summary>
        /// Batch node adding and removing follow the same order: before base for the -ing hook,
        /// after base for the matching tracker hook.
        /// </summary>
        protected override void OnNodesAdding(ICollection entries)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemsSetting(entries);
            }
            base.OnNodesAdding(entries);
        }

        protected override void OnTrackerItemsAdded(ICollection entries)
        {
            base.OnTrackerItemsAdded(entries);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemsSet(entries);
            }
        }

        protected override void OnNodesRemoving(ICollection entries)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemsReplacing(entries);
            }
            base.OnNodesRemoving(entries);
        }

        protected override void OnTrackerItemsRemoved(ICollection entries)
        {
            base.OnTrackerItemsRemoved(entries);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemsReplaced(entries);
            }
        }

        /// <summary>
        /// Node update and replace, single and batch, forward before base in the -ing hook and
        /// after base in the -ed hook.
        /// </summary>
        protected override void OnNodeUpdating(TreeNode entry)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemSwapping(entry);
            }
            base.OnNodeUpdating(entry);
        }

        protected override void OnNodeUpdated(TreeNode entry)
        {
            base.OnNodeUpdated(entry);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemSet(entry);
            }
        }

        protected override void OnNodeReplacing(TreeNode entry)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemReplacing(entry);
            }
            base.OnNodeReplacing(entry);
        }

        protected override void OnNodeReplaced(TreeNode entry)
        {
            base.OnNodeReplaced(entry);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemReplaced(entry);
            }
        }

        /// <summary>
        /// Batch node update starting: forwarded before base.
        /// </summary>
        protected override void OnNodesUpdating(ICollection entries)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemsChanging(entries);
            }
            base.OnNodesUpdating(entries);
        }

        protected override void OnNodesUpdated(ICollection entries)
        {
            base.OnNodesUpdated(entries);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemsChanged(entries);
            }
        }

        protected override void OnNodesReplacing(ICollection entries)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemsMoving(entries);
            }
            base.OnNodesReplacing(entries);
        }

        protected override void OnNodesReplaced(ICollection entries)
        {
            base.OnNodesReplaced(entries);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaiseItemsMoved(entries);
            }
        }

        /// <summary>
        /// Pinning an item forwards after base, unlike the adding hook below.
        /// </summary>
        protected override void OnItemPinned(TreeItem link)
        {
            base.OnItemPinned(link);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairClearing(link);
            }
        }

        /// <summary>
        /// Item add and remove, single and batch, forward before base when starting and after base
        /// when done.
        /// </summary>
        protected override void OnItemAdding(TreeItem link)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairChanging(link);
            }
            base.OnItemAdding(link);
        }

        protected override void OnItemAdded(TreeItem link)
        {
            base.OnItemAdded(link);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairChanged(link);
            }
        }

        protected override void OnItemRemoving(TreeItem link)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairMoving(link);
            }
            base.OnItemRemoving(link);
        }

        protected override void OnItemRemoved(TreeItem link)
        {
            base.OnItemRemoved(link);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairMoved(link);
            }
        }

        /// <summary>
        /// Batch item adding: forwarded before base.
        /// </summary>
        protected override void OnItemsAdding(ICollection links)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairsChanging(links);
            }
            base.OnItemsAdding(links);
        }

        protected override void OnItemsAdded(ICollection links)
        {
            base.OnItemsAdded(links);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairsChanged(links);
            }
        }

        protected override void OnItemsRemoving(ICollection links)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairsMoving(links);
            }
            base.OnItemsRemoving(links);
        }

        protected override void OnItemsRemoved(ICollection links)
        {
            base.OnItemsRemoved(links);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairsMoved(links);
            }
        }

        /// <summary>
        /// Handled forwards before base and changed after; deleted forwards before and moved after.
        /// Each pair forwards to the root's setting/set and replacing/replaced pair events.
        /// </summary>
        protected override void OnItemHandled(TreeItem link)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairSetting(link);
            }
            base.OnItemHandled(link);
        }

        protected override void OnItemChanged(TreeItem link)
        {
            base.OnItemChanged(link);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairSet(link);
            }
        }

        protected override void OnItemDeleted(TreeItem link)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairReplacing(link);
            }
            base.OnItemDeleted(link);
        }

        protected override void OnItemMoved(TreeItem link)
        {
            base.OnItemMoved(link);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairReplaced(link);
            }
        }

        /// <summary>
        /// Batch renamed and locked forward before base; copied and unlocked forward after base,
        /// each to the matching pair-batch event on the root.
        /// </summary>
        protected override void OnItemsRenamed(ICollection links)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairsSetting(links);
            }
            base.OnItemsRenamed(links);
        }

        protected override void OnItemsCopied(ICollection links)
        {
            base.OnItemsCopied(links);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairsSet(links);
            }
        }

        protected override void OnItemsLocked(ICollection links)
        {
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairsReplacing(links);
            }
            base.OnItemsLocked(links);
        }

        /// <summary>
        /// Last of the relays: base unlocking runs first, then RaisePairsReplaced fires only if
        /// this is still the root's current selection.
        /// </summary>
        protected override void OnItemsUnlocked(ICollection links)
        {
            base.OnItemsUnlocked(links);
            if (bindingTarget.CurrentSelection() == this)
            {
                bindingTarget.RaisePairsReplaced(links);
            }
        }
    }
}
