namespace Simulation.Runtime.Tasks
{
	using System;

	/// <summary>
	/// Tells of an item attached to or detached from a task.
	/// </summary>
	public class TaskItemEventArgs : EventArgs
	{
		private readonly global::Simulation.Runtime.Tasks.TaskItem item;

		public TaskItemEventArgs(global::Simulation.Runtime.Tasks.TaskItem item)
		{
			this.item = item;
		}

		public global::Simulation.Runtime.Tasks.TaskItem Item
		{
			get
			{
				return this.item;
			}
		}
	}
}
