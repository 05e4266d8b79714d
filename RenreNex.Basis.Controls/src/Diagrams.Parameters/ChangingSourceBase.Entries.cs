using System;
using System.Collections;
using System.Collections.Generic;

using App;

namespace Diagrams.Parameters
{
	/// <summary>
	/// The entries of the source, in order; each insertion, removal, exchange and update is
	/// reported with the indices concerned.
	/// </summary>
	public abstract partial class ChangingSourceBase : ICollection
	{
		private readonly List<object> entries = new List<object>();

		public event EventHandler<NodeIndexArgs> NodeInserted;

		public event EventHandler<NodeIndexArgs> NodeRemoved;

		public event EventHandler<NodeMoveArgs> NodesMoved;

		public event EventHandler<CldArrowDefinition> NodesUpdated;

		/// <summary>
		/// Occurs when an entry is activated.
		/// </summary>
		public event EventHandler<NodeIndexArgs> NodeActivated;

		public int Count
		{
			get { return entries.Count; }
		}

		public object this[int index]
		{
			get { return entries[index]; }
		}

		public void Insert(int index, object entry)
		{
			entries.Insert(index, entry);
			if (NodeInserted != null)
			{
				NodeInserted(this, new NodeIndexArgs(index));
			}
		}

		public void Add(object entry)
		{
			Insert(entries.Count, entry);
		}

		public void Remove(int index)
		{
			entries.RemoveAt(index);
			if (NodeRemoved != null)
			{
				NodeRemoved(this, new NodeIndexArgs(index));
			}
		}

		/// <summary>
		/// Removes every entry, the last first.
		/// </summary>
		public void Clear()
		{
			while (entries.Count > 0)
			{
				Remove(entries.Count - 1);
			}
		}

		/// <summary>
		/// Exchanges two entries.
		/// </summary>
		public void Swap(int first, int second)
		{
			object entry = entries[first];
			entries[first] = entries[second];
			entries[second] = entry;
			if (NodesMoved != null)
			{
				NodesMoved(this, new NodeMoveArgs(first, second));
			}
		}

		/// <summary>
		/// Replaces an entry.
		/// </summary>
		public void Update(int index, object entry)
		{
			entries[index] = entry;
			if (NodesUpdated != null)
			{
				NodesUpdated(this, new CldArrowDefinition(index, index));
			}
		}

		/// <summary>
		/// Activates the entry at the index.
		/// </summary>
		public virtual void a(int index)
		{
			if (NodeActivated != null)
			{
				NodeActivated(this, new NodeIndexArgs(index));
			}
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return entries; }
		}

		public void CopyTo(Array array, int index)
		{
			((ICollection)entries).CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return entries.GetEnumerator();
		}
	}
}
