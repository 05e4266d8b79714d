/*
 * Builds the F# closures behind conditional events and the processes that run blocks for
 * transacts, in continuation-passing style. On the process side, ProcessStepWrapper runs
 * ProcessBody and hands its Cell<bool> to BlockRunProcess, which builds a block from it and runs
 * that block with Input. ProcessCallbackWrapper then passes the block's bool through
 * BoolProcessRunner and BoolValueContinuation to the caller's continuation. On the event side,
 * EventiveBind or TupleEventBind build a step that evaluates a condition for a transact or
 * transact pair and runs the model only when the condition holds. The process closures shown check
 * cancellation before their work, and BlockRunProcess and BoolProcessRunner send exceptions raised
 * while building a process to the error continuation.
 */
using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using TransactMap = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
using TransactPair = System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;
using ProcArgs = System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<bool>, Simulation.Qualeto.Point>;

namespace QualetoInterop
{
    public static partial class ClosureFactory
    {
        /// <summary>
        /// Runs the block built from the outcome as a process for the stored transact.
        /// </summary>
        internal sealed partial class BlockRunProcess : OptimizedClosures.FSharpFunc<Cell<bool>, Point, Unit>
        {
            /// <summary>
            /// Takes the outcome cell that ProcessBody produced, turns it into a block, runs that
            /// block with Input and continues as ProcId with ContParams, so the block's bool
            /// reaches the caller's continuation.
            /// </summary>
            public override Unit Invoke(Cell<bool> outcome, Point point)
            {
                // The process and any error are kept outside the try. This lets the process be
                // started after the try, so exceptions thrown later in the continuation chain are
                // not caught here.
                Proc<bool> process = null;
                Exception error = null;
                try
                {
                    // ToBlock returns the block in a Boxed wrapper; GetScalar takes the block back
                    // out before it is run.
                    Boxed<Block<TransactMap, bool>> deferred = ClosureFactory.ToBlock<bool>(outcome);
                    Block<TransactMap, bool> block = ArrayOps.GetScalar<Block<TransactMap, bool>>(deferred);
                    Proc<bool> run = BlockModule.Run<TransactMap, bool>(Input, block);
                    // Wrapping in ProcessCallbackWrapper adds a cancellation check and routes the
                    // block's result through BoolProcessRunner before it reaches ContParams.
                    process = new Proc<bool>(new ProcessCallbackWrapper(run));
                }
                catch (Exception e)
                {
                    error = e;
                }

                // On success the new process continues with the same id and continuation;
                // otherwise the exception goes to the error continuation at the same point, and
                // the process is never started.
                if (error == null)
                {
                    return process.Invoke.Invoke(new ProcArgs(ProcId, ContParams, point));
                }
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(ContParams.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Runs the process body and continues with running the resulting block.
        /// </summary>
        internal sealed class ProcessStepWrapper : FSharpFunc<ProcArgs, Unit>
        {
            /// <summary>
            /// The transact that BlockRunProcess later runs the built block for.
            /// </summary>
            public TransactMap TransactState;
            /// <summary>
            /// Process whose Cell&lt;bool&gt; result decides which block is run next.
            /// </summary>
            public Proc<Cell<bool>> ProcessBody;

            internal ProcessStepWrapper(TransactMap transactState, Proc<Cell<bool>> processBody)
            {
                TransactState = transactState;
                ProcessBody = processBody;
            }

            /// <summary>
            /// Starts ProcessBody with a continuation that runs the block built from its result.
            /// The first step checks cancellation.
            /// </summary>
            public override Unit Invoke(ProcArgs args)
            {
                ProcId procId = args.Item1;
                ContParams<bool> cont = args.Item2;
                Point point = args.Item3;
                // A pending cancellation is cleared before CCont is called, so later steps do not
                // see it again. CCont receives null as its unit argument, and the body is never
                // started.
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                // The continuation captures the transact, the process id and the caller's
                // continuation. When ProcessBody finishes, the caller's bool continuation receives
                // the block's result.
                FSharpFunc<Cell<bool>, FSharpFunc<Point, Unit>> next = new BlockRunProcess(TransactState, procId, cont);
                // Reuses cont.Aux, so the body shares the caller's cancellation id and its error
                // and cancel continuations.
                ContParams<Cell<bool>> nextCont = new ContParams<Cell<bool>>(next, cont.Aux);
                return ProcessBody.Invoke.Invoke(Tuple.Create(procId, nextCont, point));
            }
        }

        /// <summary>
        /// Continues the process with a constant value.
        /// </summary>
        internal sealed class BoolValueContinuation : FSharpFunc<ProcArgs, Unit>
        {
            /// <summary>
            /// The bool handed to the continuation when the process runs.
            /// </summary>
            public bool Value;

            internal BoolValueContinuation(bool value)
            {
                Value = value;
            }

            /// <summary>
            /// Finishes the process at once with Value unless cancellation is pending. In that
            /// case, the cancellation is cleared and CCont is called instead.
            /// </summary>
            public override Unit Invoke(ProcArgs args)
            {
                ContParams<bool> cont = args.Item2;
                Point point = args.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                // Example: a BoolValueContinuation built with true calls cont.Cont with true at
                // the given point.
                return FSharpFunc<bool, Point>.InvokeFast<Unit>(cont.Cont, Value, point);
            }
        }

        /// <summary>
        /// Turns the received value into a process and runs it with the stored continuation.
        /// </summary>
        internal sealed class BoolProcessRunner : OptimizedClosures.FSharpFunc<bool, Point, Unit>
        {
            /// <summary>
            /// Id and continuation of the process that waits for the bool.
            /// </summary>
            public ProcId ProcId;
            public ContParams<bool> ContParams;

            internal BoolProcessRunner(ProcId procId, ContParams<bool> contParams)
            {
                ProcId = procId;
                ContParams = contParams;
            }

            /// <summary>
            /// Receives the bool produced by the block's process and continues the waiting process
            /// with it by wrapping it in a one-step process.
            /// </summary>
            public override Unit Invoke(bool value, Point point)
            {
                Proc<bool> process = null;
                Exception error = null;
                try
                {
                    // Only the construction is guarded. A failure here goes to ECont rather than
                    // escaping the continuation chain.
                    process = new Proc<bool>(new BoolValueContinuation(value));
                }
                catch (Exception e)
                {
                    error = e;
                }

                if (error == null)
                {
                    return process.Invoke.Invoke(new ProcArgs(ProcId, ContParams, point));
                }
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(ContParams.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Runs the process and passes its result on.
        /// </summary>
        internal sealed class ProcessCallbackWrapper : FSharpFunc<ProcArgs, Unit>
        {
            /// <summary>
            /// The block's process whose bool result is passed on through BoolProcessRunner.
            /// </summary>
            public Proc<bool> Process;

            internal ProcessCallbackWrapper(Proc<bool> process)
            {
                Process = process;
            }

            /// <summary>
            /// Runs Process with a continuation that feeds its bool to BoolProcessRunner.
            /// BoolProcessRunner repeats the cancellation check and then calls the caller's
            /// continuation.
            /// </summary>
            public override Unit Invoke(ProcArgs args)
            {
                ProcId procId = args.Item1;
                ContParams<bool> cont = args.Item2;
                Point point = args.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                FSharpFunc<bool, FSharpFunc<Point, Unit>> next = new BoolProcessRunner(procId, cont);
                // Keeps the caller's Aux, so errors and cancellation from Process reach the same
                // handlers as the outer process.
                ContParams<bool> nextCont = new ContParams<bool>(next, cont.Aux);
                return Process.Invoke.Invoke(new ProcArgs(procId, nextCont, point));
            }
        }

        /// <summary>
        /// Continues the process with false.
        /// </summary>
        internal sealed class FalseContinuation : FSharpFunc<ProcArgs, Unit>
        {
            internal FalseContinuation()
            {
            }

            /// <summary>
            /// Same shape as BoolValueContinuation with the value fixed to false; pending
            /// cancellation still takes priority.
            /// </summary>
            public override Unit Invoke(ProcArgs args)
            {
                ContParams<bool> cont = args.Item2;
                Point point = args.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                return FSharpFunc<bool, Point>.InvokeFast<Unit>(cont.Cont, false, point);
            }

            /// <summary>
            /// Shared instance, since the closure holds no state.
            /// </summary>
            internal static readonly FalseContinuation Instance = new FalseContinuation();
        }

        /// <summary>
        /// Returns the stored outcome for any run.
        /// </summary>
        internal sealed class BlockRun : FSharpFunc<Run, Cell<bool>>
        {
            /// <summary>
            /// Cell returned for every run, whatever run is passed in.
            /// </summary>
            public Cell<bool> Result;

            internal BlockRun(Cell<bool> result)
            {
                Result = result;
            }

            /// <summary>
            /// Ignores the run argument. Any Run yields the same Result cell.
            /// </summary>
            public override Cell<bool> Invoke(Run run)
            {
                return Result;
            }
        }

        /// <summary>
        /// Evaluates the condition for the transact and then branches on it.
        /// </summary>
        internal sealed class SimulationBindStep : FSharpFunc<Point, bool>
        {
            /// <summary>
            /// Simulation run to get the outcome cell when the condition holds.
            /// </summary>
            public Simulation<Cell<bool>> Model;
            /// <summary>
            /// Builds the condition computation from the transact.
            /// </summary>
            public FSharpFunc<TransactMap, Eventive<bool>> EventFactory;
            /// <summary>
            /// The transact the condition and later the event function are applied to.
            /// </summary>
            public TransactMap TransactInput;

            internal SimulationBindStep(Simulation<Cell<bool>> model, FSharpFunc<TransactMap, Eventive<bool>> eventFactory, TransactMap transactInput)
            {
                Model = model;
                EventFactory = eventFactory;
                TransactInput = transactInput;
            }

            /// <summary>
            /// The condition is built from the transact at evaluation time, not when this step is
            /// created. ConditionalEventBranch then evaluates it at the same point.
            /// </summary>
            public override bool Invoke(Point point)
            {
                Eventive<bool> condition = EventFactory.Invoke(TransactInput);
                Eventive<bool> branch = new Eventive<bool>(new ConditionalEventBranch(Model, TransactInput, condition));
                return branch.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Creates the conditional event computation for a transact.
        /// </summary>
        internal sealed class EventiveBind : FSharpFunc<TransactMap, Eventive<bool>>
        {
            /// <summary>
            /// The model and the condition factory are shared by every event this closure creates,
            /// one per transact.
            /// </summary>
            public Simulation<Cell<bool>> Model;
            public FSharpFunc<TransactMap, Eventive<bool>> EventFactory;

            internal EventiveBind(Simulation<Cell<bool>> model, FSharpFunc<TransactMap, Eventive<bool>> eventFactory)
            {
                Model = model;
                EventFactory = eventFactory;
            }

            /// <summary>
            /// Defers all work. Nothing is evaluated until the returned Eventive is invoked at a
            /// point.
            /// </summary>
            public override Eventive<bool> Invoke(TransactMap transact)
            {
                return new Eventive<bool>(new SimulationBindStep(Model, EventFactory, transact));
            }
        }

        /// <summary>
        /// Runs the model for the transact when the condition holds; otherwise yields false.
        /// </summary>
        internal sealed class ConditionalEventBranch : FSharpFunc<Point, bool>
        {
            /// <summary>
            /// Model run only after Condition yields true.
            /// </summary>
            public Simulation<Cell<bool>> Model;
            public TransactMap TransactInput;
            public Eventive<bool> Condition;

            internal ConditionalEventBranch(Simulation<Cell<bool>> model, TransactMap transactInput, Eventive<bool> condition)
            {
                Model = model;
                TransactInput = transactInput;
                Condition = condition;
            }

            /// <summary>
            /// Evaluates the condition first and picks the next computation from its value. Both
            /// branches are evaluated at the same point, so no time passes between the test and the
            /// result.
            /// </summary>
            public override bool Invoke(Point point)
            {
                bool holds = Condition.Invoke.Invoke(point);
                Eventive<bool> next;
                // Example: if the condition yields true, the model runs in point.Run, its cell
                // becomes an event function, and that function's result for the transact is
                // returned. If the condition yields false, the model is not run and false is
                // returned.
                if (holds)
                {
                    Eventive<Cell<bool>> outcome = new Eventive<Cell<bool>>(new SimulationRunResult(Model));
                    next = new Eventive<bool>(new TransactBindEventStep(TransactInput, outcome));
                }
                else
                {
                    // The false branch uses the shared AlwaysFalsePoint instance, so this case
                    // allocates nothing for the result.
                    next = new Eventive<bool>(AlwaysFalsePoint.Instance);
                }
                return next.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Runs the model within the run of the current point.
        /// </summary>
        internal sealed class SimulationRunResult : FSharpFunc<Point, Cell<bool>>
        {
            /// <summary>
            /// Simulation that yields the outcome cell.
            /// </summary>
            public Simulation<Cell<bool>> Model;

            internal SimulationRunResult(Simulation<Cell<bool>> model)
            {
                Model = model;
            }

            /// <summary>
            /// Only the point's Run is passed to the model, so the result does not depend on the
            /// point's time.
            /// </summary>
            public override Cell<bool> Invoke(Point point)
            {
                return Model.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Applies the event function built from the outcome to the transact.
        /// </summary>
        internal sealed class TransactBindEventStep : FSharpFunc<Point, bool>
        {
            /// <summary>
            /// The transact the event function built from the outcome is applied to.
            /// </summary>
            public TransactMap TransactInput;
            /// <summary>
            /// Computation that yields the outcome cell, evaluated first at the point.
            /// </summary>
            public Eventive<Cell<bool>> SourceEvent;

            internal TransactBindEventStep(TransactMap transactInput, Eventive<Cell<bool>> sourceEvent)
            {
                TransactInput = transactInput;
                SourceEvent = sourceEvent;
            }

            /// <summary>
            /// Evaluates SourceEvent, converts its cell into a function from transact to event,
            /// applies it to TransactInput, and evaluates the resulting event at the same point.
            /// </summary>
            public override bool Invoke(Point point)
            {
                Cell<bool> outcome = SourceEvent.Invoke.Invoke(point);
                // ToExpression returns the function in a Boxed wrapper, and GetScalar unwraps it
                // before it is applied.
                Boxed<FSharpFunc<TransactMap, Eventive<bool>>> deferred = ClosureFactory.ToExpression<bool>(outcome);
                FSharpFunc<TransactMap, Eventive<bool>> factory = ArrayOps.GetScalar<FSharpFunc<TransactMap, Eventive<bool>>>(deferred);
                Eventive<bool> result = factory.Invoke(TransactInput);
                // Wrapping does not change the value. EventiveValueIdentity evaluates result and
                // returns the bool it yields.
                Eventive<bool> wrapped = new Eventive<bool>(new EventiveValueIdentity(result));
                return wrapped.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Returns a constant value at any point.
        /// </summary>
        internal sealed class ConstantBoolPoint : FSharpFunc<Point, bool>
        {
            /// <summary>
            /// The bool returned at every point.
            /// </summary>
            public bool Value;

            internal ConstantBoolPoint(bool value)
            {
                Value = value;
            }

            /// <summary>
            /// Ignores the point argument. Any point yields Value.
            /// </summary>
            public override bool Invoke(Point point)
            {
                return Value;
            }
        }

        /// <summary>
        /// Evaluates the source computation and returns its value.
        /// </summary>
        internal sealed class EventiveValueIdentity : FSharpFunc<Point, bool>
        {
            /// <summary>
            /// Computation whose bool is returned unchanged.
            /// </summary>
            public Eventive<bool> Source;

            internal EventiveValueIdentity(Eventive<bool> source)
            {
                Source = source;
            }

            /// <summary>
            /// Evaluates Source once, then returns that value through a ConstantBoolPoint at the
            /// same point. Example: a Source yielding true gives ConstantBoolPoint(true), which
            /// returns true.
            /// </summary>
            public override bool Invoke(Point point)
            {
                bool value = Source.Invoke.Invoke(point);
                Eventive<bool> constant = new Eventive<bool>(new ConstantBoolPoint(value));
                return constant.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Returns false at any point.
        /// </summary>
        internal sealed class AlwaysFalsePoint : FSharpFunc<Point, bool>
        {
            internal AlwaysFalsePoint()
            {
            }

            /// <summary>
            /// Used as the result of ConditionalEventBranch when its condition is false.
            /// </summary>
            public override bool Invoke(Point point)
            {
                return false;
            }

            /// <summary>
            /// Shared instance, since the closure holds no state.
            /// </summary>
            internal static readonly AlwaysFalsePoint Instance = new AlwaysFalsePoint();
        }

        /// <summary>
        /// Returns the stored outcome for any run.
        /// </summary>
        internal sealed class ConstantRunValue2 : FSharpFunc<Run, Cell<bool>>
        {
            /// <summary>
            /// Cell returned for every run, whatever run is passed in.
            /// </summary>
            public Cell<bool> Result;

            internal ConstantRunValue2(Cell<bool> result)
            {
                Result = result;
            }

            /// <summary>
            /// Ignores the run argument and returns the stored Result.
            /// </summary>
            public override Cell<bool> Invoke(Run run)
            {
                return Result;
            }
        }

        /// <summary>
        /// Evaluates the condition for the transact pair and then branches on it.
        /// </summary>
        internal sealed class TupleEventBinder : FSharpFunc<Point, bool>
        {
            /// <summary>
            /// Simulation run to get the outcome cell when the condition holds for the pair.
            /// </summary>
            public Simulation<Cell<bool>> Model;
            /// <summary>
            /// Builds the condition computation from the transact pair.
            /// </summary>
            public FSharpFunc<TransactPair, Eventive<bool>> EventFactory;
            /// <summary>
            /// The pair of transacts the condition and later the outcome are applied to.
            /// </summary>
            public TransactPair TuplePair;

            internal TupleEventBinder(Simulation<Cell<bool>> model, FSharpFunc<TransactPair, Eventive<bool>> eventFactory, TransactPair tuplePair)
            {
                Model = model;
                EventFactory = eventFactory;
                TuplePair = tuplePair;
            }

            /// <summary>
            /// Pair counterpart of SimulationBindStep. The condition is built from TuplePair when
            /// this step is evaluated and then tested at the same point.
            /// </summary>
            public override bool Invoke(Point point)
            {
                Eventive<bool> condition = EventFactory.Invoke(TuplePair);
                Eventive<bool> branch = new Eventive<bool>(new TupleConditionalEventBranch(Model, TuplePair, condition));
                return branch.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Creates the conditional event computation for a transact pair.
        /// </summary>
        internal sealed class TupleEventBind : FSharpFunc<TransactPair, Eventive<bool>>
        {
            /// <summary>
            /// The model and the condition factory are shared by every event this closure creates,
            /// one per pair.
            /// </summary>
            public Simulation<Cell<bool>> Model;
            public FSharpFunc<TransactPair, Eventive<bool>> EventFactory;

            internal TupleEventBind(Simulation<Cell<bool>> model, FSharpFunc<TransactPair, Eventive<bool>> eventFactory)
            {
                Model = model;
                EventFactory = eventFactory;
            }

            /// <summary>
            /// Defers all work to the returned Eventive. Nothing runs until it is invoked at a
            /// point.
            /// </summary>
            public override Eventive<bool> Invoke(TransactPair pair)
            {
                return new Eventive<bool>(new TupleEventBinder(Model, EventFactory, pair));
            }
        }

        /// <summary>
        /// Runs the model for the transact pair when the condition holds; otherwise yields false.
        /// </summary>
        internal sealed class TupleConditionalEventBranch : FSharpFunc<Point, bool>
        {
            /// <summary>
            /// Model run only after Condition yields true.
            /// </summary>
            public Simulation<Cell<bool>> Model;
            public TransactPair TuplePair;
            public Eventive<bool> Condition;

            internal TupleConditionalEventBranch(Simulation<Cell<bool>> model, TransactPair tuplePair, Eventive<bool> condition)
            {
                Model = model;
                TuplePair = tuplePair;
                Condition = condition;
            }

            /// <summary>
            /// Evaluates the condition first. The model runs and DynamicAndThen applies its outcome
            /// to the pair only when the condition is true; both paths are evaluated at the same
            /// point.
            /// </summary>
            public override bool Invoke(Point point)
            {
                bool holds = Condition.Invoke.Invoke(point);
                Eventive<bool> next;
                if (holds)
                {
                    Eventive<Cell<bool>> outcome = new Eventive<Cell<bool>>(new PointRunResult(Model));
                    next = new Eventive<bool>(new DynamicAndThen(TuplePair, outcome));
                }
                else
                {
                    // The false branch does not run the model; it evaluates AlwaysFalse.Instance
                    // at the point instead.
                    next = new Eventive<bool>(AlwaysFalse.Instance);
                }
                return next.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Runs the model within the run of the current point.
        /// </summary>
        internal sealed class PointRunResult : FSharpFunc<Point, Cell<bool>>
        {
            /// <summary>
            /// Simulation that yields the outcome cell for the pair branch.
            /// </summary>
            public Simulation<Cell<bool>> Model;

            internal PointRunResult(Simulation<Cell<bool>> model)
            {
                Model = model;
            }

            /// <summary>
            /// Only the point's Run is passed to the model, so the time of the point does not
            /// affect the outcome.
            /// </summary>
            public override Cell<bool> Invoke(Point point)
            {
                return Model.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Applies the outcome of the source computation to the transact pair.
        /// </summary>
        internal sealed partial class DynamicAndThen : FSharpFunc<Point, bool>
        {
            /// <summary>
            /// The transact pair the outcome is applied to.
            /// </summary>
            public TransactPair Pair;
            /// <summary>
            /// Computation that yields the outcome cell, built over the model by
            /// TupleConditionalEventBranch.
            /// </summary>
            public Eventive<Cell<bool>> Source;

            internal DynamicAndThen(TransactPair pair, Eventive<Cell<bool>> source)
            {
                Pair = pair;
                Source = source;
            }
        }
    }
}
