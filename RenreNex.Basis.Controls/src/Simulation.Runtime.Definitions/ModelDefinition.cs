namespace Simulation.Runtime.Definitions
{
	using System.Collections.Generic;
	using Simulation.Qualeto;
	using Simulation.Qualeto.Results;

	/// <summary>
	/// Defines a compiled model to run: its simulation and its result sources, one an experiment.
	/// </summary>
	public class ModelDefinition
	{
		private readonly Simulation<ResultSet> simulation;
		private readonly Dictionary<global::Simulation.Runtime.Experiments.ModelExperiment, global::Simulation.Runtime.Experiments.ResultSource> sources = new Dictionary<global::Simulation.Runtime.Experiments.ModelExperiment, global::Simulation.Runtime.Experiments.ResultSource>();
		private global::Simulation.Runtime.Experiments.ModelExperiment experiment;

		/// <summary>
		/// Create the definition of a model given by its simulation.
		/// </summary>
		public ModelDefinition(Simulation<ResultSet> simulation)
		{
			this.simulation = simulation;
		}

		/// <summary>
		/// Return the simulation that runs the model and gives its results.
		/// </summary>
		internal Simulation<ResultSet> Model
		{
			get
			{
				return this.simulation;
			}
		}

		/// <summary>
		/// Return the default experiment of the model.
		/// </summary>
		public global::Simulation.Runtime.Experiments.ModelExperiment a()
		{
			lock (this.sources)
			{
				if (this.experiment == null)
				{
					this.experiment = new global::Simulation.Runtime.Experiments.ModelExperiment(new global::Simulation.Qualeto.Experiments.Experiment(), this);
				}
				return this.experiment;
			}
		}

		/// <summary>
		/// Return the result source of the model in the specified experiment.
		/// </summary>
		public global::Simulation.Runtime.Experiments.ResultSource A(global::Simulation.Runtime.Experiments.ModelExperiment experiment)
		{
			lock (this.sources)
			{
				global::Simulation.Runtime.Experiments.ResultSource source;
				if (!this.sources.TryGetValue(experiment, out source))
				{
					source = new global::Simulation.Runtime.Experiments.ResultSource(this, experiment);
					this.sources.Add(experiment, source);
				}
				return source;
			}
		}
	}
}
