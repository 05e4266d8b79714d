using System;
using System.Collections;
using Core;
using Nodes;
using EditActions;

namespace Wrappers
{
	/// <summary>
	/// Represents a statically typed collection of entity interface elements with unique identifiers.
	/// </summary>
	public class NodeList : IList, ICollection, IEnumerable, INodeCollection, IRecordList
	{
		public NodeList()
		{
			items = new ArrayList();
		}

		public NodeList(int capacity)
		{
			items = new ArrayList(capacity);
		}

		/// <summary>
		/// Adds the notification raised before an element changes its identifier.
		/// </summary>
		public void AddValidating(NestedChangedHandler handler)
		{
			// Compare-and-swap loop: the subscription retries until no other thread replaced the
			// delegate between the read and the write, so concurrent adds are not lost.
			NestedChangedHandler current = validatingHandlers;
			NestedChangedHandler previous;
			do
			{
				previous = current;
				NestedChangedHandler combined = (NestedChangedHandler) Delegate.Combine(previous, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref validatingHandlers, combined, previous);
			}
			while (current != (object) previous);
		}

		/// <summary>
		/// Removes the early installed notification.
		/// </summary>
		public void RemoveValidating(NestedChangedHandler handler)
		{
			NestedChangedHandler current = validatingHandlers;
			NestedChangedHandler previous;
			do
			{
				previous = current;
				NestedChangedHandler combined = (NestedChangedHandler) Delegate.Remove(previous, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref validatingHandlers, combined, previous);
			}
			while (current != (object) previous);
		}

		/// <summary>
		/// Adds the notification raised before an element of the collection is renamed.
		/// </summary>
		public void AddInserted(StorageEventHandler handler)
		{
			StorageEventHandler current = insertedHandlers;
			StorageEventHandler previous;
			do
			{
				previous = current;
				StorageEventHandler combined = (StorageEventHandler) Delegate.Combine(previous, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref insertedHandlers, combined, previous);
			}
			while (current != (object) previous);
		}

		/// <summary>
		/// Removes the early installed notification.
		/// </summary>
		public void RemoveInserted(StorageEventHandler handler)
		{
			StorageEventHandler current = insertedHandlers;
			StorageEventHandler previous;
			do
			{
				previous = current;
				StorageEventHandler combined = (StorageEventHandler) Delegate.Remove(previous, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref insertedHandlers, combined, previous);
			}
			while (current != (object) previous);
		}

		/// <summary>
		/// Adds the notification raised after an element of the collection has been renamed.
		/// </summary>
		public void AddRemoved(StorageEventHandler handler)
		{
			StorageEventHandler current = removedHandlers;
			StorageEventHandler previous;
			do
			{
				previous = current;
				StorageEventHandler combined = (StorageEventHandler) Delegate.Combine(previous, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref removedHandlers, combined, previous);
			}
			while (current != (object) previous);
		}

		/// <summary>
		/// Removes the early installed notification.
		/// </summary>
		public void RemoveRemoved(StorageEventHandler handler)
		{
			StorageEventHandler current = removedHandlers;
			StorageEventHandler previous;
			do
			{
				previous = current;
				StorageEventHandler combined = (StorageEventHandler) Delegate.Remove(previous, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref removedHandlers, combined, previous);
			}
			while (current != (object) previous);
		}

		/// <summary>
		/// Adds the notification after the element have been moved in the collection.
		/// </summary>
		public void AddMoved(MetaHandler handler)
		{
			MetaHandler current = movedHandlers;
			MetaHandler previous;
			do
			{
				previous = current;
				MetaHandler combined = (MetaHandler) Delegate.Combine(previous, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref movedHandlers, combined, previous);
			}
			while (current != (object) previous);
		}

		/// <summary>
		/// Removes the early installed notification.
		/// </summary>
		public void RemoveMoved(MetaHandler handler)
		{
			MetaHandler current = movedHandlers;
			MetaHandler previous;
			do
			{
				previous = current;
				MetaHandler combined = (MetaHandler) Delegate.Remove(previous, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref movedHandlers, combined, previous);
			}
			while (current != (object) previous);
		}

		/// <summary>
		/// Adds the element handler raised after an element has been added to the collection.
		/// </summary>
		public void AddAttached(ItemChangedHandler handler)
		{
			// Unlike the lock-free subscriptions above, these use the chain operators, which do
			// not guard against concurrent subscription.
			attachedHandlers += handler;
		}

		/// <summary>
		/// Removes the element handler raised after an element has been added to the collection.
		/// </summary>
		public void RemoveAttached(ItemChangedHandler handler)
		{
			attachedHandlers -= handler;
		}

		/// <summary>
		/// Adds the element handler raised after an element has been removed from the collection.
		/// </summary>
		public void AddDetached(ItemChangedHandler handler)
		{
			detachedHandlers += handler;
		}

		/// <summary>
		/// Removes the element handler raised after an element has been removed from the collection.
		/// </summary>
		public void RemoveDetached(ItemChangedHandler handler)
		{
			detachedHandlers -= handler;
		}

		/// <summary>
		/// Returns a flag which indicates whether the collection is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return items.IsSynchronized;
			}
		}

		/// <summary>
		/// Returns SyncRoot for this collection.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return items.SyncRoot;
			}
		}

		/// <summary>
		/// Returns a flag which indicates whether the collection is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return items.IsReadOnly;
			}
		}

		/// <summary>
		/// Returns a flag which indicates whether the collection represents a fixed-size container.
		/// </summary>
		public bool IsFixedSize
		{
			get
			{
				return items.IsFixedSize;
			}
		}

		/// <summary>
		/// Returns the number of elements in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		/// <summary>
		/// Implements IList.this getter.
		/// </summary>
		object IList.this[int index]
		{
			get
			{
				return items[index];
			}
			set
			{
				// Non-component values throw InvalidCastException; SetItem by index does not check
				// for duplicate keys.
				this.SetItem(index, (IStorageProvider) value);
			}
		}

		/// <summary>
		/// Returns the specified element by its index.
		/// </summary>
		public IStorageProvider GetItem(int index)
		{
			return (IStorageProvider) items[index];
		}

		/// <summary>
		/// Sets the specified element overwriting an early inserted element with the same index.
		/// </summary>
		public void SetItem(int index, IStorageProvider item)
		{
			IStorageProvider old = (IStorageProvider) items[index];
			if (old != item)
			{
				// The old element is detached and the new one attached at the same index, so
				// handlers move from the old element to the new one.
				items.RemoveAt(index);
				this.OnDetached(this.CreateWrapper(old, index));
				items.Insert(index, item);
				this.OnAttached(this.CreateWrapper(item, index));
			}
		}

		/// <summary>
		/// Returns the element with the specified unique identifier or null if there is no such element within this collection.
		/// </summary>
		public IStorageProvider GetItem(VersionedName key)
		{
			int index = this.IndexOfKey(key);
			if (index < 0) return null;
			return (IStorageProvider) items[index];
		}

		/// <summary>
		/// Sets the element with the specified unique identifier.
		/// </summary>
		public void SetItem(VersionedName key, IStorageProvider item)
		{
			// The key must equal the item's own name, otherwise ArgumentException; a matching
			// existing element is replaced in place, and a missing key appends.
			if (key == item.Name())
			{
				int index = this.IndexOfKey(key);
				if (index >= 0)
				{
					IStorageProvider old = (IStorageProvider) items[index];
					if (old != item)
					{
						items.RemoveAt(index);
						this.OnDetached(this.CreateWrapper(old, index));
						items.Insert(index, item);
						this.OnAttached(this.CreateWrapper(item, index));
					}
				}
				else
				{
					index = items.Add(item);
					this.OnAttached(this.CreateWrapper(item, index));
				}
			}
			else
			{
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// Adds the specified element to the collection.
		/// </summary>
		public int Add(IStorageProvider item)
		{
			// Duplicate keys are rejected, which keeps names unique across the list; a null item
			// throws on Name().
			if (this.IndexOfKey(item.Name()) < 0)
			{
				int index = items.Add(item);
				this.OnAttached(this.CreateWrapper(item, index));
				return index;
			}
			else
			{
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// Inserts the specified element to the collection by the specified index.
		/// </summary>
		public void Insert(int index, IStorageProvider item)
		{
			if (this.IndexOfKey(item.Name()) < 0)
			{
				items.Insert(index, item);
				this.OnAttached(this.CreateWrapper(item, index));
			}
			else
			{
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// Removes the element with the specified unique identifier from the collection.
		/// </summary>
		public void RemoveByKey(VersionedName key)
		{
			int index = this.IndexOfKey(key);
			if (index >= 0)
			{
				IStorageProvider old = (IStorageProvider) items[index];
				items.RemoveAt(index);
				this.OnDetached(this.CreateWrapper(old, index));
			}
		}

		/// <summary>
		/// Removes the specified element from the collection.
		/// </summary>
		public void Remove(IStorageProvider item)
		{
			int index = this.IndexOf(item);
			if (index >= 0)
			{
				items.RemoveAt(index);
				this.OnDetached(this.CreateWrapper(item, index));
			}
		}

		/// <summary>
		/// Removes the element with the specified index from the collection.
		/// </summary>
		public void RemoveAt(int index)
		{
			IStorageProvider old = (IStorageProvider) items[index];
			items.RemoveAt(index);
			this.OnDetached(this.CreateWrapper(old, index));
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		public void Clear()
		{
			if (items.Count > 0)
			{
				this.OnClearing(EventArgs.Empty);
				// Removing from the end raises one detach per element with indices that stay
				// valid; the bound check covers handlers that remove elements during the loop.
				for (int index = items.Count - 1; index >= 0; index--)
				{
					if (index < items.Count) RemoveAt(index);
				}
				this.OnCleared(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Tests whether the collection contains an element with the specified identifier. 
		/// </summary>
		public bool Exists(VersionedName key)
		{
			return this.IndexOfKey(key) >= 0;
		}

		/// <summary>
		/// Tests whether the collection contains the specified element under test. 
		/// </summary>
		public virtual bool Contains(IStorageProvider item)
		{
			return items.IndexOf(item) >= 0;
		}

		/// <summary>
		/// Returns the index of the element with the specified identifier.
		/// </summary>
		public int IndexOfKey(VersionedName key)
		{
			for (int index = 0; index < items.Count; index++)
			{
				// This is a linear scan by key using VersionedName ==, so lookups are O(n).
				if (((IStorageProvider) items[index]).Name() == key) return index;
			}
			return -1;
		}

		/// <summary>
		/// Returns the index of the specified element or -1 if there is no such element in the collection.
		/// </summary>
		public virtual int IndexOf(IStorageProvider item)
		{
			return items.IndexOf(item);
		}

		/// <summary>
		/// Moves the element with the specified source index to the specified new location in collection.
		/// </summary>
		public void MoveItem(int from, int to)
		{
			// The element shifts one slot at a time and a single moved event is raised; from == to
			// does nothing and raises nothing.
			if (from < to)
			{
				if (0 <= from && to < items.Count)
				{
					IStorageProvider item = (IStorageProvider) items[from];
					for (int index = from; index < to; index++)
					{
						items[index] = items[index + 1];
					}
					items[to] = item;
					this.OnMoved(this.CreateMoveArgs(item, from, to));
				}
				else
				{
					// Out-of-range indices throw ArgumentException rather than
					// ArgumentOutOfRangeException.
					throw new ArgumentException();
				}
			}
			else if (from > to)
			{
				if (items.Count > from && to >= 0)
				{
					IStorageProvider moved = (IStorageProvider) items[from];
					for (int position = from; position > to; position--)
					{
						items[position] = items[position - 1];
					}
					items[to] = moved;
					this.OnMoved(this.CreateMoveArgs(moved, from, to));
				}
				else
				{
					throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// Moves the element to the specified new location in collection.
		/// </summary>
		public void Move(IStorageProvider item, int index)
		{
			// An item that is absent gives IndexOf -1, which either throws or, when index is -1,
			// silently does nothing.
			this.MoveItem(this.IndexOf(item), index);
		}

		/// <summary>
		/// Copies the members of collection to Array, starting at a particular Array index.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			items.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the enumerator for all elements of collection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		/// <summary>
		/// Implements IList.Add.
		/// </summary>
		int IList.Add(object value)
		{
			return this.Add((IStorageProvider) value);
		}

		/// <summary>
		/// Implements IList.Insert.
		/// </summary>
		void IList.Insert(int index, object value)
		{
			this.Insert(index, (IStorageProvider) value);
		}

		/// <summary>
		/// Implements IList.Remove.
		/// </summary>
		void IList.Remove(object value)
		{
			this.Remove((IStorageProvider) value);
		}

		/// <summary>
		/// Implements IList.Contains.
		/// </summary>
		bool IList.Contains(object value)
		{
			return this.Contains(value as IStorageProvider);
		}

		/// <summary>
		/// Implements IList.IndexOf.
		/// </summary>
		int IList.IndexOf(object value)
		{
			return this.IndexOf(value as IStorageProvider);
		}

		/// <summary>
		/// Returns the underlying collection of elements.
		/// </summary>
		protected IList Items()
		{
			return items;
		}

		/// <summary>
		/// Creates the event arguments used when an element is added or removed.
		/// </summary>
		protected virtual IndexedItem CreateWrapper(IStorageProvider item, int index)
		{
			return new IndexedItem(item, index);
		}

		/// <summary>
		/// Creates the event arguments used when an element is renamed.
		/// </summary>
		protected virtual PairedLayout CreateItemArgs(IStorageProvider item, int index, VersionedName oldName, VersionedName newName)
		{
			return new PairedLayout(item, index, oldName, newName);
		}

		/// <summary>
		/// Creates the event arguments used to validate a new element identifier.
		/// </summary>
		protected virtual ToggleItem CreateValidationArgs(IStorageProvider item, int index, VersionedName oldName, VersionedName newName)
		{
			return new ToggleItem(item, index, oldName, newName);
		}

		/// <summary>
		/// Creates the event arguments used when an element is moved.
		/// </summary>
		protected virtual RangedItem CreateMoveArgs(IStorageProvider item, int from, int to)
		{
			return new RangedItem(item, from, to);
		}

		/// <summary>
		/// Called before the collection is cleared.
		/// </summary>
		protected virtual void OnClearing(EventArgs e)
		{
		}

		/// <summary>
		/// Called after the collection has been cleared.
		/// </summary>
		protected virtual void OnCleared(EventArgs e)
		{
		}

		/// <summary>
		/// Raises the IdChanging event.
		/// </summary>
		protected virtual void OnValidating(ToggleItem e)
		{
			if (validatingHandlers != null) validatingHandlers(this, e);
		}

		/// <summary>
		/// Raises the event that precedes renaming an element.
		/// </summary>
		protected virtual void OnInserted(PairedLayout e)
		{
			if (insertedHandlers != null) insertedHandlers(this, e);
		}

		/// <summary>
		/// Raises the event that follows renaming an element.
		/// </summary>
		protected virtual void OnRemoved(PairedLayout e)
		{
			if (removedHandlers != null) removedHandlers(this, e);
		}

		/// <summary>
		/// Raises the ChildMoved event.
		/// </summary>
		protected virtual void OnMoved(RangedItem e)
		{
			if (movedHandlers != null) movedHandlers(this, e);
		}

		/// <summary>
		/// Triggers when an element is added to this collection.
		/// </summary>
		protected virtual void OnAttached(IndexedItem e)
		{
			((NodeEventArgs)e).Node().AddChanging(new ValueChangedHandler(this.HandleNameChanging));
			((NodeEventArgs)e).Node().AddRenamed(new ValueHandler(this.HandleRenamed));
			((NodeEventArgs)e).Node().AddCommitted(new ValueHandler(this.HandleCommitted));
			if (attachedHandlers != null) attachedHandlers.Raise(this, e);
		}

		/// <summary>
		/// Triggers when an element is removed from this collection.
		/// </summary>
		protected virtual void OnDetached(IndexedItem e)
		{
			((NodeEventArgs)e).Node().RemoveChanging(new ValueChangedHandler(this.HandleNameChanging));
			((NodeEventArgs)e).Node().RemoveRenamed(new ValueHandler(this.HandleRenamed));
			((NodeEventArgs)e).Node().RemoveCommitted(new ValueHandler(this.HandleCommitted));
			if (detachedHandlers != null) detachedHandlers.Raise(this, e);
		}

		private void HandleNameChanging(object sender, SwitchOption e)
		{
			if (e.Enabled)
			{
				// A rename is refused when the new key already belongs to another element, which
				// keeps the list's keys unique; renaming to the same key is allowed.
				if (e.Node() != e.NewName() && this.Exists(e.NewName()))
				{
					e.Enabled = false;
					return;
				}
				// The list's own listeners may veto further, and their decision replaces the flag
				// only when it differs.
				ToggleItem args = this.CreateValidationArgs(((NodeEventArgs)e).Node(), this.IndexOfKey(e.Node()), e.Node(), e.NewName());
				this.OnValidating(args);
				if (e.Enabled != args.Node)
				{
					e.Enabled = args.Node;
				}
			}
		}

		private void HandleRenamed(object sender, NameChangedArgs e)
		{
			// This runs before the name changes, so the element is still found under its old key.
			this.OnInserted(this.CreateItemArgs(((NodeEventArgs)e).Node(), this.IndexOfKey(e.Node()), e.Node(), e.NewName()));
		}

		private void HandleCommitted(object sender, NameChangedArgs e)
		{
			// This runs after the change, so the index is looked up under the new key.
			this.OnRemoved(this.CreateItemArgs(((NodeEventArgs)e).Node(), this.IndexOfKey(e.NewName()), e.Node(), e.NewName()));
		}

		private NestedChangedHandler validatingHandlers;

		private StorageEventHandler insertedHandlers;

		private StorageEventHandler removedHandlers;

		private MetaHandler movedHandlers;

		private DualEventChain attachedHandlers;

		private DualEventChainReversed detachedHandlers;

		private IList items;
	}
}
