namespace Commands
{
	using Simulation.Qualeto.Experiments;
	
	using RenreNex.Lang.Simulations;
	
	/// <summary>The settings of a simulation experiment.</summary>
	public class ExperimentContext
	{
		private Experiment experiment;
		private SimulationContext context;
		private RunMode runMode;
		private int runCount;
		private IExperimentProvider<ExperimentWriter>[] providers;
		
		/// <summary>
		/// Nothing is checked here, so null values or a negative run count are accepted as given.
		/// </summary>
		public ExperimentContext(Experiment experiment, SimulationContext context, RunMode runMode,
			int runCount, IExperimentProvider<ExperimentWriter>[] providers)
		{
			this.experiment = experiment;
			this.context = context;
			this.runMode = runMode;
			this.runCount = runCount;
			// The array is kept by reference, so later changes made by the caller through it are
			// visible through Providers.
			this.providers = providers;
		}
		
		/// <summary>Gets the simulation context.</summary>
		public SimulationContext Context
		{
			get { return context; }
		}
		
		/// <summary>Gets the run mode.</summary>
		public RunMode RunMode
		{
			get { return runMode; }
		}
		
		/// <summary>Gets the number of runs.</summary>
		public int RunCount
		{
			get { return runCount; }
		}
		
		/// <summary>Gets the experiment.</summary>
		public Experiment Experiment
		{
			get { return experiment; }
		}
		
		/// <summary>Gets the experiment providers.</summary>
		public IExperimentProvider<ExperimentWriter>[] Providers
		{
			get { return providers; }
		}
	}
}
