/*
 * Drives one simulation experiment for a SimulationHost's model. Run refuses to start while
 * already running, marks the runner running and attaches the given context. It then, under a lock,
 * builds a simulation workflow that the context's experiment runs asynchronously with a
 * cancellation token. Cancel cancels that token and drops the source so a later Run starts afresh,
 * then resets the flags and detaches the context. The attached context and the token source are
 * the state shared between these calls.
 */
namespace App.Contexts
{
	using System;
	using System.Threading;
	
	using Microsoft.FSharp.Core;
	
	using global::Simulation.Qualeto;
	using global::Simulation.Qualeto.Results;
	
	using RenreNex.Lang.Simulations;
	
	using Commands;
	
	/// <summary>Runs a simulation experiment for the model.</summary>
	public class ExperimentRunner : ChangeTracker
	{
		/// <summary>
		/// The host whose CurrentModel is read inside the workflow when a run body executes, not
		/// when Run is called.
		/// </summary>
		protected readonly SimulationHost model;
		protected readonly ExperimentState state;
		private ExperimentContext context;
		private ModelInfo modelInfo;
		/// <summary>
		/// Non-null from the start of a simulation until Cancel; while it is set, StartSimulation
		/// launches nothing new.
		/// </summary>
		private CancellationTokenSource cancellation;
		private readonly object syncRoot = new object();
		
		public ExperimentRunner(SimulationHost model, ListSettings settings, SortMode mode)
			: base(model, settings, mode)
		{
			this.model = model;
			// Built once through the virtual CreateState, so a subclass override runs before that
			// subclass's own constructor body.
			state = CreateState();
		}
		
		/// <summary>Gets the state of the experiment.</summary>
		public override ObservableSource State
		{
			get { return state; }
		}
		
		/// <summary>Creates the state of the experiment.</summary>
		protected virtual ExperimentState CreateState()
		{
			return new ExperimentState(this);
		}
		
		/// <summary>Gets the current experiment context.</summary>
		public override ExperimentContext Context
		{
			get { return context; }
		}
		
		/// <summary>Gets the model.</summary>
		public override ModelInfo Model
		{
			get { return modelInfo; }
		}
		
		public override void Prepare(ExperimentContext experimentContext)
		{
		}
		
		public override void Attach(ExperimentContext experimentContext, int index)
		{
		}
		
		/// <summary>Starts the experiment.</summary>
		public override void Run(ExperimentContext experimentContext, int index, long position)
		{
			// A second Run while running throws InvalidOperationException before any flag or
			// context is changed.
			if (IsRunning)
			{
				throw new InvalidOperationException();
			}
			
			SetCompleted(false);
			SetRunning(true);
			// An already attached context is kept and experimentContext is ignored; see
			// SetContext.
			SetContext(experimentContext);
			
			lock (syncRoot)
			{
				StartSimulation();
			}
		}
		
		public override void Reset()
		{
		}
		
		public override void Suspend(int index)
		{
		}
		
		public override void ResumeAt(int index, long position)
		{
		}
		
		private void StartSimulation()
		{
			// Marks the state active and raises its Changed event even when a source already
			// exists and nothing new is launched.
			state.Complete();
			
			// A new source and workflow are built, and the attached context's experiment is run with
			// them, only when no source exists; Cancel sets it back to null.
			if (cancellation == null)
			{
				cancellation = new CancellationTokenSource();
				
				SimulationBuilder builder = SimulationWorkflow.simulation;
				// Delay defers the whole chain until the experiment executes it; the nested binds
				// then read the run index, run count and run parameter and pass all three into a
				// SimulationRun.
				context.Experiment.RunAsync(context.Providers, builder.Delay<ResultSet>(FuncConvert.ToFSharpFunc<Unit, Simulation<ResultSet>>(unit =>
					builder.Bind<int, ResultSet>(
						Simulation<int>.From(ParameterModule.RunIndex),
						FuncConvert.ToFSharpFunc<int, Simulation<ResultSet>>(runIndex =>
							builder.Bind<int, ResultSet>(
								Simulation<int>.From(ParameterModule.RunCount),
								FuncConvert.ToFSharpFunc<int, Simulation<ResultSet>>(runCount =>
									builder.Bind<Run, ResultSet>(
										Simulation<Run>.From(ParameterModule.RunParameter),
										FuncConvert.ToFSharpFunc<Run, Simulation<ResultSet>>(run =>
										{
											// Reads the context field when the body executes, so
											// it uses whatever context is attached at that moment.
											SimulationRun simulationRun =
												new SimulationRun(context.Context, run, runIndex, runCount);
											return SimulationIterators.SimulationResults(
												model.CurrentModel.Simulate(simulationRun));
										})))))))), cancellation.Token);
			}
		}
		
		public override void Pause()
		{
		}
		
		/// <summary>Cancels the experiment.</summary>
		public override void Cancel()
		{
			try
			{
				if (cancellation != null)
				{
					cancellation.Cancel();
					// Clearing the source lets the next Run build and launch a new workflow.
					cancellation = null;
				}
				
				// Flags and context are reset whether or not a source existed.
				SetRunning(false);
				SetCompleted(true);
				ClearContext();
			}
			catch (Exception exn)
			{
				// Any failure is written to standard error with its message and stack trace, then
				// rethrown unchanged so callers still see it.
				Console.Error.WriteLine();
				Console.Error.WriteLine(exn.Message);
				Console.Error.WriteLine(exn.StackTrace);
				throw;
			}
		}
		
		public override void Resume()
		{
		}
		
		private void SetContext(ExperimentContext experimentContext)
		{
			// Only the first context is attached; later calls keep the current one and raise
			// nothing until ClearContext runs.
			if (context == null)
			{
				SortArgs args = new SortArgs(experimentContext);
				context = experimentContext;
				OnContextAttached(args);
			}
		}
		
		private void ClearContext()
		{
			if (context != null)
			{
				// The args are built before the field is cleared, so the detached handler receives
				// the context that was just removed.
				SortArgs args = new SortArgs(context);
				context = null;
				OnContextDetached(args);
			}
		}
	}
}
