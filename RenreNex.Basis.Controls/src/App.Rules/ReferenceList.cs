using System.Collections;
using App.Contexts;
using App.Events;
using Adapters;
using Core;

namespace App.Rules
{
	public class ReferenceList : ObservableList, IPageHandler, ICounter, IRecordIndex, ICollection, IEnumerable
	{
		protected readonly HandleFactory Factory;

		private IStorageProvider owner;

		private int suspendCount;

		private RecordArchivedHandler itemChanging;

		private RecordMarkHandler ownerChanged;

		/// <summary>
		/// Creates a new list of the structures giving information about 
		/// the reference parameters by default.
		/// </summary>
		public ReferenceList() : this(new HandleFactory())
		{
		}

		/// <summary>
		/// Creates a new list of the structures giving information about 
		/// the reference parameters by specifying the container factory.
		/// </summary>
		public ReferenceList(HandleFactory factory)
		{
			Factory = factory;
		}

		/// <summary>
		/// Get the factory that creates the list items.
		/// </summary>
		public IRecordRoot Provider()
		{
			// The factory is exposed under its IRecordRoot type.
			return Factory;
		}

		/// <summary>
		/// Get the owner of the list.
		/// </summary>
		public IStorageProvider GetOwner()
		{
			return owner;
		}

		/// <summary>
		/// Set the owner of the list and of all its items.
		/// </summary>
		public void SetOwner(IStorageProvider newOwner)
		{
			if (!object.ReferenceEquals(owner, newOwner))
			{
				IStorageProvider oldOwner = owner;
				// The field is set before the items are visited, so each item's owner-changed
				// notification, checked by HandleItemOwnerChanged, compares against the new owner
				// and does not throw.
				owner = newOwner;
				OnOwnerChanging(oldOwner, newOwner);
				foreach (object item in this)
				{
					((IReferenceItem)item).SetOwner(newOwner);
				}
				OnOwnerChanged(oldOwner, newOwner);
			}
		}

		/// <summary>
		/// Return true if the list is suspended.
		/// </summary>
		public bool IsSuspended
		{
			get { return suspendCount > 0; }
		}

		/// <summary>
		/// It is called when starting suspending the list of the reference parameters.
		/// </summary>
		protected virtual void OnSuspending()
		{
		}

		/// <summary>
		/// It is called when suspending the list of the reference parameters is finished.
		/// </summary>
		protected virtual void OnSuspended()
		{
		}

		/// <summary>
		/// It is called when starting resuming the list of the reference parameters.
		/// </summary>
		protected virtual void OnResuming()
		{
		}

		/// <summary>
		/// It is called when resuming the list of the reference parameters is finished.
		/// </summary>
		protected virtual void OnResumed()
		{
		}

		/// <summary>
		/// Suspend the list of the reference parameters together with its items.
		/// </summary>
		public void Suspend()
		{
			// Suspension nests as a counter: only the first Suspend reaches the items, so three
			// Suspend calls need three Resume calls before items resume.
			if (suspendCount++ == 0)
			{
				OnSuspending();
				foreach (IReferenceItem item in this)
				{
					item.Suspend();
				}
				OnSuspended();
			}
		}

		/// <summary>
		/// Resume the list of the reference parameters together with its items.
		/// </summary>
		public void Resume()
		{
			// Only the call that brings the count back to zero resumes the items. A Resume without
			// a matching Suspend takes the count below zero, and the list then stays unsuspended
			// until enough Suspend calls bring it back above zero.
			if (--suspendCount == 0)
			{
				OnResuming();
				foreach (IReferenceItem item in this)
				{
					item.Resume();
				}
				OnResumed();
			}
		}

		/// <summary>
		/// Listen to changing the items.
		/// </summary>
		public void AddItemChanging(RecordArchivedHandler value)
		{
			// The handler list is swapped without a lock: the combined delegate is published
			// only if no other thread replaced the field in between, otherwise the loop
			// retries with the newer value.
			RecordArchivedHandler current = itemChanging;
			RecordArchivedHandler previous;
			do
			{
				previous = current;
				RecordArchivedHandler combined = (RecordArchivedHandler)System.Delegate.Combine(previous, value);
				current = System.Threading.Interlocked.CompareExchange(ref itemChanging, combined, previous);
			}
			while (!object.ReferenceEquals(current, previous));
		}

		public void RemoveItemChanging(RecordArchivedHandler value)
		{
			RecordArchivedHandler current = itemChanging;
			RecordArchivedHandler previous;
			do
			{
				previous = current;
				RecordArchivedHandler combined = (RecordArchivedHandler)System.Delegate.Remove(previous, value);
				current = System.Threading.Interlocked.CompareExchange(ref itemChanging, combined, previous);
			}
			while (!object.ReferenceEquals(current, previous));
		}

		/// <summary>
		/// Listen to changing the owner of the list.
		/// </summary>
		public void AddOwnerChanged(RecordMarkHandler value)
		{
			RecordMarkHandler current = ownerChanged;
			RecordMarkHandler previous;
			do
			{
				previous = current;
				RecordMarkHandler combined = (RecordMarkHandler)System.Delegate.Combine(previous, value);
				current = System.Threading.Interlocked.CompareExchange(ref ownerChanged, combined, previous);
			}
			while (!object.ReferenceEquals(current, previous));
		}

		public void RemoveOwnerChanged(RecordMarkHandler value)
		{
			RecordMarkHandler current = ownerChanged;
			RecordMarkHandler previous;
			do
			{
				previous = current;
				RecordMarkHandler combined = (RecordMarkHandler)System.Delegate.Remove(previous, value);
				current = System.Threading.Interlocked.CompareExchange(ref ownerChanged, combined, previous);
			}
			while (!object.ReferenceEquals(current, previous));
		}

		/// <summary>
		/// Raise the ItemChanging event.
		/// </summary>
		protected virtual void OnItemChanging(IRecordNotifier item, IStorageProvider oldOwner, IStorageProvider newOwner)
		{
			if (itemChanging != null)
			{
				itemChanging(this, CreateChangingArgs(item, oldOwner, newOwner));
			}
		}

		/// <summary>
		/// It is called before the items get the new owner.
		/// </summary>
		protected virtual void OnOwnerChanging(IStorageProvider oldOwner, IStorageProvider newOwner)
		{
		}

		/// <summary>
		/// Raise the OwnerChanged event.
		/// </summary>
		protected virtual void OnOwnerChanged(IStorageProvider oldOwner, IStorageProvider newOwner)
		{
			if (ownerChanged != null)
			{
				ownerChanged(this, CreateChangedArgs(oldOwner, newOwner));
			}
		}

		/// <summary>
		/// Create and return ItemChanging event arguments
		/// </summary>
		protected virtual ValueChangeEventArgs CreateChangingArgs(IRecordNotifier item, IStorageProvider oldOwner, IStorageProvider newOwner)
		{
			return new ValueChangeEventArgs(item, oldOwner, newOwner);
		}

		/// <summary>
		/// Create and return OwnerChanged event arguments
		/// </summary>
		protected virtual ValuePairEventArgs CreateChangedArgs(IStorageProvider oldOwner, IStorageProvider newOwner)
		{
			return new ValuePairEventArgs(oldOwner, newOwner);
		}

		/// <summary>
		/// It performs some action when inserting the argument structure into the list.
		/// </summary>
		protected override void OnInserting(IRecordNotifier item, int index)
		{
			AttachItem((IReferenceItem)item);
			base.OnInserting(item, index);
		}

		/// <summary>
		/// It performs some action when the argument structure is removed from the list.
		/// </summary>
		protected override void OnRemoving(IRecordNotifier item, int index)
		{
			DetachItem((IReferenceItem)item);
			base.OnRemoving(item, index);
		}

		/// <summary>
		/// It performs some action when adding the argument structure 
		/// to the list of the reference parameters.
		/// </summary>
		private void AttachItem(IReferenceItem item)
		{
			// An item must already carry the list's owner before it enters; a mismatch throws
			// before any handler is attached, so the list is left unchanged.
			if (!object.ReferenceEquals(item.GetOwner(), owner))
			{
				throw new System.InvalidOperationException();
			}
			// A new item joins the current suspension state, so that the matching Resume of the
			// list later reaches it too.
			if (IsSuspended)
			{
				item.Suspend();
			}
			item.ItemChanging += new RecordArchivedHandler(HandleItemChanging);
			item.OwnerChanged += new RecordMarkHandler(HandleItemOwnerChanged);
		}

		/// <summary>
		/// It performs some action when removing the argument structure 
		/// from the list of the reference parameters.
		/// </summary>
		private void DetachItem(IReferenceItem item)
		{
			item.ItemChanging -= new RecordArchivedHandler(HandleItemChanging);
			item.OwnerChanged -= new RecordMarkHandler(HandleItemOwnerChanged);
			// The extra Suspend from AttachItem is undone here, so an item taken out of a
			// suspended list does not stay suspended.
			if (IsSuspended)
			{
				item.Resume();
			}
		}

		/// <summary>
		/// Handle the change event of an item.
		/// </summary>
		private void HandleItemChanging(object sender, ValueChangeEventArgs e)
		{
			// The list's own event is raised with the item as sender and the item's old and new
			// values passed on as the owner pair.
			OnItemChanging((IRecordNotifier)(IReferenceItem)sender, e.Item, e.NewValue);
		}

		/// <summary>
		/// Check that an item keeps the owner of the list.
		/// </summary>
		private void HandleItemOwnerChanged(object sender, ValuePairEventArgs e)
		{
			// An item's owner may change only together with the list's owner; any other change
			// throws from inside the item's event.
			if (!object.ReferenceEquals(((IReferenceItem)sender).GetOwner(), owner))
			{
				throw new System.InvalidOperationException();
			}
		}

		/// <summary>
		/// Add a new reference parameter and return its index.
		/// </summary>
		public virtual int AddParameter(ParameterReference parameter)
		{
			IHandleSource source = Factory.CreateHandle();
			source.SetOwner(parameter);
			// The owner is set before Add, because AttachItem rejects an item whose owner differs
			// from the list's.
			source.SetProvider(owner);
			return Add(source);
		}

		/// <summary>
		/// Insert a new reference parameter in the specified position.
		/// </summary>
		public virtual void InsertParameter(int index, ParameterReference parameter)
		{
			IHandleSource source = Factory.CreateHandle();
			source.SetOwner(parameter);
			source.SetProvider(owner);
			Insert(index, source);
		}

		/// <summary>
		/// Reduce the reference parameters.
		/// </summary>
		public void Reduce()
		{
			if (Count > 0)
			{
				// The items are rewritten in place within one clearing/cleared bracket, so
				// listeners see a single bulk change rather than one per item. An empty list
				// raises neither call.
				OnClearing("Reducing the reference parameter list");
				foreach (IHandleSource item in this)
				{
					item.SetOwner(ParameterReference.Reduce(item.GetProvider(), item.Owner()));
				}
				OnCleared();
			}
		}

		/// <summary>
		/// Import the data from the specified collection of the reference parameters.
		/// </summary>
		public void Import(IPageHandler source)
		{
			if (source.Count > 0)
			{
				OnClearing("Importing the reference parameter list");
				// Each entry is copied against its source owner and added with this list's owner;
				// existing entries are kept, so an import appends. Passing this list as its own
				// source changes the list during its own enumeration.
				foreach (IHandleSource item in source)
				{
					AddParameter(ParameterReference.Copy(item.GetProvider(), item.Owner()));
				}
				OnCleared();
			}
		}
	}
}
