/*
 * Keeps a node's axes in order and raises events around each edit. Insert and RemoveAt raise
 * ItemsChanging before changing the list and ItemsChanged after, with one shared argument object;
 * Move raises only ItemMoved afterwards. Add, Remove and Clear go through Insert or RemoveAt, so
 * they report the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Collections
{
	/// <summary>
	/// The axes of a node, in order, made by the node's factory. Each edit is told before and after
	/// it is made; an added or removed axis is reported with its index, a moved one with both.
	/// </summary>
	public abstract class AxisListBase : ISegmentList
	{
		private readonly object node;
		private readonly AxisFactoryBase factory;
		private readonly List<IShapeProperties> axes = new List<IShapeProperties>();

		protected AxisListBase(object node, AxisFactoryBase factory)
		{
			this.node = node;
			this.factory = factory;
		}

		public event SelectionHandler ItemsChanging;

		public event SelectionHandler ItemsChanged;

		public event ConnectionHandler ItemMoved;

		/// <summary>
		/// The node the axes belong to.
		/// </summary>
		public object Node
		{
			get { return node; }
		}

		public SegmentOwner Owner
		{
			get { return factory; }
		}

		public IShapeProperties this[int index]
		{
			get { return axes[index]; }
		}

		public int Count
		{
			get { return axes.Count; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return axes; }
		}

		public bool Contains(IShapeProperties item)
		{
			return axes.Contains(item);
		}

		public int IndexOf(IShapeProperties item)
		{
			return axes.IndexOf(item);
		}

		public int Add(IShapeProperties item)
		{
			Insert(axes.Count, item);
			// Insert placed the item last, so the new count minus one is its index; with three
			// axes the new one goes to index 3 and 3 is returned.
			return axes.Count - 1;
		}

		public void Insert(int index, IShapeProperties item)
		{
			SeriesEventArgs e = new SeriesEventArgs(item, index);
			Raise(ItemsChanging, e);
			axes.Insert(index, item);
			OnItemAdded(e);
		}

		public void Remove(IShapeProperties item)
		{
			// An item not in the list is ignored and raises no event.
			int index = axes.IndexOf(item);
			if (index >= 0)
			{
				RemoveAt(index);
			}
		}

		public void RemoveAt(int index)
		{
			SeriesEventArgs e = new SeriesEventArgs(axes[index], index);
			Raise(ItemsChanging, e);
			axes.RemoveAt(index);
			OnItemRemoved(e);
		}

		public void Clear()
		{
			// Removing from the end keeps the indices reported for the remaining axes unchanged;
			// each removal raises its own pair of events.
			while (axes.Count > 0)
			{
				RemoveAt(axes.Count - 1);
			}
		}

		public void Move(int oldIndex, int newIndex)
		{
			IShapeProperties item = axes[oldIndex];
			// The new index counts positions after the removal: Move(0, 2) on a, b, c gives b, c,
			// a.
			axes.RemoveAt(oldIndex);
			axes.Insert(newIndex, item);
			OnItemMoved(new SeriesMovedEventArgs(item, oldIndex, newIndex));
		}

		public void CopyTo(Array array, int index)
		{
			((ICollection)axes).CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return axes.GetEnumerator();
		}

		/// <summary>
		/// An override that skips the base call stops ItemsChanged from being raised.
		/// </summary>
		protected virtual void OnItemAdded(SeriesEventArgs e)
		{
			Raise(ItemsChanged, e);
		}

		protected virtual void OnItemRemoved(SeriesEventArgs e)
		{
			Raise(ItemsChanged, e);
		}

		protected virtual void OnItemMoved(SeriesMovedEventArgs e)
		{
			if (ItemMoved != null)
			{
				ItemMoved(this, e);
			}
		}

		private void Raise(SelectionHandler handler, SeriesEventArgs e)
		{
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
