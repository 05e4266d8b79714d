/*
 * Connects a simulation model to the runtime's context, task and result machinery. ModelRunner
 * creates a ContextFactory, and the factory and each ExperimentContext install a SimulationBinding
 * when none is set yet. The binding subscribes to the result source chosen by its owner and
 * mirrors that source's flags. Its CreateTask decides whether to build a new SimulationTask or
 * keep the current one. A SimulationTask tracks one attached item, running and finished flags and
 * an optional cancellation source, and ProcessState is the monitor each task builds for itself.
 */
namespace Simulation.Runtime
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Runtime.CompilerServices;
	using Microsoft.FSharp.Core;
	using Simulation.Qualeto;
	using Simulation.Qualeto.Results;

	/// <summary>
	/// The runner only picks the factory type and reports itself enabled; IsEnabled returns true
	/// unconditionally.
	/// </summary>
	public class ModelRunner:ModelRunnerBase
	{
		public ModelRunner(global::Simulation.Runtime.Definitions.ModelDefinition definition):base(definition)
		{
		}

		protected override global::Simulation.Runtime.Contexts.ContextFactoryBase CreateFactory(global::Simulation.Runtime.Contexts.ContextFactoryParent parent) =>new ContextFactory(parent);

		[SpecialName]
		public override bool IsEnabled()
		{
			return true;
		}
	}

	public class ExperimentContext:global::Simulation.Runtime.Contexts.ExperimentContextBase
	{
		public ExperimentContext(ContextFactory factory, global::Simulation.Runtime.Experiments.ModelExperiment experiment):base(factory, experiment)
		{
		}

		/// <summary>
		/// Base initialisation runs first. A binding is created only when the base left none, so an
		/// existing binding is kept. The new binding is owned by this context, which sends
		/// ResolveParent down its experiment branch.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			if ((base.GetBinding()==null)) base.SetBinding(new SimulationBinding(this));
		}
	}

	public partial class SimulationTask:global::Simulation.Runtime.Tasks.ResultTask
	{
		/// <summary>
		/// Model is the binding that created this task. Monitor is built once in the constructor
		/// and returned by GetMonitor.
		/// </summary>
		protected readonly SimulationBinding Model;
		
		protected readonly ProcessState Monitor;
		
		/// <summary>
		/// Holds the single attached item, or null when none is attached; Attach ignores new items
		/// while one is present.
		/// </summary>
		private global::Simulation.Runtime.Tasks.TaskItem current;
		private global::Simulation.Runtime.Tasks.IRunResultSink sink;
		
		/// <summary>
		/// Stop cancels this source if one is set; Finish drops it without cancelling.
		/// </summary>
		private CancellationTokenSource cancellation;
		
		private readonly object syncRoot = new object();

		public SimulationTask(SimulationBinding model, global::Simulation.Runtime.Tasks.NotificationContext context, global::Simulation.Runtime.Tasks.TaskParameters parameters):base(model, context, parameters)
		{
			Model = model;
			// CreateMonitor is virtual and called from the constructor, so an override runs before
			// a derived class's constructor body and must not rely on that class's fields.
			Monitor = CreateMonitor();
		}

		[SpecialName]
		public override global::Simulation.Runtime.Tasks.TaskWatcher GetMonitor()
		{
			return Monitor;
		}

		/// <summary>
		/// Override to supply a ProcessState subclass; the result is stored once in Monitor.
		/// </summary>
		protected virtual ProcessState CreateMonitor()
		{
			return new ProcessState(this);
		}

		[SpecialName]
		public override global::Simulation.Runtime.Tasks.TaskItem GetCurrent()
		{
			return current;
		}

		[SpecialName]
		public override global::Simulation.Runtime.Tasks.IRunResultSink GetSink()
		{
			return sink;
		}

		public override void Enqueue(global::Simulation.Runtime.Tasks.TaskItem item)
		{
		}

		public override void Enqueue(global::Simulation.Runtime.Tasks.TaskItem item, Int32 count)
		{
		}

		/// <summary>
		/// A closed task throws before any flag changes. The running flag is set before the item is
		/// attached, so OnAttached handlers already see the task as running. If an item is already
		/// attached, the new one is not attached and the current item stays.
		/// </summary>
		public override void EnqueueAfter(global::Simulation.Runtime.Tasks.TaskItem item, Int32 count, Int64 offset)
		{
			if (base.IsClosed()) throw new InvalidOperationException();
			base.SetFinished(false);
			base.SetRunning(true);
			this.Attach(item);
			// StartCurrentItem() runs under syncRoot, so concurrent enqueues on this task are serialised.
			lock(syncRoot)
			{
				StartCurrentItem();
			}
		}

		public override void Reset()
		{
		}

		public override void Seek(Int32 position)
		{
		}

		public override void SeekWithOffset(Int32 position, Int64 offset)
		{
		}

		/// <summary>
		/// Finish is reached through ScheduleFinish and RunFinish. Any exception is written to
		/// standard error and rethrown with a bare throw, which keeps its original stack trace.
		/// </summary>
		void Finish()
		{
			try
			{
				cancellation = null;
				base.SetRunning(false);
				base.SetFinished(true);
				Detach();
			}
			catch(Exception e)
			{
				Console.Error.WriteLine($@"");
				Console.Error.WriteLine($@"{e.Message}");
				Console.Error.WriteLine($@"{e.StackTrace}");

				throw;
			}
		}

		public override void Pause()
		{
		}

		/// <summary>
		/// The source is cancelled before it is cleared, so a second Stop finds null and does not
		/// cancel again. The flag and detach steps then match Finish.
		/// </summary>
		public override void Stop()
		{
			try
			{
				if ((cancellation!=null))
				{
					cancellation.Cancel();
					cancellation = null;
				}
				
				base.SetRunning(false);
				base.SetFinished(true);
				Detach();
			}
			catch(Exception e)
			{
				Console.Error.WriteLine($@"");
				Console.Error.WriteLine($@"{e.Message}");
				Console.Error.WriteLine($@"{e.StackTrace}");

				throw;
			}
		}

		public override void Resume()
		{
		}

		/// <summary>
		/// current is assigned before OnAttached is raised, so handlers calling GetCurrent see the
		/// new item.
		/// </summary>
		void Attach(global::Simulation.Runtime.Tasks.TaskItem item)
		{
			if (current==null)
			{ global::Simulation.Runtime.Tasks.TaskItemEventArgs f = new global::Simulation.Runtime.Tasks.TaskItemEventArgs(item);
			current = item;
                this.OnAttached(f);
			}
		}
		
		/// <summary>
		/// current is cleared before OnDetached, so handlers see null from GetCurrent while the
		/// event args still carry the detached item. A second call raises nothing.
		/// </summary>
		void Detach()
		{
			if ((current!=null))
			{ global::Simulation.Runtime.Tasks.TaskItemEventArgs item = new global::Simulation.Runtime.Tasks.TaskItemEventArgs(current);
			current = null;
                this.OnDetached(item);
			}
		}

		void Enumerate<T>(IEnumerable<T> items)
		{
			this.StepThrough<T>(items.GetEnumerator());
		}

		/// <summary>
		/// The Unit-in, Unit-out signature lets this serve as an F# continuation. Finish is posted
		/// to the task's context rather than called directly, and the input unit is returned
		/// unchanged.
		/// </summary>
		Unit ScheduleFinish(Unit unit)
		{
			base.Context().Post(new Action(RunFinish));
			
			return unit;
		}

		void RunFinish()
		{
			Finish();
		}

		/// <summary>
		/// Bundles a failure with its task so that the parameterless A can raise OnFailed on the
		/// owner.
		/// </summary>
		private sealed class ErrorContext
		{
			public Exception failure;
			
			public SimulationTask owner;

			public ErrorContext()
			{
			}

			internal void A()
			{
                owner.OnFailed(new global::Simulation.Runtime.Tasks.TaskFailedEventArgs(failure));
			}
		}

		/// <summary>
		/// Holds the owning task, the enumerator being stepped and a completion callback for one
		/// enumeration.
		/// </summary>
		private sealed class EnumeratorContext<T0>
		{
			public SimulationTask owner;
			
			public IEnumerator<T0> enumerator;
			
			public Action onComplete;

			public EnumeratorContext()
			{
			}
		}

		/// <summary>
		/// Reaches the task through context.owner rather than holding it directly, then raises
		/// OnFailed with the stored failure.
		/// </summary>
		private sealed class EnumeratorErrorContext<T0>
		{
			public Exception failure;
			
			public EnumeratorContext<T0> context;

			public EnumeratorErrorContext()
			{
			}

			internal void A()
			{
                context.owner.OnFailed(new global::Simulation.Runtime.Tasks.TaskFailedEventArgs(failure));
			}
		}
	}

	public partial class SimulationBinding:global::Simulation.Runtime.Tasks.ResultBinding
	{
		/// <summary>
		/// The current result source. SetParent keeps the four subscriptions in step with this
		/// field.
		/// </summary>
		private global::Simulation.Runtime.Experiments.ResultSource parent;
		
		private EventHandler resultChanged;
		
		private EventHandler stateChanged;
		
		/// <summary>
		/// Null means no result, and GetResult then returns a simulation yielding
		/// ResultSetModule.Empty.
		/// </summary>
		private Nullable<Simulation<ResultSet>> result;
		
		private EventHandler started;
		
		private EventHandler finished;
		
		/// <summary>
		/// Set by OnParentTransact, forces a new task in CreateTask and is reset at the end of
		/// every CreateTask call.
		/// </summary>
		private bool transacted;
		
		public SimulationBinding(global::Simulation.Runtime.Tasks.BindingOwner owner):base(owner)
		{
		}

		/// <summary>
		/// The ready and running flags are seeded from the source's current state, so they are
		/// correct before the first source event arrives.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			global::Simulation.Runtime.Experiments.ResultSource source = ResolveParent();
			this.SetParent(source);
			base.SetReady(((global::Simulation.Runtime.Results.IResultSourceState)source).E());
			base.SetRunning(((global::Simulation.Runtime.Results.IResultSourceState)source).IsRunning());
		}

		/// <summary>
		/// SetParent(null) unhooks the source handlers before the flags are cleared.
		/// </summary>
		protected override void Release()
		{
			base.Release();
			this.SetParent(null);
			base.SetReady(false);
			base.SetRunning(false);
		}

		[SpecialName]
		public global::Simulation.Runtime.Experiments.ResultSource GetSource()=>parent;

		/// <summary>
		/// Does nothing when the source is unchanged. Otherwise it raises ResultChanged, passes its
		/// four handlers to the old source's c, a, d and p, then to the new source's C, A, D and P,
		/// and raises StateChanged. Both events also fire when switching to or from null.
		/// </summary>
		void SetParent(global::Simulation.Runtime.Experiments.ResultSource value)
		{
			if (parent!=value)
			{
				this.OnResultChanged(EventArgs.Empty);
				
				if (parent!=null)
				{
					((global::Simulation.Runtime.Events.IResultSourceEvents)parent).c(new global::Simulation.Runtime.Events.ResultSourceHandler(this.OnParentRefreshed));
					((global::Simulation.Runtime.Events.IResultSourceEvents)parent).a(new global::Simulation.Runtime.Events.ResultSourceHandler(this.OnParentUpdated));
					((global::Simulation.Runtime.Events.IResultSourceEvents)parent).d(new global::Simulation.Runtime.Events.ResultSourceHandler(this.OnParentReallocated));
					((global::Simulation.Runtime.Events.IResultSourceEvents)parent).p(new global::Simulation.Runtime.Events.ResultTransactionHandler(this.OnParentTransact));
					parent = null;
				}
				
				if (value!=null)
				{
					parent = value;
					((global::Simulation.Runtime.Events.IResultSourceEvents)parent).C(new global::Simulation.Runtime.Events.ResultSourceHandler(this.OnParentRefreshed));
					((global::Simulation.Runtime.Events.IResultSourceEvents)parent).A(new global::Simulation.Runtime.Events.ResultSourceHandler(this.OnParentUpdated));
					((global::Simulation.Runtime.Events.IResultSourceEvents)parent).D(new global::Simulation.Runtime.Events.ResultSourceHandler(this.OnParentReallocated));
					((global::Simulation.Runtime.Events.IResultSourceEvents)parent).P(new global::Simulation.Runtime.Events.ResultTransactionHandler(this.OnParentTransact));
				}
				
				this.OnStateChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The owner's type picks the lookup: a factory owner follows a fixed chain, and an
		/// experiment owner passes its own G() into A. Any other owner throws
		/// InvalidOperationException.
		/// </summary>
		global::Simulation.Runtime.Experiments.ResultSource ResolveParent()
		{
			if ((base.Owner() is global::Simulation.Runtime.Contexts.ContextFactoryBase))
			{
				return base.Owner().GetDefinitionSource().G().a().b();
			}
			else
			{
				if ((base.Owner() is global::Simulation.Runtime.Contexts.ExperimentContextBase))
				{
					return base.Owner().GetDefinitionSource().G().A(((global::Simulation.Runtime.Contexts.ExperimentContextBase)(base.Owner())).G());
				}
				else
				{
					throw new InvalidOperationException();
				}
			}
		}

		void OnParentRefreshed(object sender, global::Simulation.Runtime.Results.IResultSourceState source)
		{
			base.SetRunning(source.IsRunning());
		}

		void OnParentUpdated(object sender, global::Simulation.Runtime.Results.IResultSourceState source)
		{
			base.SetReady(source.E());
		}

		/// <summary>
		/// The current task is told about the change only when source.F() is true and a task
		/// exists.
		/// </summary>
		void OnParentReallocated(object sender, global::Simulation.Runtime.Results.IResultSourceState source)
		{
			if ((source.F()&&base.CurrentTask()!=null)) base.CurrentTask().OnModelChanged();
		}

		/// <summary>
		/// Lock-free add: read the field, combine, then CompareExchange, retrying if another thread
		/// changed the field meanwhile. If two adds race, the loser sees a0 != a1 and recombines
		/// with the updated list, so no handler is lost. The other add and remove methods follow
		/// the same pattern.
		/// </summary>
		[SpecialName]
		public void AddResultChanged(EventHandler handler)
		{
			EventHandler a0 = resultChanged;
			EventHandler a1;
			do
			{
				a1 = a0;
				EventHandler a2 = (EventHandler)global::System.Delegate.Combine(a1, handler);
				a0 = global::System.Threading.Interlocked.CompareExchange(ref resultChanged, a2, a1);
			}while(a0!=a1);
		}

		[SpecialName]
		public void RemoveResultChanged(EventHandler handler)
		{
			EventHandler b = resultChanged;
			EventHandler a0;
			do
			{
				a0 = b;
				EventHandler a1 = (EventHandler)global::System.Delegate.Remove(a0, handler);
				b = global::System.Threading.Interlocked.CompareExchange(ref resultChanged, a1, a0);
			}while(b!=a0);
		}

		[SpecialName]
		public void AddStateChanged(EventHandler handler)
		{
			EventHandler a0 = stateChanged;
			EventHandler a1;
			do
			{
				a1 = a0;
				EventHandler a2 = (EventHandler)global::System.Delegate.Combine(a1, handler);
				a0 = global::System.Threading.Interlocked.CompareExchange(ref stateChanged, a2, a1);
			}while(a0!=a1);
		}

		[SpecialName]
		public void RemoveStateChanged(EventHandler handler)
		{
			EventHandler b = stateChanged;
			EventHandler a0;
			do
			{
				a0 = b;
				EventHandler a1 = (EventHandler)global::System.Delegate.Remove(a0, handler);
				b = global::System.Threading.Interlocked.CompareExchange(ref stateChanged, a1, a0);
			}while(b!=a0);
		}

		protected virtual void OnResultChanged(EventArgs e)
		{
			if ((resultChanged!=null)) resultChanged(this, e);
		}

		protected virtual void OnStateChanged(EventArgs e)
		{
			if ((stateChanged!=null)) stateChanged(this, e);
		}

		/// <summary>
		/// Never returns a missing value; an unset result becomes an empty result set.
		/// </summary>
		[SpecialName]
		public Simulation<ResultSet> GetResult()
		{
			if (result.HasValue==false) return SimulationWorkflow.simulation.Return<ResultSet>(ResultSetModule.Empty); return result.Value;
		}

		/// <summary>
		/// Skipped when both old and new values are null, so clearing an empty binding raises
		/// nothing. Started handlers see the old result and Finished handlers the new one.
		/// </summary>
		void SetResult(Nullable<Simulation<ResultSet>> value)
		{
			if (value.HasValue||result.HasValue)
			{
				this.OnStarted(EventArgs.Empty);
				result = value;
				OnFinished(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Calls the source's f() when a source is set, then clears the stored result through
		/// SetResult.
		/// </summary>
		void ClearResult()
		{
			if ((GetSource()!=null))
			{
				((global::Simulation.Runtime.Results.IResultSourceState)GetSource()).f();
			}
			
			this.SetResult(null);
		}

		[SpecialName]
		public void AddStarted(EventHandler handler)
		{
			EventHandler a0 = started;
			EventHandler a1;
			do
			{
				a1 = a0;
				EventHandler a2 = (EventHandler)global::System.Delegate.Combine(a1, handler);
				a0 = global::System.Threading.Interlocked.CompareExchange(ref started, a2, a1);
			}while(a0!=a1);
		}

		[SpecialName]
		public void RemoveStarted(EventHandler handler)
		{
			EventHandler b = started;
			EventHandler a0;
			do
			{
				a0 = b;
				EventHandler a1 = (EventHandler)global::System.Delegate.Remove(a0, handler);
				b = global::System.Threading.Interlocked.CompareExchange(ref started, a1, a0);
			}while(b!=a0);
		}

		[SpecialName]
		public void AddFinished(EventHandler handler)
		{
			EventHandler a0 = finished;
			EventHandler a1;
			do
			{
				a1 = a0;
				EventHandler a2 = (EventHandler)global::System.Delegate.Combine(a1, handler);
				a0 = global::System.Threading.Interlocked.CompareExchange(ref finished, a2, a1);
			}while(a0!=a1);
		}

		[SpecialName]
		public void RemoveFinished(EventHandler handler)
		{
			EventHandler b = finished;
			EventHandler a0;
			do
			{
				a0 = b;
				EventHandler a1 = (EventHandler)global::System.Delegate.Remove(a0, handler);
				b = global::System.Threading.Interlocked.CompareExchange(ref finished, a1, a0);
			}while(b!=a0);
		}

		protected virtual void OnStarted(EventArgs e)
		{
			if ((started!=null)) started(this, e);
		}

		protected virtual void OnFinished(EventArgs e)
		{
			if ((finished!=null)) finished(this, e);
		}

		/// <summary>
		/// Only records that a transaction happened; CreateTask consumes the flag.
		/// </summary>
		void OnParentTransact(object sender, global::Simulation.Runtime.Events.ResultTransactionEventArgs args)
		{
			transacted = true;
		}

		void CreateTask(global::Simulation.Runtime.Tasks.NotificationContext context, global::Simulation.Runtime.Tasks.TaskParameters parameters)
		{
			base.SetTask(new SimulationTask(this, context, parameters));
		}

		/// <summary>
		/// A new task with a fresh request is made when there is no result, when the source's F()
		/// is true, when there is no current task, when the parameters differ (by !=), or when a
		/// transaction was seen. If only the context differs, a task is rebuilt without SetRequest.
		/// For example, with a result present, F() false, and the same parameters and context with
		/// no transaction, the existing task is returned untouched.
		/// </summary>
		public override global::Simulation.Runtime.Tasks.ResultTask CreateTask(global::Simulation.Runtime.Tasks.NotificationContext context, global::Simulation.Runtime.Tasks.TaskParameters parameters, String name)
		{
			if (result.HasValue==false)
			{
				this.SetRequest(parameters, name);
				this.CreateTask(context, parameters);
			}
			else
			{
				if (((global::Simulation.Runtime.Results.IResultSourceState)GetSource()).F())
				{
					this.SetRequest(parameters, name);
					this.CreateTask(context, parameters);
				}
				else
				{
					if ((base.CurrentTask()==null))
					{
						this.SetRequest(parameters, name);
						this.CreateTask(context, parameters);
					}
					else
					{
						if ((base.CurrentTask().Parameters()!=parameters))
						{
							this.SetRequest(parameters, name);
							this.CreateTask(context, parameters);
						}
						else
						{
							if (transacted)
							{
								this.SetRequest(parameters, name);
								this.CreateTask(context, parameters);
							}
							else
							{
								if ((base.CurrentTask().Context()!=context))
								{
									this.CreateTask(context, parameters);
								}
							}
						}
					}
				}
			}
			
			transacted = false;
			return base.CurrentTask();
		}

		/// <summary>
		/// The source's f() is reached here and again inside ClearResult. The task is cleared last,
		/// after the result events have fired.
		/// </summary>
		public override void Stop()
		{
			if ((GetSource()!=null))
			{
				((global::Simulation.Runtime.Results.IResultSourceState)GetSource()).f();
			}
			
			ClearResult();
			base.SetTask(null);
		}
	}

	public class ProcessState:global::Simulation.Runtime.Tasks.TaskWatcher
	{
		protected readonly SimulationTask owner;
		
		/// <summary>
		/// Starts false and is only ever set to true in this class, by both MarkReady and MarkDone,
		/// each of which then raises A.
		/// </summary>
		private bool ready;
		
		public ProcessState(SimulationTask task):base(task)
		{
			owner = task;
		}

		[SpecialName]
		public override bool IsReady()
		{
			return ready;
		}

		void MarkReady()
		{
			{
				ready = true;
				this.A(EventArgs.Empty);
			}
		}

		void MarkDone()
		{
			{
				ready = true;
				this.A(EventArgs.Empty);
			}
		}

		void Wait()
		{
		}

		/// <summary>
		/// Internal entry points that forward to the private MarkReady, MarkDone and Wait.
		/// </summary>
		internal void Ready()
		{
			this.MarkReady();
		}
		
		internal void Done()
		{
			MarkDone();
		}
		
		internal void Idle()
		{
			this.Wait();
		}
	}
	
	public class ContextFactory:global::Simulation.Runtime.Contexts.ContextFactoryBase
	{
		public ContextFactory(global::Simulation.Runtime.Events.IDefinitionSource source):base(source)
		{
		}

		/// <summary>
		/// Each experiment gets an ExperimentContext tied to this factory.
		/// </summary>
		protected override global::Simulation.Runtime.Contexts.ExperimentContextBase CreateContext(global::Simulation.Runtime.Experiments.ModelExperiment experiment) =>new ExperimentContext(this, experiment);

		/// <summary>
		/// Same pattern as ExperimentContext, but the binding is owned by the factory, so
		/// ResolveParent takes its factory branch.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			if ((base.GetBinding()==null)) base.SetBinding(new SimulationBinding(this));
		}
	}
}
