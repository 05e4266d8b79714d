using Core;
using System;

namespace Nodes {

	/// <summary>
	/// Pairs an item with the key by which it is sorted.
	/// </summary>
	public class SortableItem: IComparable, IRecordSource {

		private IStorageProvider item;
		private VersionedName key;

		/// <summary>
		/// Create a sortable item.
		/// </summary>
		public SortableItem(IStorageProvider item, VersionedName key) {
			this.item=item;
			this.key=key;
		}

		/// <summary>
		/// Get the source item.
		/// </summary>
		public IStorageProvider Fetch() {
			return item;
		}

		/// <summary>
		/// Compare the item with another item.
		/// </summary>
		public int CompareTo(object obj) {
			// Any object that is not a SortableItem compares as null, so this item sorts before
			// it.
			return CompareSortKey(obj as SortableItem);
		}

		/// <summary>
		/// Compare the item with another item.
		/// </summary>
		public int CompareSortKey(SortableItem obj) {
			// A null argument puts this item first, for a result of -1.
			if (obj == null) return -1;
			return VersionedName.Compare(key, obj.key);
		}

		/// <summary>
		/// Return the string representation of this value.
		/// </summary>
		public override string ToString() {
			// The text shown is the formatted sort key, not the item.
			return VersionedName.SafeDisplay(key);
		}

	}
}
