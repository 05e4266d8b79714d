/*
 * Tracks, for the node tree under one root, which nodes are attached, selected and active, keeping
 * one entry object per node in an AttachedValueStore under a private key. Public calls such as
 * Select and Deactivate look up the node's entry and run paired Begin/End steps on it and on its
 * owners. Each Begin step raises hooks and events, and each End step updates flags and counters,
 * so listeners see properly nested brackets. Container entries subscribe to their child collection
 * when registered, so later additions and removals extend or shrink the partition by themselves
 * inside nested-update counting. Enumerators, binder walks and Copy all read the same entries,
 * starting from the root.
 */
namespace Core
{
	using System;
	using System.Collections;
	using System.Xml;

	using Nodes;

	/// <summary>This class provides support for partitions of an experiment specification.</summary>
	public class Partition: IDisposable
	{
		/// <summary>The root node of the partition.</summary>
		protected readonly IStorageProvider rootName;

		/// <summary>A storage of all partition entries.</summary>
		protected readonly AttachedValueStore store;

		/// <summary>
		/// Set once by Dispose, so a second or later Dispose call finds it true and does nothing.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Depth of the nested update brackets opened by TryActivate or EndSuspend and closed by
		/// EnsureNotActive or BeginSuspend; only the outermost pair raises the parent events, and
		/// HasHandle reports whether it is above zero.
		/// </summary>
		private int updateCount;

		/// <summary>
		/// Key under which this partition files each node's entry in the store. Being a fresh
		/// private object, it cannot equal a key held by other code, so a second partition sharing
		/// the same store keeps its own entries.
		/// </summary>
		private readonly object entryKey = new object();

		/// <summary>
		/// Cached enumerables, built on first use by AttachedNodes, SelectedNodes and ActiveNodes;
		/// caching is harmless because every GetEnumerator call starts a new walk from the root.
		/// </summary>
		private PartitionEnumerable attachedNodes;
		private PartitionEnumerable selectedNodes;
		private PartitionEnumerable activeNodes;

		/// <summary>
		/// Backing delegates for the notifications of the outermost update; they are raised by
		/// OnParentChanged and OnParentChanging and can only be reached through the Add/Remove
		/// methods below.
		/// </summary>
		private event EventHandler parentChanged;
		private event EventHandler parentChanging;

		/// <summary>Defines an instance of the partition.</summary>
		public Partition(IStorageProvider rootName)
		{
			// Creates a store of its own, so this partition's entries live only here.
			this.rootName = rootName;
			store = new AttachedValueStore();
		}

		/// <summary>Defines an instance of the partition.</summary>
		public Partition(IStorageProvider rootName, AttachedValueStore store)
		{
			// Uses a given store that may be shared; entries are still told apart from those of
			// other partitions by the per-instance entryKey.
			this.rootName = rootName;
			this.store = store;
		}

		/// <summary>Returns the root node of the partition.</summary>
		public IStorageProvider GetParent()
		{
			return rootName;
		}

		/// <summary>Returns whether the partition is disposed.</summary>
		public bool EndChange()
		{
			// Reports only the disposed flag; it is true once Dispose has run and says nothing
			// about updates in progress.
			return disposed;
		}

		/// <summary>Releases the resources associated with the object.</summary>
		public void Dispose()
		{
			// The teardown runs through SetActive(true), which deactivates the root: every
			// attached node is deselected and detached, and each entry is unregistered along with
			// its collection subscriptions. The flag keeps this from running twice.
			if (!disposed)
			{
				SetActive(true);
				disposed = true;
			}
		}

		/// <summary>Releases the resources associated with the object.</summary>
		protected virtual void SetActive(bool disposing)
		{
			// Only the disposing path deactivates the root, through IsNotSuspended; an override
			// should call this base method to keep that teardown.
			if (disposing)
			{
				IsNotSuspended();
			}
		}

		/// <summary>Get a state of the partition for the specified node.</summary>
		public NodeState GetPartitionState(IStorageProvider node)
		{
			// A missing entry means the node was never attached or has been detached, so all three
			// flags read false.
			PartitionEntry entry = this.GetEntry(node);
			if (entry != null)
			{
				return new NodeState(entry.IsAttached, entry.IsSelected, entry.IsActive);
			}
			return new NodeState(false, false, false);
		}

		/// <summary>Test whether an update of the partition is in progress.</summary>
		public bool HasHandle
		{
			get
			{
				// Counts brackets from both TryActivate and EndSuspend, because the two pairs
				// share the counter.
				return updateCount > 0;
			}
		}

		/// <summary>Test whether the root node is attached.</summary>
		public bool IsRootAttached
		{
			get
			{
				return IsAttached(rootName);
			}
		}

		/// <summary>Test whether the root node is selected.</summary>
		public bool Reapply()
		{
			// Reads the root's selection flag through IsSelected; the result is false when the
			// root has no entry.
			return IsSelected(rootName);
		}

		/// <summary>Test whether the root node is activated.</summary>
		public bool DeactivateParent()
		{
			// Reads the root's isActive flag through IsActivated.
			return IsActivated(rootName);
		}

		/// <summary>Test whether the specified node is attached.</summary>
		public bool IsAttached(IStorageProvider node)
		{
			// Every query treats a node without an entry as being in no state at all.
			PartitionEntry entry = this.GetEntry(node);
			return entry != null && entry.IsAttached;
		}

		/// <summary>Test whether the specified node is selected.</summary>
		public bool IsSelected(IStorageProvider node)
		{
			PartitionEntry entry = this.GetEntry(node);
			return entry != null && entry.IsSelected;
		}

		/// <summary>Test whether the specified node is activated.</summary>
		public bool IsActivated(IStorageProvider node)
		{
			PartitionEntry entry = this.GetEntry(node);
			return entry != null && entry.IsActive;
		}

		/// <summary>Select the specified node.</summary>
		public void Select(IStorageProvider node)
		{
			// Does nothing when the node is already selected. For a node without an entry, the
			// chain of owners down to it is attached first; see AttachEntry(OwnedItemEventArgs).
			PartitionEntry entry = this.GetEntry(node);
			this.Select(node, entry);
		}

		/// <summary>Select the root node.</summary>
		public void IsActive()
		{
			// Selecting a root that has no entry attaches and selects the whole tree below it,
			// through AttachEntry(NodeEventArgs).
			PartitionEntry entry = this.GetEntry(rootName);
			this.Select(rootName, entry);
		}

		/// <summary>Deactivate the specified node.</summary>
		public void Deactivate(IStorageProvider node)
		{
			// Does nothing when the node has no entry. Otherwise the node is deselected and then
			// detached together with its attached descendants; owners left with no other attached
			// child may be detached as well.
			PartitionEntry entry = this.GetEntry(node);
			this.Deactivate(node, entry);
		}

		/// <summary>Deactivate the root node.</summary>
		public void IsNotSuspended()
		{
			// Deactivating the root clears every entry in the partition; Dispose relies on this.
			PartitionEntry entry = this.GetEntry(rootName);
			this.Deactivate(rootName, entry);
		}

		/// <summary>
		/// Only Copy uses this. It clears a node's selection but keeps the node attached, so the
		/// states of its children can then be copied one by one.
		/// </summary>
		private void Unselect(IStorageProvider node)
		{
			PartitionEntry entry = this.GetEntry(node);
			this.Unselect(node, entry);
		}

		/// <summary>
		/// The root takes its own path because it has no owner inside the partition: it uses plain
		/// NodeEventArgs. Other nodes use OwnedItemEventArgs, which pair the node with its owner so
		/// that the change can be routed through owner entries. A missing entry means the node must
		/// be attached before it is selected; an existing unselected entry only needs selection.
		/// </summary>
		private void Select(IStorageProvider node, PartitionEntry entry)
		{
			if ((entry == null) || (!entry.IsSelected))
			{
				// The NotifyMessage here and the NotifyEmpty call at the end bracket the whole
				// change for derived classes.
				this.NotifyMessage("Select a name for the partition");

				if (node == rootName)
				{
					NodeEventArgs args = new NodeEventArgs(node);
					if (entry == null)
					{
						this.AttachEntry(args);
					}
					else if (!entry.IsSelected)
					{
						this.SelectEntry(args, entry);
					}
				}
				else
				{
					OwnedItemEventArgs args = new OwnedItemEventArgs(node.Owner(), node);
					if (entry == null)
					{
						this.AttachEntry(args);
					}
					else if (!entry.IsSelected)
					{
						this.SelectEntry(args, entry);
					}
				}

				this.NotifyEmpty();
			}
		}

		/// <summary>
		/// Deselection runs first and clears the flags on the node, its descendants and any
		/// selected owners above it. FindDetachingOwner then uses those updated flags to decide how
		/// far up the detachment spreads.
		/// </summary>
		private void Deactivate(IStorageProvider node, PartitionEntry entry)
		{
			if (entry != null)
			{
				this.NotifyMessage("Deactivate a name from the partition");

				if (node == rootName)
				{
					NodeEventArgs args = new NodeEventArgs(node);
					this.DeselectEntry(args, entry);
					this.DetachEntry(args, entry);
				}
				else
				{
					OwnedItemEventArgs args = new OwnedItemEventArgs(node.Owner(), node);
					this.DeselectEntry(args, entry);
					this.DetachEntry(args, entry);
				}

				this.NotifyEmpty();
			}
		}

		/// <summary>
		/// Only clears selection: attachment and the entry remain, unlike in Deactivate.
		/// </summary>
		private void Unselect(IStorageProvider node, PartitionEntry entry)
		{
			if ((entry != null) && entry.IsSelected)
			{
				this.NotifyMessage("Unselect a name for the partition");

				if (node == rootName)
				{
					NodeEventArgs args = new NodeEventArgs(node);
					this.DeselectEntry(args, entry);
				}
				else
				{
					OwnedItemEventArgs args = new OwnedItemEventArgs(node.Owner(), node);
					this.DeselectEntry(args, entry);
				}

				this.NotifyEmpty();
			}
		}

		/// <summary>Copy the state of one partition to another one.</summary>
		public static void Copy(Partition source, Partition target)
		{
			// Copying a partition onto itself does nothing, and partitions over different roots
			// are rejected with ArgumentException.
			if (target != source)
			{
				if (target.GetParent() != source.GetParent())
				{
					throw new ArgumentException();
				}

				target.NotifyMessage("Copy a partition to another one");

				// Walks the tree from the shared root and issues Select, Unselect or Deactivate on
				// the target for each node.
				Partition.Copy(source, target, target.GetParent());

				target.NotifyEmpty();
			}
		}

		/// <summary>
		/// For each node, a source node with no entry or not attached is deactivated in the target.
		/// A selected node is selected in the target, which covers its whole subtree, so there is
		/// no descent. An attached but unselected node is unselected in the target, and its
		/// children are then copied. Example: source root attached, child A selected, child B
		/// absent gives target.Unselect(root), target.Select(A), target.Deactivate(B).
		/// </summary>
		private static void Copy(Partition source, Partition target, IStorageProvider node)
		{
			PartitionEntry entry = source.GetEntry(node);
			if (entry == null)
			{
				target.Deactivate(node);
				return;
			}

			if (entry.IsSelected)
			{
				target.Select(node);
				return;
			}

			if (entry.IsAttached)
			{
				// Unselect keeps the node attached in the target; the recursive calls below settle
				// each child.
				target.Unselect(node);

				if (node is INodeSource)
				{
					// Only containers have children to recurse into; a leaf that is attached but
					// unselected ends here.
					foreach (IStorageProvider subNode in ((INodeSource)node).GetOwner())
					{
						Copy(source, target, subNode);
					}
				}
			}
			else
			{
				target.Deactivate(node);
			}
		}

		/// <summary>Let the binder visit the attached nodes.</summary>
		public void Join(IStorageBinder binder)
		{
			// Binding goes parent first: the root's own flag, then each list of attached children,
			// depth-first. Nothing is visited when the root has no entry.
			PartitionEntry entry = GetEntry(rootName);
			if (entry != null)
			{
				entry.BindAttached(binder);
				entry.BindAttachedChildren(binder);
			}
		}

		/// <summary>Let the binder leave the attached nodes.</summary>
		public void Leave(IStorageBinder binder)
		{
			PartitionEntry entry = GetEntry(rootName);
			if (entry != null)
			{
				// The reverse order of Join: children are left before the root, so the bind and
				// unbind calls nest.
				entry.UnbindAttachedChildren(binder);
				entry.UnbindAttached(binder);
			}
		}

		/// <summary>Let the binder visit the selected nodes.</summary>
		public void Request(IStorageBinder binder)
		{
			PartitionEntry entry = GetEntry(rootName);
			if (entry != null)
			{
				// Same order as Join, but the binder receives only selected nodes. The walk still
				// passes through attached but unselected containers, because selected nodes can
				// lie below them.
				entry.BindSelected(binder);
				entry.BindSelectedChildren(binder);
			}
		}

		/// <summary>Let the binder leave the selected nodes.</summary>
		public void Accept(IStorageBinder binder)
		{
			PartitionEntry entry = GetEntry(rootName);
			if (entry != null)
			{
				// Children before the root, the reverse of Request.
				entry.UnbindSelectedChildren(binder);
				entry.UnbindSelected(binder);
			}
		}

		/// <summary>Let the binder visit the activated nodes.</summary>
		public void Release(IStorageBinder binder)
		{
			PartitionEntry entry = GetEntry(rootName);
			if (entry != null)
			{
				// The walk is restricted to active entries; it does not descend into inactive
				// containers.
				entry.BindActive(binder);
				entry.BindActiveChildren(binder);
			}
		}

		/// <summary>Let the binder leave the activated nodes.</summary>
		public void Expect(IStorageBinder binder)
		{
			PartitionEntry entry = GetEntry(rootName);
			if (entry != null)
			{
				// Children before the root, the reverse of Release.
				entry.UnbindActiveChildren(binder);
				entry.UnbindActive(binder);
			}
		}

		/// <summary>Write out the partition with the specified writer.</summary>
		public void WriteXml(XmlWriter writer)
		{
			// The actual writing and reading are done by PartitionWriter and PartitionReader;
			// ReadXml returns whatever TryReadPartition returns.
			PartitionWriter.WritePartition(writer, this);
		}

		/// <summary>Read a partition from the specified reader.</summary>
		public bool ReadXml(XmlReader reader)
		{
			return PartitionReader.TryReadPartition(reader, this);
		}

		/// <summary>Adds a handler raised when an update has begun.</summary>
		public void AddParentChanged(EventHandler handler)
		{
			// The backing event is private, so subscribing goes through these methods.
			parentChanged += handler;
		}

		/// <summary>Removes a handler raised when an update has begun.</summary>
		public void RemoveParentChanged(EventHandler handler)
		{
			parentChanged -= handler;
		}

		/// <summary>Adds a handler raised when an update is ending.</summary>
		public void AddParentChanging(EventHandler handler)
		{
			parentChanging += handler;
		}

		/// <summary>Removes a handler raised when an update is ending.</summary>
		public void RemoveParentChanging(EventHandler handler)
		{
			parentChanging -= handler;
		}

		/// <summary>
		/// Node-level events, raised with NodeEventArgs by the Begin/End steps of PartitionEntry.
		/// </summary>
		public event ItemAddedHandler ChildAttached;
		public event ItemAddedHandler ChildDetached;
		public event ItemAddedHandler ChildReparented;
		public event ItemAddedHandler ChildReparentedDone;
		public event ItemAddedHandler ChildInserted;
		public event ItemAddedHandler ChildInsertedDone;
		public event ItemAddedHandler ChildCleared;
		public event ItemAddedHandler ChildClearedDone;
		public event ItemAddedHandler ChildActivating;
		public event ItemAddedHandler ChildActivated;
		public event ItemAddedHandler ChildDeactivating;
		public event ItemAddedHandler ChildDeactivated;

		/// <summary>
		/// Item-level events, raised with OwnedItemEventArgs when a single child of a container
		/// changes.
		/// </summary>
		public event CopyHandler ItemAttached;
		public event CopyHandler ItemDetached;
		public event CopyHandler ItemReparented;
		public event CopyHandler ItemReparentedDone;
		public event CopyHandler ItemInserted;
		public event CopyHandler ItemInsertedDone;
		public event CopyHandler ItemCleared;
		public event CopyHandler ItemClearedDone;
		public event CopyHandler ItemActivating;
		public event CopyHandler ItemActivated;
		public event CopyHandler ItemDeactivating;
		public event CopyHandler ItemDeactivated;

		/// <summary>
		/// Range-level events, raised with OwnedItemsEventArgs when a list of children of one
		/// container changes at once.
		/// </summary>
		public event StateChangedHandler StateAttached;
		public event StateChangedHandler StateDetached;
		public event StateChangedHandler StateReparented;
		public event StateChangedHandler StateReparentedDone;
		public event StateChangedHandler StateInserted;
		public event StateChangedHandler StateInsertedDone;
		public event StateChangedHandler StateCleared;
		public event StateChangedHandler StateClearedDone;
		public event StateChangedHandler StateActivating;
		public event StateChangedHandler StateActivated;
		public event StateChangedHandler StateDeactivating;
		public event StateChangedHandler StateDeactivated;

		/// <summary>Raise the event of a begun update.</summary>
		protected virtual void OnParentChanged(EventArgs e)
		{
			// Every raiser checks for null, because an event with no subscribers holds a null
			// delegate.
			if (parentChanged != null)
			{
				parentChanged(this, e);
			}
		}

		/// <summary>Raise the event of an ending update.</summary>
		protected virtual void OnParentChanging(EventArgs e)
		{
			// Raised as the outermost update closes, before OnReplicaCompleting or
			// OnSemiReplicaCompleting.
			if (parentChanging != null)
			{
				parentChanging(this, e);
			}
		}

		/// <summary>
		/// Raised by PartitionEntry.BeginAttach before the entry is registered in the store.
		/// </summary>
		protected virtual void OnChildAttached(NodeEventArgs e)
		{
			if (ChildAttached != null)
			{
				ChildAttached(this, e);
			}
		}

		/// <summary>
		/// Raised by PartitionEntry.EndAttach after isAttached has been set to true.
		/// </summary>
		protected virtual void OnChildDetached(NodeEventArgs e)
		{
			if (ChildDetached != null)
			{
				ChildDetached(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginDetach before any deactivation.
		/// </summary>
		protected virtual void OnChildReparented(NodeEventArgs e)
		{
			if (ChildReparented != null)
			{
				ChildReparented(this, e);
			}
		}

		/// <summary>
		/// Raised by EndDetach after the entry has been unregistered.
		/// </summary>
		protected virtual void OnChildReparentedDone(NodeEventArgs e)
		{
			if (ChildReparentedDone != null)
			{
				ChildReparentedDone(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginSelect, while the selection flag is still false.
		/// </summary>
		protected virtual void OnChildInserted(NodeEventArgs e)
		{
			if (ChildInserted != null)
			{
				ChildInserted(this, e);
			}
		}

		/// <summary>
		/// Raised by EndSelect once isSelected is true.
		/// </summary>
		protected virtual void OnChildInsertedDone(NodeEventArgs e)
		{
			if (ChildInsertedDone != null)
			{
				ChildInsertedDone(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginDeselect, while the node still reads as selected.
		/// </summary>
		protected virtual void OnChildCleared(NodeEventArgs e)
		{
			if (ChildCleared != null)
			{
				ChildCleared(this, e);
			}
		}

		/// <summary>
		/// Raised by EndDeselect after isSelected has been cleared.
		/// </summary>
		protected virtual void OnChildClearedDone(NodeEventArgs e)
		{
			if (ChildClearedDone != null)
			{
				ChildClearedDone(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginActivate before isActivating is set.
		/// </summary>
		protected virtual void OnChildActivating(NodeEventArgs e)
		{
			if (ChildActivating != null)
			{
				ChildActivating(this, e);
			}
		}

		/// <summary>
		/// Raised by EndActivate after isActive is set.
		/// </summary>
		protected virtual void OnChildActivated(NodeEventArgs e)
		{
			if (ChildActivated != null)
			{
				ChildActivated(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginDeactivate before isActivating is cleared.
		/// </summary>
		protected virtual void OnChildDeactivating(NodeEventArgs e)
		{
			if (ChildDeactivating != null)
			{
				ChildDeactivating(this, e);
			}
		}

		/// <summary>
		/// Raised by EndDeactivate after isActive is cleared.
		/// </summary>
		protected virtual void OnChildDeactivated(NodeEventArgs e)
		{
			if (ChildDeactivated != null)
			{
				ChildDeactivated(this, e);
			}
		}

		/// <summary>
		/// Raised by ContainerEntry.BeginAttachItem before the child's entry is registered.
		/// </summary>
		protected virtual void OnItemAttached(OwnedItemEventArgs e)
		{
			if (ItemAttached != null)
			{
				ItemAttached(this, e);
			}
		}

		/// <summary>
		/// Raised by ContainerEntry.EndAttachItem after attachedCount and the child's flag have
		/// been updated.
		/// </summary>
		protected virtual void OnItemDetached(OwnedItemEventArgs e)
		{
			if (ItemDetached != null)
			{
				ItemDetached(this, e);
			}
		}

		/// <summary>
		/// Raised by ContainerEntry.BeginDetachItem before the child is deactivated.
		/// </summary>
		protected virtual void OnItemReparented(OwnedItemEventArgs e)
		{
			if (ItemReparented != null)
			{
				ItemReparented(this, e);
			}
		}

		/// <summary>
		/// Raised by ContainerEntry.EndDetachItem after the child's entry has been unregistered and
		/// the count reduced.
		/// </summary>
		protected virtual void OnItemReparentedDone(OwnedItemEventArgs e)
		{
			if (ItemReparentedDone != null)
			{
				ItemReparentedDone(this, e);
			}
		}

		/// <summary>
		/// Raised by ContainerEntry.BeginSelectItem; no flag has changed yet.
		/// </summary>
		protected virtual void OnItemInserted(OwnedItemEventArgs e)
		{
			if (ItemInserted != null)
			{
				ItemInserted(this, e);
			}
		}

		/// <summary>
		/// Raised by ContainerEntry.EndSelectItem after the child is marked selected and counted.
		/// </summary>
		protected virtual void OnItemInsertedDone(OwnedItemEventArgs e)
		{
			if (ItemInsertedDone != null)
			{
				ItemInsertedDone(this, e);
			}
		}

		/// <summary>
		/// Raised by ContainerEntry.BeginDeselectItem, while the child is still selected.
		/// </summary>
		protected virtual void OnItemCleared(OwnedItemEventArgs e)
		{
			if (ItemCleared != null)
			{
				ItemCleared(this, e);
			}
		}

		/// <summary>
		/// Raised by ContainerEntry.EndDeselectItem after the flag and count have been reduced.
		/// </summary>
		protected virtual void OnItemClearedDone(OwnedItemEventArgs e)
		{
			if (ItemClearedDone != null)
			{
				ItemClearedDone(this, e);
			}
		}

		/// <summary>
		/// Raised by ContainerEntry.BeginActivateItem before the child's isActivating is set.
		/// </summary>
		protected virtual void OnItemActivating(OwnedItemEventArgs e)
		{
			if (ItemActivating != null)
			{
				ItemActivating(this, e);
			}
		}

		/// <summary>
		/// Raised by ContainerEntry.EndActivateItem after the child's isActive is set.
		/// </summary>
		protected virtual void OnItemActivated(OwnedItemEventArgs e)
		{
			if (ItemActivated != null)
			{
				ItemActivated(this, e);
			}
		}

		protected virtual void OnItemDeactivating(OwnedItemEventArgs e)
		{
			if (ItemDeactivating != null)
			{
				ItemDeactivating(this, e);
			}
		}

		protected virtual void OnItemDeactivated(OwnedItemEventArgs e)
		{
			if (ItemDeactivated != null)
			{
				ItemDeactivated(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginAttachRange before entries are created for the items.
		/// </summary>
		protected virtual void OnStateAttached(OwnedItemsEventArgs e)
		{
			if (StateAttached != null)
			{
				StateAttached(this, e);
			}
		}

		/// <summary>
		/// Raised by EndAttachRange after attachedCount and the items' flags have been updated.
		/// </summary>
		protected virtual void OnStateDetached(OwnedItemsEventArgs e)
		{
			if (StateDetached != null)
			{
				StateDetached(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginDetachRange before the active items are deactivated.
		/// </summary>
		protected virtual void OnStateReparented(OwnedItemsEventArgs e)
		{
			if (StateReparented != null)
			{
				StateReparented(this, e);
			}
		}

		/// <summary>
		/// Raised by EndDetachRange after the items' entries have been unregistered.
		/// </summary>
		protected virtual void OnStateReparentedDone(OwnedItemsEventArgs e)
		{
			if (StateReparentedDone != null)
			{
				StateReparentedDone(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginSelectRange; the items are still unselected.
		/// </summary>
		protected virtual void OnStateInserted(OwnedItemsEventArgs e)
		{
			if (StateInserted != null)
			{
				StateInserted(this, e);
			}
		}

		/// <summary>
		/// Raised by EndSelectRange after every item is marked selected.
		/// </summary>
		protected virtual void OnStateInsertedDone(OwnedItemsEventArgs e)
		{
			if (StateInsertedDone != null)
			{
				StateInsertedDone(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginDeselectRange, while the items are still selected.
		/// </summary>
		protected virtual void OnStateCleared(OwnedItemsEventArgs e)
		{
			if (StateCleared != null)
			{
				StateCleared(this, e);
			}
		}

		/// <summary>
		/// Raised by EndDeselectRange after the items' flags and selectedCount have been reduced.
		/// </summary>
		protected virtual void OnStateClearedDone(OwnedItemsEventArgs e)
		{
			if (StateClearedDone != null)
			{
				StateClearedDone(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginActivateRange before each item's isActivating is set.
		/// </summary>
		protected virtual void OnStateActivating(OwnedItemsEventArgs e)
		{
			if (StateActivating != null)
			{
				StateActivating(this, e);
			}
		}

		protected virtual void OnStateActivated(OwnedItemsEventArgs e)
		{
			if (StateActivated != null)
			{
				StateActivated(this, e);
			}
		}

		/// <summary>
		/// Raised by BeginDeactivateRange before each item's isActivating is cleared.
		/// </summary>
		protected virtual void OnStateDeactivating(OwnedItemsEventArgs e)
		{
			if (StateDeactivating != null)
			{
				StateDeactivating(this, e);
			}
		}

		protected virtual void OnStateDeactivated(OwnedItemsEventArgs e)
		{
			if (StateDeactivated != null)
			{
				StateDeactivated(this, e);
			}
		}

		/// <summary>Create a new entry for the specified node.</summary>
		private PartitionEntry CreateEntry(IStorageProvider node)
		{
			// Nodes that own children get a ContainerEntry, which counts its children and listens
			// to their collection; all other nodes get a NullEntry. The new entry is not stored
			// here: the Begin step of attaching registers it.
			if (node is INodeSource)
			{
				return new ContainerEntry(this, (INodeSource)node);
			}
			return new NullEntry(this, node);
		}

		/// <summary>
		/// Used by FindAttachedOwner when the root has no entry yet.
		/// </summary>
		private PartitionEntry CreateContainerEntry(INodeSource node)
		{
			return new ContainerEntry(this, node);
		}

		/// <summary>Store the entry for the specified node.</summary>
		private void AddEntry(IStorageProvider node, PartitionEntry entry)
		{
			store.AddValue(node, entryKey, entry);
		}

		/// <summary>Remove the entry of the specified node.</summary>
		private void RemoveEntry(IStorageProvider node)
		{
			store.RemoveValue(node, entryKey);
		}

		/// <summary>Return the entry of the specified node.</summary>
		private PartitionEntry GetEntry(IStorageProvider node)
		{
			// Returns null for a node without an entry; the cast expects only PartitionEntry
			// objects under entryKey.
			return (PartitionEntry) store.GetValue(node, entryKey);
		}

		/// <summary>Override this method as you require.</summary>
		protected virtual bool IsReceiving()
		{
			// IsReceiving and IsRecording are read only through the static helpers SetParent and
			// GetIsRecording.
			return false;
		}

		/// <summary>Override this method as you require.</summary>
		protected virtual bool IsRecording()
		{
			return false;
		}

		/// <summary>Says whether changes of child collections are applied to the partition.</summary>
		protected virtual bool CanAttach()
		{
			// When true, which is the default, additions and removals in a child collection
			// attach, select, deselect and detach entries. When false, they only activate or
			// deactivate entries that already exist.
			return true;
		}

		/// <summary>
		/// These static helpers let a derived class ask the protected virtuals of any Partition
		/// instance, not only its own.
		/// </summary>
		protected static bool SetParent(Partition partition)
		{
			return partition.IsReceiving();
		}

		protected static bool GetIsRecording(Partition partition)
		{
			return partition.IsRecording();
		}

		protected static bool ChangeParent(Partition partition)
		{
			return partition.CanAttach();
		}

		/// <summary>Increment the number of nested updates.</summary>
		protected void TryActivate()
		{
			// Post-increment means only the call that raises the count from 0 to 1 fires the start
			// notifications; nested calls only count. Example: TryActivate, TryActivate,
			// EnsureNotActive, EnsureNotActive fires one start and one end, at the outer pair.
			if (updateCount++ == 0)
			{
				OnReplicaStarting(EventArgs.Empty);
				OnParentChanged(EventArgs.Empty);
			}
		}

		/// <summary>Decrement the number of nested updates.</summary>
		protected void EnsureNotActive()
		{
			// Pre-decrement means only the call that brings the count back to 0 fires the end
			// notifications, parentChanging before OnReplicaCompleting, the reverse of the start
			// order. Each call must match an earlier TryActivate or EndSuspend.
			if (--updateCount == 0)
			{
				OnParentChanging(EventArgs.Empty);
				OnReplicaCompleting(EventArgs.Empty);
			}
		}

		/// <summary>Increment the number of nested updates.</summary>
		protected void EndSuspend()
		{
			// Uses the same counter as TryActivate, so both kinds of bracket nest with each other;
			// only the hook differs. The handlers for child removal and ReleaseIfEmpty use this
			// pair.
			if (updateCount++ == 0)
			{
				OnSemiReplicaStarting(EventArgs.Empty);
				OnParentChanged(EventArgs.Empty);
			}
		}

		/// <summary>Decrement the number of nested updates.</summary>
		protected void BeginSuspend()
		{
			// Mirror of EnsureNotActive, ending with OnSemiReplicaCompleting.
			if (--updateCount == 0)
			{
				OnParentChanging(EventArgs.Empty);
				OnSemiReplicaCompleting(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Empty hooks for derived classes. Each change is opened by NotifyMessage with a
		/// description and closed by NotifyEmpty; the two-argument form, with true, comes from
		/// changes triggered by child collections.
		/// </summary>
		public virtual void NotifyMessage(string message, bool flag)
		{
		}

		public virtual void NotifyMessage(string message)
		{
		}

		public virtual void NotifyEmpty()
		{
		}

		public virtual void NotifyFlag(bool flag)
		{
		}

		/// <summary>
		/// Hooks fired only by the outermost nested-update bracket, from
		/// TryActivate/EnsureNotActive and EndSuspend/BeginSuspend respectively.
		/// </summary>
		protected virtual void OnReplicaStarting(EventArgs e)
		{
		}

		protected virtual void OnReplicaCompleting(EventArgs e)
		{
		}

		protected virtual void OnSemiReplicaStarting(EventArgs e)
		{
		}

		protected virtual void OnSemiReplicaCompleting(EventArgs e)
		{
		}

		/// <summary>
		/// Node-level hooks, called by the PartitionEntry Begin/End steps just before or after the
		/// matching event raiser.
		/// </summary>
		protected virtual void OnNameActivating(NodeEventArgs e)
		{
		}

		protected virtual void OnNameActivated(NodeEventArgs e)
		{
		}

		protected virtual void OnNameDeactivating(NodeEventArgs e)
		{
		}

		protected virtual void OnNameDeactivated(NodeEventArgs e)
		{
		}

		protected virtual void OnNameSelecting(NodeEventArgs e)
		{
		}

		protected virtual void OnNameSelected(NodeEventArgs e)
		{
		}

		protected virtual void OnNameDeselecting(NodeEventArgs e)
		{
		}

		protected virtual void OnNameDeselected(NodeEventArgs e)
		{
		}

		/// <summary>
		/// Item-level hooks, called by ContainerEntry when one child changes.
		/// </summary>
		protected virtual void OnSubnameActivating(OwnedItemEventArgs e)
		{
		}

		protected virtual void OnSubnameActivated(OwnedItemEventArgs e)
		{
		}

		protected virtual void OnSubnameDeactivating(OwnedItemEventArgs e)
		{
		}

		protected virtual void OnSubnameDeactivated(OwnedItemEventArgs e)
		{
		}

		protected virtual void OnSubnameSelecting(OwnedItemEventArgs e)
		{
		}

		protected virtual void OnSubnameSelected(OwnedItemEventArgs e)
		{
		}

		protected virtual void OnSubnameDeselecting(OwnedItemEventArgs e)
		{
		}

		protected virtual void OnSubnameDeselected(OwnedItemEventArgs e)
		{
		}

		/// <summary>
		/// Range-level hooks, called by ContainerEntry for lists of children.
		/// </summary>
		protected virtual void OnRangeActivating(OwnedItemsEventArgs e)
		{
		}

		protected virtual void OnRangeActivated(OwnedItemsEventArgs e)
		{
		}

		protected virtual void OnRangeDeactivating(OwnedItemsEventArgs e)
		{
		}

		protected virtual void OnRangeDeactivated(OwnedItemsEventArgs e)
		{
		}

		protected virtual void OnRangeSelecting(OwnedItemsEventArgs e)
		{
		}

		protected virtual void OnRangeSelected(OwnedItemsEventArgs e)
		{
		}

		protected virtual void OnRangeDeselecting(OwnedItemsEventArgs e)
		{
		}

		protected virtual void OnRangeDeselected(OwnedItemsEventArgs e)
		{
		}

		/// <summary>
		/// These protected forwarders let a derived class drive a single Begin or End step.
		/// BeginAttachNode builds a fresh entry, which BeginAttach then registers; every other
		/// forwarder needs an existing entry, and a missing one ends in a NullReferenceException.
		/// </summary>
		protected void BeginAttachNode(NodeEventArgs e)
		{
			this.CreateEntry(e.Node()).BeginAttach(e);
		}

		protected void EndAttachNode(NodeEventArgs e)
		{
			this.GetEntry(e.Node()).EndAttach(e);
		}

		protected void BeginDetachNode(NodeEventArgs e)
		{
			this.GetEntry(e.Node()).BeginDetach(e);
		}

		protected void EndDetachNode(NodeEventArgs e)
		{
			this.GetEntry(e.Node()).EndDetach(e);
		}

		protected void BeginSelectNode(NodeEventArgs e)
		{
			this.GetEntry(e.Node()).BeginSelect(e);
		}

		protected void EndSelectNode(NodeEventArgs e)
		{
			this.GetEntry(e.Node()).EndSelect(e);
		}

		protected void BeginDeselectNode(NodeEventArgs e)
		{
			this.GetEntry(e.Node()).BeginDeselect(e);
		}

		protected void EndDeselectNode(NodeEventArgs e)
		{
			this.GetEntry(e.Node()).EndDeselect(e);
		}

		protected void BeginAttachItem(OwnedItemEventArgs e)
		{
			// With item arguments, e.Node() yields the owner, so the owner's entry carries out the
			// change on its child.
			this.GetEntry(e.Node()).BeginAttachItem(e);
		}

		protected void EndAttachItem(OwnedItemEventArgs e)
		{
			this.GetEntry(e.Node()).EndAttachItem(e);
		}

		protected void BeginDetachItem(OwnedItemEventArgs e)
		{
			this.GetEntry(e.Node()).BeginDetachItem(e);
		}

		protected void EndDetachItem(OwnedItemEventArgs e)
		{
			this.GetEntry(e.Node()).EndDetachItem(e);
		}

		protected void BeginSelectItem(OwnedItemEventArgs e)
		{
			this.GetEntry(e.Node()).BeginSelectItem(e);
		}

		protected void EndSelectItem(OwnedItemEventArgs e)
		{
			this.GetEntry(e.Node()).EndSelectItem(e);
		}

		protected void BeginDeselectItem(OwnedItemEventArgs e)
		{
			this.GetEntry(e.Node()).BeginDeselectItem(e);
		}

		protected void EndDeselectItem(OwnedItemEventArgs e)
		{
			this.GetEntry(e.Node()).EndDeselectItem(e);
		}

		protected void BeginAttachRange(OwnedItemsEventArgs e)
		{
			this.GetEntry(e.Items()).BeginAttachRange(e);
		}

		protected void EndAttachRange(OwnedItemsEventArgs e)
		{
			this.GetEntry(e.Items()).EndAttachRange(e);
		}

		protected void BeginDetachRange(OwnedItemsEventArgs e)
		{
			this.GetEntry(e.Items()).BeginDetachRange(e);
		}

		protected void EndDetachRange(OwnedItemsEventArgs e)
		{
			this.GetEntry(e.Items()).EndDetachRange(e);
		}

		protected void BeginSelectRange(OwnedItemsEventArgs e)
		{
			this.GetEntry(e.Items()).BeginSelectRange(e);
		}

		protected void EndSelectRange(OwnedItemsEventArgs e)
		{
			this.GetEntry(e.Items()).EndSelectRange(e);
		}

		protected void BeginDeselectRange(OwnedItemsEventArgs e)
		{
			this.GetEntry(e.Items()).BeginDeselectRange(e);
		}

		protected void EndDeselectRange(OwnedItemsEventArgs e)
		{
			this.GetEntry(e.Items()).EndDeselectRange(e);
		}

		/// <summary>Find the nearest attached owner of the node.</summary>
		private PartitionEntry FindAttachedOwner(IStorageProvider node)
		{
			// Climbs from the node's owner toward the top. Owners without an entry are passed
			// over, except the root, which gets a fresh container entry that is not stored. The
			// first owner with an entry must be attached, or InvalidOperationException is thrown;
			// reaching the top without the root or an entry gives ArgumentException. Example: root
			// R and its child A have no entries, and N is under A: A is skipped and a new entry
			// for R is returned.
			for (INodeSource owner = node.Owner(); owner != null; owner = owner.Owner())
			{
				PartitionEntry entry = this.GetEntry(owner);
				if (entry == null)
				{
					if (owner == rootName)
					{
						return this.CreateContainerEntry(owner);
					}
				}
				else
				{
					if (entry.IsAttached)
					{
						return entry;
					}
					throw new InvalidOperationException();
				}
			}

			throw new ArgumentException();
		}

		/// <summary>Find the owner of the node that receives the deselection.</summary>
		private PartitionEntry FindSelectingOwner(IStorageProvider node)
		{
			// Finds where deselection starts: the nearest owner that is unselected, or the root.
			// Every owner passed on the way must have an attached entry, or
			// InvalidOperationException is thrown. Example: R selected, A selected, N under A: A
			// is selected, so the walk moves on to R and returns it, and deselecting N also
			// deselects A and R.
			for (INodeSource owner = node.Owner(); owner != null; owner = owner.Owner())
			{
				PartitionEntry entry = this.GetEntry(owner);
				if (entry == null)
				{
					throw new InvalidOperationException();
				}
				if (!entry.IsAttached)
				{
					throw new InvalidOperationException();
				}
				if (owner == rootName)
				{
					return entry;
				}
				if (!entry.IsSelected)
				{
					return entry;
				}
			}

			throw new ArgumentException();
		}

		/// <summary>Find the owner of the node that receives the detachment.</summary>
		private PartitionEntry FindDetachingOwner(IStorageProvider node)
		{
			// Finds where detachment starts: the nearest owner that is the root, is selected, or
			// has more than one attached child. Owners passed over hold the node's branch as their
			// only attached child and are detached with it. Example: R has attached children A and
			// B, A is unselected and N is its only attached child: A is passed, R is returned, and
			// A is detached along with N.
			for (INodeSource owner = node.Owner(); owner != null; owner = owner.Owner())
			{
				PartitionEntry entry = this.GetEntry(owner);
				if (entry == null)
				{
					throw new InvalidOperationException();
				}
				if (!entry.IsAttached)
				{
					throw new InvalidOperationException();
				}
				if (owner == rootName)
				{
					return entry;
				}
				if (entry.IsSelected)
				{
					return entry;
				}
				if (entry.GetAttachedCount() > 1)
				{
					return entry;
				}
			}

			throw new ArgumentException();
		}

		private NodeEventArgs GetAttachArgs(PartitionEntry entry)
		{
			// Returns arguments for attaching the owner itself only when FindAttachedOwner handed
			// back an unattached entry; that happens only for a fresh root entry.
			if (!entry.IsAttached)
			{
				return new NodeEventArgs(entry.Node);
			}
			return null;
		}

		private NodeEventArgs GetDeselectArgs(PartitionEntry entry)
		{
			// Returns arguments for deselecting the owner itself only when it is selected; coming
			// from FindSelectingOwner, only the root can qualify.
			if (!entry.IsSelected)
			{
				return null;
			}
			return new NodeEventArgs(entry.Node);
		}

		private NodeEventArgs GetDetachArgs(PartitionEntry entry)
		{
			// The root itself is detached only when it is not selected and the node's branch is
			// its sole attached child; any other owner keeps its attachment.
			if (entry.Node != rootName || entry.IsSelected || entry.GetAttachedCount() != 1)
			{
				return null;
			}
			return new NodeEventArgs(rootName);
		}

		/// <summary>
		/// Attaches and selects the root with its whole subtree, in this order: begin attach root,
		/// attach all children, end attach root, then begin select root, select children, end
		/// select root. The child ranges recurse into container children, so every descendant is
		/// attached, and activated along the way because the root is activating. A leaf root has a
		/// null range, so only its own steps run.
		/// </summary>
		private void AttachEntry(NodeEventArgs e)
		{
			PartitionEntry entry = this.CreateEntry(e.Node());
			OwnedItemsEventArgs range = entry.GetAllRange();
			entry.BeginAttach(e);
			if (range != null)
			{
				entry.BeginAttachRange(range, EntryScope.Own);
				entry.EndAttachRange(range, EntryScope.Own);
			}
			entry.EndAttach(e);
			entry.BeginSelect(e);
			if (range != null)
			{
				entry.BeginSelectRange(range, EntryScope.Own);
				entry.EndSelectRange(range, EntryScope.Own);
			}
			entry.EndSelect(e);
		}

		private void AttachEntry(OwnedItemEventArgs e)
		{
			// The owner found here is attached first if it is a fresh root entry. It then routes
			// the attachment down through any unattached intermediate owners to the node, which
			// creates and registers their entries.
			PartitionEntry owner = this.FindAttachedOwner(((NodeEventArgs) e).Node());
			NodeEventArgs ownerArgs = this.GetAttachArgs(owner);
			if (ownerArgs != null)
			{
				owner.BeginAttach(ownerArgs);
			}
			owner.RouteBeginAttach(e);
			// The entry exists now, because the routed BeginAttachItem created and registered it.
			PartitionEntry entry = this.GetEntry(((NodeEventArgs) e).Node());
			// The node's own children are attached between the routed Begin and End, so they nest
			// inside the node's attachment.
			OwnedItemsEventArgs range = entry.GetAllRange();
			if (range != null)
			{
				entry.BeginAttachRange(range, EntryScope.Own);
				entry.EndAttachRange(range, EntryScope.Own);
			}
			owner.RouteEndAttach(e);
			if (ownerArgs != null)
			{
				owner.EndAttach(ownerArgs);
			}
			// Without the cast, e.Node() is the direct owner, which the routing has attached; that
			// owner records the node's selection and increments its selectedCount.
			PartitionEntry parent = this.GetEntry(e.Node());
			parent.BeginSelectItem(e, entry);
			if (range != null)
			{
				entry.BeginSelectRange(range, EntryScope.Own);
				entry.EndSelectRange(range, EntryScope.Own);
			}
			parent.EndSelectItem(e, entry);
		}

		/// <summary>
		/// Selects an already attached root. Children not yet selected are attached where still
		/// needed and then selected together with the root. The range is read once, before any flag
		/// changes, so Begin and End use the same list.
		/// </summary>
		private void SelectEntry(NodeEventArgs e, PartitionEntry entry)
		{
			OwnedItemsEventArgs range = entry.GetUnselected(EntryScope.Own);
			if (range != null)
			{
				// With Own scope and an unselected root, BeginAttachRange attaches only items that
				// are still detached, so already attached children are not counted twice.
				entry.BeginAttachRange(range, EntryScope.Own);
				entry.EndAttachRange(range, EntryScope.Own);
			}
			entry.BeginSelect(e);
			if (range != null)
			{
				entry.BeginSelectRange(range, EntryScope.Own);
				entry.EndSelectRange(range, EntryScope.Own);
			}
			entry.EndSelect(e);
		}

		/// <summary>
		/// Works like the root version, except that the node's own selection is recorded by its
		/// direct owner.
		/// </summary>
		private void SelectEntry(OwnedItemEventArgs e, PartitionEntry entry)
		{
			OwnedItemsEventArgs range = entry.GetUnselected(EntryScope.Own);
			if (range != null)
			{
				entry.BeginAttachRange(range, EntryScope.Own);
				entry.EndAttachRange(range, EntryScope.Own);
			}
			PartitionEntry parent = this.GetEntry(e.Node());
			parent.BeginSelectItem(e, entry);
			if (range != null)
			{
				entry.BeginSelectRange(range, EntryScope.Own);
				entry.EndSelectRange(range, EntryScope.Own);
			}
			parent.EndSelectItem(e, entry);
		}

		private void DeselectEntry(NodeEventArgs e, PartitionEntry entry)
		{
			// With a selected root, Inherited scope returns every child; with an unselected root,
			// only the attached children. The root's own steps run only when it is selected, but
			// the descendant range is deselected either way.
			OwnedItemsEventArgs range = entry.GetAttached(EntryScope.Inherited);
			if (entry.IsSelected)
			{
				entry.BeginDeselect(e);
			}
			if (range != null)
			{
				entry.BeginDeselectRange(range, EntryScope.Inherited);
				entry.EndDeselectRange(range, EntryScope.Inherited);
			}
			if (entry.IsSelected)
			{
				entry.EndDeselect(e);
			}
		}

		private void DeselectEntry(OwnedItemEventArgs e, PartitionEntry entry)
		{
			// Deselects the node, its descendants and every selected owner up to the one
			// FindSelectingOwner returns. Routing through the owners happens only when the node
			// itself is selected; its attached descendants are deselected regardless.
			PartitionEntry owner = this.FindSelectingOwner(((NodeEventArgs) e).Node());
			NodeEventArgs ownerArgs = this.GetDeselectArgs(owner);
			if (ownerArgs != null)
			{
				owner.BeginDeselect(ownerArgs);
			}
			if (entry.IsSelected)
			{
				owner.RouteBeginDeselect(e);
			}
			OwnedItemsEventArgs range = entry.GetAttached(EntryScope.Inherited);
			if (range != null)
			{
				entry.BeginDeselectRange(range, EntryScope.Inherited);
				entry.EndDeselectRange(range, EntryScope.Inherited);
			}
			if (entry.IsSelected)
			{
				owner.RouteEndDeselect(e);
			}
			if (ownerArgs != null)
			{
				owner.EndDeselect(ownerArgs);
			}
		}

		private void DetachEntry(NodeEventArgs e, PartitionEntry entry)
		{
			// Detaches the root and its attached descendants and deactivates them; EndDetach
			// unregisters the root entry, and the range steps unregister the descendants.
			OwnedItemsEventArgs range = entry.GetAttached(EntryScope.Inherited);
			entry.BeginDetach(e);
			if (range != null)
			{
				entry.BeginDetachRange(range, EntryScope.Inherited);
				entry.EndDetachRange(range, EntryScope.Inherited);
			}
			entry.EndDetach(e);
		}

		private void DetachEntry(OwnedItemEventArgs e, PartitionEntry entry)
		{
			// The owner from FindDetachingOwner routes the detachment down, so owners in between
			// that held only this branch are detached too. The root itself is detached only under
			// the GetDetachArgs condition.
			PartitionEntry owner = this.FindDetachingOwner(((NodeEventArgs) e).Node());
			NodeEventArgs ownerArgs = this.GetDetachArgs(owner);
			if (ownerArgs != null)
			{
				owner.BeginDetach(ownerArgs);
			}
			owner.RouteBeginDetach(e);
			OwnedItemsEventArgs range = entry.GetAttached(EntryScope.Inherited);
			if (range != null)
			{
				entry.BeginDetachRange(range, EntryScope.Inherited);
				entry.EndDetachRange(range, EntryScope.Inherited);
			}
			owner.RouteEndDetach(e);
			if (ownerArgs != null)
			{
				owner.EndDetach(ownerArgs);
			}
		}

		/// <summary>Enumerates all attached nodes.</summary>
		public IEnumerable AttachedNodes
		{
			get
			{
				if (attachedNodes == null)
				{
					// Descends through attached entries and yields every attached one.
					EntryPredicate descend = new EntryPredicate(PartitionEntry.IsAttachedEntry);
					EntryPredicate match = new EntryPredicate(PartitionEntry.IsAttachedEntry);
					attachedNodes = new PartitionEnumerable(this, descend, match);
				}
				return attachedNodes;
			}
		}

		/// <summary>Enumerates all selected nodes.</summary>
		public IEnumerable SelectedNodes
		{
			get
			{
				if (selectedNodes == null)
				{
					// Descends through attached entries, because a selected node can sit under an
					// attached but unselected container, and yields only the selected ones.
					EntryPredicate descend = new EntryPredicate(PartitionEntry.IsAttachedEntry);
					EntryPredicate match = new EntryPredicate(PartitionEntry.IsSelectedEntry);
					selectedNodes = new PartitionEnumerable(this, descend, match);
				}
				return selectedNodes;
			}
		}

		/// <summary>Enumerates all activated nodes.</summary>
		public IEnumerable ActiveNodes
		{
			get
			{
				if (activeNodes == null)
				{
					// Descends only through active entries, so nodes under an inactive container
					// are never reached.
					EntryPredicate descend = new EntryPredicate(PartitionEntry.IsActiveEntry);
					EntryPredicate match = new EntryPredicate(PartitionEntry.IsActiveEntry);
					activeNodes = new PartitionEnumerable(this, descend, match);
				}
				return activeNodes;
			}
		}

		/// <summary>Defines the state of a node in the partition.</summary>
		private abstract class PartitionEntry
		{
			/// <summary>The partition.</summary>
			protected readonly Partition partition;
			/// <summary>The node.</summary>
			protected readonly IStorageProvider entryName;

			/// <summary>
			/// Begin steps raise hooks and touch at most isActivating; End steps set the other
			/// flags. A range recomputed at End time therefore matches the one computed at Begin
			/// time.
			/// </summary>
			private bool isAttached;
			private bool isSelected;
			/// <summary>
			/// Set at the Begin of activation and cleared only at the Begin of deactivation, so it
			/// stays true while the entry is active; the container's activation checks read this
			/// flag.
			/// </summary>
			private bool isActivating;
			private bool isActive;

			/// <summary>
			/// Item steps with an explicit child entry. A null entry is looked up, or for attach
			/// created, from the item; the scoped overloads further down also carry the change into
			/// the child's own children.
			/// </summary>
			public abstract void BeginAttachItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void EndAttachItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void BeginDetachItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void EndDetachItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void BeginSelectItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void EndSelectItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void BeginDeselectItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void EndDeselectItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void BeginActivateItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void EndActivateItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void BeginDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry);
			public abstract void EndDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry);

			public abstract void BeginAttachRange(OwnedItemsEventArgs e);
			public abstract void EndAttachRange(OwnedItemsEventArgs e);
			public abstract void BeginDetachRange(OwnedItemsEventArgs e);
			public abstract void EndDetachRange(OwnedItemsEventArgs e);
			public abstract void BeginSelectRange(OwnedItemsEventArgs e);
			public abstract void EndSelectRange(OwnedItemsEventArgs e);
			public abstract void BeginDeselectRange(OwnedItemsEventArgs e);
			public abstract void EndDeselectRange(OwnedItemsEventArgs e);
			public abstract void BeginActivateRange(OwnedItemsEventArgs e);
			public abstract void EndActivateRange(OwnedItemsEventArgs e);
			public abstract void BeginDeactivateRange(OwnedItemsEventArgs e);
			public abstract void EndDeactivateRange(OwnedItemsEventArgs e);

			public abstract void BeginAttachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void EndAttachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void BeginDetachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void EndDetachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void BeginSelectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void EndSelectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void BeginDeselectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void EndDeselectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void BeginActivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void EndActivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void BeginDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);
			public abstract void EndDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope);

			public abstract void BeginAttachRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void EndAttachRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void BeginDetachRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void EndDetachRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void BeginSelectRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void EndSelectRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void BeginDeselectRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void EndDeselectRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void BeginActivateRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void EndActivateRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void BeginDeactivateRange(OwnedItemsEventArgs e, EntryScope scope);
			public abstract void EndDeactivateRange(OwnedItemsEventArgs e, EntryScope scope);

			/// <summary>
			/// Route methods carry an item change from this entry down through intermediate owners
			/// to the item's direct owner.
			/// </summary>
			public abstract void RouteBeginAttach(OwnedItemEventArgs e);
			public abstract void RouteEndAttach(OwnedItemEventArgs e);
			public abstract void RouteBeginDetach(OwnedItemEventArgs e);
			public abstract void RouteEndDetach(OwnedItemEventArgs e);
			public abstract void RouteBeginDeselect(OwnedItemEventArgs e);
			public abstract void RouteEndDeselect(OwnedItemEventArgs e);

			/// <summary>
			/// Number of direct children marked attached or selected; always 0 for NullEntry.
			/// </summary>
			public abstract int GetAttachedCount();
			public abstract int GetSelectedCount();

			/// <summary>
			/// Range builders return null for a missing or empty list, so callers skip the range
			/// steps with a null check.
			/// </summary>
			public abstract OwnedItemsEventArgs CreateRange(ICollection items);
			public abstract OwnedItemsEventArgs GetAllRange();
			public abstract OwnedItemsEventArgs GetAttached(ICollection items, EntryScope scope);
			public abstract OwnedItemsEventArgs GetAttached(EntryScope scope);
			public abstract OwnedItemsEventArgs GetDetached(ICollection items, EntryScope scope);
			public abstract OwnedItemsEventArgs GetDetached(EntryScope scope);
			public abstract OwnedItemsEventArgs GetSelected(ICollection items, EntryScope scope);
			public abstract OwnedItemsEventArgs GetSelected(EntryScope scope);
			public abstract OwnedItemsEventArgs GetUnselected(ICollection items, EntryScope scope);
			public abstract OwnedItemsEventArgs GetUnselected(EntryScope scope);
			public abstract OwnedItemsEventArgs GetInactive(ICollection items, EntryScope scope);
			public abstract OwnedItemsEventArgs GetInactive(EntryScope scope);
			public abstract OwnedItemsEventArgs GetActive(ICollection items, EntryScope scope);
			public abstract OwnedItemsEventArgs GetActive(EntryScope scope);

			/// <summary>
			/// Report attached, selected or active children to a binder, recursing through
			/// containers.
			/// </summary>
			public abstract void BindAttachedChildren(IStorageBinder binder);
			public abstract void UnbindAttachedChildren(IStorageBinder binder);
			public abstract void BindSelectedChildren(IStorageBinder binder);
			public abstract void UnbindSelectedChildren(IStorageBinder binder);
			public abstract void BindActiveChildren(IStorageBinder binder);
			public abstract void UnbindActiveChildren(IStorageBinder binder);

			/// <summary>Initializes an instance of the class.</summary>
			protected PartitionEntry(Partition partition, IStorageProvider entryName)
			{
				this.partition = partition;
				this.entryName = entryName;
			}

			/// <summary>The node.</summary>
			public IStorageProvider Node
			{
				get
				{
					return entryName;
				}
			}

			/// <summary>Says whether the node is attached.</summary>
			public bool IsAttached
			{
				get
				{
					return isAttached;
				}
			}

			/// <summary>Says whether the node is selected.</summary>
			public bool IsSelected
			{
				get
				{
					return isSelected;
				}
			}

			/// <summary>Says whether the node is being activated.</summary>
			public bool IsActivating
			{
				get
				{
					return isActivating;
				}
			}

			/// <summary>Says whether the node is activated.</summary>
			public bool IsActive
			{
				get
				{
					return isActive;
				}
			}

			public void SetAttached(bool value)
			{
				isAttached = value;
			}

			public void SetSelected(bool value)
			{
				isSelected = value;
			}

			public void SetActivating(bool value)
			{
				isActivating = value;
			}

			public void SetActive(bool value)
			{
				isActive = value;
			}

			/// <summary>
			/// Attaching a node raises the hooks, then Register stores the entry (and for
			/// containers subscribes to the children), then activation begins if the node is not
			/// yet active. isAttached is set only in EndAttach.
			/// </summary>
			public void BeginAttach(NodeEventArgs e)
			{
				partition.OnNameActivating(e);
				partition.OnChildAttached(e);
				this.Register();

				if (!isActive)
				{
					this.BeginActivate(e);
				}
			}

			public void EndAttach(NodeEventArgs e)
			{
				// Activation ends before the node is marked attached, mirroring the order in
				// BeginAttach.
				if (!isActive)
				{
					this.EndActivate(e);
				}

				isAttached = true;
				partition.OnChildDetached(e);
				partition.OnNameActivated(e);
			}

			public void BeginSelect(NodeEventArgs e)
			{
				partition.OnNameSelecting(e);
				partition.OnChildInserted(e);
			}

			public void EndSelect(NodeEventArgs e)
			{
				// The flag is set before the events, so their handlers already see the node as
				// selected.
				isSelected = true;
				partition.OnChildInsertedDone(e);
				partition.OnNameSelected(e);
			}

			public void BeginDeselect(NodeEventArgs e)
			{
				partition.OnNameDeselecting(e);
				partition.OnChildCleared(e);
			}

			public void EndDeselect(NodeEventArgs e)
			{
				isSelected = false;
				partition.OnChildClearedDone(e);
				partition.OnNameDeselected(e);
			}

			public void BeginDetach(NodeEventArgs e)
			{
				partition.OnNameDeactivating(e);
				partition.OnChildReparented(e);

				// Deactivation begins only for an active node; isAttached and registration change
				// only in EndDetach.
				if (isActive)
				{
					this.BeginDeactivate(e);
				}
			}

			public void EndDetach(NodeEventArgs e)
			{
				if (isActive)
				{
					this.EndDeactivate(e);
				}

				// The flag is cleared and the entry unregistered after deactivation ends; once
				// Unregister removes the entry from the store, later lookups for this node return
				// null.
				isAttached = false;
				this.Unregister();
				partition.OnChildReparentedDone(e);
				partition.OnNameDeactivated(e);
			}

			public void BeginActivate(NodeEventArgs e)
			{
				partition.OnChildActivating(e);
				isActivating = true;
			}

			public void EndActivate(NodeEventArgs e)
			{
				isActive = true;
				partition.OnChildActivated(e);
			}

			public void BeginDeactivate(NodeEventArgs e)
			{
				partition.OnChildDeactivating(e);
				isActivating = false;
			}

			public void EndDeactivate(NodeEventArgs e)
			{
				isActive = false;
				partition.OnChildDeactivated(e);
			}

			/// <summary>
			/// These forwarders pass a null entry, so ContainerEntry looks up or creates the
			/// child's entry from the item; the Route methods and the protected forwarders use
			/// them.
			/// </summary>
			public void BeginAttachItem(OwnedItemEventArgs e)
			{
				this.BeginAttachItem(e, null);
			}

			public void EndAttachItem(OwnedItemEventArgs e)
			{
				this.EndAttachItem(e, null);
			}

			public void BeginDetachItem(OwnedItemEventArgs e)
			{
				this.BeginDetachItem(e, null);
			}

			public void EndDetachItem(OwnedItemEventArgs e)
			{
				this.EndDetachItem(e, null);
			}

			public void BeginSelectItem(OwnedItemEventArgs e)
			{
				this.BeginSelectItem(e, null);
			}

			public void EndSelectItem(OwnedItemEventArgs e)
			{
				this.EndSelectItem(e, null);
			}

			public void BeginDeselectItem(OwnedItemEventArgs e)
			{
				this.BeginDeselectItem(e, null);
			}

			public void EndDeselectItem(OwnedItemEventArgs e)
			{
				this.EndDeselectItem(e, null);
			}

			public void BeginActivateItem(OwnedItemEventArgs e)
			{
				this.BeginActivateItem(e, null);
			}

			public void EndActivateItem(OwnedItemEventArgs e)
			{
				this.EndActivateItem(e, null);
			}

			public void BeginDeactivateItem(OwnedItemEventArgs e)
			{
				this.BeginDeactivateItem(e, null);
			}

			public void EndDeactivateItem(OwnedItemEventArgs e)
			{
				this.EndDeactivateItem(e, null);
			}

			/// <summary>Stores the entry in the partition.</summary>
			public virtual void Register()
			{
				partition.AddEntry(entryName, this);
			}

			/// <summary>Removes the entry from the partition.</summary>
			public virtual void Unregister()
			{
				partition.RemoveEntry(entryName);
			}

			/// <summary>
			/// Each Bind/Unbind method passes this node to binder.HandleAttach only when the
			/// matching flag is set; children are handled by the *Children methods.
			/// </summary>
			public void BindAttached(IStorageBinder binder)
			{
				if (isAttached)
				{
					binder.HandleAttach(partition, new NodeEventArgs(entryName));
				}
			}

			public void UnbindAttached(IStorageBinder binder)
			{
				if (isAttached)
				{
					binder.HandleAttach(partition, new NodeEventArgs(entryName));
				}
			}

			public void BindSelected(IStorageBinder binder)
			{
				if (isSelected)
				{
					binder.HandleAttach(partition, new NodeEventArgs(entryName));
				}
			}

			public void UnbindSelected(IStorageBinder binder)
			{
				if (isSelected)
				{
					binder.HandleAttach(partition, new NodeEventArgs(entryName));
				}
			}

			public void BindActive(IStorageBinder binder)
			{
				if (isActive)
				{
					binder.HandleAttach(partition, new NodeEventArgs(entryName));
				}
			}

			public void UnbindActive(IStorageBinder binder)
			{
				if (isActive)
				{
					binder.HandleAttach(partition, new NodeEventArgs(entryName));
				}
			}

			/// <summary>
			/// Static predicates for the enumerators; a null entry never matches.
			/// </summary>
			public static bool IsAttachedEntry(PartitionEntry entry)
			{
				return entry != null && entry.isAttached;
			}

			public static bool IsSelectedEntry(PartitionEntry entry)
			{
				return entry != null && entry.isSelected;
			}

			public static bool IsActiveEntry(PartitionEntry entry)
			{
				return entry != null && entry.isActive;
			}
		}

		/// <summary>Defines an entry of a node without children.</summary>
		private class NullEntry : PartitionEntry
		{
			/// <summary>
			/// Leaf entry: all ranges are null and both counts are 0, so callers skip range steps.
			/// Item, range and route steps throw NotSupportedException, because a leaf never acts
			/// as an owner.
			/// </summary>
			public NullEntry(Partition partition, IStorageProvider node): base(partition, node)
			{
			}

			public override int GetAttachedCount()
			{
				return 0;
			}

			public override int GetSelectedCount()
			{
				return 0;
			}

			public override OwnedItemsEventArgs CreateRange(ICollection items)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetAllRange()
			{
				return null;
			}

			public override OwnedItemsEventArgs GetAttached(ICollection items, EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetAttached(EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetDetached(ICollection items, EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetDetached(EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetSelected(ICollection items, EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetSelected(EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetUnselected(ICollection items, EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetUnselected(EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetInactive(ICollection items, EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetInactive(EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetActive(ICollection items, EntryScope scope)
			{
				return null;
			}

			public override OwnedItemsEventArgs GetActive(EntryScope scope)
			{
				return null;
			}

			public override void BeginAttachItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void EndAttachItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void BeginDetachItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void EndDetachItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void BeginSelectItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void EndSelectItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void BeginDeselectItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void EndDeselectItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void BeginActivateItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void EndActivateItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void BeginDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void EndDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				throw new NotSupportedException();
			}

			public override void BeginAttachRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void EndAttachRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void BeginDetachRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void EndDetachRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void BeginSelectRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void EndSelectRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void BeginDeselectRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void EndDeselectRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void BeginActivateRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void EndActivateRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void BeginDeactivateRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void EndDeactivateRange(OwnedItemsEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void BeginAttachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndAttachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginDetachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndDetachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginSelectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndSelectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginDeselectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndDeselectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginActivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndActivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginAttachRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndAttachRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginDetachRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndDetachRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginSelectRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndSelectRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginDeselectRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndDeselectRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginActivateRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndActivateRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void BeginDeactivateRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void EndDeactivateRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				throw new NotSupportedException();
			}

			public override void RouteBeginAttach(OwnedItemEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void RouteEndAttach(OwnedItemEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void RouteBeginDetach(OwnedItemEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void RouteEndDetach(OwnedItemEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void RouteBeginDeselect(OwnedItemEventArgs e)
			{
				throw new NotSupportedException();
			}

			public override void RouteEndDeselect(OwnedItemEventArgs e)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// A leaf has no children, so there is nothing to bind or unbind.
			/// </summary>
			public override void BindAttachedChildren(IStorageBinder binder)
			{
			}

			public override void UnbindAttachedChildren(IStorageBinder binder)
			{
			}

			public override void BindSelectedChildren(IStorageBinder binder)
			{
			}

			public override void UnbindSelectedChildren(IStorageBinder binder)
			{
			}

			public override void BindActiveChildren(IStorageBinder binder)
			{
			}

			public override void UnbindActiveChildren(IStorageBinder binder)
			{
			}
		}

		/// <summary>Defines an entry of a node that has children.</summary>
		private class ContainerEntry : PartitionEntry
		{
			/// <summary>
			/// attachedCount and selectedCount count the direct children marked attached or
			/// selected. The End steps keep them in step with those flags, and they drive
			/// FindDetachingOwner, ReleaseIfEmpty and the capacity hints.
			/// </summary>
			protected readonly INodeSource container;
			private int attachedCount;
			private int selectedCount;

			public ContainerEntry(Partition partition, INodeSource container): base(partition, container)
			{
				this.container = container;
			}

			public override void BeginAttachItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				if (entry == null)
				{
					// A null entry means the caller attaches by item only, as routing does, so a
					// fresh entry is created for the child.
					entry = partition.CreateEntry(((NodeEventArgs) e).Node());
				}
				partition.OnSubnameActivating(e);
				partition.OnItemAttached(e);
				entry.Register();
				// A child is activated along with being attached only while this container is
				// activating and the child is an inactive direct child.
				if (base.IsActivating && this.IsInactiveChild(entry))
				{
					this.BeginActivateItem(e, entry);
				}
			}

			public override void EndAttachItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				if (entry == null)
				{
					entry = partition.GetEntry(((NodeEventArgs) e).Node());
				}
				// This is the same test as in Begin. The flags it reads have not changed since
				// then, so Begin and End agree.
				if (base.IsActivating && this.IsInactiveChild(entry))
				{
					this.EndActivateItem(e, entry);
				}
				this.IncreaseAttached();
				entry.SetAttached(true);
				partition.OnItemDetached(e);
				partition.OnSubnameActivated(e);
			}

			public override void BeginAttachRange(OwnedItemsEventArgs e)
			{
				partition.OnRangeActivating(e);
				partition.OnStateAttached(e);
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					// A fresh entry is created and registered for every item, so callers pass only
					// items that are not attached yet.
					partition.CreateEntry(child).Register();
				}
				// If this container is activating, the inactive items are activated inside the
				// attach bracket.
				if (base.IsActivating)
				{
					OwnedItemsEventArgs range = this.GetInactive(((CollectionEventArgs) e).Items, EntryScope.Own);
					if (range != null)
					{
						this.BeginActivateRange(range);
					}
				}
			}

			public override void EndAttachRange(OwnedItemsEventArgs e)
			{
				if (base.IsActivating)
				{
					OwnedItemsEventArgs range = this.GetInactive(((CollectionEventArgs) e).Items, EntryScope.Own);
					if (range != null)
					{
						this.EndActivateRange(range);
					}
				}
				// The whole item count is added, which stays correct only because callers pass
				// detached items alone.
				this.IncreaseAttached(((CollectionEventArgs) e).Items.Count);
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					partition.GetEntry(child).SetAttached(true);
				}
				partition.OnStateDetached(e);
				partition.OnRangeActivated(e);
			}

			public override void BeginSelectItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				// Only raises hooks; the flag and counter change in EndSelectItem.
				partition.OnSubnameSelecting(e);
				partition.OnItemInserted(e);
			}

			public override void EndSelectItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				if (entry == null)
				{
					entry = partition.GetEntry(((NodeEventArgs) e).Node());
				}
				this.IncreaseSelected();
				entry.SetSelected(true);
				partition.OnItemInsertedDone(e);
				partition.OnSubnameSelected(e);
			}

			public override void BeginSelectRange(OwnedItemsEventArgs e)
			{
				partition.OnRangeSelecting(e);
				partition.OnStateInserted(e);
			}

			public override void EndSelectRange(OwnedItemsEventArgs e)
			{
				// The whole item count is added; callers pass only unselected children.
				this.IncreaseSelected(((CollectionEventArgs) e).Items.Count);
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					partition.GetEntry(child).SetSelected(true);
				}
				partition.OnStateInsertedDone(e);
				partition.OnRangeSelected(e);
			}

			public override void BeginDeselectItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				partition.OnSubnameDeselecting(e);
				partition.OnItemCleared(e);
			}

			public override void EndDeselectItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				if (entry == null)
				{
					entry = partition.GetEntry(((NodeEventArgs) e).Node());
				}
				entry.SetSelected(false);
				this.DecreaseSelected();
				partition.OnItemClearedDone(e);
				partition.OnSubnameDeselected(e);
			}

			public override void BeginDeselectRange(OwnedItemsEventArgs e)
			{
				partition.OnRangeDeselecting(e);
				partition.OnStateCleared(e);
			}

			public override void EndDeselectRange(OwnedItemsEventArgs e)
			{
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					partition.GetEntry(child).SetSelected(false);
				}
				this.DecreaseSelected(((CollectionEventArgs) e).Items.Count);
				partition.OnStateClearedDone(e);
				partition.OnRangeDeselected(e);
			}

			public override void BeginDetachItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				if (entry == null)
				{
					entry = partition.GetEntry(((NodeEventArgs) e).Node());
				}
				partition.OnSubnameDeactivating(e);
				partition.OnItemReparented(e);
				// The child is deactivated only when both this container and the child are active.
				if (base.IsActive && this.IsActiveChild(entry))
				{
					this.BeginDeactivateItem(e, entry);
				}
			}

			public override void EndDetachItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				if (entry == null)
				{
					entry = partition.GetEntry(((NodeEventArgs) e).Node());
				}
				if (base.IsActive && this.IsActiveChild(entry))
				{
					this.EndDeactivateItem(e, entry);
				}
				entry.SetAttached(false);
				// Unregister removes the child's entry and, for a container child, its collection
				// subscriptions.
				entry.Unregister();
				this.DecreaseAttached();
				partition.OnItemReparentedDone(e);
				partition.OnSubnameDeactivated(e);
			}

			public override void BeginDetachRange(OwnedItemsEventArgs e)
			{
				partition.OnRangeDeactivating(e);
				partition.OnStateReparented(e);
				if (base.IsActive)
				{
					// The items that are active are deactivated inside the detach bracket; the
					// scope has no effect on this filter.
					OwnedItemsEventArgs range = this.GetActive(((CollectionEventArgs) e).Items, EntryScope.Inherited);
					if (range != null)
					{
						this.BeginDeactivateRange(range);
					}
				}
			}

			public override void EndDetachRange(OwnedItemsEventArgs e)
			{
				if (base.IsActive)
				{
					OwnedItemsEventArgs range = this.GetActive(((CollectionEventArgs) e).Items, EntryScope.Inherited);
					if (range != null)
					{
						this.EndDeactivateRange(range);
					}
				}
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					PartitionEntry entry = partition.GetEntry(child);
					entry.SetAttached(false);
					entry.Unregister();
				}
				// The count is reduced by the full list length, matching callers that pass
				// attached items only.
				this.DecreaseAttached(((CollectionEventArgs) e).Items.Count);
				partition.OnStateReparentedDone(e);
				partition.OnRangeDeactivated(e);
			}

			public override void BeginActivateItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				// The activation steps set flags directly on child entries and never touch the
				// counters.
				partition.OnItemActivating(e);
				entry.SetActivating(true);
			}

			public override void EndActivateItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				entry.SetActive(true);
				partition.OnItemActivated(e);
			}

			public override void BeginActivateRange(OwnedItemsEventArgs e)
			{
				partition.OnStateActivating(e);
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					partition.GetEntry(child).SetActivating(true);
				}
			}

			public override void EndActivateRange(OwnedItemsEventArgs e)
			{
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					partition.GetEntry(child).SetActive(true);
				}
				partition.OnStateActivated(e);
			}

			public override void BeginDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				partition.OnItemDeactivating(e);
				entry.SetActivating(false);
			}

			public override void EndDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry)
			{
				entry.SetActive(false);
				partition.OnItemDeactivated(e);
			}

			public override void BeginDeactivateRange(OwnedItemsEventArgs e)
			{
				partition.OnStateDeactivating(e);
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					partition.GetEntry(child).SetActivating(false);
				}
			}

			public override void EndDeactivateRange(OwnedItemsEventArgs e)
			{
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					partition.GetEntry(child).SetActive(false);
				}
				partition.OnStateDeactivated(e);
			}

			private int AttachedCapacity(ICollection items)
			{
				// Capacity hints for the result lists, clamped to between 0 and items.Count.
				// Example: 10 items, attachedCount 3 and 12 children give an attached hint of 3
				// and a detached hint of min(10, 12-3) = 9. The lists still grow if a hint is too
				// small.
				return Math.Max(0, Math.Min(items.Count, attachedCount));
			}

			private int DetachedCapacity(ICollection items)
			{
				return Math.Max(0, Math.Min(items.Count, container.GetOwner().Count - attachedCount));
			}

			private int SelectedCapacity(ICollection items)
			{
				return Math.Max(0, Math.Min(items.Count, selectedCount));
			}

			private int UnselectedCapacity(ICollection items)
			{
				return Math.Max(0, Math.Min(items.Count, container.GetOwner().Count - selectedCount));
			}

			private bool IsAttachedChild(PartitionEntry entry)
			{
				return entry != null && entry.IsAttached;
			}

			private bool IsDetachedChild(PartitionEntry entry)
			{
				return entry == null || !entry.IsAttached;
			}

			private bool IsSelectedChild(PartitionEntry entry)
			{
				return entry != null && entry.IsSelected;
			}

			private bool IsUnselectedChild(PartitionEntry entry)
			{
				return entry == null || !entry.IsSelected;
			}

			private bool IsInactiveChild(PartitionEntry entry)
			{
				// Only direct children of this container qualify, so activation never skips a
				// level.
				return entry != null && !entry.IsActive && entry.Node.Owner() == container;
			}

			private bool IsActiveChild(PartitionEntry entry)
			{
				return entry != null && entry.IsActive;
			}

			private ICollection FilterAttached(ICollection items, EntryScope scope)
			{
				// A null list passes through as null.
				if (items == null)
				{
					return items;
				}
				// A selected container's children are all attached, so the filter answers without
				// lookups. Children scope is what the add handlers pass for new children, which
				// are not attached yet, so in that case it yields none.
				if (base.IsSelected)
				{
					if (scope != EntryScope.Children)
					{
						return items;
					}
					return null;
				}
				// Otherwise each child's entry is checked; the list is created on the first match,
				// and no match returns null.
				IList result = null;
				foreach (IStorageProvider child in items)
				{
					PartitionEntry entry = partition.GetEntry(child);
					if (this.IsAttachedChild(entry))
					{
						if (result == null)
						{
							result = new ArrayList(this.AttachedCapacity(items));
						}
						result.Add(child);
					}
				}
				return result;
			}

			private ICollection FilterDetached(ICollection items, EntryScope scope)
			{
				if (items == null)
				{
					return items;
				}
				// Mirror of FilterAttached: for a selected container, only Children scope yields
				// the items, and then all of them.
				if (base.IsSelected)
				{
					if (scope != EntryScope.Children)
					{
						return null;
					}
					return items;
				}
				IList result = null;
				foreach (IStorageProvider child in items)
				{
					PartitionEntry entry = partition.GetEntry(child);
					if (this.IsDetachedChild(entry))
					{
						if (result == null)
						{
							result = new ArrayList(this.DetachedCapacity(items));
						}
						result.Add(child);
					}
				}
				return result;
			}

			private ICollection FilterSelected(ICollection items, EntryScope scope)
			{
				if (items == null)
				{
					return items;
				}
				// For a selected container every child counts as selected, except under Children
				// scope, where the items are newcomers.
				if (base.IsSelected)
				{
					if (scope != EntryScope.Children)
					{
						return items;
					}
					return null;
				}
				IList result = null;
				foreach (IStorageProvider child in items)
				{
					PartitionEntry entry = partition.GetEntry(child);
					if (this.IsSelectedChild(entry))
					{
						if (result == null)
						{
							result = new ArrayList(this.SelectedCapacity(items));
						}
						result.Add(child);
					}
				}
				return result;
			}

			private ICollection FilterUnselected(ICollection items, EntryScope scope)
			{
				if (items == null)
				{
					return items;
				}
				// Mirror of FilterSelected: for a selected container, only newcomers under
				// Children scope count as unselected.
				if (base.IsSelected)
				{
					if (scope != EntryScope.Children)
					{
						return null;
					}
					return items;
				}
				IList result = null;
				foreach (IStorageProvider child in items)
				{
					PartitionEntry entry = partition.GetEntry(child);
					if (this.IsUnselectedChild(entry))
					{
						if (result == null)
						{
							result = new ArrayList(this.UnselectedCapacity(items));
						}
						result.Add(child);
					}
				}
				return result;
			}

			private ICollection FilterInactive(ICollection items, EntryScope scope)
			{
				if (items == null)
				{
					return items;
				}
				// The activation filters ignore scope and the selection shortcut and check each
				// child's entry.
				IList result = null;
				foreach (IStorageProvider child in items)
				{
					PartitionEntry entry = partition.GetEntry(child);
					if (this.IsInactiveChild(entry))
					{
						if (result == null)
						{
							result = new ArrayList(items.Count);
						}
						result.Add(child);
					}
				}
				return result;
			}

			private ICollection FilterActive(ICollection items, EntryScope scope)
			{
				if (items == null)
				{
					return items;
				}
				IList result = null;
				foreach (IStorageProvider child in items)
				{
					PartitionEntry entry = partition.GetEntry(child);
					if (this.IsActiveChild(entry))
					{
						if (result == null)
						{
							result = new ArrayList(items.Count);
						}
						result.Add(child);
					}
				}
				return result;
			}

			public override OwnedItemsEventArgs CreateRange(ICollection items)
			{
				// Empty and null lists become null, so no events are raised for an empty range.
				if (items == null || items.Count <= 0)
				{
					return null;
				}
				return new OwnedItemsEventArgs(container, items);
			}

			public override OwnedItemsEventArgs GetAllRange()
			{
				// Covers all children, whatever their state.
				return this.CreateRange(container.GetOwner());
			}

			public override OwnedItemsEventArgs GetAttached(ICollection items, EntryScope scope)
			{
				return this.CreateRange(this.FilterAttached(items, scope));
			}

			public override OwnedItemsEventArgs GetAttached(EntryScope scope)
			{
				return this.CreateRange(this.FilterAttached(container.GetOwner(), scope));
			}

			public override OwnedItemsEventArgs GetDetached(ICollection items, EntryScope scope)
			{
				return this.CreateRange(this.FilterDetached(items, scope));
			}

			public override OwnedItemsEventArgs GetDetached(EntryScope scope)
			{
				return this.CreateRange(this.FilterDetached(container.GetOwner(), scope));
			}

			public override OwnedItemsEventArgs GetSelected(ICollection items, EntryScope scope)
			{
				return this.CreateRange(this.FilterSelected(items, scope));
			}

			public override OwnedItemsEventArgs GetSelected(EntryScope scope)
			{
				return this.CreateRange(this.FilterSelected(container.GetOwner(), scope));
			}

			public override OwnedItemsEventArgs GetUnselected(ICollection items, EntryScope scope)
			{
				return this.CreateRange(this.FilterUnselected(items, scope));
			}

			public override OwnedItemsEventArgs GetUnselected(EntryScope scope)
			{
				return this.CreateRange(this.FilterUnselected(container.GetOwner(), scope));
			}

			public override OwnedItemsEventArgs GetInactive(ICollection items, EntryScope scope)
			{
				return this.CreateRange(this.FilterInactive(items, scope));
			}

			public override OwnedItemsEventArgs GetInactive(EntryScope scope)
			{
				return this.CreateRange(this.FilterInactive(container.GetOwner(), scope));
			}

			public override OwnedItemsEventArgs GetActive(ICollection items, EntryScope scope)
			{
				return this.CreateRange(this.FilterActive(items, scope));
			}

			public override OwnedItemsEventArgs GetActive(EntryScope scope)
			{
				return this.CreateRange(this.FilterActive(container.GetOwner(), scope));
			}

			public override int GetAttachedCount()
			{
				return attachedCount;
			}

			public override int GetSelectedCount()
			{
				return selectedCount;
			}

			public override void BeginAttachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				// Attaches the child if needed, then the child's own unselected children through
				// its scoped range step, which recurses into container grandchildren. A leaf child
				// yields a null range.
				if (!entry.IsAttached)
				{
					this.BeginAttachItem(e, entry);
				}
				OwnedItemsEventArgs range = entry.GetUnselected(scope);
				if (range != null)
				{
					entry.BeginAttachRange(range, scope);
				}
			}

			public override void EndAttachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				// Recomputes the same range as Begin, because Begin steps change no attached or
				// selected flags.
				OwnedItemsEventArgs range = entry.GetUnselected(scope);
				if (range != null)
				{
					entry.EndAttachRange(range, scope);
				}
				if (!entry.IsAttached)
				{
					this.EndAttachItem(e, entry);
				}
			}

			public override void BeginDetachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				// The child itself forms the outer bracket, and its attached descendants the inner
				// one.
				this.BeginDetachItem(e, entry);
				OwnedItemsEventArgs range = entry.GetAttached(scope);
				if (range != null)
				{
					entry.BeginDetachRange(range, scope);
				}
			}

			public override void EndDetachItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				OwnedItemsEventArgs range = entry.GetAttached(scope);
				if (range != null)
				{
					entry.EndDetachRange(range, scope);
				}
				this.EndDetachItem(e, entry);
			}

			public override void BeginSelectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				// Selects the child, then its unselected children through the scoped range step.
				this.BeginSelectItem(e, entry);
				OwnedItemsEventArgs range = entry.GetUnselected(scope);
				if (range != null)
				{
					entry.BeginSelectRange(range, scope);
				}
			}

			public override void EndSelectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				OwnedItemsEventArgs range = entry.GetUnselected(scope);
				if (range != null)
				{
					entry.EndSelectRange(range, scope);
				}
				this.EndSelectItem(e, entry);
			}

			public override void BeginDeselectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				// The child's own deselection is bracketed only when it is selected; its attached
				// descendants are deselected regardless.
				if (entry.IsSelected)
				{
					this.BeginDeselectItem(e, entry);
				}
				OwnedItemsEventArgs range = entry.GetAttached(scope);
				if (range != null)
				{
					entry.BeginDeselectRange(range, scope);
				}
			}

			public override void EndDeselectItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				OwnedItemsEventArgs range = entry.GetAttached(scope);
				if (range != null)
				{
					entry.EndDeselectRange(range, scope);
				}
				if (entry.IsSelected)
				{
					this.EndDeselectItem(e, entry);
				}
			}

			public override void BeginAttachRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				// Attaches the items of the list that are still detached, then descends into each
				// container item to attach its unselected children with the same scope.
				OwnedItemsEventArgs range = this.GetDetached(((CollectionEventArgs) e).Items, scope);
				if (range != null)
				{
					this.BeginAttachRange(range);
				}
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetUnselected(scope);
						if (childRange != null)
						{
							entry.BeginAttachRange(childRange, scope);
						}
					}
				}
			}

			public override void EndAttachRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				OwnedItemsEventArgs range;
				// Inner levels end first and this level last, reversing the Begin order.
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetUnselected(scope);
						if (childRange != null)
						{
							entry.EndAttachRange(childRange, scope);
						}
					}
				}
				range = this.GetDetached(((CollectionEventArgs) e).Items, scope);
				if (range != null)
				{
					this.EndAttachRange(range);
				}
			}

			public override void BeginDetachRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				// Unlike attach, the whole list is detached without filtering; callers pass
				// attached items only.
				this.BeginDetachRange(e);
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetAttached(scope);
						if (childRange != null)
						{
							entry.BeginDetachRange(childRange, scope);
						}
					}
				}
			}

			public override void EndDetachRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetAttached(scope);
						if (childRange != null)
						{
							entry.EndDetachRange(childRange, scope);
						}
					}
				}
				this.EndDetachRange(e);
			}

			public override void BeginSelectRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				// Selects the whole list, then the unselected children of each container item.
				this.BeginSelectRange(e);
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetUnselected(scope);
						if (childRange != null)
						{
							entry.BeginSelectRange(childRange, scope);
						}
					}
				}
			}

			public override void EndSelectRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetUnselected(scope);
						if (childRange != null)
						{
							entry.EndSelectRange(childRange, scope);
						}
					}
				}
				this.EndSelectRange(e);
			}

			public override void BeginDeselectRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				// Only the selected items are deselected at this level, while the attached
				// children of every container item are still visited.
				OwnedItemsEventArgs range = this.GetSelected(((CollectionEventArgs) e).Items, scope);
				if (range != null)
				{
					this.BeginDeselectRange(range);
				}
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetAttached(scope);
						if (childRange != null)
						{
							entry.BeginDeselectRange(childRange, scope);
						}
					}
				}
			}

			public override void EndDeselectRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				OwnedItemsEventArgs range;
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetAttached(scope);
						if (childRange != null)
						{
							entry.EndDeselectRange(childRange, scope);
						}
					}
				}
				range = this.GetSelected(((CollectionEventArgs) e).Items, scope);
				if (range != null)
				{
					this.EndDeselectRange(range);
				}
			}

			public override void BeginActivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				// Activates the child, then its inactive direct children through the scoped range
				// steps.
				this.BeginActivateItem(e, entry);
				OwnedItemsEventArgs range = entry.GetInactive(scope);
				if (range != null)
				{
					entry.BeginActivateRange(range, scope);
				}
			}

			public override void EndActivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				OwnedItemsEventArgs range = entry.GetInactive(scope);
				if (range != null)
				{
					entry.EndActivateRange(range, scope);
				}
				this.EndActivateItem(e, entry);
			}

			public override void BeginDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				this.BeginDeactivateItem(e, entry);
				OwnedItemsEventArgs range = entry.GetActive(scope);
				if (range != null)
				{
					entry.BeginDeactivateRange(range, scope);
				}
			}

			public override void EndDeactivateItem(OwnedItemEventArgs e, PartitionEntry entry, EntryScope scope)
			{
				OwnedItemsEventArgs range = entry.GetActive(scope);
				if (range != null)
				{
					entry.EndDeactivateRange(range, scope);
				}
				this.EndDeactivateItem(e, entry);
			}

			public override void BeginActivateRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				// Activates the list, then descends into container items for their inactive
				// children.
				this.BeginActivateRange(e);
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetInactive(scope);
						if (childRange != null)
						{
							entry.BeginActivateRange(childRange, scope);
						}
					}
				}
			}

			public override void EndActivateRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetInactive(scope);
						if (childRange != null)
						{
							entry.EndActivateRange(childRange, scope);
						}
					}
				}
				this.EndActivateRange(e);
			}

			public override void BeginDeactivateRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				// Deactivates the list, then descends into container items for their active
				// children.
				this.BeginDeactivateRange(e);
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetActive(scope);
						if (childRange != null)
						{
							entry.BeginDeactivateRange(childRange, scope);
						}
					}
				}
			}

			public override void EndDeactivateRange(OwnedItemsEventArgs e, EntryScope scope)
			{
				foreach (IStorageProvider child in ((CollectionEventArgs) e).Items)
				{
					if (child is INodeSource)
					{
						PartitionEntry entry = partition.GetEntry(child);
						OwnedItemsEventArgs childRange = entry.GetActive(scope);
						if (childRange != null)
						{
							entry.EndDeactivateRange(childRange, scope);
						}
					}
				}
				this.EndDeactivateRange(e);
			}

			public override void RouteBeginAttach(OwnedItemEventArgs e)
			{
				// e.Node() is the item's owner. If it is this container, the item is attached
				// here; otherwise the owner is first routed into place from this container and
				// then attaches the item, so the Begins run top-down. Example: this is A with
				// chain A > B > C: A attaches B, then B attaches C. A null owner means the chain
				// never reached this container, and InvalidOperationException is thrown.
				INodeSource owner = e.Node();
				if (owner == null)
				{
					throw new InvalidOperationException();
				}
				if (owner == container)
				{
					this.BeginAttachItem(e);
					return;
				}
				OwnedItemEventArgs ownerArgs = new OwnedItemEventArgs(owner.Owner(), owner);
				this.RouteBeginAttach(ownerArgs);
				partition.GetEntry(owner).BeginAttachItem(e);
			}

			public override void RouteEndAttach(OwnedItemEventArgs e)
			{
				// The Ends run bottom-up: with A > B > C, B ends C first, then A ends B.
				INodeSource owner = e.Node();
				if (owner == null)
				{
					throw new InvalidOperationException();
				}
				if (owner == container)
				{
					this.EndAttachItem(e);
					return;
				}
				partition.GetEntry(owner).EndAttachItem(e);
				OwnedItemEventArgs ownerArgs = new OwnedItemEventArgs(owner.Owner(), owner);
				this.RouteEndAttach(ownerArgs);
			}

			public override void RouteBeginDetach(OwnedItemEventArgs e)
			{
				// Same top-down routing as RouteBeginAttach, for detachment.
				INodeSource owner = e.Node();
				if (owner == null)
				{
					throw new InvalidOperationException();
				}
				if (owner == container)
				{
					this.BeginDetachItem(e);
					return;
				}
				OwnedItemEventArgs ownerArgs = new OwnedItemEventArgs(owner.Owner(), owner);
				this.RouteBeginDetach(ownerArgs);
				partition.GetEntry(owner).BeginDetachItem(e);
			}

			public override void RouteEndDetach(OwnedItemEventArgs e)
			{
				// Same bottom-up order as RouteEndAttach, for detachment.
				INodeSource owner = e.Node();
				if (owner == null)
				{
					throw new InvalidOperationException();
				}
				if (owner == container)
				{
					this.EndDetachItem(e);
					return;
				}
				partition.GetEntry(owner).EndDetachItem(e);
				OwnedItemEventArgs ownerArgs = new OwnedItemEventArgs(owner.Owner(), owner);
				this.RouteEndDetach(ownerArgs);
			}

			public override void RouteBeginDeselect(OwnedItemEventArgs e)
			{
				// Same top-down routing, for deselection; each intermediate owner is deselected in
				// turn.
				INodeSource owner = e.Node();
				if (owner == null)
				{
					throw new InvalidOperationException();
				}
				if (owner == container)
				{
					this.BeginDeselectItem(e);
					return;
				}
				OwnedItemEventArgs ownerArgs = new OwnedItemEventArgs(owner.Owner(), owner);
				this.RouteBeginDeselect(ownerArgs);
				partition.GetEntry(owner).BeginDeselectItem(e);
			}

			public override void RouteEndDeselect(OwnedItemEventArgs e)
			{
				// Bottom-up end of deselection, where EndDeselectItem clears the flags and reduces
				// the counts.
				INodeSource owner = e.Node();
				if (owner == null)
				{
					throw new InvalidOperationException();
				}
				if (owner == container)
				{
					this.EndDeselectItem(e);
					return;
				}
				partition.GetEntry(owner).EndDeselectItem(e);
				OwnedItemEventArgs ownerArgs = new OwnedItemEventArgs(owner.Owner(), owner);
				this.RouteEndDeselect(ownerArgs);
			}

			public override void BindAttachedChildren(IStorageBinder binder)
			{
				// Gives the binder this container's attached children as one list, then descends
				// into each container among them.
				OwnedItemsEventArgs range = this.GetAttached(EntryScope.All);
				if (range != null)
				{
					binder.HandleAttachList(partition, range);
					foreach (IStorageProvider child in ((CollectionEventArgs) range).Items)
					{
						if (child is INodeSource)
						{
							partition.GetEntry(child).BindAttachedChildren(binder);
						}
					}
				}
			}

			public override void UnbindAttachedChildren(IStorageBinder binder)
			{
				// The children's lists are unbound before this container's own list, the reverse
				// of binding.
				OwnedItemsEventArgs range = this.GetAttached(EntryScope.All);
				if (range != null)
				{
					foreach (IStorageProvider child in ((CollectionEventArgs) range).Items)
					{
						if (child is INodeSource)
						{
							partition.GetEntry(child).UnbindAttachedChildren(binder);
						}
					}
					binder.HandleAttachList(partition, range);
				}
			}

			public override void BindSelectedChildren(IStorageBinder binder)
			{
				// Descends through all attached children but reports only the selected ones.
				OwnedItemsEventArgs range = this.GetAttached(EntryScope.All);
				if (range != null)
				{
					OwnedItemsEventArgs selected = this.GetSelected(((CollectionEventArgs) range).Items, EntryScope.All);
					if (selected != null)
					{
						binder.HandleAttachList(partition, selected);
					}
					foreach (IStorageProvider child in ((CollectionEventArgs) range).Items)
					{
						if (child is INodeSource)
						{
							partition.GetEntry(child).BindSelectedChildren(binder);
						}
					}
				}
			}

			public override void UnbindSelectedChildren(IStorageBinder binder)
			{
				OwnedItemsEventArgs range = this.GetAttached(EntryScope.All);
				if (range != null)
				{
					OwnedItemsEventArgs selected;
					foreach (IStorageProvider child in ((CollectionEventArgs) range).Items)
					{
						if (child is INodeSource)
						{
							partition.GetEntry(child).UnbindSelectedChildren(binder);
						}
					}
					selected = this.GetSelected(((CollectionEventArgs) range).Items, EntryScope.All);
					if (selected != null)
					{
						binder.HandleAttachList(partition, selected);
					}
				}
			}

			public override void BindActiveChildren(IStorageBinder binder)
			{
				// Reports, and descends through, active children only.
				OwnedItemsEventArgs range = this.GetActive(EntryScope.All);
				if (range != null)
				{
					binder.HandleAttachList(partition, range);
					foreach (IStorageProvider child in ((CollectionEventArgs) range).Items)
					{
						if (child is INodeSource)
						{
							partition.GetEntry(child).BindActiveChildren(binder);
						}
					}
				}
			}

			public override void UnbindActiveChildren(IStorageBinder binder)
			{
				OwnedItemsEventArgs range = this.GetActive(EntryScope.All);
				if (range != null)
				{
					foreach (IStorageProvider child in ((CollectionEventArgs) range).Items)
					{
						if (child is INodeSource)
						{
							partition.GetEntry(child).UnbindActiveChildren(binder);
						}
					}
					binder.HandleAttachList(partition, range);
				}
			}

			/// <summary>Stores the entry and listens to the child collection.</summary>
			public override void Register()
			{
				// The entry is stored first, then the child collection is watched.
				// IStorageListener is preferred and INodeCollection used otherwise; a collection
				// offering neither is not watched.
				base.Register();
				IStorageListener listener = (object) container.GetOwner() as IStorageListener;
				if (listener != null)
				{
					listener.AddItemAdded(new ItemAddedHandler(this.OnItemAdded));
					listener.AddItemRemoved(new ItemAddedHandler(this.OnItemRemoved));
					listener.AddRecordRemoved(new RecordRemovedHandler(this.OnRangeAdded));
					listener.AddRecordCleared(new RecordRemovedHandler(this.OnRangeRemoved));
					return;
				}
				INodeCollection collection = (object) container.GetOwner() as INodeCollection;
				if (collection != null)
				{
					collection.AddAttached(new ItemChangedHandler(this.OnIndexedItemAdded));
					collection.AddDetached(new ItemChangedHandler(this.OnIndexedItemRemoved));
				}
			}

			/// <summary>Stops listening to the child collection and removes the entry.</summary>
			public override void Unregister()
			{
				// Removal uses new delegate instances; .NET delegates compare equal when their
				// target and method match, so these remove the handlers added in Register. The
				// same interface preference as in Register decides which set is removed.
				IStorageListener listener = (object) container.GetOwner() as IStorageListener;
				if (listener != null)
				{
					listener.RemoveItemAdded(new ItemAddedHandler(this.OnItemAdded));
					listener.RemoveItemRemoved(new ItemAddedHandler(this.OnItemRemoved));
					listener.RemoveRecordRemoved(new RecordRemovedHandler(this.OnRangeAdded));
					listener.RemoveRecordCleared(new RecordRemovedHandler(this.OnRangeRemoved));
				}
				else
				{
					INodeCollection collection = (object) container.GetOwner() as INodeCollection;
					if (collection != null)
					{
						collection.RemoveAttached(new ItemChangedHandler(this.OnIndexedItemAdded));
						collection.RemoveDetached(new ItemChangedHandler(this.OnIndexedItemRemoved));
					}
				}
				base.Unregister();
			}

			private void OnIndexedItemAdded(object sender, IndexedItem e)
			{
				// These adapters feed both collection styles into the same Handle methods.
				this.HandleItemAdded(e);
			}

			private void OnIndexedItemRemoved(object sender, IndexedItem e)
			{
				this.HandleItemRemoved(e);
			}

			private void OnItemAdded(object sender, NodeEventArgs e)
			{
				this.HandleItemAdded(e);
			}

			private void OnItemRemoved(object sender, NodeEventArgs e)
			{
				this.HandleItemRemoved(e);
			}

			private void OnRangeAdded(object sender, CollectionEventArgs e)
			{
				this.HandleRangeAdded(e);
			}

			private void OnRangeRemoved(object sender, CollectionEventArgs e)
			{
				this.HandleRangeRemoved(e);
			}

			private void HandleItemAdded(NodeEventArgs e)
			{
				// With attaching enabled, a new child joins the partition only when this container
				// is selected. It is then attached and selected, with its own children, inside one
				// nested update; an unselected container ignores it.
				if (partition.CanAttach())
				{
					if (base.IsSelected)
					{
						PartitionEntry entry = partition.CreateEntry(e.Node());
						OwnedItemEventArgs args = new OwnedItemEventArgs(container, e.Node());
						partition.NotifyMessage("Add a subname to the partition", true);
						partition.TryActivate();
						this.BeginAttachItem(args, entry, EntryScope.Children);
						this.EndAttachItem(args, entry, EntryScope.Children);
						this.BeginSelectItem(args, entry, EntryScope.Children);
						this.EndSelectItem(args, entry, EntryScope.Children);
						partition.EnsureNotActive();
						partition.NotifyEmpty();
						return;
					}
				}
				else if (base.IsActivating)
				{
					// With attaching disabled, only activation follows: a new child that already
					// has an inactive entry is activated while this container is activating.
					PartitionEntry entry = partition.GetEntry(e.Node());
					if (this.IsInactiveChild(entry))
					{
						OwnedItemEventArgs args = new OwnedItemEventArgs(container, e.Node());
						this.BeginActivateItem(args, entry, EntryScope.Own);
						this.EndActivateItem(args, entry, EntryScope.Own);
					}
				}
			}

			private void HandleRangeAdded(CollectionEventArgs e)
			{
				// Range version of HandleItemAdded: a selected container attaches and selects the
				// whole added list, and an unselected one ignores it.
				if (partition.CanAttach())
				{
					if (base.IsSelected)
					{
						OwnedItemsEventArgs range = new OwnedItemsEventArgs(container, e.Items);
						partition.NotifyMessage("Add a subrange to the partition", true);
						partition.TryActivate();
						this.BeginAttachRange(range, EntryScope.Children);
						this.EndAttachRange(range, EntryScope.Children);
						this.BeginSelectRange(range, EntryScope.Children);
						this.EndSelectRange(range, EntryScope.Children);
						partition.EnsureNotActive();
						partition.NotifyEmpty();
						return;
					}
				}
				else if (base.IsActivating)
				{
					// With attaching disabled, only the items with inactive entries are activated.
					OwnedItemsEventArgs range = this.GetInactive(e.Items, EntryScope.Own);
					if (range != null)
					{
						this.BeginActivateRange(range, EntryScope.Own);
						this.EndActivateRange(range, EntryScope.Own);
					}
				}
			}

			private void HandleItemRemoved(NodeEventArgs e)
			{
				// A removed child that has an entry is deselected and detached with its
				// descendants inside one nested update; a child without an entry changes nothing.
				// ReleaseIfEmpty may then drop this container as well.
				if (partition.CanAttach())
				{
					PartitionEntry entry = partition.GetEntry(e.Node());
					if (entry != null)
					{
						OwnedItemEventArgs args = new OwnedItemEventArgs(container, e.Node());
						partition.NotifyMessage("Remove a subname from the partition", true);
						partition.EndSuspend();
						this.BeginDeselectItem(args, entry, EntryScope.Descendants);
						this.EndDeselectItem(args, entry, EntryScope.Descendants);
						this.BeginDetachItem(args, entry, EntryScope.Descendants);
						this.EndDetachItem(args, entry, EntryScope.Descendants);
						partition.BeginSuspend();
						partition.NotifyEmpty();
						this.ReleaseIfEmpty();
						return;
					}
				}
				else if (base.IsActive)
				{
					// With attaching disabled, an active removed child is only deactivated, and
					// its entry stays.
					PartitionEntry entry = partition.GetEntry(e.Node());
					if (this.IsActiveChild(entry))
					{
						OwnedItemEventArgs args = new OwnedItemEventArgs(container, e.Node());
						this.BeginDeactivateItem(args, entry, EntryScope.Inherited);
						this.EndDeactivateItem(args, entry, EntryScope.Inherited);
					}
				}
			}

			private void HandleRangeRemoved(CollectionEventArgs e)
			{
				if (partition.CanAttach())
				{
					// Only the attached items of the removed list are processed; for a selected
					// container, that is the whole list.
					OwnedItemsEventArgs range = this.GetAttached(e.Items, EntryScope.Descendants);
					if (range != null)
					{
						partition.NotifyMessage("Remove a subrange from the partition", true);
						partition.EndSuspend();
						this.BeginDeselectRange(range, EntryScope.Descendants);
						this.EndDeselectRange(range, EntryScope.Descendants);
						this.BeginDetachRange(range, EntryScope.Descendants);
						this.EndDetachRange(range, EntryScope.Descendants);
						partition.BeginSuspend();
						partition.NotifyEmpty();
						this.ReleaseIfEmpty();
						return;
					}
				}
				else if (base.IsActive)
				{
					OwnedItemsEventArgs range = this.GetActive(e.Items, EntryScope.Inherited);
					if (range != null)
					{
						this.BeginDeactivateRange(range, EntryScope.Inherited);
						this.EndDeactivateRange(range, EntryScope.Inherited);
					}
				}
			}

			private void ReleaseIfEmpty()
			{
				// An unselected container that has lost its last attached child is removed through
				// Deactivate, which may also detach owners above it. A selected container stays
				// even when it is empty.
				if (partition.CanAttach() && !base.IsSelected && attachedCount == 0)
				{
					partition.NotifyMessage("Release a name for the partition", true);
					partition.EndSuspend();
					partition.Deactivate(container, this);
					partition.BeginSuspend();
					partition.NotifyEmpty();
				}
			}

			private void IncreaseAttached()
			{
				// The counters have no bounds checks; they stay accurate only while every change
				// is matched by the flag change on the same children.
				attachedCount++;
			}

			private void IncreaseAttached(int count)
			{
				attachedCount += count;
			}

			private void IncreaseSelected()
			{
				selectedCount++;
			}

			private void IncreaseSelected(int count)
			{
				selectedCount += count;
			}

			private void DecreaseAttached()
			{
				attachedCount--;
			}

			private void DecreaseAttached(int count)
			{
				attachedCount -= count;
			}

			private void DecreaseSelected()
			{
				selectedCount--;
			}

			private void DecreaseSelected(int count)
			{
				selectedCount -= count;
			}
		}

		/// <summary>Enumerates the nodes of the partition that satisfy a predicate.</summary>
		private class PartitionEnumerable: IEnumerable
		{
			private Partition partition;
			private EntryPredicate descend;
			private EntryPredicate match;

			public PartitionEnumerable(Partition partition, EntryPredicate descend, EntryPredicate match)
			{
				this.partition = partition;
				this.descend = descend;
				this.match = match;
			}

			public IEnumerator GetEnumerator()
			{
				// Each call returns a fresh enumerator, so the enumerable can be walked
				// repeatedly.
				return new PartitionEnumerator(partition, descend, match);
			}
		}

		/// <summary>Walks the node tree of the partition.</summary>
		private class PartitionEnumerator: IEnumerator
		{
			private Partition partition;
			private EntryPredicate descend;
			private EntryPredicate match;
			private IStorageProvider current;
			/// <summary>
			/// A stack of child enumerators, one per open level of the tree; the top one is the
			/// level being walked.
			/// </summary>
			private Stack stack = new Stack();

			public PartitionEnumerator(Partition partition, EntryPredicate descend, EntryPredicate match)
			{
				this.partition = partition;
				this.descend = descend;
				this.match = match;
				Reset();
			}

			public void Reset()
			{
				// The walk starts from a one-element list holding the root, so the root passes
				// through the same loop as every other node.
				ArrayList list = new ArrayList(1);
				list.Add(partition.rootName);
				stack.Clear();
				stack.Push(list.GetEnumerator());
				current = null;
			}

			public bool MoveNext()
			{
				// Depth-first pre-order: an entry that passes descend pushes its children's
				// enumerator before it is returned, so its children come next. Nodes without
				// entries are skipped together with their subtrees, and an exhausted level is
				// popped. Example: root R selected with children A and B: SelectedNodes yields R,
				// A, B.
				while (stack.Count > 0)
				{
					IEnumerator iter = (IEnumerator) stack.Peek();

					if (iter.MoveNext())
					{
						PartitionEntry entry = partition.GetEntry((IStorageProvider) iter.Current);
						if (entry != null)
						{
							if (descend(entry))
							{
								INodeSource container = (object) entry.Node as INodeSource;
								if (container != null)
								{
									stack.Push(container.GetOwner().GetEnumerator());
								}
							}

							if (match(entry))
							{
								current = entry.Node;
								return true;
							}
						}
					}
					else
					{
						stack.Pop();
					}
				}

				// Once the walk ends, Current reads null.
				current = null;
				return false;
			}

			public object Current
			{
				get
				{
					return current;
				}
			}
		}

		/// <summary>
		/// Scope passed through the range steps. The selection shortcut in the attach and select
		/// filters only tells Children apart from the other values, and the activation filters
		/// ignore scope.
		/// </summary>
		private enum EntryScope
		{
			Own = 0,
			Inherited = 1,
			Children = 2,
			Descendants = 3,
			All = 4
		}

		/// <summary>
		/// Test applied to an entry by PartitionEnumerator, both to decide whether to descend and
		/// whether to yield the node.
		/// </summary>
		private delegate bool EntryPredicate(PartitionEntry entry);
	}
}
