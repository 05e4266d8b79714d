using System;
using System.Collections.Generic;

namespace App
{
	public partial class ListPanel
	{
		private ListSource source;
		private object selectedItem;

		public ListSource Source()
		{
			return source;
		}

		/// <summary>
		/// Only a different reference raises the events; the list is rebuilt from the new source.
		/// </summary>
		public void SetSource(ListSource value)
		{
			if (source != value)
			{
				if (sourceChanging != null)
				{
					sourceChanging(this, EventArgs.Empty);
				}
				if (source != null)
				{
					source.ItemInserted -= this.OnItemInserted;
					source.ItemRemoved -= this.OnItemRemoved;
					source.ItemsMoved -= this.OnItemsMoved;
				}
				source = value;
				if (source != null)
				{
					source.ItemInserted += this.OnItemInserted;
					source.ItemRemoved += this.OnItemRemoved;
					source.ItemsMoved += this.OnItemsMoved;
				}
				this.RebuildItems();
				this.UpdateSelectedIndex();
				this.UpdateActiveIndex();
				if (sourceChanged != null)
				{
					sourceChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The item of the selected entry, or null.
		/// </summary>
		public object SelectedItem()
		{
			return selectedItem;
		}

		private void SetSelectedItem(object value)
		{
			if (!object.Equals(selectedItem, value))
			{
				this.OnItemsChanging(EventArgs.Empty);
				selectedItem = value;
				this.OnItemsChanged(EventArgs.Empty);
			}
		}

		private object GetItemHeader(int index)
		{
			return source[index].ToString();
		}
	}

	/// <summary>
	/// The entries of a list panel, in order: each holds an item under its header.
	/// </summary>
	public class ListSource
	{
		private readonly List<ListEntry> entries = new List<ListEntry>();

		public event EventHandler<ItemIndexArgs> ItemInserted;

		public event EventHandler<ItemIndexArgs> ItemRemoved;

		public event EventHandler<ItemMoveArgs> ItemsMoved;

		public int Count
		{
			get { return entries.Count; }
		}

		public ListEntry this[int index]
		{
			get { return entries[index]; }
		}

		public void Insert(int index, ListEntry entry)
		{
			entries.Insert(index, entry);
			if (ItemInserted != null)
			{
				ItemInserted(this, new ItemIndexArgs(index));
			}
		}

		public void RemoveAt(int index)
		{
			entries.RemoveAt(index);
			if (ItemRemoved != null)
			{
				ItemRemoved(this, new ItemIndexArgs(index));
			}
		}

		public void Swap(int first, int second)
		{
			ListEntry entry = entries[first];
			entries[first] = entries[second];
			entries[second] = entry;
			if (ItemsMoved != null)
			{
				ItemsMoved(this, new ItemMoveArgs(first, second));
			}
		}
	}

	/// <summary>
	/// An entry of a list source: an item shown under a header.
	/// </summary>
	public class ListEntry
	{
		private readonly object item;
		private readonly string header;

		public ListEntry(object item, string header)
		{
			this.item = item;
			this.header = header;
		}

		/// <summary>
		/// Gets the item of the entry.
		/// </summary>
		public object a()
		{
			return item;
		}

		public override string ToString()
		{
			return header;
		}
	}
}
