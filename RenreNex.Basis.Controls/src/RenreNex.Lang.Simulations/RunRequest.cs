using Simulation.Qualeto.Experiments;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// What a simulation job runs: the experiment with its specs and number of runs, the context
	/// the model's runs are made in, whether the runs are logged, and the providers of the output.
	/// </summary>
	public class RunRequest
	{
		private readonly global::Simulation.Qualeto.Experiments.Experiment experiment;
		private readonly SimulationContext context;
		private readonly bool isLogging;
		private readonly int runCount;
		private readonly IExperimentProvider<ExperimentWriter>[] providers;

		public RunRequest(global::Simulation.Qualeto.Experiments.Experiment experiment, SimulationContext context, bool isLogging, int runCount, IExperimentProvider<ExperimentWriter>[] providers)
		{
			this.experiment = experiment;
			this.context = context;
			this.isLogging = isLogging;
			this.runCount = runCount;
			this.providers = providers;
		}

		public global::Simulation.Qualeto.Experiments.Experiment Experiment
		{
			get
			{
				return experiment;
			}
		}

		public SimulationContext Context
		{
			get
			{
				return context;
			}
		}

		public bool IsLogging
		{
			get
			{
				return isLogging;
			}
		}

		public int RunCount
		{
			get
			{
				return runCount;
			}
		}

		public IExperimentProvider<ExperimentWriter>[] Providers
		{
			get
			{
				return providers;
			}
		}
	}
}
