using System.Collections.Generic;

namespace Bindings
{
	/// <summary>
	/// A collection of list items. The items are kept in <see cref="Items"/>; a collection that
	/// keeps them elsewhere overrides every member.
	/// </summary>
	public abstract class ItemCollectionBase
	{
		/// <summary>
		/// The items of the collection.
		/// </summary>
		protected readonly List<ItemLists.ListItem> Items = new List<ItemLists.ListItem>();

		/// <summary>
		/// Gets the number of items.
		/// </summary>
		public virtual int get_Count()
		{
			return Items.Count;
		}

		/// <summary>
		/// Gets the item at the index.
		/// </summary>
		public virtual ItemLists.ListItem GetItemAt(int index)
		{
			return Items[index];
		}

		/// <summary>
		/// Replaces the item at the index.
		/// </summary>
		public virtual void SetItemAt(int index, ItemLists.ListItem item)
		{
			Items[index] = item;
		}

		/// <summary>
		/// Adds an item at the end.
		/// </summary>
		public virtual void Add(ItemLists.ListItem item)
		{
			Items.Add(item);
		}

		/// <summary>
		/// Inserts an item at the index.
		/// </summary>
		public virtual void InsertItem(int index, ItemLists.ListItem item)
		{
			Items.Insert(index, item);
		}

		/// <summary>
		/// Removes the first occurrence of the item; false when it is not held.
		/// </summary>
		public virtual bool Remove(ItemLists.ListItem item)
		{
			int index = IndexOf(item);
			if (index >= 0)
			{
				RemoveItemAt(index);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes the item at the index.
		/// </summary>
		public virtual void RemoveItemAt(int index)
		{
			Items.RemoveAt(index);
		}

		/// <summary>
		/// Removes every item.
		/// </summary>
		public virtual void Clear()
		{
			Items.Clear();
		}

		/// <summary>
		/// Whether the item is held.
		/// </summary>
		public virtual bool Contains(ItemLists.ListItem item)
		{
			return IndexOf(item) >= 0;
		}

		/// <summary>
		/// Gets the index of the item, or -1.
		/// </summary>
		public virtual int IndexOf(ItemLists.ListItem item)
		{
			return Items.IndexOf(item);
		}

		/// <summary>
		/// Copies the items into the array, from the array index on.
		/// </summary>
		public virtual void CopyTo(ItemLists.ListItem[] items, int arrayIndex)
		{
			for (int i = 0; i < get_Count(); i++)
			{
				items[arrayIndex + i] = GetItemAt(i);
			}
		}

		/// <summary>
		/// Enumerates the items in order.
		/// </summary>
		public virtual IEnumerator<ItemLists.ListItem> GetEnumerator()
		{
			for (int i = 0; i < get_Count(); i++)
			{
				yield return GetItemAt(i);
			}
		}
	}
}
