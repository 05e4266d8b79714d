/*
 * Keeps three registries and raises events around each change to them: an entry index of
 * ModelElements keyed by their source, a reference index of TreeItems keyed by their context, and
 * an item list that tags each TreeNode onto its own context. Protected virtual hooks do each
 * registration and raise the matching index events. Internal wrappers route outside calls to those
 * hooks, so a subclass override sees them all. Elements are added and removed in fixed phases, and
 * the batch forms finish each phase for every element first. Counters for locks, suspensions and
 * references raise events only when a count leaves or reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using App.Contexts;
using App.Events;
using ModelElement = App.Events.ModelElement;
using Core;
using Nodes;
using IRecordStore = App.Contexts.IRecordStore;

namespace App.TreeNodes
{
	/// <summary>
	/// Subclasses supply Parent, Root, IsEmpty, IsLoaded and FindItem. FindItem gives the element
	/// for a source the entry index lacks. GetOrCreateEntry and EnsureEntries call methods on its
	/// result at once, so there it must not return null. The item list's enumerator calls
	/// Parent().GetOwner() when it is made, so Parent must be usable before any enumeration.
	/// </summary>
	public abstract class CacheBase
	{
		protected readonly IStorageProvider context;
		private EntryIndex entryIndex;
		private ItemList itemList;
		private ReferenceIndex referenceIndex;
		/// <summary>
		/// Stays null until Properties is first read, so a cache that never uses it allocates no
		/// dictionary.
		/// </summary>
		private IDictionary properties;
		/// <summary>
		/// Set only through SetInitializing and SetFrozen; this class reports these flags but makes
		/// no decision on them.
		/// </summary>
		private bool initializing;
		private bool frozen;
		/// <summary>
		/// Nesting counts for Lock/Unlock, Suspend/Resume and the reference calls. Events fire only
		/// on the step from or to zero, so every increase needs a matching decrease, or the closing
		/// event never comes.
		/// </summary>
		private long lockCount;
		private long suspendCount;
		private long referenceCount;

		public abstract TrackedCollectionBase Parent();

		public abstract ModelAdapter Root();

		public abstract bool IsEmpty();

		public abstract bool IsLoaded();

		protected abstract ModelElement FindItem(INodeSource source);

		/// <summary>
		/// Builds the three registries through virtual factories in a fixed order: entry index,
		/// then item list, then reference index, each handed this cache. A factory override runs
		/// before the subclass's own constructor body, so it must not rely on fields that body
		/// sets.
		/// </summary>
		protected CacheBase(IStorageProvider context)
		{
			this.context = context;
			entryIndex = CreateStore();
			itemList = GetOwner();
			referenceIndex = GetStore();
		}

		/// <summary>
		/// Override to supply a derived index. Each of the three factories is called once, from the
		/// constructor, and this class does not replace its result afterwards.
		/// </summary>
		protected virtual EntryIndex CreateStore()
		{
			return new EntryIndex(this);
		}

		protected virtual ItemList GetOwner()
		{
			return new ItemList(this);
		}

		protected virtual ReferenceIndex GetStore()
		{
			return new ReferenceIndex(this);
		}

		/// <summary>
		/// The registries are published only through interfaces. Outside code can read them and
		/// subscribe to them, while adding and removing go through the hooks below.
		/// </summary>
		public IRecordStore GetEntryIndex
		{
			get { return entryIndex; }
		}

		public IElementCollection GetItemList
		{
			get { return itemList; }
		}

		public IStorageIndexer GetReferenceIndex
		{
			get { return referenceIndex; }
		}

		public IStorageProvider GetContext
		{
			get { return context; }
		}

		/// <summary>
		/// HybridDictionary starts as a small list and switches to a hashtable as it grows.
		/// </summary>
		public IDictionary Properties
		{
			get
			{
				if (properties == null)
				{
					properties = new HybridDictionary();
				}
				return properties;
			}
		}

		public bool IsFrozen
		{
			get { return frozen; }
		}

		protected internal bool IsInitializing
		{
			get { return initializing; }
		}

		/// <summary>
		/// Tests for non-zero rather than positive, so an Unlock without a Lock, which leaves -1,
		/// still reads as locked.
		/// </summary>
		public bool IsLocked
		{
			get { return lockCount != 0L; }
		}

		public bool IsSuspended
		{
			get { return suspendCount != 0L; }
		}

		public bool IsReferenced
		{
			get { return referenceCount != 0L; }
		}

		/// <summary>
		/// The post-increment compares the old count, so Started fires only on the step from 0 to
		/// 1; nested Locks only add to the count.
		/// </summary>
		public void Lock()
		{
			if (lockCount++ == 0L)
			{
				RaiseStarted();
			}
		}

		/// <summary>
		/// Raises Started, the same event Lock raises, when the count returns to 0. Example: Lock,
		/// Lock, Unlock, Unlock raises Started on the first Lock and the last Unlock only, which is
		/// two events for four calls.
		/// </summary>
		public void Unlock()
		{
			if (--lockCount == 0L)
			{
				RaiseStarted();
			}
		}

		/// <summary>
		/// Counts the same way as Lock, raising InternalStarted on the step from 0 to 1; Resume
		/// raises it again when the count returns to 0.
		/// </summary>
		public void Suspend()
		{
			if (suspendCount++ == 0L)
			{
				RaiseStartedInternal();
			}
		}

		public void Resume()
		{
			if (--suspendCount == 0L)
			{
				RaiseStartedInternal();
			}
		}

		/// <summary>
		/// Stopped fires on the first reference, from 0 to 1, and Release fires it again when the
		/// last reference goes.
		/// </summary>
		protected void AddRef()
		{
			if (referenceCount++ == 0L)
			{
				RaiseStopped();
			}
		}

		/// <summary>
		/// The new total equals count only when the total was zero before the call, so the event
		/// marks the start of referencing. Example: from total 0, AddRefs(3) gives 3, which equals
		/// 3, so Stopped is raised. From total 2, AddRefs(3) gives 5 and raises nothing.
		/// </summary>
		protected void AddRefs(int count)
		{
			if ((referenceCount += count) == count)
			{
				RaiseStopped();
			}
		}

		protected void Release()
		{
			if (--referenceCount == 0L)
			{
				RaiseStopped();
			}
		}

		/// <summary>
		/// Fires only when the total lands exactly on 0. From total 5, ReleaseRefs(5) raises
		/// Stopped and ReleaseRefs(3) leaves 2 and raises nothing. Releasing more than is held goes
		/// below 0 with no event.
		/// </summary>
		protected void ReleaseRefs(int count)
		{
			if ((referenceCount -= count) == 0L)
			{
				RaiseStopped();
			}
		}

		/// <summary>
		/// Started comes from the lock counter, InternalStarted from the suspend counter and
		/// Stopped from the reference counter. Opened is raised by RaiseCleared and
		/// RaiseClearedInternal.
		/// </summary>
		public event EventHandler Opened;

		public event EventHandler Closed;

		public event EventHandler InternalClosed;

		public event EventHandler Started;

		public event EventHandler InternalStarted;

		public event EventHandler Stopped;

		/// <summary>
		/// Empty hooks run by InitializeInternal and FinalizeInternal; override them to act at
		/// those points.
		/// </summary>
		protected virtual void OnInitialize()
		{
		}

		protected virtual void OnFinalize()
		{
		}

		protected virtual void RaiseOpened()
		{
			if (Opened != null)
			{
				Opened(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises Opened, the same event RaiseOpened raises. Unlike Closed and Started, opening has
		/// no separate internal event.
		/// </summary>
		protected virtual void RaiseOpenedInternal()
		{
			if (Opened != null)
			{
				Opened(this, EventArgs.Empty);
			}
		}

		protected virtual void RaiseClosed()
		{
			if (Closed != null)
			{
				Closed(this, EventArgs.Empty);
			}
		}

		protected virtual void RaiseClosedInternal()
		{
			if (InternalClosed != null)
			{
				InternalClosed(this, EventArgs.Empty);
			}
		}

		protected virtual void RaiseStarted()
		{
			if (Started != null)
			{
				Started(this, EventArgs.Empty);
			}
		}

		protected virtual void RaiseStartedInternal()
		{
			if (InternalStarted != null)
			{
				InternalStarted(this, EventArgs.Empty);
			}
		}

		protected virtual void RaiseStopped()
		{
			if (Stopped != null)
			{
				Stopped(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The TreeNode hooks forward to the item list. The relinking, detaching, reattaching and
		/// flushing hooks only raise its events, while the adding and removing hooks change what it
		/// holds.
		/// </summary>
		protected virtual void OnNodeRelinking(TreeNode node)
		{
			itemList.RaiseEntryRelinking(node);
		}

		protected virtual void OnNodeRelinked(TreeNode node)
		{
			itemList.RaiseEntryRelinked(node);
		}

		protected virtual void OnNodeDetaching(TreeNode node)
		{
			itemList.RaiseEntryDetaching(node);
		}

		protected virtual void OnNodeDetached(TreeNode node)
		{
			itemList.RaiseEntryDetached(node);
		}

		protected virtual void OnNodeReattaching(TreeNode node)
		{
			itemList.RaiseEntryReattaching(node);
		}

		protected virtual void OnNodeReattached(TreeNode node)
		{
			itemList.RaiseEntryReattached(node);
		}

		protected virtual void OnNodeFlushing(TreeNode node)
		{
			itemList.RaiseEntryFlushing(node);
		}

		/// <summary>
		/// Tags the node onto its context, counts it and marks it active, raising Activating first.
		/// NotifyNodeAdded then raises Activated. Called in that order, Activating handlers see the
		/// node not yet registered and Activated handlers see it registered.
		/// </summary>
		protected virtual void OnNodeAdding(TreeNode node)
		{
			itemList.AddItem(node);
		}

		protected virtual void OnTrackerItemAdded(TreeNode node)
		{
			itemList.RaiseActivated(node);
		}

		/// <summary>
		/// Raises Deactivating while the node is still tagged. OnTrackerItemRemoved then untags it,
		/// lowers the count, clears active and raises Deactivated, so removal keeps the same before
		/// and after split.
		/// </summary>
		protected virtual void OnNodeRemoving(TreeNode node)
		{
			itemList.RaiseDeactivating(node);
		}

		protected virtual void OnTrackerItemRemoved(TreeNode node)
		{
			itemList.RemoveItem(node);
		}

		/// <summary>
		/// In the batch form, Primary observers see the nodes before any of them is tagged, and
		/// OnTrackerItemsAdded then raises Secondary. For removal, OnNodesRemoving raises Tertiary
		/// while the nodes are still tagged, and OnTrackerItemsRemoved untags them before raising
		/// Quaternary.
		/// </summary>
		protected virtual void OnNodesAdding(ICollection nodes)
		{
			itemList.AddItems(nodes);
		}

		protected virtual void OnTrackerItemsAdded(ICollection nodes)
		{
			itemList.RaiseSecondary(nodes);
		}

		protected virtual void OnNodesRemoving(ICollection nodes)
		{
			itemList.RaiseTertiary(nodes);
		}

		protected virtual void OnTrackerItemsRemoved(ICollection nodes)
		{
			itemList.RemoveItems(nodes);
		}

		/// <summary>
		/// The updating and replacing hooks, single and batch, only raise item list events; nothing
		/// is tagged or untagged.
		/// </summary>
		protected virtual void OnNodeUpdating(TreeNode node)
		{
			itemList.RaiseEntryUpdating(node);
		}

		protected virtual void OnNodeUpdated(TreeNode node)
		{
			itemList.RaiseEntryUpdated(node);
		}

		protected virtual void OnNodeReplacing(TreeNode node)
		{
			itemList.RaiseEntryReplacing(node);
		}

		protected virtual void OnNodeReplaced(TreeNode node)
		{
			itemList.RaiseEntryReplaced(node);
		}

		protected virtual void OnNodesUpdating(ICollection nodes)
		{
			itemList.RaiseEntriesUpdating(nodes);
		}

		protected virtual void OnNodesUpdated(ICollection nodes)
		{
			itemList.RaiseEntriesUpdated(nodes);
		}

		protected virtual void OnNodesReplacing(ICollection nodes)
		{
			itemList.RaiseEntriesReplacing(nodes);
		}

		protected virtual void OnNodesReplaced(ICollection nodes)
		{
			itemList.RaiseEntriesReplaced(nodes);
		}

		/// <summary>
		/// The TreeItem hooks forward to the reference index. Pinning, tagging and the handled
		/// through unlocked hooks further down only raise its events.
		/// </summary>
		protected virtual void OnItemPinned(TreeItem item)
		{
			referenceIndex.RaiseEntryPinned(item);
		}

		protected virtual void OnItemTagged(TreeItem item)
		{
			referenceIndex.RaiseEntryTagged(item);
		}

		/// <summary>
		/// Raises the index's Opened, then stores the item under its context and marks it attached.
		/// OnItemAdded follows with Closed, so the pair brackets the store the way the node hooks
		/// do.
		/// </summary>
		protected virtual void OnItemAdding(TreeItem item)
		{
			referenceIndex.AddEntry(item);
		}

		protected virtual void OnItemAdded(TreeItem item)
		{
			referenceIndex.RaiseClosed(item);
		}

		/// <summary>
		/// Raises Saved while the item is still stored. OnItemRemoved then drops it from the index,
		/// clears attached and raises Loaded.
		/// </summary>
		protected virtual void OnItemRemoving(TreeItem item)
		{
			referenceIndex.RaiseSaved(item);
		}

		protected virtual void OnItemRemoved(TreeItem item)
		{
			referenceIndex.RemoveEntry(item);
		}

		/// <summary>
		/// In the batch form, Started fires before the items are stored and Stopped after them
		/// (OnItemsAdded). For removal, Paused fires while they are still stored and Resumed after
		/// they are dropped.
		/// </summary>
		protected virtual void OnItemsAdding(ICollection items)
		{
			referenceIndex.AddEntries(items);
		}

		protected virtual void OnItemsAdded(ICollection items)
		{
			referenceIndex.RaiseStopped(items);
		}

		protected virtual void OnItemsRemoving(ICollection items)
		{
			referenceIndex.RaisePaused(items);
		}

		protected virtual void OnItemsRemoved(ICollection items)
		{
			referenceIndex.RemoveEntries(items);
		}

		protected virtual void OnItemHandled(TreeItem item)
		{
			referenceIndex.RaiseEntryHandled(item);
		}

		protected virtual void OnItemChanged(TreeItem item)
		{
			referenceIndex.RaiseEntryChanged(item);
		}

		protected virtual void OnItemDeleted(TreeItem item)
		{
			referenceIndex.RaiseEntryDeleted(item);
		}

		protected virtual void OnItemMoved(TreeItem item)
		{
			referenceIndex.RaiseEntryMoved(item);
		}

		protected virtual void OnItemsRenamed(ICollection items)
		{
			referenceIndex.RaiseEntryRenamed(items);
		}

		protected virtual void OnItemsCopied(ICollection items)
		{
			referenceIndex.RaiseEntryCopied(items);
		}

		protected virtual void OnItemsLocked(ICollection items)
		{
			referenceIndex.RaiseEntryLocked(items);
		}

		protected virtual void OnItemsUnlocked(ICollection items)
		{
			referenceIndex.RaiseEntryUnlocked(items);
		}

		/// <summary>
		/// The ModelElement hooks forward to the entry index. Relinking, reattaching and the
		/// updating and replacing hooks only raise its events.
		/// </summary>
		protected virtual void OnElementRelinking(ModelElement element)
		{
			entryIndex.RaiseEntryRelinking(element);
		}

		/// <summary>
		/// Raises EntryRelinked, and LoadEntry below raises EntryDetaching; neither changes what
		/// the entry index holds.
		/// </summary>
		protected virtual void OnReplicaStateChanged(ModelElement element)
		{
			entryIndex.RaiseEntryRelinked(element);
		}

		protected virtual void LoadEntry(ModelElement element)
		{
			entryIndex.RaiseEntryDetaching(element);
		}

		protected virtual void OnElementDetached(ModelElement element)
		{
			entryIndex.RaiseEntryDetached(element);
		}

		protected virtual void OnElementReattaching(ModelElement element)
		{
			entryIndex.RaiseEntryReattaching(element);
		}

		protected virtual void OnElementReattached(ModelElement element)
		{
			entryIndex.RaiseEntryReattached(element);
		}

		/// <summary>
		/// Raises EntryOpened, then stores the element under its GetKey and marks it active.
		/// RemoveEntry calls this first, so the element can already be found when its prepare,
		/// select and change steps run.
		/// </summary>
		protected virtual void OnReplicaAdded(ModelElement element)
		{
			entryIndex.AddItem(element);
		}

		protected virtual void OnElementAdded(ModelElement element)
		{
			entryIndex.RaiseEntryClosed(element);
		}

		/// <summary>
		/// Raises EntryLoaded while the element is still stored. OnReplicaRemoved then drops it,
		/// clears active and raises EntrySaved.
		/// </summary>
		protected virtual void OnElementRemoving(ModelElement element)
		{
			entryIndex.RaiseEntryLoaded(element);
		}

		protected virtual void OnReplicaRemoved(ModelElement element)
		{
			entryIndex.RemoveItem(element);
		}

		/// <summary>
		/// In the batch form, EntryFailed fires before the elements are stored and EntryCleared
		/// after them (OnElementsAdded). For removal, EntryReset fires while they are still stored
		/// and EntryRenamed after they are dropped.
		/// </summary>
		protected virtual void OnReplicasAdded(ICollection elements)
		{
			entryIndex.AddItems(elements);
		}

		protected virtual void OnElementsAdded(ICollection elements)
		{
			entryIndex.RaiseEntryCleared(elements);
		}

		protected virtual void OnElementsRemoving(ICollection elements)
		{
			entryIndex.RaiseEntryReset(elements);
		}

		protected virtual void OnReplicasRemoved(ICollection elements)
		{
			entryIndex.RemoveItems(elements);
		}

		protected virtual void OnElementUpdating(ModelElement element)
		{
			entryIndex.RaiseEntryUpdating(element);
		}

		protected virtual void OnElementUpdated(ModelElement element)
		{
			entryIndex.RaiseEntryUpdated(element);
		}

		protected virtual void OnElementReplacing(ModelElement element)
		{
			entryIndex.RaiseEntryReplacing(element);
		}

		protected virtual void OnElementReplaced(ModelElement element)
		{
			entryIndex.RaiseEntryReplaced(element);
		}

		protected virtual void OnElementsUpdating(ICollection elements)
		{
			entryIndex.RaiseEntriesUpdating(elements);
		}

		protected virtual void OnElementsUpdated(ICollection elements)
		{
			entryIndex.RaiseEntriesUpdated(elements);
		}

		protected virtual void OnElementsReplacing(ICollection elements)
		{
			entryIndex.RaiseEntriesReplacing(elements);
		}

		protected virtual void OnElementsReplaced(ICollection elements)
		{
			entryIndex.RaiseEntriesReplaced(elements);
		}

		/// <summary>
		/// Reads only: an unregistered source gives null, and nothing is created or made visible.
		/// </summary>
		protected ModelElement LookupEntry(INodeSource source)
		{
			return entryIndex.GetItem(source);
		}

		/// <summary>
		/// Returns the registered element for the source. When it is missing, FindItem supplies it
		/// and RemoveEntry registers it. Either way the element ends up visible.
		/// </summary>
		protected ModelElement GetOrCreateEntry(INodeSource source)
		{
			ModelElement element = entryIndex.GetItem(source);
			if (element == null)
			{
				element = FindItem(source);
				// Made visible before it is registered, so the handlers RemoveEntry raises see a
				// visible element.
				element.SetVisible(true);
				// RemoveEntry runs the full add sequence. The element is stored under its own
				// GetKey, so a later lookup by this source finds it only when that key is the
				// source.
				RemoveEntry(element);
			}
			else
			{
				// An element already stored is only made visible again; no registration events
				// repeat.
				element.SetVisible(true);
			}
			return element;
		}

		/// <summary>
		/// Gets an element for each source from FindItem without looking in the index or
		/// registering anything; the result keeps the order of the sources.
		/// </summary>
		protected ICollection AddItems(ICollection sources)
		{
			IList result = new ArrayList(sources.Count);
			foreach (INodeSource source in sources)
			{
				result.Add(FindItem(source));
			}
			return result;
		}

		/// <summary>
		/// Bulk lookup only: the result keeps the order of the sources and holds null for each
		/// source that is not registered.
		/// </summary>
		protected ICollection OnCollectionAdded(ICollection sources)
		{
			IList result = new ArrayList(sources.Count);
			foreach (INodeSource source in sources)
			{
				result.Add(entryIndex.GetItem(source));
			}
			return result;
		}

		/// <summary>
		/// The bulk form of GetOrCreateEntry: every result is visible and in the order of the
		/// sources, and the missing ones are registered together.
		/// </summary>
		protected ICollection OnCollectionRemoving(ICollection sources)
		{
			IList result = new ArrayList(sources.Count);
			IList created = null;
			foreach (INodeSource source in sources)
			{
				ModelElement element = entryIndex.GetItem(source);
				if (element == null)
				{
					element = FindItem(source);
					element.SetVisible(true);
					if (created == null)
					{
						// Sized for the sources still to come when the first miss is met. Example:
						// with five sources and the first miss at the third, result.Count is 2 and
						// the list gets room for 3, which covers every later miss.
						created = new ArrayList(sources.Count - result.Count);
					}
					created.Add(element);
				}
				else
				{
					element.SetVisible(true);
				}
				result.Add(element);
			}
			if (created != null)
			{
				// Registered in one batch after the loop, so the batch events fire once for all
				// new elements; when every source was already registered, none fire.
				RemoveEntries(created);
			}
			return result;
		}

		/// <summary>
		/// The full add sequence for one element. It stores the element (EntryOpened, then active),
		/// calls InvokePrepare, selects it, calls InvokeChanged and raises EntryClosed. DetachEntry
		/// runs the matching steps in reverse.
		/// </summary>
		protected void RemoveEntry(ModelElement element)
		{
			OnReplicaAdded(element);
			element.InvokePrepare();
			element.SetSelected(true);
			element.InvokeChanged();
			OnElementAdded(element);
		}

		/// <summary>
		/// Runs the same steps in phases: every element is stored, then all are prepared, all
		/// selected and all changed, before one EntryCleared. Example: for A and B the calls run
		/// prepare A, prepare B, select A, select B, changed A, changed B. No element's change step
		/// runs before every element is selected.
		/// </summary>
		protected void RemoveEntries(ICollection elements)
		{
			OnReplicasAdded(elements);
			foreach (ModelElement element in elements)
			{
				element.InvokePrepare();
			}
			foreach (ModelElement element in elements)
			{
				element.SetSelected(true);
			}
			foreach (ModelElement element in elements)
			{
				element.InvokeChanged();
			}
			OnElementsAdded(elements);
		}

		/// <summary>
		/// The reverse of RemoveEntry. It raises EntryLoaded while the element is still stored,
		/// then calls InvokeCommit, deselects it and calls InvokeChangedCore. Last it removes the
		/// element from the index, clears active and raises EntrySaved.
		/// </summary>
		protected void DetachEntry(ModelElement element)
		{
			OnElementRemoving(element);
			element.InvokeCommit();
			element.SetSelected(false);
			element.InvokeChangedCore();
			OnReplicaRemoved(element);
		}

		/// <summary>
		/// Phased like RemoveEntries: every element is committed, then all are deselected, then all
		/// changed, before the batch leaves the index and EntryRenamed fires.
		/// </summary>
		protected void DetachEntries(ICollection elements)
		{
			OnElementsRemoving(elements);
			foreach (ModelElement element in elements)
			{
				element.InvokeCommit();
			}
			foreach (ModelElement element in elements)
			{
				element.SetSelected(false);
			}
			foreach (ModelElement element in elements)
			{
				element.InvokeChangedCore();
			}
			OnReplicasRemoved(elements);
		}

		/// <summary>
		/// Hides the element and detaches it only when nothing references it. A referenced element
		/// stays registered but hidden, and GetOrCreateEntry shows it again without new
		/// registration events.
		/// </summary>
		protected void ReleaseEntry(ModelElement element)
		{
			element.SetVisible(false);
			if (!element.HasReferences())
			{
				DetachEntry(element);
			}
		}

		/// <summary>
		/// Hides every element but detaches only the unreferenced ones, together in one batch.
		/// Example: with four elements and one still referenced, all four are hidden and three are
		/// detached. If all are referenced, no list is made and no events fire.
		/// </summary>
		protected void ReleaseEntries(ICollection elements)
		{
			IList released = null;
			foreach (ModelElement element in elements)
			{
				element.SetVisible(false);
				if (!element.HasReferences())
				{
					if (released == null)
					{
						released = new ArrayList(elements.Count);
					}
					released.Add(element);
				}
			}
			if (released != null)
			{
				DetachEntries(released);
			}
		}

		/// <summary>
		/// Internal entry points for the rest of the assembly. Each calls one protected virtual
		/// hook, so a subclass override sees the notification; where a name differs from its hook,
		/// the call below is what counts.
		/// </summary>
		internal void NotifyNodeRelinking(TreeNode node)
		{
			OnNodeRelinking(node);
		}

		internal void NotifyNodeRelinked(TreeNode node)
		{
			OnNodeRelinked(node);
		}

		internal void NotifyNodeDetaching(TreeNode node)
		{
			OnNodeDetaching(node);
		}

		internal void NotifyNodeDetached(TreeNode node)
		{
			OnNodeDetached(node);
		}

		internal void NotifyNodeReattaching(TreeNode node)
		{
			OnNodeReattaching(node);
		}

		internal void NotifyNodeReattached(TreeNode node)
		{
			OnNodeReattached(node);
		}

		internal void NotifyNodeFlushing(TreeNode node)
		{
			OnNodeFlushing(node);
		}

		internal void NotifyNodeAdding(TreeNode node)
		{
			OnNodeAdding(node);
		}

		internal void NotifyNodeAdded(TreeNode node)
		{
			OnTrackerItemAdded(node);
		}

		internal void NotifyNodeRemoving(TreeNode node)
		{
			OnNodeRemoving(node);
		}

		internal void NotifyNodeRemoved(TreeNode node)
		{
			OnTrackerItemRemoved(node);
		}

		/// <summary>
		/// Calls OnNodesAdding, so by default it raises Primary and tags the nodes into the item
		/// list.
		/// </summary>
		internal void DeactivateItems(ICollection nodes)
		{
			OnNodesAdding(nodes);
		}

		/// <summary>
		/// Calls OnTrackerItemsAdded, which raises Secondary.
		/// </summary>
		internal void ResolveItemsCore(ICollection nodes)
		{
			OnTrackerItemsAdded(nodes);
		}

		/// <summary>
		/// Calls OnNodesRemoving, which raises Tertiary while the nodes are still tagged.
		/// </summary>
		internal void LookupItemsCore(ICollection nodes)
		{
			OnNodesRemoving(nodes);
		}

		/// <summary>
		/// Calls OnTrackerItemsRemoved, so by default it untags the nodes and then raises
		/// Quaternary.
		/// </summary>
		internal void ActivateItemsCore(ICollection nodes)
		{
			OnTrackerItemsRemoved(nodes);
		}

		internal void NotifyNodeUpdating(TreeNode node)
		{
			OnNodeUpdating(node);
		}

		internal void NotifyNodeUpdated(TreeNode node)
		{
			OnNodeUpdated(node);
		}

		internal void NotifyNodeReplacing(TreeNode node)
		{
			OnNodeReplacing(node);
		}

		internal void NotifyNodeReplaced(TreeNode node)
		{
			OnNodeReplaced(node);
		}

		/// <summary>
		/// Calls OnNodesUpdating, which raises EntriesUpdating on the item list.
		/// </summary>
		internal void DeactivateItemsCore(ICollection nodes)
		{
			OnNodesUpdating(nodes);
		}

		internal void NotifyNodesUpdated(ICollection nodes)
		{
			OnNodesUpdated(nodes);
		}

		/// <summary>
		/// Calls OnNodesReplacing, and the method below calls OnNodesReplaced; neither changes the
		/// tags.
		/// </summary>
		internal void OnCollectionAddedCore(ICollection nodes)
		{
			OnNodesReplacing(nodes);
		}

		internal void OnCollectionRemovingCore(ICollection nodes)
		{
			OnNodesReplaced(nodes);
		}

		internal void NotifyItemPinned(TreeItem item)
		{
			OnItemPinned(item);
		}

		internal void NotifyItemTagged(TreeItem item)
		{
			OnItemTagged(item);
		}

		internal void NotifyItemAdding(TreeItem item)
		{
			OnItemAdding(item);
		}

		internal void NotifyItemAdded(TreeItem item)
		{
			OnItemAdded(item);
		}

		internal void NotifyItemRemoving(TreeItem item)
		{
			OnItemRemoving(item);
		}

		internal void NotifyItemRemoved(TreeItem item)
		{
			OnItemRemoved(item);
		}

		/// <summary>
		/// Calls OnItemsAdding, so by default it raises Started and stores the items in the
		/// reference index.
		/// </summary>
		internal void RemoveItemsCore(ICollection items)
		{
			OnItemsAdding(items);
		}

		internal void NotifyItemsAdded(ICollection items)
		{
			OnItemsAdded(items);
		}

		internal void NotifyItemsRemoving(ICollection items)
		{
			OnItemsRemoving(items);
		}

		internal void NotifyItemsRemoved(ICollection items)
		{
			OnItemsRemoved(items);
		}

		internal void NotifyItemHandled(TreeItem item)
		{
			OnItemHandled(item);
		}

		internal void NotifyItemChanged(TreeItem item)
		{
			OnItemChanged(item);
		}

		internal void NotifyItemDeleted(TreeItem item)
		{
			OnItemDeleted(item);
		}

		internal void NotifyItemMoved(TreeItem item)
		{
			OnItemMoved(item);
		}

		internal void NotifyItemsRenamed(ICollection items)
		{
			OnItemsRenamed(items);
		}

		internal void NotifyItemsCopied(ICollection items)
		{
			OnItemsCopied(items);
		}

		internal void NotifyItemsLocked(ICollection items)
		{
			OnItemsLocked(items);
		}

		internal void NotifyItemsUnlocked(ICollection items)
		{
			OnItemsUnlocked(items);
		}

		internal void NotifyElementRelinking(ModelElement element)
		{
			OnElementRelinking(element);
		}

		internal void NotifyReplicaStateChanged(ModelElement element)
		{
			OnReplicaStateChanged(element);
		}

		/// <summary>
		/// Calls LoadEntry, which raises EntryDetaching.
		/// </summary>
		internal void NotifyElementDetaching(ModelElement element)
		{
			LoadEntry(element);
		}

		internal void NotifyElementDetached(ModelElement element)
		{
			OnElementDetached(element);
		}

		internal void NotifyElementReattaching(ModelElement element)
		{
			OnElementReattaching(element);
		}

		internal void NotifyElementReattached(ModelElement element)
		{
			OnElementReattached(element);
		}

		/// <summary>
		/// Stores the element alone. RemoveEntryInternal adds the prepare, select and change steps
		/// and the closing event around the same store.
		/// </summary>
		internal void NotifyReplicaAdded(ModelElement element)
		{
			OnReplicaAdded(element);
		}

		internal void NotifyElementAdded(ModelElement element)
		{
			OnElementAdded(element);
		}

		internal void NotifyElementRemoving(ModelElement element)
		{
			OnElementRemoving(element);
		}

		internal void NotifyReplicaRemoved(ModelElement element)
		{
			OnReplicaRemoved(element);
		}

		internal void NotifyReplicasAdded(ICollection elements)
		{
			OnReplicasAdded(elements);
		}

		internal void NotifyElementsAdded(ICollection elements)
		{
			OnElementsAdded(elements);
		}

		internal void NotifyElementsRemoving(ICollection elements)
		{
			OnElementsRemoving(elements);
		}

		internal void NotifyReplicasRemoved(ICollection elements)
		{
			OnReplicasRemoved(elements);
		}

		internal void NotifyElementUpdating(ModelElement element)
		{
			OnElementUpdating(element);
		}

		internal void NotifyElementUpdated(ModelElement element)
		{
			OnElementUpdated(element);
		}

		internal void NotifyElementReplacing(ModelElement element)
		{
			OnElementReplacing(element);
		}

		internal void NotifyElementReplaced(ModelElement element)
		{
			OnElementReplaced(element);
		}

		internal void NotifyElementsUpdating(ICollection elements)
		{
			OnElementsUpdating(elements);
		}

		internal void NotifyElementsUpdated(ICollection elements)
		{
			OnElementsUpdated(elements);
		}

		internal void NotifyElementsReplacing(ICollection elements)
		{
			OnElementsReplacing(elements);
		}

		internal void NotifyElementsReplaced(ICollection elements)
		{
			OnElementsReplaced(elements);
		}

		internal void InitializeInternal()
		{
			OnInitialize();
		}

		internal void FinalizeInternal()
		{
			OnFinalize();
		}

		/// <summary>
		/// Only sets the flag; neither this setter nor SetFrozen raises an event.
		/// </summary>
		internal void SetInitializing(bool value)
		{
			initializing = value;
		}

		internal void SetFrozen(bool value)
		{
			frozen = value;
		}

		/// <summary>
		/// Both cleared methods raise Opened, one through RaiseOpened and the other through
		/// RaiseOpenedInternal.
		/// </summary>
		internal void RaiseCleared()
		{
			RaiseOpened();
		}

		internal void RaiseClearedInternal()
		{
			RaiseOpenedInternal();
		}

		internal ModelElement FindItemInternal(INodeSource source)
		{
			return FindItem(source);
		}

		/// <summary>
		/// LoadEntryByKey only looks up, EnsureEntry looks up and creates, and LoadEntries only
		/// calls FindItem without registering. The bulk forms after it follow the same split.
		/// </summary>
		internal ModelElement LoadEntryByKey(INodeSource source)
		{
			return LookupEntry(source);
		}

		internal ModelElement EnsureEntry(INodeSource source)
		{
			return GetOrCreateEntry(source);
		}

		internal ICollection LoadEntries(ICollection sources)
		{
			return AddItems(sources);
		}

		internal ICollection LoadEntriesByKey(ICollection sources)
		{
			return OnCollectionAdded(sources);
		}

		internal ICollection EnsureEntries(ICollection sources)
		{
			return OnCollectionRemoving(sources);
		}

		/// <summary>
		/// Runs the full add sequence; DetachEntryInternal and ReleaseEntryInternal below give the
		/// removal and the reference-checked release.
		/// </summary>
		internal void RemoveEntryInternal(ModelElement element)
		{
			RemoveEntry(element);
		}

		internal void RemoveEntriesInternal(ICollection elements)
		{
			RemoveEntries(elements);
		}

		internal void DetachEntryInternal(ModelElement element)
		{
			DetachEntry(element);
		}

		internal void DetachEntriesInternal(ICollection elements)
		{
			DetachEntries(elements);
		}

		internal void ReleaseEntryInternal(ModelElement element)
		{
			ReleaseEntry(element);
		}

		internal void ReleaseEntriesInternal(ICollection elements)
		{
			ReleaseEntries(elements);
		}

		/// <summary>
		/// The registry of ModelElements, keyed by each element's GetKey in a Hashtable. Its add
		/// and remove methods are internal and reached through the cache's hooks, while its public
		/// members read the table or subscribe to its events.
		/// </summary>
		protected class EntryIndex : IRecordStore, IEntryCollection, ICollection, IEnumerable
		{
			private CacheBase cache;
			private IDictionary entries;

			public EntryIndex(CacheBase cache)
			{
				this.cache = cache;
				// Hashtable.Add throws ArgumentException for a key already present and
				// ArgumentNullException for a null key, and a missing key reads as null.
				entries = new Hashtable();
			}

			public bool IsSynchronized
			{
				get { return false; }
			}

			/// <summary>
			/// The owning cache is the shared lock object for callers; the index takes no lock of
			/// its own and reports that it is not synchronized.
			/// </summary>
			public object SyncRoot
			{
				get { return cache; }
			}

			public int Count
			{
				get { return entries.Count; }
			}

			public void CopyTo(Array array, int index)
			{
				entries.Values.CopyTo(array, index);
			}

			/// <summary>
			/// Enumerates the stored elements in the Hashtable's order, which has no relation to
			/// insertion order.
			/// </summary>
			public IEnumerator GetEnumerator()
			{
				return entries.Values.GetEnumerator();
			}

			/// <summary>
			/// Null when the source is not registered.
			/// </summary>
			public ModelElement GetItem(INodeSource key)
			{
				return (ModelElement)entries[key];
			}

			public bool ContainsKey(INodeSource key)
			{
				return entries.Contains(key);
			}

			/// <summary>
			/// True only for the same instance that is stored under the element's key. The table
			/// returns object, so == compares references, and another element with an equal key
			/// fails.
			/// </summary>
			public bool Matches(ModelElement element)
			{
				return element != null && entries[element.GetKey()] == element;
			}

			/// <summary>
			/// Private events; subscribers attach through the Add and Remove methods.
			/// Single-element events carry ItemEventArgs2 and batch events carry
			/// CollectionEventArgs.
			/// </summary>
			private event RecordCountHandler EntryOpened;
			private event RecordCountHandler EntryClosed;
			private event RecordCountHandler EntryLoaded;
			private event RecordCountHandler EntrySaved;
			private event RecordFailedHandler EntryFailed;
			private event RecordFailedHandler EntryCleared;
			private event RecordFailedHandler EntryReset;
			private event RecordFailedHandler EntryRenamed;
			private event RecordCountHandler EntryUpdating;
			private event RecordCountHandler EntryUpdated;
			private event RecordCountHandler EntryReplacing;
			private event RecordCountHandler EntryReplaced;
			private event RecordFailedHandler EntriesUpdating;
			private event RecordFailedHandler EntriesUpdated;
			private event RecordFailedHandler EntriesReplacing;
			private event RecordFailedHandler EntriesReplaced;
			private event RecordCountHandler EntryRelinking;
			private event RecordCountHandler EntryRelinked;
			private event RecordCountHandler EntryDetaching;
			private event RecordCountHandler EntryDetached;
			private event RecordCountHandler EntryReattaching;
			private event RecordCountHandler EntryReattached;

			public void AddEntryOpened(RecordCountHandler handler)
			{
				EntryOpened += handler;
			}

			public void RemoveEntryOpened(RecordCountHandler handler)
			{
				EntryOpened -= handler;
			}

			public void AddEntryClosed(RecordCountHandler handler)
			{
				EntryClosed += handler;
			}

			public void RemoveEntryClosed(RecordCountHandler handler)
			{
				EntryClosed -= handler;
			}

			public void AddEntryLoaded(RecordCountHandler handler)
			{
				EntryLoaded += handler;
			}

			public void RemoveEntryLoaded(RecordCountHandler handler)
			{
				EntryLoaded -= handler;
			}

			public void AddEntrySaved(RecordCountHandler handler)
			{
				EntrySaved += handler;
			}

			public void RemoveEntrySaved(RecordCountHandler handler)
			{
				EntrySaved -= handler;
			}

			public void AddEntryFailed(RecordFailedHandler handler)
			{
				EntryFailed += handler;
			}

			public void RemoveEntryFailed(RecordFailedHandler handler)
			{
				EntryFailed -= handler;
			}

			public void AddEntryCleared(RecordFailedHandler handler)
			{
				EntryCleared += handler;
			}

			public void RemoveEntryCleared(RecordFailedHandler handler)
			{
				EntryCleared -= handler;
			}

			public void AddEntryReset(RecordFailedHandler handler)
			{
				EntryReset += handler;
			}

			public void RemoveEntryReset(RecordFailedHandler handler)
			{
				EntryReset -= handler;
			}

			public void AddEntryRenamed(RecordFailedHandler handler)
			{
				EntryRenamed += handler;
			}

			public void RemoveEntryRenamed(RecordFailedHandler handler)
			{
				EntryRenamed -= handler;
			}

			public void AddEntryUpdating(RecordCountHandler handler)
			{
				EntryUpdating += handler;
			}

			public void RemoveEntryUpdating(RecordCountHandler handler)
			{
				EntryUpdating -= handler;
			}

			public void AddEntryUpdated(RecordCountHandler handler)
			{
				EntryUpdated += handler;
			}

			public void RemoveEntryUpdated(RecordCountHandler handler)
			{
				EntryUpdated -= handler;
			}

			public void AddEntryReplacing(RecordCountHandler handler)
			{
				EntryReplacing += handler;
			}

			public void RemoveEntryReplacing(RecordCountHandler handler)
			{
				EntryReplacing -= handler;
			}

			public void AddEntryReplaced(RecordCountHandler handler)
			{
				EntryReplaced += handler;
			}

			public void RemoveEntryReplaced(RecordCountHandler handler)
			{
				EntryReplaced -= handler;
			}

			public void AddEntriesUpdating(RecordFailedHandler handler)
			{
				EntriesUpdating += handler;
			}

			public void RemoveEntriesUpdating(RecordFailedHandler handler)
			{
				EntriesUpdating -= handler;
			}

			public void AddEntriesUpdated(RecordFailedHandler handler)
			{
				EntriesUpdated += handler;
			}

			public void RemoveEntriesUpdated(RecordFailedHandler handler)
			{
				EntriesUpdated -= handler;
			}

			public void AddEntriesReplacing(RecordFailedHandler handler)
			{
				EntriesReplacing += handler;
			}

			public void RemoveEntriesReplacing(RecordFailedHandler handler)
			{
				EntriesReplacing -= handler;
			}

			public void AddEntriesReplaced(RecordFailedHandler handler)
			{
				EntriesReplaced += handler;
			}

			public void RemoveEntriesReplaced(RecordFailedHandler handler)
			{
				EntriesReplaced -= handler;
			}

			public void AddEntryRelinking(RecordCountHandler handler)
			{
				EntryRelinking += handler;
			}

			public void RemoveEntryRelinking(RecordCountHandler handler)
			{
				EntryRelinking -= handler;
			}

			public void AddEntryRelinked(RecordCountHandler handler)
			{
				EntryRelinked += handler;
			}

			public void RemoveEntryRelinked(RecordCountHandler handler)
			{
				EntryRelinked -= handler;
			}

			public void AddEntryDetaching(RecordCountHandler handler)
			{
				EntryDetaching += handler;
			}

			public void RemoveEntryDetaching(RecordCountHandler handler)
			{
				EntryDetaching -= handler;
			}

			public void AddEntryDetached(RecordCountHandler handler)
			{
				EntryDetached += handler;
			}

			public void RemoveEntryDetached(RecordCountHandler handler)
			{
				EntryDetached -= handler;
			}

			public void AddEntryReattaching(RecordCountHandler handler)
			{
				EntryReattaching += handler;
			}

			public void RemoveEntryReattaching(RecordCountHandler handler)
			{
				EntryReattaching -= handler;
			}

			public void AddEntryReattached(RecordCountHandler handler)
			{
				EntryReattached += handler;
			}

			public void RemoveEntryReattached(RecordCountHandler handler)
			{
				EntryReattached -= handler;
			}

			/// <summary>
			/// Event arguments are made only when a handler is attached, here and in each On method
			/// below.
			/// </summary>
			protected virtual void OnEntryOpened(ModelElement element)
			{
				if (EntryOpened != null)
				{
					EntryOpened(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryClosed(ModelElement element)
			{
				if (EntryClosed != null)
				{
					EntryClosed(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryLoaded(ModelElement element)
			{
				if (EntryLoaded != null)
				{
					EntryLoaded(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntrySaved(ModelElement element)
			{
				if (EntrySaved != null)
				{
					EntrySaved(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryFailed(ICollection elements)
			{
				if (EntryFailed != null)
				{
					EntryFailed(this, new App.Events.CollectionEventArgs(elements));
				}
			}

			protected virtual void OnEntryCleared(ICollection elements)
			{
				if (EntryCleared != null)
				{
					EntryCleared(this, new App.Events.CollectionEventArgs(elements));
				}
			}

			protected virtual void OnEntryReset(ICollection elements)
			{
				if (EntryReset != null)
				{
					EntryReset(this, new App.Events.CollectionEventArgs(elements));
				}
			}

			protected virtual void OnEntryRenamed(ICollection elements)
			{
				if (EntryRenamed != null)
				{
					EntryRenamed(this, new App.Events.CollectionEventArgs(elements));
				}
			}

			protected virtual void OnEntryUpdating(ModelElement element)
			{
				if (EntryUpdating != null)
				{
					EntryUpdating(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryUpdated(ModelElement element)
			{
				if (EntryUpdated != null)
				{
					EntryUpdated(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryReplacing(ModelElement element)
			{
				if (EntryReplacing != null)
				{
					EntryReplacing(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryReplaced(ModelElement element)
			{
				if (EntryReplaced != null)
				{
					EntryReplaced(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntriesUpdating(ICollection elements)
			{
				if (EntriesUpdating != null)
				{
					EntriesUpdating(this, new App.Events.CollectionEventArgs(elements));
				}
			}

			protected virtual void OnEntriesUpdated(ICollection elements)
			{
				if (EntriesUpdated != null)
				{
					EntriesUpdated(this, new App.Events.CollectionEventArgs(elements));
				}
			}

			protected virtual void OnEntriesReplacing(ICollection elements)
			{
				if (EntriesReplacing != null)
				{
					EntriesReplacing(this, new App.Events.CollectionEventArgs(elements));
				}
			}

			protected virtual void OnEntriesReplaced(ICollection elements)
			{
				if (EntriesReplaced != null)
				{
					EntriesReplaced(this, new App.Events.CollectionEventArgs(elements));
				}
			}

			protected virtual void OnEntryRelinking(ModelElement element)
			{
				if (EntryRelinking != null)
				{
					EntryRelinking(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryRelinked(ModelElement element)
			{
				if (EntryRelinked != null)
				{
					EntryRelinked(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryDetaching(ModelElement element)
			{
				if (EntryDetaching != null)
				{
					EntryDetaching(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryDetached(ModelElement element)
			{
				if (EntryDetached != null)
				{
					EntryDetached(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryReattaching(ModelElement element)
			{
				if (EntryReattaching != null)
				{
					EntryReattaching(this, new App.Events.ItemEventArgs2(element));
				}
			}

			protected virtual void OnEntryReattached(ModelElement element)
			{
				if (EntryReattached != null)
				{
					EntryReattached(this, new App.Events.ItemEventArgs2(element));
				}
			}

			/// <summary>
			/// EntryOpened fires before the store, so its handlers see the index without the
			/// element. If Add throws on a duplicate key, the event has already fired and the
			/// element is not marked active.
			/// </summary>
			internal void AddItem(ModelElement element)
			{
				OnEntryOpened(element);
				entries.Add(element.GetKey(), element);
				element.SetActive(true);
			}

			internal void RaiseEntryClosed(ModelElement element)
			{
				OnEntryClosed(element);
			}

			internal void RaiseEntryLoaded(ModelElement element)
			{
				OnEntryLoaded(element);
			}

			/// <summary>
			/// Removing a key that is absent does nothing, but the element is still marked inactive
			/// and EntrySaved still fires.
			/// </summary>
			internal void RemoveItem(ModelElement element)
			{
				entries.Remove(element.GetKey());
				element.SetActive(false);
				OnEntrySaved(element);
			}

			/// <summary>
			/// EntryFailed fires once, before the loop. A duplicate key partway through throws and
			/// leaves the earlier elements stored and active.
			/// </summary>
			internal void AddItems(ICollection elements)
			{
				OnEntryFailed(elements);
				foreach (ModelElement element in elements)
				{
					entries.Add(element.GetKey(), element);
					element.SetActive(true);
				}
			}

			internal void RaiseEntryCleared(ICollection elements)
			{
				OnEntryCleared(elements);
			}

			internal void RaiseEntryReset(ICollection elements)
			{
				OnEntryReset(elements);
			}

			/// <summary>
			/// EntryRenamed fires once, after every element has left the table and been marked
			/// inactive.
			/// </summary>
			internal void RemoveItems(ICollection elements)
			{
				foreach (ModelElement element in elements)
				{
					entries.Remove(element.GetKey());
					element.SetActive(false);
				}
				OnEntryRenamed(elements);
			}

			/// <summary>
			/// The Raise methods from here on only raise events and do not touch the table.
			/// </summary>
			internal void RaiseEntryUpdating(ModelElement element)
			{
				OnEntryUpdating(element);
			}

			internal void RaiseEntryUpdated(ModelElement element)
			{
				OnEntryUpdated(element);
			}

			internal void RaiseEntryReplacing(ModelElement element)
			{
				OnEntryReplacing(element);
			}

			internal void RaiseEntryReplaced(ModelElement element)
			{
				OnEntryReplaced(element);
			}

			internal void RaiseEntriesUpdating(ICollection elements)
			{
				OnEntriesUpdating(elements);
			}

			internal void RaiseEntriesUpdated(ICollection elements)
			{
				OnEntriesUpdated(elements);
			}

			internal void RaiseEntriesReplacing(ICollection elements)
			{
				OnEntriesReplacing(elements);
			}

			internal void RaiseEntriesReplaced(ICollection elements)
			{
				OnEntriesReplaced(elements);
			}

			internal void RaiseEntryRelinking(ModelElement element)
			{
				OnEntryRelinking(element);
			}

			internal void RaiseEntryRelinked(ModelElement element)
			{
				OnEntryRelinked(element);
			}

			internal void RaiseEntryDetaching(ModelElement element)
			{
				OnEntryDetaching(element);
			}

			internal void RaiseEntryDetached(ModelElement element)
			{
				OnEntryDetached(element);
			}

			internal void RaiseEntryReattaching(ModelElement element)
			{
				OnEntryReattaching(element);
			}

			internal void RaiseEntryReattached(ModelElement element)
			{
				OnEntryReattached(element);
			}
		}

		/// <summary>
		/// The registry of TreeItems, keyed by each item's GetContext in a Hashtable. It follows
		/// the same Add, Remove and lookup rules as EntryIndex, but marks items attached instead of
		/// active.
		/// </summary>
		protected class ReferenceIndex : IStorageIndexer, IChangeNotifier, ICollection, IEnumerable
		{
			private CacheBase cache;
			private IDictionary references;

			public ReferenceIndex(CacheBase cache)
			{
				this.cache = cache;
				references = new Hashtable();
			}

			public bool IsSynchronized
			{
				get { return false; }
			}

			public object SyncRoot
			{
				get { return cache; }
			}

			public int Count
			{
				get { return references.Count; }
			}

			public void CopyTo(Array array, int index)
			{
				references.Values.CopyTo(array, index);
			}

			public IEnumerator GetEnumerator()
			{
				return references.Values.GetEnumerator();
			}

			public TreeItem GetEntry(IStorageProvider key)
			{
				return (TreeItem)references[key];
			}

			public bool HasEntry(IStorageProvider key)
			{
				return references.Contains(key);
			}

			public bool Matches(TreeItem item)
			{
				// A reference check, as in EntryIndex.Matches.
				return item != null && references[item.GetContext()] == item;
			}

			/// <summary>
			/// Opened, Closed, Started and Stopped here belong to the index and are separate from
			/// the cache's events of the same names. Single-item events carry NavigationEventArgs
			/// and batch events carry TreeItemsEventArgs.
			/// </summary>
			private event ItemAddedHandler Opened;
			private event ItemAddedHandler Closed;
			private event ItemAddedHandler Saved;
			private event ItemAddedHandler Loaded;
			private event ResizeHandler Started;
			private event ResizeHandler Stopped;
			private event ResizeHandler Paused;
			private event ResizeHandler Resumed;
			private event ItemAddedHandler EntryHandled;
			private event ItemAddedHandler EntryChanged;
			private event ItemAddedHandler EntryDeleted;
			private event ItemAddedHandler EntryMoved;
			private event ResizeHandler EntryRenamed;
			private event ResizeHandler EntryCopied;
			private event ResizeHandler EntryLocked;
			private event ResizeHandler EntryUnlocked;
			private event ItemAddedHandler EntryPinned;
			private event ItemAddedHandler EntryTagged;

			/// <summary>
			/// The AttachOn and DetachOn pairs subscribe to the first eight events; the Add and
			/// Remove pairs subscribe to the rest.
			/// </summary>
			public void AttachOnOpen(ItemAddedHandler handler)
			{
				Opened += handler;
			}

			public void DetachOnOpen(ItemAddedHandler handler)
			{
				Opened -= handler;
			}

			public void AttachOnClose(ItemAddedHandler handler)
			{
				Closed += handler;
			}

			public void DetachOnClose(ItemAddedHandler handler)
			{
				Closed -= handler;
			}

			public void AttachOnSave(ItemAddedHandler handler)
			{
				Saved += handler;
			}

			public void DetachOnSave(ItemAddedHandler handler)
			{
				Saved -= handler;
			}

			public void AttachOnLoad(ItemAddedHandler handler)
			{
				Loaded += handler;
			}

			public void DetachOnLoad(ItemAddedHandler handler)
			{
				Loaded -= handler;
			}

			public void AttachOnStart(ResizeHandler handler)
			{
				Started += handler;
			}

			public void DetachOnStart(ResizeHandler handler)
			{
				Started -= handler;
			}

			public void AttachOnStop(ResizeHandler handler)
			{
				Stopped += handler;
			}

			public void DetachOnStop(ResizeHandler handler)
			{
				Stopped -= handler;
			}

			public void AttachOnPause(ResizeHandler handler)
			{
				Paused += handler;
			}

			public void DetachOnPause(ResizeHandler handler)
			{
				Paused -= handler;
			}

			public void AttachOnResume(ResizeHandler handler)
			{
				Resumed += handler;
			}

			public void DetachOnResume(ResizeHandler handler)
			{
				Resumed -= handler;
			}

			public void AddEntryHandler(ItemAddedHandler handler)
			{
				EntryHandled += handler;
			}

			public void RemoveEntryHandler(ItemAddedHandler handler)
			{
				EntryHandled -= handler;
			}

			public void AddEntryChanged(ItemAddedHandler handler)
			{
				EntryChanged += handler;
			}

			public void RemoveEntryChanged(ItemAddedHandler handler)
			{
				EntryChanged -= handler;
			}

			public void AddEntryDeleted(ItemAddedHandler handler)
			{
				EntryDeleted += handler;
			}

			public void RemoveEntryDeleted(ItemAddedHandler handler)
			{
				EntryDeleted -= handler;
			}

			public void AddEntryMoved(ItemAddedHandler handler)
			{
				EntryMoved += handler;
			}

			public void RemoveEntryMoved(ItemAddedHandler handler)
			{
				EntryMoved -= handler;
			}

			public void AddEntryRenamed(ResizeHandler handler)
			{
				EntryRenamed += handler;
			}

			public void RemoveEntryRenamed(ResizeHandler handler)
			{
				EntryRenamed -= handler;
			}

			public void AddEntryCopied(ResizeHandler handler)
			{
				EntryCopied += handler;
			}

			public void RemoveEntryCopied(ResizeHandler handler)
			{
				EntryCopied -= handler;
			}

			public void AddEntryLocked(ResizeHandler handler)
			{
				EntryLocked += handler;
			}

			public void RemoveEntryLocked(ResizeHandler handler)
			{
				EntryLocked -= handler;
			}

			public void AddEntryUnlocked(ResizeHandler handler)
			{
				EntryUnlocked += handler;
			}

			public void RemoveEntryUnlocked(ResizeHandler handler)
			{
				EntryUnlocked -= handler;
			}

			public void AddEntryPinned(ItemAddedHandler handler)
			{
				EntryPinned += handler;
			}

			public void RemoveEntryPinned(ItemAddedHandler handler)
			{
				EntryPinned -= handler;
			}

			public void AddEntryTagged(ItemAddedHandler handler)
			{
				EntryTagged += handler;
			}

			public void RemoveEntryTagged(ItemAddedHandler handler)
			{
				EntryTagged -= handler;
			}

			protected virtual void OnEntryPinned(TreeItem item)
			{
				if (EntryPinned != null)
				{
					EntryPinned(this, new NavigationEventArgs(item));
				}
			}

			protected virtual void OnOpened(TreeItem item)
			{
				if (Opened != null)
				{
					Opened(this, new NavigationEventArgs(item));
				}
			}

			protected virtual void OnClosed(TreeItem item)
			{
				if (Closed != null)
				{
					Closed(this, new NavigationEventArgs(item));
				}
			}

			protected virtual void OnSaved(TreeItem item)
			{
				if (Saved != null)
				{
					Saved(this, new NavigationEventArgs(item));
				}
			}

			protected virtual void OnLoaded(TreeItem item)
			{
				if (Loaded != null)
				{
					Loaded(this, new NavigationEventArgs(item));
				}
			}

			protected virtual void OnStarted(ICollection items)
			{
				if (Started != null)
				{
					Started(this, new TreeItemsEventArgs(items));
				}
			}

			protected virtual void OnStopped(ICollection items)
			{
				if (Stopped != null)
				{
					Stopped(this, new TreeItemsEventArgs(items));
				}
			}

			protected virtual void OnPaused(ICollection items)
			{
				if (Paused != null)
				{
					Paused(this, new TreeItemsEventArgs(items));
				}
			}

			protected virtual void OnResumed(ICollection items)
			{
				if (Resumed != null)
				{
					Resumed(this, new TreeItemsEventArgs(items));
				}
			}

			protected virtual void OnEntryHandled(TreeItem item)
			{
				if (EntryHandled != null)
				{
					EntryHandled(this, new NavigationEventArgs(item));
				}
			}

			protected virtual void OnEntryChanged(TreeItem item)
			{
				if (EntryChanged != null)
				{
					EntryChanged(this, new NavigationEventArgs(item));
				}
			}

			protected virtual void OnEntryDeleted(TreeItem item)
			{
				if (EntryDeleted != null)
				{
					EntryDeleted(this, new NavigationEventArgs(item));
				}
			}

			protected virtual void OnEntryMoved(TreeItem item)
			{
				if (EntryMoved != null)
				{
					EntryMoved(this, new NavigationEventArgs(item));
				}
			}

			protected virtual void OnEntryRenamed(ICollection items)
			{
				if (EntryRenamed != null)
				{
					EntryRenamed(this, new TreeItemsEventArgs(items));
				}
			}

			protected virtual void OnEntryCopied(ICollection items)
			{
				if (EntryCopied != null)
				{
					EntryCopied(this, new TreeItemsEventArgs(items));
				}
			}

			protected virtual void OnEntryLocked(ICollection items)
			{
				if (EntryLocked != null)
				{
					EntryLocked(this, new TreeItemsEventArgs(items));
				}
			}

			protected virtual void OnEntryUnlocked(ICollection items)
			{
				if (EntryUnlocked != null)
				{
					EntryUnlocked(this, new TreeItemsEventArgs(items));
				}
			}

			protected virtual void OnEntryTagged(TreeItem item)
			{
				if (EntryTagged != null)
				{
					EntryTagged(this, new NavigationEventArgs(item));
				}
			}

			/// <summary>
			/// Opened fires before the store, and a duplicate context throws from Add after the
			/// event, as in EntryIndex.AddItem.
			/// </summary>
			internal void AddEntry(TreeItem item)
			{
				OnOpened(item);
				references.Add(item.GetContext(), item);
				item.SetAttached(true);
			}

			internal void RaiseClosed(TreeItem item)
			{
				OnClosed(item);
			}

			internal void RaiseSaved(TreeItem item)
			{
				OnSaved(item);
			}

			/// <summary>
			/// Loaded fires after the item is dropped and marked detached.
			/// </summary>
			internal void RemoveEntry(TreeItem item)
			{
				references.Remove(item.GetContext());
				item.SetAttached(false);
				OnLoaded(item);
			}

			/// <summary>
			/// Started fires once before the loop; for a batch removal, Resumed fires once after
			/// it.
			/// </summary>
			internal void AddEntries(ICollection items)
			{
				OnStarted(items);
				foreach (TreeItem item in items)
				{
					references.Add(item.GetContext(), item);
					item.SetAttached(true);
				}
			}

			internal void RaiseStopped(ICollection items)
			{
				OnStopped(items);
			}

			internal void RaisePaused(ICollection items)
			{
				OnPaused(items);
			}

			internal void RemoveEntries(ICollection items)
			{
				foreach (TreeItem item in items)
				{
					references.Remove(item.GetContext());
					item.SetAttached(false);
				}
				OnResumed(items);
			}

			internal void RaiseEntryHandled(TreeItem item)
			{
				OnEntryHandled(item);
			}

			internal void RaiseEntryChanged(TreeItem item)
			{
				OnEntryChanged(item);
			}

			internal void RaiseEntryDeleted(TreeItem item)
			{
				OnEntryDeleted(item);
			}

			internal void RaiseEntryMoved(TreeItem item)
			{
				OnEntryMoved(item);
			}

			internal void RaiseEntryRenamed(ICollection items)
			{
				OnEntryRenamed(items);
			}

			internal void RaiseEntryCopied(ICollection items)
			{
				OnEntryCopied(items);
			}

			internal void RaiseEntryLocked(ICollection items)
			{
				OnEntryLocked(items);
			}

			internal void RaiseEntryUnlocked(ICollection items)
			{
				OnEntryUnlocked(items);
			}

			internal void RaiseEntryPinned(TreeItem item)
			{
				OnEntryPinned(item);
			}

			internal void RaiseEntryTagged(TreeItem item)
			{
				OnEntryTagged(item);
			}
		}

		/// <summary>
		/// The registry of TreeNodes. It keeps no table of its own: each node is stored in its
		/// context's Tags under a key private to this list, alongside a separate count and version.
		/// Enumeration does not read the tags; it walks the source tree and yields the nodes it
		/// finds tagged.
		/// </summary>
		protected class ItemList : IElementCollection, IFilterCollection, ICollection, IEnumerable
		{
			private CacheBase cache;
			/// <summary>
			/// Kept up to date on every add and remove; Count reads it rather than counting tags.
			/// </summary>
			private int count;
			/// <summary>
			/// Goes up once per node added or removed, including each node of a batch. An
			/// enumerator checks it against the value it took when it was made.
			/// </summary>
			private long version;
			/// <summary>
			/// A fresh object for each list, so only this list can read its entries in a context's
			/// Tags, and two lists tagging the same context keep separate entries.
			/// </summary>
			private readonly object tagKey = new object();

			public ItemList(CacheBase cache)
			{
				this.cache = cache;
				count = 0;
				version = 0L;
			}

			public bool IsSynchronized
			{
				get { return false; }
			}

			public object SyncRoot
			{
				get { return cache; }
			}

			public int Count
			{
				get { return count; }
			}

			/// <summary>
			/// Fills the array in walk order starting at index, so it needs room for every node the
			/// walk yields. With a count of 0 no enumerator is made and the tree is not walked.
			/// </summary>
			public void CopyTo(Array array, int index)
			{
				if (count > 0)
				{
					foreach (TreeNode node in this)
					{
						array.SetValue(node, index++);
					}
				}
			}

			public IEnumerator GetEnumerator()
			{
				return new ItemEnumerator(this);
			}

			/// <summary>
			/// The lookup goes through the key's own Tags, and the as cast yields null for a tag
			/// that holds some other type.
			/// </summary>
			public TreeNode GetItemByKey(IStorageProvider key)
			{
				if (key == null)
				{
					return null;
				}
				return key.Tags()[tagKey] as TreeNode;
			}

			/// <summary>
			/// Uses reference.Changes() as the key; a null reference gives null.
			/// </summary>
			public TreeNode GetItemByReference(IRecordNotifier reference)
			{
				if (reference == null)
				{
					return null;
				}
				return GetItemByKey(reference.Changes());
			}

			public bool ContainsKey(IStorageProvider key)
			{
				return GetItemByKey(key) != null;
			}

			public bool ContainsReference(IRecordNotifier reference)
			{
				if (reference == null)
				{
					return false;
				}
				return ContainsKey(reference.Changes());
			}

			/// <summary>
			/// True only when the node is the one tagged on its own context, compared by reference.
			/// </summary>
			public bool Contains2(TreeNode node)
			{
				return node != null && GetItemByKey(node.GetContext()) == node;
			}

			/// <summary>
			/// Single-node events carry ItemEventArgs and batch events carry ChangedNodesEventArgs.
			/// </summary>
			private event StateHandler Activating;
			private event StateHandler Activated;
			private event StateHandler Deactivating;
			private event StateHandler Deactivated;
			private event CommandHandler PrimaryObserver;
			private event CommandHandler SecondaryObserver;
			private event CommandHandler TertiaryObserver;
			private event CommandHandler QuaternaryObserver;
			private event StateHandler EntryUpdating;
			private event StateHandler EntryUpdated;
			private event StateHandler EntryReplacing;
			private event StateHandler EntryReplaced;
			private event CommandHandler EntriesUpdating;
			private event CommandHandler EntriesUpdated;
			private event CommandHandler EntriesReplacing;
			private event CommandHandler EntriesReplaced;
			private event StateHandler EntryRelinking;
			private event StateHandler EntryRelinked;
			private event StateHandler EntryDetaching;
			private event StateHandler EntryDetached;
			private event StateHandler EntryReattaching;
			private event StateHandler EntryReattached;
			private event StateHandler EntryFlushing;

			public void AddActivatingHandler(StateHandler handler)
			{
				Activating += handler;
			}

			public void RemoveActivatingHandler(StateHandler handler)
			{
				Activating -= handler;
			}

			public void AddActivatedHandler(StateHandler handler)
			{
				Activated += handler;
			}

			public void RemoveActivatedHandler(StateHandler handler)
			{
				Activated -= handler;
			}

			public void AddDeactivatingHandler(StateHandler handler)
			{
				Deactivating += handler;
			}

			public void RemoveDeactivatingHandler(StateHandler handler)
			{
				Deactivating -= handler;
			}

			public void AddDeactivatedHandler(StateHandler handler)
			{
				Deactivated += handler;
			}

			public void RemoveDeactivatedHandler(StateHandler handler)
			{
				Deactivated -= handler;
			}

			public void AddPrimaryObserver(CommandHandler handler)
			{
				PrimaryObserver += handler;
			}

			public void RemovePrimaryObserver(CommandHandler handler)
			{
				PrimaryObserver -= handler;
			}

			public void AddSecondaryObserver(CommandHandler handler)
			{
				SecondaryObserver += handler;
			}

			public void RemoveSecondaryObserver(CommandHandler handler)
			{
				SecondaryObserver -= handler;
			}

			public void AddTertiaryObserver(CommandHandler handler)
			{
				TertiaryObserver += handler;
			}

			public void RemoveTertiaryObserver(CommandHandler handler)
			{
				TertiaryObserver -= handler;
			}

			public void AddQuaternaryObserver(CommandHandler handler)
			{
				QuaternaryObserver += handler;
			}

			public void RemoveQuaternaryObserver(CommandHandler handler)
			{
				QuaternaryObserver -= handler;
			}

			public void AddEntryUpdatingHandler(StateHandler handler)
			{
				EntryUpdating += handler;
			}

			public void RemoveEntryUpdatingHandler(StateHandler handler)
			{
				EntryUpdating -= handler;
			}

			public void AddEntryUpdatedHandler(StateHandler handler)
			{
				EntryUpdated += handler;
			}

			public void RemoveEntryUpdatedHandler(StateHandler handler)
			{
				EntryUpdated -= handler;
			}

			public void AddEntryReplacingHandler(StateHandler handler)
			{
				EntryReplacing += handler;
			}

			public void RemoveEntryReplacingHandler(StateHandler handler)
			{
				EntryReplacing -= handler;
			}

			public void AddEntryReplacedHandler(StateHandler handler)
			{
				EntryReplaced += handler;
			}

			public void RemoveEntryReplacedHandler(StateHandler handler)
			{
				EntryReplaced -= handler;
			}

			public void AddEntriesUpdatingHandler(CommandHandler handler)
			{
				EntriesUpdating += handler;
			}

			public void RemoveEntriesUpdatingHandler(CommandHandler handler)
			{
				EntriesUpdating -= handler;
			}

			public void AddEntriesUpdatedHandler(CommandHandler handler)
			{
				EntriesUpdated += handler;
			}

			public void RemoveEntriesUpdatedHandler(CommandHandler handler)
			{
				EntriesUpdated -= handler;
			}

			public void AddEntriesReplacingHandler(CommandHandler handler)
			{
				EntriesReplacing += handler;
			}

			public void RemoveEntriesReplacingHandler(CommandHandler handler)
			{
				EntriesReplacing -= handler;
			}

			public void AddEntriesReplacedHandler(CommandHandler handler)
			{
				EntriesReplaced += handler;
			}

			public void RemoveEntriesReplacedHandler(CommandHandler handler)
			{
				EntriesReplaced -= handler;
			}

			public void AddEntryRelinkingHandler(StateHandler handler)
			{
				EntryRelinking += handler;
			}

			public void RemoveEntryRelinkingHandler(StateHandler handler)
			{
				EntryRelinking -= handler;
			}

			public void AddEntryRelinkedHandler(StateHandler handler)
			{
				EntryRelinked += handler;
			}

			public void RemoveEntryRelinkedHandler(StateHandler handler)
			{
				EntryRelinked -= handler;
			}

			public void AddEntryDetachingHandler(StateHandler handler)
			{
				EntryDetaching += handler;
			}

			public void RemoveEntryDetachingHandler(StateHandler handler)
			{
				EntryDetaching -= handler;
			}

			public void AddEntryDetachedHandler(StateHandler handler)
			{
				EntryDetached += handler;
			}

			public void RemoveEntryDetachedHandler(StateHandler handler)
			{
				EntryDetached -= handler;
			}

			public void AddEntryReattachingHandler(StateHandler handler)
			{
				EntryReattaching += handler;
			}

			public void RemoveEntryReattachingHandler(StateHandler handler)
			{
				EntryReattaching -= handler;
			}

			public void AddEntryReattachedHandler(StateHandler handler)
			{
				EntryReattached += handler;
			}

			public void RemoveEntryReattachedHandler(StateHandler handler)
			{
				EntryReattached -= handler;
			}

			public void AddEntryFlushingHandler(StateHandler handler)
			{
				EntryFlushing += handler;
			}

			public void RemoveEntryFlushingHandler(StateHandler handler)
			{
				EntryFlushing -= handler;
			}

			protected virtual void OnActivating(TreeNode node)
			{
				if (Activating != null)
				{
					Activating(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnActivated(TreeNode node)
			{
				if (Activated != null)
				{
					Activated(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnDeactivating(TreeNode node)
			{
				if (Deactivating != null)
				{
					Deactivating(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnDeactivated(TreeNode node)
			{
				if (Deactivated != null)
				{
					Deactivated(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnPrimary(ICollection nodes)
			{
				if (PrimaryObserver != null)
				{
					PrimaryObserver(this, new ChangedNodesEventArgs(nodes));
				}
			}

			protected virtual void OnSecondary(ICollection nodes)
			{
				if (SecondaryObserver != null)
				{
					SecondaryObserver(this, new ChangedNodesEventArgs(nodes));
				}
			}

			protected virtual void OnTertiary(ICollection nodes)
			{
				if (TertiaryObserver != null)
				{
					TertiaryObserver(this, new ChangedNodesEventArgs(nodes));
				}
			}

			protected virtual void OnQuaternary(ICollection nodes)
			{
				if (QuaternaryObserver != null)
				{
					QuaternaryObserver(this, new ChangedNodesEventArgs(nodes));
				}
			}

			protected virtual void OnEntryUpdating(TreeNode node)
			{
				if (EntryUpdating != null)
				{
					EntryUpdating(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnEntryUpdated(TreeNode node)
			{
				if (EntryUpdated != null)
				{
					EntryUpdated(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnEntryReplacing(TreeNode node)
			{
				if (EntryReplacing != null)
				{
					EntryReplacing(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnEntryReplaced(TreeNode node)
			{
				if (EntryReplaced != null)
				{
					EntryReplaced(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnEntriesUpdating(ICollection nodes)
			{
				if (EntriesUpdating != null)
				{
					EntriesUpdating(this, new ChangedNodesEventArgs(nodes));
				}
			}

			protected virtual void OnEntriesUpdated(ICollection nodes)
			{
				if (EntriesUpdated != null)
				{
					EntriesUpdated(this, new ChangedNodesEventArgs(nodes));
				}
			}

			protected virtual void OnEntriesReplacing(ICollection nodes)
			{
				if (EntriesReplacing != null)
				{
					EntriesReplacing(this, new ChangedNodesEventArgs(nodes));
				}
			}

			protected virtual void OnEntriesReplaced(ICollection nodes)
			{
				if (EntriesReplaced != null)
				{
					EntriesReplaced(this, new ChangedNodesEventArgs(nodes));
				}
			}

			protected virtual void OnEntryRelinking(TreeNode node)
			{
				if (EntryRelinking != null)
				{
					EntryRelinking(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnEntryRelinked(TreeNode node)
			{
				if (EntryRelinked != null)
				{
					EntryRelinked(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnEntryDetaching(TreeNode node)
			{
				if (EntryDetaching != null)
				{
					EntryDetaching(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnEntryDetached(TreeNode node)
			{
				if (EntryDetached != null)
				{
					EntryDetached(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnEntryReattaching(TreeNode node)
			{
				if (EntryReattaching != null)
				{
					EntryReattaching(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnEntryReattached(TreeNode node)
			{
				if (EntryReattached != null)
				{
					EntryReattached(this, new ItemEventArgs(node));
				}
			}

			protected virtual void OnEntryFlushing(TreeNode node)
			{
				if (EntryFlushing != null)
				{
					EntryFlushing(this, new ItemEventArgs(node));
				}
			}

			/// <summary>
			/// Activating fires before the tag is added, so its handlers don't find the node yet.
			/// Count and version then go up by one and the node is marked active.
			/// </summary>
			internal void AddItem(TreeNode node)
			{
				OnActivating(node);
				node.GetContext().Tags().Add(tagKey, node);
				count++;
				version++;
				node.SetActive(true);
			}

			internal void RaiseActivated(TreeNode node)
			{
				OnActivated(node);
			}

			internal void RaiseDeactivating(TreeNode node)
			{
				OnDeactivating(node);
			}

			/// <summary>
			/// Deactivated fires last, after the tag is gone, count and version are updated and the
			/// node is marked inactive.
			/// </summary>
			internal void RemoveItem(TreeNode node)
			{
				node.GetContext().Tags().Remove(tagKey);
				count--;
				version++;
				node.SetActive(false);
				OnDeactivated(node);
			}

			/// <summary>
			/// Primary fires once, before any node is tagged. Example: a batch of three raises
			/// count and version by 3 each, so an enumerator made before the batch fails its
			/// version assertion on its next call.
			/// </summary>
			internal void AddItems(ICollection nodes)
			{
				OnPrimary(nodes);
				foreach (TreeNode node in nodes)
				{
					node.GetContext().Tags().Add(tagKey, node);
					count++;
					version++;
					node.SetActive(true);
				}
			}

			internal void RaiseSecondary(ICollection nodes)
			{
				OnSecondary(nodes);
			}

			internal void RaiseTertiary(ICollection nodes)
			{
				OnTertiary(nodes);
			}

			/// <summary>
			/// Quaternary fires once, after every node is untagged and inactive.
			/// </summary>
			internal void RemoveItems(ICollection nodes)
			{
				foreach (TreeNode node in nodes)
				{
					node.GetContext().Tags().Remove(tagKey);
					count--;
					version++;
					node.SetActive(false);
				}
				OnQuaternary(nodes);
			}

			internal void RaiseEntryUpdating(TreeNode node)
			{
				OnEntryUpdating(node);
			}

			internal void RaiseEntryUpdated(TreeNode node)
			{
				OnEntryUpdated(node);
			}

			internal void RaiseEntryReplacing(TreeNode node)
			{
				OnEntryReplacing(node);
			}

			internal void RaiseEntryReplaced(TreeNode node)
			{
				OnEntryReplaced(node);
			}

			internal void RaiseEntriesUpdating(ICollection nodes)
			{
				OnEntriesUpdating(nodes);
			}

			internal void RaiseEntriesUpdated(ICollection nodes)
			{
				OnEntriesUpdated(nodes);
			}

			internal void RaiseEntriesReplacing(ICollection nodes)
			{
				OnEntriesReplacing(nodes);
			}

			internal void RaiseEntriesReplaced(ICollection nodes)
			{
				OnEntriesReplaced(nodes);
			}

			internal void RaiseEntryRelinking(TreeNode node)
			{
				OnEntryRelinking(node);
			}

			internal void RaiseEntryRelinked(TreeNode node)
			{
				OnEntryRelinked(node);
			}

			internal void RaiseEntryDetaching(TreeNode node)
			{
				OnEntryDetaching(node);
			}

			internal void RaiseEntryDetached(TreeNode node)
			{
				OnEntryDetached(node);
			}

			internal void RaiseEntryReattaching(TreeNode node)
			{
				OnEntryReattaching(node);
			}

			internal void RaiseEntryReattached(TreeNode node)
			{
				OnEntryReattached(node);
			}

			internal void RaiseEntryFlushing(TreeNode node)
			{
				OnEntryFlushing(node);
			}

			/// <summary>
			/// A depth-first walk over the source tree. It keeps a stack of child enumerators,
			/// descends into each child that is an INodeSource, and yields each other child that
			/// has a node tagged in this list. A source that is not registered in the entry index
			/// is not entered, so its whole subtree is skipped.
			/// </summary>
			protected class ItemEnumerator : IEnumerator
			{
				private ItemList list;
				private long version;
				private TreeNode current;
				private Stack stack;

				/// <summary>
				/// Takes the list's version now; every later MoveNext and Reset compares against
				/// this value.
				/// </summary>
				public ItemEnumerator(ItemList list)
				{
					this.list = list;
					this.version = list.version;
					this.current = null;
					this.stack = new Stack();
					PushChildren(list.cache.Parent().GetOwner());
				}

				/// <summary>
				/// Restarts from the root but keeps the version taken at construction, so it passes
				/// the check only when the list has not changed since then.
				/// </summary>
				public void Reset()
				{
					Trace.Assert(version == list.version, "state == vars.version");
					current = null;
					stack.Clear();
					PushChildren(list.cache.Parent().GetOwner());
				}

				/// <summary>
				/// Pushes the source's child enumerator only when the entry index holds that
				/// source; an unregistered source is passed over along with everything under it.
				/// </summary>
				private void PushChildren(INodeSource source)
				{
					if (list.cache.GetEntryIndex.ContainsKey(source))
					{
						stack.Push(source.GetOwner().GetEnumerator());
					}
				}

				/// <summary>
				/// Clears Current first, so Current is null once the walk has ended.
				/// </summary>
				public bool MoveNext()
				{
					Trace.Assert(version == list.version, "state == vars.version");
					current = null;
					while (stack.Count > 0)
					{
						IEnumerator enumerator = (IEnumerator)stack.Peek();
						if (enumerator.MoveNext())
						{
							// The cast throws InvalidCastException if a child is not an
							// IStorageProvider.
							IStorageProvider key = (IStorageProvider)enumerator.Current;
							// A source is entered and never yielded, even when a node is tagged on
							// it.
							if (key is INodeSource)
							{
								PushChildren(key as INodeSource);
							}
							else if ((current = list.GetItemByKey(key)) != null)
							{
								// A child with no node tagged in this list is skipped and the loop
								// goes on.
								return true;
							}
						}
						else
						{
							// An exhausted child enumerator is popped and its parent resumes.
							// Example: registered root R holds registered source A and key x, and
							// A holds key y. The walk pushes A, yields y, pops A, then yields x if
							// it is tagged.
							stack.Pop();
						}
					}
					// With the stack empty, the walk is over.
					return false;
				}

				/// <summary>
				/// Null before the first MoveNext and after the end.
				/// </summary>
				public object Current
				{
					get { return current; }
				}
			}
		}
	}
}
