using System;
using RenreNex.Lang.Simulations;

namespace Commands
{
	/// <summary>
	/// How a simulation job hands its news to the thread of the window that started it.
	/// </summary>
	public abstract class ModelOptions
	{
		/// <summary>
		/// Queues the action on the window's thread.
		/// </summary>
		public abstract void SendTo(Action action);

		/// <summary>
		/// Whether the caller must send its action rather than run it in place.
		/// </summary>
		public abstract bool CheckAccess { get; }

		/// <summary>
		/// Raised on the window's thread when a job run with these options has started.
		/// </summary>
		public event EventHandler JobStarted;

		/// <summary>
		/// Raised on the window's thread when a job run with these options is over or stopped.
		/// </summary>
		public event EventHandler JobStopped;

		/// <summary>
		/// Tells on the window's thread that the job has started.
		/// </summary>
		public void SendJobStarted(SimulationJob job)
		{
			SendTo(() => JobStarted?.Invoke(job, EventArgs.Empty));
		}

		/// <summary>
		/// Tells on the window's thread that the job is over or stopped.
		/// </summary>
		public void SendJobStopped(SimulationJob job)
		{
			SendTo(() => JobStopped?.Invoke(job, EventArgs.Empty));
		}
	}
}
