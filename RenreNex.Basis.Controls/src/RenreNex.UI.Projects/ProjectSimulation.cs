/*
 * Keeps a set of cached UI flags for a project's simulation (runnable, run allowed, reset, export,
 * running, editable, parameters, popup, close, complete and cancel) in step with the model host,
 * simulation project, run and validator taken from the assigned form, and raises a change event
 * each time a flag flips. Assigning Form unhooks and closes the old run, builds a new project, run
 * and validator, then recomputes the flags; run and project events reach handlers that each call a
 * fixed set of Update methods. Starting a simulation asks for a folder, reuses or creates a job
 * from a model source, and starts it with a run request built from the project's specs plus a
 * results window of output providers. Exporting writes generated model code and filled-in
 * templates into a picked folder, and popups for reset, parameters, messages and generated text
 * all go through the form's ShowPopupThen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using App;
using App.Selection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform;
using Avalonia.Platform.Storage;
using Commands;
using Simulation.Qualeto.Experiments;
using RenreNex.UI.Utils;
using ModelHosting;
using RenreNex.Lang.Simulations;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// This class represents a project that support the simulation.
	/// </summary>
	public partial class ProjectSimulation
	{
		/// <summary>
		/// Captions and messages read once by the static constructor and used as window titles and
		/// popup text.
		/// </summary>
		private static readonly string openTitle;
		private static readonly string saveTitle;
		private static readonly string exportTitle;
		private static readonly string exportApplicationTitle;
		private static readonly string exportApplicationDoneTitle;
		private static readonly string runTitle;
		private static readonly string resetText;
		private static readonly string emptyText;
		private static readonly string limitationsExceededText;
		private static readonly string simulationUnresolvedText;

		static ProjectSimulation()
		{
			// The manager looks up resources under the full name of this type in its assembly;
			// GetString gives null for a key that is absent, so a missing entry yields a null
			// caption rather than an exception.
			ResourceManager resources = new ResourceManager(typeof(ProjectSimulation));
			openTitle = resources.GetString("openTitle");
			saveTitle = resources.GetString("saveTitle");
			exportTitle = resources.GetString("exportTitle");
			exportApplicationTitle = resources.GetString("exportApplicationTitle");
			exportApplicationDoneTitle = resources.GetString("exportApplicationDoneTitle");
			runTitle = resources.GetString("runTitle");
			resetText = resources.GetString("resetText");
			emptyText = resources.GetString("emptyText");
			limitationsExceededText = resources.GetString("limitationsExceededText");
			simulationUnresolvedText = resources.GetString("simulationUnresolvedText");
		}

		/// <summary>
		/// The form associated with the project.
		/// </summary>
		public ProjectForm Form
		{
			get
			{
				return this.form;
			}
			set
			{
				// Acts only on a real change, so assigning the same form does not tear down and
				// rebuild the run. OnFormChanging runs while the old form is still stored, and
				// OnFormChanged runs after the new one is stored.
				if (this.form != value) {
					this.OnFormChanging(EventArgs.Empty);
					this.form = value;
					this.OnFormChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Makes the simulation part with the options that hand the run's work to the UI thread.
		/// </summary>
		public ProjectSimulation()
		{
			// Made once per instance and handed to every run built in OnFormChanged, so it
			// outlives form changes.
			this.modelOptions = new DispatcherBridge();
		}

		/// <summary>
		/// Leaves the model host of the form that is replaced.
		/// </summary>
		protected virtual void OnFormChanging(EventArgs args)
		{
			// Handlers are detached before Close so that events from the closing run no longer
			// reach this object. Every reference tied to the old form is then cleared; the cached
			// flags are left as they are and are recomputed in OnFormChanged.
			if (this.form != null) {
				this.project.RemoveControlsUpdated(this.HandleSettingsUpdated);
				this.run.RemoveModelUpdated(this.HandleModelUpdated);
				this.run.RemoveResultUpdated(this.HandleResultUpdated);
				this.run.RemoveRefreshed(this.HandleRefreshed);
				this.run.Close();
				this.run = null;
				this.validator = null;
				this.project = null;
				this.host = null;
			}
		}

		/// <summary>
		/// Takes the model host of the new form and brings the states up to date.
		/// </summary>
		protected virtual void OnFormChanged(EventArgs args)
		{
			// The order matters: the project is built from the host's model, the run needs both
			// the host and the project, and the validator wraps the run. Only ControlsUpdated on
			// the project and ModelUpdated, ResultUpdated and Refreshed on the run are subscribed
			// here.
			if (this.form != null) {
				this.host = this.form.Model;
				this.project = new SimulationProject(this.host.Model(), this.form.Simulation);
				this.project.AddControlsUpdated(this.HandleSettingsUpdated);
				this.run = new SimulationRun(this.host, this.project, this.modelOptions);
				this.run.AddModelUpdated(this.HandleModelUpdated);
				this.run.AddResultUpdated(this.HandleResultUpdated);
				this.run.AddRefreshed(this.HandleRefreshed);
				this.validator = new ModelValidator(this.run);
			}
			// Runs even when the new form is null. With no run and no validator, these updates
			// drive runnable, reset, export, editable, parameters, complete, popup and close to
			// false. runAllowed, running, stopAllowed and cancelable keep their previous values.
			this.HandleRefreshed(this, args);
			this.HandleClosed(this, args);
		}

		/// <summary>
		/// Adds a handler without a lock. It reads the current delegate, combines, and swaps the
		/// result in only if the field still holds the value it read. If another thread changed the
		/// field meanwhile, CompareExchange returns the newer value and the loop retries with it.
		/// Every Subscribe and Unsubscribe method below uses the same loop on its own field.
		/// </summary>
		public void SubscribeRefreshed(EventHandler value)
		{
			EventHandler handler = this.refreshed;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.refreshed, combined, comparand);
			} while ((object)handler != comparand);
		}

		/// <summary>
		/// Delegate.Remove returns the list unchanged when value is not in it, and null once the
		/// last handler is gone, so the field returns to null after the final unsubscribe.
		/// </summary>
		public void UnsubscribeRefreshed(EventHandler value)
		{
			EventHandler handler = this.refreshed;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.refreshed, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeClosed(EventHandler value)
		{
			EventHandler handler = this.closed;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.closed, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeClosed(EventHandler value)
		{
			EventHandler handler = this.closed;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.closed, removed, comparand);
			} while ((object)handler != comparand);
		}

		/// <summary>
		/// Tests whether a model source can be run.
		/// </summary>
		private bool CanRunModel(ModelSource source)
		{
			// In the browser every source passes, without looking at the host.
			if (System.OperatingSystem.IsBrowser()) {
				return true;
			}
			// A source that reports itself not valid also passes. Only a valid source needs the
			// host to have a model source whose IsDetermined is true.
			if (!source.IsValid) {
				return true;
			}
			if (this.host == null) {
				return false;
			}
			if (this.host.ModelSource == null) {
				return false;
			}
			if (!this.host.ModelSource.IsDetermined) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Export and complete both read the runnable field, so they must run after UpdateRunnable
		/// to see the new value.
		/// </summary>
		private void HandleOpened(object sender, EventArgs args)
		{
			this.UpdateRunnable();
			this.UpdateExportAllowed();
			this.UpdateComplete();
		}

		/// <summary>
		/// Recomputes every flag that depends on the run's document or the entry state.
		/// UpdateExportAllowed and UpdateComplete read this.runnable, so UpdateRunnable has to come
		/// first here and in every handler below.
		/// </summary>
		private void HandleRefreshed(object sender, EventArgs args)
		{
			this.UpdateRunnable();
			this.UpdateResetAllowed();
			this.UpdateExportAllowed();
			this.UpdateEditable();
			this.UpdateParametersEnabled();
			this.UpdateComplete();
		}

		private void HandleClosed(object sender, EventArgs args)
		{
			this.UpdatePopupAllowed();
			this.UpdateCloseAllowed();
		}

		private void HandleStopped(object sender, EventArgs args)
		{
			this.UpdateCloseAllowed();
		}

		/// <summary>
		/// A model update can change whether the current document has a job or is resolved. For
		/// that reason, run-allowed and running are recomputed here as well as runnability.
		/// </summary>
		private void HandleModelUpdated(object sender, ModelUpdatedArgs args)
		{
			this.UpdateRunnable();
			this.UpdateRunAllowed();
			this.UpdateExportAllowed();
			this.UpdateRunning();
			this.UpdateComplete();
		}

		/// <summary>
		/// Status changes touch running, but leave run-allowed alone.
		/// </summary>
		private void HandleStatusUpdated(object sender, StateUpdatedArgs args)
		{
			this.UpdateRunnable();
			this.UpdateExportAllowed();
			this.UpdateRunning();
			this.UpdateComplete();
		}

		private void HandleParametersUpdated(object sender, StateUpdatedArgs args)
		{
			this.UpdateRunnable();
			this.UpdateExportAllowed();
			this.UpdateComplete();
		}

		/// <summary>
		/// A new result can give the current document a job, and that job decides run-allowed.
		/// </summary>
		private void HandleResultUpdated(object sender, StateUpdatedArgs args)
		{
			this.UpdateRunnable();
			this.UpdateRunAllowed();
			this.UpdateExportAllowed();
			this.UpdateComplete();
		}

		private void HandleExperimentUpdated(object sender, StateUpdatedArgs args)
		{
			this.UpdateRunnable();
			this.UpdateRunAllowed();
			this.UpdateExportAllowed();
			this.UpdateComplete();
		}

		private void HandleSimulationUpdated(object sender, StateUpdatedArgs args)
		{
			this.UpdateRunnable();
			this.UpdateExportAllowed();
			this.UpdateComplete();
		}

		private void HandleSettingsUpdated(object sender, EventArgs args)
		{
			this.UpdateRunnable();
			this.UpdateExportAllowed();
			this.UpdateComplete();
		}

		/// <summary>
		/// Entity edits change only editability and parameter enabling, not whether the model can
		/// run.
		/// </summary>
		private void HandleEntityAdded(object sender, EntityAddedArgs args)
		{
			this.UpdateEditable();
			this.UpdateParametersEnabled();
		}

		private void HandleEntityRemoved(object sender, EntityRemovedArgs args)
		{
			this.UpdateEditable();
			this.UpdateParametersEnabled();
		}

		private void HandleEntityChanged(object sender, EntityChangedArgs args)
		{
			this.UpdateEditable();
			this.UpdateParametersEnabled();
		}

		/// <summary>
		/// A refresh request and a save request both reload the run's view of the model through
		/// RefreshModel.
		/// </summary>
		private void HandleRefreshRequested(object sender, EventArgs args)
		{
			this.RefreshModel();
		}

		private void HandleSaveRequested(object sender, EventArgs args)
		{
			this.RefreshModel();
		}

		/// <summary>
		/// Needs an assigned form, since run is null until OnFormChanged builds it.
		/// </summary>
		private void RefreshModel()
		{
			this.run.Refresh();
		}

		/// <summary>
		/// Tests whether the simulation can be run.
		/// </summary>
		public bool IsRunnable
		{
			// Returns the value cached by UpdateRunnable; the cache changes only through
			// SetRunnable, which raises RunnableChanged. The other Is properties below work the
			// same way with their own Update and Set methods.
			get
			{
				return this.runnable;
			}
		}

		/// <summary>
		/// Tests whether the current run can be confirmed.
		/// </summary>
		public bool IsRunAllowed
		{
			get
			{
				return this.runAllowed;
			}
		}

		/// <summary>
		/// Tests whether the simulation can be reset.
		/// </summary>
		public bool IsResetAllowed
		{
			get
			{
				return this.resetAllowed;
			}
		}

		/// <summary>
		/// Tests whether the simulation can be exported.
		/// </summary>
		public bool IsExportAllowed
		{
			get
			{
				return this.exportAllowed;
			}
		}

		/// <summary>
		/// Tests whether the simulation is running.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				return this.running;
			}
		}

		/// <summary>
		/// Tests whether the simulation can be stopped.
		/// </summary>
		public bool IsStopAllowed
		{
			get
			{
				return this.stopAllowed;
			}
		}

		/// <summary>
		/// Tests whether the model can be edited.
		/// </summary>
		public bool IsEditable
		{
			get
			{
				return this.editable;
			}
		}

		/// <summary>
		/// Tests whether the parameters are enabled.
		/// </summary>
		public bool IsParametersEnabled
		{
			get
			{
				return this.parametersEnabled;
			}
		}

		/// <summary>
		/// Tests whether a popup can be shown.
		/// </summary>
		public bool IsPopupAllowed
		{
			get
			{
				return this.popupAllowed;
			}
		}

		/// <summary>
		/// Tests whether the simulation can be closed.
		/// </summary>
		public bool IsCloseAllowed
		{
			get
			{
				return this.closeAllowed;
			}
		}

		/// <summary>
		/// Tests whether the simulation is complete.
		/// </summary>
		public bool IsComplete
		{
			get
			{
				return this.complete;
			}
		}

		/// <summary>
		/// Tests whether the simulation can be cancelled.
		/// </summary>
		public bool IsCancelable
		{
			get
			{
				return this.cancelable;
			}
		}

		/// <summary>
		/// The first check that fails decides the result. While a run is going, only a diagram
		/// document counts as runnable. For example, a resolved non-diagram document during a run
		/// gives false. When no run is going, the document must be resolved and must pass
		/// CanRunModel.
		/// </summary>
		private void UpdateRunnable()
		{
			if (this.validator == null || this.validator.HasErrors) {
				this.SetRunnable(false);
			} else if (this.run == null || this.run.CurrentDocument == null) {
				this.SetRunnable(false);
			} else if (this.run.IsRunning) {
				this.SetRunnable(this.run.CurrentDocument.IsDiagram);
			} else if (!this.run.CurrentDocument.IsResolved) {
				this.SetRunnable(false);
			} else if (!this.CanRunModel(this.run.CurrentDocument)) {
				this.SetRunnable(false);
			} else {
				this.SetRunnable(true);
			}
		}

		/// <summary>
		/// Tests whether the specified entry can be run.
		/// </summary>
		public bool CanRunEntry(ModelEntry entry)
		{
			if (this.validator == null || this.validator.HasErrors) {
				return false;
			}
			if (this.run == null || entry.Source == null) {
				return false;
			}
			if (this.run.IsRunning) {
				return entry.Source.IsDiagram;
			} else if (!entry.Source.IsResolved) {
				return false;
			} else {
				return true;
			}
		}

		/// <summary>
		/// True only when the current document already has a job and is not a diagram. For example,
		/// a non-diagram document with a job gives true, and a diagram with a job gives false.
		/// </summary>
		private void UpdateRunAllowed()
		{
			if (this.run == null || this.run.CurrentDocument == null) {
				this.SetRunAllowed(false);
			} else if (this.run.CurrentDocument.HasJob) {
				this.SetRunAllowed(!this.run.CurrentDocument.IsDiagram);
			} else {
				this.SetRunAllowed(false);
			}
		}

		/// <summary>
		/// Reset is offered exactly while the run reports IsRunning. CancelRun reads this flag as
		/// its guard.
		/// </summary>
		private void UpdateResetAllowed()
		{
			if (this.run != null) {
				this.SetResetAllowed(this.run.IsRunning);
			} else {
				this.SetResetAllowed(false);
			}
		}

		/// <summary>
		/// Export mirrors runnability, so it is correct only after UpdateRunnable has run.
		/// </summary>
		private void UpdateExportAllowed()
		{
			this.SetExportAllowed(this.runnable);
		}

		/// <summary>
		/// The running flag is set from whether the current document is resolved, not from
		/// run.IsRunning.
		/// </summary>
		private void UpdateRunning()
		{
			if (this.run != null) {
				this.SetRunning(this.run.CurrentDocument != null && this.run.CurrentDocument.IsResolved);
			} else {
				this.SetRunning(false);
			}
		}

		/// <summary>
		/// Stop is allowed whenever a run object exists, whatever its state.
		/// </summary>
		private void UpdateStopAllowed()
		{
			if (this.run != null) {
				this.SetStopAllowed(true);
			} else {
				this.SetStopAllowed(false);
			}
		}

		/// <summary>
		/// Editing needs a loaded current entry, no run in progress and a defined experiment. The
		/// Experiment property is read only after the run and entry checks pass.
		/// </summary>
		private void UpdateEditable()
		{
			if (this.run == null || this.run.CurrentEntry == null) {
				this.SetEditable(false);
			} else if (this.run.IsRunning) {
				this.SetEditable(false);
			} else if (!this.run.CurrentEntry.IsLoaded) {
				this.SetEditable(false);
			} else if (!this.run.Experiment.IsDefined) {
				this.SetEditable(false);
			} else {
				this.SetEditable(true);
			}
		}

		/// <summary>
		/// Uses the same chain of conditions as UpdateEditable, so the two flags change together.
		/// </summary>
		private void UpdateParametersEnabled()
		{
			if (this.run == null || this.run.CurrentEntry == null) {
				this.SetParametersEnabled(false);
			} else if (this.run.IsRunning) {
				this.SetParametersEnabled(false);
			} else if (!this.run.CurrentEntry.IsLoaded) {
				this.SetParametersEnabled(false);
			} else if (!this.run.Experiment.IsDefined) {
				this.SetParametersEnabled(false);
			} else {
				this.SetParametersEnabled(true);
			}
		}

		/// <summary>
		/// Popups are allowed while the run is open. RequestReset and ResetModel use this flag as
		/// their guard.
		/// </summary>
		private void UpdatePopupAllowed()
		{
			if (this.run != null) {
				this.SetPopupAllowed(this.run.IsOpen);
			} else {
				this.SetPopupAllowed(false);
			}
		}

		/// <summary>
		/// Closing needs the run to be both open and closable.
		/// </summary>
		private void UpdateCloseAllowed()
		{
			if (this.run != null) {
				this.SetCloseAllowed(this.run.IsOpen && this.run.IsClosable);
			} else {
				this.SetCloseAllowed(false);
			}
		}

		/// <summary>
		/// Complete needs runnability, a project and results in the results control; because it
		/// reads runnable, it must follow UpdateRunnable.
		/// </summary>
		private void UpdateComplete()
		{
			this.SetComplete(this.runnable && this.project != null && this.project.ResultsControl.HasResults);
		}

		private void SetRunnable(bool enabled)
		{
			// The event is raised only on an actual change, so subscribers see one event per flip
			// and none for repeated equal updates.
			if (this.runnable != enabled) {
				this.runnable = enabled;
				this.OnRunnableChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Negating the field inside the guard gives the same value as assigning enabled, since the
		/// branch runs only when the two differ. The same holds for every Set method below that
		/// uses negation.
		/// </summary>
		private void SetRunAllowed(bool enabled)
		{
			if (this.runAllowed != enabled) {
				this.runAllowed = !this.runAllowed;
				this.OnRunAllowedChanged(EventArgs.Empty);
			}
		}

		private void SetResetAllowed(bool enabled)
		{
			if (this.resetAllowed != enabled) {
				this.resetAllowed = !this.resetAllowed;
				this.OnResetAllowedChanged(EventArgs.Empty);
			}
		}

		private void SetExportAllowed(bool enabled)
		{
			if (this.exportAllowed != enabled) {
				this.exportAllowed = !this.exportAllowed;
				this.OnExportAllowedChanged(EventArgs.Empty);
			}
		}

		private void SetRunning(bool enabled)
		{
			if (this.running != enabled) {
				this.running = !this.running;
				this.OnRunningChanged(EventArgs.Empty);
			}
		}

		private void SetStopAllowed(bool enabled)
		{
			if (this.stopAllowed != enabled) {
				this.stopAllowed = !this.stopAllowed;
				this.OnStopAllowedChanged(EventArgs.Empty);
			}
		}

		private void SetEditable(bool enabled)
		{
			if (this.editable != enabled) {
				this.editable = !this.editable;
				this.OnEditableChanged(EventArgs.Empty);
			}
		}

		private void SetParametersEnabled(bool enabled)
		{
			if (this.parametersEnabled != enabled) {
				this.parametersEnabled = !this.parametersEnabled;
				this.OnParametersEnabledChanged(EventArgs.Empty);
			}
		}

		private void SetPopupAllowed(bool enabled)
		{
			if (this.popupAllowed != enabled) {
				this.popupAllowed = !this.popupAllowed;
				this.OnPopupAllowedChanged(EventArgs.Empty);
			}
		}

		private void SetCloseAllowed(bool enabled)
		{
			if (this.closeAllowed != enabled) {
				this.closeAllowed = !this.closeAllowed;
				this.OnCloseAllowedChanged(EventArgs.Empty);
			}
		}

		private void SetComplete(bool done)
		{
			if (this.complete != done) {
				this.complete = !this.complete;
				this.OnCompleteChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Cancelable is driven only by explicit calls: starting a run and the reset popup's Yes
		/// set it, while ResetModel and DisableCancel clear it.
		/// </summary>
		private void SetCancelable(bool enabled)
		{
			if (this.cancelable != enabled) {
				this.cancelable = enabled;
				this.OnCancelableChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Adds a RunnableChanged subscriber by the compare-and-swap loop described at
		/// SubscribeRefreshed.
		/// </summary>
		public void SubscribeRunnableChanged(EventHandler value)
		{
			EventHandler handler = this.runnableChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.runnableChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeRunnableChanged(EventHandler value)
		{
			EventHandler handler = this.runnableChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.runnableChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeRunAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.runAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.runAllowedChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeRunAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.runAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.runAllowedChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeResetAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.resetAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.resetAllowedChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeResetAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.resetAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.resetAllowedChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeExportAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.exportAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.exportAllowedChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeExportAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.exportAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.exportAllowedChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeRunningChanged(EventHandler value)
		{
			EventHandler handler = this.runningChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.runningChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeRunningChanged(EventHandler value)
		{
			EventHandler handler = this.runningChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.runningChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeStopAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.stopAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.stopAllowedChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeStopAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.stopAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.stopAllowedChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeEditableChanged(EventHandler value)
		{
			EventHandler handler = this.editableChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.editableChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeEditableChanged(EventHandler value)
		{
			EventHandler handler = this.editableChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.editableChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeParametersEnabledChanged(EventHandler value)
		{
			EventHandler handler = this.parametersEnabledChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.parametersEnabledChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeParametersEnabledChanged(EventHandler value)
		{
			EventHandler handler = this.parametersEnabledChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.parametersEnabledChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribePopupAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.popupAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.popupAllowedChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribePopupAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.popupAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.popupAllowedChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeCloseAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.closeAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.closeAllowedChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeCloseAllowedChanged(EventHandler value)
		{
			EventHandler handler = this.closeAllowedChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.closeAllowedChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeCompleteChanged(EventHandler value)
		{
			EventHandler handler = this.completeChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.completeChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeCompleteChanged(EventHandler value)
		{
			EventHandler handler = this.completeChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.completeChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		public void SubscribeCancelableChanged(EventHandler value)
		{
			EventHandler handler = this.cancelableChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
				handler = Interlocked.CompareExchange(ref this.cancelableChanged, combined, comparand);
			} while ((object)handler != comparand);
		}

		public void UnsubscribeCancelableChanged(EventHandler value)
		{
			EventHandler handler = this.cancelableChanged;
			EventHandler comparand;
			do {
				comparand = handler;
				EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
				handler = Interlocked.CompareExchange(ref this.cancelableChanged, removed, comparand);
			} while ((object)handler != comparand);
		}

		/// <summary>
		/// Raises the event synchronously on the caller's thread, with this object as sender. The
		/// method is virtual, so a subclass can react before or instead of the subscribers.
		/// </summary>
		protected virtual void OnRunnableChanged(EventArgs args)
		{
			if (this.runnableChanged != null) {
				this.runnableChanged(this, args);
			}
		}

		protected virtual void OnRunAllowedChanged(EventArgs args)
		{
			if (this.runAllowedChanged != null) {
				this.runAllowedChanged(this, args);
			}
		}

		protected virtual void OnResetAllowedChanged(EventArgs args)
		{
			if (this.resetAllowedChanged != null) {
				this.resetAllowedChanged(this, args);
			}
		}

		protected virtual void OnExportAllowedChanged(EventArgs args)
		{
			if (this.exportAllowedChanged != null) {
				this.exportAllowedChanged(this, args);
			}
		}

		protected virtual void OnRunningChanged(EventArgs args)
		{
			if (this.runningChanged != null) {
				this.runningChanged(this, args);
			}
		}

		protected virtual void OnStopAllowedChanged(EventArgs args)
		{
			if (this.stopAllowedChanged != null) {
				this.stopAllowedChanged(this, args);
			}
		}

		protected virtual void OnEditableChanged(EventArgs args)
		{
			if (this.editableChanged != null) {
				this.editableChanged(this, args);
			}
		}

		protected virtual void OnParametersEnabledChanged(EventArgs args)
		{
			if (this.parametersEnabledChanged != null) {
				this.parametersEnabledChanged(this, args);
			}
		}

		protected virtual void OnPopupAllowedChanged(EventArgs args)
		{
			if (this.popupAllowedChanged != null) {
				this.popupAllowedChanged(this, args);
			}
		}

		protected virtual void OnCloseAllowedChanged(EventArgs args)
		{
			if (this.closeAllowedChanged != null) {
				this.closeAllowedChanged(this, args);
			}
		}

		protected virtual void OnCompleteChanged(EventArgs args)
		{
			if (this.completeChanged != null) {
				this.completeChanged(this, args);
			}
		}

		protected virtual void OnCancelableChanged(EventArgs args)
		{
			if (this.cancelableChanged != null) {
				this.cancelableChanged(this, args);
			}
		}

		/// <summary>
		/// Starts a simulation of the parent project.
		/// </summary>
		public void StartSimulation()
		{
			// A first run, so ComputeStepCount receives false and yields -1.
			this.RunSimulation(false);
		}

		/// <summary>
		/// Starts a simulation of the parent project.
		/// </summary>
		public void RunSimulation(bool rerun)
		{
			// RunSynchronously executes the delegate on the calling thread, but
			// RunSimulationAsync's task is not awaited. RunSimulation therefore returns once the
			// folder selection is awaiting, and the rest of the start continues when that
			// selection completes.
			Task task = new Task(delegate {
				this.RunSimulationAsync(rerun);
			});
			task.RunSynchronously();
		}

		/// <summary>
		/// Starts a simulation of the parent project.
		/// </summary>
		private async Task RunSimulationAsync(bool rerun)
		{
			// Checks the cached runnable flag, not a fresh evaluation, so the flags must be
			// current when this is called.
			if (this.runnable) {
				string projectDirectory = null;
				if (this.form != null) {
					projectDirectory = await this.form.FileManager.SelectFolderAsync();
				}
				// Outside the browser, a null folder, such as from a cancelled selection or no
				// form, ends the start with nothing changed. In the browser the run goes ahead
				// with a null folder.
				if ((projectDirectory != null) || System.OperatingSystem.IsBrowser()) {
					// Marked cancelable before the job is made, so cancel can be offered while the
					// job starts. ResetModel or DisableCancel clears the flag.
					this.SetCancelable(true);

					// The test project is rebuilt only when no run is going, so a run in progress
					// keeps the project it started with.
					if (!this.run.IsRunning) {
						this.run.RefreshTestSimulationProject();
					}

					// Read after the refresh, so the job is made from the refreshed current
					// document.
					ModelSource source = this.run.CurrentDocument;
					SimulationJob job = this.ExecuteModel(
						source,
						this.modelOptions,
						projectDirectory);

					// A job that is not ready gets a full run request built from the specs. A
					// ready job is started with the step counts only.
					if (!job.IsReady) {
						// The context copies the specs through the engine mappers.
						// CreateRunRequest builds its own specs from the same SpecsControl values.
						SimulationContext modelingContext = new SimulationContext();
						modelingContext.Method = MethodMapper.ToEngineMethod(this.project.SpecsControl.Method);
						modelingContext.Randomness = RandomnessMapper.ToEngineRandomness(this.project.SpecsControl.Randomness);
						modelingContext.RandomSeed = this.project.SpecsControl.RandomSeed;
						modelingContext.StartTime = this.project.SpecsControl.StartTime;
						modelingContext.StopTime = this.project.SpecsControl.StopTime;
						modelingContext.DTime = this.project.SpecsControl.DTime;
						job.Start(
							this.CreateRunRequest(modelingContext),
							this.ComputeStepCount(rerun),
							this.GetMaxStepCount());
					} else {
						job.Start(
							this.ComputeStepCount(rerun),
							this.GetMaxStepCount());
					}
				}
			}
		}

		/// <summary>
		/// Starts a simulation of the specified entry.
		/// </summary>
		public void RunModel(ModelEntry entry)
		{
			this.RunModelEntry(entry, false);
		}

		/// <summary>
		/// Starts a simulation of the specified entry.
		/// </summary>
		public void RunModelEntry(ModelEntry entry, bool rerun)
		{
			Task task = new Task(delegate {
				this.RunModelEntryAsync(entry, rerun);
			});
			task.RunSynchronously();
		}

		/// <summary>
		/// Starts a simulation of the specified entry.
		/// </summary>
		private async Task RunModelEntryAsync(ModelEntry entry, bool rerun)
		{
			// Follows the same steps as RunSimulationAsync, but is guarded by CanRunEntry instead
			// of the runnable flag and runs the entry's source instead of the current document.
			if (this.CanRunEntry(entry)) {
				string projectDirectory = null;
				if (this.form != null) {
					projectDirectory = await this.form.FileManager.SelectFolderAsync();
				}
				if ((projectDirectory != null) || System.OperatingSystem.IsBrowser()) {
					// Set before the job exists, as in RunSimulationAsync.
					this.SetCancelable(true);

					if (!this.run.IsRunning) {
						this.run.RefreshTestSimulationProject();
					}

					ModelSource source = entry.Source;
					SimulationJob job = this.ExecuteModel(
						source,
						this.modelOptions,
						projectDirectory);

					if (!job.IsReady) {
						SimulationContext modelingContext = new SimulationContext();
						modelingContext.Method = MethodMapper.ToEngineMethod(this.project.SpecsControl.Method);
						modelingContext.Randomness = RandomnessMapper.ToEngineRandomness(this.project.SpecsControl.Randomness);
						modelingContext.RandomSeed = this.project.SpecsControl.RandomSeed;
						modelingContext.StartTime = this.project.SpecsControl.StartTime;
						modelingContext.StopTime = this.project.SpecsControl.StopTime;
						modelingContext.DTime = this.project.SpecsControl.DTime;
						job.Start(
							this.CreateRunRequest(modelingContext),
							this.ComputeStepCount(rerun),
							this.GetMaxStepCount());
					} else {
						job.Start(
							this.ComputeStepCount(rerun),
							this.GetMaxStepCount());
					}
				}
			}
		}

		private RunRequest CreateRunRequest(SimulationContext context)
		{
			// The nested conditionals map ViewState.Euler to Euler, RungeKutta2 to RungeKutta2,
			// and any other value to RungeKutta4. PriorityLevel.Simple maps to the simple
			// generator, SimpleWithSeed to a seeded one using RandomSeed, and anything else to the
			// strong generator.
			global::Simulation.Qualeto.Specs specs = new global::Simulation.Qualeto.Specs(
				this.project.SpecsControl.StartTime,
				this.project.SpecsControl.StopTime,
				this.project.SpecsControl.DTime,
				this.project.SpecsControl.Method == ViewState.Euler ? global::Simulation.Qualeto.Method.Euler : this.project.SpecsControl.Method == ViewState.RungeKutta2 ? global::Simulation.Qualeto.Method.RungeKutta2 : global::Simulation.Qualeto.Method.RungeKutta4,
				this.project.SpecsControl.Randomness == PriorityLevel.Simple ? global::Simulation.Qualeto.GeneratorType.SimpleGenerator : this.project.SpecsControl.Randomness == PriorityLevel.SimpleWithSeed ? global::Simulation.Qualeto.GeneratorType.NewSimpleGeneratorWithSeed(this.project.SpecsControl.RandomSeed) : global::Simulation.Qualeto.GeneratorType.StrongGenerator);
			global::Simulation.Qualeto.Experiments.Experiment experiment = new global::Simulation.Qualeto.Experiments.Experiment();
			experiment.Specs = specs;
			// Building the providers opens the results window as a side effect, so every run
			// request made here shows a new window.
			IExperimentProvider<ExperimentWriter>[] experimentProviders = this.CreateExperimentProviders().ToArray();
			// The same RunCount is stored on the experiment and is also passed to the request.
			experiment.RunCount = this.project.SimulationQueue.RunCount;
			return
				new RunRequest(
					experiment,
					context,
					this.project.SimulationQueue.IsLogging,
					this.project.SimulationQueue.RunCount,
					experimentProviders);
		}

		/// <summary>
		/// A rerun gets the period divided by the time step, rounded with Math.Round's
		/// round-half-to-even rule. For example, a period of 10 and dt of 0.1 give 100 steps. A
		/// period of 0.04 with dt 0.1 rounds 0.4 to 0, which is raised to 1. A first run gets -1.
		/// </summary>
		private int ComputeStepCount(bool rerun)
		{
			if (rerun) {
				double dt = this.project.SpecsControl.DTime;
				int stepCount = (int)Math.Round(this.project.SimulationQueue.TimePeriod / dt);
				if (stepCount <= 0) {
					return 1;
				} else {
					return stepCount;
				}
			} else {
				return -1;
			}
		}

		private long GetMaxStepCount()
		{
			// The cap is SpecsLoggingMaxCount itself, the most steps logged, whatever the time
			// step; for example 1000 gives 1000.
			return this.project.SimulationQueue.SpecsLoggingMaxCount;
		}

		/// <summary>
		/// Reuses the source's existing job when it has one. Otherwise it creates one under a wait
		/// cursor and restores the previous cursor in finally, even when CreateJob throws. The form
		/// must be set, because its window is read for the cursor.
		/// </summary>
		private SimulationJob ExecuteModel(
			ModelSource source,
			ModelOptions options,
			string projectDirectory)
		{
			if (source.HasJob) {
				return source.Job;
			}
			Cursor prevCursor = form.TopLevelWindow.Cursor;
            form.TopLevelWindow.Cursor = new Cursor(StandardCursorType.Wait);
			try {
				return
					source.CreateJob(
						options,
						ExecutionMode.Default,
						projectDirectory);
			} finally {
                form.TopLevelWindow.Cursor = prevCursor;
			}
		}

		/// <summary>
		/// Stops the job of the current model.
		/// </summary>
		public void ConfirmRun()
		{
			// Guarded by runAllowed, which UpdateRunAllowed sets only when the current document
			// has a job. The call stops that job.
			if (this.runAllowed) {
				this.run.CurrentDocument.Job.Stop();
			}
		}

		/// <summary>
		/// Stops the simulation.
		/// </summary>
		public void CancelRun()
		{
			// Guarded by resetAllowed, which mirrors run.IsRunning as of the last update.
			if (this.resetAllowed) {
				this.run.StopSimulation();
			}
		}

		/// <summary>
		/// Asks whether the simulation should be reset.
		/// </summary>
		public void RequestReset()
		{
			// The question is shown only while the run is open. Its Yes handler does the reload.
			if (this.popupAllowed) {
				this.form.ShowPopupThen(this.ShowResetPopup, null);
			}
		}

		/// <summary>
		/// Resets the simulation.
		/// </summary>
		public void ResetModel()
		{
			// The project is reloaded only while popups are allowed, but cancel is cleared in
			// every case.
			if (this.popupAllowed) {
				this.run.ReloadSimulationProject();
			}
			this.SetCancelable(false);
		}

		/// <summary>
		/// Starts the simulation if it can be exported.
		/// </summary>
		public ChangeKind TryStartSimulation()
		{
			// Returns ChangeKind.Off on every path, whether or not a simulation was started.
			ChangeKind result = ChangeKind.Off;
			// The source is made from the model as it stands before it is judged.
			if (this.run != null) {
				this.run.RefreshTestSimulationProject();
			}
			// The export flag mirrors runnability, so a model that cannot run gets the unresolved
			// message here.
			if (!this.IsExportAllowed) {
				this.form.ShowPopupThen(this.ShowUnresolvedPopup, null);
				return result;
			}
			if (this.form != null) {
				this.StartSimulation();
			}
			return result;
		}

		private void InitializeHost()
		{
			// Loads the host with the top-level window that contains the form's root control.
			this.host.Load(TopLevel.GetTopLevel(this.form.RootControl));
		}

		/// <summary>
		/// Requests the simulation parameters.
		/// </summary>
		public void RequestParameters()
		{
			// Shows the parameters popup, whose OK handler writes the values back into the
			// project's specs.
			this.form.ShowPopupThen(this.ShowParametersPopup, null);
		}

		/// <summary>
		/// Starts exporting the project to an application.
		/// </summary>
		public void StartRunAsync()
		{
			// The task wraps an async void method, so it completes when RunPipelineAsync reaches
			// its first await. StartRunAsync returns then, and the export finishes later.
			Task task = new Task(this.RunPipelineAsync);
			task.RunSynchronously();
		}

		/// <summary>
		/// Selects the folder where the application will be exported to.
		/// </summary>
		public async Task PickFolderAsync()
		{
			// Two selections are made in turn. The form's folder selection supplies sourceFile,
			// which is later the base for resolving assembly references, and the storage
			// provider's picker chooses the export target. Stopping at either step exports
			// nothing. Only the first picked folder is used.
			if (this.form != null) {
				string sourceFile = await this.form.FileManager.SelectFolderAsync();
				if (sourceFile != null) {
					IStorageProvider storageProvider = this.form.TopLevelWindow.StorageProvider;
					FolderPickerOpenOptions options = new FolderPickerOpenOptions();
					options.Title = exportApplicationTitle;
					IReadOnlyList<IStorageFolder> folders = await storageProvider.OpenFolderPickerAsync(options);
					if (folders != null && folders.Count > 0) {
						this.ExportApplication(folders[0].Path.LocalPath, sourceFile);
					}
				}
			}
		}

		/// <summary>
		/// Writes the model's code, the project files and the readme into the folder, and tells
		/// that the application has been exported.
		/// </summary>
		private void ExportApplication(string projectDirectory, string sourceFile)
		{
			// Needs a run with a current document. The generated code is written with tab
			// indentation, then the template files are written, then the done message is shown.
			ModelSource source = this.run.CurrentDocument;
			System.CodeDom.CodeCompileUnit unit = ModelSourceParser.GenerateCodeFromModel(source);
			// File.CreateText replaces any existing Model.cs in the folder.
			using (StreamWriter writer = File.CreateText(projectDirectory + Path.DirectorySeparatorChar + "Model.cs")) {
				new Microsoft.CSharp.CSharpCodeProvider().GenerateCodeFromCompileUnit(
					unit, new System.CodeDom.Compiler.IndentedTextWriter(writer, "\t"), new System.CodeDom.Compiler.CodeGeneratorOptions());
			}
			// The external assemblies of the model become references in the project file, resolved
			// against the folder chosen first.
			this.ExportApplicationFiles(projectDirectory, ModelSourceParser.CollectExternalAssemblies(source), sourceFile);
			this.form.ShowPopupThen(this.ShowExportDonePopup, null);
		}

		/// <summary>
		/// Copy template project files to a new directory.
		/// </summary>
		private void ExportApplicationFiles(
			string projectDirectory,
			ICollection<string> refFiles,
			string refDirectory)
		{
			// Each template is read from the application's assets and closed after use.
			// Model.csproj gets the references, Run.cs gets the spec values, and
			// Directory.Build.props and README.txt get the library location.
			using (Stream tempStream = AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Resources/Templates/Model.csproj.template"))) {
				this.WriteProjectFile(
					tempStream,
					projectDirectory + Path.DirectorySeparatorChar + "Model.csproj",
					refFiles,
					refDirectory);
			}
			using (Stream tempStream = AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Resources/Templates/Run.cs.template"))) {
				this.WriteSubstitutedFile(
					tempStream,
					projectDirectory + Path.DirectorySeparatorChar + "Run.cs");
			}
			using (Stream tempStream = AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Resources/Templates/Directory.Build.props.template"))) {
				this.WriteLibraryFile(
					tempStream,
					projectDirectory + Path.DirectorySeparatorChar + "Directory.Build.props");
			}
			using (Stream tempStream = AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Resources/Templates/README.txt.template"))) {
				this.WriteLibraryFile(
					tempStream,
					projectDirectory + Path.DirectorySeparatorChar + "README.txt");
			}
		}

		/// <summary>
		/// Creates a C# project file for Model.
		/// </summary>
		private void WriteProjectFile(
			Stream tempStream,
			string projectFile,
			ICollection<string> refFiles,
			string refDirectory)
		{
			this.CopyTemplate(
				tempStream,
				projectFile,
				(template => {
					// Writes one Reference line per external assembly, with its resolved absolute
					// path. An empty collection replaces the placeholder with an empty string.
					StringBuilder referencesCode = new StringBuilder();
					foreach (string refFile in refFiles) {
						string refFilePath = ResolveReferencePath(refFile, refDirectory);
						referencesCode.Append("    <Reference Include=\"" + refFilePath + "\" />\n");
					}
					return template.Replace("${ExternalAssemblyFileReferences}", referencesCode.ToString());
				}));
		}

		/// <summary>
		/// Creates a file that refers to the library location.
		/// </summary>
		private void WriteLibraryFile(
			Stream tempStream,
			string projectFile)
		{
			// The directory of the assembly that contains this class is written in place of the
			// library placeholder.
			string localAssemblyLocation = Path.GetDirectoryName(typeof(ProjectSimulation).Assembly.Location);
			this.CopyTemplate(
				tempStream,
				projectFile,
				(template => {
					return template.Replace("${RenreNexLib}", localAssemblyLocation);
				}));
		}

		/// <summary>
		/// Creates a file with the simulation specs substituted.
		/// </summary>
		private void WriteSubstitutedFile(
			Stream tempStream,
			string codeFile)
		{
			this.CopyTemplate(
				tempStream,
				codeFile,
				this.SubstituteTimeParameters);
		}

		/// <summary>
		/// Creates a file as it is in the template.
		/// </summary>
		private void WriteVerbatimFile(
			Stream tempStream,
			string projectFile)
		{
			// Uses an identity transform, so the template is written unchanged.
			this.CopyTemplate(
				tempStream,
				projectFile,
				(template => {
					return template;
				}));
		}

		/// <summary>
		/// Create a project file.
		/// </summary>
		private void CopyTemplate(
			Stream tempStream,
			string projectFile,
			Func<string, string> transform)
		{
			// The whole template is copied into memory and rewound to the start before reading,
			// because the reader must start at its beginning. It is then read as text,
			// transformed, and written to the target, and File.CreateText replaces any existing
			// file.
			using (Stream inTempStream = new MemoryStream()) {
				tempStream.CopyTo(inTempStream);
				tempStream.Flush();
				inTempStream.Seek(0, SeekOrigin.Begin);
				using (StreamReader templateReader = new StreamReader(inTempStream)) {
					string template = templateReader.ReadToEnd();
					string projectData = transform(template);
					using (StreamWriter projectWriter = File.CreateText(projectFile)) {
						projectWriter.Write(projectData);
					}
				}
			}
		}

		private static string ResolveReferencePath(string refFile, string basePath)
		{
			// A relative reference is resolved against the directory part of basePath, and an
			// absolute one is only normalised. For example, "lib/A.dll" with basePath "/p/src"
			// takes "/p" from GetDirectoryName and gives "/p/lib/A.dll".
			return Path.GetFullPath(refFile, Path.GetDirectoryName(basePath));
		}

		/// <summary>
		/// Disables the cancelling.
		/// </summary>
		public void DisableCancel()
		{
			this.SetCancelable(false);
		}

		/// <summary>
		/// Prepare a name for the title.
		/// </summary>
		private string GetSafeFileName()
		{
			// Without a project the result is an empty string. Otherwise, characters outside the
			// first pattern's class become underscores, runs of underscores shrink to one (for
			// example "a___b" becomes "a_b"), and the name is cut to 128 characters.
			if (this.project != null) {
				string name = this.project.Document.Title;
				name = Regex.Replace(name, @"[^\w\s-_]", "_");
				name = Regex.Replace(name, @"[_]+", "_");
				if (name.Length > 128) {
					name = name.Substring(0, 128);
				}
				return name;
			} else {
				return "";
			}
		}

		/// <summary>
		/// Infinities and NaN are written as the words that ParseDouble reads back. Integral values
		/// get two decimals, so 3 becomes "3.00". Other values use the invariant general format, so
		/// 0.25 becomes "0.25".
		/// </summary>
		private static string FormatDouble(double x) {
			if (double.IsInfinity(x)) {
				if (double.IsPositiveInfinity(x)) {
					return "infinity";
				} else{
					return "-infinity";
				}
			} else if (double.IsNaN(x)) {
				return "nan";
			} else if (x == (int)x) {
				return string.Format(NumberFormatInfo.InvariantInfo, "{0:F}", x);
			} else {
				return Convert.ToString(x, NumberFormatInfo.InvariantInfo);
			}
		}
		
		/// <summary>
		/// Inverse of FormatDouble. Other text is parsed with the invariant culture, so "3.00"
		/// gives 3. Text that is not a number throws, and the parameters popup catches this and
		/// shows the message.
		/// </summary>
		private static double ParseDouble(string str) {
			if (str == "infinity") {
				return double.PositiveInfinity;
			} else if (str == "-infinity") {
				return double.NegativeInfinity;
			} else if (str == "nan") {
				return double.NaN;
			} else {
				return Convert.ToDouble(str, NumberFormatInfo.InvariantInfo);
			}
		}
		
		private static string FormatInt(int x) {
			return Convert.ToString(x, NumberFormatInfo.InvariantInfo);
		}
		
		/// <summary>
		/// Parses with the invariant culture. Non-numeric or out-of-range text throws, and null
		/// gives 0.
		/// </summary>
		private static int ParseInt(string str) {
			return Convert.ToInt32(str, NumberFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Requests a simulation resetting.
		/// </summary>
		private void ShowResetPopup(ProjectPopup popup)
		{
			// No only hides the popup. Yes hides it, marks the run cancelable and reloads the
			// simulation project, the same reload that ResetModel does without asking.
			YesNoControl yesNoControl = new YesNoControl(resetText);
			yesNoControl.InheritBackground(form.MainDiagram.GetControl());
			yesNoControl.NoClicked += delegate (object sender, EventArgs args) {
				popup.SetShown(false);
			};
			yesNoControl.YesClicked += delegate (object sender, EventArgs args) {
				popup.SetShown(false);
				this.SetCancelable(true);
				this.run.ReloadSimulationProject();
			};
			popup.SetContent(yesNoControl);
		}

		/// <summary>
		/// Shows that the simulation is unresolved.
		/// </summary>
		private void ShowUnresolvedPopup(ProjectPopup popup)
		{
			// Shows the unresolved message until it is confirmed.
			MessageControl simulationMessage = new MessageControl(simulationUnresolvedText);
			simulationMessage.ApplyTopLevelBackground(form.MainDiagram.GetControl());
			simulationMessage.Confirmed += delegate(object sender, EventArgs args) {
				popup.SetShown(false);
			};
			popup.SetContent(simulationMessage);
		}

		/// <summary>
		/// Requests the simulation parameters.
		/// </summary>
		private void ShowParametersPopup(ProjectPopup popup)
		{
			// The fields are filled with the current values through FormatDouble and FormatInt, so
			// the OK handler can parse them back with the matching Parse methods.
			SelectParameterControl parameterControl = new SelectParameterControl();
			parameterControl.SetStartTime(FormatDouble(this.project.SpecsControl.StartTime));
			parameterControl.SetStopTime(FormatDouble(this.project.SpecsControl.StopTime));
			parameterControl.SetDeltaTime(FormatDouble(this.project.SpecsControl.DTime));
			parameterControl.SetIntegrationMethod(this.project.SpecsControl.Method);
			parameterControl.SetRandomGenerator(this.project.SpecsControl.Randomness);
			parameterControl.SetSeed(FormatInt(this.project.SpecsControl.RandomSeed));
			parameterControl.SetRunCount(FormatInt(this.project.SimulationQueue.RunCount));
			parameterControl.ApplyBackground(form.MainDiagram.GetControl());
			parameterControl.AddCancelHandler(delegate(object sender, EventArgs args) {
				popup.SetShown(false);
			});
			parameterControl.AddOkHandler(delegate(object sender, EventArgs args) {
				// The popup is hidden before parsing, so a failure shows a separate error popup
				// instead of keeping the form open.
				popup.SetShown(false);
				// Values are stored one by one. If one fails to parse, the values stored before it
				// stay. For example, a bad time step leaves the new start and stop times in place
				// and skips the rest.
				try {
					this.project.TraceMessage("Updating the parameters");
					this.project.SpecsControl.StartTime = ParseDouble(parameterControl.GetStartTime());
					this.project.SpecsControl.StopTime = ParseDouble(parameterControl.GetStopTime());
					this.project.SpecsControl.DTime = ParseDouble(parameterControl.GetDeltaTime());
					// The same run count field is stored both on the specs and on the simulation
					// queue.
					this.project.SpecsControl.RunCount = ParseInt(parameterControl.GetRunCount());
					this.project.SpecsControl.Method = parameterControl.GetIntegrationMethod();
					this.project.SpecsControl.Randomness = parameterControl.GetRandomGenerator();
					this.project.SpecsControl.RandomSeed = ParseInt(parameterControl.GetSeed());
					this.project.SimulationQueue.RunCount = ParseInt(parameterControl.GetRunCount());
					// Called only after every value has been stored without error.
					this.project.UpdateControls();
				} catch (Exception ex) {
					// The error popup shows the exception's message text as it is.
					this.form.ShowPopupThen(delegate(ProjectPopup errorPopup) {
						MessageControl errorMessage = new MessageControl(ex.Message);
						errorMessage.ApplyTopLevelBackground(form.MainDiagram.GetControl());
						errorMessage.Confirmed += delegate(object sender2, EventArgs args2) {
							errorPopup.SetShown(false);
						};
						errorPopup.SetContent(errorMessage);
					}, null);
				}
			});
			popup.SetContent(parameterControl);
		}

		/// <summary>
		/// The providers of the runs' output, each in its own part of the window of the results:
		/// the deviation chart, the histogram of the last values, their statistics, the table of
		/// the runs, the summary text and the last values run by run; and the graphs on the pages
		/// of the project.
		/// </summary>
		private IEnumerable<IExperimentProvider<ExperimentWriter>> CreateExperimentProviders()
		{
			// Opens a 720 by 640 window titled with runTitle, holding a scrolling stack, and shows
			// it at once, before any run produces output.
			StackPanel results = new StackPanel();
			Window window = new Window();
			window.Title = runTitle;
			window.Width = 720;
			window.Height = 640;
			window.Content = new ScrollViewer { Content = results };
			window.Show();
			List<IExperimentProvider<ExperimentWriter>> providers = new List<IExperimentProvider<ExperimentWriter>>();
			// Each built-in provider gets its own panel, stacked in the order they are added here.
			providers.Add(new global::Charts.ChartProvider(AddResultsPanel(results)));
			providers.Add(new global::Charts.ChartProvider2(AddResultsPanel(results)));
			providers.Add(new global::Charts.StatsProvider(AddResultsPanel(results)));
			providers.Add(new global::Charts.TableProvider(AddResultsPanel(results)));
			providers.Add(new global::Charts.TextReportProvider(AddResultsPanel(results)));
			providers.Add(new global::Charts.SignalProvider(AddResultsPanel(results)));
			// Every entry on every library page that is a design element with a graph adds that
			// graph as a further provider, after the built-in ones.
			global::Collections.DiagramList pages = this.host.Model().LibraryObjects();
			for (int i = 0; i < pages.Count; i++) {
				foreach (global::Documents.EntryBase entry in pages.GetItem(i).GetDocument().Entries()) {
					RenreNex.UI.Documents.DesignElement element = entry as RenreNex.UI.Documents.DesignElement;
					if (element != null && element.GetGraph() != null) {
						providers.Add(element.GetGraph());
					}
				}
			}
			return providers;
		}

		/// <summary>
		/// Appends a new empty panel to the results stack and returns it, so panels appear top to
		/// bottom in call order.
		/// </summary>
		private static Panel AddResultsPanel(StackPanel results)
		{
			StackPanel panel = new StackPanel();
			results.Children.Add(panel);
			return panel;
		}

		/// <summary>
		/// Shows the code generated from the current model, or that the model is unresolved.
		/// </summary>
		public void Generate()
		{
			// A missing run or document, or an unresolved document, shows the unresolved message
			// instead of code.
			ModelSource source = this.run == null ? null : this.run.CurrentDocument;
			if (source == null || !source.IsResolved) {
				this.form.ShowPopupThen(this.ShowUnresolvedPopup, null);
				return;
			}
			// Unlike the export, the code here is generated into a string with default options and
			// no tab writer.
			StringWriter code = new StringWriter(CultureInfo.InvariantCulture);
			new Microsoft.CSharp.CSharpCodeProvider().GenerateCodeFromCompileUnit(
				ModelSourceParser.GenerateCodeFromModel(source), code, new System.CodeDom.Compiler.CodeGeneratorOptions());
			this.ShowText(code.ToString());
		}

		/// <summary>
		/// Shows the title of the model and the specs of its simulation.
		/// </summary>
		public void Describe()
		{
			// Needs a project. For example, the output could be the title, then "start 0.00, stop
			// 10.00, dt 0.25, Euler, Simple, seed 42, runs 1", where integral times get two
			// decimals and the method and randomness print as their enum names.
			SimulationSpecs specs = this.project.SpecsControl;
			StringBuilder text = new StringBuilder();
			text.Append(this.project.Document.Title).Append('\n');
			text.Append("start ").Append(FormatDouble(specs.StartTime));
			text.Append(", stop ").Append(FormatDouble(specs.StopTime));
			text.Append(", dt ").Append(FormatDouble(specs.DTime));
			text.Append(", ").Append(specs.Method).Append(", ").Append(specs.Randomness);
			text.Append(", seed ").Append(FormatInt(specs.RandomSeed));
			text.Append(", runs ").Append(FormatInt(this.project.SimulationQueue.RunCount));
			this.ShowText(text.ToString());
		}

		/// <summary>
		/// Shows the text in a large message popup, which closes when confirmed.
		/// </summary>
		private void ShowText(string text)
		{
			this.form.ShowPopupThen(delegate(ProjectPopup popup) {
				LargeMessageControl message = new LargeMessageControl(text);
				message.ApplyTopLevelBackground(form.MainDiagram.GetControl());
				message.Confirmed += delegate(object sender, EventArgs args) {
					popup.SetShown(false);
				};
				popup.SetContent(message);
			}, null);
		}

		/// <summary>
		/// An async void method, so its caller cannot await it and it returns at the first await.
		/// </summary>
		private async void RunPipelineAsync()
		{
			await this.PickFolderAsync();
		}

		/// <summary>
		/// Shows that the application has been exported.
		/// </summary>
		private void ShowExportDonePopup(ProjectPopup popup)
		{
			// Shows the export-done message until it is confirmed.
			MessageControl doneMessage = new MessageControl(exportApplicationDoneTitle);
			doneMessage.ApplyTopLevelBackground(form.MainDiagram.GetControl());
			doneMessage.Confirmed += delegate(object sender, EventArgs args) {
				popup.SetShown(false);
			};
			popup.SetContent(doneMessage);
		}

		/// <summary>
		/// Substitutes the simulation specs and the run count in the template, as a run in the
		/// program takes them.
		/// </summary>
		private string SubstituteTimeParameters(string template)
		{
			// Numbers are written with the invariant culture, so the decimal separator is always a
			// dot. For example, a time step of 0.25 becomes "0.25". The method and randomness are
			// written as the names of the engine values given by the mappers.
			return
				template
				.Replace("${Method}", MethodMapper.ToEngineMethod(this.project.SpecsControl.Method).ToString())
				.Replace("${Randomness}", RandomnessMapper.ToEngineRandomness(this.project.SpecsControl.Randomness).ToString())
				.Replace("${RandomSeed}", this.project.SpecsControl.RandomSeed.ToString(CultureInfo.InvariantCulture))
				.Replace("${RunCount}", this.project.SimulationQueue.RunCount.ToString(CultureInfo.InvariantCulture))
				.Replace("${StartTime}", this.project.SpecsControl.StartTime.ToString(CultureInfo.InvariantCulture))
				.Replace("${StopTime}", this.project.SpecsControl.StopTime.ToString(CultureInfo.InvariantCulture))
				.Replace("${DTime}", this.project.SpecsControl.DTime.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Changed only through the Form property. While a form is assigned, host, project, run and
		/// validator are set together, and OnFormChanging clears them.
		/// </summary>
		private ProjectForm form;
		private ExportOptions host;
		/// <summary>
		/// Created in the constructor and shared by every run and job created later.
		/// </summary>
		private ModelOptions modelOptions;
		private SimulationProject project;
		private ModelValidator validator;
		private EventHandler refreshed;
		private EventHandler closed;
		private SimulationRun run;
		/// <summary>
		/// Cached flags, each changed only by its Set method, which raises the matching event
		/// below.
		/// </summary>
		private bool runnable;
		private bool runAllowed;
		private bool resetAllowed;
		private bool exportAllowed;
		private bool running;
		private bool stopAllowed;
		private bool editable;
		private bool parametersEnabled;
		private bool popupAllowed;
		private bool closeAllowed;
		private bool cancelable;
		private bool complete;
		/// <summary>
		/// Handler lists maintained by the compare-and-swap Subscribe and Unsubscribe methods and
		/// raised by the On methods.
		/// </summary>
		private EventHandler runnableChanged;
		private EventHandler runAllowedChanged;
		private EventHandler resetAllowedChanged;
		private EventHandler exportAllowedChanged;
		private EventHandler runningChanged;
		private EventHandler stopAllowedChanged;
		private EventHandler editableChanged;
		private EventHandler parametersEnabledChanged;
		private EventHandler popupAllowedChanged;
		private EventHandler closeAllowedChanged;
		private EventHandler completeChanged;
		private EventHandler cancelableChanged;
	}
}
