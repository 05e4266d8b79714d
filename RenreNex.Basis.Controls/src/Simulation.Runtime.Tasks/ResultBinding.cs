namespace Simulation.Runtime.Tasks
{
	using System;

	/// <summary>
	/// Binds the results of a model to its owner and makes the tasks that compute them.
	/// </summary>
	public abstract class ResultBinding
	{
		private readonly global::Simulation.Runtime.Tasks.BindingOwner owner;
		private global::Simulation.Runtime.Tasks.ResultTask task;
		private global::Simulation.Runtime.Tasks.TaskParameters parameters;
		private String name;
		private bool ready;
		private bool running;

		protected ResultBinding(global::Simulation.Runtime.Tasks.BindingOwner owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Return the owner.
		/// </summary>
		public global::Simulation.Runtime.Tasks.BindingOwner Owner()
		{
			return this.owner;
		}

		/// <summary>
		/// Return whether the bound results are there.
		/// </summary>
		public bool IsReady
		{
			get
			{
				return this.ready;
			}
		}

		/// <summary>
		/// Return whether the bound results are being computed.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				return this.running;
			}
		}

		/// <summary>
		/// Return the parameters of the last request.
		/// </summary>
		public global::Simulation.Runtime.Tasks.TaskParameters Parameters
		{
			get
			{
				return this.parameters;
			}
		}

		/// <summary>
		/// Return the name of the last request.
		/// </summary>
		public String Name
		{
			get
			{
				return this.name;
			}
		}

		protected void SetReady(bool value)
		{
			this.ready = value;
		}

		protected void SetRunning(bool value)
		{
			this.running = value;
		}

		/// <summary>
		/// Return the current task or null.
		/// </summary>
		public global::Simulation.Runtime.Tasks.ResultTask CurrentTask()
		{
			return this.task;
		}

		/// <summary>
		/// Replace the current task; the old one is closed.
		/// </summary>
		protected void SetTask(global::Simulation.Runtime.Tasks.ResultTask value)
		{
			if (this.task != value)
			{
				global::Simulation.Runtime.Tasks.ResultTask old = this.task;
				this.task = value;
				if (old != null)
				{
					old.Close();
				}
			}
		}

		/// <summary>
		/// Take the parameters and the name of a new request.
		/// </summary>
		protected void SetRequest(global::Simulation.Runtime.Tasks.TaskParameters parameters, String name)
		{
			this.parameters = parameters;
			this.name = name;
		}

		/// <summary>
		/// Return the task that computes the results with the specified parameters.
		/// </summary>
		public abstract global::Simulation.Runtime.Tasks.ResultTask CreateTask(global::Simulation.Runtime.Tasks.NotificationContext context, global::Simulation.Runtime.Tasks.TaskParameters parameters, String name);

		/// <summary>
		/// Stop computing the results.
		/// </summary>
		public virtual void Stop()
		{
			this.SetTask(null);
		}

		protected virtual void Initialize()
		{
		}

		protected virtual void Release()
		{
			this.SetTask(null);
		}

		internal void Bind()
		{
			this.Initialize();
		}

		internal void Unbind()
		{
			this.Release();
		}
	}
}
