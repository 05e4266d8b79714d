namespace Simulation.Runtime.Tasks
{
	using Simulation.Qualeto;

	/// <summary>
	/// The parameters of the runs that a task makes: the specs and the run count.
	/// </summary>
	public class TaskParameters
	{
		private readonly Specs specs;
		private readonly int runCount;

		public TaskParameters(Specs specs, int runCount)
		{
			this.specs = specs;
			this.runCount = runCount;
		}

		public Specs Specs
		{
			get
			{
				return this.specs;
			}
		}

		public int RunCount
		{
			get
			{
				return this.runCount;
			}
		}
	}
}
