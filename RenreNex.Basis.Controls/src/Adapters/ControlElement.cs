/*
 * Holds an element's owner, storage provider, active node kind and active flag, and raises a
 * notification through a matching handler list when one of them changes to a different value. Each
 * setter compares the new value with the stored one, stores it, and only then calls a protected
 * virtual On method. Handlers therefore see the new state, and assigning an equal value raises
 * nothing. Handler lists are changed with a compare-and-swap loop rather than a lock, so
 * concurrent add and remove calls do not overwrite each other. The settings dictionary is created
 * on first request.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using App.Core;
using App.TreeNodes;
using App.Adapters;
using App.Contexts;
using Adapters;
using App.Rules;
using Core;

using App.Events;

namespace Adapters {
	public class ControlElement: IIndexSource, IRecordNotifier {

		private bool flag;

		/// <summary>
		/// Stays null until Settings() is first called.
		/// </summary>
		private IDictionary settings;
		private Core.VersionedName owner;
		private IStorageProvider changes;
		private RecordSourceKind activeNode;
		
		private bool active;
		private RecordFilterHandler noteChanged;
		private RecordArchivedHandler noteSaved;
		private RecordGroupHandler activeNodeChanged;
		private RecordBatchHandler activeChanged;

		/// <summary>
		/// Creates the HybridDictionary lazily, so a caller gets a non-null dictionary and later
		/// calls return that same instance.
		/// </summary>
		public IDictionary Settings() {
			if (settings == null) {
				settings = new HybridDictionary();
			}
			return settings;
		}

		public Core.VersionedName Owner() {
			return owner;
		}

		public IStorageProvider Changes() {
			return changes;
		}

		public RecordSourceKind ActiveNode() {
			return activeNode;
		}

		public bool IsActive() {
			return active;
		}

		private void SetOwner(Core.VersionedName value) {

			// Uses the != operator of VersionedName, so the same value assigned again raises no
			// event; previous is captured before the overwrite so handlers receive both old and
			// new values.
			if (owner != value) {
				Core.VersionedName previous = owner;
				owner = value;
				this.OnKeyChanged(previous, value);
			}
		}

		private void SetChanges(IStorageProvider value) {

			if (changes != value) {
				IStorageProvider previous = changes;
				changes = value;
				this.OnChangesChanged(previous, value);
			}
		}

		private void SetActiveNode(RecordSourceKind value) {

			if (activeNode != value) {
				RecordSourceKind previous = activeNode;
				activeNode = value;
				this.OnActiveNodeChanged(previous, value);
			}
		}

		/// <summary>
		/// The event raised here carries only the sender, so a handler must read IsActive() to
		/// learn the new state.
		/// </summary>
		internal void SetActive(bool value) {
			
			if (active != value) {
				active = value;
				this.OnActiveChanged();
			}
		}

		/// <summary>
		/// Reads the current list, builds a combined list, and swaps it in only if the field still
		/// holds that list. If another thread changed the field in between, CompareExchange returns
		/// the newer list and the loop retries with it. Combining with a null list yields the
		/// handler alone.
		/// </summary>
		public void AddNoteChanged(RecordFilterHandler handler) {

			RecordFilterHandler current = noteChanged;
			RecordFilterHandler expected;

			do {
				expected = current;
				RecordFilterHandler combined = (RecordFilterHandler) Delegate.Combine(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref noteChanged, combined, expected);
			} while (current != expected);
		}

		/// <summary>
		/// Same retry loop as adding. Delegate.Remove drops the last occurrence of the handler,
		/// leaves the list unchanged when the handler is absent, and yields null when the only
		/// handler is removed.
		/// </summary>
		public void RemoveNoteChanged(RecordFilterHandler handler) {

			RecordFilterHandler current = noteChanged;
			RecordFilterHandler expected;

			do {
				expected = current;
				RecordFilterHandler combined = (RecordFilterHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref noteChanged, combined, expected);
			} while (current != expected);
		}

		/// <summary>
		/// Same compare-and-swap pattern as AddNoteChanged, applied to the noteSaved list.
		/// </summary>
		public void AddNoteSaved(RecordArchivedHandler handler) {

			RecordArchivedHandler current = noteSaved;
			RecordArchivedHandler expected;
			
			do {
				expected = current;
				RecordArchivedHandler combined = (RecordArchivedHandler) Delegate.Combine(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref noteSaved, combined, expected);
			} while (current != expected);
		}

		public void RemoveNoteSaved(RecordArchivedHandler handler) {
			
			RecordArchivedHandler current = noteSaved;
			RecordArchivedHandler expected;
			
			do {
				expected = current;
				RecordArchivedHandler combined = (RecordArchivedHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref noteSaved, combined, expected);
			} while (current != expected);
		}

		/// <summary>
		/// Same compare-and-swap pattern, applied to the activeNodeChanged list.
		/// </summary>
		public void AddActiveNodeChanged(RecordGroupHandler handler) {

			RecordGroupHandler current = activeNodeChanged;
			RecordGroupHandler expected;
			
			do {
				expected = current;
				RecordGroupHandler combined = (RecordGroupHandler) Delegate.Combine(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref activeNodeChanged, combined, expected);
			} while (current != expected);
		}

		public void RemoveActiveNodeChanged(RecordGroupHandler handler) {
			
			RecordGroupHandler current = activeNodeChanged;
			RecordGroupHandler expected;
			
			do {
				expected = current;
				RecordGroupHandler combined = (RecordGroupHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref activeNodeChanged, combined, expected);
			} while (current != expected);
		}

		/// <summary>
		/// Same compare-and-swap pattern, applied to the activeChanged list.
		/// </summary>
		public void AddActiveChanged(RecordBatchHandler handler) {
			
			RecordBatchHandler current = activeChanged;
			RecordBatchHandler expected;
			
			do {
				expected = current;
				RecordBatchHandler combined = (RecordBatchHandler) Delegate.Combine(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref activeChanged, combined, expected);
			} while (current != expected);
		}

		public void RemoveActiveChanged(RecordBatchHandler handler) {
			
			RecordBatchHandler current = activeChanged;
			RecordBatchHandler expected;
			
			do {
				expected = current;
				RecordBatchHandler combined = (RecordBatchHandler ) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref activeChanged, combined, expected);
			} while (current != expected);
		}

		/// <summary>
		/// Called by SetOwner after the field is updated; it raises the noteChanged list, passing
		/// this element both as sender and inside the event args.
		/// </summary>
		protected virtual void OnKeyChanged(Core.VersionedName previous, Core.VersionedName value) {
			if (noteChanged != null) {
				noteChanged(this, new KeyChangedEventArgs(this, previous, value));
			}
		}

		/// <summary>
		/// Called by SetChanges after the update; it raises the noteSaved list with the old and new
		/// providers.
		/// </summary>
		protected virtual void OnChangesChanged(IStorageProvider previous, IStorageProvider value) {
			if (noteSaved != null) {
				noteSaved(this, new ValueChangeEventArgs(this, previous, value));
			}
		}

		/// <summary>
		/// Called by SetActiveNode after the update; it raises the activeNodeChanged list with the
		/// old and new node kinds.
		/// </summary>
		protected virtual void OnActiveNodeChanged(RecordSourceKind previous, RecordSourceKind value) {
			if (activeNodeChanged != null) {
				activeNodeChanged(this, new SequencePairEventArgs(this, previous, value));
			}
		}
		
		protected virtual void OnActiveChanged() {
			if (activeChanged != null) {
				activeChanged(this, new App.Events.ItemEventArgs(this));
			}
		}
	}
}
