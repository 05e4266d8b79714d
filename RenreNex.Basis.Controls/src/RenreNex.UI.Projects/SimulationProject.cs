using System;

using App;
using Logging;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// The project as its simulation sees it: the specs and the queue of the runs that the model
	/// keeps, whether results are there, and the log of what is done.
	/// </summary>
	public class SimulationProject
	{
		private readonly ProjectModel model;
		private readonly ProjectLogBase log;
		private readonly SimulationResults results = new SimulationResults();
		private EventHandler controlsUpdated;

		public SimulationProject(ProjectModel model, ProjectLogBase log)
		{
			this.model = model;
			this.log = log;
		}

		public SimulationSpecs SpecsControl
		{
			get
			{
				return model.Specs();
			}
		}

		public SimulationQueue SimulationQueue
		{
			get
			{
				return model.Queue();
			}
		}

		public SimulationResults ResultsControl
		{
			get
			{
				return results;
			}
		}

		public ProjectModel Document
		{
			get
			{
				return model;
			}
		}

		/// <summary>
		/// Writes the message to the project's log.
		/// </summary>
		public void TraceMessage(string message)
		{
			log.Info(message);
		}

		/// <summary>
		/// Tells the controls that the specs or the queue have changed.
		/// </summary>
		public void UpdateControls()
		{
			model.History().RecordSimulation();
			controlsUpdated?.Invoke(this, EventArgs.Empty);
		}

		public void AddControlsUpdated(EventHandler handler)
		{
			controlsUpdated += handler;
		}

		public void RemoveControlsUpdated(EventHandler handler)
		{
			controlsUpdated -= handler;
		}
	}

	/// <summary>
	/// Whether the runs of the simulation have left results to see.
	/// </summary>
	public class SimulationResults
	{
		public bool HasResults { get; set; }
	}
}
