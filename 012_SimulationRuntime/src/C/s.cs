namespace Simulation.Runtime.Tasks
{
	/// <summary>
	/// An item of work of a task: the result source to compute.
	/// </summary>
	public class s
	{
		private readonly global::d.U source;

		public s(global::d.U source)
		{
			this.source = source;
		}

		public global::d.U Source
		{
			get
			{
				return this.source;
			}
		}
	}
}
