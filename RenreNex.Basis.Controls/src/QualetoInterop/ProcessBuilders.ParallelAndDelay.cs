/*
 * Builds the process steps of a simulation in continuation-passing style: each step takes a
 * process id, continuation parameters and a time point, and hands control on to a continuation or
 * to the next process. The main chain starts in ProcessStarter. The handler yields an eventive
 * time, and EventiveRunner2 evaluates it at the current point. ModelProcessStep receives that
 * time, ModelRunner runs the model in the point's run to get a process reference, and
 * TimedProcessStep runs the transact through a timeout block built from the owner's inner block
 * and that reference's exit block. Every step passes the same ContParams.Aux on, so the cancel and
 * error continuations are shared along the chain. Steps that take a full argument tuple first
 * consume a pending cancellation, and failures while building a step go to ECont.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class ProcessBuilders
    {
        internal sealed partial class TransactContinuation2<T0> : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
        {
            /// <summary>
            /// Captures the transact to hand on and the outer continuation parameters, together
            /// with the process id they belong to.
            /// </summary>
            [DebuggerNonUserCode]
            internal TransactContinuation2(Transact<T0> payload, ProcId processId, ContParams<Transact<T0>> parameters)
            {
                this.Payload = payload;
                this.ProcessId = processId;
                this.Parameters = parameters;
            }

            /// <summary>
            /// The result of the wrapped unit process is replaced by the payload, with which the outer
            /// process goes on.
            /// </summary>
            public override Unit Invoke(Unit unit, Point point)
            {
                // The unit argument is ignored. The outer Cont receives the stored payload at the
                // point where the inner process finished, so a Proc<Unit> can stand where a
                // transact-returning process is expected.
                return FSharpFunc<Transact<T0>, Point>.InvokeFast<Unit>(this.Parameters.Cont, this.Payload, point);
            }
        }

        /// <summary>
        /// Runs a unit process on behalf of a transact. The inner process shares the outer Aux, and
        /// so its cancel and error paths, and on success the outer continuation gets Transaction
        /// instead of the unit result.
        /// </summary>
        [Serializable]
        internal sealed class TransactProcessRunner<T0> : FSharpFunc<Tuple<ProcId, ContParams<Transact<T0>>, Point>, Unit>
        {
            [DebuggerNonUserCode]
            internal TransactProcessRunner(Transact<T0> transaction, Proc<Unit> process)
            {
                this.Transaction = transaction;
                this.Process = process;
            }

            public Transact<T0> Transaction;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Proc<Unit> Process;

            public override Unit Invoke(Tuple<ProcId, ContParams<Transact<T0>>, Point> args)
            {
                ProcId processId = args.Item1;
                ContParams<Transact<T0>> parameters = args.Item2;
                Point point = args.Item3;
                // A cancellation requested before this step starts is consumed here, so later
                // steps don't see it again, and the process goes to the cancel continuation. Unit
                // is passed as null, the F# representation of ().
                if (parameters.Aux.Id.CancellationActivated)
                {
                    parameters.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
                }
                else
                {
                    // Only the success continuation is swapped for TransactContinuation2 while Aux
                    // is reused, so only the result type seen by the inner process changes.
                    FSharpFunc<Unit, FSharpFunc<Point, Unit>> continuation =
                        new ProcessBuilders.TransactContinuation2<T0>(this.Transaction, processId, parameters);
                    ContParams<Unit> unitParameters = new ContParams<Unit>(continuation, parameters.Aux);
                    return this.Process.Invoke.Invoke(
                        new Tuple<ProcId, ContParams<Unit>, Point>(processId, unitParameters, point));
                }
            }
        }

        /// <summary>
        /// Receives the transact as part of its argument instead of capturing it, so one instance
        /// can serve many transacts. After the cancellation check it delegates to the proc that
        /// TimedTransactProc builds.
        /// </summary>
        [Serializable]
        internal sealed class ParallelProcessStarter : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            [DebuggerNonUserCode]
            internal ParallelProcessStarter(BlockNode owner, Simulation<ProcessRef> simulationSpec, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>> step)
            {
                this.Owner = owner;
                this.SimulationSpec = simulationSpec;
                this.Step = step;
            }

            public BlockNode Owner;

            public Simulation<ProcessRef> SimulationSpec;

            /// <summary>
            /// Maps a transact to an eventive double; it is passed unchanged to TimedTransactProc
            /// on each call.
            /// </summary>
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>> Step;

            public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
            {
                Transact<FSharpMap<string, object>> transact = args.Item1;
                ProcId processId = args.Item2;
                ContParams<Transact<FSharpMap<string, object>>> parameters = args.Item3;
                Point point = args.Item4;
                // Same cancellation rule as the other tuple steps: deactivate, then continue
                // through CCont.
                if (parameters.Aux.Id.CancellationActivated)
                {
                    parameters.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
                }
                else
                {
                    // The proc is built per call from the incoming transact and run with the
                    // caller's id and parameters unchanged, so its result flows straight to the
                    // outer continuation.
                    Proc<Transact<FSharpMap<string, object>>> proc =
                        ProcessBuilders.TimedTransactProc(this.Owner, this.SimulationSpec, this.Step, transact);
                    return proc.Invoke.Invoke(
                        new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(processId, parameters, point));
                }
            }
        }

        /// <summary>
        /// Head of the chain for one captured transact: evaluates Handler to get a time, then hands
        /// over to TransactProcessStarter, which continues through ModelProcessStep,
        /// DelayedProcessStarter and TimedProcessStep.
        /// </summary>
        [Serializable]
        internal sealed class ProcessStarter : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            [DebuggerNonUserCode]
            internal ProcessStarter(BlockNode owner, Simulation<ProcessRef> model, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>> handler, Transact<FSharpMap<string, object>> transaction)
            {
                this.Owner = owner;
                this.Model = model;
                this.Handler = handler;
                this.Transaction = transaction;
            }

            public BlockNode Owner;

            public Simulation<ProcessRef> Model;

            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>> Handler;

            public Transact<FSharpMap<string, object>> Transaction;

            public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
            {
                ProcId processId = args.Item1;
                ContParams<Transact<FSharpMap<string, object>>> parameters = args.Item2;
                Point point = args.Item3;
                if (parameters.Aux.Id.CancellationActivated)
                {
                    parameters.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
                }
                else
                {
                    // proc stays at its default until the try succeeds; it is read only when error
                    // is still null.
                    Proc<Transact<FSharpMap<string, object>>> proc = default(Proc<Transact<FSharpMap<string, object>>>);
                    Exception error = null;
                    try
                    {
                        // Handler is called when this step runs, not when the starter is built, so
                        // a throwing handler is reported through this run's ECont. The returned
                        // eventive is not yet evaluated; EventiveRunner2 evaluates it at the point
                        // it is given.
                        Eventive<double> timeEventive = this.Handler.Invoke(this.Transaction);
                        Proc<double> timeProc =
                            new Proc<double>(new ProcessBuilders.EventiveRunner2(timeEventive));
                        proc = new Proc<Transact<FSharpMap<string, object>>>(
                            new ProcessBuilders.TransactProcessStarter(this.Owner, this.Model, this.Transaction, timeProc));
                    }
                    catch (Exception ex)
                    {
                        // An exception that arrives as RuntimeWrappedException is unwrapped, so
                        // ECont receives the wrapped object cast to Exception instead of the
                        // wrapper.
                        object unwrapped = ex is RuntimeWrappedException
                            ? ((RuntimeWrappedException)ex).WrappedException
                            : ex;
                        error = (Exception)unwrapped;
                    }
                    // Only building the chain is inside the try. Starting it happens outside, so
                    // this catch does not see what the started proc raises.
                    if (object.ReferenceEquals(error, null))
                    {
                        return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(processId, parameters, point));
                    }
                    else
                    {
                        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(
                            parameters.Aux.ECont, error, point);
                    }
                }
            }
        }

        /// <summary>
        /// Turns an eventive double into a process step: evaluates Computation at the current point
        /// and passes the value to Cont, or the caught exception to ECont. The process id is not
        /// used.
        /// </summary>
        [Serializable]
        internal sealed class EventiveRunner2 : FSharpFunc<Tuple<ProcId, ContParams<double>, Point>, Unit>
        {
            [DebuggerNonUserCode]
            internal EventiveRunner2(Eventive<double> computation)
            {
                this.Computation = computation;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Eventive<double> Computation;

            public override Unit Invoke(Tuple<ProcId, ContParams<double>, Point> args)
            {
                ContParams<double> parameters = args.Item2;
                Point point = args.Item3;
                // Same cancellation rule as the other tuple steps.
                if (parameters.Aux.Id.CancellationActivated)
                {
                    parameters.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
                }
                else
                {
                    // A placeholder that reaches Cont only when evaluation returned without
                    // throwing, and by then it has been overwritten.
                    double result = 0.0;
                    Exception error = null;
                    try
                    {
                        // Evaluated at the point given to this step, so the value reflects the
                        // moment the process reaches here, not the moment the runner was created.
                        result = this.Computation.Invoke.Invoke(point);
                    }
                    catch (Exception ex)
                    {
                        object unwrapped = ex is RuntimeWrappedException
                            ? ((RuntimeWrappedException)ex).WrappedException
                            : ex;
                        error = (Exception)unwrapped;
                    }
                    if (object.ReferenceEquals(error, null))
                    {
                        return FSharpFunc<double, Point>.InvokeFast<Unit>(parameters.Cont, result, point);
                    }
                    else
                    {
                        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(
                            parameters.Aux.ECont, error, point);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the Simulation model in the run that owns the current point and passes the
        /// ProcessRef it produces to Cont. The process id is not used.
        /// </summary>
        [Serializable]
        internal sealed class ModelRunner : FSharpFunc<Tuple<ProcId, ContParams<ProcessRef>, Point>, Unit>
        {
            [DebuggerNonUserCode]
            internal ModelRunner(Simulation<ProcessRef> model)
            {
                this.Model = model;
            }

            public Simulation<ProcessRef> Model;

            public override Unit Invoke(Tuple<ProcId, ContParams<ProcessRef>, Point> args)
            {
                ContParams<ProcessRef> parameters = args.Item2;
                Point point = args.Item3;
                if (parameters.Aux.Id.CancellationActivated)
                {
                    parameters.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
                }
                else
                {
                    // The model is a function of the run, so it is handed point.Run; the point
                    // itself only goes on to the continuation.
                    Run run = point.Run;
                    ProcessRef result = null;
                    Exception error = null;
                    try
                    {
                        // Any exception from the model is caught below and sent to ECont instead
                        // of escaping to the caller of this step.
                        result = this.Model.Invoke.Invoke(run);
                    }
                    catch (Exception ex)
                    {
                        object unwrapped = ex is RuntimeWrappedException
                            ? ((RuntimeWrappedException)ex).WrappedException
                            : ex;
                        error = (Exception)unwrapped;
                    }
                    if (object.ReferenceEquals(error, null))
                    {
                        return FSharpFunc<ProcessRef, Point>.InvokeFast<Unit>(parameters.Cont, result, point);
                    }
                    else
                    {
                        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(
                            parameters.Aux.ECont, error, point);
                    }
                }
            }
        }

        /// <summary>
        /// Continuation that receives the ProcessRef from ModelRunner and finishes the chain. It
        /// runs the captured transact through a TimeoutTransactProcess made from Time, the owner's
        /// inner block and the target's exit block, under the id and parameters captured by
        /// DelayedProcessStarter.
        /// </summary>
        [Serializable]
        internal sealed class TimedProcessStep : OptimizedClosures.FSharpFunc<ProcessRef, Point, Unit>
        {
            [DebuggerNonUserCode]
            internal TimedProcessStep(BlockNode owner, Transact<FSharpMap<string, object>> transaction, double time, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> parameters)
            {
                this.Owner = owner;
                this.Transaction = transaction;
                this.Time = time;
                this.ProcessId = processId;
                this.Parameters = parameters;
            }

            public BlockNode Owner;

            public Transact<FSharpMap<string, object>> Transaction;

            /// <summary>
            /// The value produced by the handler's eventive, carried unchanged through
            /// ModelProcessStep and DelayedProcessStarter.
            /// </summary>
            public double Time;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ProcId ProcessId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ContParams<Transact<FSharpMap<string, object>>> Parameters;

            public override Unit Invoke(ProcessRef target, Point point)
            {
                Proc<Transact<FSharpMap<string, object>>> proc = default(Proc<Transact<FSharpMap<string, object>>>);
                Exception error = null;
                try
                {
                    // Both blocks are read out through ArrayOps.GetScalar inside the try, so a
                    // failure to read either one is reported through ECont, not thrown.
                    Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> deferredExit =
                        target.ExitBlock;
                    Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> innerBlock =
                        ArrayOps.GetScalar(this.Owner.InnerBlock);
                    Block<Transact<FSharpMap<string, object>>, Unit> exitBlock =
                        ArrayOps.GetScalar(deferredExit);
                    // BlockModule.Run returns a process for the transact, which is started below
                    // with the captured ProcessId and Parameters, so its result reaches the outer
                    // continuation of the whole chain.
                    proc = Simulation.Qualeto.Blocks.BlockModule.Run(
                        this.Transaction,
                        new Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(
                            new ProcessBuilders.TimeoutTransactProcess(this.Time, innerBlock, exitBlock)
                        )
                    );
                }
                catch (Exception ex)
                {
                    object unwrapped = ex is RuntimeWrappedException
                        ? ((RuntimeWrappedException)ex).WrappedException
                        : ex;
                    error = (Exception)unwrapped;
                }
                // Unlike the tuple steps, this continuation does no cancellation check of its own
                // before starting the built process.
                if (object.ReferenceEquals(error, null))
                {
                    return proc.Invoke.Invoke(
                        new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(
                            this.ProcessId, this.Parameters, point));
                }
                else
                {
                    return FSharpFunc<Exception, Point>.InvokeFast<Unit>(
                        this.Parameters.Aux.ECont, error, point);
                }
            }
        }

        /// <summary>
        /// Runs Process, the model runner, and continues with the resulting ProcessRef through
        /// TimedProcessStep. Delay becomes that step's Time.
        /// </summary>
        [Serializable]
        internal sealed class DelayedProcessStarter : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            [DebuggerNonUserCode]
            internal DelayedProcessStarter(BlockNode owner, Transact<FSharpMap<string, object>> transaction, double delay, Proc<ProcessRef> process)
            {
                this.Owner = owner;
                this.Transaction = transaction;
                this.Delay = delay;
                this.Process = process;
            }

            public BlockNode Owner;

            public Transact<FSharpMap<string, object>> Transaction;

            public double Delay;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Proc<ProcessRef> Process;

            public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
            {
                ProcId processId = args.Item1;
                ContParams<Transact<FSharpMap<string, object>>> parameters = args.Item2;
                Point point = args.Item3;
                // Same cancellation rule as the other tuple steps.
                if (parameters.Aux.Id.CancellationActivated)
                {
                    parameters.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
                }
                else
                {
                    // The incoming processId and parameters are captured so the final block run
                    // answers the original caller, while the model proc gets new
                    // ContParams<ProcessRef> that share Aux.
                    FSharpFunc<ProcessRef, FSharpFunc<Point, Unit>> continuation =
                        new ProcessBuilders.TimedProcessStep(this.Owner, this.Transaction, this.Delay, processId, parameters);
                    ContParams<ProcessRef> targetParameters = new ContParams<ProcessRef>(continuation, parameters.Aux);
                    return this.Process.Invoke.Invoke(
                        new Tuple<ProcId, ContParams<ProcessRef>, Point>(processId, targetParameters, point));
                }
            }
        }

        /// <summary>
        /// Continuation for the double from EventiveRunner2. It builds the ModelRunner proc and the
        /// DelayedProcessStarter around it with that time, then starts them with the captured id
        /// and parameters.
        /// </summary>
        [Serializable]
        internal sealed class ModelProcessStep : OptimizedClosures.FSharpFunc<double, Point, Unit>
        {
            [DebuggerNonUserCode]
            internal ModelProcessStep(BlockNode owner, Simulation<ProcessRef> model, Transact<FSharpMap<string, object>> transaction, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> parameters)
            {
                this.Owner = owner;
                this.Model = model;
                this.Transaction = transaction;
                this.ProcessId = processId;
                this.Parameters = parameters;
            }

            public BlockNode Owner;

            public Simulation<ProcessRef> Model;

            public Transact<FSharpMap<string, object>> Transaction;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ProcId ProcessId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ContParams<Transact<FSharpMap<string, object>>> Parameters;

            public override Unit Invoke(double time, Point point)
            {
                Proc<Transact<FSharpMap<string, object>>> proc = default(Proc<Transact<FSharpMap<string, object>>>);
                Exception error = null;
                try
                {
                    // Both wrappers are created for each time value received, so each run of the
                    // chain gets its own model and delay steps.
                    Proc<ProcessRef> modelProc =
                        new Proc<ProcessRef>(new ProcessBuilders.ModelRunner(this.Model));
                    proc = new Proc<Transact<FSharpMap<string, object>>>(
                        new ProcessBuilders.DelayedProcessStarter(this.Owner, this.Transaction, time, modelProc));
                }
                catch (Exception ex)
                {
                    // RuntimeWrappedException is unwrapped here as in the other steps, so ECont
                    // always receives the inner object.
                    object unwrapped = ex is RuntimeWrappedException
                        ? ((RuntimeWrappedException)ex).WrappedException
                        : ex;
                    error = (Exception)unwrapped;
                }
                if (object.ReferenceEquals(error, null))
                {
                    return proc.Invoke.Invoke(
                        new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(this.ProcessId, this.Parameters, point));
                }
                else
                {
                    return FSharpFunc<Exception, Point>.InvokeFast<Unit>(
                        this.Parameters.Aux.ECont, error, point);
                }
            }
        }

        /// <summary>
        /// Runs the time process and routes its double into ModelProcessStep. Model and Transaction
        /// are only carried forward to later steps.
        /// </summary>
        [Serializable]
        internal sealed class TransactProcessStarter : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            [DebuggerNonUserCode]
            internal TransactProcessStarter(BlockNode owner, Simulation<ProcessRef> model, Transact<FSharpMap<string, object>> transaction, Proc<double> process)
            {
                this.Owner = owner;
                this.Model = model;
                this.Transaction = transaction;
                this.Process = process;
            }

            public BlockNode Owner;

            public Simulation<ProcessRef> Model;

            public Transact<FSharpMap<string, object>> Transaction;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Proc<double> Process;

            public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
            {
                ProcId processId = args.Item1;
                ContParams<Transact<FSharpMap<string, object>>> parameters = args.Item2;
                Point point = args.Item3;
                // Same cancellation rule as the other tuple steps.
                if (parameters.Aux.Id.CancellationActivated)
                {
                    parameters.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
                }
                else
                {
                    // The continuation captures the id and parameters now. That way, after the
                    // time and model steps each complete with their own result types, the last
                    // step can still resume the original caller.
                    FSharpFunc<double, FSharpFunc<Point, Unit>> continuation =
                        new ProcessBuilders.ModelProcessStep(this.Owner, this.Model, this.Transaction, processId, parameters);
                    ContParams<double> timeParameters = new ContParams<double>(continuation, parameters.Aux);
                    return this.Process.Invoke.Invoke(
                        new Tuple<ProcId, ContParams<double>, Point>(processId, timeParameters, point));
                }
            }
        }

        [Serializable]
        internal sealed partial class TransactHolder : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            /// <summary>
            /// Transact captured for this step, hidden from the debugger view like the other
            /// captured values.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Transact<FSharpMap<string, object>> Transaction;
        }
    }
}
