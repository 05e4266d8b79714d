using System;

using App;
using Commands;
using RenreNex.Lang.Simulations;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// The simulation of the open project: the model source that the host holds, the job that
	/// runs it, and the news of both.
	/// </summary>
	public class SimulationRun
	{
		private readonly ExportOptions host;
		private readonly SimulationProject project;
		private readonly ExperimentState experiment;
		private readonly ModelOptions options;
		private EventHandler<ModelUpdatedArgs> modelUpdated;
		private EventHandler<StateUpdatedArgs> resultUpdated;
		private EventHandler refreshed;

		public SimulationRun(ExportOptions host, SimulationProject project, ModelOptions options)
		{
			this.host = host;
			this.project = project;
			this.experiment = new ExperimentState(project);
			this.options = options;
			options.JobStarted += OnJobStarted;
			options.JobStopped += OnJobStopped;
		}

		/// <summary>
		/// The model source of the project, or null until the host holds one.
		/// </summary>
		public ModelSource CurrentDocument
		{
			get
			{
				return host.ModelSource;
			}
		}

		/// <summary>
		/// The entry of the project's model.
		/// </summary>
		public ModelEntry CurrentEntry
		{
			get
			{
				return new ModelEntry(CurrentDocument);
			}
		}

		/// <summary>
		/// The experiment that the specs of the project define.
		/// </summary>
		public ExperimentState Experiment
		{
			get
			{
				return experiment;
			}
		}

		/// <summary>
		/// Whether the job of the source is running.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				ModelSource source = CurrentDocument;
				return source != null && source.HasJob && source.Job.IsRunning;
			}
		}

		/// <summary>
		/// Whether a project is open.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return host != null;
			}
		}

		/// <summary>
		/// Whether the project can be closed, which it cannot while it runs.
		/// </summary>
		public bool IsClosable
		{
			get
			{
				return !IsRunning;
			}
		}

		public void AddModelUpdated(EventHandler<ModelUpdatedArgs> handler)
		{
			modelUpdated += handler;
		}

		public void RemoveModelUpdated(EventHandler<ModelUpdatedArgs> handler)
		{
			modelUpdated -= handler;
		}

		public void AddRefreshed(EventHandler handler)
		{
			refreshed += handler;
		}

		public void RemoveRefreshed(EventHandler handler)
		{
			refreshed -= handler;
		}

		public void AddResultUpdated(EventHandler<StateUpdatedArgs> handler)
		{
			resultUpdated += handler;
		}

		public void RemoveResultUpdated(EventHandler<StateUpdatedArgs> handler)
		{
			resultUpdated -= handler;
		}

		/// <summary>
		/// Tells that the state of the simulation may have changed.
		/// </summary>
		public void Refresh()
		{
			refreshed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Stops following the jobs of the options.
		/// </summary>
		public void Close()
		{
			options.JobStarted -= OnJobStarted;
			options.JobStopped -= OnJobStopped;
		}

		/// <summary>
		/// Makes the host's source of the model anew from the project as it stands now, unless its
		/// job is running, and tells that the source is updated. The job of the source replaced
		/// is let go with its compiled model.
		/// </summary>
		public void RefreshTestSimulationProject()
		{
			if (!IsRunning)
			{
				ModelSource previous = host.ModelSource;
				host.ModelSource = new ModelSource(host.Model().CreateDomain());
				if (previous != null && previous.HasJob)
				{
					previous.Job.Dispose();
				}
			}
			modelUpdated?.Invoke(this, new ModelUpdatedArgs());
		}

		/// <summary>
		/// Stops the job of the source.
		/// </summary>
		public void StopSimulation()
		{
			if (IsRunning)
			{
				CurrentDocument.Job.Stop();
			}
		}

		/// <summary>
		/// Stops the runs and drops their results, so the project starts over.
		/// </summary>
		public void ReloadSimulationProject()
		{
			StopSimulation();
			project.ResultsControl.HasResults = false;
			resultUpdated?.Invoke(this, new StateUpdatedArgs());
			Refresh();
		}

		private void OnJobStarted(object sender, EventArgs e)
		{
			Refresh();
		}

		private void OnJobStopped(object sender, EventArgs e)
		{
			// Only the job of the current source counts; a job of a source replaced since is over.
			if (CurrentDocument == null || sender != CurrentDocument.Job)
			{
				return;
			}
			project.ResultsControl.HasResults = true;
			resultUpdated?.Invoke(this, new StateUpdatedArgs());
			Refresh();
		}

		/// <summary>
		/// The experiment of the project: defined when its specs give runs to make.
		/// </summary>
		public class ExperimentState
		{
			private readonly SimulationProject project;

			public ExperimentState(SimulationProject project)
			{
				this.project = project;
			}

			public bool IsDefined
			{
				get
				{
					SimulationSpecs specs = project.SpecsControl;
					return specs.DTime > 0 && specs.StopTime > specs.StartTime && specs.RunCount > 0;
				}
			}
		}
	}

	/// <summary>
	/// A model of the project and the source it is run from.
	/// </summary>
	public class ModelEntry
	{
		private readonly ModelSource source;

		public ModelEntry(ModelSource source)
		{
			this.source = source;
		}

		public ModelSource Source
		{
			get
			{
				return source;
			}
		}

		/// <summary>
		/// Whether the model has a source.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				return source != null;
			}
		}
	}

	/// <summary>
	/// Tells that the model source of the simulation has changed.
	/// </summary>
	public class ModelUpdatedArgs : EventArgs
	{
	}

	/// <summary>
	/// Tells that a state of the simulation has changed.
	/// </summary>
	public class StateUpdatedArgs : EventArgs
	{
	}

	/// <summary>
	/// Tells that an entity was added to the model.
	/// </summary>
	public class EntityAddedArgs : EventArgs
	{
	}

	/// <summary>
	/// Tells that an entity was removed from the model.
	/// </summary>
	public class EntityRemovedArgs : EventArgs
	{
	}

	/// <summary>
	/// Tells that an entity of the model has changed.
	/// </summary>
	public class EntityChangedArgs : EventArgs
	{
	}
}
