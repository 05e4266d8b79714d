/*
 * TreeNode holds a node's flags, a reference count, a lock count and one current TreeItem. Code
 * elsewhere in the assembly drives it through the internal Set* and Notify* methods. Its On* hooks
 * raise the node's own events and then forward to Host notifications. Swapping or refreshing the
 * current entry runs a fixed sequence of item calls, and each step is reported to Host through the
 * overridable *Entry methods. A TreeItem keeps its own reference count and calls back into its
 * owning node when that count reaches or leaves zero. NavigationEvents2 stores ItemAddedHandler
 * delegates in a dictionary, keyed by shared static objects.
 */
using Nodes;
using Core;
using App.Events;
using ModelElement = App.Events.ModelElement;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Threading;

namespace App.TreeNodes
{
	public abstract partial class TreeNode
	{
		/// <summary>
		/// Only SetActive writes this flag. While it is false, the On* hooks that check it raise
		/// their events but skip the Host notification.
		/// </summary>
		private bool isActive;

		private bool isLoaded;

		private bool isVisible;

		private bool isEnabled;

		/// <summary>
		/// Starts at 0, so HasActivations is false until the first AddReference.
		/// </summary>
		private long referenceCount;

		/// <summary>
		/// Created on first use by GetProperties; null until then.
		/// </summary>
		private IDictionary properties;

		/// <summary>
		/// The entry currently bound to this node. Only SwitchEntry assigns it, so every change
		/// goes through its release and open sequence.
		/// </summary>
		private TreeItem currentEntry;

		/// <summary>
		/// Receives every Notify* call made by the On* hooks and the *Entry methods, so a null host
		/// would make those calls throw.
		/// </summary>
		protected readonly ModelElement Host;

		protected readonly IStorageProvider Context;

		private EventHandler activated;

		private EventHandler deactivated;

		private EventHandler loading;

		private EventHandler loaded;

		private EventHandler unloading;

		private EventHandler unloaded;

		private EventHandler showing;

		private EventHandler hidden;

		private ItemUpdatedHandler contentChanging;

		private ItemUpdatedHandler contentChanged;

		private EventHandler closed;

		/// <summary>
		/// Starts at 1, not 0, so a new node is not idle: IsIdle stays false until Unlock brings
		/// the count down to 0.
		/// </summary>
		private long lockCount = 1L;

		public abstract TreeNode CreateDuplicate();

		public abstract IItemList CreateRenderer();

		public abstract ItemNode CreateStyle();

		public abstract IMapper CreateTransition();

		public abstract IMapper CreateExitTransition();

		public abstract bool IsReady();

		public abstract bool IsQuiescent();

		public abstract bool HasContent();

		public abstract bool CanAccept(Direction direction);

		public abstract bool Accepts(Direction direction);

		public abstract NamePath CreateFormatter();

		/// <summary>
		/// OnActivated calls this when the node is activated and has no current entry. SwitchEntry
		/// then installs what it returns.
		/// </summary>
		protected abstract TreeItem CreateEntry();

		/// <summary>
		/// Internal, so only types in this assembly can derive from TreeNode.
		/// </summary>
		internal TreeNode(ModelElement host, IStorageProvider context)
		{
			Host = host;
			Context = context;
		}

		/// <summary>
		/// Builds the dictionary the first time it is asked for, then keeps returning that same
		/// instance.
		/// </summary>
		public IDictionary GetProperties()
		{
			if (properties == null)
			{
				properties = new HybridDictionary();
			}
			return properties;
		}

		public ModelElement GetHost()
		{
			return Host;
		}

		public TreeItem GetCurrentEntry()
		{
			return currentEntry;
		}

		public IStorageProvider GetContext()
		{
			return Context;
		}

		public bool IsShown()
		{
			return isVisible;
		}

		public bool IsEnabled()
		{
			return isEnabled;
		}

		/// <summary>
		/// True for any nonzero count, so a count driven below zero by extra ReleaseReference calls
		/// also reads as true.
		/// </summary>
		public bool HasActivations()
		{
			return referenceCount != 0;
		}

		/// <summary>
		/// With lockCount starting at 1, a new node reports idle only after one more Unlock than
		/// Lock, for example Lock then Unlock twice: 1→2→1→0.
		/// </summary>
		public bool IsIdle()
		{
			return lockCount == 0;
		}

		public bool HasNoContext()
		{
			return Context == null;
		}

		protected virtual bool HasCurrentEntry()
		{
			return GetCurrentEntry() != null;
		}

		/// <summary>
		/// Adds without a lock. It reads the delegate, combines the handler into it, and publishes
		/// the result only if the field still holds what was read. If another thread changed the
		/// field in between, CompareExchange returns the new value and the loop tries again on top
		/// of it.
		/// </summary>
		public void AddActivated(EventHandler handler)
		{
			EventHandler eventHandler = activated;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref activated, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		/// <summary>
		/// Works like the add loop but with Delegate.Remove. Removing a handler that is not
		/// subscribed leaves the list unchanged.
		/// </summary>
		public void RemoveActivated(EventHandler handler)
		{
			EventHandler eventHandler = activated;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref activated, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void AddDeactivated(EventHandler handler)
		{
			EventHandler eventHandler = deactivated;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref deactivated, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveDeactivated(EventHandler handler)
		{
			EventHandler eventHandler = deactivated;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref deactivated, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void AddLoading(EventHandler handler)
		{
			EventHandler eventHandler = loading;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref loading, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveLoading(EventHandler handler)
		{
			EventHandler eventHandler = loading;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref loading, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void AddLoaded(EventHandler handler)
		{
			EventHandler eventHandler = loaded;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref loaded, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveLoaded(EventHandler handler)
		{
			EventHandler eventHandler = loaded;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref loaded, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void AddUnloading(EventHandler handler)
		{
			EventHandler eventHandler = unloading;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref unloading, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveUnloading(EventHandler handler)
		{
			EventHandler eventHandler = unloading;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref unloading, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void AddUnloaded(EventHandler handler)
		{
			EventHandler eventHandler = unloaded;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref unloaded, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveUnloaded(EventHandler handler)
		{
			EventHandler eventHandler = unloaded;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref unloaded, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void AddShowing(EventHandler handler)
		{
			EventHandler eventHandler = showing;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref showing, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveShowing(EventHandler handler)
		{
			EventHandler eventHandler = showing;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref showing, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void AddHidden(EventHandler handler)
		{
			EventHandler eventHandler = hidden;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref hidden, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveHidden(EventHandler handler)
		{
			EventHandler eventHandler = hidden;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref hidden, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		/// <summary>
		/// The same compare-and-swap loop as the EventHandler events, applied to an
		/// ItemUpdatedHandler field.
		/// </summary>
		public void AddContentChanging(ItemUpdatedHandler handler)
		{
			ItemUpdatedHandler current = contentChanging;
			ItemUpdatedHandler previous;
			do
			{
				previous = current;
				ItemUpdatedHandler value = (ItemUpdatedHandler)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange(ref contentChanging, value, previous);
			}
			while ((object)current != previous);
		}

		public void RemoveContentChanging(ItemUpdatedHandler handler)
		{
			ItemUpdatedHandler current = contentChanging;
			ItemUpdatedHandler previous;
			do
			{
				previous = current;
				ItemUpdatedHandler value = (ItemUpdatedHandler)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange(ref contentChanging, value, previous);
			}
			while ((object)current != previous);
		}

		public void AddContentChanged(ItemUpdatedHandler handler)
		{
			ItemUpdatedHandler current = contentChanged;
			ItemUpdatedHandler previous;
			do
			{
				previous = current;
				ItemUpdatedHandler value = (ItemUpdatedHandler)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange(ref contentChanged, value, previous);
			}
			while ((object)current != previous);
		}

		public void RemoveContentChanged(ItemUpdatedHandler handler)
		{
			ItemUpdatedHandler current = contentChanged;
			ItemUpdatedHandler previous;
			do
			{
				previous = current;
				ItemUpdatedHandler value = (ItemUpdatedHandler)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange(ref contentChanged, value, previous);
			}
			while ((object)current != previous);
		}

		public void AddClosed(EventHandler handler)
		{
			EventHandler eventHandler = closed;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref closed, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveClosed(EventHandler handler)
		{
			EventHandler eventHandler = closed;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref closed, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		protected internal bool IsActive()
		{
			return isActive;
		}

		protected internal bool IsLoaded()
		{
			return isLoaded;
		}

		/// <summary>
		/// This hook and the three after it do nothing here. NotifyAttaching, NotifyDetaching,
		/// NotifyEnabling and NotifyDisabling reach them.
		/// </summary>
		protected virtual void OnAttaching()
		{
		}

		protected virtual void OnDetaching()
		{
		}

		protected virtual void OnEnabling()
		{
		}

		protected virtual void OnDisabling()
		{
		}

		/// <summary>
		/// Raises activated before it creates an entry, so handlers see the node with no current
		/// entry when activation is the first one.
		/// </summary>
		protected virtual void OnActivated()
		{
			if (activated != null)
			{
				activated(this, EventArgs.Empty);
			}
			// An existing entry is kept. Activating again does not rebuild it.
			if (currentEntry == null)
			{
				SwitchEntry(CreateEntry());
			}
		}

		/// <summary>
		/// Raises activated, then drops the current entry through SwitchEntry(null). That runs the
		/// release sequence on the old entry and fires OnClosed.
		/// </summary>
		protected virtual void OnActivatedReset()
		{
			if (activated != null)
			{
				activated(this, EventArgs.Empty);
			}
			if (currentEntry != null)
			{
				SwitchEntry(null);
			}
		}

		/// <summary>
		/// Once the deactivated event has fired, any current entry is put through EnterEntry, which
		/// marks it shown.
		/// </summary>
		protected virtual void OnDeactivated()
		{
			if (deactivated != null)
			{
				deactivated(this, EventArgs.Empty);
			}
			if (currentEntry != null)
			{
				EnterEntry(currentEntry);
			}
		}

		/// <summary>
		/// Runs like OnDeactivated, but the entry goes through LeaveEntry and is marked not shown.
		/// </summary>
		protected virtual void OnDeactivatedAndExit()
		{
			if (deactivated != null)
			{
				deactivated(this, EventArgs.Empty);
			}
			if (currentEntry != null)
			{
				LeaveEntry(currentEntry);
			}
		}

		/// <summary>
		/// The On* handlers below raise their event first. After that, they tell the host only
		/// while the node is active. Each announces a change of one state slot: OnLoading of
		/// IsReady, OnLoaded of IsQuiescent, OnUnloading of HasContent, OnUnloaded of the
		/// reference count, OnShowing of the lock count, OnHidden of the formatter; per direction,
		/// OnContentChanging of CanAccept and OnContentChanged of Accepts.
		/// </summary>
		protected virtual void OnLoading()
		{
			if (loading != null)
			{
				loading(this, EventArgs.Empty);
			}
			if (isActive)
			{
				Host.NotifyEntryAdding(this);
			}
		}

		protected virtual void OnLoaded()
		{
			if (loaded != null)
			{
				loaded(this, EventArgs.Empty);
			}
			if (isActive)
			{
				Host.NotifyEntryRemoving(this);
			}
		}

		protected virtual void OnUnloading()
		{
			if (unloading != null)
			{
				unloading(this, EventArgs.Empty);
			}
			if (isActive)
			{
				Host.NotifyEntryInserted(this);
			}
		}

		protected virtual void OnUnloaded()
		{
			if (unloaded != null)
			{
				unloaded(this, EventArgs.Empty);
			}
			if (isActive)
			{
				Host.NotifyEntryDeleted(this);
			}
		}

		protected virtual void OnShowing()
		{
			if (showing != null)
			{
				showing(this, EventArgs.Empty);
			}
			if (isActive)
			{
				Host.NotifyEntryUpdating(this);
			}
		}

		/// <summary>
		/// Does not check isActive. It refreshes a current entry through AssignEntry instead of
		/// notifying Host directly.
		/// </summary>
		protected virtual void OnHidden()
		{
			if (hidden != null)
			{
				hidden(this, EventArgs.Empty);
			}
			if (currentEntry != null)
			{
				AssignEntry(currentEntry);
			}
		}

		/// <summary>
		/// Wraps the direction in a ValueEventArgs for handlers. Neither this method nor
		/// OnContentChanged notifies Host.
		/// </summary>
		protected virtual void OnContentChanging(Direction direction)
		{
			if (contentChanging != null)
			{
				contentChanging(this, new ValueEventArgs(direction));
			}
		}

		protected virtual void OnContentChanged(Direction direction)
		{
			if (contentChanged != null)
			{
				contentChanged(this, new ValueEventArgs(direction));
			}
		}

		/// <summary>
		/// SwitchEntry calls this at the end of each call that actually changes the entry. Host
		/// hears of it only while the node is active.
		/// </summary>
		protected virtual void OnClosed()
		{
			if (closed != null)
			{
				closed(this, EventArgs.Empty);
			}
			if (isActive)
			{
				Host.NotifyEntryReplacing(this);
			}
		}

		/// <summary>
		/// Reached from TreeItem.OnClosed through NotifyShowEntry when an attached item's reference
		/// count reaches or leaves zero.
		/// </summary>
		protected virtual void ShowEntry(TreeItem entry)
		{
			Host.NotifyLinkAdding(entry);
		}

		protected virtual void ClearEntry(TreeItem entry)
		{
			Host.NotifyLinkRemoving(entry);
		}

		protected virtual void DisposeEntry(TreeItem entry)
		{
			Host.NotifyLinkInserted(entry);
		}

		protected virtual void OpenEntry(TreeItem entry)
		{
			Host.NotifyLinkDeleted(entry);
		}

		protected virtual void CloseEntry(TreeItem entry)
		{
			Host.NotifyLinkUpdating(entry);
		}

		protected virtual void ReleaseEntry(TreeItem entry)
		{
			Host.NotifyLinkUpdated(entry);
		}

		protected virtual void RemoveEntry(TreeItem entry)
		{
			Host.NotifyLinkReplacing(entry);
		}

		protected virtual void ActivateEntry(TreeItem entry)
		{
			Host.NotifyLinkRelinking(entry);
		}

		protected virtual void DeactivateEntry(TreeItem entry)
		{
			Host.NotifyLinkDetaching(entry);
		}

		protected virtual void InsertEntry(TreeItem entry)
		{
			Host.NotifyLinkReattaching(entry);
		}

		/// <summary>
		/// Replaces the current entry. The old entry is released first and the new one is opened
		/// second, and each of the two sequences starts and ends with a Host notification.
		/// </summary>
		protected void SwitchEntry(TreeItem entry)
		{
			// Passing the entry already installed, or null when there is none, returns early.
			// OnClosed does not fire.
			if (currentEntry == entry)
			{
				return;
			}
			// Release order for the old entry: Host link-updating, NotifyInitialized, deselect,
			// activated event again, Host link-updated.
			if (currentEntry != null)
			{
				CloseEntry(currentEntry);
				currentEntry.NotifyInitialized();
				currentEntry.SetSelected(false);
				currentEntry.RaiseActivatedAgain();
				ReleaseEntry(currentEntry);
				// Runs only when CreateCopy returns this same instance. The old entry then gains a
				// reference, mirroring the ReleaseReference on the opening side.
				if (currentEntry == currentEntry.CreateCopy())
				{
					currentEntry.AddReference();
				}
			}
			// The field changes only after the old entry's sequence has finished, so its handlers
			// still see it as the node's current entry.
			currentEntry = entry;
			if (currentEntry != null)
			{
				// The entry takes the node's formatter as its state before any notification. Its
				// ToString then reflects the node.
				currentEntry.SetState(CreateFormatter());
				// The entry's shown flag is copied from the node's enabled flag, not from its
				// visible flag.
				currentEntry.SetShown(IsEnabled());
				DisposeEntry(currentEntry);
				currentEntry.NotifyInitializing();
				currentEntry.SetSelected(true);
				currentEntry.RaiseActivated();
				OpenEntry(currentEntry);
				if (currentEntry == currentEntry.CreateCopy())
				{
					currentEntry.ReleaseReference();
				}
			}
			// Runs after both sequences, including when the new entry is null.
			OnClosed();
		}

		/// <summary>
		/// Reports to Host before and after changing the item. The item is marked shown before its
		/// deactivated event fires, so handlers see it as shown.
		/// </summary>
		protected void EnterEntry(TreeItem entry)
		{
			RemoveEntry(entry);
			entry.NotifyEnabling();
			entry.SetShown(true);
			entry.RaiseDeactivated();
			ActivateEntry(entry);
		}

		/// <summary>
		/// The mirror of EnterEntry. The item is marked not shown before RaiseDeactivatedAgain, and
		/// Host is notified on both sides.
		/// </summary>
		protected void LeaveEntry(TreeItem entry)
		{
			DeactivateEntry(entry);
			entry.NotifyEnabled();
			entry.SetShown(false);
			entry.RaiseDeactivatedAgain();
			InsertEntry(entry);
		}

		/// <summary>
		/// Recomputes the entry's state from a fresh CreateFormatter result and raises changed
		/// before Host is told through ClearEntry.
		/// </summary>
		protected void AssignEntry(TreeItem entry)
		{
			entry.SetState(CreateFormatter());
			entry.RaiseChanged();
			ClearEntry(entry);
		}

		internal void NotifyAttaching()
		{
			OnAttaching();
		}

		internal void NotifyDetaching()
		{
			OnDetaching();
		}

		internal void NotifyEnabling()
		{
			OnEnabling();
		}

		internal void NotifyDisabling()
		{
			OnDisabling();
		}

		/// <summary>
		/// Changing this flag does not raise anything. It only controls whether later hooks notify
		/// Host.
		/// </summary>
		internal void SetActive(bool value)
		{
			isActive = value;
		}

		internal void SetLoaded(bool value)
		{
			isLoaded = value;
		}

		internal void SetVisible(bool value)
		{
			isVisible = value;
		}

		internal void SetEnabled(bool value)
		{
			isEnabled = value;
		}

		/// <summary>
		/// The internal Notify* methods let assembly code trigger the protected On* hooks, which
		/// subclasses can override.
		/// </summary>
		internal void NotifyActivated()
		{
			OnActivated();
		}

		internal void NotifyActivatedReset()
		{
			OnActivatedReset();
		}

		internal void NotifyDeactivated()
		{
			OnDeactivated();
		}

		internal void NotifyDeactivatedAndExit()
		{
			OnDeactivatedAndExit();
		}

		internal void NotifyShowEntry(TreeItem entry)
		{
			ShowEntry(entry);
		}

		/// <summary>
		/// Calls CreateFormatter on each call, so the text follows the node's current state.
		/// </summary>
		public override string ToString()
		{
			return NamePath.ToText(CreateFormatter());
		}

		/// <summary>
		/// Post-increment: num holds the old value. OnUnloaded fires only on the 0→1 step, so the
		/// sequence 0→1→2 fires it once.
		/// </summary>
		public void AddReference()
		{
			long num = referenceCount++;
			if (num == 0L)
			{
				OnUnloaded();
			}
		}

		/// <summary>
		/// Pre-decrement: num holds the new value. OnUnloaded fires only on the 1→0 step. The same
		/// hook therefore marks both the first reference and the last release.
		/// </summary>
		public void ReleaseReference()
		{
			long num = --referenceCount;
			if (num == 0L)
			{
				OnUnloaded();
			}
		}

		/// <summary>
		/// Post-increment: OnShowing fires when the count goes from 0 to 1. With the initial value
		/// of 1, a first Lock goes 1→2 and stays silent.
		/// </summary>
		public void Lock()
		{
			long num = lockCount++;
			if (num == 0L)
			{
				OnShowing();
			}
		}

		/// <summary>
		/// Pre-decrement: OnShowing fires when the count reaches 0. From the initial 1, a single
		/// Unlock fires it.
		/// </summary>
		public void Unlock()
		{
			long num = --lockCount;
			if (num == 0L)
			{
				OnShowing();
			}
		}
	}

	/// <summary>
	/// An entry owned by one TreeNode. It holds flags set by its owner, a NamePath state, events
	/// and a reference count that starts at 1.
	/// </summary>
	public abstract class TreeItem
	{
		private bool isAttached;

		private bool isSelected;

		private bool isShown;

		private IDictionary properties;

		private NamePath state;

		private TreeNode owner;

		private EventHandler activated;

		private EventHandler deactivated;

		private EventHandler unloaded;

		private EventHandler changed;

		/// <summary>
		/// Starts at 1 while the node's count starts at 0. ReleaseReference on a new item goes 1→0,
		/// fires OnClosed and makes IsUnreferenced true.
		/// </summary>
		private int referenceCount = 1;

		public abstract TreeItem CreateCopy();

		public abstract IItemCollection CreateRenderState();

		public abstract PageNode CreateLayout();

		internal TreeItem(TreeNode owner)
		{
			this.owner = owner;
		}

		public IDictionary GetProperties()
		{
			if (properties == null)
			{
				properties = new HybridDictionary();
			}
			return properties;
		}

		public TreeNode GetOwner()
		{
			return owner;
		}

		/// <summary>
		/// Reads the owner's context, so the item has no storage provider of its own. A null owner
		/// would throw here.
		/// </summary>
		public IStorageProvider GetContext()
		{
			return owner.GetContext();
		}

		public bool IsSelected()
		{
			return isSelected;
		}

		public bool IsShown()
		{
			return isShown;
		}

		public bool IsUnreferenced()
		{
			return referenceCount == 0;
		}

		/// <summary>
		/// Returns true whatever the item's state.
		/// </summary>
		public bool IsValid()
		{
			return true;
		}

		public NamePath GetState()
		{
			return state;
		}

		public void AddActivated(EventHandler handler)
		{
			EventHandler eventHandler = activated;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref activated, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveActivated(EventHandler handler)
		{
			EventHandler eventHandler = activated;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref activated, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void AddDeactivated(EventHandler handler)
		{
			EventHandler eventHandler = deactivated;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref deactivated, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveDeactivated(EventHandler handler)
		{
			EventHandler eventHandler = deactivated;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref deactivated, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void AddUnloaded(EventHandler handler)
		{
			EventHandler eventHandler = unloaded;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref unloaded, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveUnloaded(EventHandler handler)
		{
			EventHandler eventHandler = unloaded;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref unloaded, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void AddChanged(EventHandler handler)
		{
			EventHandler eventHandler = changed;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref changed, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		public void RemoveChanged(EventHandler handler)
		{
			EventHandler eventHandler = changed;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref changed, value, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}

		protected internal bool IsAttached()
		{
			return isAttached;
		}

		protected virtual void OnInitializing()
		{
		}

		protected virtual void OnInitialized()
		{
		}

		protected virtual void OnEnabling()
		{
		}

		protected virtual void OnEnabled()
		{
		}

		protected virtual void OnActivated()
		{
			if (activated != null)
			{
				activated(this, EventArgs.Empty);
			}
		}

		protected virtual void OnActivatedAgain()
		{
			if (activated != null)
			{
				activated(this, EventArgs.Empty);
			}
		}

		protected virtual void OnDeactivated()
		{
			if (deactivated != null)
			{
				deactivated(this, EventArgs.Empty);
			}
		}

		protected virtual void OnDeactivatedAgain()
		{
			if (deactivated != null)
			{
				deactivated(this, EventArgs.Empty);
			}
		}

		protected virtual void OnChanged()
		{
			if (changed != null)
			{
				changed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the unloaded event, then reports back to the owner only while the item is
		/// attached.
		/// </summary>
		protected virtual void OnClosed()
		{
			if (unloaded != null)
			{
				unloaded(this, EventArgs.Empty);
			}
			// Only SetAttached changes this flag. While it is false, reference changes raise the
			// event but do not reach the owner.
			if (isAttached)
			{
				owner.NotifyShowEntry(this);
			}
		}

		internal void NotifyInitializing()
		{
			OnInitializing();
		}

		internal void NotifyInitialized()
		{
			OnInitialized();
		}

		internal void NotifyEnabling()
		{
			OnEnabling();
		}

		internal void NotifyEnabled()
		{
			OnEnabled();
		}

		internal void SetAttached(bool value)
		{
			isAttached = value;
		}

		internal void SetSelected(bool value)
		{
			isSelected = value;
		}

		internal void SetShown(bool value)
		{
			isShown = value;
		}

		internal void SetState(NamePath value)
		{
			state = value;
		}

		internal void RaiseActivated()
		{
			OnActivated();
		}

		internal void RaiseActivatedAgain()
		{
			OnActivatedAgain();
		}

		internal void RaiseDeactivated()
		{
			OnDeactivated();
		}

		internal void RaiseDeactivatedAgain()
		{
			OnDeactivatedAgain();
		}

		internal void RaiseChanged()
		{
			OnChanged();
		}

		public override string ToString()
		{
			return NamePath.ToText(GetState());
		}

		/// <summary>
		/// Post-increment: OnClosed fires only on the 0→1 step, for example after ReleaseReference
		/// has brought a new item to 0.
		/// </summary>
		public void AddReference()
		{
			int num = referenceCount++;
			if (num == 0)
			{
				OnClosed();
			}
		}

		/// <summary>
		/// Pre-decrement: OnClosed fires on reaching 0. Counting from the initial 1, one release is
		/// enough.
		/// </summary>
		public void ReleaseReference()
		{
			int num = --referenceCount;
			if (num == 0)
			{
				OnClosed();
			}
		}
	}

	public class NavigationEventArgs : EventArgs
	{
		private TreeItem entry;

		public TreeItem GetEntry()
		{
			return entry;
		}

		public NavigationEventArgs(TreeItem entry)
		{
			this.entry = entry;
		}
	}

	/// <summary>
	/// Provides helper methods for a dictionary of ItemAddedHandler delegates, keyed by the four
	/// static objects below. Each key is distinct by reference.
	/// </summary>
	public class NavigationEvents2
	{
		public static readonly object ActivatedKey = new object();

		public static readonly object DeactivatedKey = new object();

		public static readonly object UnloadedKey = new object();

		public static readonly object ChangedKey = new object();

		/// <summary>
		/// Callers must keep the returned dictionary, because a null input makes this method create
		/// and return a new one.
		/// </summary>
		public static IDictionary AddHandler(IDictionary handlers, object key, ItemAddedHandler handler)
		{
			if (handlers == null)
			{
				handlers = new ListDictionary();
				handlers.Add(key, handler);
			}
			else
			{
				// Adding to a missing key works: the indexer returns null, and null plus the
				// handler gives just the handler.
				handlers[key] = (ItemAddedHandler)handlers[key] + handler;
			}
			return handlers;
		}

		/// <summary>
		/// A null dictionary is ignored.
		/// </summary>
		public static void RemoveHandler(IDictionary handlers, object key, ItemAddedHandler handler)
		{
			if (handlers != null)
			{
				// When the last handler is removed, the key stays in the dictionary with a null
				// value, which RaiseEvent treats as no handlers.
				handlers[key] = (ItemAddedHandler)handlers[key] - handler;
			}
		}

		/// <summary>
		/// Does nothing when the dictionary is null or the key has no handler. Otherwise each call
		/// wraps the entry in a new NavigationEventArgs.
		/// </summary>
		public static void RaiseEvent(IDictionary handlers, object key, object sender, TreeItem entry)
		{
			if (handlers != null)
			{
				ItemAddedHandler handler = (ItemAddedHandler)handlers[key];
				handler?.Invoke(sender, new NavigationEventArgs(entry));
			}
		}
	}
}
