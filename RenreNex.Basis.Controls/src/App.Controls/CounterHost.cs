using System.Collections;
namespace App.Controls;
/// <summary>Keeps the entries of a node in step with the items of its source.</summary>
public class CounterHost : ScopeNode
{
    public CounterHost(App.Contexts.TrackedCollectionBase owner, global::Nodes.INodeSource source) : base(owner, source)
    {
        // A new host always starts expanded.
        this.SetExpanded(true);
    }
    protected override App.TreeNodes.TreeNode CreateEntry(global::Core.IStorageProvider item)
    {
        return new IndexedCounterHost(this, item);
    }
    protected override void OnPrepare()
    {
        base.OnPrepare();
        // INodeCollection is tested first, so an owner that also listens to storage gets only the
        // node-collection handlers.
        if (this.key.GetOwner() is global::Nodes.INodeCollection)
        {
            global::Nodes.INodeCollection nodes = (global::Nodes.INodeCollection)this.key.GetOwner();
            nodes.AddAttached(new global::Core.ItemChangedHandler(this.HandleNodeAttached));
            nodes.AddDetached(new global::Core.ItemChangedHandler(this.HandleNodeDetached));
            nodes.AddRemoved(new global::Core.StorageEventHandler(this.HandleNodeChanged));
        }
        else if (this.key.GetOwner() is global::Nodes.IStorageListener)
        {
            global::Nodes.IStorageListener listener = (global::Nodes.IStorageListener)this.key.GetOwner();
            listener.AddItemAdded(new global::Core.ItemAddedHandler(this.HandleItemAdded));
            listener.AddItemRemoved(new global::Core.ItemAddedHandler(this.HandleItemRemoved));
            listener.AddPurged(new global::Core.ValueHandler(this.HandleNodeRenamed));
            listener.AddRecordRemoved(new global::Core.RecordRemovedHandler(this.HandleItemsAdded));
            listener.AddRecordCleared(new global::Core.RecordRemovedHandler(this.HandleItemsRemoved));
        }
        // Items already present before subscribing are attached here, because no event will report
        // them.
        if (this.key.GetOwner().Count > 0)
        {
            this.AttachItems(this.key.GetOwner());
        }
    }
    /// <summary>
    /// Teardown mirrors OnPrepare: handlers come off, then existing items are detached, and the
    /// base runs last.
    /// </summary>
    protected override void OnCommit()
    {
        if (this.key.GetOwner() is global::Nodes.INodeCollection)
        {
            global::Nodes.INodeCollection nodes = (global::Nodes.INodeCollection)this.key.GetOwner();
            // Removal works with fresh delegates because delegates match by target and method.
            nodes.RemoveAttached(new global::Core.ItemChangedHandler(this.HandleNodeAttached));
            nodes.RemoveDetached(new global::Core.ItemChangedHandler(this.HandleNodeDetached));
            nodes.RemoveRemoved(new global::Core.StorageEventHandler(this.HandleNodeChanged));
        }
        else if (this.key.GetOwner() is global::Nodes.IStorageListener)
        {
            global::Nodes.IStorageListener listener = (global::Nodes.IStorageListener)this.key.GetOwner();
            listener.RemoveItemAdded(new global::Core.ItemAddedHandler(this.HandleItemAdded));
            listener.RemoveItemRemoved(new global::Core.ItemAddedHandler(this.HandleItemRemoved));
            listener.RemovePurged(new global::Core.ValueHandler(this.HandleNodeRenamed));
            listener.RemoveRecordRemoved(new global::Core.RecordRemovedHandler(this.HandleItemsAdded));
            listener.RemoveRecordCleared(new global::Core.RecordRemovedHandler(this.HandleItemsRemoved));
        }
        if (this.key.GetOwner().Count > 0)
        {
            this.DetachItems(this.key.GetOwner());
        }
        base.OnCommit();
    }
    private void HandleNodeAttached(object sender, global::Nodes.IndexedItem e)
    {
        // The cast throws InvalidCastException if the event args are not NodeEventArgs. The same
        // holds for the other casting handlers.
        this.AttachItem(((global::Core.NodeEventArgs)e).Node());
    }
    private void HandleNodeDetached(object sender, global::Nodes.IndexedItem e)
    {
        this.DetachItem(((global::Core.NodeEventArgs)e).Node());
    }
    private void HandleNodeChanged(object sender, global::Wrappers.PairedLayout e)
    {
        this.RefreshItem(((global::Core.NodeEventArgs)e).Node());
    }
    private void HandleItemAdded(object sender, global::Core.NodeEventArgs e)
    {
        this.AttachItem(e.Node());
    }
    private void HandleItemRemoved(object sender, global::Core.NodeEventArgs e)
    {
        this.DetachItem(e.Node());
    }
    private void HandleNodeRenamed(object sender, global::Nodes.NameChangedArgs e)
    {
        this.RefreshItem(((global::Core.NodeEventArgs)e).Node());
    }
    private void HandleItemsAdded(object sender, global::Core.CollectionEventArgs e)
    {
        this.AttachItems(e.Items);
    }
    private void HandleItemsRemoved(object sender, global::Core.CollectionEventArgs e)
    {
        this.DetachItems(e.Items);
    }
    private void RefreshItem(global::Core.IStorageProvider item)
    {
        // Refresh and detach use the cached pair, and only attach resolves a new one. Either side
        // of a pair may be null and is handled on its own.
        App.TreeNodes.SlotPair pair = this.ResolveCachedReference(item);
        if (pair.Left() != null)
        {
            this.dataSource.NotifyElementUpdated(pair.Left());
        }
        if (pair.Right() != null)
        {
            this.NotifyEntryUpdated(pair.Right());
        }
    }
    private void AttachItem(global::Core.IStorageProvider item)
    {
        App.TreeNodes.SlotPair pair = this.ResolveReference(item);
        if (pair.Left() != null)
        {
            // On attach, the left entry is removed from the data source while the right one
            // becomes this node's entry.
            this.dataSource.RemoveEntryInternal(pair.Left());
        }
        if (pair.Right() != null)
        {
            this.InsertEntryCore(pair.Right());
        }
    }
    private void AttachItems(System.Collections.ICollection items)
    {
        // The data source stays suspended for the whole batch and resumes once, after both halves.
        this.dataSource.Suspend();
        App.TreeNodes.CollectionPair pair = this.ResolveEntries(items);
        if (pair.First() != null)
        {
            this.dataSource.RemoveEntriesInternal(pair.First());
        }
        if (pair.Second() != null)
        {
            this.InsertEntriesCore(pair.Second());
        }
        this.dataSource.Resume();
    }
    private void DetachItem(global::Core.IStorageProvider item)
    {
        App.TreeNodes.SlotPair pair = this.ResolveCachedReference(item);
        if (pair.Left() != null)
        {
            // On detach, the left entry is detached from the data source, not removed from it as
            // attach does.
            this.dataSource.DetachEntryInternal(pair.Left());
        }
        if (pair.Right() != null)
        {
            this.DetachEntryCore(pair.Right());
        }
    }
    private void DetachItems(System.Collections.ICollection items)
    {
        this.dataSource.Suspend();
        App.TreeNodes.CollectionPair pair = this.ResolveCachedEntries(items);
        if (pair.First() != null)
        {
            this.dataSource.DetachEntriesInternal(pair.First());
        }
        if (pair.Second() != null)
        {
            this.DetachEntriesCore(pair.Second());
        }
        this.dataSource.Resume();
    }
}
