using System;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class ClosureFactory
    {
        internal sealed partial class ProcessSimulationHolder : FSharpFunc<Tuple<ProcId, ContParams<Cell<bool>>, Point>, Unit>
        {
            /// <summary>
            /// Runs a Cell&lt;bool&gt; step as a process. Unless cancellation is pending, it
            /// evaluates Simulation.Invoke against the point's Run and sends the cell to Cont on
            /// success or the exception to ECont on failure.
            /// </summary>
            public override Unit Invoke(Tuple<ProcId, ContParams<Cell<bool>>, Point> args)
            {
                ContParams<Cell<bool>> contParams = args.Item2;
                Point point = args.Item3;
                // The check happens before any work, so a cancelled process does not evaluate the
                // simulation at all.
                if (contParams.Aux.Id.CancellationActivated)
                {
                    // The flag is cleared before resuming, so later steps that share this same Aux
                    // id do not treat the cancellation as still pending.
                    contParams.Aux.Id.DeactivateCancellation();
                    // Passing null supplies F#'s unit value to the cancel continuation.
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                else
                {
                    Run run = point.Run;
                    Cell<bool> result = null;
                    Exception error = null;
                    // Only the simulation call is inside the try. Exceptions raised later by Cont
                    // or ECont propagate to the caller and are not routed back into ECont.
                    try
                    {
                        result = Simulation.Invoke.Invoke(run);
                    }
                    catch (Exception ex)
                    {
                        // A thrown object that is not an Exception arrives wrapped in
                        // RuntimeWrappedException. The wrapper is removed so that ECont sees the
                        // thrown object itself.
                        object wrapped = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
                        error = (Exception)wrapped;
                    }
                    Exception caught = error;
                    if (caught == null)
                    {
                        return FSharpFunc<Cell<bool>, Point>.InvokeFast<Unit>(contParams.Cont, result, point);
                    }
                    else
                    {
                        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(contParams.Aux.ECont, caught, point);
                    }
                }
            }
        }

        /// <summary>
        /// Continuation for the Cell&lt;bool&gt; produced by ProcWithContParams's inner process. It
        /// converts the cell into a block, runs that block on Transaction, and continues the
        /// resulting Proc&lt;bool&gt; with the process id and continuation parameters captured
        /// here.
        /// </summary>
        [System.Serializable]
        internal sealed class TransactBlockRunner : OptimizedClosures.FSharpFunc<Cell<bool>, Point, Unit>
        {
            /// <summary>
            /// Transact that the block is run against. It is supplied by ProcWithContParams.
            /// </summary>
            public Transact<FSharpMap<string, object>> Transaction;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public ProcId ProcessId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public ContParams<bool> ContinuationParams;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TransactBlockRunner(Transact<FSharpMap<string, object>> transaction, ProcId processId, ContParams<bool> contParams)
            {
                Transaction = transaction;
                ProcessId = processId;
                ContinuationParams = contParams;
            }

            /// <summary>
            /// The outcome argument is the cell delivered by the inner process. The point argument
            /// is the moment at which that process resumed, and the block process is started at
            /// that same point.
            /// </summary>
            public override Unit Invoke(Cell<bool> outcome, Point point)
            {
                Proc<bool> process;
                Proc<bool> blockProcess = default(Proc<bool>);
                // process remains null unless every step in the try succeeds. The null value is
                // never invoked, because the error branch is taken whenever caught is non-null.
                process = blockProcess;
                Exception error = default(Exception);
                try
                {
                    // ToBlock yields a boxed block and GetScalar unboxes it. A failure in either
                    // call, or in BlockModule.Run, ends up in ECont instead of propagating.
                    Boxed<Block<Transact<FSharpMap<string, object>>, bool>> deferred = ToBlock<bool>(outcome);
                    Block<Transact<FSharpMap<string, object>>, bool> block = ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, bool>>(deferred);
                    blockProcess = BlockModule.Run<Transact<FSharpMap<string, object>>, bool>(Transaction, block);
                    // Wrapping in BoolProcRunner makes the block's bool pass through
                    // BoolProcStarter and BoolContinuation before reaching
                    // ContinuationParams.Cont, so a cancellation check runs again at each of those
                    // steps.
                    process = new Proc<bool>(new BoolProcRunner(blockProcess));
                }
                catch (Exception ex)
                {
                    object wrapped = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
                    error = (Exception)wrapped;
                }
                Exception caught = error;
                if (caught == null)
                {
                    blockProcess = process;
                    // The process is started outside the try. Exceptions raised while it runs are
                    // therefore not caught here.
                    return blockProcess.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(ProcessId, ContinuationParams, point));
                }
                else
                {
                    return FSharpFunc<Exception, Point>.InvokeFast<Unit>(ContinuationParams.Aux.ECont, caught, point);
                }
            }
        }

        /// <summary>
        /// Process over a Transaction that first runs Process to obtain a Cell&lt;bool&gt; and then
        /// hands that cell to TransactBlockRunner. The final bool result goes to the caller's
        /// continuation.
        /// </summary>
        [System.Serializable]
        internal sealed class ProcWithContParams : FSharpFunc<Tuple<ProcId, ContParams<bool>, Point>, Unit>
        {
            public Transact<FSharpMap<string, object>> Transaction;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Proc<Cell<bool>> Process;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ProcWithContParams(Transact<FSharpMap<string, object>> transaction, Proc<Cell<bool>> process)
            {
                Transaction = transaction;
                Process = process;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<bool>, Point> args)
            {
                ProcId processId = args.Item1;
                ContParams<bool> contParams = args.Item2;
                Point point = args.Item3;
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                else
                {
                    // The new continuation captures the caller's processId and contParams, so the
                    // block's result later returns to this caller.
                    FSharpFunc<Cell<bool>, FSharpFunc<Point, Unit>> continuation = new TransactBlockRunner(Transaction, processId, contParams);
                    // Only Cont is replaced. The caller's Aux, which holds the cancellation id,
                    // ECont and CCont, is shared unchanged with the inner process.
                    ContParams<Cell<bool>> outcomeParams = new ContParams<Cell<bool>>(continuation, contParams.Aux);
                    return Process.Invoke.Invoke(new Tuple<ProcId, ContParams<Cell<bool>>, Point>(processId, outcomeParams, point));
                }
            }
        }

        /// <summary>
        /// Process that yields the fixed Value at the current point, unless cancellation is
        /// pending.
        /// </summary>
        [System.Serializable]
        internal sealed class BoolContinuation : FSharpFunc<Tuple<ProcId, ContParams<bool>, Point>, Unit>
        {
            public bool Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal BoolContinuation(bool value)
            {
                Value = value;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<bool>, Point> args)
            {
                ContParams<bool> contParams = args.Item2;
                Point point = args.Item3;
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                else
                {
                    // Example: for a BoolContinuation built with false and no cancellation, Cont
                    // receives false at the same point, with no change of time.
                    return FSharpFunc<bool, Point>.InvokeFast<Unit>(contParams.Cont, Value, point);
                }
            }
        }

        /// <summary>
        /// Continuation that receives a bool from an inner process and re-emits it by starting a
        /// BoolContinuation under the captured process id and continuation parameters.
        /// </summary>
        [System.Serializable]
        internal sealed class BoolProcStarter : OptimizedClosures.FSharpFunc<bool, Point, Unit>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public ProcId ProcessId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public ContParams<bool> ContinuationParams;

            [System.Diagnostics.DebuggerNonUserCode]
            internal BoolProcStarter(ProcId processId, ContParams<bool> contParams)
            {
                ProcessId = processId;
                ContinuationParams = contParams;
            }

            public override Unit Invoke(bool value, Point point)
            {
                Proc<bool> process;
                Proc<bool> started = default(Proc<bool>);
                process = started;
                Exception error = default(Exception);
                try
                {
                    // Only the construction of the process is guarded. A failure there goes to
                    // ECont, but failures that occur while it runs do not.
                    process = new Proc<bool>(new BoolContinuation(value));
                }
                catch (Exception ex)
                {
                    object wrapped = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
                    error = (Exception)wrapped;
                }
                Exception caught = error;
                if (caught == null)
                {
                    started = process;
                    // Starting a BoolContinuation instead of calling Cont directly repeats the
                    // cancellation check at the point where the value arrives.
                    return started.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(ProcessId, ContinuationParams, point));
                }
                else
                {
                    return FSharpFunc<Exception, Point>.InvokeFast<Unit>(ContinuationParams.Aux.ECont, caught, point);
                }
            }
        }

        /// <summary>
        /// Process that runs the wrapped Proc&lt;bool&gt; and forwards its result through
        /// BoolProcStarter to the caller's continuation.
        /// </summary>
        [System.Serializable]
        internal sealed class BoolProcRunner : FSharpFunc<Tuple<ProcId, ContParams<bool>, Point>, Unit>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Proc<bool> Process;

            [System.Diagnostics.DebuggerNonUserCode]
            internal BoolProcRunner(Proc<bool> process)
            {
                Process = process;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<bool>, Point> args)
            {
                ProcId processId = args.Item1;
                ContParams<bool> contParams = args.Item2;
                Point point = args.Item3;
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                else
                {
                    FSharpFunc<bool, FSharpFunc<Point, Unit>> continuation = new BoolProcStarter(processId, contParams);
                    // The caller's Aux is kept, so cancellation and errors inside Process reach
                    // the same CCont and ECont.
                    ContParams<bool> nextParams = new ContParams<bool>(continuation, contParams.Aux);
                    return Process.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(processId, nextParams, point));
                }
            }
        }

        /// <summary>
        /// Simulation function that ignores the Run and always returns the cell given at
        /// construction.
        /// </summary>
        [System.Serializable]
        internal sealed class BlockRunAlt : FSharpFunc<Run, Cell<bool>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Cell<bool> Result;

            [System.Diagnostics.DebuggerNonUserCode]
            internal BlockRunAlt(Cell<bool> result)
            {
                Result = result;
            }

            public override Cell<bool> Invoke(Run run)
            {
                return Result;
            }
        }

        /// <summary>
        /// Eventive for one transaction. When evaluated at a point, it builds the body's condition
        /// for Transaction and evaluates it through ConditionalEventive.
        /// </summary>
        [System.Serializable]
        internal sealed class EventiveBoolPoint : FSharpFunc<Point, bool>
        {
            public Simulation<Cell<bool>> Simulation;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>> Body;
            public Transact<FSharpMap<string, object>> Transaction;

            [System.Diagnostics.DebuggerNonUserCode]
            internal EventiveBoolPoint(Simulation<Cell<bool>> simulation, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>> body, Transact<FSharpMap<string, object>> transaction)
            {
                Simulation = simulation;
                Body = body;
                Transaction = transaction;
            }

            public override bool Invoke(Point point)
            {
                Eventive<bool> combined;
                // Body is called only here, once per evaluation, so a new condition eventive is
                // built each time this point function runs.
                Eventive<bool> condition = Body.Invoke(Transaction);
                combined = new Eventive<bool>(new ConditionalEventive(Simulation, Transaction, condition));
                return combined.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Bind step over a single transaction. Calling it only captures the transaction in an
        /// EventiveBoolPoint; Body runs later, when the eventive is evaluated at a point.
        /// </summary>
        [System.Serializable]
        internal sealed class EventiveBindAlt : FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>>
        {
            public Simulation<Cell<bool>> Simulation;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>> Body;

            [System.Diagnostics.DebuggerNonUserCode]
            internal EventiveBindAlt(Simulation<Cell<bool>> simulation, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>> body)
            {
                Simulation = simulation;
                Body = body;
            }

            public override Eventive<bool> Invoke(Transact<FSharpMap<string, object>> transaction)
            {
                return new Eventive<bool>(new EventiveBoolPoint(Simulation, Body, transaction));
            }
        }

        /// <summary>
        /// Short-circuit OR at a point. The result is true when the body's condition holds;
        /// otherwise it is whatever the expression built from the simulation's cell yields for
        /// Transaction.
        /// </summary>
        [System.Serializable]
        internal sealed class ConditionalEventive : FSharpFunc<Point, bool>
        {
            public Simulation<Cell<bool>> Simulation;
            public Transact<FSharpMap<string, object>> Transaction;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Eventive<bool> Eventive;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ConditionalEventive(Simulation<Cell<bool>> simulation, Transact<FSharpMap<string, object>> transaction, Eventive<bool> eventive)
            {
                Simulation = simulation;
                Transaction = transaction;
                Eventive = eventive;
            }

            public override bool Invoke(Point point)
            {
                // The condition is evaluated first, and its value decides whether the simulation
                // runs at all.
                bool condition = Eventive.Invoke.Invoke(point);
                Eventive<bool> result, next;
                if (condition)
                {
                    // Example: if the condition is true at a point, the result is true and the
                    // simulation is never run for that point.
                    next = new Eventive<bool>(AlwaysTrue.Instance);
                }
                else
                {
                    // Example: if the condition is false, the simulation runs on the point's Run.
                    // Its cell then becomes an expression over Transaction, and that expression's
                    // value at the same point is the result.
                    Eventive<Cell<bool>> outcome = new Eventive<Cell<bool>>(new SimulationRunAdapter(Simulation));
                    next = new Eventive<bool>(new TransactEventiveInvoker(Transaction, outcome));
                }
                result = next;
                return result.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Adapts a Simulation into a point function by running it on the point's Run. Any other
        /// information carried by the point is ignored.
        /// </summary>
        [System.Serializable]
        internal sealed class SimulationRunAdapter : FSharpFunc<Point, Cell<bool>>
        {
            public Simulation<Cell<bool>> Simulation;

            [System.Diagnostics.DebuggerNonUserCode]
            internal SimulationRunAdapter(Simulation<Cell<bool>> simulation)
            {
                Simulation = simulation;
            }

            public override Cell<bool> Invoke(Point point)
            {
                return Simulation.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Point function that returns true for every point.
        /// </summary>
        [System.Serializable]
        internal sealed class AlwaysTrue : FSharpFunc<Point, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal AlwaysTrue() { }

            public override bool Invoke(Point point)
            {
                return true;
            }

            /// <summary>
            /// Shared instance. The class holds no state, so a single object serves every use.
            /// </summary>
            internal static readonly AlwaysTrue Instance = new AlwaysTrue();
        }

        /// <summary>
        /// Evaluates Eventive at a point to obtain a cell, turns the cell into an expression over
        /// transacts, applies it to Transaction, and returns that expression's value at the same
        /// point.
        /// </summary>
        [System.Serializable]
        internal sealed class TransactEventiveInvoker : FSharpFunc<Point, bool>
        {
            public Transact<FSharpMap<string, object>> Transaction;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Eventive<Cell<bool>> Eventive;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TransactEventiveInvoker(Transact<FSharpMap<string, object>> transaction, Eventive<Cell<bool>> eventive)
            {
                Transaction = transaction;
                Eventive = eventive;
            }

            public override bool Invoke(Point point)
            {
                Cell<bool> outcome = Eventive.Invoke.Invoke(point);
                Eventive<bool> result;
                // ToExpression returns a boxed function, and GetScalar unboxes it before it is
                // applied.
                Boxed<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>>> deferred = ToExpression<bool>(outcome);
                FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>> function = ArrayOps.GetScalar<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>>>(deferred);
                Eventive<bool> applied = function.Invoke(Transaction);
                // The applied eventive is evaluated through EventiveBoolWrapper, which returns its
                // value unchanged.
                result = new Eventive<bool>(new EventiveBoolWrapper(applied));
                return result.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Point function that returns a fixed bool whatever the point is.
        /// </summary>
        [System.Serializable]
        internal sealed class ConstantBool : FSharpFunc<Point, bool>
        {
            public bool Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ConstantBool(bool value)
            {
                Value = value;
            }

            public override bool Invoke(Point point)
            {
                return Value;
            }
        }

        /// <summary>
        /// Evaluates the wrapped eventive once and returns its value through a ConstantBool. The
        /// result equals the inner value at the same point.
        /// </summary>
        [System.Serializable]
        internal sealed class EventiveBoolWrapper : FSharpFunc<Point, bool>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Eventive<bool> Eventive;

            [System.Diagnostics.DebuggerNonUserCode]
            internal EventiveBoolWrapper(Eventive<bool> eventive)
            {
                Eventive = eventive;
            }

            public override bool Invoke(Point point)
            {
                bool value = Eventive.Invoke.Invoke(point);
                Eventive<bool> result = new Eventive<bool>(new ConstantBool(value));
                // The point passed to ConstantBool does not change the value; it only meets the
                // point-function signature.
                return result.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Simulation function that ignores the Run and always returns the cell given at
        /// construction, just as BlockRunAlt does.
        /// </summary>
        [System.Serializable]
        internal sealed class ConstantOutcome2 : FSharpFunc<Run, Cell<bool>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Cell<bool> Result;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ConstantOutcome2(Cell<bool> result)
            {
                Result = result;
            }

            public override Cell<bool> Invoke(Run run)
            {
                return Result;
            }
        }

        /// <summary>
        /// Pair form of EventiveBoolPoint. When evaluated at a point, it applies Body to both
        /// transactions together and evaluates the result through ConditionalTupleEventive.
        /// </summary>
        [System.Serializable]
        internal sealed class TupleEventive : FSharpFunc<Point, bool>
        {
            public Simulation<Cell<bool>> Simulation;
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> Body;
            public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Pair;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TupleEventive(Simulation<Cell<bool>> simulation, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> body, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                Simulation = simulation;
                Body = body;
                Pair = pair;
            }

            public override bool Invoke(Point point)
            {
                Eventive<bool> combined;
                // Body receives the whole pair. A new condition eventive is built on each
                // evaluation.
                Eventive<bool> condition = Body.Invoke(Pair);
                combined = new Eventive<bool>(new ConditionalTupleEventive(Simulation, Pair, condition));
                return combined.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Bind step over a pair of transactions. Calling it only captures the pair; Body runs when
        /// the returned eventive is evaluated at a point.
        /// </summary>
        [System.Serializable]
        internal sealed class TupleEventBindAlt : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>>
        {
            public Simulation<Cell<bool>> Simulation;
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> Body;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TupleEventBindAlt(Simulation<Cell<bool>> simulation, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> body)
            {
                Simulation = simulation;
                Body = body;
            }

            public override Eventive<bool> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                return new Eventive<bool>(new TupleEventive(Simulation, Body, pair));
            }
        }

        /// <summary>
        /// Pair form of ConditionalEventive. A true condition at the point returns true straight
        /// away; a false one hands the simulation's outcome to EventiveBranchPredicate together
        /// with Pair.
        /// </summary>
        [System.Serializable]
        internal sealed class ConditionalTupleEventive : FSharpFunc<Point, bool>
        {
            public Simulation<Cell<bool>> Simulation;
            public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Pair;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Eventive<bool> Eventive;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ConditionalTupleEventive(Simulation<Cell<bool>> simulation, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair, Eventive<bool> eventive)
            {
                Simulation = simulation;
                Pair = pair;
                Eventive = eventive;
            }

            public override bool Invoke(Point point)
            {
                // The condition is evaluated first. The simulation is wrapped only on the false
                // branch, so it runs only when the condition fails.
                bool condition = Eventive.Invoke.Invoke(point);
                Eventive<bool> result, next;
                if (condition)
                {
                    next = new Eventive<bool>(AlwaysTrueEventive.Instance);
                }
                else
                {
                    // BoolSimulationRunner is given the simulation, and its eventive is passed to
                    // EventiveBranchPredicate, which is evaluated at this same point.
                    Eventive<Cell<bool>> outcome = new Eventive<Cell<bool>>(new BoolSimulationRunner(Simulation));
                    next = new Eventive<bool>(new EventiveBranchPredicate(Pair, outcome));
                }
                result = next;
                return result.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Point function that returns true for every point. It is used by ConditionalTupleEventive
        /// when the condition already holds.
        /// </summary>
        [System.Serializable]
        internal sealed class AlwaysTrueEventive : FSharpFunc<Point, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal AlwaysTrueEventive() { }

            public override bool Invoke(Point point)
            {
                return true;
            }

            /// <summary>
            /// Shared instance. The class has no fields, so one object is enough.
            /// </summary>
            internal static readonly AlwaysTrueEventive Instance = new AlwaysTrueEventive();
        }
    }
}
