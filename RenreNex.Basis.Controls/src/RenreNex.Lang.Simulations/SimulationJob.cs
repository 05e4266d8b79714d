using System;
using Commands;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// The runs of a compiled model: the experiment of a run request is run on another thread,
	/// each run simulating the model from its start, and the end is told on the window's thread through the options.
	/// </summary>
	public class SimulationJob : IDisposable
	{
		private readonly SimulationModel model;
		private readonly ModelOptions options;
		private readonly ExecutionMode mode;
		private RunRequest request;
		private Specs specs;
		private CancellationTokenSource cancellation;
		private bool running;

		public SimulationJob(SimulationModel model, ModelOptions options, ExecutionMode mode)
		{
			this.model = model;
			this.options = options;
			this.mode = mode;
		}

		/// <summary>
		/// Whether the job has a request to run again.
		/// </summary>
		public bool IsReady
		{
			get
			{
				return request != null;
			}
		}

		/// <summary>
		/// Whether the runs are going on.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				return running;
			}
		}

		public ExecutionMode Mode
		{
			get
			{
				return mode;
			}
		}

		/// <summary>
		/// Runs the request; stepCount, when not negative, limits the steps of each run, and
		/// maxStepCount, the most steps logged, limits them when the runs are logged.
		/// </summary>
		public void Start(RunRequest request, int stepCount, long maxStepCount)
		{
			this.request = request;
			this.specs = request.Experiment.Specs;
			Start(stepCount, maxStepCount);
		}

		/// <summary>
		/// Runs the last request again with the limits of its steps.
		/// </summary>
		public void Start(int stepCount, long maxStepCount)
		{
			Stop();
			long steps = (long)Math.Round((specs.StopTime - specs.StartTime) / specs.DT);
			if (stepCount >= 0 && stepCount < steps)
			{
				steps = stepCount;
			}
			if (request.IsLogging && maxStepCount > 0 && maxStepCount < steps)
			{
				steps = maxStepCount;
			}
			request.Experiment.Specs = new Specs(specs.StartTime, specs.StartTime + steps * specs.DT, specs.DT, specs.Method, specs.GeneratorType);
			request.Experiment.RunCount = request.RunCount;
			cancellation = new CancellationTokenSource();
			running = true;
			Task task = request.Experiment.RunAsync(request.Providers, CreateSimulation(), cancellation.Token);
			options.SendJobStarted(this);
			task.ContinueWith(t =>
			{
				running = false;
				options.SendJobStopped(this);
			});
		}

		/// <summary>
		/// Stops the runs going on.
		/// </summary>
		public void Stop()
		{
			if (cancellation != null)
			{
				cancellation.Cancel();
				cancellation = null;
			}
		}

		public void Dispose()
		{
			Stop();
			model.Dispose();
		}

		/// <summary>
		/// The simulation of one run: the model simulated in the request's context, with the
		/// index and the number of the run, giving the results of the run.
		/// </summary>
		private Simulation<ResultSet> CreateSimulation()
		{
			SimulationContext context = request.Context;
			SimulationBuilder builder = SimulationWorkflow.simulation;
			return builder.Delay<ResultSet>(FuncConvert.ToFSharpFunc<Unit, Simulation<ResultSet>>(unit =>
				builder.Bind<int, ResultSet>(
					Simulation<int>.From(ParameterModule.RunIndex),
					FuncConvert.ToFSharpFunc<int, Simulation<ResultSet>>(runIndex =>
						builder.Bind<int, ResultSet>(
							Simulation<int>.From(ParameterModule.RunCount),
							FuncConvert.ToFSharpFunc<int, Simulation<ResultSet>>(runCount =>
								builder.Bind<Run, ResultSet>(
									Simulation<Run>.From(ParameterModule.RunParameter),
									FuncConvert.ToFSharpFunc<Run, Simulation<ResultSet>>(run =>
										SimulationIterators.SimulationResults(
											model.Simulate(new SimulationRun(context, run, runIndex, runCount)))))))))));
		}
	}
}
