/*
 * Adapts the simulation library's computation kinds into Block values over transacts carrying a
 * string-to-object map, and builds Eventive expressions from constants, parameters, simulations
 * and dynamics. Block factories wrap their source in a runner, and the Block calls that runner
 * later with the transact, process id, continuation parameters and point. Each runner first checks
 * for pending cancellation; otherwise it passes the source and transact to ToProc and hands the
 * resulting process the remaining arguments. The run handlers evaluate their source directly,
 * sending a thrown exception to the error continuation and a result to the main continuation. The
 * expression factories ignore their transact argument or arguments and return an Eventive whose
 * point function yields a constant, reads the point's run, or reads the point itself.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop;

public static partial class ClosureFactory
{
	internal sealed partial class BlockFromSimulation<T0> : FSharpFunc<Simulation<T0>,
		Block<Transact<FSharpMap<string, object>>, T0>>
	{
		/// <summary>
		/// Shared singleton: the factory has no fields, so one instance serves every call for a
		/// given T0.
		/// </summary>
		internal static readonly BlockFromSimulation<T0> Instance = new BlockFromSimulation<T0>();

		/// <summary>
		/// The simulation is not run here. It is captured in a runner, so evaluation waits until
		/// the block's function is invoked with a transact.
		/// </summary>
		public override Block<Transact<FSharpMap<string, object>>, T0> Invoke(Simulation<T0> simulation)
		{
			return new Block<Transact<FSharpMap<string, object>>, T0>(new SimulationProcRunner<T0>(simulation));
		}
	}

	/// <summary>
	/// Stored inside the Block and invoked with all four arguments packed into one tuple.
	/// </summary>
	internal sealed class SimulationProcRunner<T0> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId,
		ContParams<T0>, Point>, Unit>
	{
		/// <summary>
		/// Captured when the block is created. It is converted to a process again on every
		/// invocation, because that conversion takes the transact, which arrives only per call.
		/// </summary>
		public Simulation<T0> Source;

		internal SimulationProcRunner(Simulation<T0> source)
		{
			this.Source = source;
		}

		public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId,
			ContParams<T0>, Point> args)
		{
			var transact = args.Item1;
			var processId = args.Item2;
			var contParams = args.Item3;
			var point = args.Item4;
			// Cancellation is checked before any work. The flag is cleared so it is not handled
			// twice, and control passes to the cancellation continuation with a null unit value
			// instead of running the source.
			if (contParams.Aux.Id.CancellationActivated)
			{
				contParams.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
			}
			else
			{
				// The transact is used only for the conversion. It is then dropped, leaving the
				// three-item tuple the process's function takes.
				var proc = ToProc<T0>(this.Source, transact);
				var procArgs = new Tuple<ProcId, ContParams<T0>, Point>(processId, contParams, point);
				// The unit returned is whatever the process's function returns.
				return proc.Invoke.Invoke(procArgs);
			}
		}
	}

	/// <summary>
	/// Takes no transact and evaluates the simulation inline, calling the continuations itself
	/// rather than going through ToProc.
	/// </summary>
	internal sealed class SimulationRunHandler<T0> : FSharpFunc<Tuple<ProcId, ContParams<T0>, Point>, Unit>
	{
		public Simulation<T0> Source;

		internal SimulationRunHandler(Simulation<T0> source)
		{
			this.Source = source;
		}

		public override Unit Invoke(Tuple<ProcId, ContParams<T0>, Point> args)
		{
			var contParams = args.Item2;
			var point = args.Item3;
			if (contParams.Aux.Id.CancellationActivated)
			{
				contParams.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
			}
			else
			{
				// A Simulation's function takes the run, not the point, so only point.Run is
				// passed.
				var run = point.Run;
				// A placeholder only. If the source throws, the catch returns before value is
				// read.
				T0 value = default;
				try
				{
					value = this.Source.Invoke.Invoke(run);
				}
				catch (Exception ex)
				{
					// An exception from the source goes to the error continuation at the same
					// point instead of propagating to the caller.
					return FSharpFunc<Exception, Point>.InvokeFast<Unit>(contParams.Aux.ECont, ex, point);
				}
				// The main continuation is called outside the try. An exception thrown by the
				// continuation itself therefore is not caught and sent to the error continuation.
				return FSharpFunc<T0, Point>.InvokeFast<Unit>(contParams.Cont, value, point);
			}
		}
	}

	/// <summary>
	/// Same shape as BlockFromSimulation, but for a Dynamics source.
	/// </summary>
	internal sealed class BlockFromDynamicsFunc<T0> : FSharpFunc<Dynamics<T0>,
		Block<Transact<FSharpMap<string, object>>, T0>>
	{
		internal static readonly BlockFromDynamicsFunc<T0> Instance = new BlockFromDynamicsFunc<T0>();

		internal BlockFromDynamicsFunc()
		{
		}

		public override Block<Transact<FSharpMap<string, object>>, T0> Invoke(Dynamics<T0> dynamics)
		{
			// Wrapping is deferred: the dynamics is evaluated only when the block's function runs.
			return new Block<Transact<FSharpMap<string, object>>, T0>(new DynamicsProcRunner2<T0>(dynamics));
		}
	}

	internal sealed class DynamicsProcRunner2<T0> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId,
		ContParams<T0>, Point>, Unit>
	{
		public Dynamics<T0> Source;

		internal DynamicsProcRunner2(Dynamics<T0> source)
		{
			this.Source = source;
		}

		public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId,
			ContParams<T0>, Point> args)
		{
			var transact = args.Item1;
			var processId = args.Item2;
			var contParams = args.Item3;
			var point = args.Item4;
			if (contParams.Aux.Id.CancellationActivated)
			{
				contParams.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
			}
			else
			{
				// Same path as the simulation runner: convert with the per-call transact, then
				// drop it from the arguments.
				var proc = ToProc<T0>(this.Source, transact);
				var procArgs = new Tuple<ProcId, ContParams<T0>, Point>(processId, contParams, point);
				return proc.Invoke.Invoke(procArgs);
			}
		}
	}

	/// <summary>
	/// Inline evaluator for a Dynamics. Its cancellation and exception handling match
	/// SimulationRunHandler.
	/// </summary>
	internal sealed class DynamicsRunHandler<T0> : FSharpFunc<Tuple<ProcId, ContParams<T0>, Point>, Unit>
	{
		public Dynamics<T0> Source;

		internal DynamicsRunHandler(Dynamics<T0> source)
		{
			this.Source = source;
		}

		public override Unit Invoke(Tuple<ProcId, ContParams<T0>, Point> args)
		{
			var contParams = args.Item2;
			var point = args.Item3;
			if (contParams.Aux.Id.CancellationActivated)
			{
				contParams.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
			}
			else
			{
				T0 value = default;
				try
				{
					// A Dynamics receives the whole point, whereas the Simulation handler passes
					// only point.Run.
					value = this.Source.Invoke.Invoke(point);
				}
				catch (Exception ex)
				{
					return FSharpFunc<Exception, Point>.InvokeFast<Unit>(contParams.Aux.ECont, ex, point);
				}
				return FSharpFunc<T0, Point>.InvokeFast<Unit>(contParams.Cont, value, point);
			}
		}
	}

	/// <summary>
	/// Takes a function from transact to Eventive, so the Eventive the block runs can differ for
	/// each transact.
	/// </summary>
	internal sealed class EventiveBlockFactory<T0> : FSharpFunc<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>>,
		Block<Transact<FSharpMap<string, object>>, T0>>
	{
		internal static readonly EventiveBlockFactory<T0> Instance = new EventiveBlockFactory<T0>();

		internal EventiveBlockFactory()
		{
		}

		public override Block<Transact<FSharpMap<string, object>>, T0> Invoke(
			FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>> function)
		{
			return new Block<Transact<FSharpMap<string, object>>, T0>(new EventiveProcRunner2<T0>(function));
		}
	}

	internal sealed class EventiveProcRunner2<T0> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId,
		ContParams<T0>, Point>, Unit>
	{
		/// <summary>
		/// Not called on its own here: it is handed with the transact to ToProc on each invocation.
		/// </summary>
		public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>> Function;

		internal EventiveProcRunner2(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>> function)
		{
			this.Function = function;
		}

		public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId,
			ContParams<T0>, Point> args)
		{
			var transact = args.Item1;
			var processId = args.Item2;
			var contParams = args.Item3;
			var point = args.Item4;
			if (contParams.Aux.Id.CancellationActivated)
			{
				contParams.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
			}
			else
			{
				// The function is passed to ToProc together with the transact supplied to this
				// invocation.
				var proc = ToProc<T0>(this.Function, transact);
				var procArgs = new Tuple<ProcId, ContParams<T0>, Point>(processId, contParams, point);
				return proc.Invoke.Invoke(procArgs);
			}
		}
	}

	/// <summary>
	/// Holds an Eventive that is already built, not a transact function, so no transact is needed
	/// to evaluate it.
	/// </summary>
	internal sealed class EventiveRunHandler<T0> : FSharpFunc<Tuple<ProcId, ContParams<T0>, Point>, Unit>
	{
		public Eventive<T0> Source;

		internal EventiveRunHandler(Eventive<T0> source)
		{
			this.Source = source;
		}

		public override Unit Invoke(Tuple<ProcId, ContParams<T0>, Point> args)
		{
			var contParams = args.Item2;
			var point = args.Item3;
			if (contParams.Aux.Id.CancellationActivated)
			{
				contParams.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
			}
			else
			{
				T0 value = default;
				try
				{
					// Evaluated at the full point. Exceptions follow the same routing as in the
					// other run handlers.
					value = this.Source.Invoke.Invoke(point);
				}
				catch (Exception ex)
				{
					return FSharpFunc<Exception, Point>.InvokeFast<Unit>(contParams.Aux.ECont, ex, point);
				}
				return FSharpFunc<T0, Point>.InvokeFast<Unit>(contParams.Cont, value, point);
			}
		}
	}

	/// <summary>
	/// Two-argument closure taking a value and then a transact. The transact is ignored, so a value
	/// of 5 gives an Eventive that returns 5 at every point, whatever the transact.
	/// </summary>
	internal sealed class ExpressionFromValueFunc<T0> : OptimizedClosures.FSharpFunc<
		T0, Transact<FSharpMap<string, object>>, Eventive<T0>>
	{
		internal static readonly ExpressionFromValueFunc<T0> Instance = new ExpressionFromValueFunc<T0>();

		internal ExpressionFromValueFunc()
		{
		}

		public override Eventive<T0> Invoke(T0 value,
			Transact<FSharpMap<string, object>> transact)
		{
			// A new Eventive is built on each call, each one holding the value given to that call.
			return new Eventive<T0>(new ConstantPointFunc<T0>(value));
		}
	}

	/// <summary>
	/// Point function that ignores its point and returns the stored value.
	/// </summary>
	internal sealed class ConstantPointFunc<T0> : FSharpFunc<Point, T0>
	{
		public T0 Value;

		internal ConstantPointFunc(T0 value)
		{
			this.Value = value;
		}

		public override T0 Invoke(Point point)
		{
			return this.Value;
		}
	}

	/// <summary>
	/// Builds an Eventive that reads a Parameter. The transact argument is unused.
	/// </summary>
	internal sealed class ExpressionFromParameterFunc<T0> : OptimizedClosures.FSharpFunc<
		Parameter<T0>, Transact<FSharpMap<string, object>>, Eventive<T0>>
	{
		internal static readonly ExpressionFromParameterFunc<T0> Instance = new ExpressionFromParameterFunc<T0>();

		internal ExpressionFromParameterFunc()
		{
		}

		public override Eventive<T0> Invoke(Parameter<T0> parameter,
			Transact<FSharpMap<string, object>> transact)
		{
			return new Eventive<T0>(new ParameterValueFunc<T0>(parameter));
		}
	}

	internal sealed class ParameterValueFunc<T0> : FSharpFunc<Point, T0>
	{
		public Parameter<T0> Source;

		internal ParameterValueFunc(Parameter<T0> source)
		{
			this.Source = source;
		}

		public override T0 Invoke(Point point)
		{
			// A Parameter's function takes the run, so the result can depend only on the run, not
			// on the rest of the point.
			return this.Source.Invoke.Invoke(point.Run);
		}
	}

	/// <summary>
	/// Wraps a Simulation as an Eventive. The transact is unused.
	/// </summary>
	internal sealed class ExpressionFromSimulationFunc<T0> : OptimizedClosures.FSharpFunc<
		Simulation<T0>, Transact<FSharpMap<string, object>>, Eventive<T0>>
	{
		internal static readonly ExpressionFromSimulationFunc<T0> Instance = new ExpressionFromSimulationFunc<T0>();

		internal ExpressionFromSimulationFunc()
		{
		}

		public override Eventive<T0> Invoke(Simulation<T0> simulation,
			Transact<FSharpMap<string, object>> transact)
		{
			return new Eventive<T0>(new SimulationValueFunc<T0>(simulation));
		}
	}

	internal sealed class SimulationValueFunc<T0> : FSharpFunc<Point, T0>
	{
		public Simulation<T0> Source;

		internal SimulationValueFunc(Simulation<T0> source)
		{
			this.Source = source;
		}

		public override T0 Invoke(Point point)
		{
			// Only the run is passed, as in SimulationRunHandler.
			return this.Source.Invoke.Invoke(point.Run);
		}
	}

	/// <summary>
	/// Wraps a Dynamics as an Eventive. The transact is unused.
	/// </summary>
	internal sealed class DynamicsEventiveFactory<T0> : OptimizedClosures.FSharpFunc<
		Dynamics<T0>, Transact<FSharpMap<string, object>>, Eventive<T0>>
	{
		internal static readonly DynamicsEventiveFactory<T0> Instance = new DynamicsEventiveFactory<T0>();

		internal DynamicsEventiveFactory()
		{
		}

		public override Eventive<T0> Invoke(Dynamics<T0> dynamics,
			Transact<FSharpMap<string, object>> transact)
		{
			return new Eventive<T0>(new DynamicsValueFunc<T0>(dynamics));
		}
	}

	internal sealed class DynamicsValueFunc<T0> : FSharpFunc<Point, T0>
	{
		public Dynamics<T0> Source;

		internal DynamicsValueFunc(Dynamics<T0> source)
		{
			this.Source = source;
		}

		public override T0 Invoke(Point point)
		{
			// The whole point is passed through, unlike the Parameter and Simulation readers.
			return this.Source.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Variant whose second argument is a pair of transacts. Both are ignored, and the result
	/// matches ExpressionFromValueFunc for the same value.
	/// </summary>
	internal sealed class ExpressionPairFromValueFunc<T0> : OptimizedClosures.FSharpFunc<
		T0, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>
	{
		internal static readonly ExpressionPairFromValueFunc<T0> Instance = new ExpressionPairFromValueFunc<T0>();

		internal ExpressionPairFromValueFunc()
		{
		}

		public override Eventive<T0> Invoke(T0 value,
			Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> transacts)
		{
			return new Eventive<T0>(new ConstantStateFunc<T0>(value));
		}
	}

	/// <summary>
	/// Returns the stored value at every point, as ConstantPointFunc does.
	/// </summary>
	internal sealed class ConstantStateFunc<T0> : FSharpFunc<Point, T0>
	{
		public T0 Value;

		internal ConstantStateFunc(T0 value)
		{
			this.Value = value;
		}

		public override T0 Invoke(Point point)
		{
			return this.Value;
		}
	}

	/// <summary>
	/// Pair-of-transacts counterpart of ExpressionFromParameterFunc. Neither transact is read.
	/// </summary>
	internal sealed class ExpressionPairFromParameterFunc<T0> : OptimizedClosures.FSharpFunc<
		Parameter<T0>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>
	{
		internal static readonly ExpressionPairFromParameterFunc<T0> Instance = new ExpressionPairFromParameterFunc<T0>();

		internal ExpressionPairFromParameterFunc()
		{
		}

		public override Eventive<T0> Invoke(Parameter<T0> parameter,
			Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> transacts)
		{
			return new Eventive<T0>(new ParameterRunFunc<T0>(parameter));
		}
	}

	internal sealed class ParameterRunFunc<T0> : FSharpFunc<Point, T0>
	{
		public Parameter<T0> Source;

		internal ParameterRunFunc(Parameter<T0> source)
		{
			this.Source = source;
		}

		public override T0 Invoke(Point point)
		{
			// Reads the parameter at point.Run, as ParameterValueFunc does.
			return this.Source.Invoke.Invoke(point.Run);
		}
	}

	/// <summary>
	/// Pair-of-transacts counterpart of ExpressionFromSimulationFunc. Both transacts are ignored.
	/// </summary>
	internal sealed class ExpressionPairFromSimulationFunc<T0> : OptimizedClosures.FSharpFunc<
		Simulation<T0>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>
	{
		internal static readonly ExpressionPairFromSimulationFunc<T0> Instance = new ExpressionPairFromSimulationFunc<T0>();

		internal ExpressionPairFromSimulationFunc()
		{
		}

		public override Eventive<T0> Invoke(Simulation<T0> simulation,
			Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> transacts)
		{
			return new Eventive<T0>(new SimulationRunFunc<T0>(simulation));
		}
	}

	internal sealed class SimulationRunFunc<T0> : FSharpFunc<Point, T0>
	{
		public Simulation<T0> Source;

		internal SimulationRunFunc(Simulation<T0> source)
		{
			this.Source = source;
		}

		public override T0 Invoke(Point point)
		{
			// Evaluates the simulation against the point's run.
			return this.Source.Invoke.Invoke(point.Run);
		}
	}

	/// <summary>
	/// Pair-of-transacts counterpart of DynamicsEventiveFactory. The transacts are not used.
	/// </summary>
	internal sealed class DynamicsTransferEventiveFactory<T0> : OptimizedClosures.FSharpFunc<
		Dynamics<T0>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>
	{
		internal static readonly DynamicsTransferEventiveFactory<T0> Instance = new DynamicsTransferEventiveFactory<T0>();

		internal DynamicsTransferEventiveFactory()
		{
		}

		public override Eventive<T0> Invoke(Dynamics<T0> dynamics,
			Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> transacts)
		{
			return new Eventive<T0>(new DynamicsRunFunc<T0>(dynamics));
		}
	}

	internal sealed class DynamicsRunFunc<T0> : FSharpFunc<Point, T0>
	{
		public Dynamics<T0> Source;

		internal DynamicsRunFunc(Dynamics<T0> source)
		{
			this.Source = source;
		}

		public override T0 Invoke(Point point)
		{
			// Evaluates the dynamics at the full point.
			return this.Source.Invoke.Invoke(point);
		}
	}
}
