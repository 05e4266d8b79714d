using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Unit = Microsoft.FSharp.Core.Unit;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;
using MapTransact = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace QualetoInterop
{
	/// <summary>
	/// Helper functions and F#-to-C# inline translations.
	/// </summary>
	public static partial class ClosureFactory
	{
		internal sealed partial class RunParameterFunction<T, TResult> : FSharpFunc<Run, FSharpFunc<T, TResult>>
		{
			[DebuggerNonUserCode]
			internal RunParameterFunction(Parameter<FSharpFunc<T, TResult>> parameter)
			{
				this.Parameter = parameter;
			}

			public override FSharpFunc<T, TResult> Invoke(Run run)
			{
				// The parameter is evaluated again on every call, so the function returned can
				// differ between runs.
				return this.Parameter.Invoke.Invoke(run);
			}
		}

		[Serializable]
		internal sealed class DynamicsFunctionApplier<T, TResult> : FSharpFunc<Dynamics<T>, Dynamics<TResult>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Dynamics<FSharpFunc<T, TResult>> DynamicsFunction;

			[DebuggerNonUserCode]
			internal DynamicsFunctionApplier(Dynamics<FSharpFunc<T, TResult>> dynamicsFunction)
			{
				this.DynamicsFunction = dynamicsFunction;
			}

			public override Dynamics<TResult> Invoke(Dynamics<T> dynamics)
			{
				// The function side is fixed at construction; only the argument dynamics comes
				// from the call.
				return DynamicsModule.Ap<T, TResult>(this.DynamicsFunction, dynamics);
			}
		}

		[Serializable]
		internal sealed class DynamicsPointApply<T, TResult> : FSharpFunc<Point, FSharpFunc<T, TResult>>
		{
			public Parameter<FSharpFunc<T, TResult>> Parameter;

			[DebuggerNonUserCode]
			internal DynamicsPointApply(Parameter<FSharpFunc<T, TResult>> parameter)
			{
				this.Parameter = parameter;
			}

			public override FSharpFunc<T, TResult> Invoke(Point point)
			{
				// Only the point's run is passed on; the parameter never sees the point's time.
				return this.Parameter.Invoke.Invoke(point.Run);
			}
		}

		[Serializable]
		internal sealed class BlockLiftApply<T, TResult> : FSharpFunc<Block<MapTransact, T>, Block<MapTransact, TResult>>
		{
			public Parameter<FSharpFunc<T, TResult>> Parameter;

			[DebuggerNonUserCode]
			internal BlockLiftApply(Parameter<FSharpFunc<T, TResult>> parameter)
			{
				this.Parameter = parameter;
			}

			public override Block<MapTransact, TResult> Invoke(Block<MapTransact, T> sourceBlock)
			{
				// The target block turns each value from the source into the parameter's result.
				// The pair below runs the source first and the target second.
				Block<T, TResult> targetBlock = new Block<T, TResult>(new CancellableProcInvoker<T, TResult>(this.Parameter));
				return new Block<MapTransact, TResult>(new TransactBlockPair2<T, TResult>(sourceBlock, targetBlock));
			}
		}

		[Serializable]
		internal sealed class BlockInputClosure<T, TResult> : OptimizedClosures.FSharpFunc<T, Point, Unit>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Block<T, TResult> Block;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public ProcId ProcessId;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public ContParams<TResult> ContinuationParams;

			[DebuggerNonUserCode]
			internal BlockInputClosure(Block<T, TResult> block, ProcId processId, ContParams<TResult> continuationParams)
			{
				this.Block = block;
				ProcessId = processId;
				ContinuationParams = continuationParams;
			}

			public override Unit Invoke(T value, Point point)
			{
				// The argument order must match the block's tuple: value, process id, continuation
				// params, point.
				return this.Block.Invoke.Invoke(new Tuple<T, ProcId, ContParams<TResult>, Point>(value, ProcessId, ContinuationParams, point));
			}
		}

		[Serializable]
		internal sealed partial class TransactBlockPair2<T, TResult> : FSharpFunc<Tuple<MapTransact, ProcId, ContParams<TResult>, Point>, Unit>
		{
			public Block<MapTransact, T> SourceBlock;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Block<T, TResult> TargetBlock;

			[DebuggerNonUserCode]
			internal TransactBlockPair2(Block<MapTransact, T> sourceBlock, Block<T, TResult> targetBlock)
			{
				this.SourceBlock = sourceBlock;
				TargetBlock = targetBlock;
			}

		    public override Unit Invoke(Tuple<MapTransact, ProcId, ContParams<TResult>, Point> args)
		    {
		    	// The caller's continuation is swapped for one that feeds the source's result into
		    	// the target block with the same process id and the caller's continuation params.
		    	// The caller's Aux is reused unchanged, so the source's error and cancel paths go
		    	// straight to the caller's handlers and skip the target.
		    	ContParams<T> next = new ContParams<T>(new BlockInputClosure<T, TResult>(TargetBlock, args.Item2, args.Item3), args.Item3.Aux);
		    	// The transact, process id and point pass through untouched; only the continuation
		    	// differs from the caller's.
		    	return this.SourceBlock.Invoke.Invoke(new Tuple<MapTransact, ProcId, ContParams<T>, Point>(args.Item1, args.Item2, next, args.Item4));
		    }
		}

		[Serializable]
		internal sealed class CancellableProcInvoker<T, TResult> : FSharpFunc<Tuple<T, ProcId, ContParams<TResult>, Point>, Unit>
		{
			public Parameter<FSharpFunc<T, TResult>> Parameter;

			[DebuggerNonUserCode]
			internal CancellableProcInvoker(Parameter<FSharpFunc<T, TResult>> parameter)
			{
				this.Parameter = parameter;
			}

			public override Unit Invoke(Tuple<T, ProcId, ContParams<TResult>, Point> args)
			{
				T value = args.Item1;
				ProcId processId = args.Item2;
				ContParams<TResult> cont = args.Item3;
				Point point = args.Item4;
				// Cancellation is checked before the parameter is applied. When the flag is set,
				// it is cleared and the cancel continuation runs with the F# unit value (null), so
				// the parameter is never evaluated.
				if (cont.Aux.Id.CancellationActivated)
				{
					cont.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
				}
				// The process built from the parameter and this input value runs with the incoming
				// process id and continuation, so the result reaches the caller's continuation.
				Proc<TResult> proc = ClosureFactory.Apply<T, TResult>(this.Parameter, value);
				return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<TResult>, Point>(processId, cont, point));
			}
		}

		[Serializable]
		internal sealed class ContinuationWithExceptionHandler<T> : FSharpFunc<Tuple<ProcId, ContParams<T>, Point>, Unit>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Parameter<T> Parameter;

			[DebuggerNonUserCode]
			internal ContinuationWithExceptionHandler(Parameter<T> parameter)
			{
				this.Parameter = parameter;
			}

			public override Unit Invoke(Tuple<ProcId, ContParams<T>, Point> args)
			{
				ContParams<T> cont = args.Item2;
				Point point = args.Item3;
				// Same cancellation check as in CancellableProcInvoker. It runs before the
				// parameter is read, so a cancelled process never evaluates it.
				if (cont.Aux.Id.CancellationActivated)
				{
					cont.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
				}
				T value = default(T);
				Exception error = null;
				try
				{
					value = this.Parameter.Invoke.Invoke(point.Run);
				}
				catch (Exception e)
				{
					// Only exceptions from evaluating the parameter are routed to the error
					// continuation.
					error = e;
				}
				// The success continuation is called outside the try. An exception thrown by the
				// continuation itself is therefore not caught here and never reaches ECont.
				if (error == null)
				{
					return FSharpFunc<T, Point>.InvokeFast<Unit>(cont.Cont, value, point);
				}
				return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, error, point);
			}
		}

		[Serializable]
		internal sealed class ConstantRunFunction<T> : FSharpFunc<Run, T>
		{
			public T Value;

			[DebuggerNonUserCode]
			internal ConstantRunFunction(T value)
			{
				this.Value = value;
			}

			public override T Invoke(Run run)
			{
				// The run is ignored, so every run gets the same stored value.
				return this.Value;
			}
		}

		[Serializable]
		internal sealed class EventiveParameterApply<T, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<MapTransact, Eventive<T>>, MapTransact, Eventive<TResult>>
		{
			public Parameter<FSharpFunc<T, TResult>> Parameter;

			[DebuggerNonUserCode]
			internal EventiveParameterApply(Parameter<FSharpFunc<T, TResult>> parameter)
			{
				this.Parameter = parameter;
			}

			public override Eventive<TResult> Invoke(FSharpFunc<MapTransact, Eventive<T>> eventiveFunction, MapTransact transact)
			{
				// The transact goes to the eventive function first. Ap then applies the function
				// the parameter yields for the current point's run.
				return EventiveModule.Ap<T, TResult>(new Eventive<FSharpFunc<T, TResult>>(new PointRunFunction<T, TResult>(this.Parameter)), eventiveFunction.Invoke(transact));
			}
		}

		[Serializable]
		internal sealed class PointRunFunction<T, TResult> : FSharpFunc<Point, FSharpFunc<T, TResult>>
		{
			public Parameter<FSharpFunc<T, TResult>> Parameter;

			[DebuggerNonUserCode]
			internal PointRunFunction(Parameter<FSharpFunc<T, TResult>> parameter)
			{
				this.Parameter = parameter;
			}

			public override FSharpFunc<T, TResult> Invoke(Point point)
			{
				return this.Parameter.Invoke.Invoke(point.Run);
			}
		}

		[Serializable]
		internal sealed class EventiveTuplePairApplicative<T, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<Tuple<MapTransact, MapTransact>, Eventive<T>>, Tuple<MapTransact, MapTransact>, Eventive<TResult>>
		{
			public Parameter<FSharpFunc<T, TResult>> Parameter;

			[DebuggerNonUserCode]
			internal EventiveTuplePairApplicative(Parameter<FSharpFunc<T, TResult>> parameter)
			{
				this.Parameter = parameter;
			}

			public override Eventive<TResult> Invoke(FSharpFunc<Tuple<MapTransact, MapTransact>, Eventive<T>> eventiveFunction, Tuple<MapTransact, MapTransact> transacts)
			{
				// Both transacts go to the eventive function as one tuple. The parameter is
				// applied as in EventiveParameterApply.
				return EventiveModule.Ap<T, TResult>(new Eventive<FSharpFunc<T, TResult>>(new PointRunFunctionAlt<T, TResult>(this.Parameter)), eventiveFunction.Invoke(transacts));
			}
		}

		[Serializable]
		internal sealed class PointRunFunctionAlt<T, TResult> : FSharpFunc<Point, FSharpFunc<T, TResult>>
		{
			public Parameter<FSharpFunc<T, TResult>> Parameter;

			[DebuggerNonUserCode]
			internal PointRunFunctionAlt(Parameter<FSharpFunc<T, TResult>> parameter)
			{
				this.Parameter = parameter;
			}

			public override FSharpFunc<T, TResult> Invoke(Point point)
			{
				return this.Parameter.Invoke.Invoke(point.Run);
			}
		}

		[Serializable]
		internal sealed class SimulationApplicative<T, TResult> : FSharpFunc<Simulation<T>, Simulation<TResult>>
		{
			public Simulation<FSharpFunc<T, TResult>> Simulation;

			[DebuggerNonUserCode]
			internal SimulationApplicative(Simulation<FSharpFunc<T, TResult>> simulation)
			{
				this.Simulation = simulation;
			}

			public override Simulation<TResult> Invoke(Simulation<T> simulation)
			{
				// The function simulation is fixed at construction; only the argument simulation
				// comes from the call.
				return SimulationModule.Ap<T, TResult>(this.Simulation, simulation);
			}
		}

		[Serializable]
		internal sealed class ConstantRunValue<T> : FSharpFunc<Run, T>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public T Value;

			[DebuggerNonUserCode]
			internal ConstantRunValue(T value)
			{
				this.Value = value;
			}

			public override T Invoke(Run run)
			{
				return this.Value;
			}
		}

		[Serializable]
		internal sealed class PureSimulation<T> : FSharpFunc<T, Simulation<T>>
		{
			[DebuggerNonUserCode]
			internal PureSimulation()
			{
			}

			public override Simulation<T> Invoke(T value)
			{
				// The value is wrapped to be the same for every run.
				return new Simulation<T>(new ConstantRunValue<T>(value));
			}

			/// <summary>
			/// The class holds no state, so one shared instance per T serves every call.
			/// </summary>
			internal static readonly PureSimulation<T> Instance = new PureSimulation<T>();
		}

		[Serializable]
		internal sealed class SimulationMapper<T, TResult> : FSharpFunc<Simulation<T>, Simulation<TResult>>
		{
			public Simulation<FSharpFunc<T, TResult>> Simulation;

			[DebuggerNonUserCode]
			internal SimulationMapper(Simulation<FSharpFunc<T, TResult>> simulation)
			{
				this.Simulation = simulation;
			}

			public override Simulation<TResult> Invoke(Simulation<T> simulation)
			{
				return SimulationModule.Ap<T, TResult>(this.Simulation, simulation);
			}
		}

		[Serializable]
		internal sealed class ParameterSimulationLift<T> : FSharpFunc<Parameter<T>, Simulation<T>>
		{
			[DebuggerNonUserCode]
			internal ParameterSimulationLift()
			{
			}

			public override Simulation<T> Invoke(Parameter<T> parameter)
			{
				// The parameter is deferred and evaluated each time the simulation runs.
				return new Simulation<T>(new ParameterRunInvoker<T>(parameter));
			}

			internal static readonly ParameterSimulationLift<T> Instance = new ParameterSimulationLift<T>();
		}

		[Serializable]
		internal sealed class ParameterRunInvoker<T> : FSharpFunc<Run, T>
		{
			public Parameter<T> Parameter;

			[DebuggerNonUserCode]
			internal ParameterRunInvoker(Parameter<T> parameter)
			{
				this.Parameter = parameter;
			}

			public override T Invoke(Run run)
			{
				return this.Parameter.Invoke.Invoke(run);
			}
		}

		[Serializable]
		internal sealed class SimulationApplyStep<T, TResult> : FSharpFunc<Simulation<T>, Simulation<TResult>>
		{
			public Simulation<FSharpFunc<T, TResult>> Simulation;

			[DebuggerNonUserCode]
			internal SimulationApplyStep(Simulation<FSharpFunc<T, TResult>> simulation)
			{
				this.Simulation = simulation;
			}

			public override Simulation<TResult> Invoke(Simulation<T> simulation)
			{
				return SimulationModule.Ap<T, TResult>(this.Simulation, simulation);
			}
		}

		[Serializable]
		internal sealed class DynamicsApplier<T, TResult> : FSharpFunc<Dynamics<T>, Dynamics<TResult>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Dynamics<FSharpFunc<T, TResult>> DynamicsFunction;

			[DebuggerNonUserCode]
			internal DynamicsApplier(Dynamics<FSharpFunc<T, TResult>> dynamicsFunction)
			{
				this.DynamicsFunction = dynamicsFunction;
			}

			public override Dynamics<TResult> Invoke(Dynamics<T> dynamics)
			{
				return DynamicsModule.Ap<T, TResult>(this.DynamicsFunction, dynamics);
			}
		}

		[Serializable]
		internal sealed class DynamicsPointSimulation<T, TResult> : FSharpFunc<Point, FSharpFunc<T, TResult>>
		{
			public Simulation<FSharpFunc<T, TResult>> Simulation;

			[DebuggerNonUserCode]
			internal DynamicsPointSimulation(Simulation<FSharpFunc<T, TResult>> simulation)
			{
				this.Simulation = simulation;
			}

			public override FSharpFunc<T, TResult> Invoke(Point point)
			{
				// The simulation is evaluated with the point's run only, not its time.
				return this.Simulation.Invoke.Invoke(point.Run);
			}
		}

		[Serializable]
		internal sealed class SimulationBlockMapper<T, TResult> : FSharpFunc<Block<MapTransact, T>, Block<MapTransact, TResult>>
		{
			public Simulation<FSharpFunc<T, TResult>> Simulation;

			[DebuggerNonUserCode]
			internal SimulationBlockMapper(Simulation<FSharpFunc<T, TResult>> simulation)
			{
				this.Simulation = simulation;
			}

			public override Block<MapTransact, TResult> Invoke(Block<MapTransact, T> sourceBlock)
			{
				// As in BlockLiftApply, but the target block draws its function from the
				// simulation instead of a parameter.
				Block<T, TResult> targetBlock = new Block<T, TResult>(new ProcResultRunner<T, TResult>(this.Simulation));
				return new Block<MapTransact, TResult>(new TransactBlockChain3<T, TResult>(sourceBlock, targetBlock));
			}
		}

		[Serializable]
		internal sealed class BlockPointInputClosure<T, TResult> : OptimizedClosures.FSharpFunc<T, Point, Unit>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Block<T, TResult> Block;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public ProcId ProcessId;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public ContParams<TResult> ContinuationParams;

			[DebuggerNonUserCode]
			internal BlockPointInputClosure(Block<T, TResult> block, ProcId processId, ContParams<TResult> continuationParams)
			{
				this.Block = block;
				ProcessId = processId;
				ContinuationParams = continuationParams;
			}

			public override Unit Invoke(T value, Point point)
			{
				// Same tuple order as in BlockInputClosure: value, process id, continuation
				// params, point.
				return this.Block.Invoke.Invoke(new Tuple<T, ProcId, ContParams<TResult>, Point>(value, ProcessId, ContinuationParams, point));
			}
		}

		[Serializable]
		internal sealed partial class TransactBlockChain3<T, TResult> : FSharpFunc<Tuple<MapTransact, ProcId, ContParams<TResult>, Point>, Unit>
		{
			public Block<MapTransact, T> SourceBlock;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Block<T, TResult> TargetBlock;

			[DebuggerNonUserCode]
			internal TransactBlockChain3(Block<MapTransact, T> sourceBlock, Block<T, TResult> targetBlock)
			{
				this.SourceBlock = sourceBlock;
				TargetBlock = targetBlock;
			}

		    public override Unit Invoke(Tuple<MapTransact, ProcId, ContParams<TResult>, Point> args)
		    {
		    	// Same chaining as in TransactBlockPair2. The source's result enters the target
		    	// through the closure, and the shared Aux lets error and cancel bypass the target.
		    	ContParams<T> next = new ContParams<T>(new BlockPointInputClosure<T, TResult>(TargetBlock, args.Item2, args.Item3), args.Item3.Aux);
		    	return this.SourceBlock.Invoke.Invoke(new Tuple<MapTransact, ProcId, ContParams<T>, Point>(args.Item1, args.Item2, next, args.Item4));
		    }
		}

		[Serializable]
		internal sealed partial class ProcResultRunner<T, TResult> : FSharpFunc<Tuple<T, ProcId, ContParams<TResult>, Point>, Unit>
		{
			public Simulation<FSharpFunc<T, TResult>> Simulation;

			[DebuggerNonUserCode]
			internal ProcResultRunner(Simulation<FSharpFunc<T, TResult>> simulation)
			{
				this.Simulation = simulation;
			}
		}
	}
}
