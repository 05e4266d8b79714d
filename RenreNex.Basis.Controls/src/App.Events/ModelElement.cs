/*
 * Models an element that keeps two registries: child TreeNodes, stored as tags on each node's
 * provider under a key private to a ChildCollection, and TreeItem links, stored in a Hashtable
 * keyed by provider inside a LinkCollection. Structural changes go through paired hooks. The
 * insert, detach and deactivate methods step a node through registration, its own callbacks and
 * notifications, and each hook forwards the event to the owning CacheBase and to the collection's
 * subscribers in a fixed order. Reference, suspension and hold counters raise the loading,
 * unloading and expiring hooks when they cross zero, and those hooks report to the cache only
 * while the element is active. Internal wrapper methods let other code in the assembly reach the
 * protected hooks and lookups.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Threading;
using App.Contexts;
using App.TreeNodes;
using Core;
using Nodes;
using ItemAddedHandler = App.TreeNodes.ItemAddedHandler;
using ItemChangedHandler = App.TreeNodes.ItemChangedHandler;

namespace App.Events
{
    /// <summary>
    /// Abstract base for a model element. It keeps its child entries in a ChildCollection and its
    /// links in a LinkCollection. It counts references, suspensions and holds, and reports state
    /// changes both to its own listeners and to the owning CacheBase.
    /// </summary>
    public abstract class ModelElement
    {
        /// <summary>
        /// Written only by SetActive. While it is false, the state hooks still notify the element's
        /// own listeners but skip the report to the context.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Written by SetVisible. ResolveAllEntries sets it on shared elements it finds or obtains
        /// from the cache.
        /// </summary>
        private bool isVisible;
        private bool isSelected;
        private bool isExpanded;
        /// <summary>
        /// Changed by AddReference and ReleaseReference. No lower bound is enforced, so unmatched
        /// releases drive it negative.
        /// </summary>
        private long referenceCount;
        /// <summary>
        /// Changed by Hold, HoldBy, Release and ReleaseBy. The by-amount forms take an int that is
        /// widened to long before the arithmetic.
        /// </summary>
        private long holdCount;
        /// <summary>
        /// Stays null until GetAttributes first runs.
        /// </summary>
        private IDictionary attributes;
        /// <summary>
        /// Receives node, link and state notifications from the hooks below. It is assigned once in
        /// the constructor and never checked for null, so a null context fails at the first hook
        /// that calls into it.
        /// </summary>
        protected readonly CacheBase context;
        /// <summary>
        /// Besides identifying the element, its GetOwner() supplies the provider sequence that
        /// ChildEnumerator walks.
        /// </summary>
        protected readonly INodeSource key;
        private ChildCollection children;
        private LinkCollection links;
        /// <summary>
        /// Each handler field holds a multicast delegate or null. All of them are written only
        /// through Subscribe and Unsubscribe, so concurrent add and remove calls do not drop each
        /// other.
        /// </summary>
        private EventHandler changedHandler;
        private EventHandler updatedHandler;
        private EventHandler activatingHandler;
        private EventHandler deactivatingHandler;
        private EventHandler loadingHandler;
        private EventHandler unloadingHandler;
        private EventHandler expiringHandler;
        private EventHandler refreshingHandler;

        /// <summary>
        /// ToString relies on GetTypeDescriptor. Every other abstract member here is supplied by
        /// the subclass for its callers.
        /// </summary>
        public abstract ModelElement GetOwner();
        public abstract IKeyedStore GetStorage();
        public abstract WrappedCollection GetRecord();
        public abstract bool IsLoaded();
        public abstract bool IsReady();
        public abstract NamePath GetTypeDescriptor();
        /// <summary>
        /// This is the single factory behind every create path in the class: GetOrCreateEntry,
        /// ResolveReference, ResolveOrCreateReference, CreateEntryList, GetOrCreateEntries,
        /// ResolveEntries and ResolveAllEntries. It only builds the node. Registration in children
        /// happens later, if at all, through InsertEntryCore or InsertEntriesCore.
        /// </summary>
        protected abstract TreeNode CreateEntry(IStorageProvider provider);

        /// <summary>The logger of the element's actions: none, unless a subclass gives one.</summary>
        public virtual ActionLogger GetLogger()
        {
            return null;
        }

        /// <summary>
        /// Starts at 1, so a new element is suspended and IsUnsuspended() stays false until Resume
        /// is called once. The Resume that brings the count from 1 to 0 raises OnUnloading.
        /// </summary>
        private long suspendCount = 1L;

        protected ModelElement(CacheBase context, INodeSource key)
        {
            this.context = context;
            this.key = key;
            // Both collections keep this element as owner and return it from SyncRoot, so locking
            // either collection's SyncRoot locks the same object as locking the element.
            children = this.CreateChildCollection();
            links = this.CreateLinkCollection();
        }

        /// <summary>
        /// Lock-free add. The field is swapped only if it still holds the delegate the combine was
        /// built from. If another thread changed it in between, CompareExchange returns the newer
        /// value and the loop combines again on top of it, so no concurrent subscription is lost.
        /// </summary>
        private static void Subscribe<T>(ref T field, T value) where T : Delegate
        {
            T current = field;
            T previous;
            do
            {
                previous = current;
                // Delegate.Combine with a null first argument returns value itself, so the first
                // subscriber needs no special case.
                T combined = (T)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref field, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }

        /// <summary>
        /// Same compare-and-swap loop as Subscribe. A concurrent add or remove makes this retry on
        /// the latest list, not overwrite it.
        /// </summary>
        private static void Unsubscribe<T>(ref T field, T value) where T : Delegate
        {
            T current = field;
            T previous;
            do
            {
                previous = current;
                // Delegate.Remove returns null once the last handler is gone, which the raise
                // methods treat as having no listeners.
                T reduced = (T)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref field, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }

        /// <summary>
        /// Called from the base constructor, before any derived constructor body runs. An override
        /// must not rely on fields that the derived class sets there.
        /// </summary>
        protected virtual ChildCollection CreateChildCollection()
        {
            // The ChildCollection constructor only stores the owner and zeroes its counters, so it
            // does not call back into the half-built element.
            return new ChildCollection(this);
        }

        protected virtual LinkCollection CreateLinkCollection()
        {
            return new LinkCollection(this);
        }

        /// <summary>
        /// Created on first use, so elements that never store attributes allocate nothing.
        /// HybridDictionary keeps a small list and switches to a hash table as it grows.
        /// </summary>
        public IDictionary GetAttributes()
        {
            // After the first call, the same dictionary instance is returned every time, so a
            // caller may keep the reference and change it directly.
            if (attributes == null)
            {
                attributes = new HybridDictionary();
            }
            return attributes;
        }

        public CacheBase GetContext() { return context; }
        public IElementCollection GetChildren() { return children; }
        public IStorageIndexer GetLinks() { return links; }
        public INodeSource GetKey() { return key; }
        public bool IsSelected() { return isSelected; }
        public bool IsExpanded() { return isExpanded; }
        /// <summary>
        /// True whenever the count is non-zero. Only the transitions into and out of zero raise
        /// notifications.
        /// </summary>
        public bool HasReferences() { return referenceCount != 0L; }
        /// <summary>
        /// Reads false right after construction and becomes true only after a Resume that leaves
        /// the count at exactly zero.
        /// </summary>
        public bool IsUnsuspended() { return suspendCount == 0L; }
        /// <summary>
        /// Reads true right after construction, because holdCount starts at zero. A negative count
        /// from extra releases also reads false.
        /// </summary>
        public bool IsUnheld() { return holdCount == 0L; }

        /// <summary>
        /// Delegate.Combine returns the other argument when one is null, so adding null leaves the
        /// list unchanged. Delegate.Remove returns the source unchanged when the handler is not in
        /// it, so removing an unknown handler has no effect.
        /// </summary>
        public void AddChangedHandler(EventHandler value) { Subscribe(ref changedHandler, value); }
        public void RemoveChangedHandler(EventHandler value) { Unsubscribe(ref changedHandler, value); }
        public void AddUpdatedHandler(EventHandler value) { Subscribe(ref updatedHandler, value); }
        public void RemoveUpdatedHandler(EventHandler value) { Unsubscribe(ref updatedHandler, value); }
        public void AddActivatingHandler(EventHandler value) { Subscribe(ref activatingHandler, value); }
        public void RemoveActivatingHandler(EventHandler value) { Unsubscribe(ref activatingHandler, value); }
        public void AddDeactivatingHandler(EventHandler value) { Subscribe(ref deactivatingHandler, value); }
        public void RemoveDeactivatingHandler(EventHandler value) { Unsubscribe(ref deactivatingHandler, value); }
        public void AddLoadingHandler(EventHandler value) { Subscribe(ref loadingHandler, value); }
        public void RemoveLoadingHandler(EventHandler value) { Unsubscribe(ref loadingHandler, value); }
        public void AddUnloadingHandler(EventHandler value) { Subscribe(ref unloadingHandler, value); }
        public void RemoveUnloadingHandler(EventHandler value) { Unsubscribe(ref unloadingHandler, value); }
        public void AddExpiringHandler(EventHandler value) { Subscribe(ref expiringHandler, value); }
        public void RemoveExpiringHandler(EventHandler value) { Unsubscribe(ref expiringHandler, value); }
        public void AddRefreshingHandler(EventHandler value) { Subscribe(ref refreshingHandler, value); }
        public void RemoveRefreshingHandler(EventHandler value) { Unsubscribe(ref refreshingHandler, value); }

        /// <summary>
        /// Protected internal, so subclasses and other code in the assembly can read the flags that
        /// SetActive and SetVisible write.
        /// </summary>
        protected internal bool IsActive() { return isActive; }
        protected internal bool IsVisible() { return isVisible; }

        /// <summary>
        /// These hooks are empty by default. InvokePrepare, InvokeCommit, InvokeRollback and
        /// InvokeFinish forward to them, and a subclass overrides whichever it needs.
        /// </summary>
        protected virtual void OnPrepare() { }
        protected virtual void OnCommit() { }
        protected virtual void OnRollback() { }
        protected virtual void OnFinish() { }

        protected virtual void OnChanged()
        {
            // Copy the delegate to a local before testing it if this may run while other threads
            // subscribe; the field can become null between the test and the call.
            if (changedHandler != null)
            {
                changedHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same body as OnChanged, but InvokeChangedCore reaches this method while InvokeChanged
        /// reaches OnChanged, so a subclass can change one path without the other.
        /// </summary>
        protected virtual void RaiseChanged()
        {
            if (changedHandler != null)
            {
                changedHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same pairing as the changed hooks: InvokeUpdated reaches OnUpdated and InvokeUpdatedCore
        /// reaches RaiseUpdated, each overridable on its own.
        /// </summary>
        protected virtual void OnUpdated()
        {
            if (updatedHandler != null)
            {
                updatedHandler(this, EventArgs.Empty);
            }
        }

        protected virtual void RaiseUpdated()
        {
            if (updatedHandler != null)
            {
                updatedHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// isActive is read after the listeners return, so a listener that calls SetActive decides
        /// whether the context hears NotifyElementRelinking.
        /// </summary>
        protected virtual void OnActivating()
        {
            if (activatingHandler != null)
            {
                activatingHandler(this, EventArgs.Empty);
            }
            // Listeners are told first. The cache is told only while the element is active, so
            // inactive elements change state without being tracked.
            if (isActive)
            {
                context.NotifyElementRelinking(this);
            }
        }

        /// <summary>
        /// The deactivating hook follows the same listener-then-context order and reports
        /// NotifyReplicaStateChanged to the cache.
        /// </summary>
        protected virtual void OnDeactivating()
        {
            if (deactivatingHandler != null)
            {
                deactivatingHandler(this, EventArgs.Empty);
            }
            if (isActive)
            {
                context.NotifyReplicaStateChanged(this);
            }
        }

        /// <summary>
        /// Reached from AddReference on the 0 to 1 step and from ReleaseReference when the count
        /// reaches 0. It reports NotifyElementDetaching to the cache while active.
        /// </summary>
        protected virtual void OnLoading()
        {
            if (loadingHandler != null)
            {
                loadingHandler(this, EventArgs.Empty);
            }
            if (isActive)
            {
                context.NotifyElementDetaching(this);
            }
        }

        /// <summary>
        /// Reached from Suspend and Resume on the steps that leave or reach zero. It reports
        /// NotifyElementDetached to the cache while active.
        /// </summary>
        protected virtual void OnUnloading()
        {
            if (unloadingHandler != null)
            {
                unloadingHandler(this, EventArgs.Empty);
            }
            if (isActive)
            {
                context.NotifyElementDetached(this);
            }
        }

        /// <summary>
        /// Reached from Hold, HoldBy, Release and ReleaseBy. It reports NotifyElementReattaching to
        /// the cache while active.
        /// </summary>
        protected virtual void OnExpiring()
        {
            if (expiringHandler != null)
            {
                expiringHandler(this, EventArgs.Empty);
            }
            if (isActive)
            {
                context.NotifyElementReattaching(this);
            }
        }

        /// <summary>
        /// Unlike the other state hooks, this one only notifies listeners and never reports to the
        /// context.
        /// </summary>
        protected virtual void OnRefreshing()
        {
            if (refreshingHandler != null)
            {
                refreshingHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The hooks from here to OnEntryReplacing tell the context first and then the matching
        /// ChildCollection raise. None of them changes the children registry, so the node's
        /// registration is the same before and after.
        /// </summary>
        protected virtual void OnEntryAdding(TreeNode node)
        {
            context.NotifyNodeRelinking(node);
            children.RaiseEntryRelinking(node);
        }

        protected virtual void OnEntryRemoving(TreeNode node)
        {
            context.NotifyNodeRelinked(node);
            children.RaiseEntryRelinked(node);
        }

        protected virtual void OnEntryInserted(TreeNode node)
        {
            context.NotifyNodeDetaching(node);
            children.RaiseEntryDetaching(node);
        }

        protected virtual void OnEntryDeleted(TreeNode node)
        {
            context.NotifyNodeDetached(node);
            children.RaiseEntryDetached(node);
        }

        protected virtual void OnEntryUpdating(TreeNode node)
        {
            context.NotifyNodeReattaching(node);
            children.RaiseEntryReattaching(node);
        }

        protected virtual void OnEntryUpdated(TreeNode node)
        {
            context.NotifyNodeReattached(node);
            children.RaiseEntryReattached(node);
        }

        protected virtual void OnEntryReplacing(TreeNode node)
        {
            context.NotifyNodeFlushing(node);
            children.RaiseEntryFlushing(node);
        }

        /// <summary>
        /// This is the registration step of InsertEntryCore. AddEntry raises the collection's
        /// activating handler, writes the tag and bumps count and version, and only then does the
        /// context get NotifyNodeAdding, with the node already findable by key.
        /// </summary>
        protected virtual void OnEntryRelinking(TreeNode node)
        {
            children.AddEntry(node);
            context.NotifyNodeAdding(node);
        }

        /// <summary>
        /// Final insert step: the context hears NotifyNodeAdded before the collection's activated
        /// handler runs.
        /// </summary>
        protected virtual void OnEntryDetaching(TreeNode node)
        {
            context.NotifyNodeAdded(node);
            children.RaiseEntryAdded(node);
        }

        /// <summary>
        /// First step of DetachEntryCore. The collection's deactivating listeners hear before the
        /// context's NotifyNodeRemoving, and the node is still registered for both.
        /// </summary>
        protected virtual void OnEntryReattaching(TreeNode node)
        {
            children.RaiseEntryRemoving(node);
            context.NotifyNodeRemoving(node);
        }

        /// <summary>
        /// The context gets NotifyNodeRemoved while the tag is still present. RemoveEntry then
        /// drops the tag, lowers count and raises the deactivated handler.
        /// </summary>
        protected virtual void OnEntryCommitting(TreeNode node)
        {
            context.NotifyNodeRemoved(node);
            children.RemoveEntry(node);
        }

        /// <summary>
        /// AddEntries raises primaryObserver once and tags every node. The context's
        /// DeactivateItems then receives the same collection, already registered.
        /// </summary>
        protected virtual void OnEntriesAdding(ICollection nodes)
        {
            children.AddEntries(nodes);
            context.DeactivateItems(nodes);
        }

        /// <summary>
        /// Final step of a batch insert: context.ResolveItemsCore runs, then secondaryObserver,
        /// each once for the whole batch.
        /// </summary>
        protected virtual void OnEntriesRemoving(ICollection nodes)
        {
            context.ResolveItemsCore(nodes);
            children.RaiseEntriesAdded(nodes);
        }

        /// <summary>
        /// First step of a batch detach: tertiaryObserver and then context.LookupItemsCore see the
        /// batch while every node is still registered.
        /// </summary>
        protected virtual void OnEntriesInserted(ICollection nodes)
        {
            children.RaiseEntriesRemoving(nodes);
            context.LookupItemsCore(nodes);
        }

        /// <summary>
        /// context.ActivateItemsCore runs while the tags still exist. RemoveEntries then untags
        /// every node and raises quaternaryObserver once.
        /// </summary>
        protected virtual void OnEntriesDeleted(ICollection nodes)
        {
            context.ActivateItemsCore(nodes);
            children.RemoveEntries(nodes);
        }

        /// <summary>
        /// For the update and replace pairs, the before-events reach the collection first and then
        /// the context, and the after-events reach the context first and then the collection. None
        /// of them touches the registry.
        /// </summary>
        protected virtual void OnEntryCommitted(TreeNode node)
        {
            children.RaiseEntryUpdating(node);
            context.NotifyNodeUpdating(node);
        }

        protected virtual void OnEntryFlushing(TreeNode node)
        {
            context.NotifyNodeUpdated(node);
            children.RaiseEntryUpdated(node);
        }

        protected virtual void OnEntryFlushed(TreeNode node)
        {
            children.RaiseEntryReplacing(node);
            context.NotifyNodeReplacing(node);
        }

        protected virtual void OnEntryFinishing(TreeNode node)
        {
            context.NotifyNodeReplaced(node);
            children.RaiseEntryReplaced(node);
        }

        /// <summary>
        /// The batch update and replace hooks keep the same rule: collection first for the
        /// before-event, context first for the after-event.
        /// </summary>
        protected virtual void OnEntriesUpdating(ICollection nodes)
        {
            children.RaiseEntriesUpdating(nodes);
            context.DeactivateItemsCore(nodes);
        }

        protected virtual void OnEntriesUpdated(ICollection nodes)
        {
            context.NotifyNodesUpdated(nodes);
            children.RaiseEntriesUpdated(nodes);
        }

        protected virtual void OnEntriesReplacing(ICollection nodes)
        {
            children.RaiseEntriesReplacing(nodes);
            context.OnCollectionAddedCore(nodes);
        }

        protected virtual void OnEntriesRelinking(ICollection nodes)
        {
            context.OnCollectionRemovingCore(nodes);
            children.RaiseEntriesReplaced(nodes);
        }

        /// <summary>
        /// Link hooks mirror the entry hooks. By default only OnLinkInserted, OnLinkUpdated,
        /// OnLinkEntriesAdding and OnLinkEntriesDeleted change the link table. The rest only relay
        /// notifications.
        /// </summary>
        protected virtual void OnLinkAdding(TreeItem item)
        {
            context.NotifyItemPinned(item);
            links.RaiseLinkFlushing(item);
        }

        protected virtual void OnLinkRemoving(TreeItem item)
        {
            context.NotifyItemTagged(item);
            links.RaiseLinkRelinking(item);
        }

        /// <summary>
        /// AddLink raises openHandler and then stores the item. The context's NotifyItemAdding
        /// therefore sees the link already present, unless the Hashtable add threw first.
        /// </summary>
        protected virtual void OnLinkInserted(TreeItem item)
        {
            links.AddLink(item);
            context.NotifyItemAdding(item);
        }

        protected virtual void OnLinkDeleted(TreeItem item)
        {
            context.NotifyItemAdded(item);
            links.RaiseLinkAdded(item);
        }

        protected virtual void OnLinkUpdating(TreeItem item)
        {
            links.RaiseLinkRemoving(item);
            context.NotifyItemRemoving(item);
        }

        /// <summary>
        /// The context hears NotifyItemRemoved while the link is still in the table. RemoveLink
        /// then drops it and raises loadHandler.
        /// </summary>
        protected virtual void OnLinkUpdated(TreeItem item)
        {
            context.NotifyItemRemoved(item);
            links.RemoveLink(item);
        }

        /// <summary>
        /// AddLinks raises startHandler and stores every item before context.RemoveItemsCore
        /// receives the batch.
        /// </summary>
        protected virtual void OnLinkEntriesAdding(ICollection items)
        {
            links.AddLinks(items);
            context.RemoveItemsCore(items);
        }

        protected virtual void OnLinkEntriesRemoving(ICollection items)
        {
            context.NotifyItemsAdded(items);
            links.RaiseLinksAdded(items);
        }

        protected virtual void OnLinkEntriesInserted(ICollection items)
        {
            links.RaiseLinksRemoving(items);
            context.NotifyItemsRemoving(items);
        }

        /// <summary>
        /// context.NotifyItemsRemoved runs before RemoveLinks takes the items out and raises
        /// resumeHandler.
        /// </summary>
        protected virtual void OnLinkEntriesDeleted(ICollection items)
        {
            context.NotifyItemsRemoved(items);
            links.RemoveLinks(items);
        }

        protected virtual void OnLinkReplacing(TreeItem item)
        {
            links.RaiseLinkUpdating(item);
            context.NotifyItemHandled(item);
        }

        protected virtual void OnLinkRelinking(TreeItem item)
        {
            context.NotifyItemChanged(item);
            links.RaiseLinkUpdated(item);
        }

        protected virtual void OnLinkDetaching(TreeItem item)
        {
            links.RaiseLinkReplacing(item);
            context.NotifyItemDeleted(item);
        }

        protected virtual void OnLinkReattaching(TreeItem item)
        {
            context.NotifyItemMoved(item);
            links.RaiseLinkReplaced(item);
        }

        protected virtual void OnLinkEntriesUpdating(ICollection items)
        {
            links.RaiseLinksUpdating(items);
            context.NotifyItemsRenamed(items);
        }

        protected virtual void OnLinkEntriesUpdated(ICollection items)
        {
            context.NotifyItemsCopied(items);
            links.RaiseLinksUpdated(items);
        }

        protected virtual void OnLinkEntriesReplacing(ICollection items)
        {
            links.RaiseLinksReplacing(items);
            context.NotifyItemsLocked(items);
        }

        protected virtual void OnLinkEntriesRelinking(ICollection items)
        {
            context.NotifyItemsUnlocked(items);
            links.RaiseLinksReplaced(items);
        }

        /// <summary>
        /// The text depends only on the subclass's GetTypeDescriptor, not on the key, counters or
        /// flags.
        /// </summary>
        public override string ToString()
        {
            return NamePath.ToText(this.GetTypeDescriptor());
        }

        /// <summary>
        /// Only the 0 to 1 transition raises OnLoading. Later calls just count; for example, three
        /// AddReference calls raise it once.
        /// </summary>
        public void AddReference()
        {
            // The count is raised before OnLoading runs, so a listener calling HasReferences
            // already sees true.
            long previous = referenceCount;
            referenceCount = previous + 1L;
            if (previous == 0L)
            {
                this.OnLoading();
            }
        }

        /// <summary>
        /// Raises OnLoading only when the count lands exactly on zero. A release without a matching
        /// AddReference leaves the count negative, and HasReferences then reports true.
        /// </summary>
        public void ReleaseReference()
        {
            // Both transitions raise the same OnLoading, so a listener tells them apart with
            // HasReferences. Example: going 0 to 1 fires, 1 to 2 and 2 to 1 are silent, and 1 to 0
            // fires again with HasReferences now false.
            long current = referenceCount - 1L;
            referenceCount = current;
            if (current == 0L)
            {
                this.OnLoading();
            }
        }

        /// <summary>
        /// Nested suspensions are counted. Only the first one after a fully resumed state raises
        /// OnUnloading.
        /// </summary>
        public void Suspend()
        {
            // Example from the initial count of 1: Suspend takes it to 2 without firing. Only
            // after Resume has brought it to 0 does a later Suspend fire OnUnloading again.
            long previous = suspendCount;
            suspendCount = previous + 1L;
            if (previous == 0L)
            {
                this.OnUnloading();
            }
        }

        /// <summary>
        /// Each Suspend needs a matching Resume, plus one extra for the initial count of 1 set at
        /// construction.
        /// </summary>
        public void Resume()
        {
            // A listener reads IsUnsuspended to tell the edges apart: true after Resume reaches 0,
            // false after Suspend leaves 0. Resume past zero goes negative, and a later Suspend
            // back up to 0 does not fire, since Suspend tests the old value.
            long current = suspendCount - 1L;
            suspendCount = current;
            if (current == 0L)
            {
                this.OnUnloading();
            }
        }

        /// <summary>
        /// Holds are counted, and only the 0 to 1 transition raises OnExpiring.
        /// </summary>
        protected void Hold()
        {
            // Hold and the other hold methods are protected, so the count changes only from this
            // class or a subclass. A listener of OnExpiring reads IsUnheld to learn which edge
            // fired.
            long previous = holdCount;
            holdCount = previous + 1L;
            if (previous == 0L)
            {
                this.OnExpiring();
            }
        }

        /// <summary>
        /// After adding, the count equals amount only if it was zero before. For example, 0 + 3 = 3
        /// fires, but 2 + 3 = 5 does not.
        /// </summary>
        protected void HoldBy(int amount)
        {
            // Edge cases: HoldBy(0) on a zero count leaves it at 0 and still fires, because 0
            // equals the amount. From 0, HoldBy(-2) gives -2, which also equals the amount and
            // fires.
            if ((holdCount += amount) == amount)
            {
                this.OnExpiring();
            }
        }

        /// <summary>
        /// OnExpiring fires when the last hold is released, so it marks both the first hold and the
        /// final release.
        /// </summary>
        protected void Release()
        {
            // Releasing below zero goes negative without firing. A later Hold then starts from a
            // negative value and does not fire either, because it tests for a previous value of
            // exactly zero.
            long current = holdCount - 1L;
            holdCount = current;
            if (current == 0L)
            {
                this.OnExpiring();
            }
        }

        /// <summary>
        /// Fires only when the subtraction lands exactly on zero. For example, 3 - 3 fires, 5 - 3 =
        /// 2 does not, and 2 - 3 = -1 skips zero and never fires.
        /// </summary>
        protected void ReleaseBy(int amount)
        {
            // ReleaseBy(0) on a zero count fires, since 0 - 0 is 0.
            if ((holdCount -= amount) == 0L)
            {
                this.OnExpiring();
            }
        }

        /// <summary>
        /// Looks up only; returns null when no entry is registered for the provider, including a
        /// null provider.
        /// </summary>
        protected TreeNode FindEntry(IStorageProvider provider)
        {
            return children.GetItemByKey(provider);
        }

        /// <summary>
        /// An entry that already exists is made visible again and returned as it is. Only a new
        /// entry goes through InsertEntryCore, so listeners never see the same node inserted twice.
        /// </summary>
        protected TreeNode GetOrCreateEntry(IStorageProvider provider)
        {
            TreeNode node = children.GetItemByKey(provider);
            if (node == null)
            {
                // The new node is not findable by key yet. It becomes so during InsertEntryCore,
                // when OnEntryRelinking writes the tag.
                node = this.CreateEntry(provider);
                // Visibility is set before insertion, so insert listeners already see the node as
                // visible.
                node.SetVisible(true);
                this.InsertEntryCore(node);
            }
            else
            {
                // An existing node gets no insert notifications here, only the visibility flag.
                node.SetVisible(true);
            }
            return node;
        }

        /// <summary>
        /// SlotPair holds a shared element in the first slot or a local node in the second, never
        /// both. INodeSource providers are resolved through the cache; any other provider gets a
        /// fresh local node that is not registered.
        /// </summary>
        protected SlotPair ResolveReference(IStorageProvider provider)
        {
            if (!(provider is INodeSource))
            {
                // The local node is neither registered in children nor inserted, so each call for
                // the same provider creates another node. A null provider also lands here, because
                // null is not an INodeSource.
                return new SlotPair(null, this.CreateEntry(provider));
            }
            return new SlotPair(context.FindItemInternal(provider as INodeSource), null);
        }

        /// <summary>
        /// Lookup only. Either slot may come back null when nothing is cached or registered for the
        /// provider.
        /// </summary>
        protected SlotPair ResolveCachedReference(IStorageProvider provider)
        {
            if (!(provider is INodeSource))
            {
                // A null provider reaches this branch and yields a pair of two nulls, because
                // GetItemByKey returns null for it.
                return new SlotPair(null, children.GetItemByKey(provider));
            }
            return new SlotPair(context.LoadEntryByKey(provider as INodeSource), null);
        }

        /// <summary>
        /// Shared providers go to the cache's EnsureEntry. Local ones follow the same find, create
        /// and insert steps as GetOrCreateEntry.
        /// </summary>
        protected SlotPair ResolveOrCreateReference(IStorageProvider provider)
        {
            if (provider is INodeSource)
            {
                // Creation or lookup of shared elements is left to the cache's EnsureEntry. This
                // element's children are not touched on this path.
                return new SlotPair(context.EnsureEntry(provider as INodeSource), null);
            }
            TreeNode node = children.GetItemByKey(provider);
            if (node == null)
            {
                node = this.CreateEntry(provider);
                node.SetVisible(true);
                this.InsertEntryCore(node);
            }
            else
            {
                node.SetVisible(true);
            }
            return new SlotPair(null, node);
        }

        /// <summary>
        /// Nodes built here are not registered in the children collection and receive no hold or
        /// selection; the caller must insert them.
        /// </summary>
        protected ICollection CreateEntryList(ICollection providers)
        {
            // The foreach casts each element to IStorageProvider, so an element of another type
            // throws InvalidCastException. An empty input yields an empty list.
            IList result = new ArrayList(providers.Count);
            foreach (IStorageProvider provider in providers)
            {
                result.Add(this.CreateEntry(provider));
            }
            return result;
        }

        /// <summary>
        /// A missing entry adds null, so the result stays aligned index for index with providers.
        /// </summary>
        protected ICollection FindEntryList(ICollection providers)
        {
            // Example: providers p1, p2, p3 with only p2 registered give null, n2, null.
            IList result = new ArrayList(providers.Count);
            foreach (IStorageProvider provider in providers)
            {
                result.Add(children.GetItemByKey(provider));
            }
            return result;
        }

        /// <summary>
        /// Found and created nodes are returned in provider order. The new ones are inserted
        /// together after the loop, so listeners get one batch notification, not one per node.
        /// </summary>
        protected ICollection GetOrCreateEntries(ICollection providers)
        {
            IList result = new ArrayList(providers.Count);
            IList created = null;
            foreach (IStorageProvider provider in providers)
            {
                TreeNode node = children.GetItemByKey(provider);
                if (node == null)
                {
                    node = this.CreateEntry(provider);
                    node.SetVisible(true);
                    if (created == null)
                    {
                        // Sized for the providers not yet visited, counting the current one. For
                        // example, with 5 providers and 2 found before the first miss, the
                        // capacity is 5 - 2 = 3.
                        created = new ArrayList(providers.Count - result.Count);
                    }
                    created.Add(node);
                }
                else
                {
                    node.SetVisible(true);
                }
                result.Add(node);
            }
            // When every provider was already registered, created stays null and no insert hook
            // runs at all.
            if (created != null)
            {
                // Created nodes go through one InsertEntriesCore call in the order they were met,
                // so the batch notifications list them in provider order.
                this.InsertEntriesCore(created);
            }
            return result;
        }

        /// <summary>
        /// Splits providers into cache-backed elements and local nodes, keeping each group's
        /// relative order. A list stays null if no provider of its kind was present, so callers
        /// must check both parts.
        /// </summary>
        protected CollectionPair ResolveEntries(ICollection providers)
        {
            // Example: S1, L1, S2, where S marks an INodeSource, gives shared with the elements
            // for S1 and S2 and local with one new node for L1. That node is not registered in
            // children.
            IList shared = null;
            IList local = null;
            foreach (IStorageProvider provider in providers)
            {
                if (provider is INodeSource)
                {
                    if (shared == null)
                    {
                        // Each list is sized for the whole input, so the split may over-allocate
                        // but needs no regrowth.
                        shared = new ArrayList(providers.Count);
                    }
                    shared.Add(context.FindItemInternal(provider as INodeSource));
                }
                else
                {
                    if (local == null)
                    {
                        local = new ArrayList(providers.Count);
                    }
                    local.Add(this.CreateEntry(provider));
                }
            }
            return new CollectionPair(shared, local);
        }

        /// <summary>
        /// Same split as ResolveEntries but without creating anything; missing items appear as null
        /// entries in their list.
        /// </summary>
        protected CollectionPair ResolveCachedEntries(ICollection providers)
        {
            IList shared = null;
            IList local = null;
            foreach (IStorageProvider provider in providers)
            {
                if (provider is INodeSource)
                {
                    if (shared == null)
                    {
                        shared = new ArrayList(providers.Count);
                    }
                    // A null from LoadEntryByKey is kept in place, so each list stays aligned with
                    // the providers of its own kind.
                    shared.Add(context.LoadEntryByKey(provider as INodeSource));
                }
                else
                {
                    if (local == null)
                    {
                        local = new ArrayList(providers.Count);
                    }
                    local.Add(children.GetItemByKey(provider));
                }
            }
            return new CollectionPair(shared, local);
        }

        /// <summary>
        /// Finds or creates each item, making every one visible. New local nodes are inserted into
        /// this element before new shared elements are handed to the cache, and each group is
        /// inserted as a single batch.
        /// </summary>
        protected CollectionPair ResolveAllEntries(ICollection providers)
        {
            IList shared = null;
            IList local = null;
            IList createdShared = null;
            IList createdLocal = null;
            foreach (IStorageProvider provider in providers)
            {
                if (provider is INodeSource)
                {
                    // The cache lookup runs first. FindItemInternal is called only when
                    // LoadEntryByKey returns null, and its result is marked visible before
                    // anything is inserted.
                    ModelElement element = context.LoadEntryByKey(provider as INodeSource);
                    if (shared == null)
                    {
                        shared = new ArrayList(providers.Count);
                    }
                    if (element == null)
                    {
                        element = context.FindItemInternal(provider as INodeSource);
                        element.SetVisible(true);
                        if (createdShared == null)
                        {
                            // Capacity counts the providers not yet placed in shared. Non-shared
                            // providers also count toward it, so the estimate can exceed the real
                            // need.
                            createdShared = new ArrayList(providers.Count - shared.Count);
                        }
                        // New shared elements are collected apart from found ones, so only they
                        // reach RemoveEntriesInternal after the loop.
                        createdShared.Add(element);
                    }
                    else
                    {
                        element.SetVisible(true);
                    }
                    shared.Add(element);
                }
                else
                {
                    TreeNode node = children.GetItemByKey(provider);
                    if (local == null)
                    {
                        local = new ArrayList(providers.Count);
                    }
                    if (node == null)
                    {
                        node = this.CreateEntry(provider);
                        node.SetVisible(true);
                        if (createdLocal == null)
                        {
                            // Example: S1, L1, L2 with L1 registered and L2 missing. At L2, local
                            // already holds one node, so the capacity is 3 - 1 = 2.
                            createdLocal = new ArrayList(providers.Count - local.Count);
                        }
                        createdLocal.Add(node);
                    }
                    else
                    {
                        node.SetVisible(true);
                    }
                    local.Add(node);
                }
            }
            // Local nodes are inserted into this element's children before the cache receives the
            // new shared elements, so cache code reacting to those elements can already find the
            // local nodes by key.
            if (createdLocal != null)
            {
                this.InsertEntriesCore(createdLocal);
            }
            if (createdShared != null)
            {
                // Found shared elements are only marked visible and are not passed to the cache
                // here.
                context.RemoveEntriesInternal(createdShared);
            }
            return new CollectionPair(shared, local);
        }

        /// <summary>
        /// Order matters. The node is registered in children by OnEntryRelinking before it is held,
        /// selected and rolled back, and the post-insert notification comes last, when the node is
        /// fully set up.
        /// </summary>
        protected void InsertEntryCore(TreeNode node)
        {
            // Registers the node. The collection's activating handler runs, the tag is written,
            // count and version rise, and the context gets NotifyNodeAdding.
            this.OnEntryRelinking(node);
            // The node's own callbacks run only after it is findable by key, in the order
            // NotifyAttaching, SetActive(true), NotifyActivated.
            node.NotifyAttaching();
            node.SetActive(true);
            node.NotifyActivated();
            // Ends with the context's NotifyNodeAdded and then the collection's activated handler,
            // once the node's callbacks have finished.
            this.OnEntryDetaching(node);
        }

        /// <summary>
        /// Batch form of InsertEntryCore. Each step runs over every node before the next step
        /// starts, so all nodes are held before any is selected, and all are selected before any
        /// rollback runs.
        /// </summary>
        protected void InsertEntriesCore(ICollection nodes)
        {
            // AddEntries raises primaryObserver once, tags every node, and then the context's
            // DeactivateItems gets the batch, before any node callback runs.
            this.OnEntriesAdding(nodes);
            foreach (object node in nodes)
            {
                ((TreeNode)node).NotifyAttaching();
            }
            foreach (object node in nodes)
            {
                ((TreeNode)node).SetActive(true);
            }
            foreach (object node in nodes)
            {
                ((TreeNode)node).NotifyActivated();
            }
            // Closes with context.ResolveItemsCore and then secondaryObserver, once for the whole
            // batch.
            this.OnEntriesRemoving(nodes);
        }

        /// <summary>
        /// Mirror of InsertEntryCore. Listeners hear of the detach first, and the node leaves the
        /// children collection only in OnEntryCommitting, after it has been released, deselected
        /// and finished.
        /// </summary>
        protected void DetachEntryCore(TreeNode node)
        {
            // Starts with the collection's deactivating handler and then the context's
            // NotifyNodeRemoving, while the node is still registered.
            this.OnEntryReattaching(node);
            // Node callbacks mirror insertion in reverse roles: NotifyDetaching, SetActive(false),
            // NotifyActivatedReset.
            node.NotifyDetaching();
            node.SetActive(false);
            node.NotifyActivatedReset();
            // The context hears NotifyNodeRemoved before the tag is removed. The collection's
            // deactivated handler runs afterwards, when the node can no longer be found by key.
            this.OnEntryCommitting(node);
        }

        /// <summary>
        /// Batch mirror of InsertEntriesCore, running each step across all nodes before moving to
        /// the next.
        /// </summary>
        protected void DetachEntriesCore(ICollection nodes)
        {
            // tertiaryObserver and then context.LookupItemsCore see the batch while every node is
            // still registered.
            this.OnEntriesInserted(nodes);
            foreach (object node in nodes)
            {
                ((TreeNode)node).NotifyDetaching();
            }
            foreach (object node in nodes)
            {
                ((TreeNode)node).SetActive(false);
            }
            foreach (object node in nodes)
            {
                ((TreeNode)node).NotifyActivatedReset();
            }
            // context.ActivateItemsCore runs before the tags are removed. RemoveEntries then
            // untags each node and raises quaternaryObserver once.
            this.OnEntriesDeleted(nodes);
        }

        /// <summary>
        /// Every node is hidden, but only a node with holds is detached. An unheld node stays
        /// registered and invisible.
        /// </summary>
        protected void DeactivateEntryCore(TreeNode node)
        {
            // The node is hidden first, so it is already invisible during any detach notifications
            // that follow.
            node.SetVisible(false);
            // The detach runs when HasActivations returns false. A node for which it returns true
            // stays registered and counted, only hidden.
            if (!node.HasActivations())
            {
                this.DetachEntryCore(node);
            }
        }

        /// <summary>
        /// Hides every node and then detaches the held ones as one batch. If none are held, no
        /// detach notification is raised.
        /// </summary>
        protected void DeactivateEntriesCore(ICollection nodes)
        {
            IList held = null;
            // The foreach casts each element to TreeNode. The collected list keeps input order for
            // the batch detach.
            foreach (TreeNode node in nodes)
            {
                node.SetVisible(false);
                // Same test as DeactivateEntryCore: a node is collected for detaching when
                // HasActivations returns false.
                if (!node.HasActivations())
                {
                    if (held == null)
                    {
                        held = new ArrayList(nodes.Count);
                    }
                    held.Add(node);
                }
            }
            if (held != null)
            {
                // A single DetachEntriesCore call covers all collected nodes, after every node in
                // the input has been hidden.
                DetachEntriesCore(held);
            }
        }

        /// <summary>
        /// These are internal bridges, so other code in the assembly can reach the protected hooks.
        /// A subclass override of a hook is what actually runs.
        /// </summary>
        internal void InvokePrepare() { this.OnPrepare(); }
        internal void InvokeCommit() { this.OnCommit(); }
        internal void InvokeRollback() { this.OnRollback(); }
        internal void InvokeFinish() { this.OnFinish(); }
        /// <summary>
        /// Only the flag changes and no hook runs, but the flag decides whether later state hooks
        /// report to the context.
        /// </summary>
        internal void SetActive(bool value) { isActive = value; }
        internal void SetVisible(bool value) { isVisible = value; }
        internal void SetSelected(bool value) { isSelected = value; }
        internal void SetExpanded(bool value) { isExpanded = value; }
        internal void InvokeChanged() { this.OnChanged(); }
        internal void InvokeChangedCore() { this.RaiseChanged(); }
        internal void InvokeUpdated() { this.OnUpdated(); }
        internal void InvokeUpdatedCore() { this.RaiseUpdated(); }

        /// <summary>
        /// Each wrapper forwards to the protected link hook of the same name stem. Their effect on
        /// the link table is decided by those hooks, not here.
        /// </summary>
        internal void NotifyLinkAdding(TreeItem item) { this.OnLinkAdding(item); }
        internal void NotifyLinkRemoving(TreeItem item) { this.OnLinkRemoving(item); }
        internal void NotifyLinkInserted(TreeItem item) { this.OnLinkInserted(item); }
        internal void NotifyLinkDeleted(TreeItem item) { this.OnLinkDeleted(item); }
        internal void NotifyLinkUpdating(TreeItem item) { this.OnLinkUpdating(item); }
        internal void NotifyLinkUpdated(TreeItem item) { this.OnLinkUpdated(item); }
        internal void NotifyLinkEntriesAdding(ICollection items) { this.OnLinkEntriesAdding(items); }
        internal void NotifyLinkEntriesRemoving(ICollection items) { this.OnLinkEntriesRemoving(items); }
        internal void NotifyLinkEntriesInserted(ICollection items) { this.OnLinkEntriesInserted(items); }
        internal void NotifyLinkEntriesDeleted(ICollection items) { this.OnLinkEntriesDeleted(items); }
        internal void NotifyLinkReplacing(TreeItem item) { this.OnLinkReplacing(item); }
        internal void NotifyLinkRelinking(TreeItem item) { this.OnLinkRelinking(item); }
        internal void NotifyLinkDetaching(TreeItem item) { this.OnLinkDetaching(item); }
        internal void NotifyLinkReattaching(TreeItem item) { this.OnLinkReattaching(item); }
        internal void NotifyLinkEntriesUpdating(ICollection items) { this.OnLinkEntriesUpdating(items); }
        internal void NotifyLinkEntriesUpdated(ICollection items) { this.OnLinkEntriesUpdated(items); }
        internal void NotifyLinkEntriesReplacing(ICollection items) { this.OnLinkEntriesReplacing(items); }
        internal void NotifyLinkEntriesRelinking(ICollection items) { this.OnLinkEntriesRelinking(items); }

        /// <summary>
        /// By default these change nothing in the registry. Registration comes only from
        /// InsertEntry, AddEntries, DetachEntry, ReleaseEntries and the deactivate and
        /// find-or-create paths that call them.
        /// </summary>
        internal void NotifyEntryAdding(TreeNode node) { this.OnEntryAdding(node); }
        internal void NotifyEntryRemoving(TreeNode node) { this.OnEntryRemoving(node); }
        internal void NotifyEntryInserted(TreeNode node) { this.OnEntryInserted(node); }
        internal void NotifyEntryDeleted(TreeNode node) { this.OnEntryDeleted(node); }
        internal void NotifyEntryUpdating(TreeNode node) { this.OnEntryUpdating(node); }
        internal void NotifyEntryUpdated(TreeNode node) { this.OnEntryUpdated(node); }
        internal void NotifyEntryReplacing(TreeNode node) { this.OnEntryReplacing(node); }
        internal void NotifyEntryCommitted(TreeNode node) { this.OnEntryCommitted(node); }
        internal void NotifyEntryFlushing(TreeNode node) { this.OnEntryFlushing(node); }
        internal void NotifyEntryFlushed(TreeNode node) { this.OnEntryFlushed(node); }
        internal void NotifyEntryFinishing(TreeNode node) { this.OnEntryFinishing(node); }
        internal void NotifyEntriesUpdating(ICollection nodes) { this.OnEntriesUpdating(nodes); }
        internal void NotifyEntriesUpdated(ICollection nodes) { this.OnEntriesUpdated(nodes); }
        internal void NotifyEntriesReplacing(ICollection nodes) { this.OnEntriesReplacing(nodes); }
        internal void NotifyEntriesRelinking(ICollection nodes) { this.OnEntriesRelinking(nodes); }

        /// <summary>
        /// ResolveEntry only builds a node through CreateEntry, with no registration, visibility
        /// change or notification.
        /// </summary>
        internal TreeNode ResolveEntry(IStorageProvider provider) { return this.CreateEntry(provider); }
        internal TreeNode LookupEntry(IStorageProvider provider) { return this.FindEntry(provider); }
        internal TreeNode ResolveEntryOrCreate(IStorageProvider provider) { return this.GetOrCreateEntry(provider); }
        internal SlotPair ResolveLink(IStorageProvider provider) { return this.ResolveReference(provider); }
        internal SlotPair ResolveCachedLink(IStorageProvider provider) { return this.ResolveCachedReference(provider); }
        internal SlotPair ResolveOrCreateLink(IStorageProvider provider) { return this.ResolveOrCreateReference(provider); }
        internal ICollection BuildEntryList(ICollection providers) { return this.CreateEntryList(providers); }
        internal ICollection GetEntryList(ICollection providers) { return this.FindEntryList(providers); }
        internal ICollection BuildEntries(ICollection providers) { return this.GetOrCreateEntries(providers); }
        internal CollectionPair SplitEntries(ICollection providers) { return this.ResolveEntries(providers); }
        internal CollectionPair SplitCachedEntries(ICollection providers) { return this.ResolveCachedEntries(providers); }
        internal CollectionPair SplitAllEntries(ICollection providers) { return this.ResolveAllEntries(providers); }
        internal void InsertEntry(TreeNode node) { this.InsertEntryCore(node); }
        internal void AddEntries(ICollection nodes) { this.InsertEntriesCore(nodes); }
        internal void DetachEntry(TreeNode node) { this.DetachEntryCore(node); }
        /// <summary>
        /// ReleaseEntries runs the full batch detach on every node given, without the
        /// HasActivations test that DeactivateEntries applies.
        /// </summary>
        internal void ReleaseEntries(ICollection nodes) { DetachEntriesCore(nodes); }
        internal void DeactivateEntry(TreeNode node) { this.DeactivateEntryCore(node); }
        internal void DeactivateEntries(ICollection nodes) { this.DeactivateEntriesCore(nodes); }

        /// <summary>
        /// Child entries are not stored here. Each node is kept in its provider's Tags under this
        /// collection's private tagKey, so a lookup is a single tag read and separate collections
        /// never see each other's nodes.
        /// </summary>
        protected class ChildCollection : IElementCollection, IFilterCollection, ICollection
        {
            private ModelElement owner;
            /// <summary>
            /// Moves by one for each node passed to the add and remove methods. Nothing recounts
            /// the tags, so it reflects those calls.
            /// </summary>
            private int count;
            /// <summary>
            /// Bumped on every add or remove; enumerators compare it to detect changes made during
            /// iteration.
            /// </summary>
            private long version;
            /// <summary>
            /// The single-node handlers receive ItemEventArgs for one TreeNode. The CommandHandler
            /// fields receive ChangedNodesEventArgs for a whole batch.
            /// </summary>
            private StateHandler activatingHandler;
            private StateHandler activatedHandler;
            private StateHandler deactivatingHandler;
            private StateHandler deactivatedHandler;
            /// <summary>
            /// primaryObserver runs before a batch is tagged, secondaryObserver after a batch
            /// insert completes, tertiaryObserver before a batch detach, and quaternaryObserver
            /// after the batch's tags are gone.
            /// </summary>
            private CommandHandler primaryObserver;
            private CommandHandler secondaryObserver;
            private CommandHandler tertiaryObserver;
            private CommandHandler quaternaryObserver;
            private StateHandler entryUpdatingHandler;
            private StateHandler entryUpdatedHandler;
            private StateHandler entryReplacingHandler;
            private StateHandler entryReplacedHandler;
            private CommandHandler entriesUpdatingHandler;
            private CommandHandler entriesUpdatedHandler;
            private CommandHandler entriesReplacingHandler;
            private CommandHandler entriesReplacedHandler;
            private StateHandler entryRelinkingHandler;
            private StateHandler entryRelinkedHandler;
            private StateHandler entryDetachingHandler;
            private StateHandler entryDetachedHandler;
            private StateHandler entryReattachingHandler;
            private StateHandler entryReattachedHandler;
            private StateHandler entryFlushingHandler;
            /// <summary>
            /// A fresh object per collection, so no other code can share or collide with this tag
            /// key.
            /// </summary>
            private readonly object tagKey = new object();

            public ChildCollection(ModelElement owner)
            {
                this.owner = owner;
                count = 0;
                version = 0L;
            }

            /// <summary>
            /// No internal locking is done. Callers that share the collection across threads must
            /// coordinate through SyncRoot themselves.
            /// </summary>
            public bool IsSynchronized
            {
                get { return false; }
            }

            public object SyncRoot
            {
                // Returns the owning element, so callers locking on SyncRoot lock on the element
                // itself.
                get { return owner; }
            }

            public int Count
            {
                // Returns the stored counter instead of walking the providers, so reading it costs
                // no enumeration.
                get { return count; }
            }

            /// <summary>
            /// A null provider returns null instead of throwing; a provider without this
            /// collection's tag also yields null.
            /// </summary>
            public TreeNode GetItemByKey(IStorageProvider provider)
            {
                if (provider == null)
                {
                    return null;
                }
                // Reads the provider's tag store with this collection's private key. The as cast
                // turns a value that is not a TreeNode into null.
                return provider.Tags()[tagKey] as TreeNode;
            }

            public TreeNode GetItemByReference(IRecordNotifier reference)
            {
                if (reference == null)
                {
                    return null;
                }
                // The reference's Changes() supplies the provider that is then looked up by key.
                return this.GetItemByKey(reference.Changes());
            }

            public bool ContainsKey(IStorageProvider provider)
            {
                // Tests only that the tag key is present, not that its value is a TreeNode as
                // GetItemByKey requires.
                return provider != null && provider.Tags().Contains(tagKey);
            }

            public bool ContainsReference(IRecordNotifier reference)
            {
                if (reference == null)
                {
                    return false;
                }
                return this.ContainsKey(reference.Changes());
            }

            /// <summary>
            /// True only if this exact node instance is registered under its own provider. Another
            /// node for the same provider does not count.
            /// </summary>
            public bool Contains2(TreeNode node)
            {
                return node != null && node == this.GetItemByKey(node.GetContext());
            }

            /// <summary>
            /// These use the same compare-and-swap helpers as the element's own handler methods.
            /// </summary>
            public void AddActivatingHandler(StateHandler value) { Subscribe(ref activatingHandler, value); }
            public void RemoveActivatingHandler(StateHandler value) { Unsubscribe(ref activatingHandler, value); }
            public void AddActivatedHandler(StateHandler value) { Subscribe(ref activatedHandler, value); }
            public void RemoveActivatedHandler(StateHandler value) { Unsubscribe(ref activatedHandler, value); }
            public void AddDeactivatingHandler(StateHandler value) { Subscribe(ref deactivatingHandler, value); }
            public void RemoveDeactivatingHandler(StateHandler value) { Unsubscribe(ref deactivatingHandler, value); }
            public void AddDeactivatedHandler(StateHandler value) { Subscribe(ref deactivatedHandler, value); }
            public void RemoveDeactivatedHandler(StateHandler value) { Unsubscribe(ref deactivatedHandler, value); }
            public void AddPrimaryObserver(CommandHandler value) { Subscribe(ref primaryObserver, value); }
            public void RemovePrimaryObserver(CommandHandler value) { Unsubscribe(ref primaryObserver, value); }
            public void AddSecondaryObserver(CommandHandler value) { Subscribe(ref secondaryObserver, value); }
            public void RemoveSecondaryObserver(CommandHandler value) { Unsubscribe(ref secondaryObserver, value); }
            public void AddTertiaryObserver(CommandHandler value) { Subscribe(ref tertiaryObserver, value); }
            public void RemoveTertiaryObserver(CommandHandler value) { Unsubscribe(ref tertiaryObserver, value); }
            public void AddQuaternaryObserver(CommandHandler value) { Subscribe(ref quaternaryObserver, value); }
            public void RemoveQuaternaryObserver(CommandHandler value) { Unsubscribe(ref quaternaryObserver, value); }
            public void AddEntryUpdatingHandler(StateHandler value) { Subscribe(ref entryUpdatingHandler, value); }
            public void RemoveEntryUpdatingHandler(StateHandler value) { Unsubscribe(ref entryUpdatingHandler, value); }
            public void AddEntryUpdatedHandler(StateHandler value) { Subscribe(ref entryUpdatedHandler, value); }
            public void RemoveEntryUpdatedHandler(StateHandler value) { Unsubscribe(ref entryUpdatedHandler, value); }
            public void AddEntryReplacingHandler(StateHandler value) { Subscribe(ref entryReplacingHandler, value); }
            public void RemoveEntryReplacingHandler(StateHandler value) { Unsubscribe(ref entryReplacingHandler, value); }
            public void AddEntryReplacedHandler(StateHandler value) { Subscribe(ref entryReplacedHandler, value); }
            public void RemoveEntryReplacedHandler(StateHandler value) { Unsubscribe(ref entryReplacedHandler, value); }
            public void AddEntriesUpdatingHandler(CommandHandler value) { Subscribe(ref entriesUpdatingHandler, value); }
            public void RemoveEntriesUpdatingHandler(CommandHandler value) { Unsubscribe(ref entriesUpdatingHandler, value); }
            public void AddEntriesUpdatedHandler(CommandHandler value) { Subscribe(ref entriesUpdatedHandler, value); }
            public void RemoveEntriesUpdatedHandler(CommandHandler value) { Unsubscribe(ref entriesUpdatedHandler, value); }
            public void AddEntriesReplacingHandler(CommandHandler value) { Subscribe(ref entriesReplacingHandler, value); }
            public void RemoveEntriesReplacingHandler(CommandHandler value) { Unsubscribe(ref entriesReplacingHandler, value); }
            public void AddEntriesReplacedHandler(CommandHandler value) { Subscribe(ref entriesReplacedHandler, value); }
            public void RemoveEntriesReplacedHandler(CommandHandler value) { Unsubscribe(ref entriesReplacedHandler, value); }
            public void AddEntryRelinkingHandler(StateHandler value) { Subscribe(ref entryRelinkingHandler, value); }
            public void RemoveEntryRelinkingHandler(StateHandler value) { Unsubscribe(ref entryRelinkingHandler, value); }
            public void AddEntryRelinkedHandler(StateHandler value) { Subscribe(ref entryRelinkedHandler, value); }
            public void RemoveEntryRelinkedHandler(StateHandler value) { Unsubscribe(ref entryRelinkedHandler, value); }
            public void AddEntryDetachingHandler(StateHandler value) { Subscribe(ref entryDetachingHandler, value); }
            public void RemoveEntryDetachingHandler(StateHandler value) { Unsubscribe(ref entryDetachingHandler, value); }
            public void AddEntryDetachedHandler(StateHandler value) { Subscribe(ref entryDetachedHandler, value); }
            public void RemoveEntryDetachedHandler(StateHandler value) { Unsubscribe(ref entryDetachedHandler, value); }
            public void AddEntryReattachingHandler(StateHandler value) { Subscribe(ref entryReattachingHandler, value); }
            public void RemoveEntryReattachingHandler(StateHandler value) { Unsubscribe(ref entryReattachingHandler, value); }
            public void AddEntryReattachedHandler(StateHandler value) { Subscribe(ref entryReattachedHandler, value); }
            public void RemoveEntryReattachedHandler(StateHandler value) { Unsubscribe(ref entryReattachedHandler, value); }
            public void AddEntryFlushingHandler(StateHandler value) { Subscribe(ref entryFlushingHandler, value); }
            public void RemoveEntryFlushingHandler(StateHandler value) { Unsubscribe(ref entryFlushingHandler, value); }

            /// <summary>
            /// Each raise method here builds a new event-args object only when a handler is
            /// present, so unobserved events allocate nothing.
            /// </summary>
            protected virtual void OnEntryAdding(TreeNode node)
            {
                if (activatingHandler != null)
                {
                    activatingHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryAdded(TreeNode node)
            {
                if (activatedHandler != null)
                {
                    activatedHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryRemoving(TreeNode node)
            {
                if (deactivatingHandler != null)
                {
                    deactivatingHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryRemoved(TreeNode node)
            {
                if (deactivatedHandler != null)
                {
                    deactivatedHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            /// <summary>
            /// The batch raises pass the caller's collection through unchanged inside
            /// ChangedNodesEventArgs, so handlers see the same instance that is being registered or
            /// removed.
            /// </summary>
            protected virtual void OnEntriesAdding(ICollection nodes)
            {
                if (primaryObserver != null)
                {
                    primaryObserver(this, new ChangedNodesEventArgs(nodes));
                }
            }

            protected virtual void OnEntriesAdded(ICollection nodes)
            {
                if (secondaryObserver != null)
                {
                    secondaryObserver(this, new ChangedNodesEventArgs(nodes));
                }
            }

            protected virtual void OnEntriesRemoving(ICollection nodes)
            {
                if (tertiaryObserver != null)
                {
                    tertiaryObserver(this, new ChangedNodesEventArgs(nodes));
                }
            }

            protected virtual void OnEntriesRemoved(ICollection nodes)
            {
                if (quaternaryObserver != null)
                {
                    quaternaryObserver(this, new ChangedNodesEventArgs(nodes));
                }
            }

            protected virtual void OnEntryUpdating(TreeNode node)
            {
                if (entryUpdatingHandler != null)
                {
                    entryUpdatingHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryUpdated(TreeNode node)
            {
                if (entryUpdatedHandler != null)
                {
                    entryUpdatedHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryReplacing(TreeNode node)
            {
                if (entryReplacingHandler != null)
                {
                    entryReplacingHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryReplaced(TreeNode node)
            {
                if (entryReplacedHandler != null)
                {
                    entryReplacedHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntriesUpdating(ICollection nodes)
            {
                if (entriesUpdatingHandler != null)
                {
                    entriesUpdatingHandler(this, new ChangedNodesEventArgs(nodes));
                }
            }

            protected virtual void OnEntriesUpdated(ICollection nodes)
            {
                if (entriesUpdatedHandler != null)
                {
                    entriesUpdatedHandler(this, new ChangedNodesEventArgs(nodes));
                }
            }

            protected virtual void OnEntriesReplacing(ICollection nodes)
            {
                if (entriesReplacingHandler != null)
                {
                    entriesReplacingHandler(this, new ChangedNodesEventArgs(nodes));
                }
            }

            protected virtual void OnEntriesReplaced(ICollection nodes)
            {
                if (entriesReplacedHandler != null)
                {
                    entriesReplacedHandler(this, new ChangedNodesEventArgs(nodes));
                }
            }

            protected virtual void OnEntryRelinking(TreeNode node)
            {
                if (entryRelinkingHandler != null)
                {
                    entryRelinkingHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryRelinked(TreeNode node)
            {
                if (entryRelinkedHandler != null)
                {
                    entryRelinkedHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryDetaching(TreeNode node)
            {
                if (entryDetachingHandler != null)
                {
                    entryDetachingHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryDetached(TreeNode node)
            {
                if (entryDetachedHandler != null)
                {
                    entryDetachedHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryReattaching(TreeNode node)
            {
                if (entryReattachingHandler != null)
                {
                    entryReattachingHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryReattached(TreeNode node)
            {
                if (entryReattachedHandler != null)
                {
                    entryReattachedHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            protected virtual void OnEntryFlushing(TreeNode node)
            {
                if (entryFlushingHandler != null)
                {
                    entryFlushingHandler(this, new App.TreeNodes.ItemEventArgs(node));
                }
            }

            /// <summary>
            /// Listeners are told before the tag is written, so during OnEntryAdding the node
            /// cannot yet be found by key.
            /// </summary>
            internal void AddEntry(TreeNode node)
            {
                this.OnEntryAdding(node);
                // Writes through the provider returned by node.GetContext(), the same provider
                // GetItemByKey later reads, so a node is found only through its own provider.
                node.GetContext().Tags().Add(tagKey, node);
                count++;
                // Because the version changes on every add and remove, any live ChildEnumerator
                // fails its assertion on its next MoveNext or Reset.
                version++;
            }

            internal void RaiseEntryAdded(TreeNode node) { this.OnEntryAdded(node); }
            internal void RaiseEntryRemoving(TreeNode node) { this.OnEntryRemoving(node); }

            /// <summary>
            /// The tag is removed and the count updated before the removed notification, so
            /// handlers already see the node as gone.
            /// </summary>
            internal void RemoveEntry(TreeNode node)
            {
                node.GetContext().Tags().Remove(tagKey);
                count--;
                version++;
                this.OnEntryRemoved(node);
            }

            /// <summary>
            /// A single batch notification comes before any tags are written; count and version
            /// then rise once per node.
            /// </summary>
            internal void AddEntries(ICollection nodes)
            {
                // The foreach casts each element to TreeNode, so an element of another type throws
                // InvalidCastException after primaryObserver ran and with earlier nodes already
                // tagged and counted.
                this.OnEntriesAdding(nodes);
                foreach (TreeNode node in nodes)
                {
                    node.GetContext().Tags().Add(tagKey, node);
                    count++;
                    version++;
                }
            }

            internal void RaiseEntriesAdded(ICollection nodes) { this.OnEntriesAdded(nodes); }
            internal void RaiseEntriesRemoving(ICollection nodes) { this.OnEntriesRemoving(nodes); }

            internal void RemoveEntries(ICollection nodes)
            {
                // count drops by one for each node passed, whether or not its tag was present.
                foreach (object node in nodes)
                {
                    ((TreeNode)node).GetContext().Tags().Remove(tagKey);
                    count--;
                    version++;
                }
                // A single quaternaryObserver call follows, after all tags are gone.
                this.OnEntriesRemoved(nodes);
            }

            internal void RaiseEntryUpdating(TreeNode node) { this.OnEntryUpdating(node); }
            internal void RaiseEntryUpdated(TreeNode node) { this.OnEntryUpdated(node); }
            internal void RaiseEntryReplacing(TreeNode node) { this.OnEntryReplacing(node); }
            internal void RaiseEntryReplaced(TreeNode node) { this.OnEntryReplaced(node); }
            internal void RaiseEntriesUpdating(ICollection nodes) { this.OnEntriesUpdating(nodes); }
            internal void RaiseEntriesUpdated(ICollection nodes) { this.OnEntriesUpdated(nodes); }
            internal void RaiseEntriesReplacing(ICollection nodes) { this.OnEntriesReplacing(nodes); }
            internal void RaiseEntriesReplaced(ICollection nodes) { this.OnEntriesReplaced(nodes); }
            internal void RaiseEntryRelinking(TreeNode node) { this.OnEntryRelinking(node); }
            internal void RaiseEntryRelinked(TreeNode node) { this.OnEntryRelinked(node); }
            internal void RaiseEntryDetaching(TreeNode node) { this.OnEntryDetaching(node); }
            internal void RaiseEntryDetached(TreeNode node) { this.OnEntryDetached(node); }
            internal void RaiseEntryReattaching(TreeNode node) { this.OnEntryReattaching(node); }
            internal void RaiseEntryReattached(TreeNode node) { this.OnEntryReattached(node); }
            internal void RaiseEntryFlushing(TreeNode node) { this.OnEntryFlushing(node); }

            /// <summary>
            /// Copies in the order of the key owner's enumeration, not insertion order. index
            /// advances once per node actually found.
            /// </summary>
            public void CopyTo(Array array, int index)
            {
                // With count at zero nothing is read, not even an enumerator.
                if (count > 0)
                {
                    // Example: three registered nodes and index 2 fill slots 2, 3 and 4.
                    // Array.SetValue throws IndexOutOfRangeException if the array is too short.
                    foreach (TreeNode node in this)
                    {
                        array.SetValue(node, index++);
                    }
                }
            }

            public IEnumerator GetEnumerator()
            {
                // Each call builds a new enumerator that walks the key owner's providers from the
                // start.
                return new ChildEnumerator(this);
            }

            /// <summary>
            /// Walks the providers of the key's owner and yields only those that have a node
            /// registered in this collection. Providers without one are skipped silently.
            /// </summary>
            protected class ChildEnumerator : IEnumerator
            {
                private ChildCollection collection;
                private long version;
                private TreeNode current;
                private IEnumerator inner;

                public ChildEnumerator(ChildCollection collection)
                {
                    this.collection = collection;
                    // The version is captured here. Any add or remove after this point fails the
                    // Trace.Assert in MoveNext or Reset.
                    version = collection.version;
                    current = null;
                    // The provider sequence comes from GetKey().GetOwner(), not from the tags.
                    // Only providers of that owner that carry this collection's tag can yield
                    // nodes.
                    inner = collection.owner.GetKey().GetOwner().GetEnumerator();
                }

                public void Reset()
                {
                    // Trace.Assert reports a mismatch through the trace listeners and then
                    // execution continues, unless a listener ends the program.
                    Trace.Assert(version == this.collection.version, "state == vars.version");
                    current = null;
                    // Reset is delegated to the inner enumerator, whose own Reset may not be
                    // supported by every collection.
                    inner.Reset();
                }

                public bool MoveNext()
                {
                    Trace.Assert(version == this.collection.version, "state == vars.version");
                    current = null;
                    // Keeps advancing past unregistered providers. At the end current is left
                    // null, so Current returns null after MoveNext has returned false.
                    while (inner.MoveNext())
                    {
                        // inner.Current is cast to IStorageProvider, so an item of another type in
                        // the owner's sequence throws InvalidCastException.
                        if ((current = this.collection.GetItemByKey((IStorageProvider)inner.Current)) != null)
                        {
                            return true;
                        }
                    }
                    return false;
                }

                public object Current
                {
                    // Before the first MoveNext, and after the walk ends, Current returns null
                    // instead of throwing.
                    get { return current; }
                }
            }
        }

        /// <summary>
        /// Links are held in a Hashtable keyed by provider, so each provider maps to at most one
        /// TreeItem.
        /// </summary>
        protected class LinkCollection : IStorageIndexer, IChangeNotifier, ICollection
        {
            private ModelElement owner;
            /// <summary>
            /// Keyed by item.GetContext(). Hashtable rejects null keys, so lookup, Contains, Add
            /// and Remove each throw ArgumentNullException for a null provider.
            /// </summary>
            private IDictionary items;
            /// <summary>
            /// openHandler runs before a link is stored, closeHandler after an add, saveHandler
            /// before a removal and loadHandler after the entry is gone. startHandler, stopHandler,
            /// pauseHandler and resumeHandler are the batch counterparts in the same order.
            /// </summary>
            private ItemAddedHandler openHandler;
            private ItemAddedHandler closeHandler;
            private ItemAddedHandler saveHandler;
            private ItemAddedHandler loadHandler;
            private ResizeHandler startHandler;
            private ResizeHandler stopHandler;
            private ResizeHandler pauseHandler;
            private ResizeHandler resumeHandler;
            /// <summary>
            /// entryHandler and entryChangedHandler back the update pair, and entryDeletedHandler
            /// and entryMovedHandler the replace pair. The renamed, copied, locked and unlocked
            /// fields are their batch forms, while entryPinnedHandler and entryTaggedHandler back
            /// the flushing and relinking raises.
            /// </summary>
            private ItemAddedHandler entryHandler;
            private ItemAddedHandler entryChangedHandler;
            private ItemAddedHandler entryDeletedHandler;
            private ItemAddedHandler entryMovedHandler;
            private ResizeHandler entryRenamedHandler;
            private ResizeHandler entryCopiedHandler;
            private ResizeHandler entryLockedHandler;
            private ResizeHandler entryUnlockedHandler;
            private ItemAddedHandler entryPinnedHandler;
            private ItemAddedHandler entryTaggedHandler;

            public LinkCollection(ModelElement owner)
            {
                this.owner = owner;
                // Created eagerly in the constructor, unlike the element's attribute dictionary.
                items = new Hashtable();
            }

            public bool IsSynchronized
            {
                get { return false; }
            }

            public object SyncRoot
            {
                // The same object as the child collection's SyncRoot.
                get { return owner; }
            }

            public int Count
            {
                get { return items.Count; }
            }

            public void CopyTo(Array array, int index)
            {
                // Copies the values in Hashtable order, which is not insertion order.
                items.Values.CopyTo(array, index);
            }

            public IEnumerator GetEnumerator()
            {
                // The Hashtable value enumerator throws InvalidOperationException once the table
                // changes during enumeration, whereas ChildEnumerator reports through
                // Trace.Assert.
                return items.Values.GetEnumerator();
            }

            public TreeItem GetEntry(IStorageProvider provider)
            {
                // A Hashtable returns null for a missing key, so an unknown provider yields null
                // here instead of throwing.
                return (TreeItem)items[provider];
            }

            public bool HasEntry(IStorageProvider provider)
            {
                // Checks the key only. A null provider throws ArgumentNullException instead of
                // returning false.
                return items.Contains(provider);
            }

            public bool Matches(TreeItem item)
            {
                // Reference comparison: the item must be the exact instance stored under its
                // provider.
                return item != null && items[item.GetContext()] == item;
            }

            public void AttachOnOpen(ItemAddedHandler value) { Subscribe(ref openHandler, value); }
            public void DetachOnOpen(ItemAddedHandler value) { Unsubscribe(ref openHandler, value); }
            public void AttachOnClose(ItemAddedHandler value) { Subscribe(ref closeHandler, value); }
            public void DetachOnClose(ItemAddedHandler value) { Unsubscribe(ref closeHandler, value); }
            public void AttachOnSave(ItemAddedHandler value) { Subscribe(ref saveHandler, value); }
            public void DetachOnSave(ItemAddedHandler value) { Unsubscribe(ref saveHandler, value); }
            public void AttachOnLoad(ItemAddedHandler value) { Subscribe(ref loadHandler, value); }
            public void DetachOnLoad(ItemAddedHandler value) { Unsubscribe(ref loadHandler, value); }
            public void AttachOnStart(ResizeHandler value) { Subscribe(ref startHandler, value); }
            public void DetachOnStart(ResizeHandler value) { Unsubscribe(ref startHandler, value); }
            public void AttachOnStop(ResizeHandler value) { Subscribe(ref stopHandler, value); }
            public void DetachOnStop(ResizeHandler value) { Unsubscribe(ref stopHandler, value); }
            public void AttachOnPause(ResizeHandler value) { Subscribe(ref pauseHandler, value); }
            public void DetachOnPause(ResizeHandler value) { Unsubscribe(ref pauseHandler, value); }
            public void AttachOnResume(ResizeHandler value) { Subscribe(ref resumeHandler, value); }
            public void DetachOnResume(ResizeHandler value) { Unsubscribe(ref resumeHandler, value); }
            public void AddEntryHandler(ItemAddedHandler value) { Subscribe(ref entryHandler, value); }
            public void RemoveEntryHandler(ItemAddedHandler value) { Unsubscribe(ref entryHandler, value); }
            public void AddEntryChanged(ItemAddedHandler value) { Subscribe(ref entryChangedHandler, value); }
            public void RemoveEntryChanged(ItemAddedHandler value) { Unsubscribe(ref entryChangedHandler, value); }
            public void AddEntryDeleted(ItemAddedHandler value) { Subscribe(ref entryDeletedHandler, value); }
            public void RemoveEntryDeleted(ItemAddedHandler value) { Unsubscribe(ref entryDeletedHandler, value); }
            public void AddEntryMoved(ItemAddedHandler value) { Subscribe(ref entryMovedHandler, value); }
            public void RemoveEntryMoved(ItemAddedHandler value) { Unsubscribe(ref entryMovedHandler, value); }
            public void AddEntryRenamed(ResizeHandler value) { Subscribe(ref entryRenamedHandler, value); }
            public void RemoveEntryRenamed(ResizeHandler value) { Unsubscribe(ref entryRenamedHandler, value); }
            public void AddEntryCopied(ResizeHandler value) { Subscribe(ref entryCopiedHandler, value); }
            public void RemoveEntryCopied(ResizeHandler value) { Unsubscribe(ref entryCopiedHandler, value); }
            public void AddEntryLocked(ResizeHandler value) { Subscribe(ref entryLockedHandler, value); }
            public void RemoveEntryLocked(ResizeHandler value) { Unsubscribe(ref entryLockedHandler, value); }
            public void AddEntryUnlocked(ResizeHandler value) { Subscribe(ref entryUnlockedHandler, value); }
            public void RemoveEntryUnlocked(ResizeHandler value) { Unsubscribe(ref entryUnlockedHandler, value); }
            public void AddEntryPinned(ItemAddedHandler value) { Subscribe(ref entryPinnedHandler, value); }
            public void RemoveEntryPinned(ItemAddedHandler value) { Unsubscribe(ref entryPinnedHandler, value); }
            public void AddEntryTagged(ItemAddedHandler value) { Subscribe(ref entryTaggedHandler, value); }
            public void RemoveEntryTagged(ItemAddedHandler value) { Unsubscribe(ref entryTaggedHandler, value); }

            /// <summary>
            /// Raised from the element's OnLinkAdding after the context's NotifyItemPinned, without
            /// any change to the table.
            /// </summary>
            protected virtual void OnLinkFlushing(TreeItem item)
            {
                if (entryPinnedHandler != null)
                {
                    entryPinnedHandler(this, new NavigationEventArgs(item));
                }
            }

            protected virtual void OnLinkAdding(TreeItem item)
            {
                if (openHandler != null)
                {
                    openHandler(this, new NavigationEventArgs(item));
                }
            }

            protected virtual void OnLinkAdded(TreeItem item)
            {
                if (closeHandler != null)
                {
                    closeHandler(this, new NavigationEventArgs(item));
                }
            }

            protected virtual void OnLinkRemoving(TreeItem item)
            {
                if (saveHandler != null)
                {
                    saveHandler(this, new NavigationEventArgs(item));
                }
            }

            protected virtual void OnLinkRemoved(TreeItem item)
            {
                if (loadHandler != null)
                {
                    loadHandler(this, new NavigationEventArgs(item));
                }
            }

            protected virtual void OnLinksAdding(ICollection links)
            {
                if (startHandler != null)
                {
                    startHandler(this, new TreeItemsEventArgs(links));
                }
            }

            protected virtual void OnLinksAdded(ICollection links)
            {
                if (stopHandler != null)
                {
                    stopHandler(this, new TreeItemsEventArgs(links));
                }
            }

            protected virtual void OnLinksRemoving(ICollection links)
            {
                if (pauseHandler != null)
                {
                    pauseHandler(this, new TreeItemsEventArgs(links));
                }
            }

            protected virtual void OnLinksRemoved(ICollection links)
            {
                if (resumeHandler != null)
                {
                    resumeHandler(this, new TreeItemsEventArgs(links));
                }
            }

            protected virtual void OnLinkUpdating(TreeItem item)
            {
                if (entryHandler != null)
                {
                    entryHandler(this, new NavigationEventArgs(item));
                }
            }

            protected virtual void OnLinkUpdated(TreeItem item)
            {
                if (entryChangedHandler != null)
                {
                    entryChangedHandler(this, new NavigationEventArgs(item));
                }
            }

            protected virtual void OnLinkReplacing(TreeItem item)
            {
                if (entryDeletedHandler != null)
                {
                    entryDeletedHandler(this, new NavigationEventArgs(item));
                }
            }

            protected virtual void OnLinkReplaced(TreeItem item)
            {
                if (entryMovedHandler != null)
                {
                    entryMovedHandler(this, new NavigationEventArgs(item));
                }
            }

            protected virtual void OnLinksUpdating(ICollection links)
            {
                if (entryRenamedHandler != null)
                {
                    entryRenamedHandler(this, new TreeItemsEventArgs(links));
                }
            }

            protected virtual void OnLinksUpdated(ICollection links)
            {
                if (entryCopiedHandler != null)
                {
                    entryCopiedHandler(this, new TreeItemsEventArgs(links));
                }
            }

            protected virtual void OnLinksReplacing(ICollection links)
            {
                if (entryLockedHandler != null)
                {
                    entryLockedHandler(this, new TreeItemsEventArgs(links));
                }
            }

            protected virtual void OnLinksReplaced(ICollection links)
            {
                if (entryUnlockedHandler != null)
                {
                    entryUnlockedHandler(this, new TreeItemsEventArgs(links));
                }
            }

            protected virtual void OnLinkRelinking(TreeItem item)
            {
                if (entryTaggedHandler != null)
                {
                    entryTaggedHandler(this, new NavigationEventArgs(item));
                }
            }

            internal void AddLink(TreeItem item)
            {
                this.OnLinkAdding(item);
                // Hashtable.Add throws ArgumentException if the provider already has a link.
                // Listeners have already been notified by that point.
                items.Add(item.GetContext(), item);
            }

            internal void RaiseLinkAdded(TreeItem item) { this.OnLinkAdded(item); }
            internal void RaiseLinkRemoving(TreeItem item) { this.OnLinkRemoving(item); }

            internal void RemoveLink(TreeItem item)
            {
                // Removing a provider that is absent is a no-op in Hashtable, but OnLinkRemoved is
                // still raised.
                items.Remove(item.GetContext());
                this.OnLinkRemoved(item);
            }

            internal void AddLinks(ICollection links)
            {
                // The batch notification fires before any item is added. A duplicate provider part
                // way through throws and leaves the earlier items added.
                this.OnLinksAdding(links);
                foreach (TreeItem item in links)
                {
                    items.Add(item.GetContext(), item);
                }
            }

            internal void RaiseLinksAdded(ICollection links) { this.OnLinksAdded(links); }
            internal void RaiseLinksRemoving(ICollection links) { this.OnLinksRemoving(links); }

            /// <summary>
            /// Each item is removed by its provider before a single resumeHandler call. As in
            /// RemoveLink, absent providers are passed over silently.
            /// </summary>
            internal void RemoveLinks(ICollection links)
            {
                foreach (TreeItem item in links)
                {
                    items.Remove(item.GetContext());
                }
                this.OnLinksRemoved(links);
            }

            internal void RaiseLinkUpdating(TreeItem item) { this.OnLinkUpdating(item); }
            internal void RaiseLinkUpdated(TreeItem item) { this.OnLinkUpdated(item); }
            internal void RaiseLinkReplacing(TreeItem item) { this.OnLinkReplacing(item); }
            internal void RaiseLinkReplaced(TreeItem item) { this.OnLinkReplaced(item); }
            internal void RaiseLinksUpdating(ICollection links) { this.OnLinksUpdating(links); }
            internal void RaiseLinksUpdated(ICollection links) { this.OnLinksUpdated(links); }
            internal void RaiseLinksReplacing(ICollection links) { this.OnLinksReplacing(links); }
            internal void RaiseLinksReplaced(ICollection links) { this.OnLinksReplaced(links); }
            /// <summary>
            /// The flushing and relinking raises back the element's OnLinkAdding and OnLinkRemoving
            /// hooks, which relay notifications without touching the table.
            /// </summary>
            internal void RaiseLinkFlushing(TreeItem item) { this.OnLinkFlushing(item); }
            internal void RaiseLinkRelinking(TreeItem item) { this.OnLinkRelinking(item); }
        }
    }
}
