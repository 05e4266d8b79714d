using System;
using App.Tabs;
using Collections;
using Commands;
using Diagrams.Parameters;

namespace Diagrams.Styles
{
	/// <summary>
	/// Abstract observable model of a diagram element.
	/// </summary>
	public abstract class ObservableModel : ObservableItem
	{

		/// <summary>
		/// Each delegate field is written only by its Add/Remove pair; null means no handlers are
		/// registered.
		/// </summary>
		private System.EventHandler paletteChanging;

		private System.EventHandler paletteChanged;

		private short priority;

		private System.EventHandler priorityChanging;

		private System.EventHandler priorityChanged;

		private bool isActive;

		private System.EventHandler isActiveChanging;

		private System.EventHandler isActiveChanged;

		private bool isVisible;

		private System.EventHandler isVisibleChanging;

		private System.EventHandler isVisibleChanged;

		private string title;

		private System.EventHandler titleChanging;

		private System.EventHandler titleChanged;

		/// <summary>
		/// null means no parent; Detach sets it to null while the element is unlocked.
		/// </summary>
		private Node parent;

		/// <summary>
		/// Set while a refresh is pending. Cleared once Refreshed has been raised, or by Detach.
		/// </summary>
		private bool updateRequested;


		private System.EventHandler parentChanging;

		private System.EventHandler parentChanged;

		private System.EventHandler detaching;

		private System.EventHandler refreshed;

		/// <summary>
		/// Raised with the BindingChange collected by Bind.
		/// </summary>
		private CursorHandler bindingChanged;

		private System.EventHandler batchStarting;

		private System.EventHandler batchEnded;

        /// <summary>
        /// Get the children.
        /// </summary>
        public abstract ChangingSourceBase GetChildren();

        /// <summary>
        /// Get the content.
        /// </summary>
        public abstract IShapeProperties GetContent();

        /// <summary>
        /// Get the renderer.
        /// </summary>
        public abstract ISegmentList GetRenderer();

        /// <summary>
        /// Get the active palette.
        /// </summary>
		public DisplayMode GetActivePalette()
		{
			return this.activePalette;
		}

        /// <summary>
        /// Set the active palette.
        /// </summary>
		public void SetActivePalette(DisplayMode value)
		{
			// An equal value raises nothing and leaves the lock state as it is.
			if (this.activePalette != value)
			{
				// The batch makes binding changes made by the palette handlers raise once, after
				// PaletteChanged, and holds any refresh until then.
				this.BeginBatch();
				this.OnPaletteChanging(EventArgs.Empty);
				this.activePalette = value;
				// Unlocking makes the element eligible for Detach, which the closing EndBatch
				// reaches through ProcessBindings. This holds unless the element is locked again,
				// for example by SetParent, before the outermost batch ends.
				this.Unlock();
				this.OnPaletteChanged(EventArgs.Empty);
				this.EndBatch();
			}
		}

        /// <summary>
        /// Adds a handler raised when the active palette changes.
        /// </summary>
		public void AddPaletteChanging(EventHandler handler)
		{
			// Lock-free add: read the field, build the combined list, and store it only if the
			// field still holds what was read; otherwise retry with the newer value. Adding the
			// same handler twice makes it run twice.
			System.EventHandler eventHandler = this.paletteChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				// CompareExchange returns the value the field held before the call. It equals
				// eventHandler2 only when the store took place.
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.paletteChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the active palette changes.
        /// </summary>
		public void RemovePaletteChanging(EventHandler handler)
		{
			// Same retry loop as the add. Delegate.Remove drops the last matching entry; a handler
			// that is not registered leaves the list unchanged.
			System.EventHandler eventHandler = paletteChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.paletteChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Adds a handler raised when the active palette has been changed.
        /// </summary>
		public void AddPaletteChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = paletteChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.paletteChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the active palette has been changed.
        /// </summary>
		public void RemovePaletteChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = paletteChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.paletteChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Raises the PaletteChanging event.
        /// </summary>
		protected virtual void OnPaletteChanging(EventArgs e)
		{
			// Handlers run synchronously on the calling thread, in the order they were added.
			if (this.paletteChanging != null)
			{
				this.paletteChanging(this, e);
			}
		}

        /// <summary>
        /// Raises the PaletteChanged event.
        /// </summary>
		protected virtual void OnPaletteChanged(EventArgs e)
		{
			if (this.paletteChanged != null)
			{
				this.paletteChanged(this, e);
			}
		}

        /// <summary>
        /// Get the priority.
        /// </summary>
		public short GetPriority()
		{
			return this.priority;
		}

        /// <summary>
        /// Set the priority.
        /// </summary>
		public void SetPriority(short value)
		{
			// Unlike SetActivePalette, no batch is opened and the lock state is not touched.
			if (this.priority != value)
			{
				// Changing is raised before the field is written, so its handlers still read the
				// old value through the getter; Changed handlers read the new one.
				this.OnPriorityChanging(EventArgs.Empty);
				this.priority = value;
				this.OnPriorityChanged(EventArgs.Empty);
			}
		}

        /// <summary>
        /// Adds a handler raised when the priority changes.
        /// </summary>
		public void AddPriorityChanging(EventHandler handler)
		{
			System.EventHandler eventHandler = this.priorityChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.priorityChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the priority changes.
        /// </summary>
		public void RemovePriorityChanging(EventHandler handler)
		{
			System.EventHandler eventHandler = priorityChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.priorityChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Adds a handler raised when the priority has been changed.
        /// </summary>
		public void AddPriorityChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = this.priorityChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.priorityChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the priority has been changed.
        /// </summary>
		public void RemovePriorityChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = priorityChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.priorityChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Raises the PriorityChanging event.
        /// </summary>
		protected virtual void OnPriorityChanging(EventArgs e)
		{
			if (this.priorityChanging != null)
			{
				this.priorityChanging(this, e);
			}
		}

        /// <summary>
        /// Raises the PriorityChanged event.
        /// </summary>
		protected virtual void OnPriorityChanged(EventArgs e)
		{
			if (this.priorityChanged != null)
			{
				this.priorityChanged(this, e);
			}
		}

        /// <summary>
        /// Get the boolean value indicating whether the element is active.
        /// </summary>
		public bool GetIsActive()
		{
			return this.isActive;
		}

        /// <summary>
        /// Set the boolean value indicating whether the element is active.
        /// </summary>
		public void SetIsActive(bool value)
		{
			// Same order as the other setters: Changing handlers see the old flag, Changed
			// handlers the new one. No batch, lock or refresh is involved.
			if (this.isActive != value)
			{
				this.OnIsActiveChanging(EventArgs.Empty);
				this.isActive = value;
				this.OnIsActiveChanged(EventArgs.Empty);
			}
		}

        /// <summary>
        /// Adds a handler raised when the boolean value indicating whether the element is active changes.
        /// </summary>
        public void AddIsActiveChanging(EventHandler handler)
		{
			System.EventHandler eventHandler = this.isActiveChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.isActiveChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the boolean value indicating whether the element is active changes.
        /// </summary>
		public void RemoveIsActiveChanging(EventHandler handler)
		{
			System.EventHandler eventHandler = isActiveChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.isActiveChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Adds a handler raised when the boolean value indicating whether the element is active has been changed.
        /// </summary>
		public void AddIsActiveChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = this.isActiveChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.isActiveChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the boolean value indicating whether the element is active has been changed.
        /// </summary>
		public void RemoveIsActiveChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = isActiveChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.isActiveChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Raises the IsActiveChanging event.
        /// </summary>
		protected virtual void OnIsActiveChanging(EventArgs e)
		{
			if (this.isActiveChanging != null)
			{
				this.isActiveChanging(this, e);
			}
		}

        /// <summary>
        /// Raises the IsActiveChanged event.
        /// </summary>
		protected virtual void OnIsActiveChanged(EventArgs e)
		{
			if (this.isActiveChanged != null)
			{
				this.isActiveChanged(this, e);
			}
		}

        /// <summary>
        /// Get the boolean value indicating whether the element is visible.
        /// </summary>
		public bool GetIsVisible()
		{
			return this.isVisible;
		}

        /// <summary>
        /// Set the boolean value indicating whether the element is visible.
        /// </summary>
		public void SetIsVisible(bool value)
		{
			if (this.isVisible != value)
			{
				this.OnIsVisibleChanging(EventArgs.Empty);
				this.isVisible = value;
				this.OnIsVisibleChanged(EventArgs.Empty);
			}
		}

        /// <summary>
        /// Adds a handler raised when the boolean value indicating whether the element is visible changes.
        /// </summary>
		public void AddIsVisibleChanging(EventHandler handler)
		{
			System.EventHandler eventHandler = this.isVisibleChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.isVisibleChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the boolean value indicating whether the element is visible changes.
        /// </summary>
		public void RemoveIsVisibleChanging(EventHandler handler)
		{
			System.EventHandler eventHandler = isVisibleChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.isVisibleChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Adds a handler raised when the boolean value indicating whether the element is visible has been changed.
        /// </summary>
		public void AddIsVisibleChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = this.isVisibleChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.isVisibleChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the boolean value indicating whether the element is visible has been changed.
        /// </summary>
		public void RemoveIsVisibleChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = isVisibleChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.isVisibleChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Raises the IsVisibleChanging event.
        /// </summary>
		protected virtual void OnIsVisibleChanging(EventArgs e)
		{
			if (this.isVisibleChanging != null)
			{
				this.isVisibleChanging(this, e);
			}
		}

        /// <summary>
        /// Raises the IsVisibleChanged event.
        /// </summary>
		protected virtual void OnIsVisibleChanged(EventArgs e)
		{
			if (this.isVisibleChanged != null)
			{
				this.isVisibleChanged(this, e);
			}
		}

        /// <summary>
        /// Get the element title.
        /// </summary>
		public string GetTitle()
		{
			return this.title;
		}

        /// <summary>
        /// Set the element title.
        /// </summary>
		public void SetTitle(string value)
		{
			// string != compares by value. An equal title in a different string instance raises
			// nothing, while null and an empty title count as different.
			if (this.title != value)
			{
				this.OnTitleChanging(EventArgs.Empty);
				this.title = value;
				this.OnTitleChanged(EventArgs.Empty);
			}
		}

        /// <summary>
        /// Adds a handler raised when the element title changes.
        /// </summary>
		public void AddTitleChanging(EventHandler handler)
		{
			System.EventHandler eventHandler = this.titleChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.titleChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the element title changes.
        /// </summary>
		public void RemoveTitleChanging(EventHandler handler)
		{
			System.EventHandler eventHandler = titleChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.titleChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Adds a handler raised when the element title has been changed.
        /// </summary>
		public void AddTitleChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = this.titleChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.titleChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the element title has been changed.
        /// </summary>
		public void RemoveTitleChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = titleChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.titleChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Raises the TitleChanging event.
        /// </summary>
		protected virtual void OnTitleChanging(EventArgs e)
		{
			if (this.titleChanging != null)
			{
				this.titleChanging(this, e);
			}
		}

        /// <summary>
        /// Raises the TitleChanged event.
        /// </summary>
		protected virtual void OnTitleChanged(EventArgs e)
		{
			if (this.titleChanged != null)
			{
				this.titleChanged(this, e);
			}
		}

        /// <summary>
        /// Get the parent node.
        /// </summary>
		public Node GetParent()
		{
			return this.parent;
		}

        /// <summary>
        /// Set the parent node.
        /// </summary>
		public void SetParent(Node value)
		{
			// Whichever branch runs, the element ends locked and an update is requested. Assigning
			// the same parent to a locked element is the only call that does nothing.
			if (this.parent != value)
			{
				if (this.isLocked)
				{
					this.OnParentChanging(EventArgs.Empty);
					this.parent = value;
					this.OnParentChanged(EventArgs.Empty);
					// Outside a batch the update is processed at once and raises Refreshed; inside
					// one it waits for the outermost EndBatch.
					this.RequestUpdate();
					return;
				}
				this.OnParentChanging(EventArgs.Empty);
				this.parent = value;
				// The lock is set directly before ParentChanged, so its handlers already see the
				// element locked. OnLocked runs only after them.
				this.isLocked = true;
				this.OnParentChanged(EventArgs.Empty);
				this.OnLocked(EventArgs.Empty);
				this.RequestUpdate();
				return;
			}
			else if (!this.isLocked)
			{
				// Same parent on an unlocked element: it is only locked and an update requested,
				// with no parent events.
				this.isLocked = true;
				this.OnLocked(EventArgs.Empty);
				this.RequestUpdate();
			}
		}

		/// <summary>
        /// Indicates whether the element is locked.
        /// </summary>
		private bool isLocked = true;

        /// <summary>
        /// Adds a handler raised when the parent node changes.
        /// </summary>
		public void AddParentChanging(EventHandler handler)
		{
			System.EventHandler eventHandler = this.parentChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.parentChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the parent node changes.
        /// </summary>
		public void RemoveParentChanging(EventHandler handler)
		{
			System.EventHandler eventHandler = parentChanging;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.parentChanging, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Adds a handler raised when the parent node has been changed.
        /// </summary>
		public void AddParentChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = this.parentChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.parentChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the parent node has been changed.
        /// </summary>
		public void RemoveParentChanged(EventHandler handler)
		{
			System.EventHandler eventHandler = this.parentChanged;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.parentChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Raises the ParentChanging event.
        /// </summary>
		protected virtual void OnParentChanging(EventArgs e)
		{
			if (this.parentChanging != null)
			{
				this.parentChanging(this, e);
			}
		}

        /// <summary>
        /// Raises the ParentChanged event.
        /// </summary>
		protected virtual void OnParentChanged(EventArgs e)
		{
			if (this.parentChanged != null)
			{
				this.parentChanged(this, e);
			}
		}

        /// <summary>
        /// Performs additional custom processes after the element is locked.
        /// </summary>
		protected virtual void OnLocked(EventArgs e)
		{
		}

        /// <summary>
        /// Performs additional custom processes after the element is unlocked.
        /// </summary>
		protected virtual void OnUnlocked(EventArgs e)
		{
		}

        /// <summary>
        /// Unlocks the element.
        /// </summary>
		public void Unlock()
		{
			if (this.isLocked)
			{
				this.isLocked = false;
				this.OnUnlocked(EventArgs.Empty);
			}
		}

        /// <summary>
        /// Locks the element.
        /// </summary>
		public void Lock()
		{
			if (!this.isLocked)
			{
				this.isLocked = true;
				this.OnLocked(EventArgs.Empty);
			}
		}

        /// <summary>
        /// Requests the element to be refreshed.
        /// </summary>
		public void RequestUpdate()
		{
			// The flag merges requests. While one is pending, for example inside a batch, later
			// calls do nothing and the outermost EndBatch raises a single Refreshed.
			if (!this.updateRequested)
			{
				this.updateRequested = true;
				this.ProcessRefresh();
			}
		}

        /// <summary>
        /// Detaches the unlocked element from its parent node.
        /// </summary>
		public void Detach()
		{
			// Runs only outside any batch and only while unlocked. Inside a batch the detach waits
			// for the outermost EndBatch, which reaches it through ProcessBindings and
			// ProcessRefresh. A new element starts locked, so this does nothing until Unlock is
			// called.
			if (this.batchDepth == 0 && !this.isLocked)
			{
				// The batch holds back binding changes and the refresh requested by detaching
				// handlers and by SetParent until the detach is finished.
				this.BeginBatch();
				this.OnDetaching(EventArgs.Empty);
				// Detaching handlers may lock the element. The parent is then kept, but the
				// element still ends locked below.
				if (!this.isLocked)
				{
					this.SetParent(null);
				}
				// SetParent(null) above requested an update inside this batch. Clearing the flag
				// keeps the closing EndBatch from raising Refreshed for the detach. Any update
				// already pending, including the one that led ProcessRefresh here, is dropped too.
				// Locking makes the Detach calls reached from that EndBatch return at once.
				this.isLocked = true;
				this.updateRequested = false;
				this.EndBatch();
			}
		}

        /// <summary>
        /// Adds a handler raised when the element is detached.
        /// </summary>
		public void AddDetaching(EventHandler handler)
		{
			System.EventHandler eventHandler = this.detaching;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.detaching, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the element is detached.
        /// </summary>
		public void RemoveDetaching(EventHandler handler)
		{
			System.EventHandler eventHandler = this.detaching;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.detaching, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Adds a handler raised when the element has been refreshed.
        /// </summary>
		public void AddRefreshed(EventHandler handler)
		{
			System.EventHandler eventHandler = refreshed;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.refreshed, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when the element has been refreshed.
        /// </summary>
		public void RemoveRefreshed(EventHandler handler)
		{
			System.EventHandler eventHandler = refreshed;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.refreshed, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Adds a handler raised when the bindings of the element have been changed.
        /// </summary>
		public void AddBindingChanged(CursorHandler handler)
		{
			// Same lock-free pattern as the EventHandler events, typed to CursorHandler.
			CursorHandler changed = this.bindingChanged;
			CursorHandler changed2;
			do
			{
				changed2 = changed;
				CursorHandler value2 = (CursorHandler)System.Delegate.Combine(changed2, handler);
				changed = System.Threading.Interlocked.CompareExchange<CursorHandler>(ref this.bindingChanged, value2, changed2);
			}
			while (changed != changed2);
		}

        /// <summary>
        /// Removes a handler raised when the bindings of the element have been changed.
        /// </summary>
		public void RemoveBindingChanged(CursorHandler handler)
		{
			CursorHandler changed = bindingChanged;
			CursorHandler changed2;
			do
			{
				changed2 = changed;
				CursorHandler value2 = (CursorHandler)System.Delegate.Remove(changed2, handler);
				changed = System.Threading.Interlocked.CompareExchange<CursorHandler>(ref this.bindingChanged, value2, changed2);
			}
			while (changed != changed2);
		}

        /// <summary>
        /// Raises the Detaching event.
        /// </summary>
		protected virtual void OnDetaching(EventArgs e)
		{
			if (this.detaching != null)
			{
				this.detaching(this, e);
			}
		}

        /// <summary>
        /// Raises the Refreshed event.
        /// </summary>
		protected virtual void OnRefreshed(EventArgs e)
		{
			if (this.refreshed != null)
			{
				this.refreshed(this, e);
			}
		}

        /// <summary>
        /// Raises the BindingChanged event.
        /// </summary>
		protected virtual void OnBindingChanged(BindingChange e)
		{
			if (this.bindingChanged != null)
			{
				this.bindingChanged(this, e);
			}
		}

        /// <summary>
        /// Records a binding change of the element.
        /// </summary>
		public void Bind(ModeKind action)
		{
			// A pending change exists while a batch is open or while BindingChanged handlers run.
			// The new action is merged into it instead of raising a second event. Example: inside
			// one batch, Bind(a) then Bind(b, 2, 3) gives one change, built by Create and extended
			// by Append, raised once when the outermost batch ends.
			if (this.pendingChange != null)
			{
				this.pendingChange = this.pendingChange.Append(action);
				return;
			}
			// Outside a batch ProcessBindings raises this change at once and clears it; inside one
			// it stays pending.
			this.pendingChange = BindingChange.Create(this, action);
			this.ProcessBindings();
		}

        /// <summary>
        /// Records a binding change in a range of the element.
        /// </summary>
		public void Bind(ModeKind action, int index, int count)
		{
			// Same merging rule as Bind(action); index and count go to Create or Append as given.
			if (this.pendingChange != null)
			{
				this.pendingChange = this.pendingChange.Append(action, index, count);
				return;
			}
			this.pendingChange = BindingChange.Create(this, action, index, count);
			this.ProcessBindings();
		}

		/// <summary>
        /// The nesting depth of the open batches.
        /// </summary>
		private int batchDepth;

        /// <summary>Gets the boolean value indicating whether no batch is open.</summary>
		public bool GetIsIdle()
		{
			return this.batchDepth == 0;
		}

        /// <summary>
        /// Adds a handler raised when a batch of changes starts.
        /// </summary>
		public void AddBatchStarting(EventHandler handler)
		{
			System.EventHandler eventHandler = batchStarting;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.batchStarting, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when a batch of changes starts.
        /// </summary>
		public void RemoveBatchStarting(EventHandler handler)
		{
			System.EventHandler eventHandler = batchStarting;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.batchStarting, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Adds a handler raised when a batch of changes has ended.
        /// </summary>
		public void AddBatchEnded(EventHandler handler)
		{
			System.EventHandler eventHandler = batchEnded;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.batchEnded, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Removes a handler raised when a batch of changes has ended.
        /// </summary>
		public void RemoveBatchEnded(EventHandler handler)
		{
			System.EventHandler eventHandler = batchEnded;
			System.EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.batchEnded, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

        /// <summary>
        /// Raises the BatchStarting event.
        /// </summary>
		protected virtual void OnBatchStarting(EventArgs e)
		{
			if (this.batchStarting != null)
			{
				this.batchStarting(this, e);
			}
		}

        /// <summary>
        /// Raises the BatchEnded event.
        /// </summary>
		protected virtual void OnBatchEnded(EventArgs e)
		{
			if (this.batchEnded != null)
			{
				this.batchEnded(this, e);
			}
		}

        /// <summary>
        /// Begins a batch of changes.
        /// </summary>
		public void BeginBatch()
		{
			// Post-increment: only the step from 0 to 1 raises BatchStarting, and its handlers
			// already see GetIsIdle return false. Example: Begin, Begin, End, End raises one
			// BatchStarting and one BatchEnded.
			if (this.batchDepth++ == 0)
			{
				this.OnBatchStarting(EventArgs.Empty);
			}
		}

        /// <summary>
        /// Ends a batch of changes.
        /// </summary>
		public void EndBatch()
		{
			// Each EndBatch must match an earlier BeginBatch. Only the call that brings the depth
			// back to 0 processes anything.
			int num = this.batchDepth - 1;
			this.batchDepth = num;
			if (num == 0)
			{
				// Bindings are raised first, then the refresh, then BatchEnded, so BatchEnded
				// handlers see both done. The depth is already 0, so a refresh requested by a
				// BatchEnded handler is raised at once.
				this.ProcessBindings();
				this.ProcessRefresh();
				this.OnBatchEnded(EventArgs.Empty);
			}
		}

        /// <summary>
        /// Processes the pending changes when no batch is open.
        /// </summary>
		public void Flush()
		{
			// Inside a batch this does nothing. The outermost EndBatch does the same work and also
			// raises BatchEnded.
			if (this.batchDepth == 0)
			{
				this.ProcessBindings();
				this.ProcessRefresh();
			}
		}

        /// <summary>
        /// Processes a requested refresh.
        /// </summary>
		private void ProcessRefresh()
		{
			if (this.batchDepth == 0)
			{
				// Detach runs before the refresh. When it detaches an unlocked element it clears
				// updateRequested, so this pass raises no Refreshed: an unlocked element is
				// detached instead of refreshed.
				this.Detach();
				if (this.updateRequested)
				{
					this.OnRefreshed(EventArgs.Empty);
					// The flag is cleared only after the handlers return. A RequestUpdate made
					// from a Refreshed handler finds it still set and raises no second Refreshed.
					this.updateRequested = false;
				}
			}
		}

        /// <summary>
        /// Processes the pending binding change.
        /// </summary>
		private void ProcessBindings()
		{
			if (this.batchDepth == 0)
			{
				if (this.pendingChange != null)
				{
					// pendingChange is cleared only after the handlers return. Bind calls made
					// from a BindingChanged handler append to this same change instead of starting
					// a new one.
					this.OnBindingChanged(this.pendingChange);
					this.pendingChange = null;
				}
				// Runs even with no pending change. A Flush or EndBatch therefore detaches an
				// unlocked element here, before ProcessRefresh is reached.
				this.Detach();
			}
		}

        /// <summary>
        /// The binding change waiting to be raised, or <c>null</c>.
        /// </summary>
		private BindingChange pendingChange;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableModel" /> class.
        /// </summary>
		protected ObservableModel()
		{
		}

		/// <summary>
		/// A new element starts with Default. SetActivePalette(DisplayMode.Default) on it raises
		/// nothing and does not unlock it.
		/// </summary>
		private DisplayMode activePalette = DisplayMode.Default;
	}
}
