/*
 * Provides serializable subclasses of F# function types that C# code can hand to the Qualeto
 * simulation library as simulation, dynamics, eventive and process bodies. Each class stores its
 * inputs in public fields set by an internal constructor. Its Invoke then does one of three
 * things: returns a stored value, samples a condition and passes it to a ClosureFactory helper, or
 * passes continuation parameters along a process chain. The process closures share one pattern:
 * consume a pending cancellation through CCont, otherwise build the next Proc and run it with the
 * same ProcId, ContParams and Point. Errors raised while that Proc is being built go to ECont.
 * ProcessBlockRun runs the block and wraps it in ProcessBlockWithCancel, which installs
 * ProcessBlockContinuation to branch on the block's bool result.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop {
    public static partial class ClosureFactory {
        /// <summary>
        /// Maps a pair of transacts to an eventive result by evaluating both input functions on
        /// that same pair and combining their values with the curried Combiner through
        /// EventiveModule.Lift2.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EventivePairFinalClosure<TFirst, TSecond, TResult> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>> {
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            /// <summary>
            /// Produces the value passed as the Combiner's second, TSecond argument.
            /// </summary>
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TSecond>> SecondInput;
            /// <summary>
            /// Produces the value passed as the Combiner's first, TFirst argument.
            /// </summary>
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> FirstInput;

            /// <summary>
            /// The parameter order is combiner, second input, first input, so callers must pass the
            /// TSecond producer before the TFirst producer; swapping them only compiles when TFirst
            /// and TSecond are the same type, and would then silently swap the arguments.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal EventivePairFinalClosure(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TSecond>> secondInput, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> firstInput) {
                Combiner = combiner;
                SecondInput = secondInput;
                FirstInput = firstInput;
            }

            public override Eventive<TResult> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair) {
                // Both inputs receive the identical pair instance, and the FirstInput result goes
                // to Lift2 ahead of the SecondInput result, so it becomes the argument the
                // Combiner takes first.
                return EventiveModule.Lift2(Combiner, FirstInput.Invoke(pair), SecondInput.Invoke(pair));
            }
        }

        /// <summary>
        /// A Run-level simulation body that ignores the run it receives and returns the cell
        /// captured at construction.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConstantOutcomeRun : FSharpFunc<Run, Cell<bool>> {
            /// <summary>
            /// The attribute only hides this field in debugger variable views; Invoke still reads
            /// it on every call.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Cell<bool> Value;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ConstantOutcomeRun(Cell<bool> value) {
                Value = value;
            }

            public override Cell<bool> Invoke(Run run) {
                return Value;
            }
        }

        /// <summary>
        /// A Run-level simulation body that wraps Source with the Switch parameter through
        /// GuardWithParameter and runs the result on the given run.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ParameterBind : FSharpFunc<Run, Cell<bool>> {
            public Simulation<Cell<bool>> Source;
            public Parameter<bool> Switch;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ParameterBind(Simulation<Cell<bool>> source, Parameter<bool> @switch) {
                Source = source;
                Switch = @switch;
            }

            public override Cell<bool> Invoke(Run run) {
                // The guarded simulation is rebuilt on every invocation rather than cached, and
                // null is passed as the helper's third argument.
                Simulation<Cell<bool>> simulation = ClosureFactory.GuardWithParameter(Source, Switch, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Reads the bool value of the Selector parameter for a run by invoking the function the
        /// parameter holds.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ParameterValue : FSharpFunc<Run, bool> {
            public Parameter<bool> Selector;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ParameterValue(Parameter<bool> selector) {
                Selector = selector;
            }

            public override bool Invoke(Run run) {
                return Selector.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Evaluates Condition for the run first, then hands the resulting plain bool to
        /// GuardWithDefault together with Source. The run used for the condition is the same one
        /// the guarded simulation is evaluated on.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindSimulation : FSharpFunc<Run, Cell<bool>> {
            public Simulation<Cell<bool>> Source;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation<bool> Condition;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal BindSimulation(Simulation<Cell<bool>> source, Simulation<bool> condition) {
                Source = source;
                Condition = condition;
            }

            public override Cell<bool> Invoke(Run run) {
                // The condition is sampled before Source is touched, so the helper receives a
                // fixed flag, not the Condition simulation itself.
                bool flag = Condition.Invoke.Invoke(run);
                Simulation<Cell<bool>> simulation = ClosureFactory.GuardWithDefault(Source, flag);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns the captured cell for every run; the run argument is not read.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConstantOutcome : FSharpFunc<Run, Cell<bool>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Cell<bool> Outcome;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ConstantOutcome(Cell<bool> outcome) {
                Outcome = outcome;
            }

            public override Cell<bool> Invoke(Run run) {
                return Outcome;
            }
        }

        /// <summary>
        /// Unlike BindSimulation, passes the Condition simulation itself, unevaluated, to
        /// GuardWithSimulation with null as the third argument. It then runs the guarded simulation
        /// on the given run.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConditionalRun : FSharpFunc<Run, Cell<bool>> {
            public Simulation<Cell<bool>> Source;
            public Simulation<bool> Condition;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ConditionalRun(Simulation<Cell<bool>> source, Simulation<bool> condition) {
                Source = source;
                Condition = condition;
            }

            public override Cell<bool> Invoke(Run run) {
                // A new guarded simulation is built on each call, as in ParameterBind.
                Simulation<Cell<bool>> simulation = ClosureFactory.GuardWithSimulation(Source, Condition, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Same two-step shape as BindSimulation: sample Condition on the run, then build a guarded
        /// simulation from Source and that flag. Here the helper is GuardWithFallback.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindSimulationAlt : FSharpFunc<Run, Cell<bool>> {
            public Simulation<Cell<bool>> Source;
            public Simulation<bool> Condition;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal BindSimulationAlt(Simulation<Cell<bool>> source, Simulation<bool> condition) {
                Source = source;
                Condition = condition;
            }

            public override Cell<bool> Invoke(Run run) {
                // Sampling happens before the helper call, so the helper only sees the bool for
                // this run.
                bool flag = Condition.Invoke.Invoke(run);
                Simulation<Cell<bool>> simulation = ClosureFactory.GuardWithFallback(Source, flag);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns whatever cell was passed to the constructor, for any run; the returned value is
        /// not fixed to false by this class.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FalseRunClosure : FSharpFunc<Run, Cell<bool>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Cell<bool> Outcome;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal FalseRunClosure(Cell<bool> outcome) {
                Outcome = outcome;
            }

            public override Cell<bool> Invoke(Run run) {
                return Outcome;
            }
        }

        /// <summary>
        /// Point-level counterpart of ConditionalRun: passes Trajectory unevaluated to
        /// GuardWithDynamics with null as the third argument. It then evaluates the resulting
        /// dynamics at the given point.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicsBind : FSharpFunc<Point, bool> {
            public Simulation<Cell<bool>> Source;
            public Dynamics<bool> Trajectory;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal DynamicsBind(Simulation<Cell<bool>> source, Dynamics<bool> trajectory) {
                Source = source;
                Trajectory = trajectory;
            }

            public override bool Invoke(Point point) {
                Dynamics<bool> dynamics = ClosureFactory.GuardWithDynamics(Source, Trajectory, null);
                return dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Point-level counterpart of BindSimulation: samples Trajectory at the point, passes the
        /// flag to LiftDynamicsBool with Source, and evaluates the result at that same point.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindTrajectory : FSharpFunc<Point, bool> {
            public Simulation<Cell<bool>> Source;
            public Dynamics<bool> Trajectory;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal BindTrajectory(Simulation<Cell<bool>> source, Dynamics<bool> trajectory) {
                Source = source;
                Trajectory = trajectory;
            }

            public override bool Invoke(Point point) {
                // The same point is used both to sample the flag and to evaluate the lifted
                // dynamics.
                bool flag = Trajectory.Invoke.Invoke(point);
                Dynamics<bool> dynamics = ClosureFactory.LiftDynamicsBool(Source, flag);
                return dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Adapts a Run-level simulation to a Point-level function by evaluating Source on the
        /// point's Run. Any other data in the point plays no part in the result.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MapRunOutcome : FSharpFunc<Point, Cell<bool>> {
            public Simulation<Cell<bool>> Source;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal MapRunOutcome(Simulation<Cell<bool>> source) {
                Source = source;
            }

            public override Cell<bool> Invoke(Point point) {
                return Source.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Reads a Cell&lt;bool&gt; from Trajectory at the point and converts it with ToDynamics.
        /// It then reduces the conversion to a Dynamics&lt;bool&gt; through ArrayOps.GetScalar and
        /// evaluates that at the same point.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PointToBoolFunc : FSharpFunc<Point, bool> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dynamics<Cell<bool>> Trajectory;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal PointToBoolFunc(Dynamics<Cell<bool>> trajectory) {
                Trajectory = trajectory;
            }

            public override bool Invoke(Point point) {
                // The point is used twice: once to pick the cell and again to evaluate the
                // dynamics derived from it.
                Cell<bool> outcome = Trajectory.Invoke.Invoke(point);
                Dynamics<bool> dynamics = ArrayOps.GetScalar(ClosureFactory.ToDynamics<bool>(outcome));
                return dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Returns the captured flag for every point; the point is not read.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FixedFlag : FSharpFunc<Point, bool> {
            public bool Flag;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal FixedFlag(bool flag) {
                Flag = flag;
            }

            public override bool Invoke(Point point) {
                return Flag;
            }
        }

        /// <summary>
        /// Samples Trajectory at the point, wraps the resulting bool in a Dynamics built from
        /// FixedFlag, and evaluates that wrapper at the same point.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ThresholdTrajectory : FSharpFunc<Point, bool> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dynamics<bool> Trajectory;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ThresholdTrajectory(Dynamics<bool> trajectory) {
                Trajectory = trajectory;
            }

            public override bool Invoke(Point point) {
                bool flag = Trajectory.Invoke.Invoke(point);
                // A new FixedFlag and Dynamics pair is allocated on each call.
                Dynamics<bool> dynamics = new Dynamics<bool>(new FixedFlag(flag));
                return dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// A stateless point function that returns false for every point.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConstantFalseDynamics : FSharpFunc<Point, bool> {
            /// <summary>
            /// One shared instance is enough because the class holds no state.
            /// </summary>
            internal static readonly ConstantFalseDynamics Instance = new ConstantFalseDynamics();
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ConstantFalseDynamics() {}

            public override bool Invoke(Point point) {
                return false;
            }
        }

        /// <summary>
        /// Returns the captured cell for any run, ignoring the run argument.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicsRun : FSharpFunc<Run, Cell<bool>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Cell<bool> Outcome;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal DynamicsRun(Cell<bool> outcome) {
                Outcome = outcome;
            }

            public override Cell<bool> Invoke(Run run) {
                return Outcome;
            }
        }

        /// <summary>
        /// Process body taking a transact plus the usual ProcId, ContParams and Point. After the
        /// cancellation check it obtains a Proc from RunBlockStep and runs it with the remaining
        /// three values.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BlockBind : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<bool>, Point>, Unit> {
            public Simulation<Cell<bool>> Source;
            public Block<Transact<FSharpMap<string, object>>, bool> Step;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal BlockBind(Simulation<Cell<bool>> source, Block<Transact<FSharpMap<string, object>>, bool> step) {
                Source = source;
                Step = step;
            }

            public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<bool>, Point> args) {
                Transact<FSharpMap<string, object>> transact = args.Item1;
                ProcId processId = args.Item2;
                ContParams<bool> contParams = args.Item3;
                Point point = args.Item4;
                // If cancellation is pending on the id reached through Aux, the flag is cleared
                // before CCont is called. The request is consumed here and not seen again by the
                // next check on the same id.
                if (contParams.Aux.Id.CancellationActivated) {
                    contParams.Aux.Id.DeactivateCancellation();
                    // F# represents the unit value as null, which is what the cancel continuation
                    // receives along with the current point.
                    return FSharpFunc<Unit, Point>.InvokeFast(contParams.Aux.CCont, null, point);
                }
                // No try/catch surrounds this call, so an exception from RunBlockStep propagates
                // to the caller rather than being routed to ECont.
                Proc<bool> process = ClosureFactory.RunBlockStep(Source, Step, transact);
                return process.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(processId, contParams, point));
            }
        }

        /// <summary>
        /// Process body bound to one Input transact. It runs the block Step on Input through
        /// BlockModule.Run, wraps the resulting process in ProcessBlockWithCancel, and starts it
        /// with the incoming processId, contParams and point.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcessBlockRun : FSharpFunc<Tuple<ProcId, ContParams<bool>, Point>, Unit> {
            public Simulation<Cell<bool>> Source;
            public Block<Transact<FSharpMap<string, object>>, bool> Step;
            public Transact<FSharpMap<string, object>> Input;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ProcessBlockRun(Simulation<Cell<bool>> source, Block<Transact<FSharpMap<string, object>>, bool> step, Transact<FSharpMap<string, object>> input) {
                Source = source;
                Step = step;
                Input = input;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<bool>, Point> args) {
                ProcId processId = args.Item1;
                ContParams<bool> contParams = args.Item2;
                Point point = args.Item3;
                if (contParams.Aux.Id.CancellationActivated) {
                    contParams.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(contParams.Aux.CCont, null, point);
                }
                Proc<bool> process;
                // The try covers only building the process; exceptions thrown while the process
                // runs are not caught here.
                try {
                    Proc<bool> blockProcess = BlockModule.Run(Input, Step);
                    process = new Proc<bool>(new ProcessBlockWithCancel(Source, Input, blockProcess));
                } catch (Exception caught) {
                    // When the runtime has wrapped a thrown object in RuntimeWrappedException, the
                    // inner object is passed on as the error; otherwise the caught exception
                    // itself is.
                    Exception error = caught is RuntimeWrappedException wrapped ? (Exception)wrapped.WrappedException : caught;
                    // Control leaves through the error continuation at the current point, and
                    // nothing else in this method runs.
                    return FSharpFunc<Exception, Point>.InvokeFast(contParams.Aux.ECont, error, point);
                }
                return process.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(processId, contParams, point));
            }
        }

        /// <summary>
        /// Success continuation for the block process, called with the block's bool result and the
        /// point where the block finished. It picks a follow-up process and runs it with the
        /// ProcessId and ContParams captured before the block started. Whatever the follow-up
        /// yields therefore reaches the outer continuation.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcessBlockContinuation : OptimizedClosures.FSharpFunc<bool, Point, Unit> {
            public Simulation<Cell<bool>> Source;
            public Transact<FSharpMap<string, object>> Input;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ProcId ProcessId;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ContParams<bool> Params;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ProcessBlockContinuation(Simulation<Cell<bool>> source, Transact<FSharpMap<string, object>> input, ProcId processId, ContParams<bool> parameters) {
                Source = source;
                Input = input;
                // The process id captured before the block ran, reused for the follow-up process.
                ProcessId = processId;
                Params = parameters;
            }

            /// <summary>
            /// Overriding the two-argument Invoke of OptimizedClosures lets InvokeFast pass both
            /// arguments in one call.
            /// </summary>
            public override Unit Invoke(bool condition, Point point) {
                Proc<bool> process;
                try {
                    // True runs Source via RunSimulationStep and wraps that Cell<bool> process
                    // with Input in ProcessStepWrapper; false uses the shared FalseContinuation
                    // instance.
                    if (condition) {
                        Proc<Cell<bool>> outcomeProcess = new Proc<Cell<bool>>(new RunSimulationStep(Source));
                        process = new Proc<bool>(new ProcessStepWrapper(Input, outcomeProcess));
                    } else {
                        process = new Proc<bool>(FalseContinuation.Instance);
                    }
                } catch (Exception caught) {
                    Exception error = caught is RuntimeWrappedException wrapped ? (Exception)wrapped.WrappedException : caught;
                    // Construction errors of the follow-up process go to the outer error
                    // continuation at the completion point.
                    return FSharpFunc<Exception, Point>.InvokeFast(Params.Aux.ECont, error, point);
                }
                // The point passed on is the one at which the block finished, not the point the
                // block started from.
                return process.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(ProcessId, Params, point));
            }
        }

        /// <summary>
        /// Runs the captured block process, replacing the success continuation in the parameters
        /// with a ProcessBlockContinuation. The continuation holds the original parameters so the
        /// bool result can be branched on before reaching the outer caller.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcessBlockWithCancel : FSharpFunc<Tuple<ProcId, ContParams<bool>, Point>, Unit> {
            public Simulation<Cell<bool>> Source;
            public Transact<FSharpMap<string, object>> Input;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Proc<bool> Process;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ProcessBlockWithCancel(Simulation<Cell<bool>> source, Transact<FSharpMap<string, object>> input, Proc<bool> process) {
                Source = source;
                Input = input;
                Process = process;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<bool>, Point> args) {
                ProcId processId = args.Item1;
                ContParams<bool> contParams = args.Item2;
                Point point = args.Item3;
                if (contParams.Aux.Id.CancellationActivated) {
                    contParams.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(contParams.Aux.CCont, null, point);
                }
                // The continuation captures the incoming processId and contParams so the branch
                // taken later resumes with them.
                FSharpFunc<bool, FSharpFunc<Point, Unit>> continuation = new ProcessBlockContinuation(Source, Input, processId, contParams);
                // Only the success continuation changes; Aux is reused as-is, so the block process
                // and the follow-up share the same cancel and error continuations and the same
                // cancellation id.
                ContParams<bool> nextParams = new ContParams<bool>(continuation, contParams.Aux);
                return Process.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(processId, nextParams, point));
            }
        }

        /// <summary>
        /// A Proc&lt;Cell&lt;bool&gt;&gt; body that evaluates Source on the current point's Run and
        /// passes the cell to the success continuation. The ProcId in the tuple is not read.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RunSimulationStep : FSharpFunc<Tuple<ProcId, ContParams<Cell<bool>>, Point>, Unit> {
            public Simulation<Cell<bool>> Source;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal RunSimulationStep(Simulation<Cell<bool>> source) {
                Source = source;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<Cell<bool>>, Point> args) {
                ContParams<Cell<bool>> contParams = args.Item2;
                Point point = args.Item3;
                // Same consume-once cancellation check as the other process bodies.
                if (contParams.Aux.Id.CancellationActivated) {
                    contParams.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(contParams.Aux.CCont, null, point);
                }
                Run run = point.Run;
                Cell<bool> outcome;
                try {
                    // Only the evaluation of Source is guarded; an exception from it is routed to
                    // ECont at the same point.
                    outcome = Source.Invoke.Invoke(run);
                } catch (Exception caught) {
                    Exception error = caught is RuntimeWrappedException wrapped ? (Exception)wrapped.WrappedException : caught;
                    return FSharpFunc<Exception, Point>.InvokeFast(contParams.Aux.ECont, error, point);
                }
                // The continuation is invoked outside the try, so exceptions raised inside it are
                // not redirected to ECont by this method.
                return FSharpFunc<Cell<bool>, Point>.InvokeFast(contParams.Cont, outcome, point);
            }
        }

        [global::System.Serializable]
        internal sealed partial class BlockRunProcess : OptimizedClosures.FSharpFunc<Cell<bool>, Point, Unit> {
            /// <summary>
            /// Fields of BlockRunProcess, a two-argument closure over a Cell&lt;bool&gt; and a
            /// Point; it captures the transact along with the process id and continuation
            /// parameters it was built for.
            /// </summary>
            public Transact<FSharpMap<string, object>> Input;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ProcId ProcId;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ContParams<bool> ContParams;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal BlockRunProcess(Transact<FSharpMap<string, object>> input, ProcId procId, ContParams<bool> contParams) {
                Input = input;
                ProcId = procId;
                ContParams = contParams;
            }
        }
    }
}
