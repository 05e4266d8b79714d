namespace Simulation.Runtime.Tasks
{
	using System;
	using System.Threading;

	/// <summary>
	/// The context that the notifications of a task run in: the synchronization context it is made
	/// in, or the thread pool.
	/// </summary>
	public class NotificationContext
	{
		private readonly SynchronizationContext sync;

		public NotificationContext() : this(SynchronizationContext.Current)
		{
		}

		public NotificationContext(SynchronizationContext sync)
		{
			this.sync = sync;
		}

		/// <summary>
		/// Run the action in the context.
		/// </summary>
		public virtual void Post(Action action)
		{
			if (this.sync != null)
			{
				this.sync.Post(state => action(), null);
			}
			else
			{
				ThreadPool.QueueUserWorkItem(state => action());
			}
		}
	}
}
