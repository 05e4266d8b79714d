/*
 * Builds the F# closure objects that turn Simulation, Dynamics and Parameter values into Qualeto
 * Dynamics, Eventive, Proc and Block computations. Each closure is a sealed FSharpFunc subclass
 * that keeps its captured value in a public field set by an internal constructor, and F# code
 * calls its Invoke override. The Proc-style runners share one protocol: first check the
 * cancellation flag on the continuation's Aux id, and if it is set, clear it and continue through
 * CCont; otherwise compute a result and pass it to Cont, or pass an exception to ECont.
 * BlockComposer, BlockChainTransact, DynamicsProcRunner and BlockEntryClosure together chain a
 * source block into a target block.
 */
namespace QualetoInterop {
    using System;
    using Microsoft.FSharp.Core;
    using _B_ = global::Microsoft.FSharp.Collections.FSharpMap<string, object>;
    using __B__ = global::Microsoft.FSharp.Core.Unit;


    public static partial class ClosureFactory {           
        internal sealed partial class ProcResultRunner<T, TResult> : FSharpFunc<global::System.Tuple<T, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>, __B__> {
          /// <summary>
          /// Runs one step of a block. The tuple carries the input argument, the process id, the
          /// continuation parameters and the current point. The unit result only signals that
          /// control has been handed to a continuation.
          /// </summary>
          public override __B__ Invoke(global::System.Tuple<T, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point> args)
          {
            // Unpacks the four tuple items. The Aux of the continuation parameters holds the id,
            // the cancellation continuation and the error continuation used below.
            T arg = args.Item1;
            global::Simulation.Qualeto.ProcId processId = args.Item2;
            global::Simulation.Qualeto.ContParams<TResult> contParams = args.Item3;
            global::Simulation.Qualeto.Point point = args.Item4;
            // Cancellation is checked before any work is done. The flag is cleared before CCont is
            // called, so a later step in the same process does not see the same request again.
            if (contParams.Aux.Id.CancellationActivated) {
              contParams.Aux.Id.DeactivateCancellation();
              // F# represents unit as null, so null is the unit argument passed to CCont together
              // with the unchanged point.
              return FSharpFunc<__B__, global::Simulation.Qualeto.Point>.InvokeFast<__B__>(contParams.Aux.CCont, null, point);
            } else {
              // ClosureFactory.Apply builds a Proc from the Simulation member and the argument.
              // The Proc is then started with the caller's process id, continuation parameters and
              // point, so its completion, errors and cancellation reach the caller's own
              // continuations.
              global::Simulation.Qualeto.Proc<TResult> proc = ClosureFactory.Apply<T, TResult>(this.Simulation, arg);
              return proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>(processId, contParams, point));
            }
          }

        }

        /// <summary>
        /// Proc body that evaluates a stored Simulation once and reports either the value or the
        /// exception through the continuation parameters it is started with.
        /// </summary>
        [global::System.Serializable]
        internal sealed class GuardedSimulationRunner<T> : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T>, global::Simulation.Qualeto.Point>, __B__> {
          /// <summary>
          /// This Simulation is evaluated against the Run of the point at which the Proc is
          /// started.
          /// </summary>
          [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Simulation<T> SimulationFunc;
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal GuardedSimulationRunner(global::Simulation.Qualeto.Simulation<T> simulationFunc)
          {
            this.SimulationFunc = simulationFunc;
          }

          /// <summary>
          /// The tuple has no input argument. Item1, the process id, is not read here; only the
          /// continuation parameters and the point are used.
          /// </summary>
          public override __B__ Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T>, global::Simulation.Qualeto.Point> args)
          {
            global::Simulation.Qualeto.ContParams<T> contParams = args.Item2;
            global::Simulation.Qualeto.Point point = args.Item3;
            // Same cancellation protocol as ProcResultRunner: clear the flag, then hand control to
            // CCont at the same point.
            if (contParams.Aux.Id.CancellationActivated) {
              contParams.Aux.Id.DeactivateCancellation();
              return FSharpFunc<__B__, global::Simulation.Qualeto.Point>.InvokeFast<__B__>(contParams.Aux.CCont, null, point);
            } else {
              // The simulation receives only the Run taken from the point, not the Point itself.
              global::Simulation.Qualeto.Run run = point.Run;
              // result starts at default only to satisfy definite assignment. It is passed on only
              // when no exception was caught.
              T result, initial = default;
              result = initial;
              Exception caught = default, error;
              try {
                 // Only the simulation call is inside the try. The continuations are called after
                 // the try, so an exception thrown by Cont itself is not caught here and is not
                 // routed to ECont.
                 result = this.SimulationFunc.Invoke.Invoke(run);
              } catch (Exception ex) {
                // When code throws an object that is not an Exception, it reaches a C# catch as a
                // RuntimeWrappedException. The wrapped object is taken out so that ECont receives
                // the thrown value instead of the wrapper.
                object unwrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;                          
                error = (Exception)unwrapped;               
                caught = error;
              }
              // caught stays null on the success path, so error is null exactly when the
              // simulation returned normally. This null check is what selects between Cont and
              // ECont.
              error = caught;
              if (error == null) {
                // InvokeFast calls Cont as a two-argument F# function, with the computed value and
                // the same point.
                return FSharpFunc<T, global::Simulation.Qualeto.Point>.InvokeFast<__B__>(contParams.Cont, result, point);
              } else {
                // On failure, the unwrapped exception goes to the error continuation at the same
                // point, and Cont is never called.
                return FSharpFunc<Exception, global::Simulation.Qualeto.Point>.InvokeFast<__B__>(contParams.Aux.ECont, error, point);
              }
            }
          }
     
        }

        /// <summary>
        /// Run-to-value function that ignores its Run argument. For example, built with 5, it
        /// returns 5 for every Run.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConstantRunFunc<T> : FSharpFunc<global::Simulation.Qualeto.Run, T> {
          public T Value;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal ConstantRunFunc(T value)
          {
            this.Value = value;
          }

          public override T Invoke(global::Simulation.Qualeto.Run run)
          {
            return this.Value;
          }
        }

        /// <summary>
        /// Two-argument closure. Given a function from a transact to an Eventive&lt;T&gt;, and a
        /// transact, it produces an Eventive&lt;TResult&gt; by combining a simulation-produced
        /// function with that Eventive through EventiveModule.Ap.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EventiveApplicator<T, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Eventive<T>>, global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Eventive<TResult>> {
          public global::Simulation.Qualeto.Simulation<FSharpFunc<T, TResult>> SimulationFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal EventiveApplicator(global::Simulation.Qualeto.Simulation<FSharpFunc<T, TResult>> simulationFunc)
          {
            this.SimulationFunc = simulationFunc;
          }

          public override global::Simulation.Qualeto.Eventive<TResult> Invoke(FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Eventive<T>> source, global::Simulation.Qualeto.Blocks.Transact<_B_> transact)
          {
            // The source is invoked with the transact immediately. The function side is wrapped in
            // a PointRunFunc, so the Simulation is evaluated only when the resulting Eventive runs
            // at a point.
            return global::Simulation.Qualeto.EventiveModule.Ap<T, TResult>(new global::Simulation.Qualeto.Eventive<FSharpFunc<T, TResult>>(new ClosureFactory.PointRunFunc<T, TResult>(this.SimulationFunc)), source.Invoke(transact));
          }
        }

        /// <summary>
        /// Point-to-function adapter used as the body of an Eventive. It evaluates the stored
        /// Simulation at the point's Run.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PointRunFunc<T, TResult> : FSharpFunc<global::Simulation.Qualeto.Point, FSharpFunc<T, TResult>> {
          public global::Simulation.Qualeto.Simulation<FSharpFunc<T, TResult>> SimulationFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal PointRunFunc(global::Simulation.Qualeto.Simulation<FSharpFunc<T, TResult>> simulationFunc)
          {
            this.SimulationFunc = simulationFunc;
          }          
                    
          public override FSharpFunc<T, TResult> Invoke(global::Simulation.Qualeto.Point point)
          {
            // Each call evaluates the simulation again; nothing is cached between points, and only
            // the Run of the point affects the result.
            return this.SimulationFunc.Invoke.Invoke(point.Run);
          }
        }

        /// <summary>
        /// Same as EventiveApplicator, except the source is keyed by a pair of transacts, and that
        /// pair is passed to the source whole.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EventiveTupleApplicator<T, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Blocks.Transact<_B_>>, global::Simulation.Qualeto.Eventive<T>>, Tuple<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Blocks.Transact<_B_>>, global::Simulation.Qualeto.Eventive<TResult>> {
          public global::Simulation.Qualeto.Simulation<FSharpFunc<T, TResult>> SimulationFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal EventiveTupleApplicator(global::Simulation.Qualeto.Simulation<FSharpFunc<T, TResult>> simulationFunc)
          {
            this.SimulationFunc = simulationFunc;
          }

          public override global::Simulation.Qualeto.Eventive<TResult> Invoke(FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Blocks.Transact<_B_>>, global::Simulation.Qualeto.Eventive<T>> source, Tuple<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Blocks.Transact<_B_>> transacts)
          {
            // The function side is built with PointRunDelegate, whose Invoke has the same body as
            // PointRunFunc's.
            return global::Simulation.Qualeto.EventiveModule.Ap<T, TResult>(new global::Simulation.Qualeto.Eventive<FSharpFunc<T, TResult>>(new ClosureFactory.PointRunDelegate<T, TResult>(this.SimulationFunc)), source.Invoke(transacts));
          }
        }

        /// <summary>
        /// Point-to-function adapter that evaluates the stored Simulation at the point's Run.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PointRunDelegate<T, TResult> : FSharpFunc<global::Simulation.Qualeto.Point, FSharpFunc<T, TResult>> {
          public global::Simulation.Qualeto.Simulation<FSharpFunc<T, TResult>> SimulationFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal PointRunDelegate(global::Simulation.Qualeto.Simulation<FSharpFunc<T, TResult>> simulationFunc)
          {
            this.SimulationFunc = simulationFunc;
          }
                    
          public override FSharpFunc<T, TResult> Invoke(global::Simulation.Qualeto.Point point)
          {
            return this.SimulationFunc.Invoke.Invoke(point.Run);
          }
        }

        /// <summary>
        /// Curried form of DynamicsModule.Ap with the function-valued Dynamics fixed, so one
        /// instance maps any Dynamics&lt;T&gt; to a Dynamics&lt;TResult&gt;.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicsApplicator<T, TResult> : FSharpFunc<global::Simulation.Qualeto.Dynamics<T>, global::Simulation.Qualeto.Dynamics<TResult>> {
          public global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> DynamicsFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal DynamicsApplicator(global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> dynamicsFunc)
          {
            this.DynamicsFunc = dynamicsFunc;
          }

          public override global::Simulation.Qualeto.Dynamics<TResult> Invoke(global::Simulation.Qualeto.Dynamics<T> dynamics)
          {
            return global::Simulation.Qualeto.DynamicsModule.Ap<T, TResult>(this.DynamicsFunc, dynamics);
          }
        }

        /// <summary>
        /// Point function that ignores its point and always returns the value captured at
        /// construction.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConstantPointFunc2<T> : FSharpFunc<global::Simulation.Qualeto.Point, T> {
          [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public T Value;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal ConstantPointFunc2(T value)
          {
            this.Value = value;
          }

          public override T Invoke(global::Simulation.Qualeto.Point point)
          {
            return this.Value;
          }
        }

        /// <summary>
        /// Turns a plain value into a Dynamics that yields that value at every point. The class
        /// holds no state, so one shared Instance per T serves every call.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicsFromValue<T> : FSharpFunc<T, global::Simulation.Qualeto.Dynamics<T>> {
          internal static readonly DynamicsFromValue<T> Instance = new DynamicsFromValue<T>();

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal DynamicsFromValue()
          {
          }

          public override global::Simulation.Qualeto.Dynamics<T> Invoke(T value)
          {
            // Each call allocates a new ConstantPointFunc2 that captures the given value.
            return new global::Simulation.Qualeto.Dynamics<T>(new ClosureFactory.ConstantPointFunc2<T>(value));
          }
        }

        /// <summary>
        /// Same body as DynamicsApplicator: applies the stored function-valued Dynamics to the
        /// argument through DynamicsModule.Ap.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicsMapper<T, TResult> : FSharpFunc<global::Simulation.Qualeto.Dynamics<T>, global::Simulation.Qualeto.Dynamics<TResult>> {
          public global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> DynamicsFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal DynamicsMapper(global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> dynamicsFunc)
          {
            this.DynamicsFunc = dynamicsFunc;
          }

          public override global::Simulation.Qualeto.Dynamics<TResult> Invoke(global::Simulation.Qualeto.Dynamics<T> dynamics)
          {
            return global::Simulation.Qualeto.DynamicsModule.Ap<T, TResult>(this.DynamicsFunc, dynamics);
          }
        }

        /// <summary>
        /// Lifts a Parameter into a Dynamics. It is stateless, so the single Instance per T is
        /// reused.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ParameterToDynamics<T> : FSharpFunc<global::Simulation.Qualeto.Parameter<T>, global::Simulation.Qualeto.Dynamics<T>> {
          internal static readonly ParameterToDynamics<T> Instance = new ParameterToDynamics<T>();

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal ParameterToDynamics()
          {
          }

          public override global::Simulation.Qualeto.Dynamics<T> Invoke(global::Simulation.Qualeto.Parameter<T> parameter)
          {
            return new global::Simulation.Qualeto.Dynamics<T>(new ClosureFactory.ParameterPointFunc<T>(parameter));
          }
        }

        /// <summary>
        /// Point function that reads a Parameter. Only point.Run is passed to the Parameter, so two
        /// points in the same Run get the value the Parameter gives for that Run.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ParameterPointFunc<T> : FSharpFunc<global::Simulation.Qualeto.Point, T> {
          public global::Simulation.Qualeto.Parameter<T> Parameter;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal ParameterPointFunc(global::Simulation.Qualeto.Parameter<T> parameter)
          {
            this.Parameter = parameter;
          }

          public override T Invoke(global::Simulation.Qualeto.Point point)
          {
            return this.Parameter.Invoke.Invoke(point.Run);
          }
        }

        /// <summary>
        /// Same body as DynamicsApplicator: DynamicsModule.Ap with the captured function-valued
        /// Dynamics.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicsSimulationLift<T, TResult> : FSharpFunc<global::Simulation.Qualeto.Dynamics<T>, global::Simulation.Qualeto.Dynamics<TResult>> {
          public global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> DynamicsFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal DynamicsSimulationLift(global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> dynamicsFunc)
          {
            this.DynamicsFunc = dynamicsFunc;
          }

          public override global::Simulation.Qualeto.Dynamics<TResult> Invoke(global::Simulation.Qualeto.Dynamics<T> dynamics)
          {
            return global::Simulation.Qualeto.DynamicsModule.Ap<T, TResult>(this.DynamicsFunc, dynamics);
          }
        }

        /// <summary>
        /// Lifts a Simulation into a Dynamics by wrapping it in a SimulationPointFunc. It is
        /// stateless, so one Instance per T is shared.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PureDynamicsSimulation<T> : FSharpFunc<global::Simulation.Qualeto.Simulation<T>, global::Simulation.Qualeto.Dynamics<T>> {
          internal static readonly PureDynamicsSimulation<T> Instance = new PureDynamicsSimulation<T>();

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal PureDynamicsSimulation()
          {
          }

          public override global::Simulation.Qualeto.Dynamics<T> Invoke(global::Simulation.Qualeto.Simulation<T> simulation)
          {
            return new global::Simulation.Qualeto.Dynamics<T>(new ClosureFactory.SimulationPointFunc<T>(simulation));
          }
        }

        /// <summary>
        /// Point function that evaluates a Simulation. Only the point's Run is passed on, so the
        /// result depends on the Run alone.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SimulationPointFunc<T> : FSharpFunc<global::Simulation.Qualeto.Point, T> {
          public global::Simulation.Qualeto.Simulation<T> SimulationFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal SimulationPointFunc(global::Simulation.Qualeto.Simulation<T> simulationFunc)
          {
            this.SimulationFunc = simulationFunc;
          }

          public override T Invoke(global::Simulation.Qualeto.Point point)
          {
            return this.SimulationFunc.Invoke.Invoke(point.Run);
          }
        }

        /// <summary>
        /// Same body as DynamicsApplicator: DynamicsModule.Ap with the captured function-valued
        /// Dynamics.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicsCombinator<T, TResult> : FSharpFunc<global::Simulation.Qualeto.Dynamics<T>, global::Simulation.Qualeto.Dynamics<TResult>> {
          public global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> DynamicsFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal DynamicsCombinator(global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> dynamicsFunc)
          {
            this.DynamicsFunc = dynamicsFunc;
          }

          public override global::Simulation.Qualeto.Dynamics<TResult> Invoke(global::Simulation.Qualeto.Dynamics<T> dynamics)
          {
            return global::Simulation.Qualeto.DynamicsModule.Ap<T, TResult>(this.DynamicsFunc, dynamics);
          }
        }

        /// <summary>
        /// Given a source block from a transact to T, returns a block from a transact to TResult.
        /// That block runs the source and then feeds its output to a block built from the
        /// function-valued Dynamics.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BlockComposer<T, TResult> : FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<_B_>, T>, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<_B_>, TResult>> {
          public global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> DynamicsFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal BlockComposer(global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> dynamicsFunc)
          {
            this.DynamicsFunc = dynamicsFunc;
          }

          public override global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<_B_>, TResult> Invoke(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<_B_>, T> source)
          {
            // The target step is a Block whose body is DynamicsProcRunner, so the target starts at
            // the point where the source hands over its value.
            global::Simulation.Qualeto.Blocks.Block<T, TResult> target = new global::Simulation.Qualeto.Blocks.Block<T, TResult>(new ClosureFactory.DynamicsProcRunner<T, TResult>(this.DynamicsFunc));
            // BlockChainTransact links source and target into one block with the source's input
            // type and the target's result type.
            return new global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<_B_>, TResult>(new ClosureFactory.BlockChainTransact<T, TResult>(source, target));
          }
        }

        /// <summary>
        /// Continuation that enters a block. It stores the block, the process id and the final
        /// continuation parameters; when it is called with a value and a point, it starts the block
        /// with all four.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BlockEntryClosure<T, TResult> : OptimizedClosures.FSharpFunc<T, global::Simulation.Qualeto.Point, __B__> {
          [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Blocks.Block<T, TResult> Block;

          [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.ProcId ProcessId;

          [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.ContParams<TResult> ContinuationParams;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal BlockEntryClosure(global::Simulation.Qualeto.Blocks.Block<T, TResult> block, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<TResult> continuationParams)
          {
            this.Block = block;
            this.ProcessId = processId;
            this.ContinuationParams = continuationParams;
          }

          /// <summary>
          /// The two-argument Invoke matches how Cont is called through InvokeFast with a value and
          /// a point.
          /// </summary>
          public override __B__ Invoke(T value, global::Simulation.Qualeto.Point point)
          {
            return this.Block.Invoke.Invoke(new global::System.Tuple<T, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>(value, this.ProcessId, this.ContinuationParams, point));
          }
        }

        /// <summary>
        /// Body of a composed block. It runs Source with a replaced success continuation that leads
        /// into Target.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BlockChainTransact<T, TResult> : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>, __B__> {
          public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<_B_>, T> Source;

          [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Blocks.Block<T, TResult> Target;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal BlockChainTransact(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<_B_>, T> source, global::Simulation.Qualeto.Blocks.Block<T, TResult> target)
          {
            this.Source = source;
            this.Target = target;
          }

            public override __B__ Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point> args)
            {
              // Only the success continuation is replaced; the original Aux is reused, so
              // cancellation and errors in Source go straight to the outer handlers. Example:
              // Source ends with value v at point p, the BlockEntryClosure runs Target with v, the
              // same process id, the original continuation parameters and p, and Target's result
              // reaches the original Cont.
              global::Simulation.Qualeto.ContParams<T> next = new global::Simulation.Qualeto.ContParams<T>(new BlockEntryClosure<T, TResult>(this.Target, args.Item2, args.Item3), args.Item3.Aux);
              // Source receives the original transact, process id and point; only its continuation
              // parameters differ.
              return this.Source.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T>, global::Simulation.Qualeto.Point>(args.Item1, args.Item2, next, args.Item4));
            }
        }

        /// <summary>
        /// Same protocol as ProcResultRunner, except the Proc is built by ClosureFactory.Apply from
        /// the function-valued Dynamics and the argument.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicsProcRunner<T, TResult> : FSharpFunc<global::System.Tuple<T, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>, __B__> {
          public global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> DynamicsFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal DynamicsProcRunner(global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> dynamicsFunc)
          {
            this.DynamicsFunc = dynamicsFunc;
          }

          public override __B__ Invoke(global::System.Tuple<T, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point> args)
          {
            T arg = args.Item1;
            global::Simulation.Qualeto.ProcId processId = args.Item2;
            global::Simulation.Qualeto.ContParams<TResult> contParams = args.Item3;
            global::Simulation.Qualeto.Point point = args.Item4;
            // Cancellation is checked before the Proc is built. The flag is cleared, then control
            // goes to CCont.
            if (contParams.Aux.Id.CancellationActivated) {
              contParams.Aux.Id.DeactivateCancellation();
              return FSharpFunc<__B__, global::Simulation.Qualeto.Point>.InvokeFast<__B__>(contParams.Aux.CCont, null, point);
            } else {
              global::Simulation.Qualeto.Proc<TResult> proc = ClosureFactory.Apply<T, TResult>(this.DynamicsFunc, arg);
              // The Proc runs with the caller's process id, continuation parameters and point, so
              // its outcome reaches the original continuations.
              return proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>(processId, contParams, point));
            }
          }
        }

        /// <summary>
        /// Like GuardedSimulationRunner, but it evaluates a Dynamics at the full point instead of a
        /// Simulation at the point's Run.
        /// </summary>
        [global::System.Serializable]
        internal sealed class GuardedDynamicsRunner<T> : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T>, global::Simulation.Qualeto.Point>, __B__> {
          [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Dynamics<T> Dynamics;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal GuardedDynamicsRunner(global::Simulation.Qualeto.Dynamics<T> dynamics)
          {
            this.Dynamics = dynamics;
          }

          public override __B__ Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T>, global::Simulation.Qualeto.Point> args)
          {
            global::Simulation.Qualeto.ContParams<T> contParams = args.Item2;
            global::Simulation.Qualeto.Point point = args.Item3;
            if (contParams.Aux.Id.CancellationActivated) {
              contParams.Aux.Id.DeactivateCancellation();
              return FSharpFunc<__B__, global::Simulation.Qualeto.Point>.InvokeFast<__B__>(contParams.Aux.CCont, null, point);
            } else {
              T result, initial = default;
              result = initial;
              Exception caught = default, error;
              try {
                // Only the Dynamics evaluation is guarded. Exceptions thrown by Cont or ECont
                // after the try are not caught here.
                result = this.Dynamics.Invoke.Invoke(point);
              } catch (Exception ex) {
                // Unwraps a non-Exception throw so ECont receives the thrown value instead of the
                // wrapper.
                object unwrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;                        
                error = (Exception)unwrapped;             
                caught = error;
              }
              error = caught;
              // A null error means the evaluation returned normally, and result then holds its
              // value.
              if (error == null) {
                return FSharpFunc<T, global::Simulation.Qualeto.Point>.InvokeFast<__B__>(contParams.Cont, result, point);
              } else {
                return FSharpFunc<Exception, global::Simulation.Qualeto.Point>.InvokeFast<__B__>(contParams.Aux.ECont, error, point);
              }
            }
          }
        }

        /// <summary>
        /// Point function that ignores the point and returns the captured value; same shape as
        /// ConstantPointFunc2.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConstantValueFunc<T> : FSharpFunc<global::Simulation.Qualeto.Point, T> {
          public T Value;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal ConstantValueFunc(T value)
          {
            this.Value = value;
          }

          public override T Invoke(global::Simulation.Qualeto.Point point)
          {
            return this.Value;
          }
        }

        /// <summary>
        /// Like EventiveApplicator, but the function side comes from a Dynamics instead of a
        /// Simulation.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicsEventiveApply2<T, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Eventive<T>>, global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Eventive<TResult>> {
          public global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> DynamicsFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal DynamicsEventiveApply2(global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> dynamicsFunc)
          {
            this.DynamicsFunc = dynamicsFunc;
          }

          public override global::Simulation.Qualeto.Eventive<TResult> Invoke(FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Eventive<T>> source, global::Simulation.Qualeto.Blocks.Transact<_B_> transact)
          {
            // DynamicsPointInvoker reads the Dynamics at the point where the resulting Eventive
            // runs, while the source is invoked with the transact right away.
            return global::Simulation.Qualeto.EventiveModule.Ap<T, TResult>(new global::Simulation.Qualeto.Eventive<FSharpFunc<T, TResult>>(new ClosureFactory.DynamicsPointInvoker<T, TResult>(this.DynamicsFunc)), source.Invoke(transact));
          }
        }

        /// <summary>
        /// Point-to-function adapter that evaluates the function-valued Dynamics at the full point.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicsPointInvoker<T, TResult> : FSharpFunc<global::Simulation.Qualeto.Point, FSharpFunc<T, TResult>> {
          public global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> DynamicsFunc;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal DynamicsPointInvoker(global::Simulation.Qualeto.Dynamics<FSharpFunc<T, TResult>> dynamicsFunc)
          {
            this.DynamicsFunc = dynamicsFunc;
          }

          public override FSharpFunc<T, TResult> Invoke(global::Simulation.Qualeto.Point point)
          {
            // Each call reads the Dynamics again at the given point; no function is kept between
            // calls.
            return this.DynamicsFunc.Invoke.Invoke(point);
          }
        }

        [global::System.Serializable]
        internal sealed partial class DynamicsTupleApplicator<T0, a> : OptimizedClosures.FSharpFunc<FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Blocks.Transact<_B_>>, global::Simulation.Qualeto.Eventive<T0>>, Tuple<global::Simulation.Qualeto.Blocks.Transact<_B_>, global::Simulation.Qualeto.Blocks.Transact<_B_>>, global::Simulation.Qualeto.Eventive<a>> {
          /// <summary>
          /// Function-valued Dynamics, set by the constructor, for the variant keyed by a pair of
          /// transacts.
          /// </summary>
          public global::Simulation.Qualeto.Dynamics<FSharpFunc<T0, a>> Dynamics;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          internal DynamicsTupleApplicator(global::Simulation.Qualeto.Dynamics<FSharpFunc<T0, a>> dynamics)
          {
            this.Dynamics = dynamics;
          }

        }
    }
}
