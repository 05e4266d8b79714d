namespace Simulation.Runtime.Tasks
{
	/// <summary>
	/// An item of work of a task: the result source to compute.
	/// </summary>
	public class TaskItem
	{
		private readonly global::Simulation.Runtime.Experiments.ResultSource source;

		public TaskItem(global::Simulation.Runtime.Experiments.ResultSource source)
		{
			this.source = source;
		}

		public global::Simulation.Runtime.Experiments.ResultSource Source
		{
			get
			{
				return this.source;
			}
		}
	}
}
