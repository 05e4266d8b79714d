namespace Simulation.Runtime.Tasks
{
	/// <summary>
	/// An item of work of a task: the result source to compute.
	/// </summary>
	public class s
	{
		private readonly global::Simulation.Runtime.Experiments.U source;

		public s(global::Simulation.Runtime.Experiments.U source)
		{
			this.source = source;
		}

		public global::Simulation.Runtime.Experiments.U Source
		{
			get
			{
				return this.source;
			}
		}
	}
}
