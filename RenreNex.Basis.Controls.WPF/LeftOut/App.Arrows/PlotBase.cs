using System;

namespace App.Arrows
{
	/// <summary>
	/// It represents a base graph with data plots.
	/// </summary>
	public abstract partial class PlotBase : PresenterBase, C.IPlot, App.Definitions.IPlotModelProvider
	{
		#region Fields

		private bool modifiedFlag;
		private bool refreshFlag;
		private int revision;
		private int updateCount;
		private b.ModelUpdate pendingUpdate;

		#endregion

		#region Properties
				
		public string GetCaption()
		{
			return RootLayer.Caption;
		}

		public void SetCaption(string value)
		{
			RootLayer.Caption = value;
		}

		public C.PlotScheme GetScheme()
		{
			return RootLayer.Scheme;
		}

		public void SetScheme(C.PlotScheme value)
		{
			RootLayer.Scheme = value;
		}

		public short GetPriority()
		{
			return RootLayer.Priority;
		}

		public void SetPriority(short value)
		{
			RootLayer.Priority = value;
		}

		public bool GetFrozen()
		{
			return RootLayer.Frozen;
		}

		public void SetFrozen(bool value)
		{
			RootLayer.Frozen = value;
		}

		public bool GetActive()
		{
			return RootLayer.Active;
		}

		public void SetActive(bool value)
		{
			RootLayer.Active = value;
		}

		public App.Definitions.IPlotModel GetModel()
		{
			return RootLayer;
		}

		public bool IsRunning {
			get {
				// The name says running, but the value is true only when no suspension is open,
				// meaning updateCount is zero.
				return updateCount == 0;
			}
		}

		#endregion
		
		#region Events
		
		private event EventHandler initialized;
		private event EventHandler modified;
		private event EventHandler resized;
		private event EventHandler moved;
		private event EventHandler renamed;
		private event EventHandler restyled;
		private event EventHandler reordered;
		private event EventHandler hidden;
		private event EventHandler suspended;
		private event EventHandler shown;
		private event EventHandler activated;
		private event EventHandler deactivated;
		private event EventHandler suspensionStarted;
		private event EventHandler suspensionEnded;

		public void AddInitializedHandler(EventHandler handler) {
			initialized += handler;
		}

		public void RemoveInitializedHandler(EventHandler handler) {
			initialized -= handler;
		}

		public void AddModifiedHandler(EventHandler handler) {
			modified += handler;
		}

		public void RemoveModifiedHandler(EventHandler handler) {
			modified -= handler;
		}

		public void AddResizedHandler(EventHandler handler) {
			resized += handler;
		}

		public void RemoveResizedHandler(EventHandler handler) {
			resized -= handler;
		}

		public void AddMovedHandler(EventHandler handler) {
			moved += handler;
		}

		public void RemoveMovedHandler(EventHandler handler) {
			moved -= handler;
		}

		public void AddRenamedHandler(EventHandler handler) {
			renamed += handler;
		}

		public void RemoveRenamedHandler(EventHandler handler) {
			renamed -= handler;
		}

		public void AddRestyledHandler(EventHandler handler) {
			restyled += handler;
		}

		public void RemoveRestyledHandler(EventHandler handler) {
			restyled -= handler;
		}

		public void AddReorderedHandler(EventHandler handler) {
			reordered += handler;
		}

		public void RemoveReorderedHandler(EventHandler handler) {
			reordered -= handler;
		}

		public void AddHiddenHandler(EventHandler handler) {
			hidden += handler;
		}

		public void RemoveHiddenHandler(EventHandler handler) {
			hidden -= handler;
		}

		public void AddSuspendedHandler(EventHandler handler) {
			suspended += handler;
		}

		public void RemoveSuspendedHandler(EventHandler handler) {
			suspended -= handler;
		}

		public void AddShownHandler(EventHandler handler) {
			shown += handler;
		}

		public void RemoveShownHandler(EventHandler handler) {
			shown -= handler;
		}

		public void AddActivatedHandler(EventHandler handler) {
			activated += handler;
		}

		public void RemoveActivatedHandler(EventHandler handler) {
			activated -= handler;
		}

		public void AddDeactivatedHandler(EventHandler handler) {
			deactivated += handler;
		}

		public void RemoveDeactivatedHandler(EventHandler handler) {
			deactivated -= handler;
		}

		public void AddSuspensionStartedHandler(EventHandler handler) {
			suspensionStarted += handler;
		}

		public void RemoveSuspensionStartedHandler(EventHandler handler) {
			suspensionStarted -= handler;
		}

		public void AddSuspensionEndedHandler(EventHandler handler) {
			suspensionEnded += handler;
		}

		public void RemoveSuspensionEndedHandler(EventHandler handler) {
			suspensionEnded -= handler;
		}

		/// <summary>
		/// Raises the Initialized event.
		/// </summary>
		protected virtual void OnInitialized(EventArgs e) {
			if (initialized != null) {
				initialized (this, e);
			}
		}
		
		/// <summary>
		/// Raises the Modified event.
		/// </summary>
		protected virtual void OnModified(EventArgs e) {
			modifiedFlag = true;
			ScheduleRefresh ();
			if (modified != null) {
				modified (this, e);
			}
		}
		
		/// <summary>
		/// Raises the Resized event.
		/// </summary>
		protected virtual void OnResized(EventArgs e) {
			if (resized != null) {
				resized (this, e);
			}
		}
		
		/// <summary>
		/// Raises the Moved event.
		/// </summary>
		protected virtual void OnMoved(EventArgs e) {
			if (moved != null) {
				moved (this, e);
			}
		}

		/// <summary>
		/// Raises the Renamed event.
		/// </summary>
		protected virtual void OnRenamed(EventArgs e) {
			if (renamed != null) {
				renamed (this, e);
			}
		}
		
		/// <summary>
		/// Raises the Restyled event.
		/// </summary>
		protected virtual void OnRestyled(EventArgs e) {
			if (restyled != null) {
				restyled (this, e);
			}
		}
		
		/// <summary>
		/// Raises the Reordered event.
		/// </summary>
		protected virtual void OnReordered(EventArgs e) {
			if (reordered != null) {
				reordered (this, e);
			}
		}
		
		/// <summary>
		/// Raises the Hidden event.
		/// </summary>
		protected virtual void OnHidden(EventArgs e) {
			if (hidden != null) {
				hidden (this, e);
			}
		}
		
		/// <summary>
		/// Raises the Suspended event.
		/// </summary>
		protected virtual void OnSuspended(EventArgs e) {
			if (suspended != null) {
				suspended (this, e);
			}
		}
		
		/// <summary>
		/// Raises the Shown event.
		/// </summary>
		protected virtual void OnShown(EventArgs e) {
			if (shown != null) {
				shown (this, e);
			}
		}
		
		/// <summary>
		/// Raises the Activated event.
		/// </summary>
		protected virtual void OnActivated(EventArgs e) {
			if (activated != null) {
				activated (this, e);
			}
		}
		
		/// <summary>
		/// Raises the Deactivated event.
		/// </summary>
		protected virtual void OnDeactivated(EventArgs e) {
			if (deactivated != null) {
				deactivated (this, e);
			}
		}

		/// <summary>
		/// Raises the SuspensionStarted event.
		/// </summary>
		protected virtual void OnSuspensionStarted(EventArgs e) {
			if (suspensionStarted != null) {
				suspensionStarted (this, e);
			}
		}

		/// <summary>
		/// Raises the SuspensionEnded event.
		/// </summary>
		protected virtual void OnSuspensionEnded(EventArgs e) {
			if (suspensionEnded != null) {
				suspensionEnded (this, e);
			}
		}
		
		#endregion
		
		#region Changing Event Handlers
		
		/// <summary>
		/// Raises the event that precedes the change of the specified kind.
		/// </summary>
		protected virtual void RaiseKindEvent(C.PlotChangeKind kind)
		{
			// Each kind maps to one event raised before the change. ApplyKindChange raises a
			// different event after the change, for example Caption raises Initialized here and
			// Modified afterwards.
			if (kind == C.PlotChangeKind.Caption) {
				OnInitialized (EventArgs.Empty);
			} else if (kind == C.PlotChangeKind.Scheme) {
				OnResized (EventArgs.Empty);
			} else if (kind == C.PlotChangeKind.Priority) {
				OnRenamed (EventArgs.Empty);
			} else if (kind == C.PlotChangeKind.Frozen) {
				OnReordered (EventArgs.Empty);
			} else if (kind == C.PlotChangeKind.Active) {
				OnSuspended (EventArgs.Empty);
			} else if (kind == C.PlotChangeKind.Graph) {
				OnActivated (EventArgs.Empty);
			}
		}

		/// <summary>
		/// Applies the change of the specified kind.
		/// </summary>
		protected virtual void ApplyKindChange(C.PlotChangeKind kind)
		{
			if (kind == C.PlotChangeKind.Caption) {
				OnModified (EventArgs.Empty);
			} else if (kind == C.PlotChangeKind.Scheme) {
				// A change of plot type is post-processed inside its own suspension. The revision
				// bump, the Moved event and EndPlot are thus batched, and the pending update is
				// flushed only when EndSuspend runs.
				StartMessageOperation ("Post-processing of changing the plot type", true);
				BeginSuspend ();
				IncrementRevision ();
				OnMoved (EventArgs.Empty);
				EndPlot ();
				// EndSuspend must come before StopMessageOperation, because EndSuspend adds the
				// PlotSuspendEnd operation to the message operation that is still open.
				EndSuspend ();
				StopMessageOperation ();
			} else if (kind == C.PlotChangeKind.Priority) {
				OnRestyled (EventArgs.Empty);
			} else if (kind == C.PlotChangeKind.Frozen) {
				OnHidden (EventArgs.Empty);
			} else if (kind == C.PlotChangeKind.Active) {
				OnShown (EventArgs.Empty);
			} else if (kind == C.PlotChangeKind.Graph) {
				OnDeactivated (EventArgs.Empty);
			}
		}

		/// <summary>
		/// Handles the changing of the layer.
		/// </summary>
		private void OnLayerChanging(Nodes.VariableNodeBase.PlotController layer, C.PlotChangeKind kind)
		{
			RaiseKindEvent (kind);
		}

		/// <summary>
		/// Handles the change of the layer.
		/// </summary>
		private void OnLayerChanged(Nodes.VariableNodeBase.PlotController layer, C.PlotChangeKind kind)
		{
			ApplyKindChange (kind);
		}
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the class by the specified name.
		/// </summary>
		/// <param name="name">The specified name</param>
		protected PlotBase(String name) : base(name)
		{
			// A new plot starts out modified, so it is treated as changed until IncrementRevision
			// or MarkClean clears the flag.
			modifiedFlag = true;
			Nodes.VariableNodeBase.PlotController layer = RootLayer;
			// The handlers are attached to the layer that RootLayer returns during construction,
			// so that value must already be available at this point.
			layer.PlotTypeChanging += OnLayerChanging;
			layer.PlotTypeChanged += OnLayerChanged;
		}
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Called when the plot is created.
		/// </summary>
		protected virtual void OnCreated(EventArgs e) {
		}
		
		/// <summary>
		/// Called when a scheduled refresh has been done.
		/// </summary>
		protected virtual void OnIdle(EventArgs e) {
		}

		/// <summary>
		/// To modify the graph by the model update.
		/// </summary>
		protected virtual void OnModelChanged(b.ModelUpdate update) {
		}
		
		/// <summary>
		/// To queue the model change.
		/// </summary>
		protected void QueueModelUpdate(Nodes.ConnectedNode.ModelChange change) {
			// While an update is already pending, the new change is merged into it and Notify is
			// not called again. Listeners then receive one combined update in place of one for
			// each change.
			if (pendingUpdate != null) {
				pendingUpdate = pendingUpdate.Modify (change);
			} else {
				pendingUpdate = b.ModelUpdate.Modify (this, change);
				Notify ();
			}
		}

		/// <summary>
		/// To queue the model change within the range.
		/// </summary>
		protected void QueueModelRangeUpdate(Nodes.ConnectedNode.ModelChange change,
			int begin, int end) {
			if (pendingUpdate != null) {
				pendingUpdate = pendingUpdate.Modify (change, begin, end);
			} else {
				pendingUpdate = b.ModelUpdate.Modify (this, change, begin, end);
				Notify ();
			}
		}

		/// <summary>
		/// To clear the modified flag and increase the revision.
		/// </summary>
		protected void IncrementRevision()
		{
			modifiedFlag = false;
			revision++;
		}

		/// <summary>
		/// To clear the modified flag.
		/// </summary>
		protected void MarkClean(bool keepRevision)
		{
			modifiedFlag = false;
			// Passing true clears the modified flag and leaves the revision unchanged. Passing
			// false also bumps the revision, just as IncrementRevision does.
			if (!keepRevision) {
				revision++;
			}
		}

		/// <summary>
		/// To schedule the refresh.
		/// </summary>
		protected void ScheduleRefresh()
		{
			// The flag stops repeated calls from scheduling again. It is reset only in
			// FinishChanging once OnIdle has run, so OnIdle fires once for each batch of changes.
			if (!refreshFlag) {
				refreshFlag = true;
				FinishChanging ();
			}
		}
		
		/// <summary>
		/// To notify about start of updating.
		/// </summary>
		public void BeginSuspend()
		{
			// The counter makes suspensions nest. Only the first BeginSuspend, going from zero to
			// one, starts the message operation and raises SuspensionStarted.
			if (updateCount++ == 0) {
				if (IsMessageMonitorActive) 
				{
					MonitorMessage ("Start the plot suspension");
					AddMessageOperation (
						new PlotSuspendStart(this)
						);
				}
				OnSuspensionStarted (EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// To notify about finish of updating.
		/// </summary>
		public void EndSuspend()
		{
			// Only the outermost EndSuspend, the one that brings the counter back to zero, flushes
			// the pending update, finishes the scheduled refresh and raises SuspensionEnded. An
			// extra call without a matching BeginSuspend drives the counter below zero, and after
			// that no Notify or FinishChanging runs again.
			if ((--updateCount) == 0) {
				Notify ();
				FinishChanging ();
				if (IsMessageMonitorActive) 
				{
					AddMessageOperation (
						new PlotSuspendEnd(this)
						);
					StopMessageOperation ();
				}
				OnSuspensionEnded (EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// To notify about the ended updates
		/// without performing the change annunciation.
		/// </summary>
		public void Refresh()
		{
			// Suspended plots are skipped here, because EndSuspend performs the same flush once
			// the counter returns to zero.
			if (updateCount == 0) {
				Notify ();
				FinishChanging ();
			}
		}

		/// <summary>
		/// To apply the pending model update.
		/// </summary>
		private void Notify()
		{
			// While suspended, the pending update is kept. It is delivered by the EndSuspend that
			// brings the counter back to zero, or by the next Notify outside suspension.
			if (updateCount == 0) {
				if (pendingUpdate != null) {
					b.ModelUpdate update = pendingUpdate;
					// The update is cleared before OnModelChanged runs. A change queued from
					// inside the handler starts a new update and is delivered in turn.
					pendingUpdate = null;
					OnModelChanged (update);
				}
				EndPlot ();
			}
		}
		
		/// <summary>
		/// To notify about the end of updates.
		/// </summary>
		private void FinishChanging()
		{
			if (updateCount == 0) {
				EndPlot ();
				// OnIdle runs before the flag is cleared. A ScheduleRefresh call made from inside
				// OnIdle therefore finds the flag still set and does nothing.
				if (refreshFlag) {
					OnIdle (EventArgs.Empty);
					refreshFlag = false;
				}
			}
		}
		
		#endregion
	}
}
