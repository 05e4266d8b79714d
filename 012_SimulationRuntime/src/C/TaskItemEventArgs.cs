namespace Simulation.Runtime.Tasks
{
	using System;

	/// <summary>
	/// Tells of an item attached to or detached from a task.
	/// </summary>
	public class TaskItemEventArgs : EventArgs
	{
		private readonly global::Simulation.Runtime.Tasks.s item;

		public TaskItemEventArgs(global::Simulation.Runtime.Tasks.s item)
		{
			this.item = item;
		}

		public global::Simulation.Runtime.Tasks.s Item
		{
			get
			{
				return this.item;
			}
		}
	}
}
