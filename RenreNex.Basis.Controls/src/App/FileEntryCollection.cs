/*
 * Keeps FileEntry objects in an ArrayList and raises an event after each addition, removal or
 * replacement, carrying the entry and its index. Every mutating path, including the explicit IList
 * members, goes through AddEntry, InsertEntry, RemoveAt, RemoveEntry or the indexer, so
 * subscribers see each change. Lookups rely on FileEntry's value equality, so a different instance
 * with the same path and display path counts as present.
 */
using System;
using System.Collections;

using App.Tabs;

namespace App
{
	/// <summary>
	/// A collection of file entries.
	/// </summary>
	public class FileEntryCollection: IList
	{
		/// <summary>
		/// Every insertion takes a FileEntry or casts to one, which is why reads cast back without
		/// checking.
		/// </summary>
		private IList Items = new ArrayList();

		public int Count {
			get {
				return Items.Count;
			}
		}

		public bool IsFixedSize {
			get {
				return Items.IsFixedSize;
			}
		}
		
		public bool IsReadOnly {
			get {
				return Items.IsReadOnly;
			}
		}
		
		public bool IsSynchronized {
			get {
				return Items.IsSynchronized;
			}
		}
		
		public object SyncRoot {
			get {
				return Items.SyncRoot;
			}
		}
		
		public IEnumerator GetEnumerator() {
			return Items.GetEnumerator();
		}
		
		public void CopyTo(Array array, int index)
		{
			Items.CopyTo(array, index);
		}
		
		public FileEntry this[int index]
		{
			get {
				return (FileEntry) Items [index];
			}
			set {
				var oldItem = (FileEntry) Items [index];
				// Uses FileEntry's != operator, so assigning an entry equal to the current one
				// keeps the old instance and raises no EntryReplaced.
				if (oldItem != value) {
					Items [index] = value;
					OnEntryReplaced(oldItem, value, index);
				}
			}
		}
		
		public int IndexOfEntry(FileEntry x)
		{
			// ArrayList calls Equals, which FileEntry maps to Matches. The first entry with an
			// equal path and display path is found, not only the same instance.
			return Items.IndexOf(x);
		}
		
		public bool ContainsEntry(FileEntry x)
		{
			return Items.Contains(x);
		}
		
		public int AddEntry(FileEntry x)
		{
			// The event is raised after the list has changed, so handlers already see the entry at
			// index r.
			int r = Items.Add(x);
			OnEntryAdded(x, r);
			return r;
		}
		
		public void AddEntries(FileEntry[] xs)
		{
			foreach (var x in xs) {
				this.AddEntry(x);
			}
		}
		
		public void AddEntries(ICollection xs)
		{
			// The foreach casts each element to FileEntry. An element of any other type throws
			// InvalidCastException, and the entries before it stay added and announced.
			foreach (FileEntry x in xs) {
				this.AddEntry(x);
			}
		}
		
		public void InsertEntry(int index, FileEntry x)
		{
			Items.Insert(index, x);
			OnEntryAdded(x, index);
		}
		
		public void RemoveAt(int index)
		{
			// The entry is read before removal so the event can report which one left.
			var x = (FileEntry) Items[index];
			Items.RemoveAt(index);
			OnEntryRemoved(x, index);
		}
		
		public void RemoveEntry(FileEntry x)
		{
			int index = IndexOfEntry(x);
			if (index >= 0) {
				// Only the first matching entry is removed. The event carries the argument x
				// rather than the stored instance, which may be a different object that is merely
				// equal.
				Items.RemoveAt(index);
				OnEntryRemoved(x, index);
			}
		}
		
		public void Clear()
		{
			// Removing from the end, one entry at a time, raises EntryRemoved for each entry with
			// its current index; three entries report indices 2, 1 and 0.
			while (Items.Count > 0) {
				RemoveAt(Items.Count - 1);
			}
		}
		
		object IList.this [int index] {
			get {
				return this[index];
			}
			set {
				// A value that is not a FileEntry throws InvalidCastException before the list is
				// touched.
				this[index] = (FileEntry) value;
			}
		}
		
		int IList.IndexOf(object x) {
			return IndexOfEntry((FileEntry) x);
		}
		
		bool IList.Contains(object x) {
			return ContainsEntry((FileEntry) x);
		}
		
		int IList.Add(object x) {
			return AddEntry((FileEntry) x);
		}
		
		void IList.Insert(int index, object x) {
			InsertEntry(index, (FileEntry) x);
		}
		
		void IList.Remove(object x) {
			RemoveEntry((FileEntry) x);
		}

		/// <summary>
		/// Occurs when an entry is added.
		/// </summary>
		public event ViewChangedHandler EntryAdded;

		/// <summary>
		/// Occurs when an entry is removed.
		/// </summary>
		public event ViewChangedHandler EntryRemoved;

		/// <summary>
		/// Occurs when an entry is replaced.
		/// </summary>
		public event NoteChangedHandler EntryReplaced;
		
		/// <summary>
		/// When an entry is added.
		/// </summary>
		protected virtual void OnEntryAdded(FileEntry item, int index)
		{
			// The handler is copied to a local so a subscriber leaving between the null check and
			// the call cannot cause a null invocation.
			var h = EntryAdded;
			if (h != null) {
				h(this, CreateAddedArgs(item, index));
			}
		}

		/// <summary>
		/// When an entry is removed.
		/// </summary>
		protected virtual void OnEntryRemoved(FileEntry item, int index)
		{
			var h = EntryRemoved;
			if (h != null) {
				h(this, CreateRemovedArgs(item, index));
			}
		}
		
		/// <summary>
		/// When an entry is replaced.
		/// </summary>
		protected virtual void OnEntryReplaced(FileEntry oldItem,
												FileEntry newItem,
												int index)
		{
			var h = EntryReplaced;
			if (h != null) {
				h(this, CreateReplacedArgs(oldItem, newItem, index));
			}
		}

		/// <summary>
		/// Create the arguments for the added entry.
		/// </summary>
		protected virtual FileEntryIndexEventArgs CreateAddedArgs(FileEntry item, int index)
		{
			return new FileEntryIndexEventArgs(item, index);
		}

		/// <summary>
		/// Create the arguments for the removed entry.
		/// </summary>
		protected virtual FileEntryIndexEventArgs CreateRemovedArgs(FileEntry item, int index)
		{
			return new FileEntryIndexEventArgs(item, index);
		}

		/// <summary>
		/// Create the arguments for the replaced entry.
		/// </summary>
		protected virtual FileEntryReplacedEventArgs CreateReplacedArgs(FileEntry oldItem,
																		FileEntry newItem,
																		int index)
		{
			// The argument factories are virtual, so a subclass can supply derived argument types
			// for all three events.
			return new FileEntryReplacedEventArgs(oldItem, newItem, index);
		}
	}
}
