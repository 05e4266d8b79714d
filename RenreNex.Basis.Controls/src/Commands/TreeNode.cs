/*
 * Mirrors a storage hierarchy as a tree of TreeNode objects, one per IStorageProvider per
 * ServiceHost, linked through each provider's Tags keyed by that host. Each node picks its child
 * list from the owner's record list: none (read-only), a positional ListChildren or a name-sorted
 * SortedChildren. It subscribes to that list's events so that inserts, removals, moves and renames
 * are mirrored into the child list. Attaching a node subscribes it and builds its subtree
 * recursively, and detaching tears the subtree down before the node's own tag goes. Every
 * structural step raises a matching ServiceHost event, and renames pass a cancelable event any
 * listener can veto.
 */
namespace Commands
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;

	using Adapters;

	using App.Contexts;

	using EditActions;

	using Core;

	using Hosting;

	using Nodes;

	using Wrappers;

	public class TreeNode
	{
		/// <summary>
		/// Child list base: IndexOf and Contains read the node's own parent and index fields
		/// instead of scanning. Every mutator throws NotSupportedException, which is what an owner
		/// without a record list gets.
		/// </summary>
		private class ChildrenBase : NodeList
		{
			protected readonly TreeNode ownerNode;

			internal ChildrenBase(TreeNode node)
			{
				ownerNode = node;
			}

			public override int IndexOf(TreeNode node)
			{
				if (node.parent != ownerNode)
				{
					return -1;
				}
				return node.index;
			}

			public override bool Contains(TreeNode node)
			{
				return (node.parent == ownerNode && node.index >= 0);
			}

			public virtual int Add2(TreeNode node)
			{
				throw new System.NotSupportedException();
			}

			public virtual void AddRange(ICollection nodes)
			{
				throw new System.NotSupportedException();
			}

			public virtual void Insert2(int position, TreeNode node)
			{
				throw new System.NotSupportedException();
			}

			public virtual void Refresh(TreeNode node)
			{
				throw new System.NotSupportedException();
			}

			public virtual void Move(int from, int to)
			{
				throw new System.NotSupportedException();
			}

			public virtual TreeNode Remove2(TreeNode node)
			{
				throw new System.NotSupportedException();
			}

			public virtual ICollection RemoveRange(ICollection nodes)
			{
				throw new System.NotSupportedException();
			}
		}

		/// <summary>
		/// Keeps children in the same order as the owner's INodeCollection, addressed by position;
		/// every mutator keeps each child's index field equal to its slot.
		/// </summary>
		private class ListChildren : ChildrenBase
		{
			internal ListChildren(TreeNode node)
				: base(node)
			{
			}

			public override int Add2(TreeNode node)
			{
				// Add2 appends, so only the new node's index needs setting; OnAttached then
				// subscribes it and raises Closing.
				int position = Items().Add(node);
				node.parent = ownerNode;
				node.index = position;
				node.OnAttached();
				return position;
			}

			public override void AddRange(ICollection nodes)
			{
				// Capacity grows once for the whole batch. Nodes are appended without OnAttached;
				// OnNodesAttached subscribes them all and raises one Receiving event instead.
				Items().Capacity = Math.Max(Items().Capacity, Count + nodes.Count);
				foreach (TreeNode item in nodes)
				{
					item.parent = ownerNode;
					item.index = Items().Add(item);
				}
				ownerNode.OnNodesAttached(nodes);
			}

			public override void Insert2(int position, TreeNode node)
			{
				Items().Insert(position, node);
				// Everything after the insertion point moved up one slot, so their stored indexes
				// are rewritten.
				for (int i = position + 1; i < Count; i++)
				{
					this[i].index = i;
				}
				node.parent = ownerNode;
				node.index = position;
				node.OnAttached();
			}

			public override void Refresh(TreeNode node)
			{
			}

			/// <summary>
			/// Shifts the items between from and to by one slot toward from, then drops the moved
			/// node into to. Example: [A,B,C,D] with from 1 and to 3 copies C and D down to slots 1
			/// and 2 and puts B at 3, giving [A,C,D,B]; only B gets the index-changed event.
			/// </summary>
			public override void Move(int from, int to)
			{
				if (from != to)
				{
					TreeNode moved = this[from];
					if (from < to)
					{
						for (int i = from; i < to; i++)
						{
							Items()[i] = Items()[i + 1];
							this[i].index = i;
						}
					}
					else
					{
						for (int i = from; i > to; i--)
						{
							Items()[i] = Items()[i - 1];
							this[i].index = i;
						}
					}
					Items()[to] = moved;
					moved.index = to;
					moved.OnIndexChanged(from, to);
				}
			}

			public override TreeNode Remove2(TreeNode node)
			{
				// OnDetaching runs first, while the node still has its parent and index, and tears
				// down the node's own subtree.
				node.OnDetaching();
				int position = node.index;
				node.parent = null;
				node.index = -1;
				Items().RemoveAt(position);
				// Later siblings moved down one slot, so they are renumbered from the removed
				// position.
				for (int i = position; i < Count; i++)
				{
					this[i].index = i;
				}
				return node;
			}

			public override ICollection RemoveRange(ICollection nodes)
			{
				// Expects the nodes in descending index order, as GetNodesToRemove supplies them.
				ownerNode.OnNodesDetaching(nodes);
				// When every child goes, the list is cleared at once instead of removed item by
				// item.
				if (nodes.Count == Count)
				{
					foreach (TreeNode item in nodes)
					{
						item.parent = null;
						item.index = -1;
					}
					Items().Clear();
				}
				else
				{
					// Removing from the highest index to the lowest keeps each pending index
					// valid. After the loop, position holds the lowest removed slot, the first one
					// whose followers need renumbering. Example: removing indexes 4 then 1 from
					// six children leaves position 1, so slots 1 to 3 are renumbered.
					int position = Count;
					foreach (TreeNode removed in nodes)
					{
						position = removed.index;
						removed.parent = null;
						removed.index = -1;
						Items().RemoveAt(position);
					}
					for (int i = position; i < Count; i++)
					{
						this[i].index = i;
					}
				}
				return nodes;
			}
		}

		/// <summary>
		/// Keeps children ordered by their owners' names through CompareNodes, placing them by
		/// binary search. It reuses ListChildren's insert, move and remove bookkeeping.
		/// </summary>
		private class SortedChildren : ListChildren
		{
			/// <summary>
			/// CreateNodes sorts a batch with this comparer so AddRange can insert it in one
			/// forward pass.
			/// </summary>
			internal static readonly IComparer ascending = new AscendingOrder();

			internal static readonly IComparer descending = new DescendingOrder();

			internal SortedChildren(TreeNode node)
				: base(node)
			{
			}

			public override int Add2(TreeNode node)
			{
				// A high of Count - 1 searches the whole list; an empty list gives position 0.
				int position = FindPosition(node, 0, Count - 1);
				Insert2(position, node);
				return position;
			}

			public override void AddRange(ICollection nodes)
			{
				Items().Capacity = Math.Max(Items().Capacity, Count + nodes.Count);
				TreeNode first = null;
				TreeNode last = null;
				foreach (TreeNode item in nodes)
				{
					// The batch arrives sorted ascending, so each node's slot lies after the one
					// placed before it, and the search starts just past last. Existing siblings'
					// stored indexes go stale during the loop; FindPosition reads slots by list
					// position, not by index, so the search is unaffected.
					int position = ((last != null) ? FindPosition(item, last.index + 1, Count - 1) : FindPosition(item, 0, Count - 1));
					Items().Insert(position, item);
					item.parent = ownerNode;
					item.index = position;
					last = item;
					if (first == null)
					{
						first = item;
					}
				}
				// Every insert landed at or after first.index, so the slots after it are
				// renumbered. When the list was empty beforehand, each node was appended at its
				// final slot and this pass is skipped.
				if (first != null && nodes.Count != Count)
				{
					for (int i = first.index + 1; i < Count; i++)
					{
						this[i].index = i;
					}
				}
				ownerNode.OnNodesAttached(nodes);
			}

			public override void Refresh(TreeNode node)
			{
				// After a child's name changes, it is searched for among the slots before it if it
				// now sorts before its predecessor, or among those after it if it sorts after its
				// successor.
				if (IsBeforePrevious(node))
				{
					Move(node.Index(), FindPosition(node, 0, node.Index() - 1));
				}
				else if (IsAfterNext(node))
				{
					// The minus one accounts for the node leaving its own slot, which shifts later
					// items down by one. Example: in [A,B,C,D], renaming B to Z finds 4 in slots 2
					// to 3, and Move(1, 3) gives [A,C,D,Z].
					Move(node.Index(), FindPosition(node, node.Index() + 1, Count - 1) - 1);
				}
			}

			private bool IsBeforePrevious(TreeNode node)
			{
				return node.Index() > 0 && node.Owner().Name().CompareNodes(this[node.Index() - 1].Owner().Name()) < 0;
			}

			private bool IsAfterNext(TreeNode node)
			{
				return node.Index() < Count - 1 && node.Owner().Name().CompareNodes(this[node.Index() + 1].Owner().Name()) > 0;
			}

			/// <summary>
			/// Returns the insertion slot for node within slots low to high, rounding the midpoint
			/// up. If the range is empty or node sorts after this[high], the answer is high + 1.
			/// Example: in [A,C,E], D checks middle 1 (C, greater), then middle 2 (E, smaller with
			/// middle equal to low), and returns 2.
			/// </summary>
			private int FindPosition(TreeNode node, int low, int high)
			{
				if (low <= high && node.Owner().Name().CompareNodes(this[high].Owner().Name()) <= 0)
				{
					do
					{
						int middle = (low + high + 1) / 2;
						int result = node.Owner().Name().CompareNodes(this[middle].Owner().Name());
						if (result == 0)
						{
							// An equal name returns that slot, so the new node goes before the
							// existing equal one.
							return middle;
						}
						if (middle == low && result < 0)
						{
							return middle;
						}
						if (middle == high && result > 0)
						{
							return middle + 1;
						}
						if (result > 0)
						{
							low = middle + 1;
						}
						else
						{
							high = middle - 1;
						}
					}
					while (low <= high);
				}
				return high + 1;
			}
		}

		/// <summary>
		/// Negates the ascending comparison to order nodes by owner name from high to low.
		/// </summary>
		private class DescendingOrder : IComparer
		{
			public int Compare(object x, object y)
			{
				return -((TreeNode)x).Owner().Name().CompareNodes(((TreeNode)y).Owner().Name());
			}

			public int Compare(TreeNode x, TreeNode y)
			{
				return -x.Owner().Name().CompareNodes(y.Owner().Name());
			}

			public DescendingOrder()
			{
			}
		}

		private class AscendingOrder : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((TreeNode)x).Owner().Name().CompareNodes(((TreeNode)y).Owner().Name());
			}

			public int Compare(TreeNode x, TreeNode y)
			{
				return x.Owner().Name().CompareNodes(y.Owner().Name());
			}

			public AscendingOrder()
			{
			}
		}

		/// <summary>
		/// Read-only view that presents storage items as their TreeNodes, looked up lazily through
		/// each item's Tags under the host, so the items must be tagged before it is enumerated.
		/// Count and SyncRoot come straight from the wrapped items.
		/// </summary>
		private class NodeCollection : ICollection, IEnumerable
		{
			private ServiceHost source;

			private ICollection items;

			public bool IsSynchronized => false;

			public object SyncRoot => items.SyncRoot;

			public int Count => items.Count;

			internal NodeCollection(ServiceHost host, ICollection owners)
			{
				source = host;
				items = owners;
			}

			public void CopyTo(Array array, int index)
			{
				foreach (TreeNode item in this)
				{
					array.SetValue(item, index++);
				}
			}

			public IEnumerator GetEnumerator()
			{
				return new NodeEnumerator(source, items.GetEnumerator());
			}
		}

		private class NodeEnumerator : IEnumerator
		{
			private ServiceHost source;

			private IEnumerator inner;

			/// <summary>
			/// Each read of Current does a fresh Tags lookup; nothing is cached.
			/// </summary>
			public object Current => ((IStorageProvider)inner.Current).Tags()[source];

			internal NodeEnumerator(ServiceHost host, IEnumerator enumerator)
			{
				source = host;
				inner = enumerator;
			}

			public void Reset()
			{
				inner.Reset();
			}

			public bool MoveNext()
			{
				return inner.MoveNext();
			}
		}

		/// <summary>
		/// Storage item this node mirrors; its Tags map each ServiceHost to that host's node.
		/// </summary>
		protected readonly IStorageProvider owner;

		/// <summary>
		/// Per-node dictionary handed out through Properties(); the node itself never reads it.
		/// </summary>
		protected readonly IDictionary properties;

		/// <summary>
		/// Host that raises every node event and serves as the key into the owners' Tags.
		/// </summary>
		protected readonly ServiceHost source;

		/// <summary>
		/// Chosen once in the constructor from the owner's record list and never replaced.
		/// </summary>
		private ChildrenBase children;

		/// <summary>
		/// A null parent and an index of -1 mean the node sits in no child list; the list classes
		/// keep both current.
		/// </summary>
		private TreeNode parent;

		private int index = -1;

		public TreeNode(ServiceHost host, IStorageProvider item)
		{
			owner = item;
			properties = new ListDictionary();
			source = host;
			children = CreateChildren(GetAdapter());
		}

		/// <summary>
		/// Maps a storage item back to its node through the host key in Tags; every event handler
		/// below uses this.
		/// </summary>
		public static TreeNode GetNode(ServiceHost host, IStorageProvider item)
		{
			return (TreeNode)item.Tags()[host];
		}

		protected virtual IRecordList GetAdapter()
		{
			// Only owners implementing INodeSource have children; any other owner gets null and
			// thus the read-only ChildrenBase.
			if (owner is INodeSource)
			{
				return ((INodeSource)owner).GetOwner();
			}
			return null;
		}

		private ChildrenBase CreateChildren(IRecordList list)
		{
			if (list == null)
			{
				return new ChildrenBase(this);
			}
			// INodeCollection is tested first, so a list of both kinds is tracked by position
			// rather than sorted.
			if (list is INodeCollection)
			{
				return new ListChildren(this);
			}
			if (list is IStorageListener)
			{
				return new SortedChildren(this);
			}
			// A record list of neither kind is rejected with ArgumentException.
			throw new ArgumentException();
		}

		public IStorageProvider Owner()
		{
			return owner;
		}

		public IDictionary Properties()
		{
			return properties;
		}

		public ServiceHost Source()
		{
			return source;
		}

		public NodeList ChildList()
		{
			return children;
		}

		public TreeNode Parent()
		{
			return parent;
		}

		public int Index()
		{
			return index;
		}

		/// <summary>
		/// Order: tag the owner, hook its changing, renamed and committed events, and raise
		/// Opening. OnAttached then subscribes to the child list, building the whole subtree, and
		/// raises Closing.
		/// </summary>
		internal void Attach()
		{
			owner.Tags().Add(source, this);
			owner.AddChanging(new ValueChangedHandler(OnOwnerValueChanging));
			owner.AddRenamed(new ValueHandler(OnOwnerRenaming));
			owner.AddCommitted(new ValueHandler(OnOwnerRenamed));
			NodeEventArgs args = new NodeEventArgs(this);
			source.RaiseOpening(args);
			OnAttached();
		}

		/// <summary>
		/// Reverses Attach: the subtree is torn down first, the owner handlers come off, Opened is
		/// raised and the tag is removed last. Fresh delegates for the same method and instance
		/// compare equal in .NET, which removing them this way relies on.
		/// </summary>
		internal void Detach()
		{
			OnDetaching();
			owner.RemoveChanging(new ValueChangedHandler(OnOwnerValueChanging));
			owner.RemoveRenamed(new ValueHandler(OnOwnerRenaming));
			owner.RemoveCommitted(new ValueHandler(OnOwnerRenamed));
			NodeEventArgs args = new NodeEventArgs(this);
			source.RaiseOpened(args);
			owner.Tags().Remove(source);
		}

		/// <summary>
		/// Makes and tags a node for one new item and raises Opening, but leaves it unsubscribed;
		/// Insert2 or Add2 later calls OnAttached.
		/// </summary>
		private TreeNode CreateNode(IStorageProvider item)
		{
			TreeNode node = new TreeNode(source, item);
			item.Tags().Add(source, node);
			NodeEventArgs args = new NodeEventArgs(node);
			source.RaiseOpening(args);
			return node;
		}

		private ICollection CreateNodes(ICollection items)
		{
			// Every item is tagged before the NodeCollection is built, since that view finds nodes
			// only through the tags.
			foreach (IStorageProvider item in items)
			{
				TreeNode node = new TreeNode(source, item);
				item.Tags().Add(source, node);
			}
			ICollection nodes = new NodeCollection(source, items);
			if (nodes.Count > 0)
			{
				// A sorted child list gets the batch as an array sorted by name, which
				// SortedChildren.AddRange needs for its single forward pass.
				if (children is SortedChildren)
				{
					TreeNode[] array = new TreeNode[nodes.Count];
					nodes.CopyTo(array, 0);
					nodes = array;
					Array.Sort(array, SortedChildren.ascending);
				}
				else if (children.Count > 0)
				{
					// A positional list takes a batch only when it is empty, because
					// ListChildren.AddRange appends and cannot interleave with existing children.
					throw new InvalidOperationException();
				}
				// Sending is raised for the batch before it is added; an empty batch raises
				// nothing.
				NodesEventArgs args = new NodesEventArgs(this, nodes);
				source.RaiseSending(args);
			}
			return nodes;
		}

		/// <summary>
		/// Orders the nodes for RemoveRange so they come in descending index order: the children
		/// reversed when all are removed, or sorted by descending index for a sorted list.
		/// </summary>
		private ICollection GetNodesToRemove(ICollection items)
		{
			ICollection nodes = new NodeCollection(source, items);
			if (nodes.Count > 0)
			{
				if (nodes.Count == children.Count)
				{
					// With every child removed, the array is built from the children list itself,
					// not from the items passed in.
					TreeNode[] array = new TreeNode[nodes.Count];
					for (int i = 0; i < children.Count; i++)
					{
						array[children.Count - 1 - i] = children[i];
					}
					nodes = array;
				}
				else if (children is SortedChildren)
				{
					TreeNode[] sorted = new TreeNode[nodes.Count];
					nodes.CopyTo(sorted, 0);
					nodes = sorted;
					// Sorting on negated indexes puts the highest index first. Example: indexes 2,
					// 5, 1 give keys -2, -5, -1, ordering the nodes 5, 2, 1.
					int[] keys = new int[sorted.Length];
					for (int i = 0; i < sorted.Length; i++)
					{
						keys[i] = -sorted[i].index;
					}
					Array.Sort(keys, sorted);
				}
				else
				{
					// A positional list supports only removing all children at once; a partial
					// batch throws InvalidOperationException.
					throw new InvalidOperationException();
				}
			}
			return nodes;
		}

		/// <summary>
		/// Final step for one child after Remove2 has detached it: raise Opened and drop its tag,
		/// so GetNode no longer finds it.
		/// </summary>
		private void Release()
		{
			NodeEventArgs args = new NodeEventArgs(this);
			source.RaiseOpened(args);
			owner.Tags().Remove(source);
		}

		/// <summary>
		/// Batch counterpart of Release: one Sent event for the batch, then each node's tag is
		/// removed.
		/// </summary>
		private void RemoveNodes(ICollection nodes)
		{
			NodesEventArgs args = new NodesEventArgs(this, nodes);
			source.RaiseSent(args);
			foreach (object item in nodes)
			{
				((TreeNode)item).Owner().Tags().Remove(source);
			}
		}

		/// <summary>
		/// Subscribing builds this node's children before Closing is raised, so listeners see the
		/// complete subtree.
		/// </summary>
		private void OnAttached()
		{
			Subscribe();
			NodeEventArgs args = new NodeEventArgs(this);
			source.RaiseClosing(args);
		}

		/// <summary>
		/// Each node subscribes, building its own subtree, before a single Receiving event covers
		/// the batch.
		/// </summary>
		private void OnNodesAttached(ICollection nodes)
		{
			foreach (object item in nodes)
			{
				((TreeNode)item).Subscribe();
			}
			NodesEventArgs args = new NodesEventArgs(this, nodes);
			source.RaiseReceiving(args);
		}

		/// <summary>
		/// Unsubscribe removes the children first, and then Closed reports this node.
		/// </summary>
		private void OnDetaching()
		{
			Unsubscribe();
			NodeEventArgs args = new NodeEventArgs(this);
			source.RaiseClosed(args);
		}

		private void OnNodesDetaching(ICollection nodes)
		{
			foreach (object item in nodes)
			{
				((TreeNode)item).Unsubscribe();
			}
			NodesEventArgs args = new NodesEventArgs(this, nodes);
			source.RaiseReceived(args);
		}

		/// <summary>
		/// Reports a position change as Updating, with the old index as start and the new one as
		/// end.
		/// </summary>
		private void OnIndexChanged(int from, int to)
		{
			IndexRangeEventArgs2 args = new IndexRangeEventArgs2(this, from, to);
			source.RaiseUpdating(args);
		}

		/// <summary>
		/// Hooks the child list's events by list kind and, if the list already holds items, creates
		/// and adds nodes for them. Each new child subscribes in turn, so the whole subtree below
		/// this node is built recursively. An owner without a record list does nothing here.
		/// </summary>
		private void Subscribe()
		{
			IRecordList list = GetAdapter();
			if (list != null)
			{
				if (list is INodeCollection)
				{
					INodeCollection collection = (INodeCollection)list;
					collection.AddAttached(new ItemChangedHandler(OnItemInserted));
					collection.AddDetached(new ItemChangedHandler(OnItemRemovedAt));
					collection.AddMoved(new MetaHandler(OnItemMoved));
					collection.AddValidating(new NestedChangedHandler(OnEntryValidating));
					collection.AddInserted(new StorageEventHandler(OnEntryRenaming));
					collection.AddRemoved(new StorageEventHandler(OnEntryRenamed));
				}
				else if (list is IStorageListener)
				{
					IStorageListener listener = (IStorageListener)list;
					listener.AddItemAdded(new ItemAddedHandler(OnItemAdded));
					listener.AddItemRemoved(new ItemAddedHandler(OnItemDeleted));
					listener.AddPurged(new ValueHandler(OnChildChanged));
					listener.AddRecordRemoved(new RecordRemovedHandler(OnItemsAdded));
					listener.AddRecordCleared(new RecordRemovedHandler(OnItemsRemoved));
					listener.AddValueChanged(new ValueChangedHandler(OnChildValueChanging));
					listener.AddStored(new ValueHandler(OnChildRenaming));
					listener.AddPurged(new ValueHandler(OnChildRenamed));
				}
				if (list.Count > 0)
				{
					children.AddRange(CreateNodes(list));
				}
			}
		}

		/// <summary>
		/// Reverses Subscribe: it unhooks the same handlers, then removes every current child in
		/// descending index order and drops their tags. It recurses through each child's own
		/// Unsubscribe via OnNodesDetaching.
		/// </summary>
		private void Unsubscribe()
		{
			IRecordList list = GetAdapter();
			if (list != null)
			{
				if (list is INodeCollection)
				{
					INodeCollection collection = (INodeCollection)list;
					collection.RemoveAttached(new ItemChangedHandler(OnItemInserted));
					collection.RemoveDetached(new ItemChangedHandler(OnItemRemovedAt));
					collection.RemoveMoved(new MetaHandler(OnItemMoved));
					collection.RemoveValidating(new NestedChangedHandler(OnEntryValidating));
					collection.RemoveInserted(new StorageEventHandler(OnEntryRenaming));
					collection.RemoveRemoved(new StorageEventHandler(OnEntryRenamed));
				}
				else if (list is IStorageListener)
				{
					IStorageListener listener = (IStorageListener)list;
					listener.RemoveItemAdded(new ItemAddedHandler(OnItemAdded));
					listener.RemoveItemRemoved(new ItemAddedHandler(OnItemDeleted));
					listener.RemovePurged(new ValueHandler(OnChildChanged));
					listener.RemoveRecordRemoved(new RecordRemovedHandler(OnItemsAdded));
					listener.RemoveRecordCleared(new RecordRemovedHandler(OnItemsRemoved));
					listener.RemoveValueChanged(new ValueChangedHandler(OnChildValueChanging));
					listener.RemoveStored(new ValueHandler(OnChildRenaming));
					listener.RemovePurged(new ValueHandler(OnChildRenamed));
				}
				if (list.Count > 0)
				{
					RemoveNodes(children.RemoveRange(GetNodesToRemove(list)));
				}
			}
		}

		/// <summary>
		/// The event type hides Node() to return the position; the cast to Core.NodeEventArgs
		/// reaches the base Node(), which gives the inserted storage item.
		/// </summary>
		private void OnItemInserted(object sender, IndexedItem e)
		{
			children.Insert2(e.Node(), CreateNode(((Core.NodeEventArgs)e).Node()));
		}

		private void OnItemRemovedAt(object sender, IndexedItem e)
		{
			// Remove2 detaches the node and returns it, so Release can raise Opened and drop its
			// tag.
			children.Remove2(GetNode(source, ((Core.NodeEventArgs)e).Node())).Release();
		}

		/// <summary>
		/// e.Node() gives the old position and GetEnd() the new one.
		/// </summary>
		private void OnItemMoved(object sender, RangedItem e)
		{
			children.Move(e.Node(), e.GetEnd());
		}

		private void OnItemAdded(object sender, Core.NodeEventArgs e)
		{
			// For a sorted list, Add2 places the node by name, so the item's position in the
			// source list is not used.
			children.Add2(CreateNode(e.Node()));
		}

		private void OnItemDeleted(object sender, Core.NodeEventArgs e)
		{
			children.Remove2(GetNode(source, e.Node())).Release();
		}

		private void OnChildChanged(object sender, NameChangedArgs e)
		{
			// Refresh moves the child to the slot its current name sorts into; a positional list
			// ignores it.
			children.Refresh(GetNode(source, ((Core.NodeEventArgs)e).Node()));
		}

		private void OnItemsAdded(object sender, CollectionEventArgs e)
		{
			children.AddRange(CreateNodes(e.Items));
		}

		private void OnItemsRemoved(object sender, CollectionEventArgs e)
		{
			RemoveNodes(children.RemoveRange(GetNodesToRemove(e.Items)));
		}

		private void OnEntryValidating(object sender, ToggleItem e)
		{
			// A rename another handler has already refused is not asked about again.
			e.Node = e.Node && CanRename(GetNode(source, ((Core.NodeEventArgs)e).Node()), e.Node(), e.GetSecond());
		}

		private void OnEntryRenaming(object sender, PairedLayout e)
		{
			RaiseRenaming(GetNode(source, ((Core.NodeEventArgs)e).Node()), e.Node(), e.GetSecond());
		}

		private void OnEntryRenamed(object sender, PairedLayout e)
		{
			RaiseRenamed(GetNode(source, ((Core.NodeEventArgs)e).Node()), e.Node(), e.GetSecond());
		}

		private void OnChildValueChanging(object sender, SwitchOption e)
		{
			// Same veto rule as OnEntryValidating, applied to a sorted list's child.
			e.Enabled = e.Enabled && CanRename(GetNode(source, ((Core.NodeEventArgs)e).Node()), e.Node(), e.NewName());
		}

		private void OnChildRenaming(object sender, NameChangedArgs e)
		{
			RaiseRenaming(GetNode(source, ((Core.NodeEventArgs)e).Node()), e.Node(), e.NewName());
		}

		private void OnChildRenamed(object sender, NameChangedArgs e)
		{
			RaiseRenamed(GetNode(source, ((Core.NodeEventArgs)e).Node()), e.Node(), e.NewName());
		}

		private void OnOwnerValueChanging(object sender, SwitchOption e)
		{
			// The owner's own rename passes the same veto as a child's.
			e.Enabled = e.Enabled && CanRename(GetNode(source, ((Core.NodeEventArgs)e).Node()), e.Node(), e.NewName());
		}

		private void OnOwnerRenaming(object sender, NameChangedArgs e)
		{
			// The owner's Renamed event is reported as Loading, and its Committed event, handled
			// below, as Loaded.
			RaiseRenaming(GetNode(source, ((Core.NodeEventArgs)e).Node()), e.Node(), e.NewName());
		}

		private void OnOwnerRenamed(object sender, NameChangedArgs e)
		{
			RaiseRenamed(GetNode(source, ((Core.NodeEventArgs)e).Node()), e.Node(), e.NewName());
		}

		/// <summary>
		/// Raises Notified with a fresh cancelable event. Because Allowed ANDs its argument into a
		/// flag that starts true, a single false from any listener refuses the rename. Example:
		/// Allowed(true), Allowed(false), Allowed(true) leaves false.
		/// </summary>
		private bool CanRename(TreeNode node, VersionedName from, VersionedName to)
		{
			CancelableNodeMoveEventArgs args = new CancelableNodeMoveEventArgs(node, from, to);
			source.RaiseNotified(args);
			return args.Node();
		}

		/// <summary>
		/// RaiseRenaming raises Loading and RaiseRenamed raises Loaded; both carry the node with
		/// its from and to names.
		/// </summary>
		private void RaiseRenaming(TreeNode node, VersionedName from, VersionedName to)
		{
			NodeMoveEventArgs args = new NodeMoveEventArgs(node, from, to);
			source.RaiseLoading(args);
		}

		private void RaiseRenamed(TreeNode node, VersionedName from, VersionedName to)
		{
			NodeMoveEventArgs args = new NodeMoveEventArgs(node, from, to);
			source.RaiseLoaded(args);
		}
	}
}
