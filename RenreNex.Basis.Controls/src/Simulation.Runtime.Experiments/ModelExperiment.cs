namespace Simulation.Runtime.Experiments
{
	using Simulation.Qualeto.Experiments;

	/// <summary>
	/// Represents an experiment that a model runs in.
	/// </summary>
	public class ModelExperiment
	{
		private readonly Experiment experiment;
		private readonly global::Simulation.Runtime.Definitions.ModelDefinition definition;

		/// <summary>
		/// Create an experiment with the specified specs and run count.
		/// </summary>
		public ModelExperiment(Experiment experiment) : this(experiment, null)
		{
		}

		internal ModelExperiment(Experiment experiment, global::Simulation.Runtime.Definitions.ModelDefinition definition)
		{
			this.experiment = experiment;
			this.definition = definition;
		}

		/// <summary>
		/// Return the specs and the run count.
		/// </summary>
		public Experiment Experiment
		{
			get
			{
				return this.experiment;
			}
		}

		/// <summary>
		/// Return the result source of the experiment in the model that made it, or null.
		/// </summary>
		public global::Simulation.Runtime.Experiments.ResultSource b()
		{
			return (this.definition == null) ? null : this.definition.A(this);
		}
	}
}
