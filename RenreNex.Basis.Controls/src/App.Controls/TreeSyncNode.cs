#define TRACE
using System.Collections;
namespace App.Controls;
/// <summary>Keeps the elements of a node in step with the items of its storage.</summary>
public partial class TreeSyncNode : ValueNode
{
    /// <summary>
    /// Number of removals opened by BeginRemoval and not yet closed by EndRemoval. The root is told
    /// to refresh only when this returns to zero, so nested removals refresh it once, after the
    /// outermost one ends.
    /// </summary>
    private int pendingRemovals;

    public TreeSyncNode(App.Contexts.TrackedCollectionBase owner, global::Nodes.IStorageRecord record) : base(owner, record)
    {
    }
    protected override App.Events.ModelElement FindItem(global::Nodes.INodeSource source)
    {
        // The entry must exist for this source. Trace.Assert is compiled in only because TRACE is
        // defined at the top of this file. The cast throws if the entry is not a CounterHost.
        App.Events.ModelElement parent = this.collection.GetEntryIndex.GetItem(source);
        System.Diagnostics.Trace.Assert(parent != null, "parent != null");
        return new ParentNode(this, (CounterHost)parent);
    }
    protected override void OnInitialize()
    {
        base.OnInitialize();
        // Every kind of change arrives as a pair: a before event that opens an update or removal
        // and an after event that closes it. Both halves must be wired for each kind, or the
        // suspend and removal counts never balance.
        global::Core.Partition partition = this.record.Descriptor();
        partition.ChildInserted += (new global::Core.ItemAddedHandler(this.HandleAdding));
        partition.ChildInsertedDone += (new global::Core.ItemAddedHandler(this.HandleAdded));
        partition.ChildCleared += (new global::Core.ItemAddedHandler(this.HandleRemoving));
        partition.ChildClearedDone += (new global::Core.ItemAddedHandler(this.HandleRemoved));
        partition.ItemInserted += (new global::Core.CopyHandler(this.HandleAdding));
        partition.ItemInsertedDone += (new global::Core.CopyHandler(this.HandleAdded));
        partition.ItemCleared += (new global::Core.CopyHandler(this.HandleRemoving));
        partition.ItemClearedDone += (new global::Core.CopyHandler(this.HandleRemoved));
        partition.StateInserted += (new global::Core.StateChangedHandler(this.HandleAdding));
        partition.StateInsertedDone += (new global::Core.StateChangedHandler(this.HandleAdded));
        partition.StateCleared += (new global::Core.StateChangedHandler(this.HandleRemoving));
        partition.StateClearedDone += (new global::Core.StateChangedHandler(this.HandleRemoved));
        partition.Join(new TreeSyncNode.AttachHandler(this));
        partition.Leave(new TreeSyncNode.DetachHandler(this));
    }
    protected override void OnFinalize()
    {
        base.OnFinalize();
        global::Core.Partition partition = this.record.Descriptor();
        // Each line here must match one in OnInitialize. Fresh delegates still remove the earlier
        // ones, because C# delegates compare equal by target and method.
        partition.ChildInserted -= (new global::Core.ItemAddedHandler(this.HandleAdding));
        partition.ChildInsertedDone -= (new global::Core.ItemAddedHandler(this.HandleAdded));
        partition.ChildCleared -= (new global::Core.ItemAddedHandler(this.HandleRemoving));
        partition.ChildClearedDone -= (new global::Core.ItemAddedHandler(this.HandleRemoved));
        partition.ItemInserted -= (new global::Core.CopyHandler(this.HandleAdding));
        partition.ItemInsertedDone -= (new global::Core.CopyHandler(this.HandleAdded));
        partition.ItemCleared -= (new global::Core.CopyHandler(this.HandleRemoving));
        partition.ItemClearedDone -= (new global::Core.CopyHandler(this.HandleRemoved));
        partition.StateInserted -= (new global::Core.StateChangedHandler(this.HandleAdding));
        partition.StateInsertedDone -= (new global::Core.StateChangedHandler(this.HandleAdded));
        partition.StateCleared -= (new global::Core.StateChangedHandler(this.HandleRemoving));
        partition.StateClearedDone -= (new global::Core.StateChangedHandler(this.HandleRemoved));
        partition.Join(new TreeSyncNode.ActivateHandler(this));
        partition.Leave(new TreeSyncNode.DeactivateHandler(this));
    }
    /// <summary>
    /// Each step has three overloads: a bare item, an item with its owning source, and a collection
    /// of items with their source.
    /// </summary>
    private void HandleAdding(object sender, global::Core.NodeEventArgs e)
    {
        this.BeginAdd(e.Node());
    }
    private void HandleAdded(object sender, global::Core.NodeEventArgs e)
    {
        this.EndAdd(e.Node());
    }
    private void HandleAdding(object sender, global::Nodes.OwnedItemEventArgs e)
    {
        // The cast selects NodeEventArgs.Node(), which is passed on as the item. The derived
        // Node() is passed as the owning source.
        this.BeginAdd(((global::Core.NodeEventArgs)e).Node(), e.Node());
    }
    private void HandleAdded(object sender, global::Nodes.OwnedItemEventArgs e)
    {
        this.EndAdd(((global::Core.NodeEventArgs)e).Node(), e.Node());
    }
    private void HandleAdding(object sender, global::Nodes.OwnedItemsEventArgs e)
    {
        this.BeginAdd(((global::Core.CollectionEventArgs)e).Items, e.Items());
    }
    private void HandleAdded(object sender, global::Nodes.OwnedItemsEventArgs e)
    {
        this.EndAdd(((global::Core.CollectionEventArgs)e).Items, e.Items());
    }
    private void HandleRemoving(object sender, global::Core.NodeEventArgs e)
    {
        this.BeginRemove(e.Node());
    }
    private void HandleRemoved(object sender, global::Core.NodeEventArgs e)
    {
        this.EndRemove(e.Node());
    }
    private void HandleRemoving(object sender, global::Nodes.OwnedItemEventArgs e)
    {
        this.BeginRemove(((global::Core.NodeEventArgs)e).Node(), e.Node());
    }
    private void HandleRemoved(object sender, global::Nodes.OwnedItemEventArgs e)
    {
        this.EndRemove(((global::Core.NodeEventArgs)e).Node(), e.Node());
    }
    private void HandleRemoving(object sender, global::Nodes.OwnedItemsEventArgs e)
    {
        this.BeginRemove(((global::Core.CollectionEventArgs)e).Items, e.Items());
    }
    private void HandleRemoved(object sender, global::Nodes.OwnedItemsEventArgs e)
    {
        this.EndRemove(((global::Core.CollectionEventArgs)e).Items, e.Items());
    }
    private void BeginUpdate()
    {
        this.collection.Suspend();
    }
    private void EndUpdate()
    {
        this.collection.Resume();
    }
    /// <summary>
    /// The count goes up before the collection is suspended. EndRemoval resumes before counting
    /// down, so the refresh at zero runs on a resumed collection.
    /// </summary>
    private void BeginRemoval()
    {
        this.IncrementRemovals();
        this.collection.Suspend();
    }
    private void EndRemoval()
    {
        this.collection.Resume();
        this.DecrementRemovals();
    }
    private void IncrementRemovals()
    {
        this.pendingRemovals = this.pendingRemovals + 1;
    }
    private void DecrementRemovals()
    {
        // Begin and end calls must pair up. An unmatched end leaves the count below zero, and
        // after that no decrement reaches zero, so the refresh never fires.
        int remaining = this.pendingRemovals - 1;
        this.pendingRemovals = remaining;
        if (remaining == 0)
        {
            this.collection.Root().NotifyRefreshed();
        }
    }
    /// <summary>
    /// Only the begin step creates the entry. The end step just loads it by key, so it relies on
    /// the begin for the same item having run first.
    /// </summary>
    private void BeginAdd(global::Core.IStorageProvider item)
    {
        this.BeginUpdate();
        this.AttachElement(this.EnsureEntry((global::Nodes.INodeSource)item));
    }
    private void EndAdd(global::Core.IStorageProvider item)
    {
        this.CompleteAttachElement(this.LoadEntryByKey((global::Nodes.INodeSource)item));
        this.EndUpdate();
    }
    private void BeginRemove(global::Core.IStorageProvider item)
    {
        this.BeginRemoval();
        this.DetachElement(this.LoadEntryByKey((global::Nodes.INodeSource)item));
    }
    private void EndRemove(global::Core.IStorageProvider item)
    {
        this.CompleteDetachElement(this.LoadEntryByKey((global::Nodes.INodeSource)item));
        this.EndRemoval();
    }
    /// <summary>
    /// The link may yield an element, a node, or both, and each side is attached only if present.
    /// This is the only place a link is created. The end and remove steps read it from the cache.
    /// </summary>
    private void BeginAdd(global::Core.IStorageProvider item, global::Nodes.INodeSource source)
    {
        this.BeginUpdate();
        App.Events.ModelElement element = this.LoadEntryByKey(source);
        App.TreeNodes.SlotPair pair = element.ResolveOrCreateLink(item);
        if (pair.Left() != null)
        {
            this.AttachElement(pair.Left());
        }
        if (pair.Right() != null)
        {
            this.AttachNode(pair.Right(), element);
        }
    }
    /// <summary>
    /// The cached link must be the same pair that BeginAdd resolved, so the completion steps reach
    /// the same element and node.
    /// </summary>
    private void EndAdd(global::Core.IStorageProvider item, global::Nodes.INodeSource source)
    {
        App.Events.ModelElement element = this.LoadEntryByKey(source);
        App.TreeNodes.SlotPair pair = element.ResolveCachedLink(item);
        if (pair.Left() != null)
        {
            this.CompleteAttachElement(pair.Left());
        }
        if (pair.Right() != null)
        {
            this.CompleteAttachNode(pair.Right(), element);
        }
        this.EndUpdate();
    }
    /// <summary>
    /// Removal never creates a link. It works only on a pair cached by an earlier add.
    /// </summary>
    private void BeginRemove(global::Core.IStorageProvider item, global::Nodes.INodeSource source)
    {
        this.BeginRemoval();
        App.Events.ModelElement element = this.LoadEntryByKey(source);
        App.TreeNodes.SlotPair pair = element.ResolveCachedLink(item);
        if (pair.Left() != null)
        {
            this.DetachElement(pair.Left());
        }
        if (pair.Right() != null)
        {
            this.DetachNode(pair.Right(), element);
        }
    }
    private void EndRemove(global::Core.IStorageProvider item, global::Nodes.INodeSource source)
    {
        App.Events.ModelElement element = this.LoadEntryByKey(source);
        App.TreeNodes.SlotPair pair = element.ResolveCachedLink(item);
        if (pair.Left() != null)
        {
            this.CompleteDetachElement(pair.Left());
        }
        if (pair.Right() != null)
        {
            this.CompleteDetachNode(pair.Right(), element);
        }
        this.EndRemoval();
    }
    /// <summary>
    /// The items are split into elements (First) and nodes (Second); a null side is skipped. Later
    /// steps use the cached split of the same items.
    /// </summary>
    private void BeginAdd(System.Collections.ICollection items, global::Nodes.INodeSource source)
    {
        this.BeginUpdate();
        App.Events.ModelElement element = this.LoadEntryByKey(source);
        App.TreeNodes.CollectionPair pair = element.SplitAllEntries(items);
        if (pair.First() != null)
        {
            this.AttachElements(pair.First());
        }
        if (pair.Second() != null)
        {
            this.AttachNodes(pair.Second(), element);
        }
    }
    private void EndAdd(System.Collections.ICollection items, global::Nodes.INodeSource source)
    {
        App.Events.ModelElement element = this.LoadEntryByKey(source);
        App.TreeNodes.CollectionPair pair = element.SplitCachedEntries(items);
        if (pair.First() != null)
        {
            this.CompleteAttachElements(pair.First());
        }
        if (pair.Second() != null)
        {
            this.CompleteAttachNodes(pair.Second(), element);
        }
        this.EndUpdate();
    }
    private void BeginRemove(System.Collections.ICollection items, global::Nodes.INodeSource source)
    {
        this.BeginRemoval();
        App.Events.ModelElement element = this.LoadEntryByKey(source);
        App.TreeNodes.CollectionPair pair = element.SplitCachedEntries(items);
        if (pair.First() != null)
        {
            this.DetachElements(pair.First());
        }
        if (pair.Second() != null)
        {
            this.DetachNodes(pair.Second(), element);
        }
    }
    private void EndRemove(System.Collections.ICollection items, global::Nodes.INodeSource source)
    {
        App.Events.ModelElement element = this.LoadEntryByKey(source);
        App.TreeNodes.CollectionPair pair = element.SplitCachedEntries(items);
        if (pair.First() != null)
        {
            this.CompleteDetachElements(pair.First());
        }
        if (pair.Second() != null)
        {
            this.CompleteDetachNodes(pair.Second(), element);
        }
        this.EndRemoval();
    }
    /// <summary>
    /// The attach order is: listeners are told the element is updating, then the rollback runs,
    /// then the element is expanded. CompleteDetachElement undoes these steps in reverse.
    /// </summary>
    private void AttachElement(App.Events.ModelElement element)
    {
        this.OnElementUpdating(element);
        element.InvokeRollback();
        element.SetExpanded(true);
    }
    private void CompleteAttachElement(App.Events.ModelElement element)
    {
        element.InvokeUpdated();
        this.OnElementUpdated(element);
    }
    private void DetachElement(App.Events.ModelElement element)
    {
        this.OnElementReplacing(element);
        element.InvokeFinish();
    }
    private void CompleteDetachElement(App.Events.ModelElement element)
    {
        element.SetExpanded(false);
        element.InvokeUpdatedCore();
        this.OnElementReplaced(element);
        // The entry is released last, after listeners have seen the element as replaced.
        base.ReleaseEntry(element);
    }
    /// <summary>
    /// Each step runs over every element before the next step starts, so all elements are rolled
    /// back before any is expanded.
    /// </summary>
    private void AttachElements(System.Collections.ICollection elements)
    {
        this.OnElementsUpdating(elements);
        foreach (object element in elements)
        {
            ((App.Events.ModelElement)element).InvokeRollback();
        }
        foreach (object element in elements)
        {
            ((App.Events.ModelElement)element).SetExpanded(true);
        }
    }
    private void CompleteAttachElements(System.Collections.ICollection elements)
    {
        foreach (object element in elements)
        {
            ((App.Events.ModelElement)element).InvokeUpdated();
        }
        this.OnElementsUpdated(elements);
    }
    private void DetachElements(System.Collections.ICollection elements)
    {
        this.OnElementsReplacing(elements);
        foreach (object element in elements)
        {
            ((App.Events.ModelElement)element).InvokeFinish();
        }
    }
    /// <summary>
    /// The same order as the single form: collapse, then updated core, then notify replaced, then
    /// release.
    /// </summary>
    private void CompleteDetachElements(System.Collections.ICollection elements)
    {
        foreach (object element in elements)
        {
            ((App.Events.ModelElement)element).SetExpanded(false);
        }
        foreach (object element in elements)
        {
            ((App.Events.ModelElement)element).InvokeUpdatedCore();
        }
        this.OnElementsReplaced(elements);
        this.ReleaseEntries(elements);
    }
    /// <summary>
    /// The element hears of the commit before the node starts attaching. The completion reverses
    /// this: the node activates before the element flushes.
    /// </summary>
    private void AttachNode(App.TreeNodes.TreeNode node, App.Events.ModelElement element)
    {
        element.NotifyEntryCommitted(node);
        node.NotifyAttaching();
        node.SetEnabled(true);
    }
    private void CompleteAttachNode(App.TreeNodes.TreeNode node, App.Events.ModelElement element)
    {
        node.NotifyActivated();
        element.NotifyEntryFlushing(node);
    }
    private void DetachNode(App.TreeNodes.TreeNode node, App.Events.ModelElement element)
    {
        element.NotifyEntryFlushed(node);
        node.NotifyDetaching();
    }
    /// <summary>
    /// The node is disabled and reset before the element finishes with it and deactivates the
    /// entry.
    /// </summary>
    private void CompleteDetachNode(App.TreeNodes.TreeNode node, App.Events.ModelElement element)
    {
        node.SetEnabled(false);
        node.NotifyActivatedReset();
        element.NotifyEntryFinishing(node);
        element.DeactivateEntry(node);
    }
    /// <summary>
    /// The element is told once for the whole batch, before any node begins attaching.
    /// </summary>
    private void AttachNodes(System.Collections.ICollection nodes, App.Events.ModelElement element)
    {
        element.NotifyEntriesUpdating(nodes);
        foreach (object node in nodes)
        {
            ((App.TreeNodes.TreeNode)node).NotifyAttaching();
        }
        foreach (object node in nodes)
        {
            ((App.TreeNodes.TreeNode)node).SetEnabled(true);
        }
    }
    private void CompleteAttachNodes(System.Collections.ICollection nodes, App.Events.ModelElement element)
    {
        foreach (object node in nodes)
        {
            ((App.TreeNodes.TreeNode)node).NotifyActivated();
        }
        element.NotifyEntriesUpdated(nodes);
    }
    private void DetachNodes(System.Collections.ICollection nodes, App.Events.ModelElement element)
    {
        element.NotifyEntriesReplacing(nodes);
        foreach (object node in nodes)
        {
            ((App.TreeNodes.TreeNode)node).NotifyDetaching();
        }
    }
    /// <summary>
    /// All nodes are disabled before any is reset, and the element relinks and deactivates them
    /// only afterwards.
    /// </summary>
    private void CompleteDetachNodes(System.Collections.ICollection nodes, App.Events.ModelElement element)
    {
        foreach (object node in nodes)
        {
            ((App.TreeNodes.TreeNode)node).SetEnabled(false);
        }
        foreach (object node in nodes)
        {
            ((App.TreeNodes.TreeNode)node).NotifyActivatedReset();
        }
        element.NotifyEntriesRelinking(nodes);
        element.DeactivateEntries(nodes);
    }
    private partial class AttachHandler : global::Core.IStorageBinder
    {
        /// <summary>
        /// Binder that forwards each of the three event shapes to the matching BeginAdd overload of
        /// its owner.
        /// </summary>
        private TreeSyncNode owner;

        public AttachHandler(TreeSyncNode owner)
        {
            this.owner = owner;
        }
        public void HandleAttach(object sender, global::Core.NodeEventArgs e)
        {
            this.owner.BeginAdd(e.Node());
        }
        public void HandleAttachParent(object sender, global::Nodes.OwnedItemEventArgs e)
        {
            this.owner.BeginAdd(((global::Core.NodeEventArgs)e).Node(), e.Node());
        }
        public void HandleAttachList(object sender, global::Nodes.OwnedItemsEventArgs e)
        {
            this.owner.BeginAdd(((global::Core.CollectionEventArgs)e).Items, e.Items());
        }
    }
    private partial class DetachHandler : global::Core.IStorageBinder
    {
        /// <summary>
        /// Binder that forwards each event shape to the matching EndAdd overload.
        /// </summary>
        private TreeSyncNode owner;

        public DetachHandler(TreeSyncNode owner)
        {
            this.owner = owner;
        }
        public void HandleAttach(object sender, global::Core.NodeEventArgs e)
        {
            this.owner.EndAdd(e.Node());
        }
        public void HandleAttachParent(object sender, global::Nodes.OwnedItemEventArgs e)
        {
            this.owner.EndAdd(((global::Core.NodeEventArgs)e).Node(), e.Node());
        }
        public void HandleAttachList(object sender, global::Nodes.OwnedItemsEventArgs e)
        {
            this.owner.EndAdd(((global::Core.CollectionEventArgs)e).Items, e.Items());
        }
    }
    private partial class ActivateHandler : global::Core.IStorageBinder
    {
        /// <summary>
        /// Binder that forwards each event shape to the matching BeginRemove overload.
        /// </summary>
        private TreeSyncNode owner;

        public ActivateHandler(TreeSyncNode owner)
        {
            this.owner = owner;
        }
        public void HandleAttach(object sender, global::Core.NodeEventArgs e)
        {
            this.owner.BeginRemove(e.Node());
        }
        public void HandleAttachParent(object sender, global::Nodes.OwnedItemEventArgs e)
        {
            this.owner.BeginRemove(((global::Core.NodeEventArgs)e).Node(), e.Node());
        }
        public void HandleAttachList(object sender, global::Nodes.OwnedItemsEventArgs e)
        {
            this.owner.BeginRemove(((global::Core.CollectionEventArgs)e).Items, e.Items());
        }
    }
    private partial class DeactivateHandler : global::Core.IStorageBinder
    {
        /// <summary>
        /// Binder that forwards each event shape to the matching EndRemove overload.
        /// </summary>
        private TreeSyncNode owner;

        public DeactivateHandler(TreeSyncNode owner)
        {
            this.owner = owner;
        }
        public void HandleAttach(object sender, global::Core.NodeEventArgs e)
        {
            this.owner.EndRemove(e.Node());
        }
        public void HandleAttachParent(object sender, global::Nodes.OwnedItemEventArgs e)
        {
            this.owner.EndRemove(((global::Core.NodeEventArgs)e).Node(), e.Node());
        }
        public void HandleAttachList(object sender, global::Nodes.OwnedItemsEventArgs e)
        {
            this.owner.EndRemove(((global::Core.CollectionEventArgs)e).Items, e.Items());
        }
    }
}
