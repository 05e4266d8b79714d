/*
 * Wraps one model element as two live, read-only views, one over its children and one over its
 * links, and carries notifications about both. Each view holds only a back reference to the
 * wrapper and reads through Source() on every call, so nothing needs refreshing. An optional
 * element set by SetActiveSource answers the Active* permission queries, with fixed fallbacks
 * while it is null. Internal Raise* methods fire this class's own events. Internal Relay* methods
 * pass through virtual Forward* methods into a view's Notify* and On* methods. Each event is a
 * plain delegate field with an Add/Remove pair that updates it by compare-and-swap.
 */
using System;
using System.Collections;
using System.Threading;
using App.TreeNodes;
using Core;
using Nodes;

namespace App.Events;

using ItemAddedHandler = App.TreeNodes.ItemAddedHandler;

/// <summary>
/// Wraps one model element and exposes its children through an item view and its links through a
/// pair view. Both views read the element live on every call, so they hold no copy that could go
/// stale. Collection-level events (refresh, clear, sort, reorder) are raised here, and per-item and
/// per-link notifications are handed on to the matching view.
/// </summary>
public class WrappedCollection
{
    /// <summary>
    /// The wrapped element is fixed at construction. Every count, lookup and enumeration in the
    /// nested views goes through it.
    /// </summary>
    protected readonly ModelElement source;
    
    /// <summary>
    /// This stays null until SetActiveSource is called. While it is null, the Active* queries fall
    /// back to fixed answers, except ActiveAllowsEdit, which asks the wrapped source instead.
    /// </summary>
    private ModelElement activeSource;

    /// <summary>
    /// This is created once in the constructor and never reassigned in this class, so the
    /// ForwardPair* methods call it without a null check. PairsView hands out this same object.
    /// That is why subscriptions made through that interface hear the notifications forwarded from
    /// here.
    /// </summary>
    private PairView pairView;

    /// <summary>
    /// This has the same lifetime as pairView. The ForwardItem* methods dereference it, and
    /// ItemsView returns this instance, so the subscriber lists filled through the interface are
    /// the lists notified here.
    /// </summary>
    private ItemView itemView;

    /// <summary>
    /// The views are built last and are given this instance, so a view reaches the element only
    /// through Source(). A null element is not rejected here. It would fail later, on the first
    /// view or SourceState call.
    /// </summary>
    public WrappedCollection(ModelElement element)
    {
        // The element is stored without a null check. Because the field is readonly, Source()
        // returns this exact element for the whole life of the wrapper. Wrapping a different
        // element means building a new WrappedCollection.
        source = element;
        // A reference field already starts as null, so writing it out changes nothing at run time.
        // A new wrapper therefore begins in the fallback state of each Active* query.
        activeSource = null;
        // Both views only store the reference they receive and call nothing back during
        // construction, so passing this before the constructor finishes does not expose a
        // half-built object. The source field is assigned above, before either view exists.
        itemView = new ItemView(this);
        pairView = new PairView(this);
    }

    /// <summary>
    /// This is the only read path the nested views use. It returns the readonly field, so view
    /// results change only when the element's own children or links change, never because the
    /// wrapper was repointed.
    /// </summary>
    public ModelElement Source()
    {
        return this.source;
    }

    /// <summary>
    /// Passing null returns every Active* query to its fallback answer.
    /// </summary>
    internal void SetActiveSource(ModelElement element)
    {
        // No notification fires when this changes, so subscribers learn nothing. The next Active*
        // call simply reads the new value. One active element can replace another in a single
        // call, without clearing it first.
        activeSource = element;
    }

    /// <summary>
    /// This returns whatever the element's GetKey hands back. The wrapper adds no caching or
    /// wrapping of its own.
    /// </summary>
    public INodeSource SourceItems()
    {
        return this.source.GetKey();
    }

    /// <summary>
    /// The same ItemView instance is returned on every call, so handlers attached through it stay
    /// attached for the life of this wrapper.
    /// </summary>
    public IEventCollection ItemsView()
    {
        // The return type exposes only the IEventCollection surface. ItemView is a private nested
        // class, so its internal Notify* methods can be reached only from inside
        // WrappedCollection, through the Forward* layer.
        return itemView;
    }

    /// <summary>
    /// The same PairView instance is returned on every call, so subscriptions made through it
    /// persist for the life of this wrapper.
    /// </summary>
    public IRecordSet PairsView()
    {
        // Callers see only the IRecordSet surface. The internal Notify* members of PairView stay
        // reachable only through the ForwardPair* methods of this class.
        return pairView;
    }

    /// <summary>
    /// This can return null. Callers that go on to use the result should test HasActiveSource first
    /// or check for null themselves.
    /// </summary>
    public ModelElement ActiveSource()
    {
        return activeSource;
    }

    public bool HasActiveSource()
    {
        // This matches ActiveSource() != null. It exists so callers can branch without holding the
        // element.
        return activeSource != null;
    }

    /// <summary>
    /// With no active source this reports false, so the collection counts as writable by default.
    /// </summary>
    public bool ActiveIsReadOnly()
    {
        // The fallbacks of the six checks below, traced with no active source set, are read-only
        // false, fixed-size false, add false, remove false, sort true, and edit delegated to the
        // wrapped source. For example, a new wrapper says its items may be sorted but not added or
        // removed.
        if (activeSource == null) {
            return false;
        }
        // With an active source set, its IsExpanded result is passed on unchanged. The wrapped
        // source plays no part.
        return activeSource.IsExpanded();
    }

    /// <summary>
    /// With no active source this reports false, so the size counts as variable by default.
    /// </summary>
    public bool ActiveIsFixedSize()
    {
        if (activeSource == null) {
            return false;
        }
        // With an active source set, the answer is its IsLoaded result alone. Nothing is combined
        // with the wrapped source.
        return activeSource.IsLoaded();
    }

    /// <summary>
    /// Adding is refused whenever no active source is set.
    /// </summary>
    public bool ActiveAllowsAdd()
    {
        if (activeSource == null) {
            return false;
        }
        // Add and remove both fall back to false. A consumer that checks them before changing
        // anything does nothing until SetActiveSource has been given a non-null element.
        return activeSource.IsReady();
    }

    /// <summary>
    /// Removing is refused whenever no active source is set.
    /// </summary>
    public bool ActiveAllowsRemove()
    {
        if (activeSource == null) {
            return false;
        }
        // HasReferences on the active source alone decides removal. The add check uses IsReady, so
        // the two answers can differ for the same element.
        return activeSource.HasReferences();
    }

    /// <summary>
    /// Unlike the other Active* checks, this one does not default to a constant. When no active
    /// source is set, it asks the wrapped source the same question.
    /// </summary>
    public bool ActiveAllowsEdit()
    {
        if (activeSource == null) {
            // Because of this branch, ActiveAllowsEdit is the only Active* query whose answer can
            // change while no active source is set. It follows IsUnsuspended on the wrapped
            // element.
            return source.IsUnsuspended();
        } else {
            // Once an active source is set, the wrapped source is not consulted here at all, even
            // if its own IsUnsuspended answer differs.
            return activeSource.IsUnsuspended();
        }
    }

    /// <summary>
    /// Sorting is allowed by default when no active source is set. This is the opposite default
    /// from add and remove.
    /// </summary>
    public bool ActiveAllowsSort()
    {
        if (activeSource == null) {
            return true;
        }
        // IsUnheld on the active source decides sorting. RaiseSorting does not call this check, so
        // the answer guides callers but does not block the event.
        return activeSource.IsUnheld();
    }

    /// <summary>
    /// This goes through the element's context on every call, so it reflects the current adapter
    /// rather than one captured at construction.
    /// </summary>
    public ModelAdapter SourceState() {
        // The two chained calls run on each access. A caller that keeps an earlier result holds
        // that adapter even if the context later returns a different root.
        return source.GetContext().Root();
    }

    /// <summary>
    /// Handlers are kept in a plain delegate field instead of a C# event, so subscription is done
    /// by hand in the Add/Remove pair below.
    /// </summary>
    private EventHandler refreshing;

    /// <summary>
    /// Lock-free subscribe. Build a combined delegate from the value just read, then publish it
    /// only if the field still holds that value. If another thread changed the field in between,
    /// CompareExchange returns the newer value and the loop retries on it, so no concurrent
    /// subscription is lost. Delegates are immutable, which makes a retry cheap and side-effect
    /// free.
    /// </summary>
    public void AddRefreshing(EventHandler handler)
    {
        EventHandler original;
        // The field is read once before the loop. Later passes start from the value
        // CompareExchange returned, which is the field's content at the moment the swap failed, so
        // the loop never re-reads the field directly.
        EventHandler current = refreshing;
        do {
            original = current;
            // Delegate.Combine with a null first argument returns the handler itself, so the first
            // subscriber is stored as a single delegate. With a null handler it returns original
            // unchanged, so adding null leaves the list as it was.
            EventHandler updated = (EventHandler)Delegate.Combine(original, handler);
            // The cast to object in the loop condition makes the test a reference comparison,
            // while the delegate == and != operators compare invocation lists. For example, the
            // field holds A, this thread builds A+H1, and another thread stores A+H2 first.
            // CompareExchange returns A+H2, which differs from A, so the next pass builds A+H2+H1.
            current = Interlocked.CompareExchange(ref refreshing, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// Lock-free unsubscribe, with the same retry scheme as AddRefreshing. Removing a handler that
    /// was never added leaves the list unchanged, and the loop ends after one pass. When the last
    /// handler goes, the field becomes null.
    /// </summary>
    public void RemoveRefreshing(EventHandler handler)
    {
        EventHandler original;
        // This is the same one-time read as in AddRefreshing, so the retry logic below mirrors it
        // exactly.
        EventHandler current = refreshing;
        do {
            original = current;
            // Delegate.Remove takes out the last occurrence of the handler. If H1 was added twice,
            // giving H1+H2+H1, one call leaves H1+H2 and a second leaves H2. When nothing would
            // remain, it returns null, which OnRefreshing treats as no subscribers.
            EventHandler updated = (EventHandler)Delegate.Remove(original, handler);
            // When the handler is absent, Remove hands back original itself. The swap then writes
            // the same reference and the loop condition ends the loop on the first pass.
            current = Interlocked.CompareExchange(ref refreshing, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// Only OnRefreshed raises this. It is a separate list from refreshing, so a handler must be
    /// added to each event it should hear.
    /// </summary>
    private EventHandler refreshed;

    /// <summary>
    /// Follows the same compare-and-swap pattern as AddRefreshing.
    /// </summary>
    public void AddRefreshed(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = refreshed;
        do {
            original = current;
            // Nothing checks for duplicates. Adding the same handler twice stores it twice, and
            // each raise then calls it twice.
            EventHandler updated = (EventHandler)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref refreshed, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// This removes from the refreshed list only. A handler still subscribed to refreshing keeps
    /// receiving that event.
    /// </summary>
    public void RemoveRefreshed(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = refreshed;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref refreshed, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// Only OnClearing raises this, and RaiseClearing calls OnClearing. A null value means there is
    /// no subscriber.
    /// </summary>
    private EventHandler clearing;

    /// <summary>
    /// Follows the same compare-and-swap pattern as AddRefreshing. The remaining Add/Remove pairs
    /// in this class repeat it for their own field.
    /// </summary>
    public void AddClearing(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = clearing;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref clearing, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// This is symmetric with AddClearing. When the last handler goes, Delegate.Remove yields null,
    /// the field returns to null, and OnClearing skips the call.
    /// </summary>
    public void RemoveClearing(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = clearing;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref clearing, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// Only OnCleared raises this. Its subscribers are kept apart from those of clearing.
    /// </summary>
    private EventHandler cleared;

    /// <summary>
    /// Subscribing to both Clearing and Cleared takes two calls, one for each field. Neither Add
    /// method touches the other field.
    /// </summary>
    public void AddCleared(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = cleared;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref cleared, updated, original);
        } while (current != (object)original);
    }

    public void RemoveCleared(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = cleared;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref cleared, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// Only OnSorting raises this. RaiseSorting reaches it without asking ActiveAllowsSort.
    /// </summary>
    private EventHandler sorting;

    /// <summary>
    /// When no other thread writes sorting between the read and the swap, the loop ends on its
    /// first pass.
    /// </summary>
    public void AddSorting(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = sorting;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref sorting, updated, original);
        } while (current != (object)original);
    }

    public void RemoveSorting(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = sorting;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref sorting, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// Only OnSorted raises this. Nothing in the class requires RaiseSorting to run before
    /// RaiseSorted, so each event fires on its own.
    /// </summary>
    private EventHandler sorted;

    public void AddSorted(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = sorted;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref sorted, updated, original);
        } while (current != (object)original);
    }

    public void RemoveSorted(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = sorted;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref sorted, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// Only OnReordering raises this. Reordering and sorting lists are separate, so handlers on one
    /// hear nothing from the other.
    /// </summary>
    private EventHandler reordering;

    public void AddReordering(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = reordering;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref reordering, updated, original);
        } while (current != (object)original);
    }

    public void RemoveReordering(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = reordering;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref reordering, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// Only OnReordered raises this. It stays null until the first AddReordered.
    /// </summary>
    private EventHandler reordered;

    public void AddReordered(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = reordered;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref reordered, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// Removing a handler that was never added to reordered, even one subscribed to reordering,
    /// leaves this field as it was.
    /// </summary>
    public void RemoveReordered(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = reordered;
        do {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref reordered, updated, original);
        } while (current != (object)original);
    }

    /// <summary>
    /// The null check skips the call when nobody is subscribed. Without it, invoking an empty
    /// delegate field would throw. All sender arguments are this wrapper, and the args are always
    /// EventArgs.Empty.
    /// </summary>
    protected virtual void OnRefreshing()
    {
        // The field is read once for the test and again for the call. Subclasses overriding this
        // should keep both reads consistent with the Add/Remove methods above.
        if (refreshing != null) {
            // Handlers run synchronously on the caller's thread, in the order they were added. If
            // one throws, the handlers after it are skipped and the exception reaches whoever
            // called RaiseRefreshing.
            refreshing(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// An override that does not call the base method silences this event for all current
    /// subscribers and leaves the other events untouched.
    /// </summary>
    protected virtual void OnRefreshed()
    {
        if (refreshed != null) {
            // The sender is this wrapper. Per-item and per-link events carry the view as sender
            // instead.
            refreshed(this, EventArgs.Empty);
        }
    }

    protected virtual void OnClearing()
    {
        if (clearing != null) {
            // This method only announces the clear. Nothing here touches the children or links.
            clearing(this, EventArgs.Empty);
        }
    }

    protected virtual void OnCleared()
    {
        if (cleared != null) {
            // The handlers get EventArgs.Empty, so they receive no detail about what was cleared
            // and must query the views themselves.
            cleared(this, EventArgs.Empty);
        }
    }

    protected virtual void OnSorting()
    {
        if (sorting != null) {
            // EventArgs.Empty carries no sort key or order. A handler that needs one has to read
            // it from elsewhere.
            sorting(this, EventArgs.Empty);
        }
    }

    protected virtual void OnSorted()
    {
        if (sorted != null) {
            // The handlers run after RaiseSorted is called. Whether the children are actually in
            // order then depends on the caller.
            sorted(this, EventArgs.Empty);
        }
    }

    protected virtual void OnReordering() {
        if (reordering != null) {
            // This uses the same null test and synchronous call as the other collection-level On*
            // methods, applied to the reordering list.
            reordering(this, EventArgs.Empty);
        }
    }

    protected virtual void OnReordered() {
        if (reordered != null) {
            // If RaiseReordered is called while no one is subscribed, nothing happens, because the
            // null test skips the call.
            reordered(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The internal Raise* methods give code in this assembly a way to fire events, while still
    /// routing through the virtual On* methods so that subclass overrides run.
    /// </summary>
    internal void RaiseRefreshing() {
        // The Raise* methods add no checks of their own, so the Active* permissions are never
        // consulted before one of these events fires.
        this.OnRefreshing();
    }

    internal void RaiseRefreshed() {
        // RaiseRefreshed does not verify that RaiseRefreshing ran first. Ordering the pair is up
        // to the caller.
        this.OnRefreshed();
    }

    internal void RaiseClearing() {
        // This only notifies. Clearing the element's contents has to happen elsewhere, either
        // before or after the call.
        this.OnClearing();
    }

    internal void RaiseCleared() {
        // This fires the cleared list through OnCleared, including any override a subclass
        // supplies.
        this.OnCleared();
    }

    internal void RaiseSorting() {
        // This fires regardless of what ActiveAllowsSort would return.
        this.OnSorting();
    }

    internal void RaiseSorted() {
        // RaiseSorted is independent of RaiseSorting, so calling it alone is allowed.
        this.OnSorted();
    }

    internal void RaiseReordering() {
        // This reaches reordering handlers through the virtual OnReordering.
        this.OnReordering();
    }

    internal void RaiseReordered() {
        // This reaches reordered handlers through the virtual OnReordered.
        this.OnReordered();
    }

    /// <summary>
    /// The protected virtual Forward* methods are the override points for per-item notifications.
    /// The default behavior passes the node straight to the item view, which wraps it into event
    /// args.
    /// </summary>
    protected virtual void ForwardItemAdding(TreeNode node)
    {
        // The chain continues in ItemView. NotifyItemAdding calls OnItemAdding, which raises
        // itemAdding with the ItemView as sender.
        itemView.NotifyItemAdding(node);
    }

    protected virtual void ForwardItemAdded(TreeNode node)
    {
        // The wrapper does not check that the node is one of the element's children. Any node
        // passed in reaches the itemAdded handlers.
        itemView.NotifyItemAdded(node);
    }

    protected virtual void ForwardItemRemoving(TreeNode node)
    {
        // A null node is passed along unchanged at this layer. What happens next depends on
        // NodeEventArgs.CreateFromValue, and only if an itemRemoving handler is attached.
        itemView.NotifyItemRemoving(node);
    }

    protected virtual void ForwardItemRemoved(TreeNode node)
    {
        // This reaches the itemRemoved handlers through NotifyItemRemoved and then OnItemRemoved.
        itemView.NotifyItemRemoved(node);
    }

    /// <summary>
    /// Bulk variants pass the whole collection to a single notification, not one call per node.
    /// Handlers receive it wrapped once.
    /// </summary>
    protected virtual void ForwardItemsAdding(ICollection nodes)
    {
        // The caller's collection reference is handed on as it is. This layer neither copies nor
        // enumerates it.
        itemView.NotifyItemsAdding(nodes);
    }

    protected virtual void ForwardItemsAdded(ICollection nodes)
    {
        // Handlers on itemsAdded receive one NodesEventArgs built from the whole collection.
        itemView.NotifyItemsAdded(nodes);
    }

    protected virtual void ForwardItemsRemoving(ICollection nodes)
    {
        // Nothing here checks Count. An empty collection still produces a raise whenever an
        // itemsRemoving handler is attached.
        itemView.NotifyItemsRemoving(nodes);
    }

    protected virtual void ForwardItemsRemoved(ICollection nodes)
    {
        // This ends at the itemsRemoved handlers through NotifyItemsRemoved and OnItemsRemoved.
        itemView.NotifyItemsRemoved(nodes);
    }

    protected virtual void ForwardItemChanging(TreeNode node)
    {
        // This reaches the itemChanging handlers with args built from this node.
        itemView.NotifyItemChanging(node);
    }

    protected virtual void ForwardItemChanged(TreeNode node)
    {
        // This reaches the itemChanged handlers through NotifyItemChanged and OnItemChanged.
        itemView.NotifyItemChanged(node);
    }

    protected virtual void ForwardItemMoving(TreeNode node)
    {
        // Only the node travels with the notification. No old or new position is passed to the
        // itemMoving handlers.
        itemView.NotifyItemMoving(node);
    }

    protected virtual void ForwardItemMoved(TreeNode node)
    {
        // This ends at the itemMoved handlers with args built from the node.
        itemView.NotifyItemMoved(node);
    }

    protected virtual void ForwardItemsChanging(ICollection nodes)
    {
        itemView.NotifyItemsChanging(nodes);
    }

    protected virtual void ForwardItemsChanged(ICollection nodes)
    {
        itemView.NotifyItemsChanged(nodes);
    }

    protected virtual void ForwardItemsMoving(ICollection nodes)
    {
        itemView.NotifyItemsMoving(nodes);
    }

    protected virtual void ForwardItemsMoved(ICollection nodes)
    {
        itemView.NotifyItemsMoved(nodes);
    }

    protected virtual void ForwardItemSetting(TreeNode node)
    {
        itemView.NotifyItemSetting(node);
    }

    protected virtual void ForwardItemSet(TreeNode node)
    {
        // The notification runs through NotifyItemSet and OnItemSet to the itemSet handlers.
        itemView.NotifyItemSet(node);
    }

    protected virtual void ForwardItemReplacing(TreeNode node)
    {
        // This reaches the itemReplacing handlers. Only the node is passed, not the node that
        // replaces it.
        itemView.NotifyItemReplacing(node);
    }

    protected virtual void ForwardItemReplaced(TreeNode node)
    {
        // This reaches the itemReplaced handlers through NotifyItemReplaced and OnItemReplaced.
        itemView.NotifyItemReplaced(node);
    }

    protected virtual void ForwardItemsSetting(ICollection nodes)
    {
        itemView.NotifyItemsSetting(nodes);
    }

    protected virtual void ForwardItemsSet(ICollection nodes)
    {
        itemView.NotifyItemsSet(nodes);
    }

    protected virtual void ForwardItemsReplacing(ICollection nodes)
    {
        itemView.NotifyItemsReplacing(nodes);
    }

    protected virtual void ForwardItemsReplaced(ICollection nodes)
    {
        itemView.NotifyItemsReplaced(nodes);
    }

    protected virtual void ForwardItemClearing(TreeNode node)
    {
        itemView.NotifyItemClearing(node);
    }

    protected virtual void ForwardItemCleared(TreeNode node)
    {
        itemView.NotifyItemCleared(node);
    }

    protected virtual void ForwardItemFlushing(TreeNode node)
    {
        itemView.NotifyItemFlushing(node);
    }

    protected virtual void ForwardItemFlushed(TreeNode node)
    {
        itemView.NotifyItemFlushed(node);
    }

    protected virtual void ForwardItemSwapping(TreeNode node)
    {
        itemView.NotifyItemSwapping(node);
    }

    /// <summary>
    /// The internal Relay* methods let assembly code trigger item notifications through the virtual
    /// Forward* layer, so subclass overrides of Forward* are honored.
    /// </summary>
    internal void RelayItemAdding(TreeNode node)
    {
        // Assembly code starts item notifications here. Passing through the virtual Forward*
        // method lets a subclass intercept or suppress them. The full path is Relay, Forward,
        // Notify, On, then the handlers, all on the caller's thread.
        this.ForwardItemAdding(node);
    }

    internal void RelayItemAdded(TreeNode node)
    {
        // The call returns only after each handler reached through ForwardItemAdded has finished,
        // or as soon as one of them throws.
        this.ForwardItemAdded(node);
    }

    internal void RelayItemRemoving(TreeNode node)
    {
        // Any override of ForwardItemRemoving decides whether this relay reaches a handler at all.
        this.ForwardItemRemoving(node);
    }

    internal void RelayItemRemoved(TreeNode node)
    {
        // This is a plain call with no checks. Relaying a node that was never removed still
        // notifies.
        this.ForwardItemRemoved(node);
    }

    internal void RelayItemsAdding(ICollection nodes)
    {
        // The collection reference goes on untouched through ForwardItemsAdding.
        this.ForwardItemsAdding(nodes);
    }

    internal void RelayItemsAdded(ICollection nodes)
    {
        // This passes the same collection instance to ForwardItemsAdded.
        this.ForwardItemsAdded(nodes);
    }

    internal void RelayItemsRemoving(ICollection nodes)
    {
        // Relaying an empty collection is allowed. Nothing in the relay checks Count.
        this.ForwardItemsRemoving(nodes);
    }

    internal void RelayItemsRemoved(ICollection nodes)
    {
        // This routes through ForwardItemsRemoved, so a subclass override there sees this call.
        this.ForwardItemsRemoved(nodes);
    }

    internal void RelayItemChanging(TreeNode node)
    {
        // This calls ForwardItemChanging. Without an override, it reaches the view's
        // NotifyItemChanging.
        this.ForwardItemChanging(node);
    }

    internal void RelayItemChanged(TreeNode node)
    {
        // This calls ForwardItemChanged and returns after the notification chain below it has run.
        this.ForwardItemChanged(node);
    }

    internal void RelayItemMoving(TreeNode node)
    {
        // This calls ForwardItemMoving with the node alone.
        this.ForwardItemMoving(node);
    }

    internal void RelayItemMoved(TreeNode node)
    {
        // This calls ForwardItemMoved with the node alone.
        this.ForwardItemMoved(node);
    }

    internal void RelayItemsChanging(ICollection nodes)
    {
        this.ForwardItemsChanging(nodes);
    }

    internal void RelayItemsChanged(ICollection nodes)
    {
        this.ForwardItemsChanged(nodes);
    }

    internal void RelayItemsMoving(ICollection nodes)
    {
        this.ForwardItemsMoving(nodes);
    }

    internal void RelayItemsMoved(ICollection nodes)
    {
        this.ForwardItemsMoved(nodes);
    }

    internal void RelayItemSetting(TreeNode node)
    {
        this.ForwardItemSetting(node);
    }

    internal void RelayItemSet(TreeNode node)
    {
        // This calls ForwardItemSet. Without an override, the path ends at the itemSet handlers.
        this.ForwardItemSet(node);
    }

    internal void RelayItemReplacing(TreeNode node)
    {
        // This calls ForwardItemReplacing with the node being replaced.
        this.ForwardItemReplacing(node);
    }

    internal void RelayItemReplaced(TreeNode node)
    {
        // This calls ForwardItemReplaced, so subclass overrides there are honored.
        this.ForwardItemReplaced(node);
    }

    internal void RelayItemsSetting(ICollection nodes)
    {
        this.ForwardItemsSetting(nodes);
    }

    internal void RelayItemsSet(ICollection nodes)
    {
        this.ForwardItemsSet(nodes);
    }

    internal void RelayItemsReplacing(ICollection nodes)
    {
        this.ForwardItemsReplacing(nodes);
    }

    internal void RelayItemsReplaced(ICollection nodes)
    {
        this.ForwardItemsReplaced(nodes);
    }

    internal void RelayItemClearing(TreeNode node)
    {
        this.ForwardItemClearing(node);
    }

    internal void RelayItemCleared(TreeNode node)
    {
        this.ForwardItemCleared(node);
    }

    internal void RelayItemFlushing(TreeNode node)
    {
        this.ForwardItemFlushing(node);
    }

    internal void RelayItemFlushed(TreeNode node)
    {
        this.ForwardItemFlushed(node);
    }

    internal void RelayItemSwapping(TreeNode node)
    {
        this.ForwardItemSwapping(node);
    }

    /// <summary>
    /// The Forward* methods for links are the override points for link notifications and hand the
    /// item to the pair view. Which pair-view notifier each one calls is fixed here, not derived
    /// from the name.
    /// </summary>
    protected virtual void ForwardPairAdding(TreeItem item)
    {
        pairView.NotifyPairClearingOwner(item);
    }

    protected virtual void ForwardPairAdded(TreeItem item)
    {
        pairView.NotifyPairClearing(item);
    }

    protected virtual void ForwardPairRemoving(TreeItem item)
    {
        pairView.NotifyPairAdding(item);
    }

    protected virtual void ForwardPairRemoved(TreeItem item)
    {
        pairView.NotifyPairAdded(item);
    }

    protected virtual void ForwardPairChanging(TreeItem item)
    {
        pairView.NotifyPairRemoving(item);
    }

    protected virtual void ForwardPairsAdding(ICollection items)
    {
        // Without an override, the path is NotifyPairsAdding, then OnPairsAdding, then the
        // pairsAdding handlers, with one args object built by PairListEventArgsFactory.
        pairView.NotifyPairsAdding(items);
    }

    protected virtual void ForwardPairsAdded(ICollection items)
    {
        // This hands the collection to NotifyPairsAdded unchanged. Nothing here copies or counts
        // it.
        pairView.NotifyPairsAdded(items);
    }

    protected virtual void ForwardPairsRemoving(ICollection items)
    {
        // This reaches the pairsRemoving handlers through the view's NotifyPairsRemoving and
        // OnPairsRemoving.
        pairView.NotifyPairsRemoving(items);
    }

    protected virtual void ForwardPairsRemoved(ICollection items)
    {
        // This reaches the pairsRemoved handlers, with the link view as sender.
        pairView.NotifyPairsRemoved(items);
    }

    protected virtual void ForwardPairChanged(TreeItem item)
    {
        pairView.NotifyPairRemoved(item);
    }

    protected virtual void ForwardPairMoving(TreeItem item)
    {
        pairView.NotifyPairChanged(item);
    }

    protected virtual void ForwardPairMoved(TreeItem item)
    {
        pairView.NotifyPairMoving(item);
    }

    protected virtual void ForwardPairSetting(TreeItem item)
    {
        pairView.NotifyPairMoved(item);
    }

    protected virtual void ForwardPairsChanging(ICollection items)
    {
        // The bulk change notification runs through NotifyPairsChanging and OnPairsChanging to the
        // pairsChanging handlers.
        pairView.NotifyPairsChanging(items);
    }

    protected virtual void ForwardPairsChanged(ICollection items)
    {
        // This reaches the pairsChanged handlers through the matching Notify* and On* methods.
        pairView.NotifyPairsChanged(items);
    }

    protected virtual void ForwardPairsMoving(ICollection items)
    {
        // This reaches the pairsMoving handlers. No positions travel with the collection.
        pairView.NotifyPairsMoving(items);
    }

    protected virtual void ForwardPairsMoved(ICollection items)
    {
        // This reaches the pairsMoved handlers through NotifyPairsMoved and OnPairsMoved.
        pairView.NotifyPairsMoved(items);
    }

    protected virtual void ForwardPairSet(TreeItem item)
    {
        pairView.NotifyPairSetting(item);
    }

    protected virtual void ForwardPairReplacing(TreeItem item)
    {
        pairView.NotifyPairSet(item);
    }

    protected virtual void ForwardPairReplaced(TreeItem item)
    {
        pairView.NotifyPairReplacing(item);
    }

    protected virtual void ForwardPairClearing(TreeItem item)
    {
        pairView.NotifyPairReplaced(item);
    }

    protected virtual void ForwardPairsSetting(ICollection items)
    {
        // This reaches the pairsSetting handlers through NotifyPairsSetting and OnPairsSetting.
        pairView.NotifyPairsSetting(items);
    }

    protected virtual void ForwardPairsSet(ICollection items)
    {
        // This reaches the pairsSet handlers, with args built once from the whole collection.
        pairView.NotifyPairsSet(items);
    }

    protected virtual void ForwardPairsReplacing(ICollection items)
    {
        // This reaches the pairsReplacing handlers through the matching Notify* and On* pair.
        pairView.NotifyPairsReplacing(items);
    }

    protected virtual void ForwardPairsReplaced(ICollection items)
    {
        // This reaches the pairsReplaced handlers through NotifyPairsReplaced and OnPairsReplaced.
        pairView.NotifyPairsReplaced(items);
    }

    /// <summary>
    /// The internal Relay* methods for links route through the virtual Forward* layer, just as the
    /// item relays do.
    /// </summary>
    internal void RelayPairAdding(TreeItem item)
    {
        // The outcome is whatever ForwardPairAdding does, including any subclass override. The
        // relay adds nothing of its own.
        this.ForwardPairAdding(item);
    }

    internal void RelayPairAdded(TreeItem item)
    {
        this.ForwardPairAdded(item);
    }

    internal void RelayPairRemoving(TreeItem item)
    {
        this.ForwardPairRemoving(item);
    }

    internal void RelayPairRemoved(TreeItem item)
    {
        this.ForwardPairRemoved(item);
    }

    internal void RelayPairChanging(TreeItem item)
    {
        this.ForwardPairChanging(item);
    }

    internal void RelayPairsAdding(ICollection items)
    {
        // This passes the caller's collection to ForwardPairsAdding without copying it.
        this.ForwardPairsAdding(items);
    }

    internal void RelayPairsAdded(ICollection items)
    {
        // This calls ForwardPairsAdded. Handlers there run before this method returns.
        this.ForwardPairsAdded(items);
    }

    internal void RelayPairsRemoving(ICollection items)
    {
        // This calls ForwardPairsRemoving. An empty collection is relayed like any other.
        this.ForwardPairsRemoving(items);
    }

    internal void RelayPairsRemoved(ICollection items)
    {
        // This calls ForwardPairsRemoved with the same reference it received.
        this.ForwardPairsRemoved(items);
    }

    internal void RelayPairChanged(TreeItem item)
    {
        this.ForwardPairChanged(item);
    }

    internal void RelayPairMoving(TreeItem item)
    {
        this.ForwardPairMoving(item);
    }

    internal void RelayPairMoved(TreeItem item)
    {
        this.ForwardPairMoved(item);
    }

    internal void RelayPairSetting(TreeItem item)
    {
        this.ForwardPairSetting(item);
    }

    internal void RelayPairsChanging(ICollection items)
    {
        // This calls ForwardPairsChanging, so a subclass can intercept bulk link changes there.
        this.ForwardPairsChanging(items);
    }

    internal void RelayPairsChanged(ICollection items)
    {
        // This calls ForwardPairsChanged with the same collection instance.
        this.ForwardPairsChanged(items);
    }

    internal void RelayPairsMoving(ICollection items)
    {
        // This calls ForwardPairsMoving. The collection is the only payload.
        this.ForwardPairsMoving(items);
    }

    internal void RelayPairsMoved(ICollection items)
    {
        // This calls ForwardPairsMoved, and the call returns after that chain completes.
        this.ForwardPairsMoved(items);
    }

    internal void RelayPairSet(TreeItem item)
    {
        this.ForwardPairSet(item);
    }

    internal void RelayPairReplacing(TreeItem item)
    {
        this.ForwardPairReplacing(item);
    }

    internal void RelayPairReplaced(TreeItem item)
    {
        this.ForwardPairReplaced(item);
    }

    internal void RelayPairClearing(TreeItem item)
    {
        this.ForwardPairClearing(item);
    }

    internal void RelayPairsSetting(ICollection items)
    {
        // This calls ForwardPairsSetting with the collection it received.
        this.ForwardPairsSetting(items);
    }

    internal void RelayPairsSet(ICollection items)
    {
        // This calls ForwardPairsSet without inspecting the items.
        this.ForwardPairsSet(items);
    }

    internal void RelayPairsReplacing(ICollection items)
    {
        // This calls ForwardPairsReplacing. Bulk replacement notices go through here.
        this.ForwardPairsReplacing(items);
    }

    internal void RelayPairsReplaced(ICollection items)
    {
        // This calls ForwardPairsReplaced and ends the relay list for links.
        this.ForwardPairsReplaced(items);
    }

    /// <summary>
    /// A read-only, live view over the source element's children. Count, CopyTo and enumeration
    /// query the element on every call, so they reflect changes made since the last call without
    /// any refresh step.
    /// </summary>
    private class ItemView : IEventCollection, ICollection, IEnumerable
    {
        /// <summary>
        /// These are internal members of a private nested class, so only WrappedCollection can call
        /// them. That keeps the Forward* methods the only way into item events from outside the
        /// view.
        /// </summary>
        internal void NotifyItemAdding(TreeNode node)
        {
            this.OnItemAdding(node);
        }

        internal void NotifyItemAdded(TreeNode node)
        {
            // This calls the virtual OnItemAdded, so a subclass of ItemView could change the
            // raise. The class is private, though, so any such subclass would have to be nested
            // here too.
            this.OnItemAdded(node);
        }

        internal void NotifyItemRemoving(TreeNode node)
        {
            this.OnItemRemoving(node);
        }

        internal void NotifyItemRemoved(TreeNode node)
        {
            this.OnItemRemoved(node);
        }

        internal void NotifyItemsAdding(ICollection nodes)
        {
            // The collection goes straight to OnItemsAdding. Wrapping it into args happens there,
            // and only if a handler is attached.
            this.OnItemsAdding(nodes);
        }

        internal void NotifyItemsAdded(ICollection nodes)
        {
            this.OnItemsAdded(nodes);
        }

        internal void NotifyItemsRemoving(ICollection nodes)
        {
            this.OnItemsRemoving(nodes);
        }

        internal void NotifyItemsRemoved(ICollection nodes)
        {
            this.OnItemsRemoved(nodes);
        }

        internal void NotifyItemChanging(TreeNode node)
        {
            this.OnItemChanging(node);
        }

        internal void NotifyItemChanged(TreeNode node)
        {
            this.OnItemChanged(node);
        }

        internal void NotifyItemMoving(TreeNode node)
        {
            // This calls OnItemMoving with the node it received.
            this.OnItemMoving(node);
        }

        internal void NotifyItemMoved(TreeNode node)
        {
            this.OnItemMoved(node);
        }

        internal void NotifyItemsChanging(ICollection nodes)
        {
            this.OnItemsChanging(nodes);
        }

        internal void NotifyItemsChanged(ICollection nodes)
        {
            this.OnItemsChanged(nodes);
        }

        internal void NotifyItemsMoving(ICollection nodes)
        {
            this.OnItemsMoving(nodes);
        }

        internal void NotifyItemsMoved(ICollection nodes)
        {
            this.OnItemsMoved(nodes);
        }

        internal void NotifyItemSetting(TreeNode node)
        {
            this.OnItemSetting(node);
        }

        internal void NotifyItemSet(TreeNode node)
        {
            this.OnItemSet(node);
        }

        internal void NotifyItemReplacing(TreeNode node)
        {
            this.OnItemReplacing(node);
        }

        internal void NotifyItemReplaced(TreeNode node)
        {
            this.OnItemReplaced(node);
        }

        internal void NotifyItemsSetting(ICollection nodes)
        {
            this.OnItemsSetting(nodes);
        }

        internal void NotifyItemsSet(ICollection nodes)
        {
            this.OnItemsSet(nodes);
        }

        internal void NotifyItemsReplacing(ICollection nodes)
        {
            this.OnItemsReplacing(nodes);
        }

        internal void NotifyItemsReplaced(ICollection nodes)
        {
            this.OnItemsReplaced(nodes);
        }

        internal void NotifyItemClearing(TreeNode node)
        {
            this.OnItemClearing(node);
        }

        internal void NotifyItemCleared(TreeNode node)
        {
            this.OnItemCleared(node);
        }

        internal void NotifyItemFlushing(TreeNode node)
        {
            this.OnItemFlushing(node);
        }

        internal void NotifyItemFlushed(TreeNode node)
        {
            this.OnItemFlushed(node);
        }

        internal void NotifyItemSwapping(TreeNode node)
        {
            this.OnItemSwapping(node);
        }

        /// <summary>
        /// Set once in the constructor. Every member dereferences it, so the view is usable only
        /// after construction completes.
        /// </summary>
        private WrappedCollection owner;

        /// <summary>
        /// Returns null when no child matches the key, rather than throwing. Callers must check for
        /// null before use.
        /// </summary>
        public ItemNode FindItem(IStorageProvider key)
        {
            // Each call looks the key up afresh and caches nothing. The same key can therefore
            // return a result now and null after the child is removed. The key, including a null
            // one, is passed straight to GetItemByKey.
            TreeNode node = owner.Source().GetChildren().GetItemByKey(key);
            if (node == null) {
                return null;
            }
            // Callers get the node's GetNode() result, not the raw TreeNode, so the internal tree
            // type stays hidden.
            return node.CreateStyle();
        }

        /// <summary>
        /// This always reports false. Callers that need consistency across calls must lock SyncRoot
        /// themselves.
        /// </summary>
        public bool IsSynchronized {
            get {
                return false;
            }
        }

        /// <summary>
        /// The underlying children collection's SyncRoot is passed through, so locking it here
        /// guards against writers that lock that collection.
        /// </summary>
        public object SyncRoot {
            get {
                // Locking this object around a Count read followed by CopyTo gives a consistent
                // pair only if the code that changes the children locks the same object.
                return owner.Source().GetChildren().SyncRoot;
            }
        }

        public int Count {
            get {
                // This is read live. For example, to copy into a new array, a caller reads Count
                // as 3, allocates three slots and calls CopyTo at 0. A child added between those
                // two steps would run past the end.
                return owner.Source().GetChildren().Count;
            }
        }

        /// <summary>
        /// Writes each child's GetNode() result starting at index, with index advancing by one per
        /// child. For example, with 3 children and index 2, slots 2, 3 and 4 are filled. The method
        /// does no bounds pre-check, so the array's own SetValue decides what happens on overflow.
        /// If the children change during the loop, the enumerator of the children collection
        /// decides the outcome.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            // The foreach with an explicit TreeNode type casts each element, so an element of
            // another type makes the loop throw InvalidCastException.
            foreach (TreeNode node in owner.Source().GetChildren()) {
                // Array.SetValue also checks the array itself. A multidimensional array throws
                // ArgumentException, and an element type that cannot hold the CreateStyle result
                // throws InvalidCastException. Slots filled before the failure stay written.
                array.SetValue(node.CreateStyle(), index++);
            }
        }

        /// <summary>
        /// Enumeration yields the wrapped form through NodeCollectionView, so callers see the same
        /// kind of object that CopyTo and FindItem return.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // A new wrapper and enumerator are built on each call. Two enumerations running at
            // once are therefore independent of each other, but each one reads the live children.
            return NodeCollectionView.Wrap(owner.Source().GetChildren()).GetEnumerator();
        }

        /// <summary>
        /// Subscription uses the same lock-free compare-and-swap scheme as the outer class. The
        /// Add/Remove pairs below repeat it for each handler field.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemAdding;

        public void AddItemAdding(App.TreeNodes.ItemChangedHandler handler)
        {
            // The loop retries until the field still holds the delegate it was built from. The
            // comparison is by reference, so a concurrent change forces a rebuild instead of being
            // overwritten.
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemAdding;
            do {
                original = current;
                // Both delegates have the same type, so Delegate.Combine succeeds and the cast
                // back to ItemChangedHandler cannot fail.
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemAdding, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// A handler added through AddItemAdding must be removed here. RemoveItemAdded works on a
        /// different field and would leave it subscribed.
        /// </summary>
        public void RemoveItemAdding(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemAdding;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemAdding, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemAdded raises this, with a NodeEventArgs built from the node.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemAdded;

        public void AddItemAdded(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemAdded;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemAdded, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemAdded(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemAdded;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemAdded, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemRemoving raises this.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemRemoving;

        public void AddItemRemoving(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemRemoving;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemRemoving, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemRemoving(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemRemoving;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemRemoving, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemRemoved raises this. It is null until the first AddItemRemoved.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemRemoved;

        public void AddItemRemoved(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemRemoved;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemRemoved, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemRemoved(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemRemoved;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemRemoved, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Bulk fields hold RecordHandler delegates, and the Add and Remove signatures keep a
        /// single-node ItemChangedHandler from being stored here. Only OnItemsAdding raises this
        /// field.
        /// </summary>
        private RecordHandler itemsAdding;

        public void AddItemsAdding(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsAdding;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsAdding, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsAdding(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsAdding;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsAdding, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemsAdded raises this, passing one args object built from the whole collection.
        /// </summary>
        private RecordHandler itemsAdded;

        public void AddItemsAdded(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsAdded;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsAdded, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsAdded(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsAdded;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsAdded, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemsRemoving raises this.
        /// </summary>
        private RecordHandler itemsRemoving;

        public void AddItemsRemoving(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsRemoving;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsRemoving, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsRemoving(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsRemoving;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsRemoving, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemsRemoved raises this.
        /// </summary>
        private RecordHandler itemsRemoved;

        public void AddItemsRemoved(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsRemoved;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsRemoved, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsRemoved(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsRemoved;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsRemoved, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemChanging raises this, with a single node per call.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemChanging;

        public void AddItemChanging(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemChanging;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemChanging, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemChanging(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemChanging;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemChanging, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemChanged raises this.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemChanged;

        public void AddItemChanged(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemChanged;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemChanged, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemChanged(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemChanged;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemChanged, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemMoving raises this. No position information reaches its handlers.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemMoving;

        public void AddItemMoving(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemMoving;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemMoving, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemMoving(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemMoving;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemMoving, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemMoved raises this.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemMoved;

        public void AddItemMoved(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemMoved;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemMoved, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemMoved(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemMoved;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemMoved, updated, original);
            } while (current != (object)original);
        }

        private RecordHandler itemsSetting;

        public void AddItemsSetting(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsSetting;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsSetting, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsSetting(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsSetting;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsSetting, updated, original);
            } while (current != (object)original);
        }

        private RecordHandler itemsSet;

        public void AddItemsSet(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsSet;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsSet, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsSet(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsSet;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsSet, updated, original);
            } while (current != (object)original);
        }

        private RecordHandler itemsReplacing;

        public void AddItemsReplacing(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsReplacing;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsReplacing, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsReplacing(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsReplacing;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsReplacing, updated, original);
            } while (current != (object)original);
        }

        private RecordHandler itemsReplaced;

        public void AddItemsReplaced(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsReplaced;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsReplaced, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsReplaced(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsReplaced;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsReplaced, updated, original);
            } while (current != (object)original);
        }

        private App.TreeNodes.ItemChangedHandler itemSwapping;

        public void AddItemSwapping(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemSwapping;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemSwapping, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemSwapping(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemSwapping;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemSwapping, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemSet raises this.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemSet;

        public void AddItemSet(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemSet;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemSet, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemSet(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemSet;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemSet, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemReplacing raises this.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemReplacing;

        public void AddItemReplacing(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemReplacing;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemReplacing, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemReplacing(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemReplacing;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemReplacing, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Only OnItemReplaced raises this.
        /// </summary>
        private App.TreeNodes.ItemChangedHandler itemReplaced;

        public void AddItemReplaced(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemReplaced;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemReplaced, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemReplaced(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemReplaced;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemReplaced, updated, original);
            } while (current != (object)original);
        }

        private RecordHandler itemsChanging;

        public void AddItemsChanging(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsChanging;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsChanging, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsChanging(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsChanging;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsChanging, updated, original);
            } while (current != (object)original);
        }

        private RecordHandler itemsChanged;

        public void AddItemsChanged(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsChanged;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsChanged, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsChanged(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsChanged;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsChanged, updated, original);
            } while (current != (object)original);
        }

        private RecordHandler itemsMoving;

        public void AddItemsMoving(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsMoving;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsMoving, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsMoving(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsMoving;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsMoving, updated, original);
            } while (current != (object)original);
        }

        private RecordHandler itemsMoved;

        public void AddItemsMoved(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsMoved;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemsMoved, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemsMoved(RecordHandler handler)
        {
            RecordHandler original;
            RecordHandler current = itemsMoved;
            do {
                original = current;
                RecordHandler updated = (RecordHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemsMoved, updated, original);
            } while (current != (object)original);
        }

        private App.TreeNodes.ItemChangedHandler itemFlushing;

        public void AddItemFlushing(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemFlushing;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemFlushing, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemFlushing(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemFlushing;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemFlushing, updated, original);
            } while (current != (object)original);
        }

        private App.TreeNodes.ItemChangedHandler itemFlushed;

        public void AddItemFlushed(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemFlushed;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemFlushed, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemFlushed(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemFlushed;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemFlushed, updated, original);
            } while (current != (object)original);
        }

        private App.TreeNodes.ItemChangedHandler itemClearing;

        public void AddItemClearing(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemClearing;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemClearing, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemClearing(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemClearing;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemClearing, updated, original);
            } while (current != (object)original);
        }

        private App.TreeNodes.ItemChangedHandler itemCleared;

        public void AddItemCleared(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemCleared;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemCleared, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemCleared(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemCleared;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemCleared, updated, original);
            } while (current != (object)original);
        }

        private App.TreeNodes.ItemChangedHandler itemSetting;

        public void AddItemSetting(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemSetting;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref itemSetting, updated, original);
            } while (current != (object)original);
        }

        public void RemoveItemSetting(App.TreeNodes.ItemChangedHandler handler)
        {
            App.TreeNodes.ItemChangedHandler original;
            App.TreeNodes.ItemChangedHandler current = itemSetting;
            do {
                original = current;
                App.TreeNodes.ItemChangedHandler updated = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref itemSetting, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// The owner passed in here is the only link back to the data. It is not checked for null.
        /// </summary>
        public ItemView(WrappedCollection collection)
        {
            owner = collection;
        }

        /// <summary>
        /// Each raise builds fresh args from the node, and only does so when at least one handler
        /// is attached. This avoids allocation when nobody listens.
        /// </summary>
        protected virtual void OnItemAdding(TreeNode node)
        {
            if (itemAdding != null) {
                // The sender is the ItemView, not the WrappedCollection. Handlers see it only as
                // the IEventCollection they subscribed through.
                itemAdding(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemAdded(TreeNode node)
        {
            if (itemAdded != null) {
                // A new NodeEventArgs is built on each raise, and every handler in the current
                // list receives that same instance.
                itemAdded(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemRemoving(TreeNode node)
        {
            if (itemRemoving != null) {
                // The field is tested and then invoked. With no handler attached, CreateFromValue
                // is never called.
                itemRemoving(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemRemoved(TreeNode node)
        {
            if (itemRemoved != null) {
                // This is the same pattern for itemRemoved. The node is wrapped only when a
                // subscriber exists.
                itemRemoved(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        /// <summary>
        /// Bulk raises wrap the collection once through NodesEventArgs.CreateWrapped. Every handler
        /// in the invocation list then sees the same args instance.
        /// </summary>
        protected virtual void OnItemsAdding(ICollection nodes)
        {
            if (itemsAdding != null) {
                // The args are built once per raise from the whole collection. For example, a
                // collection of 5 nodes produces one call per handler, not five.
                itemsAdding(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemsAdded(ICollection nodes)
        {
            if (itemsAdded != null) {
                // An empty collection still yields a raise with wrapped args if handlers are
                // attached.
                itemsAdded(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemsRemoving(ICollection nodes)
        {
            if (itemsRemoving != null) {
                // This hands the collection to NodesEventArgs.CreateWrapped and then to each
                // itemsRemoving handler in order.
                itemsRemoving(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemsRemoved(ICollection nodes)
        {
            if (itemsRemoved != null) {
                // This is the same single-wrap raise for itemsRemoved.
                itemsRemoved(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemChanging(TreeNode node)
        {
            if (itemChanging != null) {
                // This builds args from the node and calls the itemChanging handlers in
                // subscription order.
                itemChanging(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemChanged(TreeNode node)
        {
            if (itemChanged != null) {
                // This builds args only when an itemChanged handler exists.
                itemChanged(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemMoving(TreeNode node)
        {
            if (itemMoving != null) {
                // This raises itemMoving with args built from the node alone.
                itemMoving(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemMoved(TreeNode node)
        {
            if (itemMoved != null) {
                // This raises itemMoved with args built from the node alone.
                itemMoved(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        /// <summary>
        /// The field raised here is fixed by this method body. Changing the mapping changes which
        /// subscribers hear the notification, so callers of AddItems* depend on it as written.
        /// </summary>
        protected virtual void OnItemsChanging(ICollection nodes)
        {
            if (itemsSetting != null) {
                itemsSetting(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemsChanged(ICollection nodes)
        {
            if (itemsSet != null) {
                itemsSet(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemsMoving(ICollection nodes)
        {
            if (itemsReplacing != null) {
                itemsReplacing(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemsMoved(ICollection nodes)
        {
            if (itemsReplaced != null) {
                itemsReplaced(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        /// <summary>
        /// The single-node On* methods after this point also raise the fields named in their
        /// bodies. Keep Notify*, On* and the field in step when editing.
        /// </summary>
        protected virtual void OnItemSetting(TreeNode node)
        {
            if (itemSwapping != null) {
                itemSwapping(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemSet(TreeNode node)
        {
            if (itemSet != null) {
                // This raises itemSet with freshly built args.
                itemSet(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemReplacing(TreeNode node)
        {
            if (itemReplacing != null) {
                // This raises itemReplacing. Only the outgoing node is available to handlers
                // through these args.
                itemReplacing(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemReplaced(TreeNode node)
        {
            if (itemReplaced != null) {
                // This raises itemReplaced with args built from the node.
                itemReplaced(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemsSetting(ICollection nodes)
        {
            if (itemsChanging != null) {
                itemsChanging(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemsSet(ICollection nodes)
        {
            if (itemsChanged != null) {
                itemsChanged(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemsReplacing(ICollection nodes)
        {
            if (itemsMoving != null) {
                itemsMoving(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemsReplaced(ICollection nodes)
        {
            if (itemsMoved != null) {
                itemsMoved(this, NodesEventArgs.CreateWrapped(nodes));
            }
        }

        protected virtual void OnItemClearing(TreeNode node)
        {
            if (itemFlushing != null) {
                itemFlushing(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemCleared(TreeNode node)
        {
            if (itemFlushed != null) {
                itemFlushed(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemFlushing(TreeNode node)
        {
            if (itemClearing != null) {
                itemClearing(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemFlushed(TreeNode node)
        {
            if (itemCleared != null) {
                itemCleared(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }

        protected virtual void OnItemSwapping(TreeNode node)
        {
            if (itemSetting != null) {
                itemSetting(this, App.TreeNodes.NodeEventArgs.CreateFromValue(node));
            }
        }
    }

    /// <summary>
    /// A read-only, live view over the source element's links, built the same way as ItemView. It
    /// reads the element on every call and keeps no copy.
    /// </summary>
    private class PairView : IRecordSet, ICollection, IEnumerable
    {
        internal void NotifyPairClearing(TreeItem item)
        {
            this.OnPairAdding(item);
        }

        internal void NotifyPairAdding(TreeItem item)
        {
            this.OnPairAdded(item);
        }

        internal void NotifyPairAdded(TreeItem item)
        {
            this.OnPairRemoving(item);
        }

        internal void NotifyPairRemoving(TreeItem item)
        {
            this.OnPairRemoved(item);
        }

        /// <summary>
        /// The collection goes to OnPairsAdding unchanged, and only there is it wrapped, and only
        /// when pairsAdding has a handler.
        /// </summary>
        internal void NotifyPairsAdding(ICollection items)
        {
            this.OnPairsAdding(items);
        }

        internal void NotifyPairsAdded(ICollection items)
        {
            // This calls OnPairsAdded with the same collection reference.
            this.OnPairsAdded(items);
        }

        internal void NotifyPairsRemoving(ICollection items)
        {
            // This calls OnPairsRemoving. Like the other bulk notifiers, it does no checks.
            this.OnPairsRemoving(items);
        }

        internal void NotifyPairsRemoved(ICollection items)
        {
            // This calls OnPairsRemoved with the collection it received.
            this.OnPairsRemoved(items);
        }

        internal void NotifyPairRemoved(TreeItem item)
        {
            this.OnPairChanging(item);
        }

        internal void NotifyPairChanged(TreeItem item)
        {
            // This calls OnPairChanged, which raises the pairChanged list.
            this.OnPairChanged(item);
        }

        internal void NotifyPairMoving(TreeItem item)
        {
            // This calls OnPairMoving, which raises the pairMoving list.
            this.OnPairMoving(item);
        }

        internal void NotifyPairMoved(TreeItem item)
        {
            // This calls OnPairMoved, which raises the pairMoved list.
            this.OnPairMoved(item);
        }

        internal void NotifyPairsChanging(ICollection items)
        {
            // This calls OnPairsChanging, and bulk args are built there.
            this.OnPairsChanging(items);
        }

        internal void NotifyPairsChanged(ICollection items)
        {
            // This calls OnPairsChanged with the same collection instance.
            this.OnPairsChanged(items);
        }

        internal void NotifyPairsMoving(ICollection items)
        {
            // This calls OnPairsMoving, which wraps the collection only if a handler exists.
            this.OnPairsMoving(items);
        }

        internal void NotifyPairsMoved(ICollection items)
        {
            // This calls OnPairsMoved.
            this.OnPairsMoved(items);
        }

        internal void NotifyPairSetting(TreeItem item)
        {
            // This calls OnPairSetting, which raises the pairSetting list.
            this.OnPairSetting(item);
        }

        internal void NotifyPairSet(TreeItem item)
        {
            // This calls OnPairSet, which raises the pairSet list.
            this.OnPairSet(item);
        }

        internal void NotifyPairReplacing(TreeItem item)
        {
            // This calls OnPairReplacing, which raises the pairReplacing list.
            this.OnPairReplacing(item);
        }

        internal void NotifyPairReplaced(TreeItem item)
        {
            // This calls OnPairReplaced, which raises the pairReplaced list.
            this.OnPairReplaced(item);
        }

        internal void NotifyPairsSetting(ICollection items)
        {
            // This calls OnPairsSetting with the collection unchanged.
            this.OnPairsSetting(items);
        }

        internal void NotifyPairsSet(ICollection items)
        {
            // This calls OnPairsSet.
            this.OnPairsSet(items);
        }

        internal void NotifyPairsReplacing(ICollection items)
        {
            // This calls OnPairsReplacing.
            this.OnPairsReplacing(items);
        }

        internal void NotifyPairsReplaced(ICollection items)
        {
            // This calls OnPairsReplaced.
            this.OnPairsReplaced(items);
        }

        /// <summary>
        /// This notifier raises the pair-clearing event. It is the target of ForwardPairAdding in
        /// the outer class.
        /// </summary>
        internal void NotifyPairClearingOwner(TreeItem item)
        {
            this.OnPairClearing(item);
        }

        /// <summary>
        /// Set once by the constructor. Every member reaches the links through it.
        /// </summary>
        private WrappedCollection owner;

        public PairView(WrappedCollection collection)
        {
            // The owner is stored without a null check. FindPair, SyncRoot, Count, CopyTo and
            // GetEnumerator all dereference it on use.
            owner = collection;
        }

        /// <summary>
        /// Returns null when no link matches the key. Otherwise it returns the link's handle, not
        /// the TreeItem itself.
        /// </summary>
        public App.TreeNodes.PageNode FindPair(IStorageProvider key)
        {
            // Each call looks the key up afresh in the live links, so nothing is cached between
            // calls. The key is handed to GetEntry as given.
            TreeItem item = owner.Source().GetLinks().GetEntry(key);
            if (item == null) {
                return null;
            }
            // CreateLayout runs once per successful lookup, so two lookups of the same key make
            // two calls. Callers should not rely on getting back the same handle object.
            return item.CreateLayout();
        }

        /// <summary>
        /// This always reports false. Callers needing stable results across calls should lock
        /// SyncRoot.
        /// </summary>
        public bool IsSynchronized {
            get {
                return false;
            }
        }

        /// <summary>
        /// The links collection's own SyncRoot is passed through, so outside locking coordinates
        /// with the real store.
        /// </summary>
        public object SyncRoot {
            get {
                // Locking this object coordinates only with code that locks the same links root.
                return owner.Source().GetLinks().SyncRoot;
            }
        }

        public int Count {
            get {
                // This reads the links live. For example, a Count of 2 read before a third link is
                // added means a later CopyTo writes three slots.
                return owner.Source().GetLinks().Count;
            }
        }

        /// <summary>
        /// Fills slots from index upward with one handle per link. For example, 2 links at index 0
        /// fill slots 0 and 1. Range errors come from Array.SetValue, since no check is made first.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            // The explicit TreeItem type in the foreach casts each element, so an element of
            // another type throws InvalidCastException.
            foreach (TreeItem item in owner.Source().GetLinks()) {
                // Range, rank and element-type errors come from Array.SetValue. Slots written
                // before the failure stay filled.
                array.SetValue(item.CreateLayout(), index++);
            }
        }

        /// <summary>
        /// PairEnumerable wraps the links so enumeration yields the same handle form that CopyTo
        /// and FindPair return.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The enumerator comes from App.TreeNodes.NodeCollection.Wrap over the live links. A
            // new one is built on each call.
            return App.TreeNodes.NodeCollection.Wrap(owner.Source().GetLinks()).GetEnumerator();
        }

        /// <summary>
        /// Link handlers use the same lock-free compare-and-swap subscription as the other views.
        /// Single-link events take SelectionChangedHandler, and bulk ones take DragHandler.
        /// </summary>
        private SelectionChangedHandler pairAdding;

        /// <summary>
        /// Single-link fields hold SelectionChangedHandler delegates. OnPairAdding raises this
        /// field.
        /// </summary>
        public void AddPairAdding(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairAdding;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairAdding, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairAdding(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairAdding;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairAdding, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairAdded raises this field.
        /// </summary>
        private SelectionChangedHandler pairAdded;

        public void AddPairAdded(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairAdded;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairAdded, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairAdded(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairAdded;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairAdded, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairRemoving raises this field.
        /// </summary>
        private SelectionChangedHandler pairRemoving;

        public void AddPairRemoving(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairRemoving;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairRemoving, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairRemoving(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairRemoving;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairRemoving, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairRemoved raises this field.
        /// </summary>
        private SelectionChangedHandler pairRemoved;

        public void AddPairRemoved(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairRemoved;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairRemoved, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairRemoved(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairRemoved;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairRemoved, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// Bulk link fields hold DragHandler delegates, so a single-link handler cannot be stored
        /// here. OnPairsAdding raises this field.
        /// </summary>
        private DragHandler pairsAdding;

        public void AddPairsAdding(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsAdding;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsAdding, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsAdding(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsAdding;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsAdding, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairsAdded raises this field.
        /// </summary>
        private DragHandler pairsAdded;

        public void AddPairsAdded(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsAdded;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsAdded, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsAdded(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsAdded;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsAdded, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairsRemoving raises this field.
        /// </summary>
        private DragHandler pairsRemoving;

        public void AddPairsRemoving(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsRemoving;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsRemoving, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsRemoving(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsRemoving;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsRemoving, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairsRemoved raises this field.
        /// </summary>
        private DragHandler pairsRemoved;

        public void AddPairsRemoved(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsRemoved;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsRemoved, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsRemoved(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsRemoved;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsRemoved, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairChanging raises this field.
        /// </summary>
        private SelectionChangedHandler pairChanging;

        public void AddPairChanging(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairChanging;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairChanging, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairChanging(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairChanging;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairChanging, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairChanged raises this field.
        /// </summary>
        private SelectionChangedHandler pairChanged;

        public void AddPairChanged(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairChanged;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairChanged, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairChanged(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairChanged;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairChanged, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairMoving raises this field.
        /// </summary>
        private SelectionChangedHandler pairMoving;

        public void AddPairMoving(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairMoving;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairMoving, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairMoving(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairMoving;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairMoving, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairMoved raises this field.
        /// </summary>
        private SelectionChangedHandler pairMoved;

        public void AddPairMoved(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairMoved;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairMoved, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairMoved(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairMoved;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairMoved, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairsChanging raises this field.
        /// </summary>
        private DragHandler pairsChanging;

        public void AddPairsChanging(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsChanging;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsChanging, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsChanging(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsChanging;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsChanging, updated, original);
            } while (current != (object)original);
        }

        private DragHandler pairsChanged;

        public void AddPairsChanged(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsChanged;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsChanged, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsChanged(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsChanged;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsChanged, updated, original);
            } while (current != (object)original);
        }

        private DragHandler pairsMoving;

        public void AddPairsMoving(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsMoving;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsMoving, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsMoving(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsMoving;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsMoving, updated, original);
            } while (current != (object)original);
        }

        private DragHandler pairsMoved;

        public void AddPairsMoved(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsMoved;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsMoved, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsMoved(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsMoved;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsMoved, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairSetting raises this field.
        /// </summary>
        private SelectionChangedHandler pairSetting;

        public void AddPairSetting(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairSetting;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairSetting, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairSetting(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairSetting;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairSetting, updated, original);
            } while (current != (object)original);
        }

        private SelectionChangedHandler pairSet;

        public void AddPairSet(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairSet;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairSet, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairSet(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairSet;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairSet, updated, original);
            } while (current != (object)original);
        }

        private SelectionChangedHandler pairReplacing;

        public void AddPairReplacing(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairReplacing;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairReplacing, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairReplacing(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairReplacing;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairReplacing, updated, original);
            } while (current != (object)original);
        }

        private SelectionChangedHandler pairReplaced;

        public void AddPairReplaced(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairReplaced;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairReplaced, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairReplaced(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairReplaced;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairReplaced, updated, original);
            } while (current != (object)original);
        }

        private DragHandler pairsSetting;

        public void AddPairsSetting(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsSetting;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsSetting, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsSetting(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsSetting;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsSetting, updated, original);
            } while (current != (object)original);
        }

        private DragHandler pairsSet;

        public void AddPairsSet(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsSet;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsSet, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsSet(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsSet;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsSet, updated, original);
            } while (current != (object)original);
        }

        private DragHandler pairsReplacing;

        public void AddPairsReplacing(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsReplacing;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsReplacing, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsReplacing(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsReplacing;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsReplacing, updated, original);
            } while (current != (object)original);
        }

        private DragHandler pairsReplaced;

        public void AddPairsReplaced(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsReplaced;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairsReplaced, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairsReplaced(DragHandler handler)
        {
            DragHandler original;
            DragHandler current = pairsReplaced;
            do {
                original = current;
                DragHandler updated = (DragHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairsReplaced, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// OnPairClearing raises this field, and NotifyPairClearingOwner is the only notifier that
        /// calls OnPairClearing.
        /// </summary>
        private SelectionChangedHandler pairClearing;

        public void AddPairClearing(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairClearing;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref pairClearing, updated, original);
            } while (current != (object)original);
        }

        public void RemovePairClearing(SelectionChangedHandler handler)
        {
            SelectionChangedHandler original;
            SelectionChangedHandler current = pairClearing;
            do {
                original = current;
                SelectionChangedHandler updated = (SelectionChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref pairClearing, updated, original);
            } while (current != (object)original);
        }

        /// <summary>
        /// The args are created only when a handler is attached. Each single-link event gets its
        /// own args from PairEventArgsFactory.
        /// </summary>
        protected virtual void OnPairClearing(TreeItem item)
        {
            if (pairClearing != null) {
                pairClearing(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairAdding(TreeItem item)
        {
            if (pairAdding != null) {
                // The sender is the PairView, which handlers know only as the IRecordSet they
                // subscribed through.
                pairAdding(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairAdded(TreeItem item)
        {
            if (pairAdded != null) {
                // Each raise asks PairEventArgsFactory for a new args object, so nothing is shared
                // across raises.
                pairAdded(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairRemoving(TreeItem item)
        {
            if (pairRemoving != null) {
                // The null test means the factory is never called when pairRemoving has no
                // subscribers.
                pairRemoving(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairRemoved(TreeItem item)
        {
            if (pairRemoved != null) {
                // This uses the same pattern for pairRemoved. Handlers run in the order they were
                // added.
                pairRemoved(this, PairEventArgsFactory.Create(item));
            }
        }

        /// <summary>
        /// Bulk link events build a single args object from the whole collection through
        /// PairListEventArgsFactory. All handlers share that object.
        /// </summary>
        protected virtual void OnPairsAdding(ICollection items)
        {
            if (pairsAdding != null) {
                // One args object is built from the whole collection and passed to each
                // pairsAdding handler in turn.
                pairsAdding(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairsAdded(ICollection items)
        {
            if (pairsAdded != null) {
                // An empty collection still produces a raise if pairsAdded has a handler.
                pairsAdded(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairsRemoving(ICollection items)
        {
            if (pairsRemoving != null) {
                // If a handler throws, the later pairsRemoving handlers do not run and the
                // exception propagates up through the Forward* caller.
                pairsRemoving(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairsRemoved(ICollection items)
        {
            if (pairsRemoved != null) {
                // This is the same single-build raise for pairsRemoved.
                pairsRemoved(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairChanging(TreeItem item)
        {
            if (pairChanging != null) {
                // This raises pairChanging with args built from the item.
                pairChanging(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairChanged(TreeItem item)
        {
            if (pairChanged != null) {
                // This raises pairChanged with args built from the item.
                pairChanged(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairMoving(TreeItem item)
        {
            if (pairMoving != null) {
                // This raises pairMoving. Only the item is available to handlers.
                pairMoving(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairMoved(TreeItem item)
        {
            if (pairMoved != null) {
                // This raises pairMoved. Only the item is available to handlers.
                pairMoved(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairsChanging(ICollection items)
        {
            if (pairsChanging != null) {
                // This raises pairsChanging with one shared args object.
                pairsChanging(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairsChanged(ICollection items)
        {
            if (pairsChanged != null) {
                // This raises pairsChanged with one shared args object.
                pairsChanged(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairsMoving(ICollection items)
        {
            if (pairsMoving != null) {
                // This raises pairsMoving, building the args only when handlers exist.
                pairsMoving(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairsMoved(ICollection items)
        {
            if (pairsMoved != null) {
                // This raises pairsMoved.
                pairsMoved(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairSetting(TreeItem item)
        {
            if (pairSetting != null) {
                // This raises pairSetting with a new args object.
                pairSetting(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairSet(TreeItem item)
        {
            if (pairSet != null) {
                // This raises pairSet with a new args object.
                pairSet(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairReplacing(TreeItem item)
        {
            if (pairReplacing != null) {
                // This raises pairReplacing with args built from the outgoing item.
                pairReplacing(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairReplaced(TreeItem item)
        {
            if (pairReplaced != null) {
                // This raises pairReplaced.
                pairReplaced(this, PairEventArgsFactory.Create(item));
            }
        }

        protected virtual void OnPairsSetting(ICollection items)
        {
            if (pairsSetting != null) {
                // This raises pairsSetting with args from PairListEventArgsFactory.
                pairsSetting(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairsSet(ICollection items)
        {
            if (pairsSet != null) {
                // This raises pairsSet.
                pairsSet(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairsReplacing(ICollection items)
        {
            if (pairsReplacing != null) {
                // This raises pairsReplacing.
                pairsReplacing(this, PairListEventArgsFactory.Create(items));
            }
        }

        protected virtual void OnPairsReplaced(ICollection items)
        {
            if (pairsReplaced != null) {
                // This raises pairsReplaced, the last bulk link event in the view.
                pairsReplaced(this, PairListEventArgsFactory.Create(items));
            }
        }
    }
}
