/*
 * Read-only collection of tree nodes over an ArrayList that exists only once a subclass first
 * writes through Items(). Until then, Count, lookups, copying and enumeration all answer as empty.
 * Enumerating with no list uses one shared static empty ArrayList. The indexer casts each stored
 * item to TreeNode.
 */
namespace Commands
{
	using System;
	using System.Collections;

	public abstract class NodeList : ICollection, IEnumerable
	{
		private ArrayList items;

		private static ArrayList emptyList;

		public bool IsSynchronized => false;

		public object SyncRoot => this;

		public int Count
		{
			get
			{
				if (items == null)
				{
					return 0;
				}
				return items.Count;
			}
		}

		public TreeNode this[int index]
		{
			get
			{
				return (TreeNode)items[index];
			}
		}

		public void CopyTo(Array array, int index)
		{
			if (items != null)
			{
				items.CopyTo(array, index);
			}
		}

		public IEnumerator GetEnumerator()
		{
			if (items == null)
			{
				return EmptyList().GetEnumerator();
			}
			return items.GetEnumerator();
		}

		public virtual int IndexOf(TreeNode node)
		{
			if (items == null)
			{
				return -1;
			}
			return items.IndexOf(node);
		}

		public virtual bool Contains(TreeNode node)
		{
			if (items == null)
			{
				return false;
			}
			return items.Contains(node);
		}

		/// <summary>
		/// Subclasses must write through here, since it creates the backing list on first use.
		/// </summary>
		protected ArrayList Items()
		{
			if (items == null)
			{
				return items = new ArrayList();
			}
			return items;
		}

		private static ArrayList EmptyList()
		{
			if (emptyList == null)
			{
				return emptyList = new ArrayList(1);
			}
			return emptyList;
		}
	}
}
