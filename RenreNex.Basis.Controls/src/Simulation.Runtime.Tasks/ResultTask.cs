namespace Simulation.Runtime.Tasks
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using Simulation.Qualeto;
	using Simulation.Qualeto.Experiments;
	using Simulation.Qualeto.Results;

	/// <summary>
	/// Represents a task that computes the results of a model: the attached item is run in the
	/// background by the parameters, and the notifications go through the context.
	/// </summary>
	public abstract class ResultTask
	{
		private readonly global::Simulation.Runtime.Tasks.ResultBinding model;
		private readonly global::Simulation.Runtime.Tasks.NotificationContext context;
		private readonly global::Simulation.Runtime.Tasks.TaskParameters parameters;
		private readonly object syncRoot = new object();
		private CancellationTokenSource work;
		private bool running;
		private bool finished;
		private bool closed;

		protected ResultTask(global::Simulation.Runtime.Tasks.ResultBinding model, global::Simulation.Runtime.Tasks.NotificationContext context, global::Simulation.Runtime.Tasks.TaskParameters parameters)
		{
			this.model = model;
			this.context = context;
			this.parameters = parameters;
		}

		/// <summary>
		/// Raised when an item is attached.
		/// </summary>
		public event EventHandler<global::Simulation.Runtime.Tasks.TaskItemEventArgs> Attached;

		/// <summary>
		/// Raised when an item is detached.
		/// </summary>
		public event EventHandler<global::Simulation.Runtime.Tasks.TaskItemEventArgs> Detached;

		/// <summary>
		/// Raised when the work stops with an error.
		/// </summary>
		public event EventHandler<global::Simulation.Runtime.Tasks.TaskFailedEventArgs> Failed;

		/// <summary>
		/// Return the binding that made the task.
		/// </summary>
		public global::Simulation.Runtime.Tasks.ResultBinding Binding
		{
			get
			{
				return this.model;
			}
		}

		/// <summary>
		/// Return whether the task is running.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				return this.running;
			}
		}

		/// <summary>
		/// Return whether the task has finished.
		/// </summary>
		public bool IsFinished
		{
			get
			{
				return this.finished;
			}
		}

		public abstract global::Simulation.Runtime.Tasks.TaskWatcher GetMonitor();

		public abstract global::Simulation.Runtime.Tasks.TaskItem GetCurrent();

		public abstract global::Simulation.Runtime.Tasks.IRunResultSink GetSink();

		public abstract void Enqueue(global::Simulation.Runtime.Tasks.TaskItem item);

		public abstract void Enqueue(global::Simulation.Runtime.Tasks.TaskItem item, Int32 count);

		public abstract void EnqueueAfter(global::Simulation.Runtime.Tasks.TaskItem item, Int32 count, Int64 offset);

		public abstract void Reset();

		public abstract void Seek(Int32 position);

		public abstract void SeekWithOffset(Int32 position, Int64 offset);

		public abstract void Pause();

		public abstract void Stop();

		public abstract void Resume();

		/// <summary>
		/// Return the context of the notifications.
		/// </summary>
		public global::Simulation.Runtime.Tasks.NotificationContext Context()
		{
			return this.context;
		}

		/// <summary>
		/// Return the parameters of the runs.
		/// </summary>
		public global::Simulation.Runtime.Tasks.TaskParameters Parameters()
		{
			return this.parameters;
		}

		/// <summary>
		/// The model has changed: the work in progress is dropped.
		/// </summary>
		public void OnModelChanged()
		{
			this.Stop();
		}

		/// <summary>
		/// Return whether the task is closed and takes no more work.
		/// </summary>
		protected bool IsClosed()
		{
			return this.closed;
		}

		protected void SetRunning(bool value)
		{
			this.running = value;
		}

		protected void SetFinished(bool value)
		{
			this.finished = value;
		}

		internal void Close()
		{
			this.closed = true;
			this.Stop();
		}

		internal void OnAttached(global::Simulation.Runtime.Tasks.TaskItemEventArgs args)
		{
			EventHandler<global::Simulation.Runtime.Tasks.TaskItemEventArgs> handler = this.Attached;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		internal void OnDetached(global::Simulation.Runtime.Tasks.TaskItemEventArgs args)
		{
			this.Cancel();
			EventHandler<global::Simulation.Runtime.Tasks.TaskItemEventArgs> handler = this.Detached;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		internal void OnFailed(global::Simulation.Runtime.Tasks.TaskFailedEventArgs args)
		{
			EventHandler<global::Simulation.Runtime.Tasks.TaskFailedEventArgs> handler = this.Failed;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		/// <summary>
		/// Step through the items in the context, one a call; an error stops the steps and is
		/// reported.
		/// </summary>
		protected void StepThrough<T0>(IEnumerator<T0> items)
		{
			this.context.Post(() =>
			{
				bool more;
				try
				{
					more = items.MoveNext();
				}
				catch (Exception e)
				{
					items.Dispose();
					this.OnFailed(new global::Simulation.Runtime.Tasks.TaskFailedEventArgs(e));
					return;
				}
				if (more)
				{
					this.StepThrough<T0>(items);
				}
				else
				{
					items.Dispose();
				}
			});
		}

		/// <summary>
		/// Start the work on the current item unless it is under way: the runs of the parameters are
		/// made in the background, each result set goes to the sink and all of them to the item's
		/// source; then the task stops in the context.
		/// </summary>
		protected void StartCurrentItem()
		{
			global::Simulation.Runtime.Tasks.TaskItem item = this.GetCurrent();
			if (item == null || this.work != null)
			{
				return;
			}
			CancellationTokenSource cancellation = new CancellationTokenSource();
			this.work = cancellation;
			global::Simulation.Runtime.Experiments.ResultSource source = item.Source;
			Experiment experiment = new Experiment();
			experiment.Specs = this.parameters.Specs;
			experiment.RunCount = this.parameters.RunCount;
			Collector collector = new Collector(this.GetSink());
			source.Start();
			experiment.RunAsync(new IExperimentProvider<global::Simulation.Runtime.Tasks.IRunResultSink>[] { collector }, source.Model, cancellation.Token).ContinueWith(run =>
			{
				if (run.IsCanceled)
				{
					return;
				}
				if (run.IsFaulted)
				{
					this.context.Post(() => this.OnFailed(new global::Simulation.Runtime.Tasks.TaskFailedEventArgs(run.Exception.GetBaseException())));
					return;
				}
				source.Complete(collector.Results);
				this.context.Post(() =>
				{
					if (this.work == cancellation)
					{
						this.Stop();
					}
				});
			});
		}

		/// <summary>
		/// Takes the result set of each run, in the order of the runs.
		/// </summary>
		sealed class Collector : IExperimentProvider<global::Simulation.Runtime.Tasks.IRunResultSink>, IExperimentRenderer
		{
			private readonly global::Simulation.Runtime.Tasks.IRunResultSink sink;
			private readonly List<ResultSet> results = new List<ResultSet>();

			public Collector(global::Simulation.Runtime.Tasks.IRunResultSink sink)
			{
				this.sink = sink;
			}

			public List<ResultSet> Results
			{
				get
				{
					return this.results;
				}
			}

			public IExperimentRenderer CreateRenderer(ExperimentContext<global::Simulation.Runtime.Tasks.IRunResultSink> context)
			{
				return this;
			}

			public void BeginRendering()
			{
			}

			public Eventive<IDisposable> Simulate(PredefinedSignalSet signals, ResultSet results)
			{
				if (this.sink != null)
				{
					this.sink.A(this.results.Count, results);
				}
				this.results.Add(results);
				return EventiveModule.ToDisposable(EventiveWorkflow.eventive.Zero());
			}

			public void EndRendering()
			{
			}
		}

		void Cancel()
		{
			CancellationTokenSource cancellation = this.work;
			this.work = null;
			if (cancellation != null)
			{
				cancellation.Cancel();
			}
		}
	}
}
