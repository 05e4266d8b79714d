using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

using Abstractions;
using Bindings;

namespace App.Graphing
{
	/// <summary>
	/// Represents a plot.
	/// </summary>
	public abstract partial class ChartComponent : IDisplayProvider
	{
		private EventHandler changing;
		private EventHandler changed;
		private short weight;
		private EventHandler precisionChanging;
		private EventHandler precisionChanged;
		private bool visible;
		private EventHandler enabledChanging;
		private EventHandler enabledChanged;
		private bool enabled;
		private EventHandler visibleChanging;
		private EventHandler visibleChanged;
		private string caption;
		private EventHandler titleChanging;
		private EventHandler titleChanged;
		private bool refreshRequested = false;
		private EventHandler refreshing;
		private EventHandler rendered;
		private EventHandler activated;
		private EventHandler refreshed;
		private SelectHandler applying;
		private int updateCount;
		private EventHandler updateBegun;
		private EventHandler updateEnded;
		private ChangeEventArgs pendingChange;
		/// <summary>
		/// Plot type starts as TimeSeries, so calling SetKind with TimeSeries on a fresh instance
		/// raises no events and does not resume the component.
		/// </summary>
		private Units plotType = Units.TimeSeries;
		/// <summary>
		/// The component starts suspended; the first real plot type change resumes it through
		/// SetKind.
		/// </summary>
		private bool suspended = true;
		
		/// <summary>
		/// Returns the axes.
		/// </summary>
		public abstract IAnimatable Axes();
		
		/// <summary>
		/// Returns the legend.
		/// </summary>
		public abstract IShapeCollection Legend();
		
		/// <summary>
		/// Gets the plot type.
		/// </summary>
		public Units GetSelectedItem()
		{
			return this.plotType;
		}

		/// <summary>
		/// Sets the plot type.
		/// </summary>
		public void SetKind(Units value)
		{
			// Setting the current kind again is a no-op, so no events fire and no batch is opened.
			if (this.plotType != value)
			{
				// Opens an update batch so that pending changes raised by handlers or by Resume
				// are applied once, at the matching Measure call below, rather than one by one.
				this.Refresh();
				this.OnChanging(EventArgs.Empty);
				this.plotType = value;
				// Resume runs while the batch is still open, so OnResumed overrides may queue
				// changes without forcing an immediate redraw.
				this.Resume();
				this.OnChanged(EventArgs.Empty);
				// Closes the batch opened above; if this was the outermost batch, pending changes
				// are applied and the component is invalidated here.
				this.Measure();
			}
		}

		/// <summary>
		/// Adds a handler invoked when the plot type is changing.
		/// </summary>
		public void AddChanging(EventHandler value)
		{
			// Lock-free subscription: the handler list is rebuilt and swapped in only if no other
			// thread replaced it meanwhile, otherwise the loop retries with the newer list.
			EventHandler preHandler = this.changing;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.changing, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the plot type is changing.
		/// </summary>
		public void RemoveChanging(EventHandler value)
		{
			// Same retry scheme as adding; removing a handler that was never added leaves the list
			// unchanged and still ends the loop.
			EventHandler preHandler = this.changing;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.changing, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}
		
		/// <summary>
		/// Adds a handler invoked when the plot type has been changed.
		/// </summary>
		public void AddChanged(EventHandler value)
		{
			EventHandler preHandler = this.changed;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.changed, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the plot type has been changed.
		/// </summary>
		public void RemoveChanged(EventHandler value)
		{
			EventHandler preHandler = this.changed;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.changed, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}
		
		/// <summary>
		/// Is invoked when the plot type is changing.
		/// </summary>
		protected virtual void OnChanging(EventArgs e)
		{
			if (this.changing != null) 
			{
				this.changing(this, e);
			}
		}
		
		/// <summary>
		/// Is invoked when the plot type has been changed.
		/// </summary>
		protected virtual void OnChanged(EventArgs e)
		{
			if (this.changed != null) 
			{
				this.changed(this, e);
			}
		}
		
		/// <summary>
		/// Gets the weight.
		/// </summary>
		public short GetWeight()
		{
			return this.weight;
		}

		/// <summary>
		/// Sets the weight.
		/// </summary>
		public void SetPrecision(short value)
		{
			if (this.weight != value)
			{
				this.OnPrecisionChanging(EventArgs.Empty);
				this.weight = value;
				this.OnPrecisionChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Adds a handler invoked when the weight is changing.
		/// </summary>
		public void AddPrecisionChanging(EventHandler value)
		{
			EventHandler preHandler = this.precisionChanging;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.precisionChanging, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the weight is changing.
		/// </summary>
		public void RemovePrecisionChanging(EventHandler value)
		{
			EventHandler preHandler = this.precisionChanging;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.precisionChanging, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Adds a handler invoked when the weight has been changed.
		/// </summary>
		public void AddPrecisionChanged(EventHandler value)
		{
			EventHandler preHandler = this.precisionChanged;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.precisionChanged, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the weight has been changed.
		/// </summary>
		public void RemovePrecisionChanged(EventHandler value)
		{
			EventHandler preHandler = this.precisionChanged;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.precisionChanged, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}
		
		/// <summary>
		/// Is invoked when the weight is changing.
		/// </summary>
		protected virtual void OnPrecisionChanging(EventArgs e)
		{
			if (this.precisionChanging != null) 
			{
				this.precisionChanging(this, e);
			}
		}
		
		/// <summary>
		/// Is invoked when the weight has been changed.
		/// </summary>
		protected virtual void OnPrecisionChanged(EventArgs e)
		{
			if (this.precisionChanged != null)
			{
				this.precisionChanged(this, e);
			}
		}
		
		/// <summary>
		/// Gets the visibility flag.
		/// </summary>
		public bool GetVisible()
		{
			return this.visible;
		}

		/// <summary>
		/// Sets the visibility flag.
		/// </summary>
		public void SetVisible(bool value)
		{
			if (this.visible != value)
			{
				this.OnEnabledChanging(EventArgs.Empty);
				this.visible = value;
				this.OnEnabledChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Adds a handler invoked when the visibility flag is changing.
		/// </summary>
		public void AddEnabledChanging(EventHandler value)
		{
			EventHandler preHandler = this.enabledChanging;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.enabledChanging, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the visibility flag is changing.
		/// </summary>
		public void RemoveEnabledChanging(EventHandler value)
		{
			EventHandler preHandler = this.enabledChanging;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.enabledChanging, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Adds a handler invoked when the visibility flag has been changed.
		/// </summary>
		public void AddEnabledChanged(EventHandler value)
		{
			EventHandler preHandler = this.enabledChanged;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.enabledChanged, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the visibility flag has been changed.
		/// </summary>
		public void RemoveEnabledChanged(EventHandler value)
		{
			EventHandler preHandler = this.enabledChanged;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.enabledChanged, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}
		
		/// <summary>
		/// Is invoked when the visibility flag is changing.
		/// </summary>
		protected virtual void OnEnabledChanging(EventArgs e)
		{
			if (this.enabledChanging != null)
			{
				this.enabledChanging(this, e);
			}
		}

		/// <summary>
		/// Is invoked when the visibility flag has been changed.
		/// </summary>
		protected virtual void OnEnabledChanged(EventArgs e)
		{
			if (this.enabledChanged != null)
			{
				this.enabledChanged(this, e);
			}
		}

		/// <summary>
		/// Gets the enabled flag.
		/// </summary>
		public bool GetEnabled()
		{
			return this.enabled;
		}

		/// <summary>
		/// Sets the enabled flag.
		/// </summary>
		public void SetEnabled(bool value)
		{
			if (this.enabled != value)
			{
				this.OnVisibleChanging(EventArgs.Empty);
				this.enabled = value;
				this.OnVisibleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Adds a handler invoked when the enabled flag is changing.
		/// </summary>
		public void AddVisibleChanging(EventHandler value)
		{
			EventHandler preHandler = this.visibleChanging;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.visibleChanging, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the enabled flag is changing.
		/// </summary>
		public void RemoveVisibleChanging(EventHandler value)
		{
			EventHandler preHandler = this.visibleChanging;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.visibleChanging, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Adds a handler invoked when the enabled flag has been changed.
		/// </summary>
		public void AddVisibleChanged(EventHandler value)
		{
			EventHandler preHandler = this.visibleChanged;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.visibleChanged, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the enabled flag has been changed.
		/// </summary>
		public void RemoveVisibleChanged(EventHandler value)
		{
			EventHandler preHandler = this.visibleChanged;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.visibleChanged, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Is invoked when the enabled flag is changing.
		/// </summary>
		protected virtual void OnVisibleChanging(EventArgs e)
		{
			if (this.visibleChanging != null)
			{
				this.visibleChanging(this, e);
			}
		}

		/// <summary>
		/// Is invoked when the enabled flag has been changed.
		/// </summary>
		protected virtual void OnVisibleChanged(EventArgs e)
		{
			if (this.visibleChanged != null)
			{
				this.visibleChanged(this, e);
			}
		}

		/// <summary>
		/// Gets the caption.
		/// </summary>
		public string GetCaption()
		{
			return this.caption;
		}

		/// <summary>
		/// Sets the caption.
		/// </summary>
		public void SetCaption(string value)
		{
			if (this.caption != value)
			{
				this.OnTitleChanging(EventArgs.Empty);
				this.caption = value;
				this.OnTitleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Adds a handler invoked when the caption is changing.
		/// </summary>
		public void AddTitleChanging(EventHandler value)
		{
			EventHandler preHandler = this.titleChanging;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.titleChanging, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the caption is changing.
		/// </summary>
		public void RemoveTitleChanging(EventHandler value)
		{
			EventHandler preHandler = this.titleChanging;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.titleChanging, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Adds a handler invoked when the caption has changed.
		/// </summary>
		public void AddTitleChanged(EventHandler value)
		{
			EventHandler preHandler = this.titleChanged;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.titleChanged, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the caption has changed.
		/// </summary>
		public void RemoveTitleChanged(EventHandler value)
		{
			EventHandler preHandler = this.titleChanged;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.titleChanged, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}
		
		/// <summary>
		/// Is invoked when the caption is changing.
		/// </summary>
		protected virtual void OnTitleChanging(EventArgs e)
		{
			if (this.titleChanging != null)
			{
				this.titleChanging(this, e);
			}
		}
		
		/// <summary>
		/// Is invoked when the caption has changed.
		/// </summary>
		protected virtual void OnTitleChanged(EventArgs e)
		{
			if (this.titleChanged != null)
			{
				this.titleChanged(this, e);
			}
		}

		/// <summary>
		/// Adds a handler invoked when the component is refreshing.
		/// </summary>
		public void AddRefreshing(EventHandler value)
		{
			EventHandler preHandler = this.refreshing;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.refreshing, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the component is refreshing.
		/// </summary>
		public void RemoveRefreshing(EventHandler value)
		{
			EventHandler preHandler = this.refreshing;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.refreshing, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Adds a handler invoked when the component has been rendered.
		/// </summary>
		public void AddRendered(EventHandler value)
		{
			EventHandler preHandler = this.rendered;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.rendered, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the component has been rendered.
		/// </summary>
		public void RemoveRendered(EventHandler value)
		{
			EventHandler preHandler = this.rendered;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.rendered, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Adds a handler invoked when the component is activated.
		/// </summary>
		public void AddActivated(EventHandler value)
		{
			EventHandler preHandler = this.activated;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.activated, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the component is activated.
		/// </summary>
		public void RemoveActivated(EventHandler value)
		{
			EventHandler preHandler = this.activated;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.activated, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Adds a handler invoked when the component has been refreshed.
		/// </summary>
		public void AddRefreshed(EventHandler value)
		{
			EventHandler preHandler = this.refreshed;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.refreshed, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when the component has been refreshed.
		/// </summary>
		public void RemoveRefreshed(EventHandler value)
		{
			EventHandler preHandler = this.refreshed;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.refreshed, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}
		
		/// <summary>
		/// Adds a handler invoked when a pending change is applied.
		/// </summary>
		public void AddApplying(SelectHandler value)
		{
			// Same lock-free retry scheme as the EventHandler subscriptions, applied to the
			// SelectHandler list.
			SelectHandler preHandler = this.applying;
			SelectHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				SelectHandler newHandler = (SelectHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.applying, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when a pending change is applied.
		/// </summary>
		public void RemoveApplying(SelectHandler value)
		{
			SelectHandler preHandler = this.applying;
			SelectHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				SelectHandler newHandler = (SelectHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.applying, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Is invoked when the component is refreshing.
		/// </summary>
		protected virtual void OnRefreshing(EventArgs e)
		{
			if (this.refreshing != null)
			{
				this.refreshing(this, e);
			}
		}

		/// <summary>
		/// Is invoked when the component has been rendered.
		/// </summary>
		protected virtual void OnRendered(EventArgs e)
		{
			if (this.rendered != null)
			{
				this.rendered(this, e);
			}
		}
		
		/// <summary>
		/// Is invoked when the component is activated.
		/// </summary>
		protected virtual void OnActivated(EventArgs e)
		{
			if (this.activated != null)
			{
				this.activated(this, e);
			}
		}

		/// <summary>
		/// Is invoked when the component has been refreshed.
		/// </summary>
		protected virtual void OnRefreshed(EventArgs e)
		{
			if (this.refreshed != null)
			{
				this.refreshed(this, e);
			}
		}
		
		/// <summary>
		/// Is invoked when a pending change is applied.
		/// </summary>
		protected virtual void OnApplying(ChangeEventArgs e)
		{
			if (this.applying != null)
			{
				this.applying(this, e);
			}
		}
		
		/// <summary>
		/// Is invoked when the component has been suspended.
		/// </summary>
		protected virtual void OnSuspended(EventArgs e) {}
		
		/// <summary>
		/// Is invoked when the component has been resumed.
		/// </summary>
		protected virtual void OnResumed(EventArgs e) {}
		
		/// <summary>
		/// Resumes the component.
		/// </summary>
		public void Resume()
		{
			// Idempotent: OnResumed fires only on a real transition from suspended to running.
			if (this.suspended)
			{
				this.suspended = false;
				this.OnResumed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Suspends the component.
		/// </summary>
		public void Suspend()
		{
			// Idempotent: OnSuspended fires only on a real transition from running to suspended.
			if (!this.suspended)
			{
				this.suspended = true;
				this.OnSuspended(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Requests refreshing the component.
		/// </summary>
		public void RequestRefresh()
		{
			// Repeated requests coalesce: only the first sets the flag, and later ones do nothing
			// until the flag is cleared after OnRefreshed.
			if (!this.refreshRequested)
			{
				this.refreshRequested = true;
				// Inside an update batch this call does nothing, and the flag stays set so the
				// deferred refresh is reported when the outermost batch ends.
				this.DoInvalidateGraphics();
			}
		}

		/// <summary>
		/// Adds a handler invoked when an update has begun.
		/// </summary>
		public void AddUpdateBegun(EventHandler value)
		{
			EventHandler preHandler = this.updateBegun;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.updateBegun, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when an update has begun.
		/// </summary>
		public void RemoveUpdateBegun(EventHandler value)
		{
			EventHandler preHandler = this.updateBegun;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.updateBegun, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Is invoked when an update has begun.
		/// </summary>
		protected virtual void OnUpdateBegun(EventArgs e)
		{
			if (this.updateBegun != null)
			{
				this.updateBegun(this, e);
			}
		}

		/// <summary>
		/// Adds a handler invoked when an update has ended.
		/// </summary>
		public void AddUpdateEnded(EventHandler value)
		{
			EventHandler preHandler = this.updateEnded;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.updateEnded, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Removes a handler invoked when an update has ended.
		/// </summary>
		public void RemoveUpdateEnded(EventHandler value)
		{
			EventHandler preHandler = this.updateEnded;
			EventHandler assumedHandler;
			do
			{
				assumedHandler = preHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(assumedHandler, value);
				preHandler = Interlocked.CompareExchange(ref this.updateEnded, newHandler, assumedHandler);
			}
			while (preHandler != assumedHandler);
		}

		/// <summary>
		/// Is invoked when an update has ended.
		/// </summary>
		protected virtual void OnUpdateEnded(EventArgs e)
		{
			if (this.updateEnded != null)
			{
				this.updateEnded(this, e);
			}
		}

		/// <summary>
		/// Increments the updating counter.
		/// </summary>
		public void Refresh()
		{
			// Only the outermost call raises UpdateBegun; nested calls just deepen the count. For
			// example, two calls move the count from 0 to 2 but raise the event once.
			if (this.updateCount++ == 0) 
			{
				this.OnUpdateBegun(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Decrements the updating counter and applies the pending changes when it reaches zero.
		/// </summary>
		public void Measure()
		{
			// Each call must pair with an earlier Refresh. Continuing the example, the first
			// Measure takes 2 to 1 and does nothing, and the second takes 1 to 0 and applies the
			// batch.
			if ((--this.updateCount) == 0) 
			{
				// Order matters: pending changes are applied first, then the component is
				// invalidated and any requested refresh is reported, and only then does
				// UpdateEnded fire.
				this.UpdateGraphicsElements();
				this.DoInvalidateGraphics();
				this.OnUpdateEnded(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Applies the pending changes unless an update is in progress.
		/// </summary>
		public void Arrange()
		{
			// Unlike Measure, this does not touch the counter, so inside a batch it does nothing
			// and the work waits for the outermost Measure.
			if (this.updateCount == 0)
			{
				this.UpdateGraphicsElements();
				this.DoInvalidateGraphics();				
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether no update is in progress.
		/// </summary>
		public bool IsDirty()
		{
			// True when the count is zero, that is, when no update batch is open.
			return this.updateCount == 0;
		}

		/// <summary>
		/// Invalidates the component and reports a requested refresh, but only when no batch is
		/// open.
		/// </summary>
		private void DoInvalidateGraphics()
		{
			if (this.updateCount == 0) 
			{
				this.Invalidate();
				if (this.refreshRequested) 
				{
					// The flag is cleared after the handlers run, so a RequestRefresh call made
					// from a Refreshed handler is ignored.
					this.OnRefreshed(EventArgs.Empty);
					this.refreshRequested = false;
				}
			}
		}

		/// <summary>
		/// Delivers the accumulated change notice at most once and then invalidates, but only when
		/// no batch is open.
		/// </summary>
		private void UpdateGraphicsElements()
		{
			if (this.updateCount == 0)
			{
				if (this.pendingChange != null) 
				{
					// Handlers see the notice before it is cleared; a change added from inside a
					// handler merges into this same notice and is then discarded with it.
					this.OnApplying(this.pendingChange);
					this.pendingChange = null;
				}
				
				this.Invalidate();
			}
		}
		
		/// <summary>
		/// Adds a change of the specified kind.
		/// </summary>
		public void AddChange(Quality kind)
		{
			// While a notice is pending, new changes are merged into it with ForKind rather than
			// raising another notice.
			if (this.pendingChange != null)
			{
				this.pendingChange = this.pendingChange.ForKind(kind);
			}
			else
			{
				// Only the first change creates a notice. With no batch open it is applied and
				// cleared at once; inside a batch it waits for the outermost Measure.
				this.pendingChange = ChangeEventArgs.Create(this, kind);
				this.UpdateGraphicsElements();
			}
		}
		
		/// <summary>
		/// Adds a change of the specified kind for the specified range.
		/// </summary>
		public void AddChangeRange(Quality kind, int start, int count)
		{
			// Range variant of AddChange with the same merge and apply rules; start and count are
			// passed on unchecked.
			if (this.pendingChange != null)
			{
				this.pendingChange = this.pendingChange.ForKindRange(kind, start, count);
			}
			else
			{
				this.pendingChange = ChangeEventArgs.CreateRange(this, kind, start, count);
				this.UpdateGraphicsElements();
			}
		}
	}
}
