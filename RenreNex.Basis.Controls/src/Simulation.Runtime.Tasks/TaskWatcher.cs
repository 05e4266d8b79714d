namespace Simulation.Runtime.Tasks
{
	using System;

	/// <summary>
	/// Watches the state of a task.
	/// </summary>
	public abstract class TaskWatcher
	{
		private readonly global::Simulation.Runtime.Tasks.ResultTask task;

		protected TaskWatcher(global::Simulation.Runtime.Tasks.ResultTask task)
		{
			this.task = task;
		}

		public global::Simulation.Runtime.Tasks.ResultTask Task
		{
			get
			{
				return this.task;
			}
		}

		/// <summary>
		/// Return whether the task is ready.
		/// </summary>
		public abstract bool IsReady();

		/// <summary>
		/// Raised when the state changes.
		/// </summary>
		public event EventHandler Changed;

		protected void A(EventArgs e)
		{
			EventHandler handler = this.Changed;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
