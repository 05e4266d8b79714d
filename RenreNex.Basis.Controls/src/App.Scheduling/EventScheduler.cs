using System;

namespace App.Scheduling
{
	/// <summary>
	/// Schedules the events of a simulation on the thread that may touch the user interface.
	/// </summary>
	public abstract class EventScheduler
	{
		/// <summary>
		/// Queues the action to run on the user interface's thread.
		/// </summary>
		public abstract void Post(Action action);

		/// <summary>
		/// Whether the caller is not on the user interface's thread.
		/// </summary>
		public abstract bool IsOffUiThread();
	}
}
