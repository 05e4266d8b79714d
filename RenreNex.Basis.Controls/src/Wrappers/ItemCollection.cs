using Core;
using Nodes;
using System;
using System.Collections;

namespace Wrappers {

	/// <summary>
	/// A collection of items indexed by the base name and the number of their names.
	/// </summary>
	public class ItemCollection: IStorageListener, IRecordList, ICollection {

		// The buckets of items keyed by the base name
		private IDictionary buckets;
		private int count;
		private ValueChangedHandler valueChanged;
		private ValueHandler stored;
		private ValueHandler purged;
		private ActionEvent itemAdded;
		private ChangeEvent itemRemoved;
		private CollectionChangedEvent recordRemoved;
		private CollectionChangingEvent recordCleared;

		/// <summary>
		/// Initialize an instance of the ItemCollection class.
		/// </summary>
		public ItemCollection() {
			// A SortedList keeps the buckets ordered by base name, so enumeration yields items
			// grouped and sorted by base name, then by number within each bucket.
			buckets=new SortedList();
			// The count is kept separately from the buckets and must change together with every
			// AddEntry and RemoveEntry below.
			count=0;
		}

		/// <summary>
		/// Add the handler to the ValueChanged list.
		/// </summary>
		public void AddValueChanged(ValueChangedHandler value) {
			// Handlers are added with a compare-and-swap loop, so two threads subscribing at once
			// cannot lose each other's handler; the loop repeats until the field still holds the
			// list it combined from.
			ValueChangedHandler expected;
			ValueChangedHandler actual=valueChanged;
			do {
				expected=actual;
				ValueChangedHandler tmp=(ValueChangedHandler) System.Delegate.Combine(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref valueChanged, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Remove the handler from the ValueChanged list.
		/// </summary>
		public void RemoveValueChanged(ValueChangedHandler value) {
			// Same compare-and-swap loop as for adding; removing a handler that is not in the list
			// leaves the list as it was.
			ValueChangedHandler expected;
			ValueChangedHandler actual=valueChanged;
			do {
				expected=actual;
				ValueChangedHandler tmp=(ValueChangedHandler) System.Delegate.Remove(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref valueChanged, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Add the handler to the Stored list.
		/// </summary>
		public void AddStored(ValueHandler value) {
			ValueHandler expected;
			ValueHandler actual=stored;
			do {
				expected=actual;
				ValueHandler tmp=(ValueHandler) System.Delegate.Combine(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref stored, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Remove the handler from the Stored list.
		/// </summary>
		public void RemoveStored(ValueHandler value) {
			ValueHandler expected;
			ValueHandler actual=stored;
			do {
				expected=actual;
				ValueHandler tmp=(ValueHandler) System.Delegate.Remove(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref stored, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Add the handler to the Purged list.
		/// </summary>
		public void AddPurged(ValueHandler value) {
			ValueHandler expected;
			ValueHandler actual=purged;
			do {
				expected=actual;
				ValueHandler tmp=(ValueHandler) System.Delegate.Combine(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref purged, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Remove the handler from the Purged list.
		/// </summary>
		public void RemovePurged(ValueHandler value) {
			ValueHandler expected;
			ValueHandler actual=purged;
			do {
				expected=actual;
				ValueHandler tmp=(ValueHandler) System.Delegate.Remove(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref purged, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Add the handler to the ItemAdded event.
		/// </summary>
		public void AddItemAdded(ItemAddedHandler value) {
			// Unlike the ValueChanged, Stored and Purged lists, these event fields are changed
			// with plain += and -=, so concurrent subscription is not guarded here.
			itemAdded+=value;
		}

		/// <summary>
		/// Remove the handler from the ItemAdded event.
		/// </summary>
		public void RemoveItemAdded(ItemAddedHandler value) {
			itemAdded-=value;
		}

		/// <summary>
		/// Add the handler to the ItemRemoved event.
		/// </summary>
		public void AddItemRemoved(ItemAddedHandler value) {
			itemRemoved+=value;
		}

		/// <summary>
		/// Remove the handler from the ItemRemoved event.
		/// </summary>
		public void RemoveItemRemoved(ItemAddedHandler value) {
			itemRemoved-=value;
		}

		/// <summary>
		/// Add the handler to the RecordRemoved event.
		/// </summary>
		public void AddRecordRemoved(RecordRemovedHandler value) {
			recordRemoved+=value;
		}

		/// <summary>
		/// Remove the handler from the RecordRemoved event.
		/// </summary>
		public void RemoveRecordRemoved(RecordRemovedHandler value) {
			recordRemoved-=value;
		}

		/// <summary>
		/// Add the handler to the RecordCleared event.
		/// </summary>
		public void AddRecordCleared(RecordRemovedHandler value) {
			recordCleared+=value;
		}

		/// <summary>
		/// Remove the handler from the RecordCleared event.
		/// </summary>
		public void RemoveRecordCleared(RecordRemovedHandler value) {
			recordCleared-=value;
		}

		/// <summary>
		/// Send the ValueChanged notification.
		/// </summary>
		protected virtual void OnChanging(SwitchOption arg) {
			// Send the notification if the list has at least one subscriber.
			if (valueChanged!=null) valueChanged(this, arg);
		}

		/// <summary>
		/// Send the Stored notification.
		/// </summary>
		protected virtual void OnItemAdded(NameChangedArgs arg) {
			// Send the notification if the list has at least one subscriber.
			if (stored!=null) stored(this, arg);
		}

		/// <summary>
		/// Send the Purged notification.
		/// </summary>
		protected virtual void OnItemRemoved(NameChangedArgs arg) {
			// Send the notification if the list has at least one subscriber.
			if (purged!=null) purged(this, arg);
		}

		/// <summary>
		/// Send the ItemAdded notification.
		/// </summary>
		protected virtual void OnPropertyChanged(NodeEventArgs arg) {
			// Send the notification if the list has at least one subscriber.
			if (itemAdded!=null) itemAdded.Raise(this, arg);
		}

		/// <summary>
		/// Send the ItemRemoved notification.
		/// </summary>
		protected virtual void OnPropertyChanging(NodeEventArgs arg) {
			// Send the notification if the list has at least one subscriber.
			if (itemRemoved!=null) itemRemoved.Raise(this, arg);
		}

		/// <summary>
		/// Send the RecordRemoved notification.
		/// </summary>
		protected virtual void OnChildAdded(CollectionEventArgs arg) {
			// Send the notification if the list has at least one subscriber.
			if (recordRemoved!=null) recordRemoved.Raise(this, arg);
		}

		/// <summary>
		/// Send the RecordCleared notification.
		/// </summary>
		protected virtual void OnChildRemoved(CollectionEventArgs arg) {
			// Send the notification if the list has at least one subscriber.
			if (recordCleared!=null) recordCleared.Raise(this, arg);
		}

		/// <summary>
		/// Get whether the collection is synchronized.
		/// </summary>
		public bool IsSynchronized {
			get {
				return false;
			}
		}

		/// <summary>
		/// Get the root object for synchronization.
		/// </summary>
		public object SyncRoot {
			get {
				// The bucket dictionary serves as the lock object; the collection itself takes no
				// lock, as IsSynchronized reports.
				return buckets;
			}
		}

		/// <summary>
		/// Get the number of items in the collection.
		/// </summary>
		public int Count {
			get {
				return count;
			}
		}

		/// <summary>
		/// Get the item with the specified name.
		/// </summary>
		public IStorageProvider GetItem(VersionedName arg) {
			// Looking up a missing base name in a SortedList through IDictionary yields null
			// rather than throwing, which is why a null check is enough.
			IndexBucket bucket=(IndexBucket) buckets[arg.BaseName()];
			if (bucket!=null) {
				// A missing number in an existing bucket also yields null, so the result is null
				// whenever the name is absent.
				return (IStorageProvider) bucket.GetEntry(arg.Number());
			} else {
				return null;
			}
		}

		/// <summary>
		/// Determine whether the collection contains an item with the specified name.
		/// </summary>
		public bool Exists(VersionedName arg) {
			IndexBucket bucket=(IndexBucket) buckets[arg.BaseName()];
			return (bucket!=null && bucket.ContainsIndex(arg.Number()));
		}

		/// <summary>
		/// Return an enumerator that can iterate through the collection.
		/// </summary>
		public IEnumerator GetEnumerator() {
			// The enumerator walks the live buckets, so adding, removing or renaming items while
			// enumerating makes the underlying SortedList enumerator throw.
			return new FlattenedEnumerator(buckets.Values.GetEnumerator());
		}

		/// <summary>
		/// Copy the entire collection to a compatible one-dimensional Array, starting at the given index.
		/// </summary>
		public void CopyTo(Array array, int arrayIndex) {
			// The array must have room for Count elements from arrayIndex on; otherwise SetValue
			// throws part way through, leaving earlier elements already written.
			foreach (object obj in this) {
				array.SetValue(obj, arrayIndex++);
			}
		}

		/// <summary>
		/// Add the specified item.
		/// </summary>
		public void AddItem(IStorageProvider arg) {
			// The item is attached before the notification so that handlers already find it in the
			// collection.
			AttachItem(arg);
			OnPropertyChanged(new NodeEventArgs(arg));
		}

		/// <summary>
		/// Add the specified items.
		/// </summary>
		public void AddRange(ICollection arg) {
			// Every element must be an IStorageProvider, or the cast in the foreach throws; items
			// attached before that element stay attached and no notification is sent.
			foreach (IStorageProvider item in arg) {
				AttachItem(item);
			}
			// A range raises one collection notification, not one per item.
			OnChildAdded(new CollectionEventArgs(arg));
		}

		/// <summary>
		/// Remove the specified item.
		/// </summary>
		public void RemoveItem(IStorageProvider arg) {
			// The item is detached before the notification so that handlers no longer find it in
			// the collection.
			DetachItem(arg);
			OnPropertyChanging(new NodeEventArgs(arg));
		}

		/// <summary>
		/// Remove the specified items.
		/// </summary>
		public void RemoveRange(ICollection arg) {
			foreach (IStorageProvider item in arg) {
				DetachItem(item);
			}
			OnChildRemoved(new CollectionEventArgs(arg));
		}

		/// <summary>
		/// Internally add the specified item without informing the observers.
		/// </summary>
		private void AttachItem(IStorageProvider arg) {
			VersionedName name=arg.Name();
			IndexBucket bucket=(IndexBucket) buckets[name.BaseName()];
			if (bucket==null) {
				bucket=new IndexBucket();
				buckets.Add(name.BaseName(), bucket);
			} else if (bucket.ContainsIndex(name.Number())) {
				// A clashing number is replaced by one above the largest number in use, and never
				// below 2. For example, with numbers 1 and 3 taken, adding another 1 renames it to
				// 4; with only 0 taken, it becomes 2.
				arg.ChangeName(name=VersionedName.WithNumber(name, Math.Max(2L, bucket.GetMaxIndex()+1L)));
			}
			// The item is stored under its possibly changed number; the number is used as the key,
			// so a duplicate would throw in AddEntry.
			bucket.AddEntry(name.Number(), arg);
			count++;
			// Subscribing to the item lets the collection veto clashing renames and re-index the
			// item after a rename is committed.
			arg.AddChanging(new ValueChangedHandler(HandleChanging));
			arg.AddRenamed(new ValueHandler(HandleRenamed));
			arg.AddCommitted(new ValueHandler(HandleCommitted));
		}

		/// <summary>
		/// Internally remove the specified item without informing the observers.
		/// </summary>
		private void DetachItem(IStorageProvider arg) {
			// Removal relies on the handlers comparing equal to the ones added in AttachItem;
			// delegates of the same method on the same target are equal, so new instances suffice.
			arg.RemoveChanging(new ValueChangedHandler(HandleChanging));
			arg.RemoveRenamed(new ValueHandler(HandleRenamed));
			arg.RemoveCommitted(new ValueHandler(HandleCommitted));
			VersionedName name=arg.Name();
			IndexBucket bucket=(IndexBucket) buckets[name.BaseName()];
			// An item whose base name has no bucket leaves the count unchanged.
			if (bucket!=null) {
				bucket.RemoveEntry(name.Number());
				count--;
			}
			// An empty bucket is dropped so that base names with no items do not stay in the
			// index.
			if (bucket!=null && bucket.GetEntryCount()==0) {
				buckets.Remove(name.BaseName());
			}
		}

		/// <summary>
		/// Called when the name of an item is about to change; rejects a name that is already taken.
		/// </summary>
		private void HandleChanging(object sender, SwitchOption arg) {
			IndexBucket bucket=(IndexBucket) buckets[arg.NewName().BaseName()];
			// The rename is allowed only if the option was enabled already and the new name is
			// free or equals the item's own current name.
			arg.Enabled = arg.Enabled && (bucket==null || !bucket.ContainsIndex(arg.NewName().Number()) ||  arg.NewName()== arg.Node());
			// Observers are told only of renames still enabled after the check.
			if (arg.Enabled) OnChanging(arg);
		}

		/// <summary>
		/// Called when an item has been renamed.
		/// </summary>
		private void HandleRenamed(object sender, NameChangedArgs arg) {
			OnItemAdded(arg);
		}

		/// <summary>
		/// Called when the new name of an item has been committed; moves the item to its new place.
		/// </summary>
		private void HandleCommitted(object sender, NameChangedArgs arg) {
			// The item is moved from its old bucket and number to its new ones; the count drops
			// and rises once, so it ends where it began.
			string oldBaseName=arg.Node().BaseName();
			string newBaseName=arg.NewName().BaseName();
			IndexBucket oldBucket=(IndexBucket) buckets[oldBaseName];
			// When the base name stays the same, the same bucket is used for removal and
			// insertion, so it is never dropped in between.
			IndexBucket newBucket=(newBaseName==oldBaseName ? oldBucket :  (IndexBucket) buckets[newBaseName]);
			long oldNumber=arg.Node().Number();
			long newNumber=arg.NewName().Number();
			if (oldBucket!=null) {
				oldBucket.RemoveEntry(oldNumber);
				count--;
			}
			if (newBucket!=null) {
				// The sender is stored as the item, so the renamed item must be the one raising
				// the event.
				newBucket.AddEntry(newNumber, sender);
				count++;
			} else {
				newBucket=new IndexBucket();
				newBucket.AddEntry(newNumber, sender);
				count++;
				buckets.Add(newBaseName, newBucket);
			}
			// The old bucket is dropped only after insertion, so a bucket reused for the new name
			// is not removed by mistake.
			if (oldBucket!=null && oldBucket.GetEntryCount()==0) {
				buckets.Remove(oldBaseName);
			}
			OnItemRemoved(arg);
		}

		/// <summary>
		/// The items sharing one base name, keyed by their number.
		/// </summary>
		protected class IndexBucket {

			// The items keyed by their number
			private IDictionary entries;
			/// <summary>
			/// A value below zero marks the maximum as unknown; it is then computed again from the
			/// keys on the next GetMaxIndex call.
			/// </summary>
			private long maxIndex;

			/// <summary>
			/// Initialize a new instance of the IndexBucket class.
			/// </summary>
			public IndexBucket() {
				entries=new SortedList();
				maxIndex=0L;
			}

			/// <summary>
			/// Get the number of items in the bucket.
			/// </summary>
			public int GetEntryCount() {
				return entries.Count;
			}

			/// <summary>
			/// Get the maximum number in the bucket. If no data then return 0.
			/// </summary>
			public long GetMaxIndex() {
				// The recount starts from the marker -1, and Math.Max with each key replaces it
				// once any key is seen.
				if (maxIndex<0L) {
					foreach (long index in entries.Keys) {
						maxIndex=Math.Max(maxIndex, index);
					}
				}
				// An empty bucket gives 0, never the marker -1.
				return Math.Max(maxIndex, 0L);
			}

			/// <summary>
			/// Get all numbers in the bucket.
			/// </summary>
			public ICollection GetKeys() {
				return entries.Keys;
			}

			/// <summary>
			/// Get all items in the bucket.
			/// </summary>
			public ICollection GetValues() {
				return entries.Values;
			}

			/// <summary>
			/// Get the item with the specified number.
			/// </summary>
			public object GetEntry(long arg) {
				return entries[arg];
			}

			/// <summary>
			/// Add the specified item with the given number.
			/// </summary>
			public void AddEntry(long key, object o) {
				// While the maximum is unknown it is left unknown, since a single new key cannot
				// be compared with the unseen others.
				if (maxIndex>=0L) maxIndex=Math.Max(maxIndex, key);
				entries.Add(key, o);
			}

			/// <summary>
			/// Remove the item with the given number.
			/// </summary>
			public void RemoveEntry(long arg) {
				// Removing the current maximum marks the maximum as unknown rather than searching
				// for the next largest number at once.
				if (maxIndex==arg) maxIndex=-1L;
				entries.Remove(arg);
			}

			/// <summary>
			/// Determine whether the bucket contains an item with the given number.
			/// </summary>
			public bool ContainsIndex(long arg) {
				return entries.Contains(arg);
			}

		}

		/// <summary>
		/// This enumerator iterates the items of all buckets.
		/// </summary>
		protected class FlattenedEnumerator: IEnumerator {

			// The enumerator of the buckets
			private IEnumerator outer;

			// The enumerator of the items in the current bucket
			private IEnumerator inner;

			/// <summary>
			/// Initialize an instance of the FlattenedEnumerator class.
			/// </summary>
			public FlattenedEnumerator(IEnumerator arg) {
				outer=arg;
				inner=null;
			}

			/// <summary>
			/// Reset the enumerator.
			/// </summary>
			public void Reset() {
				outer.Reset();
				inner=null;
			}

			/// <summary>
			/// Move forward to the next item.
			/// </summary>
			public bool MoveNext() {
				// Empty buckets are skipped: the loop moves to the next bucket until one yields an
				// item or the buckets run out.
				while (inner==null || !inner.MoveNext()) {
					if (outer.MoveNext()) {
						inner=((IndexBucket) outer.Current).GetValues().GetEnumerator();
					} else {
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Get the current item.
			/// </summary>
			public IStorageProvider CurrentItem() {
				// Valid only after MoveNext has returned true; before that the inner enumerator is
				// null.
				return (IStorageProvider) inner.Current;
			}

			/// <summary>
			/// Get the current item.
			/// </summary>
			object IEnumerator.Current {
				get {
					return inner.Current;
				}
			}

		}

	}
}
