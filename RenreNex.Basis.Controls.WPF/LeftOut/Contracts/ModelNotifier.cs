using System;

namespace Contracts
{
	/// <summary>
	/// Notifies about changes of the target and of the stock holders attached to the style settings.
	/// </summary>
	public partial class ModelNotifier
	{
		private IRowCollection target;

		private event EventHandler changed;
		private event EventHandler refreshed;

		private event StyleChangedHandler opened;
		private event StyleChangedHandler closed;
		private event StyleChangedHandler started;
		private event StyleChangedHandler stopped;
		private event StyleChangedHandler failed;

		/// <summary>
		/// Returns the target.
		/// </summary>
		public IRowCollection GetTarget()
		{
			return target;
		}

		/// <summary>
		/// Sets the target.
		/// </summary>
		/// <param name="value">The new target.</param>
		public void SetTarget(IRowCollection value)
		{
			// The check compares references, so assigning the same instance raises neither the
			// changing nor the changed notification; casting to object keeps any user-defined
			// equality operator out of the test.
			if ((object)target != (object)value)
			{
				// The changing notification runs while the old target is still stored, so handlers
				// can still read it before it is replaced.
				OnTargetChanging(EventArgs.Empty);
				target = value;
				OnTargetChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Adds a handler of the Changed event.
		/// </summary>
		public void AddChanged(EventHandler handler)
		{
			changed += handler;
		}

		/// <summary>
		/// Removes a handler of the Changed event.
		/// </summary>
		public void RemoveChanged(EventHandler handler)
		{
			changed -= handler;
		}

		/// <summary>
		/// Adds a handler of the Refreshed event.
		/// </summary>
		public void AddRefreshed(EventHandler handler)
		{
			refreshed += handler;
		}

		/// <summary>
		/// Removes a handler of the Refreshed event.
		/// </summary>
		public void RemoveRefreshed(EventHandler handler)
		{
			refreshed -= handler;
		}

		/// <summary>
		/// A null settings object is ignored, so attaching or detaching nothing is a no-op.
		/// </summary>
		private void AttachStyle(IStyleSettings settings)
		{
			if (settings != null)
			{
				// Each call builds a new delegate, but delegates to the same method on the same
				// instance compare equal, so the matching removal in DetachStyle still unhooks it.
				settings.AddValueChanged(new EventHandler(this.OnStyleValueChanged));
				settings.AddLabelChanged(new EventHandler(this.OnStyleLabelChanged));
				// Holder events raised while attaching style settings carry notify set to false,
				// unlike the true passed from the label and value handlers.
				this.AttachHolder(settings.GetBorder(), false);
			}
		}

		private void DetachStyle(IStyleSettings settings)
		{
			if (settings != null)
			{
				settings.RemoveValueChanged(new EventHandler(this.OnStyleValueChanged));
				settings.RemoveLabelChanged(new EventHandler(this.OnStyleLabelChanged));
				this.DetachHolder(settings.GetBorder(), false);
			}
		}

		/// <summary>
		/// A value change detaches the border holder and reports it with notify set to true.
		/// </summary>
		private void OnStyleValueChanged(object sender, EventArgs e)
		{
			IStyleSettings settings = (IStyleSettings)sender;
			// The border is read at the time of the event, so the holder detached here is whatever
			// the settings return now.
			this.DetachHolder(settings.GetBorder(), true);
		}

		/// <summary>
		/// A label change attaches the current border holder and reports it with notify set to
		/// true.
		/// </summary>
		private void OnStyleLabelChanged(object sender, EventArgs e)
		{
			IStyleSettings settings = (IStyleSettings)sender;
			this.AttachHolder(settings.GetBorder(), true);
		}

		/// <summary>
		/// The holder must be an SfmElements.Equation, or the cast throws InvalidCastException
		/// before any handler is added.
		/// </summary>
		private void AttachHolder(IStockHolder holder, bool notify)
		{
			if (holder != null)
			{
				((global::SfmElements.Equation)holder).AddStarted(new EventHandler(this.OnHolderStarted));
				((global::SfmElements.Equation)holder).AddStopped(new EventHandler(this.OnHolderStopped));
				((global::SfmElements.Equation)holder).AddFailed(new EventHandler(this.OnHolderFailed));
				// Opened is raised only after all three holder handlers are in place.
				this.OnOpened(CreateEventArgs(holder, notify));
			}
		}

		/// <summary>
		/// Removal mirrors AttachHolder, so the same cast rule applies and Closed is raised after
		/// all three handlers are removed.
		/// </summary>
		private void DetachHolder(IStockHolder holder, bool notify)
		{
			if (holder != null)
			{
				((global::SfmElements.Equation)holder).RemoveStarted(new EventHandler(this.OnHolderStarted));
				((global::SfmElements.Equation)holder).RemoveStopped(new EventHandler(this.OnHolderStopped));
				((global::SfmElements.Equation)holder).RemoveFailed(new EventHandler(this.OnHolderFailed));
				this.OnClosed(CreateEventArgs(holder, notify));
			}
		}

		/// <summary>
		/// The sender must implement IStockHolder, or the cast throws.
		/// </summary>
		private void OnHolderStarted(object sender, EventArgs e)
		{
			IStockHolder holder = (IStockHolder)sender;
			this.OnStarted(CreateEventArgs(holder, true));
		}

		private void OnHolderStopped(object sender, EventArgs e)
		{
			IStockHolder holder = (IStockHolder)sender;
			this.OnStopped(CreateEventArgs(holder, true));
		}

		private void OnHolderFailed(object sender, EventArgs e)
		{
			IStockHolder holder = (IStockHolder)sender;
			this.OnFailed(CreateEventArgs(holder, true));
		}

		/// <summary>
		/// Adds a handler of the Opened event.
		/// </summary>
		public void AddOpened(StyleChangedHandler handler)
		{
			opened += handler;
		}

		/// <summary>
		/// Removes a handler of the Opened event.
		/// </summary>
		public void RemoveOpened(StyleChangedHandler handler)
		{
			opened -= handler;
		}

		/// <summary>
		/// Adds a handler of the Closed event.
		/// </summary>
		public void AddClosed(StyleChangedHandler handler)
		{
			closed += handler;
		}

		/// <summary>
		/// Removes a handler of the Closed event.
		/// </summary>
		public void RemoveClosed(StyleChangedHandler handler)
		{
			closed -= handler;
		}

		/// <summary>
		/// Adds a handler of the Started event.
		/// </summary>
		public void AddStarted(StyleChangedHandler handler)
		{
			started += handler;
		}

		/// <summary>
		/// Removes a handler of the Started event.
		/// </summary>
		public void RemoveStarted(StyleChangedHandler handler)
		{
			started -= handler;
		}

		/// <summary>
		/// Adds a handler of the Stopped event.
		/// </summary>
		public void AddStopped(StyleChangedHandler handler)
		{
			stopped += handler;
		}

		/// <summary>
		/// Removes a handler of the Stopped event.
		/// </summary>
		public void RemoveStopped(StyleChangedHandler handler)
		{
			stopped -= handler;
		}

		/// <summary>
		/// Adds a handler of the Failed event.
		/// </summary>
		public void AddFailed(StyleChangedHandler handler)
		{
			failed += handler;
		}

		/// <summary>
		/// Removes a handler of the Failed event.
		/// </summary>
		public void RemoveFailed(StyleChangedHandler handler)
		{
			failed -= handler;
		}

		/// <summary>
		/// Raises the Opened event.
		/// </summary>
		protected virtual void OnOpened(SubdomainEventArgs e)
		{
			// Raising only when a handler exists avoids a NullReferenceException on an empty
			// event; the same pattern guards the other raisers.
			if (opened != null)
			{
				opened.Invoke(this, e);
			}
		}

		/// <summary>
		/// Raises the Closed event.
		/// </summary>
		protected virtual void OnClosed(SubdomainEventArgs e)
		{
			if (closed != null)
			{
				closed.Invoke(this, e);
			}
		}

		/// <summary>
		/// Raises the Started event.
		/// </summary>
		protected virtual void OnStarted(SubdomainEventArgs e)
		{
			if (started != null)
			{
				started.Invoke(this, e);
			}
		}

		/// <summary>
		/// Raises the Stopped event.
		/// </summary>
		protected virtual void OnStopped(SubdomainEventArgs e)
		{
			if (stopped != null)
			{
				stopped.Invoke(this, e);
			}
		}

		/// <summary>
		/// Raises the Failed event.
		/// </summary>
		protected virtual void OnFailed(SubdomainEventArgs e)
		{
			if (failed != null)
			{
				failed.Invoke(this, e);
			}
		}

		/// <summary>
		/// Wraps the holder and the notify flag in one event argument object.
		/// </summary>
		private static SubdomainEventArgs CreateEventArgs(IStockHolder holder, bool notify)
		{
			return new SubdomainEventArgs(holder, notify);
		}
	}
}
