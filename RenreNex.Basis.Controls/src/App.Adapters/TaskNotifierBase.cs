using System;
using System.Collections;
using System.Collections.Generic;
using App.Core;

namespace App.Adapters
{
	/// <summary>
	/// Describes the base source of notifications about items and collections.
	/// </summary>
	public abstract class TaskNotifierBase : IEventSource
	{
		/// <summary>
		/// Counts nested open update blocks; Reset and Close must be paired so it returns to zero.
		/// </summary>
		private long _blockLoadingLevel;

		/// <summary>
		/// Initializes the structure.
		/// </summary>
		protected TaskNotifierBase()
		{
		}

		/// <summary>
		/// Gets a boolean value indicating whether an update block is open.
		/// </summary>
		public bool IsReady()
		{
			// True while at least one update block is open, so the name reads opposite to the
			// state it reports.
			return _blockLoadingLevel != 0;
		}

		/// <summary>
		/// Opens an update block.
		/// </summary>
		public void Reset()
		{
			// Only the outermost open raises UpdateStarted; with blocks nested three deep, one
			// start event fires, not three.
			++_blockLoadingLevel;
			if (_blockLoadingLevel == 1)
			{
				OnUpdateStarted();
			}
		}

		/// <summary>
		/// Closes an update block.
		/// </summary>
		public void Close()
		{
			// A Close without a matching Reset drives the count to -1, and no end event is raised
			// until it gets back to zero.
			--_blockLoadingLevel;
			// Only the close that ends the outermost block raises UpdateEnded, so handlers see a
			// whole batch as one update.
			if (_blockLoadingLevel == 0)
			{
				OnUpdateEnded();
			}
		}

		private event EventHandler UpdateStarted;

		/// <summary>
		/// Adds a handler called when the outermost update block is opened.
		/// </summary>
		public void AttachOnTick(EventHandler handler)
		{
			UpdateStarted += handler;
		}

		/// <summary>
		/// Removes a handler called when the outermost update block is opened.
		/// </summary>
		public void DetachOnTick(EventHandler handler)
		{
			UpdateStarted -= handler;
		}

		/// <summary>
		/// Called when the outermost update block is opened.
		/// </summary>
		protected virtual void OnUpdateStarted()
		{
			if (UpdateStarted != null)
				UpdateStarted(this, EventArgs.Empty);
		}

		private event EventHandler UpdateEnded;

		/// <summary>
		/// Adds a handler called when the outermost update block is closed.
		/// </summary>
		public void AttachOnUpdate(EventHandler handler)
		{
			UpdateEnded += handler;
		}

		/// <summary>
		/// Removes a handler called when the outermost update block is closed.
		/// </summary>
		public void DetachOnUpdate(EventHandler handler)
		{
			UpdateEnded -= handler;
		}

		/// <summary>
		/// Called when the outermost update block is closed.
		/// </summary>
		protected virtual void OnUpdateEnded()
		{
			if (UpdateEnded != null)
				UpdateEnded(this, EventArgs.Empty);
		}

		#region Events

		#region ItemEvents

		private event ValueChangedHandler ItemAdded;

		/// <summary>
		/// Adds a handler of the item added event.
		/// </summary>
		public void AttachOnValueChanged(ValueChangedHandler handler)
		{
			ItemAdded += handler;
		}

		/// <summary>
		/// Removes a handler of the item added event.
		/// </summary>
		public void DetachOnValueChanged(ValueChangedHandler handler)
		{
			ItemAdded -= handler;
		}

		/// <summary>
		/// Called when an item is added.
		/// </summary>
		protected virtual void OnItemAdded(IRecord o)
		{
			// Each raise builds a new ItemEventArgs, so handlers of one raise share the same
			// argument object but never see it reused by a later raise.
			if (ItemAdded != null)
				ItemAdded(this, new App.Core.ItemEventArgs(o));
		}

		private event ValueChangedHandler ItemRemoved;

		/// <summary>
		/// Adds a handler of the item removed event.
		/// </summary>
		public void AttachOnSaved(ValueChangedHandler handler)
		{
			ItemRemoved += handler;
		}

		/// <summary>
		/// Removes a handler of the item removed event.
		/// </summary>
		public void DetachOnSaved(ValueChangedHandler handler)
		{
			ItemRemoved -= handler;
		}

		/// <summary>
		/// Called when an item is removed.
		/// </summary>
		protected virtual void OnItemRemoved(IRecord o)
		{
			if (ItemRemoved != null)
				ItemRemoved(this, new App.Core.ItemEventArgs(o));
		}

		private event ValueChangedHandler ItemChanged;

		/// <summary>
		/// Adds a handler of the item changed event.
		/// </summary>
		public void AttachOnLoaded(ValueChangedHandler handler)
		{
			ItemChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the item changed event.
		/// </summary>
		public void DetachOnLoaded(ValueChangedHandler handler)
		{
			ItemChanged -= handler;
		}

		/// <summary>
		/// Called when an item is changed.
		/// </summary>
		protected virtual void OnItemChanged(IRecord o)
		{
			if (ItemChanged != null)
				ItemChanged(this, new App.Core.ItemEventArgs(o));
		}
		#endregion

		#region CollectionEvents

		private event ErrorRaisedHandler CollectionAdded;

		/// <summary>
		/// Adds a handler of the collection added event.
		/// </summary>
		public void AttachOnErrorRaised(ErrorRaisedHandler handler)
		{
			CollectionAdded += handler;
		}

		/// <summary>
		/// Removes a handler of the collection added event.
		/// </summary>
		public void DetachOnErrorRaised(ErrorRaisedHandler handler)
		{
			CollectionAdded -= handler;
		}

		/// <summary>
		/// Called when a collection is added.
		/// </summary>
		protected virtual void OnCollectionAdded(ICollection li)
		{
			// The collection is passed as it stands when the event is raised; handlers see later
			// changes made to it.
			if (CollectionAdded != null)
				CollectionAdded(this, new CollectionEventArgs(li));
		}

		private event ErrorRaisedHandler CollectionRemoved;

		/// <summary>
		/// Adds a handler of the collection removed event.
		/// </summary>
		public void AttachOnClosed(ErrorRaisedHandler handler)
		{
			CollectionRemoved += handler;
		}

		/// <summary>
		/// Removes a handler of the collection removed event.
		/// </summary>
		public void DetachOnClosed(ErrorRaisedHandler handler)
		{
			CollectionRemoved -= handler;
		}

		/// <summary>
		/// Called when a collection is removed.
		/// </summary>
		protected virtual void OnCollectionRemoved(ICollection li)
		{
			if (CollectionRemoved != null)
				CollectionRemoved(this, new CollectionEventArgs(li));
		}

		private event ErrorRaisedHandler CollectionReset;

		/// <summary>
		/// Adds a handler of the collection reset event.
		/// </summary>
		public void AttachOnResized(ErrorRaisedHandler handler)
		{
			CollectionReset += handler;
		}

		/// <summary>
		/// Removes a handler of the collection reset event.
		/// </summary>
		public void DetachOnResized(ErrorRaisedHandler handler)
		{
			CollectionReset -= handler;
		}

		/// <summary>
		/// Called when a collection is reset.
		/// </summary>
		protected virtual void OnCollectionReset(ICollection li)
		{
			if (CollectionReset != null)
				CollectionReset(this, new CollectionEventArgs(li));
		}
		#endregion

		#region ItemStateEvents

		private event ValueChangedHandler ItemUpdated;

		/// <summary>
		/// Adds a handler of the item updated event.
		/// </summary>
		public void AttachOnOpened(ValueChangedHandler handler)
		{
			ItemUpdated += handler;
		}

		/// <summary>
		/// Removes a handler of the item updated event.
		/// </summary>
		public void DetachOnOpened(ValueChangedHandler handler)
		{
			ItemUpdated -= handler;
		}

		/// <summary>
		/// Called when an item is updated.
		/// </summary>
		protected virtual void OnItemUpdated(IRecord o)
		{
			if (ItemUpdated != null)
				ItemUpdated(this, new App.Core.ItemEventArgs(o));
		}

		private event ValueChangedHandler ItemValidated;

		/// <summary>
		/// Adds a handler of the item validated event.
		/// </summary>
		public void AttachOnStarted(ValueChangedHandler handler)
		{
			ItemValidated += handler;
		}

		/// <summary>
		/// Removes a handler of the item validated event.
		/// </summary>
		public void DetachOnStarted(ValueChangedHandler handler)
		{
			ItemValidated -= handler;
		}

		/// <summary>
		/// Called when an item is validated.
		/// </summary>
		protected virtual void OnItemValidated(IRecord o)
		{
			if (ItemValidated != null)
				ItemValidated(this, new App.Core.ItemEventArgs(o));
		}

		private event ValueChangedHandler ItemStatusChanged;

		/// <summary>
		/// Adds a handler of the item status changed event.
		/// </summary>
		public void AttachOnStopped(ValueChangedHandler handler)
		{
			ItemStatusChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the item status changed event.
		/// </summary>
		public void DetachOnStopped(ValueChangedHandler handler)
		{
			ItemStatusChanged -= handler;
		}

		/// <summary>
		/// Called when the status of an item is changed.
		/// </summary>
		protected virtual void OnItemStatusChanged(IRecord o)
		{
			if (ItemStatusChanged != null)
				ItemStatusChanged(this, new App.Core.ItemEventArgs(o));
		}

		private event ValueChangedHandler ItemCompleted;

		/// <summary>
		/// Adds a handler of the item completed event.
		/// </summary>
		public void AttachOnPaused(ValueChangedHandler handler)
		{
			ItemCompleted += handler;
		}

		/// <summary>
		/// Removes a handler of the item completed event.
		/// </summary>
		public void DetachOnPaused(ValueChangedHandler handler)
		{
			ItemCompleted -= handler;
		}

		/// <summary>
		/// Called when an item is completed.
		/// </summary>
		protected virtual void OnItemCompleted(IRecord o)
		{
			if (ItemCompleted != null)
				ItemCompleted(this, new App.Core.ItemEventArgs(o));
		}

		private event ValueChangedHandler ItemDeleted;

		/// <summary>
		/// Adds a handler of the item deleted event.
		/// </summary>
		public void AttachOnResumed(ValueChangedHandler handler)
		{
			ItemDeleted += handler;
		}

		/// <summary>
		/// Removes a handler of the item deleted event.
		/// </summary>
		public void DetachOnResumed(ValueChangedHandler handler)
		{
			ItemDeleted -= handler;
		}

		/// <summary>
		/// Called when an item is deleted.
		/// </summary>
		protected virtual void OnItemDeleted(IRecord o)
		{
			if (ItemDeleted != null)
				ItemDeleted(this, new App.Core.ItemEventArgs(o));
		}
		#endregion
		#endregion

		#region Notifications

		/// <summary>
		/// These internal entry points let other types in this assembly fire the protected
		/// notifications without subclassing.
		/// </summary>
		internal void NotifyItemAdded(IRecord o)
		{
			OnItemAdded(o);
		}

		internal void NotifyItemRemoved(IRecord o)
		{
			OnItemRemoved(o);
		}

		internal void NotifyItemChanged(IRecord o)
		{
			OnItemChanged(o);
		}

		internal void NotifyCollectionAdded(ICollection li)
		{
			OnCollectionAdded(li);
		}

		internal void NotifyCollectionRemoved(ICollection li)
		{
			OnCollectionRemoved(li);
		}

		internal void NotifyCollectionReset(ICollection li)
		{
			OnCollectionReset(li);
		}

		internal void NotifyItemUpdated(IRecord o)
		{
			OnItemUpdated(o);
		}

		internal void NotifyItemValidated(IRecord o)
		{
			OnItemValidated(o);
		}

		internal void NotifyItemStatusChanged(IRecord o)
		{
			OnItemStatusChanged(o);
		}

		internal void NotifyItemCompleted(IRecord o)
		{
			OnItemCompleted(o);
		}

		internal void NotifyItemDeleted(IRecord o)
		{
			OnItemDeleted(o);
		}
		#endregion
	}
}
