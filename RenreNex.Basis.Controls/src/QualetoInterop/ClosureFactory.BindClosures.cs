/*
 * Defines small FSharpFunc closure classes that adapt constant values and Parameter, Simulation
 * and Dynamics computations to the function shapes the Qualeto simulation types expect.
 * Point-level closures answer a Point either with a stored value or by evaluating a wrapped
 * Parameter or Simulation on point.Run, and run-level closures do the same for a Run directly.
 * Eventive bind closures wrap such a point closure in an Eventive and pass it to
 * EventiveModule.Lift2 with a curried two-argument lifter and the Eventive produced from one
 * transact or a pair of transacts. Block and continuation-step closures receive a ProcId,
 * ContParams and Point and check the process's cancellation flag first. If the flag is not set,
 * they either run the Proc obtained from ClosureFactory.a or evaluate the computation themselves
 * and pass the value or the caught exception to the matching continuation. Each closure receives
 * its captured inputs through its constructor.
 */
namespace QualetoInterop;

using global::System;
using global::Microsoft.FSharp.Core;
using global::Microsoft.FSharp.Collections;

public static partial class ClosureFactory
{
    internal sealed partial class ConstantPointFunc3<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        /// <summary>
        /// Captures the value that Invoke hands back for every Point.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ConstantPointFunc3(T0 value)
        {
            this.Value = value;
        }

        /// <summary>
        /// The point argument is never read, so the result does not depend on time or run; a
        /// closure built with 5 returns 5 at every point.
        /// </summary>
        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            return this.Value;
        }
    }

    /// <summary>
    /// Builds an Eventive from a pair of transacts by combining a fixed first argument with the
    /// Eventive that the second source derives from that pair. With T0 = int, T1 = double and
    /// TResult = string, the lifter is int -&gt; double -&gt; string. The stored int fills the
    /// first curried slot, and the double comes from SecondSource.
    /// </summary>
    internal sealed class ConstantLift2Transact<T0, T1, TResult> : FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<TResult>>
    {
        /// <summary>
        /// Curried two-argument function; its first argument comes from ConstantArg and its second
        /// from the Eventive returned by SecondSource.
        /// </summary>
        public FSharpFunc<T0, FSharpFunc<T1, TResult>> Lifter;
        /// <summary>
        /// Maps the transact pair received by Invoke to the Eventive that supplies the lifter's
        /// second argument.
        /// </summary>
        public FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T1>> SecondSource;
        /// <summary>
        /// Wrapped into a constant Eventive on every Invoke, so each call sees this same value.
        /// </summary>
        public T0 ConstantArg;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ConstantLift2Transact(FSharpFunc<T0, FSharpFunc<T1, TResult>> lifter, FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T1>> secondSource, T0 constantArg)
        {
            this.Lifter = lifter;
            this.SecondSource = secondSource;
            this.ConstantArg = constantArg;
        }

        public override global::Simulation.Qualeto.Eventive<TResult> Invoke(Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> transacts)
        {
            // A fresh ConstantPointFuncCopy is created on each call and wrapped as the first
            // Eventive. SecondSource is invoked on the transact pair before Lift2 is called, so an
            // exception it throws leaves this method without reaching Lift2.
            return global::Simulation.Qualeto.EventiveModule.Lift2<T0, T1, TResult>(this.Lifter, new global::Simulation.Qualeto.Eventive<T0>(new ClosureFactory.ConstantPointFuncCopy<T0>(this.ConstantArg)), this.SecondSource.Invoke(transacts));
        }
    }

    /// <summary>
    /// Point function returning the stored Value regardless of the Point; ConstantLift2Transact
    /// uses it to lift its constant argument into an Eventive.
    /// </summary>
    internal sealed class ConstantPointFuncCopy<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        /// <summary>
        /// Returned unchanged by Invoke; for a reference type the same instance comes back on every
        /// call.
        /// </summary>
        public T0 Value;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ConstantPointFuncCopy(T0 value)
        {
            this.Value = value;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            return this.Value;
        }
    }

    /// <summary>
    /// Run-level counterpart of the constant point functions: Invoke ignores the Run and returns
    /// the captured Value.
    /// </summary>
    internal sealed class ConstantRunFunc2<T0> : FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        public T0 Value;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ConstantRunFunc2(T0 value)
        {
            this.Value = value;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            return this.Value;
        }
    }

    /// <summary>
    /// Adapts a Parameter to a plain function of Run by calling the function stored in
    /// Parameter.Invoke.
    /// </summary>
    internal sealed class DynamicsParameterClosure<T0> : FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DynamicsParameterClosure(global::Simulation.Qualeto.Parameter<T0> parameter)
        {
            this.Parameter = parameter;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            // Parameter.Invoke is itself an FSharpFunc from Run, so the run is forwarded as is;
            // exceptions thrown by the parameter are not caught here.
            return this.Parameter.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Point-level view of a Parameter: the point is reduced to point.Run before the parameter
    /// function is called.
    /// </summary>
    internal sealed class ParameterPointFunc2<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ParameterPointFunc2(global::Simulation.Qualeto.Parameter<T0> parameter)
        {
            this.Parameter = parameter;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            // Two points of the same Run give the parameter function the same input, and whatever
            // it returns for that run is returned unchanged.
            return this.Parameter.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Block-step closure over a Parameter that takes a transact, process id, continuation
    /// parameters and point as one 4-tuple. It returns Unit because the outcome is delivered
    /// through continuations rather than a return value.
    /// </summary>
    internal sealed class BlockParameterClosure<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, Unit>
    {
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BlockParameterClosure(global::Simulation.Qualeto.Parameter<T0> parameter)
        {
            this.Parameter = parameter;
        }

        public override Unit Invoke(Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args)
        {
            // Unpacks the tuple; processId, contParams and point are passed on unchanged to
            // whichever branch runs below.
            global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> transact = args.Item1;
            global::Simulation.Qualeto.ProcId processId = args.Item2;
            global::Simulation.Qualeto.ContParams<T0> contParams = args.Item3;
            global::Simulation.Qualeto.Point point = args.Item4;

            // Cancellation is checked before any work, so while the flag is set the parameter and
            // its Proc are never touched.
            bool flag = contParams.Aux.Id.CancellationActivated;
            Unit result;

            if (flag)
            {
                // DeactivateCancellation is called before CCont, so whatever it changes on the id
                // is already in place when the cancel continuation runs.
                contParams.Aux.Id.DeactivateCancellation();
                // InvokeFast applies the curried CCont to unit and the point in one call; in
                // compiled F#, unit is represented by null.
                result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
            }
            else
            {
                // The Proc comes from ClosureFactory.a with the captured Parameter and this
                // transact. It is then run with a new tuple of the same process id, continuation
                // parameters and point, and its Unit result is returned here.
                global::Simulation.Qualeto.Proc<T0> proc = ClosureFactory.a<T0>(this.Parameter, transact);
                result = proc.Invoke.Invoke(new Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(processId, contParams, point));
            }

            return result;
        }
    }

    /// <summary>
    /// Continuation step that evaluates a Parameter on the point's run. It resumes the process with
    /// the value, hands a caught exception to the error continuation, or runs the cancel
    /// continuation when cancelled.
    /// </summary>
    internal sealed class ParameterContStep<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, Unit>
    {
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ParameterContStep(global::Simulation.Qualeto.Parameter<T0> parameter)
        {
            this.Parameter = parameter;
        }

        public override Unit Invoke(Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args)
        {
            // Item1, the ProcId, is not read because the value goes straight to the continuations
            // in contParams.
            global::Simulation.Qualeto.ContParams<T0> contParams = args.Item2;
            global::Simulation.Qualeto.Point point = args.Item3;

            // Same cancellation check as the block closures: with the flag set, neither Parameter
            // nor Cont runs, only CCont.
            bool flag = contParams.Aux.Id.CancellationActivated;
            Unit result;

            if (flag)
            {
                // The id's cancellation is deactivated before CCont is entered, matching the order
                // used by the block closures.
                contParams.Aux.Id.DeactivateCancellation();
                result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
            }
            else
            {
                global::Simulation.Qualeto.Run run = point.Run;
                // Initialised to default(T0) only so the variable is definitely assigned after the
                // try; when the parameter throws, the catch returns, so this default is never
                // passed to Cont.
                T0 val = default(T0);

                try
                {
                    // Only the parameter evaluation sits inside the try, so an exception thrown
                    // later by Cont is not caught here and does not reach ECont.
                    val = this.Parameter.Invoke.Invoke(run);
                }
                catch (Exception ex)
                {
                    // A RuntimeWrappedException carries a thrown object that is not derived from
                    // Exception. In that case its WrappedException is taken, otherwise the caught
                    // exception itself, and the result is cast to Exception.
                    object unwrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)((object)ex)).WrappedException : ex;
                    Exception error = (Exception)unwrapped;

                    // The error goes to ECont with the same point and the method returns
                    // immediately, so Cont is skipped. For example, if the parameter throws
                    // InvalidOperationException, ECont receives that exception and Cont never
                    // runs.
                    result = FSharpFunc<Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.ECont, error, point);
                    return result;
                }

                // Success path: Cont receives the evaluated value and the point through one
                // InvokeFast call.
                result = FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Cont, val, point);
            }

            return result;
        }
    }

    /// <summary>
    /// Maps a single transact to an Eventive that combines the captured Parameter, read at each
    /// point's run, with the Eventive that FirstSource derives from the transact.
    /// </summary>
    internal sealed class EventiveParameterBindClosure<T0, T1, TResult> : FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<TResult>>
    {
        /// <summary>
        /// Curried lifter taking the parameter value first and the FirstSource value second.
        /// </summary>
        public FSharpFunc<T0, FSharpFunc<T1, TResult>> Lifter;
        public FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T1>> FirstSource;
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EventiveParameterBindClosure(FSharpFunc<T0, FSharpFunc<T1, TResult>> lifter, FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T1>> firstSource, global::Simulation.Qualeto.Parameter<T0> parameter)
        {
            this.Lifter = lifter;
            this.FirstSource = firstSource;
            this.Parameter = parameter;
        }

        public override global::Simulation.Qualeto.Eventive<TResult> Invoke(global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> transact)
        {
            // The parameter is wrapped as an Eventive through ParameterPointFuncB, so it is
            // evaluated only when that point function is invoked, not during this call.
            // FirstSource, by contrast, is invoked on the transact right away.
            return global::Simulation.Qualeto.EventiveModule.Lift2<T0, T1, TResult>(this.Lifter, new global::Simulation.Qualeto.Eventive<T0>(new ClosureFactory.ParameterPointFuncB<T0>(this.Parameter)), this.FirstSource.Invoke(transact));
        }
    }

    /// <summary>
    /// Point function that evaluates the Parameter on point.Run; it supplies the first Eventive for
    /// EventiveParameterBindClosure.
    /// </summary>
    internal sealed class ParameterPointFuncB<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ParameterPointFuncB(global::Simulation.Qualeto.Parameter<T0> parameter)
        {
            this.Parameter = parameter;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            return this.Parameter.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Pair-of-transacts variant of EventiveParameterBindClosure: the Parameter supplies the
    /// lifter's first argument, and SecondSource, applied to the whole pair, supplies the second.
    /// </summary>
    internal sealed class EventivePairParameterClosure<T0, T1, TResult> : FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<TResult>>
    {
        public FSharpFunc<T0, FSharpFunc<T1, TResult>> Lifter;
        public FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T1>> SecondSource;
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EventivePairParameterClosure(FSharpFunc<T0, FSharpFunc<T1, TResult>> lifter, FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T1>> secondSource, global::Simulation.Qualeto.Parameter<T0> parameter)
        {
            this.Lifter = lifter;
            this.SecondSource = secondSource;
            this.Parameter = parameter;
        }

        public override global::Simulation.Qualeto.Eventive<TResult> Invoke(Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> transacts)
        {
            // ParameterPointFuncC defers parameter evaluation to each point's run, while
            // SecondSource receives both transacts as one tuple during this call.
            return global::Simulation.Qualeto.EventiveModule.Lift2<T0, T1, TResult>(this.Lifter, new global::Simulation.Qualeto.Eventive<T0>(new ClosureFactory.ParameterPointFuncC<T0>(this.Parameter)), this.SecondSource.Invoke(transacts));
        }
    }

    /// <summary>
    /// Evaluates the Parameter on point.Run for EventivePairParameterClosure.
    /// </summary>
    internal sealed class ParameterPointFuncC<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ParameterPointFuncC(global::Simulation.Qualeto.Parameter<T0> parameter)
        {
            this.Parameter = parameter;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            return this.Parameter.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Run function that ignores its Run and returns the captured Value on every call.
    /// </summary>
    internal sealed class ConstantRunFuncB<T0> : FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        public T0 Value;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ConstantRunFuncB(T0 value)
        {
            this.Value = value;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            return this.Value;
        }
    }

    /// <summary>
    /// Forwards the Run to the Parameter's function and returns its result unchanged.
    /// </summary>
    internal sealed class ParameterRunFuncB<T0> : FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ParameterRunFuncB(global::Simulation.Qualeto.Parameter<T0> parameter)
        {
            this.Parameter = parameter;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            return this.Parameter.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Adapts a Simulation to a point function by evaluating it on point.Run.
    /// </summary>
    internal sealed class PointSimulationClosure<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Simulation<T0> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PointSimulationClosure(global::Simulation.Qualeto.Simulation<T0> simulation)
        {
            this.Simulation = simulation;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            // As with the parameter variants, only the run of the point reaches the simulation;
            // the rest of the point is not read.
            return this.Simulation.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Block-step closure over a Simulation, laid out like BlockParameterClosure. Cancellation is
    /// checked first; otherwise the Proc from ClosureFactory.a for this simulation and transact
    /// runs with the given process id, continuation parameters and point.
    /// </summary>
    internal sealed class BlockSimulationClosure<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, Unit>
    {
        public global::Simulation.Qualeto.Simulation<T0> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BlockSimulationClosure(global::Simulation.Qualeto.Simulation<T0> simulation)
        {
            this.Simulation = simulation;
        }

        public override Unit Invoke(Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args)
        {
            global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> transact = args.Item1;
            global::Simulation.Qualeto.ProcId processId = args.Item2;
            global::Simulation.Qualeto.ContParams<T0> contParams = args.Item3;
            global::Simulation.Qualeto.Point point = args.Item4;

            bool flag = contParams.Aux.Id.CancellationActivated;
            Unit result;

            if (flag)
            {
                contParams.Aux.Id.DeactivateCancellation();
                // With cancellation active the simulation is never evaluated: the flag is
                // deactivated, and CCont receives unit and the point.
                result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
            }
            else
            {
                global::Simulation.Qualeto.Proc<T0> proc = ClosureFactory.a<T0>(this.Simulation, transact);
                result = proc.Invoke.Invoke(new Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(processId, contParams, point));
            }

            return result;
        }
    }

    /// <summary>
    /// Continuation step that evaluates a Simulation on the point's run. It passes the value to
    /// Cont, a thrown exception to ECont, or, when cancelled, control to CCont.
    /// </summary>
    internal sealed class SimulationContStep<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, Unit>
    {
        public global::Simulation.Qualeto.Simulation<T0> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SimulationContStep(global::Simulation.Qualeto.Simulation<T0> simulation)
        {
            this.Simulation = simulation;
        }

        public override Unit Invoke(Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args)
        {
            global::Simulation.Qualeto.ContParams<T0> contParams = args.Item2;
            global::Simulation.Qualeto.Point point = args.Item3;

            bool flag = contParams.Aux.Id.CancellationActivated;
            Unit result;

            if (flag)
            {
                contParams.Aux.Id.DeactivateCancellation();
                result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
            }
            else
            {
                global::Simulation.Qualeto.Run run = point.Run;
                T0 val = default(T0);

                try
                {
                    // Only the simulation call is guarded; a failure inside Cont propagates to the
                    // caller instead of reaching ECont.
                    val = this.Simulation.Invoke.Invoke(run);
                }
                catch (Exception ex)
                {
                    // Unwraps RuntimeWrappedException the same way as ParameterContStep before
                    // handing the error on.
                    object unwrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)((object)ex)).WrappedException : ex;
                    Exception error = (Exception)unwrapped;

                    // Returning from inside the catch skips Cont, so for a step that was not
                    // cancelled, exactly one of ECont or Cont is called.
                    result = FSharpFunc<Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.ECont, error, point);
                    return result;
                }

                result = FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Cont, val, point);
            }

            return result;
        }
    }

    /// <summary>
    /// Single-transact bind that uses the curried lifter to pair a Simulation, read at each point's
    /// run, with the Eventive that FirstSource derives from the transact.
    /// </summary>
    internal sealed class EventiveSimulationBindClosure<T0, T1, TResult> : FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<TResult>>
    {
        public FSharpFunc<T0, FSharpFunc<T1, TResult>> Lifter;
        public FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T1>> FirstSource;
        public global::Simulation.Qualeto.Simulation<T0> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EventiveSimulationBindClosure(FSharpFunc<T0, FSharpFunc<T1, TResult>> lifter, FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T1>> firstSource, global::Simulation.Qualeto.Simulation<T0> simulation)
        {
            this.Lifter = lifter;
            this.FirstSource = firstSource;
            this.Simulation = simulation;
        }

        public override global::Simulation.Qualeto.Eventive<TResult> Invoke(global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> transact)
        {
            // SimulationPointFuncB defers the simulation until its point function is invoked,
            // while FirstSource runs now, during this Invoke.
            return global::Simulation.Qualeto.EventiveModule.Lift2<T0, T1, TResult>(this.Lifter, new global::Simulation.Qualeto.Eventive<T0>(new ClosureFactory.SimulationPointFuncB<T0>(this.Simulation)), this.FirstSource.Invoke(transact));
        }
    }

    /// <summary>
    /// Point function evaluating the Simulation on point.Run for EventiveSimulationBindClosure.
    /// </summary>
    internal sealed class SimulationPointFuncB<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Simulation<T0> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SimulationPointFuncB(global::Simulation.Qualeto.Simulation<T0> simulation)
        {
            this.Simulation = simulation;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            return this.Simulation.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Pair-of-transacts form of EventiveSimulationBindClosure; here FirstSource maps the transact
    /// tuple and supplies the lifter's second argument.
    /// </summary>
    internal sealed class EventivePairSimulationClosure<T0, T1, TResult> : FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<TResult>>
    {
        public FSharpFunc<T0, FSharpFunc<T1, TResult>> Lifter;
        public FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T1>> FirstSource;
        public global::Simulation.Qualeto.Simulation<T0> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EventivePairSimulationClosure(FSharpFunc<T0, FSharpFunc<T1, TResult>> lifter, FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T1>> firstSource, global::Simulation.Qualeto.Simulation<T0> simulation)
        {
            this.Lifter = lifter;
            this.FirstSource = firstSource;
            this.Simulation = simulation;
        }

        public override global::Simulation.Qualeto.Eventive<TResult> Invoke(Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> transacts)
        {
            // The simulation-backed Eventive is the first Lift2 source and the Eventive from the
            // transact pair is the second, matching the lifter's T0-then-T1 argument order.
            return global::Simulation.Qualeto.EventiveModule.Lift2<T0, T1, TResult>(this.Lifter, new global::Simulation.Qualeto.Eventive<T0>(new ClosureFactory.SimulationPointFuncC<T0>(this.Simulation)), this.FirstSource.Invoke(transacts));
        }
    }

    /// <summary>
    /// Evaluates the Simulation on point.Run for EventivePairSimulationClosure.
    /// </summary>
    internal sealed class SimulationPointFuncC<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Simulation<T0> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SimulationPointFuncC(global::Simulation.Qualeto.Simulation<T0> simulation)
        {
            this.Simulation = simulation;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            return this.Simulation.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Point function that ignores its Point and returns the captured Value.
    /// </summary>
    internal sealed class ConstantPointFuncB<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public T0 Value;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ConstantPointFuncB(T0 value)
        {
            this.Value = value;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            return this.Value;
        }
    }

    /// <summary>
    /// Point function evaluating the captured Parameter on point.Run.
    /// </summary>
    internal sealed class ParameterPointFuncD<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ParameterPointFuncD(global::Simulation.Qualeto.Parameter<T0> parameter)
        {
            this.Parameter = parameter;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            return this.Parameter.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Point function evaluating the captured Simulation on point.Run.
    /// </summary>
    internal sealed class PointSimulationDynamicsClosure<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Simulation<T0> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PointSimulationDynamicsClosure(global::Simulation.Qualeto.Simulation<T0> simulation)
        {
            this.Simulation = simulation;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            return this.Simulation.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Block-step closure over a Dynamics, with the same cancellation check and Proc dispatch as
    /// the Parameter and Simulation block closures.
    /// </summary>
    internal sealed class BlockDynamicsClosure<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, Unit>
    {
        public global::Simulation.Qualeto.Dynamics<T0> Dynamics;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BlockDynamicsClosure(global::Simulation.Qualeto.Dynamics<T0> dynamics)
        {
            this.Dynamics = dynamics;
        }

        public override Unit Invoke(Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args)
        {
            global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> transact = args.Item1;
            global::Simulation.Qualeto.ProcId processId = args.Item2;
            global::Simulation.Qualeto.ContParams<T0> contParams = args.Item3;
            global::Simulation.Qualeto.Point point = args.Item4;

            bool flag = contParams.Aux.Id.CancellationActivated;
            Unit result;

            if (flag)
            {
                contParams.Aux.Id.DeactivateCancellation();
                result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
            }
            else
            {
                // Here ClosureFactory.a receives the Dynamics and the transact; the Proc it
                // returns runs with the unchanged process id, continuation parameters and point.
                global::Simulation.Qualeto.Proc<T0> proc = ClosureFactory.a<T0>(this.Dynamics, transact);
                result = proc.Invoke.Invoke(new Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(processId, contParams, point));
            }

            return result;
        }
    }

    internal sealed partial class DynamicsContStep<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, Unit>
    {
        /// <summary>
        /// Dynamics computation captured by the constructor for this continuation step.
        /// </summary>
        public global::Simulation.Qualeto.Dynamics<T0> Computation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DynamicsContStep(global::Simulation.Qualeto.Dynamics<T0> computation)
        {
            this.Computation = computation;
        }
    }
}
