namespace Simulation.Runtime.Tasks
{
	using System;

	/// <summary>
	/// Tells of an error that stopped the work of a task.
	/// </summary>
	public class TaskFailedEventArgs : EventArgs
	{
		private readonly Exception error;

		public TaskFailedEventArgs(Exception error)
		{
			this.error = error;
		}

		public Exception Error
		{
			get
			{
				return this.error;
			}
		}
	}
}
