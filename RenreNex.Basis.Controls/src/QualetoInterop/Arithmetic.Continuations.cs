namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        internal sealed partial class DynamicMapClosure : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, double>
        {
            /// <summary>
            /// Samples in two stages: it reads the NumericValue at the point, turns it into a
            /// Dynamics&lt;double&gt;, and evaluates that dynamics at the same point, so a value
            /// that itself varies over time is resolved at the current point.
            /// </summary>
            public override double Invoke(global::Simulation.Qualeto.Point point)
            {
                NumericValue value = this.Source.Invoke.Invoke(point);

                // The conversion runs on every invocation because the NumericValue can differ from
                // one point to the next.
                global::Simulation.Qualeto.Dynamics<double> dynamics = global::QualetoInterop.Arithmetic.NumericToDynamics(value);

                return dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Point function that ignores its argument; for Value = 2.5 it returns 2.5 at every point.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConstantPointFunction : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, double>
        {
            /// <summary>
            /// Public and mutable, so writing a new number here changes what every later Invoke
            /// returns.
            /// </summary>
            public double Value;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ConstantPointFunction(double value)
            {
                this.Value = value;
            }

            public override double Invoke(global::Simulation.Qualeto.Point point)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Same two-stage sampling as DynamicMapClosure, but the first stage already yields a
        /// double, which DoubleToDynamics lifts back into a dynamics before it is sampled.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DynamicBindClosure : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, double>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Dynamics<double> Source;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal DynamicBindClosure(global::Simulation.Qualeto.Dynamics<double> source)
            {
                this.Source = source;
            }

            public override double Invoke(global::Simulation.Qualeto.Point point)
            {
                // The double taken at this point is the only input to the second stage; Source is
                // not consulted again.
                double value = this.Source.Invoke.Invoke(point);

                // The lifted dynamics is evaluated at the same point, so the point reaches both
                // the source and the converted dynamics.
                global::Simulation.Qualeto.Dynamics<double> dynamics = global::QualetoInterop.Arithmetic.DoubleToDynamics(value);

                return dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Run function that returns the stored NumericValue for any run, usable wherever a
        /// Simulation&lt;NumericValue&gt; body is expected.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConstantRunFunction : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public NumericValue Result;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ConstantRunFunction(NumericValue result)
            {
                this.Result = result;
            }

            /// <summary>
            /// The run argument is not read.
            /// </summary>
            public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
            {
                return this.Result;
            }
        }

        /// <summary>
        /// Entry step that receives the Transact together with the usual ProcId, ContParams and
        /// Point, and starts the conditional process that ConditionalProcess builds from the three
        /// stored pieces.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CancellableProcessStart : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// Simulation evaluated on the branch taken when Condition is true.
            /// </summary>
            public global::Simulation.Qualeto.Simulation<NumericValue> Computation;

            /// <summary>
            /// Simulation evaluated on the branch taken when Condition is false.
            /// </summary>
            public global::Simulation.Qualeto.Simulation<NumericValue> Process;

            /// <summary>
            /// Block that maps a Transact to the Boolean choosing between Computation and Process.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool> Condition;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CancellableProcessStart(global::Simulation.Qualeto.Simulation<NumericValue> computation, global::Simulation.Qualeto.Simulation<NumericValue> process, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool> condition)
            {
                this.Computation = computation;
                this.Process = process;
                this.Condition = condition;
            }

            /// <summary>
            /// Unpacks the four-element tuple and drops the Transact from the tuple passed on,
            /// since ConditionalProcess captures it in the process it builds.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point> args)
            {
                global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact = args.Item1;
                global::Simulation.Qualeto.ProcId pid = args.Item2;
                global::Simulation.Qualeto.ContParams<double> contParams = args.Item3;
                global::Simulation.Qualeto.Point point = args.Item4;

                // A pending cancellation is honoured before any work starts; the flag is cleared
                // so that the cancel continuation fires only once for this request.
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();

                    // The null argument is the F# unit value, so this calls the cancel
                    // continuation with unit and the current point and skips the process
                    // completely.
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
                }

                // Unlike BlockRunGuard, construction here is not wrapped in a try, so an exception
                // thrown while building the process reaches the caller rather than Aux.ECont.
                global::Simulation.Qualeto.Proc<double> process = global::QualetoInterop.Arithmetic.ConditionalProcess(this.Computation, this.Process, this.Condition, transact);

                // Hands the original pid, contParams and point on unchanged, so the built process
                // reports to the same continuations this step received.
                return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>(pid, contParams, point));
            }
        }

        /// <summary>
        /// Proc body that holds all four inputs, including the Transact, and runs the condition
        /// block before deciding which branch to take.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BlockRunGuard : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            public global::Simulation.Qualeto.Simulation<NumericValue> Computation;

            public global::Simulation.Qualeto.Simulation<NumericValue> Process;

            public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool> Condition;

            /// <summary>
            /// Transact against which Condition is run and which the chosen branch later uses as
            /// well.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal BlockRunGuard(global::Simulation.Qualeto.Simulation<NumericValue> computation, global::Simulation.Qualeto.Simulation<NumericValue> process, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool> condition, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact)
            {
                this.Computation = computation;
                this.Process = process;
                this.Condition = condition;
                this.Transact = transact;
            }

            /// <summary>
            /// Order of work: cancellation check, then build the condition process and its
            /// continuation inside a try, then either run it or report the captured error.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point> args)
            {
                global::Simulation.Qualeto.ProcId pid = args.Item1;
                global::Simulation.Qualeto.ContParams<double> contParams = args.Item2;
                global::Simulation.Qualeto.Point point = args.Item3;

                // Checked before the condition block is run, so a cancelled process never
                // evaluates Condition.
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();

                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
                }

                // next stays at its default when construction throws; it is read only when error
                // is null.
                global::Simulation.Qualeto.Proc<double> next = default(global::Simulation.Qualeto.Proc<double>);

                global::System.Exception error = null;

                try
                {
                    // BlockModule.Run binds the Condition block to this Transact and yields a
                    // Proc<bool> whose result selects the branch.
                    global::Simulation.Qualeto.Proc<bool> conditionProc = global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool>(this.Transact, this.Condition);

                    // The condition process is not started here; BlockProcessContinuation starts
                    // it with a continuation that receives the Boolean.
                    next = new global::Simulation.Qualeto.Proc<double>(new global::QualetoInterop.Arithmetic.BlockProcessContinuation(this.Computation, this.Process, this.Transact, conditionProc));
                }
                catch (global::System.Exception ex)
                {
                    // Non-Exception throws reach managed code wrapped in RuntimeWrappedException;
                    // unwrapping hands the inner object to the error continuation instead of the
                    // wrapper.
                    error = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? (global::System.Exception)wrapped.WrappedException : ex;
                }

                // The built process is invoked outside the try, so exceptions raised while it runs
                // are not caught and rerouted by this step.
                if (error == null)
                {
                    return next.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>(pid, contParams, point));
                }

                // Construction failures are reported through Aux.ECont with the unwrapped
                // exception and the current point.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Curried two-argument continuation that receives the condition result and the point, and
        /// then runs the selected branch with the pid and params captured when it was created.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConditionalBranchClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<bool, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
        {
            public global::Simulation.Qualeto.Simulation<NumericValue> Computation;

            public global::Simulation.Qualeto.Simulation<NumericValue> Process;

            /// <summary>
            /// Transact passed to whichever branch is chosen.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;

            /// <summary>
            /// Captured from BlockProcessContinuation so the branch runs under the same process
            /// identity as the condition.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ProcId ProcId;

            /// <summary>
            /// Original double-valued params; the chosen branch finally reports its double through
            /// Params.Cont.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ContParams<double> Params;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ConditionalBranchClosure(global::Simulation.Qualeto.Simulation<NumericValue> computation, global::Simulation.Qualeto.Simulation<NumericValue> process, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, global::Simulation.Qualeto.ProcId pid, global::Simulation.Qualeto.ContParams<double> contParams)
            {
                this.Computation = computation;
                this.Process = process;
                this.Transact = transact;
                this.ProcId = pid;
                this.Params = contParams;
            }

            /// <summary>
            /// This closure is called as the Cont of the Boolean ContParams, so condition is the
            /// value the condition block produced and point is the point at which it finished.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(bool condition, global::Simulation.Qualeto.Point point)
            {
                global::Simulation.Qualeto.Proc<double> next = default(global::Simulation.Qualeto.Proc<double>);

                global::System.Exception error = null;

                try
                {
                    global::Simulation.Qualeto.Proc<NumericValue> branch;

                    global::Simulation.Qualeto.Proc<double> continuation;

                    // true selects Computation and false selects Process; for instance, a
                    // Condition that yields false for a Transact makes the run go through
                    // CancelAwareProcRunner.
                    if (condition)
                    {
                        // Evaluates Computation against the current run as a Proc<NumericValue>.
                        branch = new global::Simulation.Qualeto.Proc<NumericValue>(new global::QualetoInterop.Arithmetic.SimulationRunContinuation2(this.Computation));

                        // Runs the NumericValue branch and turns its result into a double through
                        // a block on the same Transact.
                        continuation = new global::Simulation.Qualeto.Proc<double>(new global::QualetoInterop.Arithmetic.TransactProcessContinuation(this.Transact, branch));
                    }
                    else
                    {
                        // Same kind of evaluation as the true branch, but over Process and through
                        // SimulationContinuation.
                        branch = new global::Simulation.Qualeto.Proc<NumericValue>(new global::QualetoInterop.Arithmetic.SimulationContinuation(this.Process));

                        // The false branch is wrapped by CancelAwareProcRunner with the same
                        // Transact.
                        continuation = new global::Simulation.Qualeto.Proc<double>(new global::QualetoInterop.Arithmetic.CancelAwareProcRunner(this.Transact, branch));
                    }

                    // Only the double-valued continuation is kept; the NumericValue branch lives
                    // inside it.
                    next = continuation;
                }
                catch (global::System.Exception ex)
                {
                    error = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? (global::System.Exception)wrapped.WrappedException : ex;
                }

                // The branch is started with the captured ProcId and Params, not with the Boolean
                // params that delivered the condition, so its double goes to the caller's original
                // Cont.
                if (error == null)
                {
                    return next.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>(this.ProcId, this.Params, point));
                }

                // Errors while building the branch are reported through the original Params' error
                // continuation, which is the same Aux the condition step used.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.Params.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Proc body that runs an already-built condition process and forwards its Boolean result
        /// to ConditionalBranchClosure.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BlockProcessContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            public global::Simulation.Qualeto.Simulation<NumericValue> Computation;

            public global::Simulation.Qualeto.Simulation<NumericValue> Process;

            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;

            /// <summary>
            /// Built by BlockRunGuard from Condition and Transact; invoking it produces the Boolean
            /// that picks the branch.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Proc<bool> ConditionProc;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal BlockProcessContinuation(global::Simulation.Qualeto.Simulation<NumericValue> computation, global::Simulation.Qualeto.Simulation<NumericValue> process, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, global::Simulation.Qualeto.Proc<bool> conditionProc)
            {
                this.Computation = computation;
                this.Process = process;
                this.Transact = transact;
                this.ConditionProc = conditionProc;
            }

            /// <summary>
            /// Works as the bridge between the double-typed proc signature and the bool-typed
            /// condition process.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point> args)
            {
                global::Simulation.Qualeto.ProcId pid = args.Item1;
                global::Simulation.Qualeto.ContParams<double> contParams = args.Item2;
                global::Simulation.Qualeto.Point point = args.Item3;

                // Cancellation is checked again here since it may have been activated between
                // BlockRunGuard and this step.
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();

                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
                }

                // The closure captures pid and contParams so that, once the Boolean arrives, the
                // branch can resume with the original double-valued params.
                global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> onCondition = new global::QualetoInterop.Arithmetic.ConditionalBranchClosure(this.Computation, this.Process, this.Transact, pid, contParams);

                // Reuses contParams.Aux, so cancelling or failing the condition process reaches
                // the caller's own cancel and error continuations.
                global::Simulation.Qualeto.ContParams<bool> conditionParams = new global::Simulation.Qualeto.ContParams<bool>(onCondition, contParams.Aux);

                // Starts the condition process with the same pid and point, replacing only the
                // success continuation.
                return this.ConditionProc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point>(pid, conditionParams, point));
            }
        }

        /// <summary>
        /// Proc&lt;NumericValue&gt; body that evaluates Computation against the Run of the current
        /// point and passes the result to Cont.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SimulationRunContinuation2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<NumericValue>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            public global::Simulation.Qualeto.Simulation<NumericValue> Computation;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SimulationRunContinuation2(global::Simulation.Qualeto.Simulation<NumericValue> computation)
                => this.Computation = computation;

            /// <summary>
            /// The ProcId in the tuple is not read; only params and point matter for a single
            /// synchronous evaluation.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<NumericValue>, global::Simulation.Qualeto.Point> args)
            {
                global::Simulation.Qualeto.ContParams<NumericValue> contParams = args.Item2;

                global::Simulation.Qualeto.Point point = args.Item3;

                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();

                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
                }

                // The simulation is evaluated for the Run that owns the point, not for the point
                // itself.
                global::Simulation.Qualeto.Run run = point.Run;
                NumericValue result = null;
                global::System.Exception error = null;

                try
                {
                    // Exceptions from the simulation are caught so they can be delivered through
                    // ECont instead of unwinding the caller.
                    result = this.Computation.Invoke.Invoke(run);
                }
                catch (global::System.Exception ex)
                {
                    error = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? (global::System.Exception)wrapped.WrappedException : ex;
                }

                // On success the NumericValue is given to Cont together with the unchanged point.
                if (error == null)
                {
                    return global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Cont, result, point);
                }

                // A failed evaluation never reaches Cont; only the error continuation is called.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Curried continuation that receives a NumericValue and a point, turns the value into a
        /// double block, runs that block on the captured Transact, and resumes with the captured
        /// ProcId and Params.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TransactBlockRunner2 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<NumericValue, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
        {
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ProcId ProcId;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ContParams<double> Params;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TransactBlockRunner2(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, global::Simulation.Qualeto.ProcId pid, global::Simulation.Qualeto.ContParams<double> contParams)
            {
                this.Transact = transact;
                this.ProcId = pid;
                this.Params = contParams;
            }

            /// <summary>
            /// Invoked as the Cont of the NumericValue params made by TransactProcessContinuation,
            /// so value is the result of the Computation branch.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(NumericValue value, global::Simulation.Qualeto.Point point)
            {
                global::Simulation.Qualeto.Proc<double> next = default(global::Simulation.Qualeto.Proc<double>);

                global::System.Exception error = null;

                try
                {
                    Boxed<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, double>> deferredBlock = global::QualetoInterop.ClosureFactory.ToBlock<double>(global::QualetoInterop.Arithmetic.ToDoubleSource(value));

                    // Runs the extracted block on this Transact, giving the Proc<double> that
                    // yields the final number.
                    global::Simulation.Qualeto.Proc<double> blockProc = global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, double>(this.Transact, global::QualetoInterop.ArrayOps.GetScalar<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, double>>(deferredBlock));

                    // ProcDelegatingContinuation starts blockProc and routes its double back
                    // through the caller's params.
                    next = new global::Simulation.Qualeto.Proc<double>(new global::QualetoInterop.Arithmetic.ProcDelegatingContinuation(blockProc));
                }
                catch (global::System.Exception ex)
                {
                    error = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? (global::System.Exception)wrapped.WrappedException : ex;
                }

                if (error == null)
                {
                    // Resumes with the captured ProcId and the original double params, so the
                    // block's result reaches the caller's Cont.
                    return next.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>(this.ProcId, this.Params, point));
                }

                // Failures in conversion, boxing or block binding are reported through the
                // captured params' error continuation.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.Params.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Proc&lt;double&gt; body that runs a Proc&lt;NumericValue&gt; and routes its result
        /// through TransactBlockRunner2 so the branch ends up producing a double.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TransactProcessContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Proc<NumericValue> Proc;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TransactProcessContinuation(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, global::Simulation.Qualeto.Proc<NumericValue> proc)
            {
                this.Transact = transact;
                this.Proc = proc;
            }

            /// <summary>
            /// Adapts a double-valued request to a NumericValue-valued process by swapping only the
            /// success continuation.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point> args)
            {
                global::Simulation.Qualeto.ProcId pid = args.Item1;
                global::Simulation.Qualeto.ContParams<double> contParams = args.Item2;
                global::Simulation.Qualeto.Point point = args.Item3;

                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();

                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
                }

                // The runner captures pid and contParams because it is invoked later, from inside
                // the NumericValue process, with nothing but the value and a point.
                global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> onValue = new global::QualetoInterop.Arithmetic.TransactBlockRunner2(this.Transact, pid, contParams);

                // Shares Aux with the caller so cancellation and errors raised inside the
                // NumericValue process go to the caller's handlers.
                global::Simulation.Qualeto.ContParams<NumericValue> valueParams = new global::Simulation.Qualeto.ContParams<NumericValue>(onValue, contParams.Aux);

                // Same pid and point are passed on; only the type of the params changes from
                // double to NumericValue.
                return this.Proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<NumericValue>, global::Simulation.Qualeto.Point>(pid, valueParams, point));
            }
        }

        /// <summary>
        /// Proc&lt;double&gt; body that finishes with a fixed number, passing Value to Cont unless
        /// cancellation is pending.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConstantDoubleContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            public double Value;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ConstantDoubleContinuation(double value)
                => this.Value = value;

            /// <summary>
            /// No error path exists here because nothing is computed; the only outcomes are cancel
            /// or success.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point> args)
            {
                global::Simulation.Qualeto.ContParams<double> contParams = args.Item2;
                global::Simulation.Qualeto.Point point = args.Item3;

                // Even a constant result honours a pending cancellation, which then suppresses the
                // value.
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();

                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
                }

                // For Value = 4.0 this calls Cont with 4.0 and the unchanged point.
                return global::Microsoft.FSharp.Core.FSharpFunc<double, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Cont, this.Value, point);
            }
        }

        /// <summary>
        /// Curried continuation that receives a double and resumes the captured params with it by
        /// way of ConstantDoubleContinuation.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DoubleContinuationClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<double, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ProcId ProcId;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ContParams<double> Params;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal DoubleContinuationClosure(global::Simulation.Qualeto.ProcId pid, global::Simulation.Qualeto.ContParams<double> contParams)
            {
                this.ProcId = pid;
                this.Params = contParams;
            }

            /// <summary>
            /// Called as the Cont of the params that ProcDelegatingContinuation builds, so value is
            /// the double produced by the delegated proc.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(double value, global::Simulation.Qualeto.Point point)
            {
                global::Simulation.Qualeto.Proc<double> next = default(global::Simulation.Qualeto.Proc<double>);

                global::System.Exception error = null;

                try
                {
                    // Wrapping the value in a proc instead of calling Params.Cont directly makes
                    // the value pass through one more cancellation check before delivery.
                    next = new global::Simulation.Qualeto.Proc<double>(new global::QualetoInterop.Arithmetic.ConstantDoubleContinuation(value));
                }
                catch (global::System.Exception ex)
                {
                    error = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? (global::System.Exception)wrapped.WrappedException : ex;
                }

                if (error == null)
                {
                    // Resumes with the ProcId and Params captured earlier, not those the delegated
                    // proc was run with.
                    return next.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>(this.ProcId, this.Params, point));
                }

                // The error branch follows the shared pattern of the other steps; the only work
                // inside the try is the allocation of the wrapper.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.Params.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Proc&lt;double&gt; body that runs another Proc&lt;double&gt; and intercepts its result
        /// through DoubleContinuationClosure before passing it to the original Cont.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcDelegatingContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Proc<double> Proc;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ProcDelegatingContinuation(global::Simulation.Qualeto.Proc<double> proc)
                => this.Proc = proc;

            /// <summary>
            /// The delegated proc gets a fresh ContParams&lt;double&gt; whose Cont is the
            /// interceptor, while the caller's params are kept inside that interceptor.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point> args)
            {
                global::Simulation.Qualeto.ProcId pid = args.Item1;
                global::Simulation.Qualeto.ContParams<double> contParams = args.Item2;
                global::Simulation.Qualeto.Point point = args.Item3;

                // Checked before the delegated proc starts, so a cancelled process never runs the
                // block.
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();

                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
                }

                // Captures pid and the caller's params so the double can be delivered to the
                // caller once the delegated proc finishes.
                global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> onValue = new global::QualetoInterop.Arithmetic.DoubleContinuationClosure(pid, contParams);

                // Aux is shared, so the delegated proc's cancel and error handling are the
                // caller's own.
                global::Simulation.Qualeto.ContParams<double> valueParams = new global::Simulation.Qualeto.ContParams<double>(onValue, contParams.Aux);

                // Both the interceptor and the delegated proc see the same pid and point.
                return this.Proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<double>, global::Simulation.Qualeto.Point>(pid, valueParams, point));
            }
        }

        /// <summary>
        /// Proc&lt;NumericValue&gt; body with the same logic as SimulationRunContinuation2;
        /// ConditionalBranchClosure uses it on the Process branch and the other on the Computation
        /// branch.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SimulationContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<NumericValue>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            public global::Simulation.Qualeto.Simulation<NumericValue> Computation;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SimulationContinuation(global::Simulation.Qualeto.Simulation<NumericValue> computation)
                => this.Computation = computation;

            /// <summary>
            /// Only params and point are read; the ProcId in the tuple is ignored.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<NumericValue>, global::Simulation.Qualeto.Point> args)
            {
                global::Simulation.Qualeto.ContParams<NumericValue> contParams = args.Item2;

                global::Simulation.Qualeto.Point point = args.Item3;

                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();

                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
                }

                // Evaluation uses the Run the point belongs to.
                global::Simulation.Qualeto.Run run = point.Run;
                NumericValue result = null;
                global::System.Exception error = null;

                try
                {
                    // Any exception from the simulation is captured and delivered to ECont below.
                    result = this.Computation.Invoke.Invoke(run);
                }
                catch (global::System.Exception ex)
                {
                    error = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? (global::System.Exception)wrapped.WrappedException : ex;
                }

                if (error == null)
                {
                    // The computed NumericValue continues through Cont at the same point.
                    return global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Cont, result, point);
                }

                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.ECont, error, point);
            }
        }
    }
}
