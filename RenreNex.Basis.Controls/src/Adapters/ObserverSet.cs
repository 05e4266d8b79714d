/*
 * Indexes notifying items in trees, one per layer number, where an item's layer is the value its
 * Count() returns. Attach inserts an item into its layer's tree and stores the tree and node in
 * the item's own Handlers dictionary under this set as key; Detach, Matches and both event
 * handlers find the item through that entry. The item's changed event moves its node to another
 * layer's tree, and its updated event reinserts the node in place. Queries return lazy enumerables
 * that walk the layer trees by index, ascending in Manual mode and descending otherwise, and chain
 * each tree's matches.
 */
using System;
using System.Collections;

using App.Contexts;
using App.Core;
using Hosting;

namespace Adapters
{
	/// <summary>
	/// Keeps observed items in spatial trees, one tree per layer.
	/// </summary>
	public class ObserverSet : IBufferStore, INotifyCollection, ICollection, IEnumerable
	{
		/// <summary>
		/// Attach calls minus Detach calls, so Count never walks the trees.
		/// </summary>
		private int count;
		/// <summary>
		/// Maps an int layer to its SpatialTree; SortedList keeps keys ascending, so index 0 is the
		/// lowest layer and the enumerators step through layers by index.
		/// </summary>
		private SortedList trees = new SortedList();

		/// <summary>
		/// Initializes a new instance of the ObserverSet class.
		/// </summary>
		public ObserverSet()
		{
		}

		/// <summary>
		/// Adds the item to the set.
		/// </summary>
		public void Attach(INotifySource item)
		{
			SpatialTree tree = GetTree(item.Count());
			Hosting.TreeNode node = tree.Insert(item);
			// Keying the entry by this set lets one item belong to several sets, each with its own
			// tree and node.
			item.Handlers()[this] = new ItemEntry(tree, node);
			// Subscribed only after the entry is stored, since both handlers read it back.
			item.AddChanged(OnItemChanged);
			item.AddUpdated(OnItemUpdated);
			count++;
		}

		/// <summary>
		/// Adds all the items to the set.
		/// </summary>
		public void AttachAll(ICollection items)
		{
			foreach (INotifySource item in items)
			{
				Attach(item);
			}
		}

		/// <summary>
		/// Removes the item from the set.
		/// </summary>
		public void Detach(INotifySource item)
		{
			// Unsubscribing first keeps a change event from running against an entry being
			// removed. The item must have been attached here, or the lookup below yields null and
			// the cast entry throws on use.
			item.RemoveUpdated(OnItemUpdated);
			item.RemoveChanged(OnItemChanged);
			IDictionary handlers = item.Handlers();
			ItemEntry entry = (ItemEntry)handlers[this];
			entry.Group.DetachNode(entry.Binding);
			handlers.Remove(this);
			count--;
		}

		/// <summary>
		/// Removes all the items from the set.
		/// </summary>
		public void DetachAll(ICollection items)
		{
			foreach (INotifySource item in items)
			{
				Detach(item);
			}
		}

		public void CopyTo(Array array, int index)
		{
			// Goes through GetEnumerator, so items are written in ascending layer order, one array
			// slot each from index on.
			foreach (INotifySource item in this)
			{
				array.SetValue(item, index++);
			}
		}

		/// <summary>
		/// The item stays in its layer, so its node is reinserted in the tree that already holds
		/// it.
		/// </summary>
		private void OnItemUpdated(object sender, EventArgs e)
		{
			ItemEntry entry = (ItemEntry)((INotifySource)sender).Handlers()[this];
			entry.Group.Reinsert(entry.Binding);
		}

		/// <summary>
		/// The layer may have changed: an item whose Count() goes from 2 to 5 leaves tree 2 and
		/// joins tree 5, which GetTree creates if missing.
		/// </summary>
		private void OnItemChanged(object sender, EventArgs e)
		{
			INotifySource item = (INotifySource)sender;
			ItemEntry entry = (ItemEntry)item.Handlers()[this];
			Hosting.TreeNode node = entry.Group.DetachNode(entry.Binding);
			// Storing the new tree keeps later Detach and update calls aimed at the tree that now
			// holds the node.
			entry.Group = GetTree(item.Count());
			entry.Group.InsertNode(node);
		}

		/// <summary>
		/// SortedList's indexer returns null for a missing key, so a layer's tree is created on
		/// first use and kept afterwards.
		/// </summary>
		private SpatialTree GetTree(int layer)
		{
			SpatialTree tree = (SpatialTree)trees[layer];
			if (tree == null)
			{
				tree = new SpatialTree();
				trees.Add(layer, tree);
			}
			return tree;
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		public int Count
		{
			get { return count; }
		}

		/// <summary>
		/// Whether the item belongs to the set.
		/// </summary>
		public bool Matches(INotifySource item)
		{
			return item.Handlers().Contains(this);
		}

		/// <summary>
		/// Returns the items within the rectangle.
		/// </summary>
		public IEnumerable Collect(RectangleD rect, NotifyMode mode)
		{
			// No tree is searched here; the query runs only when the result is enumerated, so
			// items attached or moved before then are seen.
			return new KeyRangeEnumerable(trees, rect, mode);
		}

		/// <summary>
		/// Returns the items at the point.
		/// </summary>
		public IEnumerable CollectByKey(PointD point, NotifyMode mode)
		{
			return new RangeEnumerable(trees, point, mode);
		}

		/// <summary>
		/// Returns the items at the point with the specified coordinates.
		/// </summary>
		public IEnumerable CollectRange(double x, double y, NotifyMode mode)
		{
			return new RangeEnumerable(trees, new PointD(x, y), mode);
		}

		public IEnumerator GetEnumerator()
		{
			return new ValueEnumerator(trees);
		}

		/// <summary>
		/// Returned as IEnumerable or IEnumerator, these structs are boxed, so each caller gets its
		/// own copy of the walking state.
		/// </summary>
		private struct KeyRangeEnumerable : IEnumerable
		{
			private SortedList trees;
			private RectangleD rect;
			private NotifyMode mode;

			internal KeyRangeEnumerable(SortedList trees, RectangleD rect, NotifyMode mode)
			{
				this.trees = trees;
				this.rect = rect;
				this.mode = mode;
			}

			public IEnumerator GetEnumerator()
			{
				return new KeyRangeEnumerator(trees, rect, mode);
			}
		}

		private struct RangeEnumerable : IEnumerable
		{
			private SortedList trees;
			private PointD point;
			private NotifyMode mode;

			internal RangeEnumerable(SortedList trees, PointD point, NotifyMode mode)
			{
				this.trees = trees;
				this.point = point;
				this.mode = mode;
			}

			public IEnumerator GetEnumerator()
			{
				return new RangeEnumerator(trees, point, mode);
			}
		}

		private struct KeyRangeEnumerator : IEnumerator
		{
			private SortedList trees;
			private RectangleD rect;
			private NotifyMode mode;
			private int index;
			private IEnumerator current;

			internal KeyRangeEnumerator(SortedList trees, RectangleD rect, NotifyMode mode)
			{
				this.trees = trees;
				this.rect = rect;
				this.mode = mode;
				// Starting one step outside the list lets the first MoveNext land on the first
				// tree to visit. With layers 0, 2 and 5, Manual mode visits 0, 2, 5 and other
				// modes 5, 2, 0.
				index = mode == NotifyMode.Manual ? -1 : trees.Count;
				current = null;
			}

			public void Reset()
			{
				index = mode == NotifyMode.Manual ? -1 : trees.Count;
				current = null;
			}

			public object Current
			{
				get { return current.Current; }
			}

			/// <summary>
			/// Drains the current tree's results, then steps the index and queries the next tree; a
			/// tree with no hits is dropped on the next pass. Once the index leaves the list,
			/// current stays null and the loop ends.
			/// </summary>
			public bool MoveNext()
			{
				do
				{
					if (current != null)
					{
						if (current.MoveNext())
						{
							return true;
						}
						current = null;
					}
					if (mode == NotifyMode.Manual)
					{
						index++;
					}
					else
					{
						index--;
					}
					if (0 <= index && index < trees.Count)
					{
						RectResultSequence results = new RectResultSequence(((SpatialTree)trees.GetByIndex(index)).QueryRect(rect));
						current = results.GetRectEnumerator();
					}
				} while (current != null);
				return false;
			}
		}

		/// <summary>
		/// Same walk as KeyRangeEnumerator, but each tree is asked for the items at a point.
		/// </summary>
		private struct RangeEnumerator : IEnumerator
		{
			private SortedList trees;
			private PointD point;
			private NotifyMode mode;
			private int index;
			private IEnumerator current;

			internal RangeEnumerator(SortedList trees, PointD point, NotifyMode mode)
			{
				this.trees = trees;
				this.point = point;
				this.mode = mode;
				index = mode == NotifyMode.Manual ? -1 : trees.Count;
				current = null;
			}

			public void Reset()
			{
				index = mode == NotifyMode.Manual ? -1 : trees.Count;
				current = null;
			}

			public object Current
			{
				get { return current.Current; }
			}

			public bool MoveNext()
			{
				do
				{
					if (current != null)
					{
						if (current.MoveNext())
						{
							return true;
						}
						current = null;
					}
					if (mode == NotifyMode.Manual)
					{
						index++;
					}
					else
					{
						index--;
					}
					if (0 <= index && index < trees.Count)
					{
						PointResultSequence results = new PointResultSequence(((SpatialTree)trees.GetByIndex(index)).QueryPoint(point));
						current = results.GetResultEnumerator();
					}
				} while (current != null);
				return false;
			}
		}

		/// <summary>
		/// Walks every tree's items in ascending layer order with no spatial filter.
		/// </summary>
		private struct ValueEnumerator : IEnumerator
		{
			private IEnumerator values;
			private IEnumerator items;

			internal ValueEnumerator(SortedList trees)
			{
				values = trees.Values.GetEnumerator();
				items = null;
			}

			public void Reset()
			{
				values.Reset();
				items = null;
			}

			public object Current
			{
				get { return items.Current; }
			}

			public bool MoveNext()
			{
				while (true)
				{
					if (items != null && items.MoveNext())
					{
						return true;
					}
					if (!values.MoveNext())
					{
						break;
					}
					// A tree with no items gives an enumerator that fails at once, so the loop
					// moves to the next tree.
					items = new ItemSequenceEnumerator(((SpatialTree)values.Current).GetItems());
				}
				return false;
			}
		}

		/// <summary>
		/// Group is mutable because OnItemChanged moves the node, held in Binding, to another tree.
		/// </summary>
		private class ItemEntry
		{
			public SpatialTree Group;
			public Hosting.TreeNode Binding;

			internal ItemEntry(SpatialTree group, Hosting.TreeNode binding)
			{
				Group = group;
				Binding = binding;
			}
		}
	}
}
