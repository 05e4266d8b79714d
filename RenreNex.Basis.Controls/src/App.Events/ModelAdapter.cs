/*
 * Ties one fixed tracked collection to the code that watches it. ModelAdapter answers five state
 * questions and swaps an optional selected cache through a tracker under a re-entry counter. It
 * also publishes three live views, one for records, one for tree nodes and one for pairs, and all
 * three read straight from the fixed source's indexes. Change notifications enter through the
 * internal Notify and Raise methods and pass through the adapter's protected virtual On hooks.
 * From there they either fire one of the adapter's six EventHandler lists or go to the matching
 * view, which builds event arguments and fires its own list with itself as sender. Every
 * subscription list is updated by a compare-and-swap retry loop, and the views never consult the
 * selection.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using App.Contexts;
using App.TreeNodes;
using Core;
using Nodes;
using Wrappers;

namespace App.Events
{
	using ItemNode = App.TreeNodes.ItemNode;
	using ItemAddedHandler = App.TreeNodes.ItemAddedHandler;

	/// <summary>
	/// Wraps a tracked collection and an optional selected data source. It exposes three derived
	/// views over the same source and relays change notifications to subscribers of each view. The
	/// five state queries read the selection when one is set and fall back to the source when it is
	/// null.
	/// </summary>
	public class ModelAdapter
	{
		// исходный контейнер
		protected readonly TrackedCollectionBase source;

		// объект, который определяет источник данных
		private CacheBase selection;

		// производные контейнеры
		private ItemListAdapter itemList;
		/// <summary>
		/// Tree-node view over the source's item list. It is assigned only in the constructor, so
		/// the object FolderList returns is the same for the adapter's whole lifetime, and
		/// subscriptions made on it are never cut off by a replacement.
		/// </summary>
		private FolderListAdapter folderList;
		/// <summary>
		/// Pair view over the source's reference index, built and kept on the same terms as
		/// folderList. Every pair notification routed through the adapter ends up on this one
		/// instance.
		/// </summary>
		private ComponentListAdapter componentList;

		// защита рекурсивных операций
		private int guardCounter;

		/// <summary>
		/// The six adapter-level handler lists start as null and change only through their Add and
		/// Remove pairs. Each is fired by a parameterless protected On hook, which the matching
		/// internal Notify method calls. The sender is always this adapter and the arguments are
		/// always EventArgs.Empty.
		/// </summary>
		private EventHandler itemsChanged;
		/// <summary>
		/// This list is separate from the folder view's own handler lists. A handler added here
		/// learns only that something changed and receives no node, while handlers on FolderList
		/// receive node arguments.
		/// </summary>
		private EventHandler foldersChanged;
		/// <summary>
		/// This list is likewise separate from the pair view's lists. NotifyComponentsChanged fires
		/// this one and leaves every pair handler untouched.
		/// </summary>
		private EventHandler componentsChanged;
		/// <summary>
		/// ChangeSelection has no call that fires this list directly. It fires only when
		/// NotifySelectionChanged runs or when a subclass calls OnSelectionChanged.
		/// </summary>
		private EventHandler selectionChanged;
		/// <summary>
		/// This list is fired through NotifyStatusChanged. Nothing in this class ties it to the
		/// five state queries, so a query result can change without this event being raised.
		/// </summary>
		private EventHandler statusChanged;
		/// <summary>
		/// This list is fired through NotifyRefreshed, with the same sender and arguments as the
		/// other five adapter events.
		/// </summary>
		private EventHandler refreshed;

		// конструктор создает экземпляр контейнера
		public ModelAdapter(TrackedCollectionBase source)
			: base()
		{
			// The source is stored once and never replaced, so the three views built below always
			// read from this container.
			this.source = source;
			// Null is a normal value for this field, not only the starting one. Calling
			// ChangeSelection(null) while a cache is selected goes through the full guarded
			// tracker sequence, like any other new value.
			selection = null;
			// Each view keeps a back reference to this adapter and reads the current source on
			// every call. The views therefore never hold a snapshot that could go stale.
			itemList = new ItemListAdapter(this);
			// Handing this to the views from inside the constructor works here because each view
			// constructor only stores the reference. No view member touches the source until a
			// caller uses it.
			folderList = new FolderListAdapter(this);
			// The three views do not depend on each other, so the order they are built in has no
			// effect.
			componentList = new ComponentListAdapter(this);
		}

		// получить таблицу данных
		public IBindingSource Workspace()
		{
			// Delegates to the source on every call, with no caching and no look at the selection.
			// The constructor does not reject a null source, so that case first shows up here, or
			// in any view member, as a NullReferenceException.
			return this.source.GetOwner();
		}

		// получить производную коллекцию записей
		public IRecordStore ItemList()
		{
			// Returns the same instance on every call, typed as the record interface. Callers can
			// hold it and subscribe once, because no method in this class replaces it.
			return this.itemList;
		}

		// получить производную коллекцию элементов
		public IEventCollection FolderList()
		{
			// Returns the same instance every time, exposed through IEventCollection. Its events
			// carry tree-node arguments rather than the adapter's empty arguments.
			return this.folderList;
		}

		// получить производную коллекцию пар
		public IRecordSet ComponentList()
		{
			// Returns the same instance every time, exposed through IRecordSet. Its events carry
			// pair arguments built by the pair argument factories.
			return this.componentList;
		}

		// получить исходный контейнер
		public TrackedCollectionBase Source()
		{
			// Every view member reaches its index through this method. That is why enumeration,
			// Count, CopyTo and key lookups all follow the fixed source and never the current
			// selection.
			return this.source;
		}

		// получить источник данных
		public CacheBase CurrentSelection()
		{
			// Returns null while nothing is selected, so callers must test for null before
			// dereferencing the result.
			return this.selection;
		}

		// установить источник данных
		public void ChangeSelection(CacheBase value)
		{
			// Assigning the same source again does nothing: no guard check, no tracker and no
			// notifications. Reference inequality is the only trigger, so an equal but distinct
			// source still goes through the full change.
			if (this.selection != value)
			{
				// проверить рекурсию
				this.CheckGuard();

				// The tracker is created before the guard is raised, so any work it does while
				// being built is not covered by the guard.
				DiffTracker re = DiffTracker.Create(this, value);

				// установить защиту рекурсии
				this.EnterGuard();

				// Apply, then Sync, then Revert run in this fixed order on the one tracker.
				// Reordering them changes what subscribers see during the change.
				re.Apply();
				// Sync runs while the guard counter is at one. A nested ChangeSelection reached
				// from these calls gets past the inequality test only if it brings a different
				// value, and then CheckGuard sees a non-zero counter and the assertion fails. A
				// nested call that passes the current value returns before the check.
				re.Sync();
				// No try/finally surrounds the three calls. If Apply, Sync or Revert throws,
				// LeaveGuard never runs and the counter stays at one. Every later change to a new
				// value then fails the assertion in CheckGuard.
				re.Revert();

				// снять защиту рекурсии
				this.LeaveGuard();
			}
		}

		// установить защиту рекурсии
		private void EnterGuard()
		{
			// The counter is a plain increment without Interlocked, so the guard only holds for
			// calls made on one thread.
			this.guardCounter = this.guardCounter + 1;
		}

		// снять защиту рекурсии
		private void LeaveGuard()
		{
			// Decrements with no check against going below zero. LeaveGuard is called only from
			// ChangeSelection, after its matching EnterGuard, so the counter is back at zero after
			// each completed change.
			this.guardCounter = this.guardCounter - 1;
		}

		// проверить защиту рекурсии
		private void CheckGuard()
		{
			// Trace.Assert also runs in release builds. A failed check is reported through the
			// trace listeners rather than thrown as an exception.
			Trace.Assert(this.guardCounter == 0, "counter == 0");
		}

		/// <summary>
		/// The result is IsLoaded of the active object, not a count of records, so it can disagree
		/// with ItemList(). This query follows the selection when one is set, while the records
		/// view always counts the source's entry index.
		/// </summary>
		public bool HasItems()
		{
			// A null selection means no data source is chosen, and the answer then comes from the
			// source container itself. The same fallback rule applies to all five state queries
			// below.
			if (this.selection == null)
			{
				// IsLoaded is called as a method here and on the selection, so both types must
				// expose it in that form.
				return this.source.IsLoaded();
			}
			else
			{
				// A set selection replaces the source for this answer completely. The results of
				// the two objects are never combined.
				return this.selection.IsLoaded();
			}
		}

		/// <summary>
		/// This result comes from IsEmpty of whichever object is active, not from a folder count.
		/// </summary>
		public bool HasFolders()
		{
			if (this.selection == null)
			{
				// With no selection, this returns the source's IsEmpty() directly. Code that wants
				// the number of folders should read FolderList().Count, which always counts the
				// source's item list.
				return this.source.IsEmpty();
			}
			else
			{
				// A selected cache answers instead, even when the source would give a different
				// result.
				return this.selection.IsEmpty();
			}
		}

		/// <summary>
		/// This result comes from IsLocked of whichever object is active.
		/// </summary>
		public bool HasComponents()
		{
			if (this.selection == null)
			{
				// IsLocked is read as a property, unlike IsLoaded and IsEmpty, which are called as
				// methods.
				return this.source.IsLocked;
			}
			else
			{
				return this.selection.IsLocked;
			}
		}

		/// <summary>
		/// This result comes from IsSuspended of whichever object is active.
		/// </summary>
		public bool IsReadOnly()
		{
			if (this.selection == null)
			{
				// IsSuspended is also read as a property. Nothing in this class blocks changes
				// when it is true, so callers decide what read-only means for them.
				return this.source.IsSuspended;
			}
			else
			{
				// With a selection set, read-only status comes from the cache alone and the
				// source's flag is ignored.
				return this.selection.IsSuspended;
			}
		}

		/// <summary>
		/// This result comes from IsReferenced of whichever object is active, not from IsEmpty.
		/// </summary>
		public bool IsEmpty()
		{
			if (this.selection == null)
			{
				// HasFolders is the query that reads IsEmpty. This one reads IsReferenced, so
				// callers should go by the member it reads, not by its name.
				return this.source.IsReferenced;
			}
			else
			{
				return this.selection.IsReferenced;
			}
		}

		/// <summary>
		/// Lock-free subscribe. Delegates are immutable, so a combined copy is built and published
		/// only if the field still holds the value that was read. If another thread changed the
		/// field in between, the loop rereads it and tries again, so no concurrent subscription is
		/// lost.
		/// </summary>
		public void AddItemsChanged(EventHandler value)
		{
			// The variable before is the snapshot the new list is built from. The variable after
			// replaces the field only if the field still holds before when CompareExchange runs.
			EventHandler before, after;
			do
			{
				// A plain, non-volatile read is enough because CompareExchange checks against the
				// live value. A stale read just fails the comparison and costs one more pass.
				before = this.itemsChanged;
				// Delegate.Combine with a null value returns the current list unchanged.
				// Subscribing null is therefore a no-op that still completes the exchange.
				after = (EventHandler)Delegate.Combine(before, value);
			} while (Interlocked.CompareExchange(
				ref this.itemsChanged, after, before) != before);
		}

		/// <summary>
		/// Lock-free unsubscribe built on the same retry loop as the subscribe. Delegate.Remove
		/// drops the last matching occurrence. Removing a handler that was never added leaves the
		/// list unchanged. Removing the final handler sets the field back to null.
		/// </summary>
		public void RemoveItemsChanged(EventHandler value)
		{
			// Example: with A and then B subscribed, the list is A, B, and removing A builds B
			// alone. If another thread subscribed C in the meantime, the exchange fails, the loop
			// rereads A, B, C and publishes B, C.
			EventHandler before, after;
			do
			{
				before = this.itemsChanged;
				// Example: with A, B, A subscribed, removing A yields A, B. A handler subscribed
				// twice therefore needs two removals before it stops firing.
				after = (EventHandler)Delegate.Remove(before, value);
			} while (Interlocked.CompareExchange(
				ref this.itemsChanged, after, before) != before);
		}

		/// <summary>
		/// Same compare-and-swap subscribe pattern as AddItemsChanged, applied to the folders
		/// event.
		/// </summary>
		public void AddFoldersChanged(EventHandler value)
		{
			// Combine never removes duplicates. Subscribing the same handler twice makes it run
			// twice on every raise.
			EventHandler before, after;
			do
			{
				before = this.foldersChanged;
				after = (EventHandler)Delegate.Combine(before, value);
			} while (Interlocked.CompareExchange(
				ref this.foldersChanged, after, before) != before);
		}

		/// <summary>
		/// Removing a handler from inside another handler does not change a raise that is already
		/// running, because that raise uses the list it was invoked on. The change takes effect
		/// from the next raise.
		/// </summary>
		public void RemoveFoldersChanged(EventHandler value)
		{
			EventHandler before, after;
			do
			{
				before = this.foldersChanged;
				after = (EventHandler)Delegate.Remove(before, value);
			} while (Interlocked.CompareExchange(
				ref this.foldersChanged, after, before) != before);
		}

		/// <summary>
		/// Same compare-and-swap subscribe pattern, applied to the components event.
		/// </summary>
		public void AddComponentsChanged(EventHandler value)
		{
			// Combine appends the new handler, so components handlers run in the order they were
			// subscribed.
			EventHandler before, after;
			do
			{
				before = this.componentsChanged;
				after = (EventHandler)Delegate.Combine(before, value);
			} while (Interlocked.CompareExchange(
				ref this.componentsChanged, after, before) != before);
		}

		/// <summary>
		/// Delegate.Remove on a null list returns null, and the exchange of null for null succeeds
		/// at once. Unsubscribing when nothing is subscribed therefore ends after a single pass.
		/// </summary>
		public void RemoveComponentsChanged(EventHandler value)
		{
			EventHandler before, after;
			do
			{
				before = this.componentsChanged;
				after = (EventHandler)Delegate.Remove(before, value);
			} while (Interlocked.CompareExchange(
				ref this.componentsChanged, after, before) != before);
		}

		/// <summary>
		/// Same compare-and-swap subscribe pattern, applied to the selection event.
		/// </summary>
		public void AddSelectionChanged(EventHandler value)
		{
			// The loop ends as soon as one pass meets no interference. Each extra pass means
			// another thread's subscribe or unsubscribe went through first, so some thread always
			// makes progress.
			EventHandler before, after;
			do
			{
				before = this.selectionChanged;
				after = (EventHandler)Delegate.Combine(before, value);
			} while (Interlocked.CompareExchange(
				ref this.selectionChanged, after, before) != before);
		}

		/// <summary>
		/// Delegate equality compares target and method. A newly built delegate for the same
		/// instance method therefore removes an earlier subscription of that method.
		/// </summary>
		public void RemoveSelectionChanged(EventHandler value)
		{
			EventHandler before, after;
			do
			{
				before = this.selectionChanged;
				after = (EventHandler)Delegate.Remove(before, value);
			} while (Interlocked.CompareExchange(
				ref this.selectionChanged, after, before) != before);
		}

		/// <summary>
		/// Same compare-and-swap subscribe pattern, applied to the status event.
		/// </summary>
		public void AddStatusChanged(EventHandler value)
		{
			// Under contention, a pass may build a combined list that is then discarded. Only the
			// value that wins the exchange is ever seen by a raise.
			EventHandler before, after;
			do
			{
				before = this.statusChanged;
				after = (EventHandler)Delegate.Combine(before, value);
			} while (Interlocked.CompareExchange(
				ref this.statusChanged, after, before) != before);
		}

		/// <summary>
		/// Removing a handler that is not in the list gives back the old list unchanged. The
		/// exchange still runs and succeeds on the first pass if no other thread wrote in between.
		/// </summary>
		public void RemoveStatusChanged(EventHandler value)
		{
			EventHandler before, after;
			do
			{
				before = this.statusChanged;
				after = (EventHandler)Delegate.Remove(before, value);
			} while (Interlocked.CompareExchange(
				ref this.statusChanged, after, before) != before);
		}

		/// <summary>
		/// Same compare-and-swap subscribe pattern, applied to the refreshed event.
		/// </summary>
		public void AddRefreshed(EventHandler value)
		{
			EventHandler before, after;
			do
			{
				before = this.refreshed;
				after = (EventHandler)Delegate.Combine(before, value);
			} while (Interlocked.CompareExchange(
				ref this.refreshed, after, before) != before);
		}

		public void RemoveRefreshed(EventHandler value)
		{
			EventHandler before, after;
			do
			{
				before = this.refreshed;
				after = (EventHandler)Delegate.Remove(before, value);
			} while (Interlocked.CompareExchange(
				ref this.refreshed, after, before) != before);
		}

		/// <summary>
		/// The field is read once for the null test and again for the call. Unlike the subscribe
		/// methods, this path uses no atomic snapshot. Handlers always receive this adapter as the
		/// sender and EventArgs.Empty as the arguments.
		/// </summary>
		protected virtual void OnItemsChanged()
		{
			// Handlers run synchronously on the calling thread in subscription order. An exception
			// from one handler skips the handlers after it and propagates out through
			// NotifyItemsChanged to its caller.
			if (this.itemsChanged != null) this.itemsChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// This parameterless hook fires the adapter's foldersChanged list. The folder view's own
		/// events are reached only through the node and collection hooks further down.
		/// </summary>
		protected virtual void OnFoldersChanged()
		{
			// The event is raised with EventArgs.Empty, so handlers learn nothing about which
			// folders changed. The folder view's events carry that detail.
			if (this.foldersChanged != null) this.foldersChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// A subclass that overrides this hook and skips the base call silences componentsChanged
		/// completely, because NotifyComponentsChanged has no other route to the field.
		/// </summary>
		protected virtual void OnComponentsChanged()
		{
			if (this.componentsChanged != null) this.componentsChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Overriding this hook is the only way to act on NotifySelectionChanged before the
		/// handlers run, because the internal Notify method is not virtual.
		/// </summary>
		protected virtual void OnSelectionChanged()
		{
			if (this.selectionChanged != null) this.selectionChanged(this, EventArgs.Empty);
		}

		protected virtual void OnStatusChanged()
		{
			// The sender is this adapter, as for every adapter-level event. A handler shared
			// across several adapters can tell them apart by the sender.
			if (this.statusChanged != null) this.statusChanged(this, EventArgs.Empty);
		}

		protected virtual void OnRefreshed()
		{
			if (this.refreshed != null) this.refreshed(this, EventArgs.Empty);
		}

		/// <summary>
		/// The protected virtual hooks pass each change on to the view that owns that event kind:
		/// records go to itemList, tree nodes go to folderList, and pairs go to componentList. An
		/// override that skips the base call stops subscribers of that view from being notified.
		/// </summary>
		protected virtual void OnRecordCreated(ModelElement item)
		{
			// No null check is made on item; it is passed on unchanged. The view builds event
			// arguments from it only when a handler is subscribed, so a null item with no
			// subscribers goes through without error.
			itemList.RaiseRecordCreated(item);
		}

		protected virtual void OnRecordUpdated(ModelElement item)
		{
			// Update, Delete and Archive take the same single-record route as Create. Each goes to
			// its own handler list in the view, so subscribing to one never delivers another.
			itemList.RaiseRecordUpdated(item);
		}

		protected virtual void OnRecordDeleted(ModelElement item)
		{
			itemList.RaiseRecordDeleted(item);
		}

		protected virtual void OnRecordArchived(ModelElement item)
		{
			itemList.RaiseRecordArchived(item);
		}

		/// <summary>
		/// Notifications for several records pass the collection through unchanged. Wrapping it in
		/// event arguments happens inside the view.
		/// </summary>
		protected virtual void OnRecordMoved(ICollection items)
		{
			this.itemList.RaiseRecordMoved(items);
		}

		protected virtual void OnRecordCopied(ICollection items)
		{
			// Copied uses the same multi-record handler type as Moved, so one RecordMovedHandler
			// method can be subscribed to both lists.
			this.itemList.RaiseRecordCopied(items);
		}

		protected virtual void OnRecordLocked(ICollection items)
		{
			// Locked and Unlocked are two separate multi-record events. The view keeps no lock
			// state between them and raises whichever one it is asked to raise.
			this.itemList.RaiseRecordLocked(items);
		}

		protected virtual void OnRecordUnlocked(ICollection items)
		{
			this.itemList.RaiseRecordUnlocked(items);
		}

		/// <summary>
		/// Synced, Exported, Imported and Validated form the second group of single-record events.
		/// They use the same RecordCreatedHandler type as Created.
		/// </summary>
		protected virtual void OnRecordSynced(ModelElement item)
		{
			itemList.RaiseRecordSynced(item);
		}

		protected virtual void OnRecordExported(ModelElement item)
		{
			itemList.RaiseRecordExported(item);
		}

		protected virtual void OnRecordImported(ModelElement item)
		{
			itemList.RaiseRecordImported(item);
		}

		protected virtual void OnRecordValidated(ModelElement item)
		{
			itemList.RaiseRecordValidated(item);
		}

		/// <summary>
		/// Pinned, Unpinned, Tagged and Untagged form the second group of multi-record events, each
		/// taking an ICollection.
		/// </summary>
		protected virtual void OnRecordPinned(ICollection items)
		{
			this.itemList.RaiseRecordPinned(items);
		}

		protected virtual void OnRecordUnpinned(ICollection items)
		{
			this.itemList.RaiseRecordUnpinned(items);
		}

		protected virtual void OnRecordTagged(ICollection items)
		{
			this.itemList.RaiseRecordTagged(items);
		}

		protected virtual void OnRecordUntagged(ICollection items)
		{
			this.itemList.RaiseRecordUntagged(items);
		}

		/// <summary>
		/// Renamed, Relinked, Shared and Hidden form the third single-record group and are routed
		/// the same way as Created.
		/// </summary>
		protected virtual void OnRecordRenamed(ModelElement item)
		{
			itemList.RaiseRecordRenamed(item);
		}

		protected virtual void OnRecordRelinked(ModelElement item)
		{
			itemList.RaiseRecordRelinked(item);
		}

		protected virtual void OnRecordShared(ModelElement item)
		{
			itemList.RaiseRecordShared(item);
		}

		protected virtual void OnRecordHidden(ModelElement item)
		{
			itemList.RaiseRecordHidden(item);
		}

		/// <summary>
		/// Flagged, Unflagged, Starred and Marked form the last multi-record group.
		/// </summary>
		protected virtual void OnRecordFlagged(ICollection items)
		{
			this.itemList.RaiseRecordFlagged(items);
		}

		protected virtual void OnRecordUnflagged(ICollection items)
		{
			this.itemList.RaiseRecordUnflagged(items);
		}

		protected virtual void OnRecordStarred(ICollection items)
		{
			this.itemList.RaiseRecordStarred(items);
		}

		protected virtual void OnRecordMarked(ICollection items)
		{
			this.itemList.RaiseRecordMarked(items);
		}

		/// <summary>
		/// Noted through Retried are the final single-record group, five events long.
		/// </summary>
		protected virtual void OnRecordNoted(ModelElement item)
		{
			itemList.RaiseRecordNoted(item);
		}

		protected virtual void OnRecordCommented(ModelElement item)
		{
			itemList.RaiseRecordCommented(item);
		}

		protected virtual void OnRecordAssigned(ModelElement item)
		{
			itemList.RaiseRecordAssigned(item);
		}

		protected virtual void OnRecordQueued(ModelElement item)
		{
			itemList.RaiseRecordQueued(item);
		}

		protected virtual void OnRecordRetried(ModelElement item)
		{
			// Each record event appears in seven places: the view's field, Add, Remove, hook and
			// Raise method, plus this hook and the adapter's Raise method. Adding an event means
			// keeping all seven in step.
			itemList.RaiseRecordRetried(item);
		}

		/// <summary>
		/// Folder notifications are routed to folderList, so their subscribers see the folder view
		/// as the sender, not this adapter.
		/// </summary>
		protected virtual void OnItemAdding(TreeNode item)
		{
			// Nothing here pairs a before-event with its after-event. Adding is not required to
			// come before Added; that order is left to whoever calls the Raise methods.
			folderList.RaiseItemAdding(item);
		}

		protected virtual void OnItemAdded(TreeNode item)
		{
			folderList.RaiseItemAdded(item);
		}

		protected virtual void OnItemRemoving(TreeNode item)
		{
			folderList.RaiseItemRemoving(item);
		}

		protected virtual void OnItemRemoved(TreeNode item)
		{
			folderList.RaiseItemRemoved(item);
		}

		/// <summary>
		/// Multi-node notifications pass the collection straight through. The view wraps it with
		/// NodesEventArgs.CreateWrapped only if a handler is subscribed.
		/// </summary>
		protected virtual void OnItemsAdding(ICollection items)
		{
			this.folderList.RaiseItemsAdding(items);
		}

		protected virtual void OnItemsAdded(ICollection items)
		{
			this.folderList.RaiseItemsAdded(items);
		}

		protected virtual void OnItemsRemoving(ICollection items)
		{
			this.folderList.RaiseItemsRemoving(items);
		}

		protected virtual void OnItemsRemoved(ICollection items)
		{
			this.folderList.RaiseItemsRemoved(items);
		}

		/// <summary>
		/// Changing and Changed are independent raises, and a handler on one is not called for the
		/// other.
		/// </summary>
		protected virtual void OnItemChanging(TreeNode item)
		{
			folderList.RaiseItemChanging(item);
		}

		protected virtual void OnItemChanged(TreeNode item)
		{
			folderList.RaiseItemChanged(item);
		}

		protected virtual void OnItemMoving(TreeNode item)
		{
			folderList.RaiseItemMoving(item);
		}

		protected virtual void OnItemMoved(TreeNode item)
		{
			folderList.RaiseItemMoved(item);
		}

		/// <summary>
		/// Setting and Set for several nodes use RecordHandler, the same multi-node handler type as
		/// the add and remove events.
		/// </summary>
		protected virtual void OnItemsSetting(ICollection items)
		{
			this.folderList.RaiseItemsSetting(items);
		}

		protected virtual void OnItemsSet(ICollection items)
		{
			this.folderList.RaiseItemsSet(items);
		}

		protected virtual void OnItemsReplacing(ICollection items)
		{
			this.folderList.RaiseItemsReplacing(items);
		}

		protected virtual void OnItemsReplaced(ICollection items)
		{
			this.folderList.RaiseItemsReplaced(items);
		}

		/// <summary>
		/// Swapping goes to the folder view like the other single-node events and carries one
		/// TreeNode.
		/// </summary>
		protected virtual void OnItemSwapping(TreeNode item)
		{
			folderList.RaiseItemSwapping(item);
		}

		protected virtual void OnItemSet(TreeNode item)
		{
			folderList.RaiseItemSet(item);
		}

		protected virtual void OnItemReplacing(TreeNode item)
		{
			folderList.RaiseItemReplacing(item);
		}

		protected virtual void OnItemReplaced(TreeNode item)
		{
			folderList.RaiseItemReplaced(item);
		}

		protected virtual void OnItemsChanging(ICollection items)
		{
			this.folderList.RaiseItemsChanging(items);
		}

		/// <summary>
		/// This overload shares its name with the parameterless OnItemsChanged that fires the
		/// adapter's itemsChanged list. The compiler picks this one only when a collection is
		/// passed, so an override must match the parameter list of the hook it means to replace.
		/// </summary>
		protected virtual void OnItemsChanged(ICollection items)
		{
			this.folderList.RaiseItemsChanged(items);
		}

		protected virtual void OnItemsMoving(ICollection items)
		{
			this.folderList.RaiseItemsMoving(items);
		}

		protected virtual void OnItemsMoved(ICollection items)
		{
			this.folderList.RaiseItemsMoved(items);
		}

		/// <summary>
		/// Flushing, Flushed, Clearing, Cleared and Setting are the last single-node group, each
		/// carrying one TreeNode to the folder view.
		/// </summary>
		protected virtual void OnItemFlushing(TreeNode item)
		{
			folderList.RaiseItemFlushing(item);
		}

		protected virtual void OnItemFlushed(TreeNode item)
		{
			folderList.RaiseItemFlushed(item);
		}

		protected virtual void OnItemClearing(TreeNode item)
		{
			folderList.RaiseItemClearing(item);
		}

		protected virtual void OnItemCleared(TreeNode item)
		{
			folderList.RaiseItemCleared(item);
		}

		protected virtual void OnItemSetting(TreeNode item)
		{
			// This is the last folder hook. The multi-node counterpart of Setting is
			// OnItemsSetting, which goes to a different list in the view.
			folderList.RaiseItemSetting(item);
		}

		/// <summary>
		/// Pair notifications are routed to componentList, so their subscribers see the component
		/// view as the sender.
		/// </summary>
		protected virtual void OnPairClearing(TreeItem item)
		{
			this.componentList.RaisePairClearing(item);
		}

		protected virtual void OnPairAdding(TreeItem item)
		{
			// Pair hooks carry TreeItem values rather than TreeNode values, so the compiler keeps
			// them apart from the folder hooks.
			this.componentList.RaisePairAdding(item);
		}

		protected virtual void OnPairAdded(TreeItem item)
		{
			this.componentList.RaisePairAdded(item);
		}

		protected virtual void OnPairRemoving(TreeItem item)
		{
			this.componentList.RaisePairRemoving(item);
		}

		protected virtual void OnPairRemoved(TreeItem item)
		{
			this.componentList.RaisePairRemoved(item);
		}

		/// <summary>
		/// Notifications for several pairs use the same forwarding. The pair view wraps them with
		/// PairListEventArgsFactory.
		/// </summary>
		protected virtual void OnPairsAdding(ICollection items)
		{
			this.componentList.RaisePairsAdding(items);
		}

		protected virtual void OnPairsAdded(ICollection items)
		{
			this.componentList.RaisePairsAdded(items);
		}

		protected virtual void OnPairsRemoving(ICollection items)
		{
			this.componentList.RaisePairsRemoving(items);
		}

		protected virtual void OnPairsRemoved(ICollection items)
		{
			this.componentList.RaisePairsRemoved(items);
		}

		protected virtual void OnPairChanging(TreeItem item)
		{
			this.componentList.RaisePairChanging(item);
		}

		protected virtual void OnPairChanged(TreeItem item)
		{
			this.componentList.RaisePairChanged(item);
		}

		protected virtual void OnPairMoving(TreeItem item)
		{
			this.componentList.RaisePairMoving(item);
		}

		protected virtual void OnPairMoved(TreeItem item)
		{
			this.componentList.RaisePairMoved(item);
		}

		protected virtual void OnPairsChanging(ICollection items)
		{
			this.componentList.RaisePairsChanging(items);
		}

		protected virtual void OnPairsChanged(ICollection items)
		{
			this.componentList.RaisePairsChanged(items);
		}

		protected virtual void OnPairsMoving(ICollection items)
		{
			this.componentList.RaisePairsMoving(items);
		}

		protected virtual void OnPairsMoved(ICollection items)
		{
			this.componentList.RaisePairsMoved(items);
		}

		protected virtual void OnPairSetting(TreeItem item)
		{
			this.componentList.RaisePairSetting(item);
		}

		protected virtual void OnPairSet(TreeItem item)
		{
			// Single-pair Set and several-pair Set go to different view lists, typed
			// SelectionChangedHandler and DragHandler respectively.
			this.componentList.RaisePairSet(item);
		}

		protected virtual void OnPairReplacing(TreeItem item)
		{
			this.componentList.RaisePairReplacing(item);
		}

		protected virtual void OnPairReplaced(TreeItem item)
		{
			this.componentList.RaisePairReplaced(item);
		}

		protected virtual void OnPairsSetting(ICollection items)
		{
			this.componentList.RaisePairsSetting(items);
		}

		protected virtual void OnPairsSet(ICollection items)
		{
			this.componentList.RaisePairsSet(items);
		}

		protected virtual void OnPairsReplacing(ICollection items)
		{
			this.componentList.RaisePairsReplacing(items);
		}

		protected virtual void OnPairsReplaced(ICollection items)
		{
			// Replacing and Replaced for several pairs close the pair hooks. Each hook here maps
			// one to one onto a Raise method in the pair view.
			this.componentList.RaisePairsReplaced(items);
		}

		/// <summary>
		/// Sets the field directly, with no guard check and no notification. It is internal so that
		/// the change tracker can switch the source during ChangeSelection.
		/// </summary>
		internal void AssignSelection(CacheBase value)
		{
			// After this write, the five state queries read the new value on their next call. The
			// three views are unaffected because they go through Source().
			this.selection = value;
		}

		/// <summary>
		/// The internal Notify and Raise methods are the entry points for other code in this
		/// assembly. Each one forwards to the matching protected virtual hook, so an override in a
		/// subclass also sees changes raised from outside.
		/// </summary>
		internal void NotifyItemsChanged()
		{
			// Calls the parameterless OnItemsChanged, not the collection overload used by
			// RaiseItemsChanged. It therefore reaches the adapter's itemsChanged handlers and
			// never the folder view's handlers.
			this.OnItemsChanged();
		}

		internal void NotifyFoldersChanged()
		{
			// Reaches foldersChanged only. To notify subscribers of the folder view, callers use
			// the RaiseItem and RaiseItems methods instead.
			this.OnFoldersChanged();
		}

		internal void NotifyComponentsChanged()
		{
			// Reaches componentsChanged only. Subscribers of the pair view are notified through
			// the RaisePair and RaisePairs methods.
			this.OnComponentsChanged();
		}

		internal void NotifySelectionChanged()
		{
			// This is the only internal way to fire selectionChanged. It is independent of
			// ChangeSelection and can be called whether or not the selection changed.
			this.OnSelectionChanged();
		}

		internal void NotifyStatusChanged()
		{
			// Takes no arguments, so listeners must query the adapter to learn the new status.
			this.OnStatusChanged();
		}

		internal void NotifyRefreshed()
		{
			this.OnRefreshed();
		}

		/// <summary>
		/// Each Raise method forwards to its virtual hook so that a subclass can intercept the
		/// event before it reaches the view.
		/// </summary>
		internal void RaiseRecordCreated(ModelElement item)
		{
			// These methods are internal and not virtual. Subclasses change behaviour through the
			// protected On hooks, which these methods always call.
			this.OnRecordCreated(item);
		}

		internal void RaiseRecordUpdated(ModelElement item)
		{
			this.OnRecordUpdated(item);
		}

		internal void RaiseRecordDeleted(ModelElement item)
		{
			// One notification takes this path: RaiseRecordDeleted(e) calls OnRecordDeleted(e)
			// here, which calls itemList.RaiseRecordDeleted(e). The view's OnRecordDeleted(e) then
			// builds ItemEventArgs3 from e and invokes recordDeleted with the view as sender.
			this.OnRecordDeleted(item);
		}

		internal void RaiseRecordArchived(ModelElement item)
		{
			this.OnRecordArchived(item);
		}

		internal void RaiseRecordMoved(ICollection items)
		{
			this.OnRecordMoved(items);
		}

		internal void RaiseRecordCopied(ICollection items)
		{
			this.OnRecordCopied(items);
		}

		internal void RaiseRecordLocked(ICollection items)
		{
			this.OnRecordLocked(items);
		}

		internal void RaiseRecordUnlocked(ICollection items)
		{
			this.OnRecordUnlocked(items);
		}

		internal void RaiseRecordSynced(ModelElement item)
		{
			// Single-record Raise methods take a ModelElement. The multi-record ones take an
			// ICollection with no element type, so nothing here checks what the collection holds.
			this.OnRecordSynced(item);
		}

		internal void RaiseRecordExported(ModelElement item)
		{
			this.OnRecordExported(item);
		}

		internal void RaiseRecordImported(ModelElement item)
		{
			this.OnRecordImported(item);
		}

		internal void RaiseRecordValidated(ModelElement item)
		{
			this.OnRecordValidated(item);
		}

		internal void RaiseRecordPinned(ICollection items)
		{
			this.OnRecordPinned(items);
		}

		internal void RaiseRecordUnpinned(ICollection items)
		{
			this.OnRecordUnpinned(items);
		}

		internal void RaiseRecordTagged(ICollection items)
		{
			this.OnRecordTagged(items);
		}

		internal void RaiseRecordUntagged(ICollection items)
		{
			this.OnRecordUntagged(items);
		}

		internal void RaiseRecordRenamed(ModelElement item)
		{
			this.OnRecordRenamed(item);
		}

		internal void RaiseRecordRelinked(ModelElement item)
		{
			this.OnRecordRelinked(item);
		}

		internal void RaiseRecordShared(ModelElement item)
		{
			this.OnRecordShared(item);
		}

		internal void RaiseRecordHidden(ModelElement item)
		{
			this.OnRecordHidden(item);
		}

		internal void RaiseRecordFlagged(ICollection items)
		{
			this.OnRecordFlagged(items);
		}

		internal void RaiseRecordUnflagged(ICollection items)
		{
			this.OnRecordUnflagged(items);
		}

		internal void RaiseRecordStarred(ICollection items)
		{
			this.OnRecordStarred(items);
		}

		internal void RaiseRecordMarked(ICollection items)
		{
			this.OnRecordMarked(items);
		}

		internal void RaiseRecordNoted(ModelElement item)
		{
			this.OnRecordNoted(item);
		}

		internal void RaiseRecordCommented(ModelElement item)
		{
			this.OnRecordCommented(item);
		}

		internal void RaiseRecordAssigned(ModelElement item)
		{
			this.OnRecordAssigned(item);
		}

		internal void RaiseRecordQueued(ModelElement item)
		{
			this.OnRecordQueued(item);
		}

		internal void RaiseRecordRetried(ModelElement item)
		{
			// This is the last record entry point. From here on, the Raise methods serve the
			// folder view.
			this.OnRecordRetried(item);
		}

		internal void RaiseItemAdding(TreeNode item)
		{
			// Folder entry points take a TreeNode or an ICollection and end on folderList, whose
			// handlers see the folder view as sender.
			this.OnItemAdding(item);
		}

		internal void RaiseItemAdded(TreeNode item)
		{
			this.OnItemAdded(item);
		}

		internal void RaiseItemRemoving(TreeNode item)
		{
			this.OnItemRemoving(item);
		}

		internal void RaiseItemRemoved(TreeNode item)
		{
			this.OnItemRemoved(item);
		}

		internal void RaiseItemsAdding(ICollection items)
		{
			this.OnItemsAdding(items);
		}

		internal void RaiseItemsAdded(ICollection items)
		{
			this.OnItemsAdded(items);
		}

		internal void RaiseItemsRemoving(ICollection items)
		{
			this.OnItemsRemoving(items);
		}

		internal void RaiseItemsRemoved(ICollection items)
		{
			this.OnItemsRemoved(items);
		}

		internal void RaiseItemChanging(TreeNode item)
		{
			this.OnItemChanging(item);
		}

		internal void RaiseItemChanged(TreeNode item)
		{
			this.OnItemChanged(item);
		}

		internal void RaiseItemMoving(TreeNode item)
		{
			this.OnItemMoving(item);
		}

		internal void RaiseItemMoved(TreeNode item)
		{
			this.OnItemMoved(item);
		}

		internal void RaiseItemsSetting(ICollection items)
		{
			this.OnItemsSetting(items);
		}

		internal void RaiseItemsSet(ICollection items)
		{
			this.OnItemsSet(items);
		}

		internal void RaiseItemsReplacing(ICollection items)
		{
			this.OnItemsReplacing(items);
		}

		internal void RaiseItemsReplaced(ICollection items)
		{
			this.OnItemsReplaced(items);
		}

		internal void RaiseItemSwapping(TreeNode item)
		{
			this.OnItemSwapping(item);
		}

		internal void RaiseItemSet(TreeNode item)
		{
			this.OnItemSet(item);
		}

		internal void RaiseItemReplacing(TreeNode item)
		{
			this.OnItemReplacing(item);
		}

		internal void RaiseItemReplaced(TreeNode item)
		{
			this.OnItemReplaced(item);
		}

		internal void RaiseItemsChanging(ICollection items)
		{
			this.OnItemsChanging(items);
		}

		internal void RaiseItemsChanged(ICollection items)
		{
			// Calls the collection overload of OnItemsChanged and so reaches the folder view's
			// itemsChanged list. It does not reach the adapter's parameterless itemsChanged event,
			// which NotifyItemsChanged raises.
			this.OnItemsChanged(items);
		}

		internal void RaiseItemsMoving(ICollection items)
		{
			this.OnItemsMoving(items);
		}

		internal void RaiseItemsMoved(ICollection items)
		{
			this.OnItemsMoved(items);
		}

		internal void RaiseItemFlushing(TreeNode item)
		{
			this.OnItemFlushing(item);
		}

		internal void RaiseItemFlushed(TreeNode item)
		{
			this.OnItemFlushed(item);
		}

		internal void RaiseItemClearing(TreeNode item)
		{
			this.OnItemClearing(item);
		}

		internal void RaiseItemCleared(TreeNode item)
		{
			this.OnItemCleared(item);
		}

		internal void RaiseItemSetting(TreeNode item)
		{
			this.OnItemSetting(item);
		}

		/// <summary>
		/// The pair-clearing entry point is declared first here, but it follows the same forwarding
		/// rule as the rest of the list.
		/// </summary>
		internal void RaisePairClearing(TreeItem item)
		{
			this.OnPairClearing(item);
		}

		internal void RaisePairAdding(TreeItem item)
		{
			// Pair entry points take a TreeItem or an ICollection and end on componentList.
			this.OnPairAdding(item);
		}

		internal void RaisePairAdded(TreeItem item)
		{
			this.OnPairAdded(item);
		}

		internal void RaisePairRemoving(TreeItem item)
		{
			this.OnPairRemoving(item);
		}

		internal void RaisePairRemoved(TreeItem item)
		{
			this.OnPairRemoved(item);
		}

		internal void RaisePairsAdding(ICollection items)
		{
			this.OnPairsAdding(items);
		}

		internal void RaisePairsAdded(ICollection items)
		{
			this.OnPairsAdded(items);
		}

		internal void RaisePairsRemoving(ICollection items)
		{
			this.OnPairsRemoving(items);
		}

		internal void RaisePairsRemoved(ICollection items)
		{
			this.OnPairsRemoved(items);
		}

		internal void RaisePairChanging(TreeItem item)
		{
			this.OnPairChanging(item);
		}

		internal void RaisePairChanged(TreeItem item)
		{
			this.OnPairChanged(item);
		}

		internal void RaisePairMoving(TreeItem item)
		{
			this.OnPairMoving(item);
		}

		internal void RaisePairMoved(TreeItem item)
		{
			this.OnPairMoved(item);
		}

		internal void RaisePairsChanging(ICollection items)
		{
			this.OnPairsChanging(items);
		}

		internal void RaisePairsChanged(ICollection items)
		{
			this.OnPairsChanged(items);
		}

		internal void RaisePairsMoving(ICollection items)
		{
			this.OnPairsMoving(items);
		}

		internal void RaisePairsMoved(ICollection items)
		{
			this.OnPairsMoved(items);
		}

		internal void RaisePairSetting(TreeItem item)
		{
			this.OnPairSetting(item);
		}

		internal void RaisePairSet(TreeItem item)
		{
			this.OnPairSet(item);
		}

		internal void RaisePairReplacing(TreeItem item)
		{
			this.OnPairReplacing(item);
		}

		internal void RaisePairReplaced(TreeItem item)
		{
			this.OnPairReplaced(item);
		}

		internal void RaisePairsSetting(ICollection items)
		{
			this.OnPairsSetting(items);
		}

		internal void RaisePairsSet(ICollection items)
		{
			this.OnPairsSet(items);
		}

		internal void RaisePairsReplacing(ICollection items)
		{
			this.OnPairsReplacing(items);
		}

		internal void RaisePairsReplaced(ICollection items)
		{
			// This is the last pair entry point. Like the others, it adds no checks of its own
			// before calling the hook.
			this.OnPairsReplaced(items);
		}

		// производная коллекция записей
		private class ItemListAdapter : IRecordStore, ICollection, IEnumerable
		{
			// исходный контейнер
			private ModelAdapter owner;

			/// <summary>
			/// Single-record lists use RecordCreatedHandler and multi-record lists use
			/// RecordMovedHandler. The fields come in groups of four that alternate between the two
			/// types, and the last group holds five single-record fields.
			/// </summary>
			private RecordCreatedHandler recordCreated;
			private RecordCreatedHandler recordUpdated;
			private RecordCreatedHandler recordDeleted;
			private RecordCreatedHandler recordArchived;

			private RecordMovedHandler recordMoved;
			private RecordMovedHandler recordCopied;
			private RecordMovedHandler recordLocked;
			private RecordMovedHandler recordUnlocked;

			private RecordCreatedHandler recordSynced;
			private RecordCreatedHandler recordExported;
			private RecordCreatedHandler recordImported;
			private RecordCreatedHandler recordValidated;

			private RecordMovedHandler recordPinned;
			private RecordMovedHandler recordUnpinned;
			private RecordMovedHandler recordTagged;
			private RecordMovedHandler recordUntagged;

			private RecordCreatedHandler recordRenamed;
			private RecordCreatedHandler recordRelinked;
			private RecordCreatedHandler recordShared;
			private RecordCreatedHandler recordHidden;

			private RecordMovedHandler recordFlagged;
			private RecordMovedHandler recordUnflagged;
			private RecordMovedHandler recordStarred;
			private RecordMovedHandler recordMarked;

			private RecordCreatedHandler recordNoted;
			private RecordCreatedHandler recordCommented;
			private RecordCreatedHandler recordAssigned;
			private RecordCreatedHandler recordQueued;
			private RecordCreatedHandler recordRetried;

			// конструктор создает производный контейнер
			public ItemListAdapter(ModelAdapter owner)
				: base()
			{
				// The view stores only the adapter and reaches its data through owner.Source() on
				// each member call, so it needs no update when the selection changes.
				this.owner = owner;
			}

			// доступ к элементам
			public WrappedCollection GetRecord(INodeSource key)
			{
				// The cast assumes the source is a CacheBase. Any other TrackedCollectionBase
				// makes this line, and every other member of this view, throw
				// InvalidCastException.
				ModelElement re = owner.Source().GetEntryIndex.GetItem(key);

				// A key with no entry yields null rather than an exception.
				if (re == null)
				{
					// An unknown key gives null rather than an exception, so callers must check
					// the result before using the record.
					return null;
				}
				else
				{
					// A found entry is returned in GetRecord form, the same form CopyTo writes, so
					// lookups and copies agree.
					return re.GetRecord();
				}
			}

			// информация о репликации
			public bool IsSynchronized
			{
				get
				{
					// Always false. Callers must lock SyncRoot themselves to enumerate safely
					// while other threads change the index.
					return false;
				}
			}

			// объект синхронизации
			public Object SyncRoot
			{
				get
				{
					// Lock on the index's own sync object so that callers serialise with the index
					// rather than with this wrapper.
					return this.owner.Source().GetEntryIndex.SyncRoot;
				}
			}

			// количество элементов
			public int Count
			{
				get
				{
					// The count is taken from the live index, so it can differ from what a later
					// CopyTo or enumeration sees if the index changes in between.
					return this.owner.Source().GetEntryIndex.Count;
				}
			}

			// копирование массива
			public void CopyTo(Array array, int index)
			{
				// Writes the record of each entry, not the entry itself, starting at index. With a
				// count of 3 and index 2, slots 2, 3 and 4 are filled. No bounds check is done
				// first, so a short array only fails when SetValue reaches the missing slot, after
				// the earlier slots have been written.
				foreach (ModelElement element in this.owner.Source().GetEntryIndex)
				{
					// SetValue throws InvalidCastException if the array's element type cannot hold
					// what GetRecord returns. The variable index here is the method's own
					// parameter, advanced once per entry.
					array.SetValue(element.GetRecord(), index++);
				}
			}

			// перечислить коллекцию
			public IEnumerator GetEnumerator()
			{
				// Enumerates through a wrapper over the index, so callers can use this view
				// directly in a foreach loop.
				return ItemCollectionView.Wrap(owner.Source().GetEntryIndex).GetEnumerator();
			}

			/// <summary>
			/// Record subscriptions use the same compare-and-swap retry loop as the adapter. Both
			/// add and remove are safe to call from several threads at once.
			/// </summary>
			public void AddRecordCreated(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordCreated;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordCreated, after, before) != before);
			}

			/// <summary>
			/// Unsubscribing here affects only this view's recordCreated list. The adapter's six
			/// events keep their own separate lists.
			/// </summary>
			public void RemoveRecordCreated(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordCreated;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordCreated, after, before) != before);
			}

			/// <summary>
			/// Update subscriptions use the same loop. A handler can be on several of these lists
			/// at once, because each list is independent.
			/// </summary>
			public void AddRecordUpdated(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordUpdated;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordUpdated, after, before) != before);
			}

			public void RemoveRecordUpdated(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordUpdated;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordUpdated, after, before) != before);
			}

			public void AddRecordDeleted(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordDeleted;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordDeleted, after, before) != before);
			}

			public void RemoveRecordDeleted(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordDeleted;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordDeleted, after, before) != before);
			}

			public void AddRecordArchived(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordArchived;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordArchived, after, before) != before);
			}

			public void RemoveRecordArchived(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordArchived;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordArchived, after, before) != before);
			}

			/// <summary>
			/// Multi-record events take RecordMovedHandler, and the compiler rejects a
			/// RecordCreatedHandler here. This keeps single and multi listeners apart.
			/// </summary>
			public void AddRecordMoved(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordMoved;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordMoved, after, before) != before);
			}

			public void RemoveRecordMoved(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordMoved;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordMoved, after, before) != before);
			}

			public void AddRecordCopied(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordCopied;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordCopied, after, before) != before);
			}

			public void RemoveRecordCopied(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordCopied;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordCopied, after, before) != before);
			}

			public void AddRecordLocked(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordLocked;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordLocked, after, before) != before);
			}

			public void RemoveRecordLocked(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordLocked;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordLocked, after, before) != before);
			}

			public void AddRecordUnlocked(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordUnlocked;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordUnlocked, after, before) != before);
			}

			public void RemoveRecordUnlocked(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordUnlocked;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordUnlocked, after, before) != before);
			}

			/// <summary>
			/// Synced begins the second single-record group. Its subscribe and unsubscribe pair
			/// mirrors Created exactly.
			/// </summary>
			public void AddRecordSynced(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordSynced;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordSynced, after, before) != before);
			}

			public void RemoveRecordSynced(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordSynced;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordSynced, after, before) != before);
			}

			public void AddRecordExported(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordExported;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordExported, after, before) != before);
			}

			public void RemoveRecordExported(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordExported;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordExported, after, before) != before);
			}

			public void AddRecordImported(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordImported;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordImported, after, before) != before);
			}

			public void RemoveRecordImported(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordImported;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordImported, after, before) != before);
			}

			public void AddRecordValidated(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordValidated;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordValidated, after, before) != before);
			}

			public void RemoveRecordValidated(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordValidated;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordValidated, after, before) != before);
			}

			/// <summary>
			/// Pinned begins the second multi-record group. Its handlers receive wrapped
			/// collections, not single elements.
			/// </summary>
			public void AddRecordPinned(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordPinned;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordPinned, after, before) != before);
			}

			public void RemoveRecordPinned(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordPinned;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordPinned, after, before) != before);
			}

			public void AddRecordUnpinned(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordUnpinned;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordUnpinned, after, before) != before);
			}

			public void RemoveRecordUnpinned(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordUnpinned;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordUnpinned, after, before) != before);
			}

			public void AddRecordTagged(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordTagged;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordTagged, after, before) != before);
			}

			public void RemoveRecordTagged(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordTagged;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordTagged, after, before) != before);
			}

			public void AddRecordUntagged(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordUntagged;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordUntagged, after, before) != before);
			}

			public void RemoveRecordUntagged(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordUntagged;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordUntagged, after, before) != before);
			}

			public void AddRecordRenamed(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordRenamed;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordRenamed, after, before) != before);
			}

			public void RemoveRecordRenamed(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordRenamed;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordRenamed, after, before) != before);
			}

			public void AddRecordRelinked(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordRelinked;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordRelinked, after, before) != before);
			}

			public void RemoveRecordRelinked(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordRelinked;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordRelinked, after, before) != before);
			}

			/// <summary>
			/// This method is named AddRecordSharedd. Subscribers to recordShared must call this
			/// exact name.
			/// </summary>
			public void AddRecordSharedd(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordShared;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordShared, after, before) != before);
			}

			/// <summary>
			/// This unsubscribe works on recordShared, the same field that OnRecordShared fires.
			/// </summary>
			public void RemoveRecordShared(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordShared;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordShared, after, before) != before);
			}

			public void AddRecordHidden(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordHidden;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordHidden, after, before) != before);
			}

			public void RemoveRecordHidden(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordHidden;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordHidden, after, before) != before);
			}

			public void AddRecordFlagged(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordFlagged;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordFlagged, after, before) != before);
			}

			public void RemoveRecordFlagged(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordFlagged;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordFlagged, after, before) != before);
			}

			public void AddRecordUnflagged(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordUnflagged;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordUnflagged, after, before) != before);
			}

			public void RemoveRecordUnflagged(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordUnflagged;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordUnflagged, after, before) != before);
			}

			public void AddRecordStarred(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordStarred;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordStarred, after, before) != before);
			}

			public void RemoveRecordStarred(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordStarred;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordStarred, after, before) != before);
			}

			public void AddRecordMarked(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordMarked;
					after = (RecordMovedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordMarked, after, before) != before);
			}

			public void RemoveRecordMarked(RecordMovedHandler value)
			{
				RecordMovedHandler before, after;
				do
				{
					before = this.recordMarked;
					after = (RecordMovedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordMarked, after, before) != before);
			}

			public void AddRecordNoted(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordNoted;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordNoted, after, before) != before);
			}

			public void RemoveRecordNoted(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordNoted;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordNoted, after, before) != before);
			}

			public void AddRecordCommented(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordCommented;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordCommented, after, before) != before);
			}

			public void RemoveRecordCommented(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordCommented;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordCommented, after, before) != before);
			}

			public void AddRecordAssigned(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordAssigned;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordAssigned, after, before) != before);
			}

			public void RemoveRecordAssigned(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordAssigned;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordAssigned, after, before) != before);
			}

			public void AddRecordQueued(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordQueued;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordQueued, after, before) != before);
			}

			public void RemoveRecordQueued(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordQueued;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordQueued, after, before) != before);
			}

			public void AddRecordRetried(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordRetried;
					after = (RecordCreatedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordRetried, after, before) != before);
			}

			/// <summary>
			/// This is the last record unsubscribe. The hooks that follow build the arguments and
			/// fire these lists.
			/// </summary>
			public void RemoveRecordRetried(RecordCreatedHandler value)
			{
				RecordCreatedHandler before, after;
				do
				{
					before = this.recordRetried;
					after = (RecordCreatedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.recordRetried, after, before) != before);
			}

			/// <summary>
			/// Each call builds new event arguments from the element, and it does so only when at
			/// least one handler is subscribed.
			/// </summary>
			protected virtual void OnRecordCreated(ModelElement item)
			{
				if (recordCreated != null)
				{
					// FromNode runs once per raise, and the one argument object goes to every
					// handler in the list. If its members can be changed, a change made by one
					// handler is seen by the handlers after it.
					recordCreated(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordUpdated(ModelElement item)
			{
				if (recordUpdated != null)
				{
					recordUpdated(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordDeleted(ModelElement item)
			{
				if (recordDeleted != null)
				{
					recordDeleted(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordArchived(ModelElement item)
			{
				if (recordArchived != null)
				{
					recordArchived(this, ItemEventArgs3.FromNode(item));
				}
			}

			/// <summary>
			/// Events for several records wrap the passed collection. The caller's collection is
			/// handed to the factory as it is.
			/// </summary>
			protected virtual void OnRecordMoved(ICollection items)
			{
				if (recordMoved != null)
				{
					// The collection passed to RaiseRecordMoved reaches FromWrappedCollection with
					// no null or empty check in this class.
					recordMoved(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordCopied(ICollection items)
			{
				if (recordCopied != null)
				{
					recordCopied(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordLocked(ICollection items)
			{
				if (recordLocked != null)
				{
					recordLocked(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordUnlocked(ICollection items)
			{
				if (recordUnlocked != null)
				{
					recordUnlocked(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordSynced(ModelElement item)
			{
				if (recordSynced != null)
				{
					// As with every single-record hook, the arguments are not built at all when
					// nothing is subscribed, so the factory cost is paid only when listeners are
					// present.
					recordSynced(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordExported(ModelElement item)
			{
				if (recordExported != null)
				{
					recordExported(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordImported(ModelElement item)
			{
				if (recordImported != null)
				{
					recordImported(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordValidated(ModelElement item)
			{
				if (recordValidated != null)
				{
					recordValidated(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordPinned(ICollection items)
			{
				if (recordPinned != null)
				{
					recordPinned(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordUnpinned(ICollection items)
			{
				if (recordUnpinned != null)
				{
					recordUnpinned(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordTagged(ICollection items)
			{
				if (recordTagged != null)
				{
					recordTagged(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordUntagged(ICollection items)
			{
				if (recordUntagged != null)
				{
					recordUntagged(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordRenamed(ModelElement item)
			{
				if (recordRenamed != null)
				{
					recordRenamed(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordRelinked(ModelElement item)
			{
				if (recordRelinked != null)
				{
					recordRelinked(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordShared(ModelElement item)
			{
				if (recordShared != null)
				{
					recordShared(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordHidden(ModelElement item)
			{
				if (recordHidden != null)
				{
					recordHidden(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordFlagged(ICollection items)
			{
				if (recordFlagged != null)
				{
					recordFlagged(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordUnflagged(ICollection items)
			{
				if (recordUnflagged != null)
				{
					recordUnflagged(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordStarred(ICollection items)
			{
				if (recordStarred != null)
				{
					recordStarred(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordMarked(ICollection items)
			{
				if (recordMarked != null)
				{
					recordMarked(this, WrappedCollectionEventArgs.FromWrappedCollection(items));
				}
			}

			protected virtual void OnRecordNoted(ModelElement item)
			{
				if (recordNoted != null)
				{
					recordNoted(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordCommented(ModelElement item)
			{
				if (recordCommented != null)
				{
					recordCommented(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordAssigned(ModelElement item)
			{
				if (recordAssigned != null)
				{
					recordAssigned(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordQueued(ModelElement item)
			{
				if (recordQueued != null)
				{
					recordQueued(this, ItemEventArgs3.FromNode(item));
				}
			}

			protected virtual void OnRecordRetried(ModelElement item)
			{
				if (recordRetried != null)
				{
					// This is the last record hook. The sender is always this view, never the
					// adapter.
					recordRetried(this, ItemEventArgs3.FromNode(item));
				}
			}

			/// <summary>
			/// Internal entry point used by the owning adapter. It forwards to the virtual hook, so
			/// a subclass of this view could intercept the event.
			/// </summary>
			internal void RaiseRecordCreated(ModelElement item)
			{
				this.OnRecordCreated(item);
			}

			internal void RaiseRecordUpdated(ModelElement item)
			{
				this.OnRecordUpdated(item);
			}

			internal void RaiseRecordDeleted(ModelElement item)
			{
				this.OnRecordDeleted(item);
			}

			internal void RaiseRecordArchived(ModelElement item)
			{
				this.OnRecordArchived(item);
			}

			internal void RaiseRecordMoved(ICollection items)
			{
				// Multi-record Raise methods pass the ICollection to the hook untouched.
				this.OnRecordMoved(items);
			}

			internal void RaiseRecordCopied(ICollection items)
			{
				this.OnRecordCopied(items);
			}

			internal void RaiseRecordLocked(ICollection items)
			{
				this.OnRecordLocked(items);
			}

			internal void RaiseRecordUnlocked(ICollection items)
			{
				this.OnRecordUnlocked(items);
			}

			internal void RaiseRecordSynced(ModelElement item)
			{
				this.OnRecordSynced(item);
			}

			internal void RaiseRecordExported(ModelElement item)
			{
				this.OnRecordExported(item);
			}

			internal void RaiseRecordImported(ModelElement item)
			{
				this.OnRecordImported(item);
			}

			internal void RaiseRecordValidated(ModelElement item)
			{
				this.OnRecordValidated(item);
			}

			internal void RaiseRecordPinned(ICollection items)
			{
				this.OnRecordPinned(items);
			}

			internal void RaiseRecordUnpinned(ICollection items)
			{
				this.OnRecordUnpinned(items);
			}

			internal void RaiseRecordTagged(ICollection items)
			{
				this.OnRecordTagged(items);
			}

			internal void RaiseRecordUntagged(ICollection items)
			{
				this.OnRecordUntagged(items);
			}

			internal void RaiseRecordRenamed(ModelElement item)
			{
				this.OnRecordRenamed(item);
			}

			internal void RaiseRecordRelinked(ModelElement item)
			{
				this.OnRecordRelinked(item);
			}

			internal void RaiseRecordShared(ModelElement item)
			{
				this.OnRecordShared(item);
			}

			internal void RaiseRecordHidden(ModelElement item)
			{
				this.OnRecordHidden(item);
			}

			internal void RaiseRecordFlagged(ICollection items)
			{
				this.OnRecordFlagged(items);
			}

			internal void RaiseRecordUnflagged(ICollection items)
			{
				this.OnRecordUnflagged(items);
			}

			internal void RaiseRecordStarred(ICollection items)
			{
				this.OnRecordStarred(items);
			}

			internal void RaiseRecordMarked(ICollection items)
			{
				this.OnRecordMarked(items);
			}

			internal void RaiseRecordNoted(ModelElement item)
			{
				this.OnRecordNoted(item);
			}

			internal void RaiseRecordCommented(ModelElement item)
			{
				this.OnRecordCommented(item);
			}

			internal void RaiseRecordAssigned(ModelElement item)
			{
				this.OnRecordAssigned(item);
			}

			internal void RaiseRecordQueued(ModelElement item)
			{
				this.OnRecordQueued(item);
			}

			internal void RaiseRecordRetried(ModelElement item)
			{
				// This is the final record entry point of the view. Because the class is private
				// to the adapter, only the adapter's OnRecordRetried calls it.
				this.OnRecordRetried(item);
			}
		}

		// производная коллекция элементов
		private class FolderListAdapter : IEventCollection, ICollection, IEnumerable
		{
			// исходный контейнер
			private ModelAdapter owner;

			/// <summary>
			/// Single-node lists use ItemChangedHandler and multi-node lists use RecordHandler.
			/// They come in alternating groups of four, with a final group of five single-node
			/// fields.
			/// </summary>
			private App.TreeNodes.ItemChangedHandler itemAdding;
			private App.TreeNodes.ItemChangedHandler itemAdded;
			private App.TreeNodes.ItemChangedHandler itemRemoving;
			private App.TreeNodes.ItemChangedHandler itemRemoved;

			private RecordHandler itemsAdding;
			private RecordHandler itemsAdded;
			private RecordHandler itemsRemoving;
			private RecordHandler itemsRemoved;

			private App.TreeNodes.ItemChangedHandler itemChanging;
			private App.TreeNodes.ItemChangedHandler itemChanged;
			private App.TreeNodes.ItemChangedHandler itemMoving;
			private App.TreeNodes.ItemChangedHandler itemMoved;

			private RecordHandler itemsSetting;
			private RecordHandler itemsSet;
			private RecordHandler itemsReplacing;
			private RecordHandler itemsReplaced;

			private App.TreeNodes.ItemChangedHandler itemSwapping;
			private App.TreeNodes.ItemChangedHandler itemSet;
			private App.TreeNodes.ItemChangedHandler itemReplacing;
			private App.TreeNodes.ItemChangedHandler itemReplaced;

			private RecordHandler itemsChanging;
			private RecordHandler itemsChanged;
			private RecordHandler itemsMoving;
			private RecordHandler itemsMoved;

			private App.TreeNodes.ItemChangedHandler itemFlushing;
			private App.TreeNodes.ItemChangedHandler itemFlushed;
			private App.TreeNodes.ItemChangedHandler itemClearing;
			private App.TreeNodes.ItemChangedHandler itemCleared;
			private App.TreeNodes.ItemChangedHandler itemSetting;

			// конструктор создает производный контейнер
			public FolderListAdapter(ModelAdapter owner)
				: base()
			{
				// Like the records view, this view keeps only the adapter and reads the item list
				// through owner.Source() on every call.
				this.owner = owner;
			}

			// доступ к элементам
			public ItemNode FindItem(IStorageProvider key)
			{
				// Returns null when the key is not found. Otherwise it returns the node's own
				// ItemNode rather than the TreeNode.
				TreeNode re = owner.Source().GetItemList.GetItemByKey(key);

				if (re == null)
				{
					// An unknown key yields null, and no exception is thrown.
					return null;
				}
				else
				{
					// FindItem and CopyTo both convert with CreateStyle, so a looked-up node and a
					// copied node come out in the same form.
					return re.CreateStyle();
				}
			}

			// информация о репликации
			public bool IsSynchronized
			{
				get
				{
					// Always false. Callers must lock SyncRoot themselves for thread-safe access.
					return false;
				}
			}

			// объект синхронизации
			public Object SyncRoot
			{
				get
				{
					// Locks on the item list's sync object, the same one used by the underlying
					// list.
					return this.owner.Source().GetItemList.SyncRoot;
				}
			}

			// количество элементов
			public int Count
			{
				get
				{
					// Counts the same item list that CopyTo and enumeration walk, so Count matches
					// a full copy when the list does not change in between.
					return this.owner.Source().GetItemList.Count;
				}
			}

			// копирование массива
			public void CopyTo(Array array, int index)
			{
				// Writes each node's ItemNode starting at index. The array must hold Count slots
				// from index onward, or SetValue throws partway through, after the earlier slots
				// have been written.
				foreach (TreeNode node in this.owner.Source().GetItemList)
				{
					array.SetValue(node.CreateStyle(), index++);
				}
			}

			// перечислить коллекцию
			public IEnumerator GetEnumerator()
			{
				// Enumerates through a wrapper view over the live item list.
				return NodeCollectionView.Wrap(owner.Source().GetItemList).GetEnumerator();
			}

			/// <summary>
			/// Folder subscriptions use the lock-free compare-and-swap loop. A lost race is
			/// retried, never dropped.
			/// </summary>
			public void AddItemAdding(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					// Each folder subscribe reads its field once per pass. The pattern is the same
					// for the single-node and multi-node lists; only the delegate type differs.
					before = this.itemAdding;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemAdding, after, before) != before);
			}

			public void RemoveItemAdding(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemAdding;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemAdding, after, before) != before);
			}

			public void AddItemAdded(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemAdded;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemAdded, after, before) != before);
			}

			public void RemoveItemAdded(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemAdded;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemAdded, after, before) != before);
			}

			public void AddItemRemoving(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemRemoving;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemRemoving, after, before) != before);
			}

			public void RemoveItemRemoving(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemRemoving;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemRemoving, after, before) != before);
			}

			public void AddItemRemoved(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemRemoved;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemRemoved, after, before) != before);
			}

			public void RemoveItemRemoved(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemRemoved;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemRemoved, after, before) != before);
			}

			/// <summary>
			/// Multi-node subscriptions take RecordHandler, and in this view these lists carry
			/// folder events.
			/// </summary>
			public void AddItemsAdding(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsAdding;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsAdding, after, before) != before);
			}

			public void RemoveItemsAdding(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsAdding;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsAdding, after, before) != before);
			}

			public void AddItemsAdded(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsAdded;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsAdded, after, before) != before);
			}

			public void RemoveItemsAdded(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsAdded;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsAdded, after, before) != before);
			}

			public void AddItemsRemoving(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsRemoving;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsRemoving, after, before) != before);
			}

			public void RemoveItemsRemoving(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsRemoving;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsRemoving, after, before) != before);
			}

			public void AddItemsRemoved(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsRemoved;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsRemoved, after, before) != before);
			}

			public void RemoveItemsRemoved(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsRemoved;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsRemoved, after, before) != before);
			}

			public void AddItemChanging(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemChanging;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemChanging, after, before) != before);
			}

			public void RemoveItemChanging(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemChanging;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemChanging, after, before) != before);
			}

			public void AddItemChanged(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemChanged;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemChanged, after, before) != before);
			}

			public void RemoveItemChanged(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemChanged;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemChanged, after, before) != before);
			}

			public void AddItemMoving(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemMoving;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemMoving, after, before) != before);
			}

			public void RemoveItemMoving(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemMoving;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemMoving, after, before) != before);
			}

			public void AddItemMoved(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemMoved;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemMoved, after, before) != before);
			}

			public void RemoveItemMoved(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemMoved;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemMoved, after, before) != before);
			}

			public void AddItemsSetting(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsSetting;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsSetting, after, before) != before);
			}

			public void RemoveItemsSetting(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsSetting;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsSetting, after, before) != before);
			}

			public void AddItemsSet(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsSet;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsSet, after, before) != before);
			}

			public void RemoveItemsSet(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsSet;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsSet, after, before) != before);
			}

			public void AddItemsReplacing(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsReplacing;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsReplacing, after, before) != before);
			}

			public void RemoveItemsReplacing(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsReplacing;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsReplacing, after, before) != before);
			}

			public void AddItemsReplaced(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsReplaced;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsReplaced, after, before) != before);
			}

			public void RemoveItemsReplaced(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsReplaced;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsReplaced, after, before) != before);
			}

			public void AddItemSwapping(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemSwapping;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemSwapping, after, before) != before);
			}

			public void RemoveItemSwapping(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemSwapping;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemSwapping, after, before) != before);
			}

			public void AddItemSet(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemSet;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemSet, after, before) != before);
			}

			public void RemoveItemSet(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemSet;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemSet, after, before) != before);
			}

			public void AddItemReplacing(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemReplacing;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemReplacing, after, before) != before);
			}

			public void RemoveItemReplacing(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemReplacing;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemReplacing, after, before) != before);
			}

			public void AddItemReplaced(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemReplaced;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemReplaced, after, before) != before);
			}

			public void RemoveItemReplaced(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemReplaced;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemReplaced, after, before) != before);
			}

			public void AddItemsChanging(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsChanging;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsChanging, after, before) != before);
			}

			public void RemoveItemsChanging(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsChanging;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsChanging, after, before) != before);
			}

			public void AddItemsChanged(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsChanged;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsChanged, after, before) != before);
			}

			public void RemoveItemsChanged(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsChanged;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsChanged, after, before) != before);
			}

			public void AddItemsMoving(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsMoving;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsMoving, after, before) != before);
			}

			public void RemoveItemsMoving(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsMoving;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsMoving, after, before) != before);
			}

			public void AddItemsMoved(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsMoved;
					after = (RecordHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsMoved, after, before) != before);
			}

			public void RemoveItemsMoved(RecordHandler value)
			{
				RecordHandler before, after;
				do
				{
					before = this.itemsMoved;
					after = (RecordHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemsMoved, after, before) != before);
			}

			public void AddItemFlushing(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemFlushing;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemFlushing, after, before) != before);
			}

			public void RemoveItemFlushing(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemFlushing;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemFlushing, after, before) != before);
			}

			public void AddItemFlushed(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemFlushed;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemFlushed, after, before) != before);
			}

			public void RemoveItemFlushed(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemFlushed;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemFlushed, after, before) != before);
			}

			public void AddItemClearing(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemClearing;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemClearing, after, before) != before);
			}

			public void RemoveItemClearing(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemClearing;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemClearing, after, before) != before);
			}

			public void AddItemCleared(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemCleared;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemCleared, after, before) != before);
			}

			public void RemoveItemCleared(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemCleared;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemCleared, after, before) != before);
			}

			/// <summary>
			/// Setting is the last folder subscription. Like the others, it starts as null and
			/// fires nothing until a handler is added.
			/// </summary>
			public void AddItemSetting(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemSetting;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemSetting, after, before) != before);
			}

			public void RemoveItemSetting(App.TreeNodes.ItemChangedHandler value)
			{
				App.TreeNodes.ItemChangedHandler before, after;
				do
				{
					before = this.itemSetting;
					after = (App.TreeNodes.ItemChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.itemSetting, after, before) != before);
			}

			/// <summary>
			/// The sender is this folder view. Event arguments are built for each raise, and only
			/// when a handler is subscribed.
			/// </summary>
			protected virtual void OnItemAdding(TreeNode item)
			{
				if (itemAdding != null)
				{
					// Single-node arguments come from App.TreeNodes.NodeEventArgs.CreateFromValue.
					// The multi-node hooks use NodesEventArgs.CreateWrapped instead.
					itemAdding(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemAdded(TreeNode item)
			{
				if (itemAdded != null)
				{
					itemAdded(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemRemoving(TreeNode item)
			{
				if (itemRemoving != null)
				{
					itemRemoving(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemRemoved(TreeNode item)
			{
				if (itemRemoved != null)
				{
					itemRemoved(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			/// <summary>
			/// Events for several nodes wrap the passed collection in event arguments.
			/// </summary>
			protected virtual void OnItemsAdding(ICollection items)
			{
				if (itemsAdding != null)
				{
					itemsAdding(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemsAdded(ICollection items)
			{
				if (itemsAdded != null)
				{
					itemsAdded(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemsRemoving(ICollection items)
			{
				if (itemsRemoving != null)
				{
					itemsRemoving(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemsRemoved(ICollection items)
			{
				if (itemsRemoved != null)
				{
					itemsRemoved(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemChanging(TreeNode item)
			{
				if (itemChanging != null)
				{
					// Changing and Changed build their arguments the same way, so a handler can
					// tell the phase only by which list it was subscribed to.
					itemChanging(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemChanged(TreeNode item)
			{
				if (itemChanged != null)
				{
					itemChanged(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemMoving(TreeNode item)
			{
				if (itemMoving != null)
				{
					itemMoving(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemMoved(TreeNode item)
			{
				if (itemMoved != null)
				{
					itemMoved(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemsSetting(ICollection items)
			{
				if (itemsSetting != null)
				{
					// Setting for several nodes is wrapped by CreateWrapped exactly as the add and
					// remove collections are.
					itemsSetting(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemsSet(ICollection items)
			{
				if (itemsSet != null)
				{
					itemsSet(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemsReplacing(ICollection items)
			{
				if (itemsReplacing != null)
				{
					itemsReplacing(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemsReplaced(ICollection items)
			{
				if (itemsReplaced != null)
				{
					itemsReplaced(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemSwapping(TreeNode item)
			{
				if (itemSwapping != null)
				{
					itemSwapping(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemSet(TreeNode item)
			{
				if (itemSet != null)
				{
					itemSet(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemReplacing(TreeNode item)
			{
				if (itemReplacing != null)
				{
					itemReplacing(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemReplaced(TreeNode item)
			{
				if (itemReplaced != null)
				{
					itemReplaced(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemsChanging(ICollection items)
			{
				if (itemsChanging != null)
				{
					itemsChanging(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemsChanged(ICollection items)
			{
				if (itemsChanged != null)
				{
					itemsChanged(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemsMoving(ICollection items)
			{
				if (itemsMoving != null)
				{
					itemsMoving(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemsMoved(ICollection items)
			{
				if (itemsMoved != null)
				{
					itemsMoved(this, NodesEventArgs.CreateWrapped(items));
				}
			}

			protected virtual void OnItemFlushing(TreeNode item)
			{
				if (itemFlushing != null)
				{
					itemFlushing(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemFlushed(TreeNode item)
			{
				if (itemFlushed != null)
				{
					itemFlushed(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemClearing(TreeNode item)
			{
				if (itemClearing != null)
				{
					itemClearing(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemCleared(TreeNode item)
			{
				if (itemCleared != null)
				{
					itemCleared(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			protected virtual void OnItemSetting(TreeNode item)
			{
				if (itemSetting != null)
				{
					// This is the last folder hook. The argument object is created only inside the
					// null test.
					itemSetting(this, App.TreeNodes.NodeEventArgs.CreateFromValue(item));
				}
			}

			internal void RaiseItemAdding(TreeNode item)
			{
				// Folder Raise methods are called only by the adapter's matching On hooks, because
				// the view class is private to the adapter.
				this.OnItemAdding(item);
			}

			internal void RaiseItemAdded(TreeNode item)
			{
				this.OnItemAdded(item);
			}

			internal void RaiseItemRemoving(TreeNode item)
			{
				this.OnItemRemoving(item);
			}

			internal void RaiseItemRemoved(TreeNode item)
			{
				this.OnItemRemoved(item);
			}

			internal void RaiseItemsAdding(ICollection items)
			{
				this.OnItemsAdding(items);
			}

			internal void RaiseItemsAdded(ICollection items)
			{
				this.OnItemsAdded(items);
			}

			internal void RaiseItemsRemoving(ICollection items)
			{
				this.OnItemsRemoving(items);
			}

			internal void RaiseItemsRemoved(ICollection items)
			{
				this.OnItemsRemoved(items);
			}

			internal void RaiseItemChanging(TreeNode item)
			{
				this.OnItemChanging(item);
			}

			internal void RaiseItemChanged(TreeNode item)
			{
				this.OnItemChanged(item);
			}

			internal void RaiseItemMoving(TreeNode item)
			{
				this.OnItemMoving(item);
			}

			internal void RaiseItemMoved(TreeNode item)
			{
				this.OnItemMoved(item);
			}

			internal void RaiseItemsSetting(ICollection items)
			{
				this.OnItemsSetting(items);
			}

			internal void RaiseItemsSet(ICollection items)
			{
				this.OnItemsSet(items);
			}

			internal void RaiseItemsReplacing(ICollection items)
			{
				this.OnItemsReplacing(items);
			}

			internal void RaiseItemsReplaced(ICollection items)
			{
				this.OnItemsReplaced(items);
			}

			internal void RaiseItemSwapping(TreeNode item)
			{
				this.OnItemSwapping(item);
			}

			internal void RaiseItemSet(TreeNode item)
			{
				this.OnItemSet(item);
			}

			internal void RaiseItemReplacing(TreeNode item)
			{
				this.OnItemReplacing(item);
			}

			internal void RaiseItemReplaced(TreeNode item)
			{
				this.OnItemReplaced(item);
			}

			internal void RaiseItemsChanging(ICollection items)
			{
				this.OnItemsChanging(items);
			}

			internal void RaiseItemsChanged(ICollection items)
			{
				this.OnItemsChanged(items);
			}

			internal void RaiseItemsMoving(ICollection items)
			{
				this.OnItemsMoving(items);
			}

			internal void RaiseItemsMoved(ICollection items)
			{
				this.OnItemsMoved(items);
			}

			internal void RaiseItemFlushing(TreeNode item)
			{
				this.OnItemFlushing(item);
			}

			internal void RaiseItemFlushed(TreeNode item)
			{
				this.OnItemFlushed(item);
			}

			internal void RaiseItemClearing(TreeNode item)
			{
				this.OnItemClearing(item);
			}

			internal void RaiseItemCleared(TreeNode item)
			{
				this.OnItemCleared(item);
			}

			internal void RaiseItemSetting(TreeNode item)
			{
				this.OnItemSetting(item);
			}
		}

		// производная коллекция пар
		private class ComponentListAdapter : IRecordSet, ICollection, IEnumerable
		{
			// исходный контейнер
			private ModelAdapter owner;

			/// <summary>
			/// Single-pair lists use SelectionChangedHandler and several-pair lists use
			/// DragHandler, in alternating groups of four. The pairClearing field stands alone at
			/// the end.
			/// </summary>
			private SelectionChangedHandler pairAdding;
			private SelectionChangedHandler pairAdded;
			private SelectionChangedHandler pairRemoving;
			private SelectionChangedHandler pairRemoved;

			private DragHandler pairsAdding;
			private DragHandler pairsAdded;
			private DragHandler pairsRemoving;
			private DragHandler pairsRemoved;

			private SelectionChangedHandler pairChanging;
			private SelectionChangedHandler pairChanged;
			private SelectionChangedHandler pairMoving;
			private SelectionChangedHandler pairMoved;

			private DragHandler pairsChanging;
			private DragHandler pairsChanged;
			private DragHandler pairsMoving;
			private DragHandler pairsMoved;

			private SelectionChangedHandler pairSetting;
			private SelectionChangedHandler pairSet;
			private SelectionChangedHandler pairReplacing;
			private SelectionChangedHandler pairReplaced;

			private DragHandler pairsSetting;
			private DragHandler pairsSet;
			private DragHandler pairsReplacing;
			private DragHandler pairsReplaced;

			private SelectionChangedHandler pairClearing;

			// конструктор создает производный контейнер
			public ComponentListAdapter(ModelAdapter owner)
				: base()
			{
				// Keeps only the adapter and reads the reference index through owner.Source() on
				// each call.
				this.owner = owner;
			}

			// доступ к элементам
			public App.TreeNodes.PageNode FindPair(IStorageProvider key)
			{
				// A key with no pair yields null. A found pair is returned as its handle.
				TreeItem re = owner.Source().GetReferenceIndex.GetEntry(key);

				if (re == null)
				{
					// A missing key yields null, and no exception is thrown.
					return null;
				}
				else
				{
					// FindPair and CopyTo both convert with CreateLayout, so lookups and copies
					// return values in the same form.
					return re.CreateLayout();
				}
			}

			// информация о репликации
			public bool IsSynchronized
			{
				get
				{
					// Always false. Locking SyncRoot is the caller's responsibility.
					return false;
				}
			}

			// объект синхронизации
			public Object SyncRoot
			{
				get
				{
					// Locks on the reference index's sync object.
					return this.owner.Source().GetReferenceIndex.SyncRoot;
				}
			}

			// количество пар
			public int Count
			{
				get
				{
					// The count comes from the live reference index at the moment of the call.
					return this.owner.Source().GetReferenceIndex.Count;
				}
			}

			// копирование массива
			public void CopyTo(Array array, int index)
			{
				// Writes each pair's handle starting at index. The slots are filled in the order
				// the index enumerates its pairs.
				foreach (TreeItem pair in this.owner.Source().GetReferenceIndex)
				{
					// Slots are filled with CreateLayout results. The array's element type must
					// accept them, or SetValue throws InvalidCastException at the first pair.
					array.SetValue(pair.CreateLayout(), index++);
				}
			}

			// перечислить коллекцию
			public IEnumerator GetEnumerator()
			{
				// Enumerates through a wrapper over the live reference index.
				return App.TreeNodes.NodeCollection.Wrap(owner.Source().GetReferenceIndex).GetEnumerator();
			}

			/// <summary>
			/// Pair subscriptions use the same compare-and-swap retry loop, so concurrent add and
			/// remove calls never overwrite each other.
			/// </summary>
			public void AddPairAdding(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					// Pair subscriptions use the same loop as the rest of the class, and here
					// SelectionChangedHandler carries single-pair events.
					before = this.pairAdding;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairAdding, after, before) != before);
			}

			public void RemovePairAdding(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairAdding;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairAdding, after, before) != before);
			}

			public void AddPairAdded(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairAdded;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairAdded, after, before) != before);
			}

			public void RemovePairAdded(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairAdded;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairAdded, after, before) != before);
			}

			public void AddPairRemoving(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairRemoving;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairRemoving, after, before) != before);
			}

			public void RemovePairRemoving(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairRemoving;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairRemoving, after, before) != before);
			}

			public void AddPairRemoved(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairRemoved;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairRemoved, after, before) != before);
			}

			public void RemovePairRemoved(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairRemoved;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairRemoved, after, before) != before);
			}

			/// <summary>
			/// Several-pair subscriptions take DragHandler, whose handlers receive arguments from
			/// PairListEventArgsFactory.
			/// </summary>
			public void AddPairsAdding(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsAdding;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsAdding, after, before) != before);
			}

			public void RemovePairsAdding(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsAdding;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsAdding, after, before) != before);
			}

			public void AddPairsAdded(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsAdded;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsAdded, after, before) != before);
			}

			public void RemovePairsAdded(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsAdded;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsAdded, after, before) != before);
			}

			public void AddPairsRemoving(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsRemoving;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsRemoving, after, before) != before);
			}

			public void RemovePairsRemoving(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsRemoving;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsRemoving, after, before) != before);
			}

			public void AddPairsRemoved(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsRemoved;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsRemoved, after, before) != before);
			}

			public void RemovePairsRemoved(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsRemoved;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsRemoved, after, before) != before);
			}

			public void AddPairChanging(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairChanging;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairChanging, after, before) != before);
			}

			public void RemovePairChanging(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairChanging;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairChanging, after, before) != before);
			}

			public void AddPairChanged(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairChanged;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairChanged, after, before) != before);
			}

			public void RemovePairChanged(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairChanged;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairChanged, after, before) != before);
			}

			public void AddPairMoving(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairMoving;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairMoving, after, before) != before);
			}

			public void RemovePairMoving(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairMoving;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairMoving, after, before) != before);
			}

			public void AddPairMoved(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairMoved;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairMoved, after, before) != before);
			}

			public void RemovePairMoved(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairMoved;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairMoved, after, before) != before);
			}

			public void AddPairsChanging(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsChanging;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsChanging, after, before) != before);
			}

			public void RemovePairsChanging(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsChanging;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsChanging, after, before) != before);
			}

			public void AddPairsChanged(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsChanged;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsChanged, after, before) != before);
			}

			public void RemovePairsChanged(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsChanged;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsChanged, after, before) != before);
			}

			public void AddPairsMoving(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsMoving;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsMoving, after, before) != before);
			}

			public void RemovePairsMoving(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsMoving;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsMoving, after, before) != before);
			}

			public void AddPairsMoved(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsMoved;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsMoved, after, before) != before);
			}

			public void RemovePairsMoved(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsMoved;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsMoved, after, before) != before);
			}

			public void AddPairSetting(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairSetting;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairSetting, after, before) != before);
			}

			public void RemovePairSetting(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairSetting;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairSetting, after, before) != before);
			}

			public void AddPairSet(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairSet;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairSet, after, before) != before);
			}

			public void RemovePairSet(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairSet;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairSet, after, before) != before);
			}

			public void AddPairReplacing(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairReplacing;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairReplacing, after, before) != before);
			}

			public void RemovePairReplacing(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairReplacing;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairReplacing, after, before) != before);
			}

			public void AddPairReplaced(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairReplaced;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairReplaced, after, before) != before);
			}

			public void RemovePairReplaced(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairReplaced;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairReplaced, after, before) != before);
			}

			public void AddPairsSetting(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsSetting;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsSetting, after, before) != before);
			}

			public void RemovePairsSetting(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsSetting;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsSetting, after, before) != before);
			}

			public void AddPairsSet(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsSet;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsSet, after, before) != before);
			}

			public void RemovePairsSet(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsSet;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsSet, after, before) != before);
			}

			public void AddPairsReplacing(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsReplacing;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsReplacing, after, before) != before);
			}

			public void RemovePairsReplacing(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsReplacing;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsReplacing, after, before) != before);
			}

			public void AddPairsReplaced(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsReplaced;
					after = (DragHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsReplaced, after, before) != before);
			}

			public void RemovePairsReplaced(DragHandler value)
			{
				DragHandler before, after;
				do
				{
					before = this.pairsReplaced;
					after = (DragHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairsReplaced, after, before) != before);
			}

			/// <summary>
			/// pairClearing is subscribed last in this view, although the adapter declares its hook
			/// and Raise method first. The order of declaration has no effect on behaviour.
			/// </summary>
			public void AddPairClearing(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairClearing;
					after = (SelectionChangedHandler)Delegate.Combine(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairClearing, after, before) != before);
			}

			public void RemovePairClearing(SelectionChangedHandler value)
			{
				SelectionChangedHandler before, after;
				do
				{
					before = this.pairClearing;
					after = (SelectionChangedHandler)Delegate.Remove(before, value);
				} while (Interlocked.CompareExchange(
					ref this.pairClearing, after, before) != before);
			}

			/// <summary>
			/// Raising happens only when at least one handler is subscribed. The sender is this
			/// component view and the event arguments come from the factory.
			/// </summary>
			protected virtual void OnPairClearing(TreeItem item)
			{
				if (pairClearing != null)
				{
					// PairEventArgsFactory.Create runs once per raise, inside the null test, and
					// its result goes to every subscribed handler.
					pairClearing(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairAdding(TreeItem item)
			{
				if (pairAdding != null)
				{
					pairAdding(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairAdded(TreeItem item)
			{
				if (pairAdded != null)
				{
					pairAdded(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairRemoving(TreeItem item)
			{
				if (pairRemoving != null)
				{
					pairRemoving(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairRemoved(TreeItem item)
			{
				if (pairRemoved != null)
				{
					pairRemoved(this, PairEventArgsFactory.Create(item));
				}
			}

			/// <summary>
			/// Events for several pairs wrap the passed collection through the list arguments
			/// factory.
			/// </summary>
			protected virtual void OnPairsAdding(ICollection items)
			{
				if (pairsAdding != null)
				{
					// PairListEventArgsFactory.Create receives the collection passed down from
					// RaisePairsAdding without any check in this class.
					pairsAdding(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairsAdded(ICollection items)
			{
				if (pairsAdded != null)
				{
					pairsAdded(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairsRemoving(ICollection items)
			{
				if (pairsRemoving != null)
				{
					pairsRemoving(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairsRemoved(ICollection items)
			{
				if (pairsRemoved != null)
				{
					pairsRemoved(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairChanging(TreeItem item)
			{
				if (pairChanging != null)
				{
					pairChanging(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairChanged(TreeItem item)
			{
				if (pairChanged != null)
				{
					pairChanged(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairMoving(TreeItem item)
			{
				if (pairMoving != null)
				{
					pairMoving(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairMoved(TreeItem item)
			{
				if (pairMoved != null)
				{
					pairMoved(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairsChanging(ICollection items)
			{
				if (pairsChanging != null)
				{
					pairsChanging(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairsChanged(ICollection items)
			{
				if (pairsChanged != null)
				{
					pairsChanged(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairsMoving(ICollection items)
			{
				if (pairsMoving != null)
				{
					pairsMoving(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairsMoved(ICollection items)
			{
				if (pairsMoved != null)
				{
					pairsMoved(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairSetting(TreeItem item)
			{
				if (pairSetting != null)
				{
					pairSetting(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairSet(TreeItem item)
			{
				if (pairSet != null)
				{
					pairSet(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairReplacing(TreeItem item)
			{
				if (pairReplacing != null)
				{
					pairReplacing(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairReplaced(TreeItem item)
			{
				if (pairReplaced != null)
				{
					pairReplaced(this, PairEventArgsFactory.Create(item));
				}
			}

			protected virtual void OnPairsSetting(ICollection items)
			{
				if (pairsSetting != null)
				{
					pairsSetting(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairsSet(ICollection items)
			{
				if (pairsSet != null)
				{
					pairsSet(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairsReplacing(ICollection items)
			{
				if (pairsReplacing != null)
				{
					pairsReplacing(this, PairListEventArgsFactory.Create(items));
				}
			}

			protected virtual void OnPairsReplaced(ICollection items)
			{
				if (pairsReplaced != null)
				{
					// This is the last several-pair hook. The sender is always this view.
					pairsReplaced(this, PairListEventArgsFactory.Create(items));
				}
			}

			/// <summary>
			/// Internal entry points used by the owning adapter. Each forwards to its virtual hook.
			/// </summary>
			internal void RaisePairAdding(TreeItem item)
			{
				this.OnPairAdding(item);
			}

			internal void RaisePairAdded(TreeItem item)
			{
				this.OnPairAdded(item);
			}

			internal void RaisePairRemoving(TreeItem item)
			{
				this.OnPairRemoving(item);
			}

			internal void RaisePairRemoved(TreeItem item)
			{
				this.OnPairRemoved(item);
			}

			internal void RaisePairsAdding(ICollection items)
			{
				// Several-pair Raise methods pass the collection to the hook untouched.
				this.OnPairsAdding(items);
			}

			internal void RaisePairsAdded(ICollection items)
			{
				this.OnPairsAdded(items);
			}

			internal void RaisePairsRemoving(ICollection items)
			{
				this.OnPairsRemoving(items);
			}

			internal void RaisePairsRemoved(ICollection items)
			{
				this.OnPairsRemoved(items);
			}

			internal void RaisePairChanging(TreeItem item)
			{
				this.OnPairChanging(item);
			}

			internal void RaisePairChanged(TreeItem item)
			{
				this.OnPairChanged(item);
			}

			internal void RaisePairMoving(TreeItem item)
			{
				this.OnPairMoving(item);
			}

			internal void RaisePairMoved(TreeItem item)
			{
				this.OnPairMoved(item);
			}

			internal void RaisePairsChanging(ICollection items)
			{
				this.OnPairsChanging(items);
			}

			internal void RaisePairsChanged(ICollection items)
			{
				this.OnPairsChanged(items);
			}

			internal void RaisePairsMoving(ICollection items)
			{
				this.OnPairsMoving(items);
			}

			internal void RaisePairsMoved(ICollection items)
			{
				this.OnPairsMoved(items);
			}

			internal void RaisePairSetting(TreeItem item)
			{
				this.OnPairSetting(item);
			}

			internal void RaisePairSet(TreeItem item)
			{
				this.OnPairSet(item);
			}

			internal void RaisePairReplacing(TreeItem item)
			{
				this.OnPairReplacing(item);
			}

			internal void RaisePairReplaced(TreeItem item)
			{
				this.OnPairReplaced(item);
			}

			internal void RaisePairsSetting(ICollection items)
			{
				this.OnPairsSetting(items);
			}

			internal void RaisePairsSet(ICollection items)
			{
				this.OnPairsSet(items);
			}

			internal void RaisePairsReplacing(ICollection items)
			{
				this.OnPairsReplacing(items);
			}

			internal void RaisePairsReplaced(ICollection items)
			{
				this.OnPairsReplaced(items);
			}

			internal void RaisePairClearing(TreeItem item)
			{
				// The clearing entry point is declared last here and first on the adapter. Both
				// simply forward to their hooks.
				this.OnPairClearing(item);
			}
		}
	}
}
