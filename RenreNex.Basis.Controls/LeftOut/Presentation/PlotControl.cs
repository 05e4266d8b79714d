/*
 * Presents a plot object, obtained from GetPlot, as a control: the accessor pairs read and write
 * the plot's kind, title, data step and mark and grid flags, and the plot's before- and
 * after-change callbacks are routed by stage to one pair of events per stage. Refresh and Measure
 * keep a counted suspension. While it is open, change notices from SetPendingChange and
 * SetPendingRange merge in pendingChange, and view invalidation and OnInitialized wait until the
 * outermost Measure. With undo recording on, that outermost suspension sits in an undo group
 * holding SuspendCommand and ResumeCommand, which replay Refresh and Measure between
 * SuppressRecording and RestoreRecording.
 */
namespace Presentation {
    public abstract partial class PlotControl : LabelBase, global::Bindings.IDisplayProvider, global::Factories.IControllerHost {
        [System.Runtime.CompilerServices.SpecialName]
        public global::Bindings.Units GetSelectedItem() {
            return GetPlot().GetKind();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_Data(global::Bindings.Units value) {
            GetPlot().SetKind(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetCaption() {
            return GetPlot().GetTitle();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetCaption(string value) {
            GetPlot().SetTitle(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public short GetWeight() {
            return GetPlot().GetDataStep();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_Precision(short value) {
            GetPlot().SetDataStep(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetVisible() {
            return GetPlot().GetShowMarks();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetVisible(bool value) {
            GetPlot().SetShowMarks(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetEnabled() {
            return GetPlot().GetShowGrid();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetEnabled(bool value) {
            GetPlot().SetShowGrid(value);
        }

        /// <summary>
        /// Hands out the plot itself as this host's controller, so callers get the object GetPlot
        /// returns.
        /// </summary>
        public global::Factories.Controller GetController() {
            return GetPlot();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddRefreshing(System.EventHandler handler) {
            System.EventHandler current = refreshingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref refreshingHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveRefreshing(System.EventHandler handler) {
            System.EventHandler current = refreshingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref refreshingHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddRendered(System.EventHandler handler) {
            System.EventHandler current = renderedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref renderedHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveRendered(System.EventHandler handler) {
            System.EventHandler current = renderedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref renderedHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddChanging(System.EventHandler handler) {
            System.EventHandler current = this.changingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.changingHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveChanging(System.EventHandler handler) {
            System.EventHandler current = this.changingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.changingHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddChanged(System.EventHandler handler) {
            System.EventHandler current = this.changedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.changedHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveChanged(System.EventHandler handler) {
            System.EventHandler current = this.changedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.changedHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddTitleChanging(System.EventHandler handler) {
            System.EventHandler current = this.titleChangingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.titleChangingHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveTitleChanging(System.EventHandler handler) {
            System.EventHandler current = this.titleChangingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.titleChangingHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddTitleChanged(System.EventHandler handler) {
            System.EventHandler current = this.titleChangedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.titleChangedHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveTitleChanged(System.EventHandler handler) {
            System.EventHandler current = this.titleChangedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.titleChangedHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddPrecisionChanging(System.EventHandler handler) {
            System.EventHandler current = this.precisionChangingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.precisionChangingHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemovePrecisionChanging(System.EventHandler handler) {
            System.EventHandler current = this.precisionChangingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.precisionChangingHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddPrecisionChanged(System.EventHandler handler) {
            System.EventHandler current = this.precisionChangedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.precisionChangedHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemovePrecisionChanged(System.EventHandler handler) {
            System.EventHandler current = this.precisionChangedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.precisionChangedHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddEnabledChanging(System.EventHandler handler) {
            System.EventHandler current = enabledChangingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref enabledChangingHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveEnabledChanging(System.EventHandler handler) {
            System.EventHandler current = enabledChangingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref enabledChangingHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddEnabledChanged(System.EventHandler handler) {
            System.EventHandler current = this.enabledChangedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.enabledChangedHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveEnabledChanged(System.EventHandler handler) {
            System.EventHandler current = this.enabledChangedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.enabledChangedHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddVisibleChanging(System.EventHandler handler) {
            System.EventHandler current = this.visibleChangingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.visibleChangingHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveVisibleChanging(System.EventHandler handler) {
            System.EventHandler current = this.visibleChangingHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.visibleChangingHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddVisibleChanged(System.EventHandler handler) {
            System.EventHandler current = this.visibleChangedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.visibleChangedHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveVisibleChanged(System.EventHandler handler) {
            System.EventHandler current = this.visibleChangedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.visibleChangedHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        /// <summary>
        /// RaiseStateEvent calls this for Stage.Data. It passes this control as sender to the
        /// refreshingHandler subscribers and does nothing when there are none.
        /// </summary>
        protected virtual void OnDataChanged(System.EventArgs e) {
            if (refreshingHandler != null) refreshingHandler((object)this, e);
        }

        /// <summary>
        /// Runs after a Data stage change. It flags a rebuild, then calls InitializeOnce, and only
        /// then raises renderedHandler. So when the control is not suspended, OnInitialized has
        /// already run by the time rendered subscribers are called; while suspended it is left for
        /// the outermost Measure.
        /// </summary>
        protected virtual void OnPlotTypeChanged(System.EventArgs e) {
            needsRebuild = true;
            InitializeOnce();
            if (renderedHandler != null) renderedHandler((object)this, e);
        }

        /// <summary>
        /// The Kind stage is about to change, so this raises changingHandler.
        /// </summary>
        protected virtual void OnLoaded(System.EventArgs e) {
            if (this.changingHandler != null) this.changingHandler((object)this, e);
        }

        /// <summary>
        /// The Kind branch of ProcessState raises this with a suspension open, so work done by
        /// changedHandler subscribers is batched until the matching Measure.
        /// </summary>
        protected virtual void OnUnloaded(System.EventArgs e) {
            if (this.changedHandler != null) this.changedHandler((object)this, e);
        }

        /// <summary>
        /// The Title stage is about to change, so this raises titleChangingHandler.
        /// </summary>
        protected virtual void OnResized(System.EventArgs e) {
            if (this.titleChangingHandler != null) this.titleChangingHandler((object)this, e);
        }

        /// <summary>
        /// The Title stage has changed, so this raises titleChangedHandler.
        /// </summary>
        protected virtual void OnMoved(System.EventArgs e) {
            if (this.titleChangedHandler != null) this.titleChangedHandler((object)this, e);
        }

        /// <summary>
        /// Runs before a DataStep change and raises precisionChangingHandler.
        /// </summary>
        protected virtual void OnShown(System.EventArgs e) {
            if (this.precisionChangingHandler != null) this.precisionChangingHandler((object)this, e);
        }

        /// <summary>
        /// Runs after a DataStep change and raises precisionChangedHandler.
        /// </summary>
        protected virtual void OnHidden(System.EventArgs e) {
            if (this.precisionChangedHandler != null) this.precisionChangedHandler((object)this, e);
        }

        /// <summary>
        /// Runs before a ShowMarks change and raises enabledChangingHandler.
        /// </summary>
        protected virtual void OnRefreshed(System.EventArgs e) {
            if (enabledChangingHandler != null) enabledChangingHandler((object)this, e);
        }

        /// <summary>
        /// Runs after a ShowMarks change and raises enabledChangedHandler.
        /// </summary>
        protected virtual void OnUpdated(System.EventArgs e) {
            if (this.enabledChangedHandler != null) this.enabledChangedHandler((object)this, e);
        }

        /// <summary>
        /// Runs before a ShowGrid change and raises visibleChangingHandler.
        /// </summary>
        protected virtual void OnClosed(System.EventArgs e) {
            if (this.visibleChangingHandler != null) this.visibleChangingHandler((object)this, e);
        }

        /// <summary>
        /// Runs after a ShowGrid change and raises visibleChangedHandler.
        /// </summary>
        protected virtual void OnOpened(System.EventArgs e) {
            if (this.visibleChangedHandler != null) this.visibleChangedHandler((object)this, e);
        }

        /// <summary>
        /// Clears the rebuild flag and counts one change, the same as CompleteUpdate(false). The
        /// Kind branch of ProcessState uses it.
        /// </summary>
        protected void MarkBusy() {
            needsRebuild = false;
            changeCount++;
        }

        /// <summary>
        /// Clears the rebuild flag in every case but counts the change only when silent is false.
        /// CompleteUpdate(true) leaves changeCount as it was, and CompleteUpdate(false) adds one.
        /// </summary>
        protected void CompleteUpdate(bool silent) {
            needsRebuild = false;
            if (!(silent)) changeCount++;
        }

        /// <summary>
        /// The first call sets initializationPending and tries to finish at once. While the control
        /// is suspended the flag stays set, so further calls do nothing, and OnInitialized runs
        /// once, when CompleteInitialization next sees suspendCount at zero.
        /// </summary>
        protected void InitializeOnce() {
            if (!(initializationPending)) {
                initializationPending = true;
                CompleteInitialization();
            }
        }

        /// <summary>
        /// Maps a plot stage that is about to change to its before-event: Data to
        /// refreshingHandler, Kind to changingHandler, Title to titleChangingHandler, DataStep to
        /// precisionChangingHandler, ShowMarks to enabledChangingHandler and ShowGrid to
        /// visibleChangingHandler. Any other stage raises nothing, and overrides can replace the
        /// mapping.
        /// </summary>
        protected virtual void RaiseStateEvent(global::Bindings.Stage stage) {
            if (stage == global::Bindings.Stage.Data) {
                OnDataChanged(System.EventArgs.Empty);
            }
            else if (stage == global::Bindings.Stage.Kind) {
                OnLoaded(System.EventArgs.Empty);
            }
            else if (stage == global::Bindings.Stage.Title) {
                OnResized(System.EventArgs.Empty);
            }
            else if (stage == global::Bindings.Stage.DataStep) {
                OnShown(System.EventArgs.Empty);
            }
            else if (stage == global::Bindings.Stage.ShowMarks) {
                OnRefreshed(System.EventArgs.Empty);
            }
            else if (stage == global::Bindings.Stage.ShowGrid) {
                OnClosed(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Counterpart of RaiseStateEvent for a stage that has changed. Each listed stage raises
        /// its after-event, Data also requests a rebuild through OnPlotTypeChanged, and Kind runs a
        /// suspended update. Other stages do nothing.
        /// </summary>
        protected virtual void ProcessState(global::Bindings.Stage stage) {
            if (stage == global::Bindings.Stage.Data) {
                OnPlotTypeChanged(System.EventArgs.Empty);
            }
            else if (stage == global::Bindings.Stage.Kind) {
                // The Kind post-processing runs in one undo group. Refresh opens a suspension, so
                // any SetPendingChange or SetPendingRange made meanwhile merges rather than being
                // delivered, and the matching Measure flushes it if the count returns to zero. If
                // the control was already suspended at count 1, Refresh takes it to 2 and Measure
                // back to 1, and delivery waits for the outer Measure.
                base.BeginUndoGroup("Post-processing of changing the plot type", true);
                Refresh();
                MarkBusy();
                OnUnloaded(System.EventArgs.Empty);
                InvalidateView();
                Measure();
                base.EndUndoGroup();
            }
            else if (stage == global::Bindings.Stage.Title) {
                OnMoved(System.EventArgs.Empty);
            }
            else if (stage == global::Bindings.Stage.DataStep) {
                OnHidden(System.EventArgs.Empty);
            }
            else if (stage == global::Bindings.Stage.ShowMarks) {
                OnUpdated(System.EventArgs.Empty);
            }
            else if (stage == global::Bindings.Stage.ShowGrid) {
                OnOpened(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// This is the plot callback registered in the constructor. It forwards the stage to
        /// RaiseStateEvent, so an override there changes the routing.
        /// </summary>
        private void OnPlotStageChanging(global::Flows.Plot plot, global::Bindings.Stage stage) {
            RaiseStateEvent(stage);
        }

        /// <summary>
        /// Registered as the plot's after-change callback, this forwards to ProcessState.
        /// </summary>
        private void OnPlotStageChanged(global::Flows.Plot plot, global::Bindings.Stage stage) {
            ProcessState(stage);
        }

        /// <summary>
        /// Marks the control as needing a rebuild and subscribes to the plot's layer-change
        /// callbacks. GetPlot must already return the plot here, since derived constructor bodies
        /// have not yet run.
        /// </summary>
        protected PlotControl(string name) : base(name) {
            needsRebuild = true;
            global::Flows.Plot plot = GetPlot();
            plot.AddLayerChanging(new global::Bindings.ChangeHandler(this.OnPlotStageChanging));
            plot.AddLayerChanged(new global::Bindings.ChangeHandler(this.OnPlotStageChanged));
        }

        protected virtual void OnCreated(System.EventArgs e) {
        }

        /// <summary>
        /// CompleteInitialization runs this hook once per InitializeOnce request, and only when no
        /// suspension is open; it is empty here.
        /// </summary>
        protected virtual void OnInitialized(System.EventArgs e) {
        }

        /// <summary>
        /// Receives the merged change notice from FlushPendingChange; it is empty here.
        /// </summary>
        protected virtual void OnRootChanged(global::Abstractions.ChangeEventArgs e) {
        }

        /// <summary>
        /// Records a change of the given quality. With no notice pending, a new one is created and
        /// flushed at once, which delivers it through OnRootChanged when the control is not
        /// suspended. While suspended it stays in pendingChange, and later calls fold further
        /// qualities into it with ForKind, so one combined notice goes out when the outermost
        /// Measure flushes.
        /// </summary>
        protected void SetPendingChange(global::Abstractions.Quality quality) {
            if (pendingChange != null) {
                pendingChange = pendingChange.ForKind(quality);
            }
            else {
                pendingChange = global::Abstractions.ChangeEventArgs.Create(this, quality);
                FlushPendingChange();
            }
        }

        /// <summary>
        /// Works like SetPendingChange but for a range given by start and count. A pending notice
        /// is combined with each further range through ForKindRange, so the calls made while
        /// suspended end up in one notice.
        /// </summary>
        protected void SetPendingRange(global::Abstractions.Quality quality, int start, int count) {
            if (pendingChange != null) {
                pendingChange = pendingChange.ForKindRange(quality, start, count);
            }
            else {
                pendingChange = global::Abstractions.ChangeEventArgs.CreateRange(this, quality, start, count);
                FlushPendingChange();
            }
        }

        /// <summary>
        /// Returns true when no suspension is open, that is when suspendCount is zero. It turns
        /// false after the first Refresh and true again only after the matching Measure.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsDirty() {
            return (suspendCount == 0);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddUpdateBegun(System.EventHandler handler) {
            System.EventHandler current = this.updateBegunHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.updateBegunHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveUpdateBegun(System.EventHandler handler) {
            System.EventHandler current = this.updateBegunHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.updateBegunHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddUpdateEnded(System.EventHandler handler) {
            System.EventHandler current = updateEndedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref updateEndedHandler, ((System.EventHandler)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveUpdateEnded(System.EventHandler handler) {
            System.EventHandler current = updateEndedHandler;
            System.EventHandler previous;
            do previous = current;
            while ((object)(current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref updateEndedHandler, ((System.EventHandler)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler)), previous)) != (object)previous);
        }

        protected virtual void OnSuspended(System.EventArgs e) {
            if (this.updateBegunHandler != null) this.updateBegunHandler((object)this, e);
        }

        protected virtual void OnResumed(System.EventArgs e) {
            if (updateEndedHandler != null) updateEndedHandler((object)this, e);
        }

        /// <summary>
        /// Opens a suspension; calls nest and must be balanced by Measure. The post-increment tests
        /// the old count, so only the outermost call does work: 0 becomes 1 and fires, while 1
        /// becomes 2 silently.
        /// </summary>
        public void Refresh() {
            if (suspendCount++ == 0) {
                // The undo group opened here is closed by Measure only if IsRecording is true
                // there as well. The SuspendCommand is recorded first in the group, and the
                // ResumeCommand last.
                if (IsRecording()) {
                    BeginUndoGroup("Start the plot suspension");
                    AddUndoRecord(new PlotControl.SuspendCommand(this));
                }
                OnSuspended(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Closes one suspension. The pre-decrement tests the new count, so only the call taking it
        /// from 1 to 0 does work. Pending notices are delivered and deferred initialization
        /// finished before the undo group closes and before updateEndedHandler subscribers see the
        /// control resumed.
        /// </summary>
        public void Measure() {
            if ((--suspendCount) == 0) {
                FlushPendingChange();
                CompleteInitialization();
                if (IsRecording()) {
                    AddUndoRecord(new PlotControl.ResumeCommand(this));
                    EndUndoGroup();
                }
                OnResumed(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Delivers pending notices and deferred initialization without touching the suspension
        /// count. While suspended it does nothing.
        /// </summary>
        public void Arrange() {
            if (suspendCount == 0) {
                FlushPendingChange();
                CompleteInitialization();
            }
        }

        /// <summary>
        /// Invalidates the view and, if InitializeOnce left a request, raises OnInitialized and
        /// clears the flag. The flag is cleared after the hook, so an InitializeOnce made from
        /// inside OnInitialized finds it still set and adds no second request.
        /// </summary>
        private void CompleteInitialization() {
            if (suspendCount == 0) {
                InvalidateView();
                if (initializationPending) {
                    OnInitialized(System.EventArgs.Empty);
                    initializationPending = false;
                }
            }
        }

        /// <summary>
        /// When not suspended, this hands any merged notice to OnRootChanged and clears it so it
        /// goes out once. It invalidates the view even when there was no notice, and while
        /// suspended it leaves everything in place.
        /// </summary>
        private void FlushPendingChange() {
            if (suspendCount == 0) {
                if (pendingChange != null) {
                    OnRootChanged(pendingChange);
                    pendingChange = null;
                }
                InvalidateView();
            }
        }
        partial class SuspendCommand : global::App.Layout.UndoableCommand {
            /// <summary>
            /// This undo record is placed by the outermost Refresh. Execute repeats the suspension
            /// with Refresh and Undo closes it with Measure, each between SuppressRecording and
            /// RestoreRecording.
            /// </summary>
            public SuspendCommand(PlotControl control) {
                owner = control;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public PlotControl get_Owner() {
                return owner;
            }

            /// <summary>
            /// Runs one Refresh, matched by Undo's single Measure, so execute followed by undo
            /// leaves suspendCount where it was.
            /// </summary>
            public override void Execute() {
                base.Execute();
                owner.SuppressRecording();
                owner.Refresh();
                owner.RestoreRecording();
            }

            public override void Undo() {
                base.Undo();
                owner.SuppressRecording();
                owner.Measure();
                owner.RestoreRecording();
            }

            public override string ToString() {
                return "Suspend the plotting";
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override bool get_IsCompleted() {
                return completed;
            }

            /// <summary>
            /// Sets the flag that get_IsCompleted reports for this command.
            /// </summary>
            public override void MarkCompleted(global::Factories.ChangeRecord record) {
                completed = true;
            }
        }

        partial class ResumeCommand : global::App.Layout.UndoableCommand {
            /// <summary>
            /// This undo record is placed by the outermost Measure. It is the reverse of
            /// SuspendCommand: Execute closes a suspension with Measure and Undo reopens it with
            /// Refresh, again between SuppressRecording and RestoreRecording.
            /// </summary>
            public ResumeCommand(PlotControl control) {
                owner = control;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public PlotControl get_Owner() {
                return owner;
            }

            public override void Execute() {
                base.Execute();
                owner.SuppressRecording();
                owner.Measure();
                owner.RestoreRecording();
            }

            public override void Undo() {
                base.Undo();
                owner.SuppressRecording();
                owner.Refresh();
                owner.RestoreRecording();
            }

            public override string ToString() {
                return "Resume the plotting";
            }
        }
    }
}

namespace App.Overlays {
    /// <summary>
    /// An abstract item that only passes its name to AxesBase and adds nothing of its own.
    /// </summary>
    public abstract class NamedItem : global::App.Axes.AxesBase {
        public NamedItem(string name) : base(name) {
        }
    }
}
