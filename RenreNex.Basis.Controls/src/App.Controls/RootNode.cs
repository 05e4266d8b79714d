/*
 * Keeps a root node in step with an owner binding source and its record collection. OnInitialize
 * removes the owner's entry, subscribes to the record events and hooks the owner's committed
 * event, and OnFinalize undoes the same steps in reverse order before calling the base. Which
 * record events are hooked depends on the collection's interface. Each single-record event becomes
 * an activate, deactivate or pin call on one item, and each batch event goes through the entry
 * helpers.
 */
namespace App.Controls;
/// <summary>
/// Represents the root node that follows the items of its owner.
/// </summary>
public class RootNode : ControlNode
{
    public RootNode(global::Wrappers.IBindingSource source) : base(source)
    {
    }
    protected override App.Events.ModelElement FindItem(global::Nodes.INodeSource source)
    {
        // Each call builds a new CounterHost for the source, so two calls with the same source
        // give two different objects.
        return new CounterHost(this, source);
    }
    protected override global::App.Contexts.StorageItem ResolveItem(global::Nodes.IStorageRecord record)
    {
        // Each record gets a new TreeSyncNode, which the attach and add handlers then activate.
        return new TreeSyncNode(this, record);
    }
    protected override void OnInitialize()
    {
        base.OnInitialize();
        this.RemoveOwnerEntry();
        this.SubscribeItems();
        // The committed handler is hooked only after the items are subscribed, so a commit
        // arriving at that point finds the record handlers already in place.
        owner.AddCommitted(new global::Core.ValueHandler(this.HandleOwnerCommitted));
    }
    protected override void OnFinalize()
    {
        // Steps run in the reverse order of OnInitialize, and the base runs last, so the owner
        // state torn down here is still there while it is used.
        owner.RemoveCommitted(new global::Core.ValueHandler(this.HandleOwnerCommitted));
        this.UnsubscribeItems();
        this.DetachOwnerEntry();
        base.OnFinalize();
    }
    private void HandleOwnerCommitted(object sender, global::Nodes.NameChangedArgs e)
    {
        // A commit on the owner refreshes only the owner's own indexed item, not the items for its
        // records.
        this.GetEntryIndex.GetItem(this.owner).InvokeUpdated();
    }
    private void RemoveOwnerEntry()
    {
        this.RemoveEntry(this.FindItem(owner));
    }
    private void DetachOwnerEntry()
    {
        this.DetachEntry(this.GetEntryIndex.GetItem(this.owner));
    }
    private void SubscribeItems()
    {
        // The node-collection check comes first, so a collection that implements both interfaces
        // gets only the three node-collection handlers.
        if (this.owner.GetRecords() is global::Nodes.INodeCollection)
        {
            global::Nodes.INodeCollection nodes = (global::Nodes.INodeCollection)this.owner.GetRecords();
            nodes.AddAttached(new global::Core.ItemChangedHandler(this.HandleItemAttached));
            nodes.AddDetached(new global::Core.ItemChangedHandler(this.HandleItemDetached));
            nodes.AddRemoved(new global::Core.StorageEventHandler(this.HandleItemChanged));
        }
        else if (this.owner.GetRecords() is global::Nodes.IStorageListener)
        {
            global::Nodes.IStorageListener listener = (global::Nodes.IStorageListener)this.owner.GetRecords();
            listener.AddItemAdded(new global::Core.ItemAddedHandler(this.HandleItemAdded));
            listener.AddItemRemoved(new global::Core.ItemAddedHandler(this.HandleItemRemoved));
            listener.AddPurged(new global::Core.ValueHandler(this.HandleItemRenamed));
            // The record-removed event feeds HandleItemsAdded and the record-cleared event feeds
            // HandleItemsRemoved, which match the batch paths used at subscribe and unsubscribe.
            listener.AddRecordRemoved(new global::Core.RecordRemovedHandler(this.HandleItemsAdded));
            listener.AddRecordCleared(new global::Core.RecordRemovedHandler(this.HandleItemsRemoved));
        }
        // Records already present when subscribing take the same path as a batch from
        // HandleItemsAdded. This also runs when the collection matches neither interface and no
        // handlers were hooked.
        if (this.owner.GetRecords().Count > 0)
        {
            this.ReleaseEntries(this.RemoveEntries(this.owner.GetRecords()));
        }
    }
    private void UnsubscribeItems()
    {
        if (this.owner.GetRecords() is global::Nodes.INodeCollection)
        {
            global::Nodes.INodeCollection nodes = (global::Nodes.INodeCollection)this.owner.GetRecords();
            nodes.RemoveAttached(new global::Core.ItemChangedHandler(this.HandleItemAttached));
            nodes.RemoveDetached(new global::Core.ItemChangedHandler(this.HandleItemDetached));
            nodes.RemoveRemoved(new global::Core.StorageEventHandler(this.HandleItemChanged));
        }
        else if (this.owner.GetRecords() is global::Nodes.IStorageListener)
        {
            global::Nodes.IStorageListener listener = (global::Nodes.IStorageListener)this.owner.GetRecords();
            listener.RemoveItemAdded(new global::Core.ItemAddedHandler(this.HandleItemAdded));
            listener.RemoveItemRemoved(new global::Core.ItemAddedHandler(this.HandleItemRemoved));
            listener.RemovePurged(new global::Core.ValueHandler(this.HandleItemRenamed));
            listener.RemoveRecordRemoved(new global::Core.RecordRemovedHandler(this.HandleItemsAdded));
            listener.RemoveRecordCleared(new global::Core.RecordRemovedHandler(this.HandleItemsRemoved));
        }
        // Mirrors the subscribe step: remaining records take the same detach path as
        // HandleItemsRemoved.
        if (this.owner.GetRecords().Count > 0)
        {
            this.DeactivateItems(this.DetachEntries(this.owner.GetRecords()));
        }
    }
    private void HandleItemAttached(object sender, global::Nodes.IndexedItem e)
    {
        this.ActivateItem(this.ResolveItem((global::Nodes.IStorageRecord)((global::Core.NodeEventArgs)e).Node()));
    }
    private void HandleItemDetached(object sender, global::Nodes.IndexedItem e)
    {
        this.DeactivateItem(this.FindItem((global::Nodes.IStorageRecord)((global::Core.NodeEventArgs)e).Node()));
    }
    private void HandleItemChanged(object sender, global::Wrappers.PairedLayout e)
    {
        // A change here and a rename in HandleItemRenamed both lead to the same pin call for the
        // record's item.
        this.OnItemPinned(this.FindItem((global::Nodes.IStorageRecord)((global::Core.NodeEventArgs)e).Node()));
    }
    private void HandleItemAdded(object sender, global::Core.NodeEventArgs e)
    {
        this.ActivateItem(this.ResolveItem((global::Nodes.IStorageRecord)e.Node()));
    }
    private void HandleItemRemoved(object sender, global::Core.NodeEventArgs e)
    {
        this.DeactivateItem(this.FindItem((global::Nodes.IStorageRecord)e.Node()));
    }
    private void HandleItemRenamed(object sender, global::Nodes.NameChangedArgs e)
    {
        this.OnItemPinned(this.FindItem((global::Nodes.IStorageRecord)((global::Core.NodeEventArgs)e).Node()));
    }
    private void HandleItemsAdded(object sender, global::Core.CollectionEventArgs e)
    {
        this.ReleaseEntries(this.RemoveEntries(e.Items));
    }
    private void HandleItemsRemoved(object sender, global::Core.CollectionEventArgs e)
    {
        this.DeactivateItems(this.DetachEntries(e.Items));
    }
}
