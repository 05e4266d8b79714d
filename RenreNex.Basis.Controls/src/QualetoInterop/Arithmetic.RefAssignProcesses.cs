/*
 * Builds continuation-passing simulation processes that run a statistics-producing process, store
 * its result into a reference cell, and then resume the caller with a stored transaction. Each
 * closure that takes a (process id, continuation parameters, time point) tuple first consumes any
 * pending cancellation by clearing the flag and calling the cancel continuation. The composing
 * closures run an inner process with a fresh ContParams whose success continuation is the next
 * closure, while sharing the same Aux and so the same cancel and error handlers. The timing path
 * runs RefTimingIntAssignProcess, TimingStatsWriter, EventiveStepRunner inside UnitProcStarter,
 * then TransactProcStarter and TransactContinuation5, which hands the transaction to the original
 * success continuation. Failures raised while a step is being built go to the error continuation
 * instead of escaping.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop {
    public static partial class Arithmetic {
        internal sealed partial class DoubleStatsWriter : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Simulation.Qualeto.SamplingStats<double>, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Continuation that receives the sampled statistics at time pt. It turns the write of
            /// stats into StatsRef into an Eventive and lifts it into a Proc&lt;Unit&gt; through
            /// UnitEventRelay. It then wraps that with Block into a transaction process through
            /// TransactUnitRunner. Finally it runs the result under the ProcessId and
            /// ContinuationParams captured when the sampling process started, so the write step
            /// resumes that same caller and shares its cancel and error continuations.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.SamplingStats<double> stats, global::Simulation.Qualeto.Point pt) {
                // process stays null if construction throws; it is only dereferenced on the ex ==
                // null branch, so the null never reaches Invoke.
                global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> process = null;
                Exception ex = null;
                Proc<Unit> writeProcess;
                Eventive<Unit> writeEvent;
                // Only building the write event and the process objects sits inside the try; the
                // final Invoke is outside it, so failures raised while the built process runs are
                // not caught by this handler.
                try {
                    writeEvent = RefModule.Write(stats, this.StatsRef);
                    writeProcess = new global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit>(new global::QualetoInterop.Arithmetic.UnitEventRelay(writeEvent));
                    process = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.TransactUnitRunner(this.Block, writeProcess));
                }
                catch (Exception thrown) {
                    // A RuntimeWrappedException carries a thrown value that is not a
                    // System.Exception; the handler unwraps it so the error continuation receives
                    // the inner object rather than the wrapper.
                    Exception unwrapped = thrown is global::System.Runtime.CompilerServices.RuntimeWrappedException ? (Exception)((global::System.Runtime.CompilerServices.RuntimeWrappedException)thrown).WrappedException : thrown;
                    ex = unwrapped;
                }
                if (ex == null) {
                    // Runs the composed process as if the original caller had started it: same
                    // process id, same continuation parameters, current time point.
                    return process.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(this.ProcessId, this.ContinuationParams, pt));
                }
                // InvokeFast calls the curried error continuation with the exception and the time
                // point in a single call; the failure is reported through the process chain rather
                // than rethrown.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.ContinuationParams.Aux.ECont, ex, pt);
            }
        }
        /// <summary>
        /// Process body that evaluates StatsProc and, once that yields a
        /// SamplingStats&lt;double&gt;, hands the value to DoubleStatsWriter, which stores it in
        /// StatsRef and continues with the transaction.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RefSamplingDoubleAssignProcess : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Transaction passed to DoubleStatsWriter when the success continuation is built.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;
            /// <summary>
            /// Reference cell given to RefModule.Write together with the value that StatsProc
            /// produces.
            /// </summary>
            public global::Simulation.Qualeto.Ref<global::Simulation.Qualeto.SamplingStats<double>> StatsRef;
            /// <summary>
            /// Inner process evaluated first; its result becomes the value written into StatsRef.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.SamplingStats<double>> StatsProc;

            /// <summary>
            /// Captures the three values a run needs; nothing is evaluated until Invoke.
            /// </summary>
            internal RefSamplingDoubleAssignProcess(Transact<FSharpMap<string, object>> transaction, Ref<SamplingStats<double>> statsRef, Proc<SamplingStats<double>> statsProc) : base() {
                this.Transaction = transaction;
                this.StatsRef = statsRef;
                this.StatsProc = statsProc;
            }

            /// <summary>
            /// Called by the process runtime with (parent id, continuation parameters, time point).
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> input) {
                global::Simulation.Qualeto.ProcId parentId = input.Item1;
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> cp = input.Item2;
                global::Simulation.Qualeto.Point pt = input.Item3;
                // A pending cancellation is consumed here: the flag is cleared before the cancel
                // continuation runs, so later checks on the same id see it as inactive. In that
                // case no statistics are computed or written.
                if (cp.Aux.Id.CancellationActivated) {
                    cp.Aux.Id.DeactivateCancellation();
                    // F# represents unit as null, so null is the unit argument passed to CCont.
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp.Aux.CCont, null, pt);
                }
                // Success continuation for StatsProc; it captures parentId and cp, so after the
                // write control returns to this process's caller and not to StatsProc's own frame.
                global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.SamplingStats<double>, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> cont = new global::QualetoInterop.Arithmetic.DoubleStatsWriter(this.Transaction, this.StatsRef, parentId, cp);
                // The new ContParams changes only the success continuation and the result type;
                // cp.Aux is shared, so cancellation and errors inside StatsProc reach the same
                // handlers as this process.
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.SamplingStats<double>> cp_ = new global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.SamplingStats<double>>(cont, cp.Aux);
                // Control passes to StatsProc; this call returns whatever the inner chain returns.
                return this.StatsProc.Invoke.Invoke(new Tuple<ProcId, ContParams<SamplingStats<double>>, Point>(parentId, cp_, pt));
            }
        }
        /// <summary>
        /// Proc&lt;Unit&gt; body that runs one Eventive action at the current time point and passes
        /// its unit result on. An exception from the action becomes a call to the error
        /// continuation. On the timing path it carries the write into TimingStatsRef.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EventiveStepRunner : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Eventive run synchronously at the time point given to Invoke.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> Action;

            internal EventiveStepRunner(Eventive<Unit> action) : base() {
                this.Action = action;
            }

            /// <summary>
            /// Item1, the process id, is not read, because the action neither starts nor resumes
            /// another process.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point> input) {
                global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> cp1 = input.Item2;
                global::Simulation.Qualeto.Point pt1 = input.Item3;
                // The cancellation check happens before the action, so a cancelled process skips
                // its effect entirely.
                if (cp1.Aux.Id.CancellationActivated) {
                    cp1.Aux.Id.DeactivateCancellation();
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp1.Aux.CCont, null, pt1);
                }
                global::Microsoft.FSharp.Core.Unit u = null;
                Exception ex = null;
                try {
                    // The action itself runs inside the try, so a failure of the write is caught
                    // here and routed to ECont rather than propagating.
                    u = this.Action.Invoke.Invoke(pt1);
                }
                catch (Exception thrown) {
                    Exception unwrapped = thrown is global::System.Runtime.CompilerServices.RuntimeWrappedException ? (Exception)((global::System.Runtime.CompilerServices.RuntimeWrappedException)thrown).WrappedException : thrown;
                    ex = unwrapped;
                }
                if (ex == null) {
                    // On success the unit result goes to the success continuation at the same pt1,
                    // so no simulated time passes between the action and the next step.
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp1.Cont, u, pt1);
                }
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp1.Aux.ECont, ex, pt1);
            }
        }
        /// <summary>
        /// Final step of the timing chain: it ignores any incoming value and completes the process
        /// by returning the captured Transaction.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TransactContinuation5 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Value this step yields as the process result.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;

            internal TransactContinuation5(Transact<FSharpMap<string, object>> transaction) : base() {
                this.Transaction = transaction;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> input) {
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> cp = input.Item2;
                global::Simulation.Qualeto.Point pt = input.Item3;
                // Catches a cancellation requested while earlier steps ran, just before the
                // transaction would be returned; in that case the success continuation is never
                // called.
                if (cp.Aux.Id.CancellationActivated) {
                    cp.Aux.Id.DeactivateCancellation();
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp.Aux.CCont, null, pt);
                }
                // Passes the stored transaction, not anything taken from the input tuple, to the
                // success continuation.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp.Cont, this.Transaction, pt);
            }
        }
        /// <summary>
        /// Unit continuation run after the write step. On receiving unit it builds a
        /// transaction-yielding process from TransactContinuation5 and runs it with the caller's
        /// captured id and continuation parameters.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TransactProcStarter : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Transaction that the final step returns to the caller.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;
            /// <summary>
            /// Parent process id captured in UnitProcStarter.Invoke, reused so the last step runs
            /// under the same id.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ProcId ProcessId;
            /// <summary>
            /// Caller's continuation parameters; their Cont finally receives Transaction, and their
            /// Aux.ECont receives construction failures.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> ContinuationParams;

            internal TransactProcStarter(Transact<FSharpMap<string, object>> transaction, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> continuationParams) : base() {
                this.Transaction = transaction;
                this.ProcessId = processId;
                this.ContinuationParams = continuationParams;
            }

            /// <summary>
            /// s1 is the unit result of the preceding step and is not used; only pt1 carries
            /// forward.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Core.Unit s1, global::Simulation.Qualeto.Point pt1) {
                global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> s_ = null;
                Exception ex = null;
                try {
                    // Only the construction of the final process is guarded by the try; the run on
                    // the success branch is outside it.
                    s_ = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.TransactContinuation5(this.Transaction));
                }
                catch (Exception thrown) {
                    Exception unwrapped = thrown is global::System.Runtime.CompilerServices.RuntimeWrappedException ? (Exception)((global::System.Runtime.CompilerServices.RuntimeWrappedException)thrown).WrappedException : thrown;
                    ex = unwrapped;
                }
                if (ex == null) {
                    // Runs the final step at pt1 with the original id and continuation parameters,
                    // completing the chain.
                    return s_.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(this.ProcessId, this.ContinuationParams, pt1));
                }
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.ContinuationParams.Aux.ECont, ex, pt1);
            }
        }
        /// <summary>
        /// Sequencing step: it runs UnitProc first and, once that completes, continues with
        /// TransactProcStarter, so the combined process yields Transaction after UnitProc's effect
        /// has happened.
        /// </summary>
        [global::System.Serializable]
        internal sealed class UnitProcStarter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;
            /// <summary>
            /// Step run before the transaction is returned; on the timing path it is the
            /// EventiveStepRunner that performs the write.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> UnitProc;

            internal UnitProcStarter(Transact<FSharpMap<string, object>> transaction, Proc<Unit> unitProc) : base() {
                this.Transaction = transaction;
                this.UnitProc = unitProc;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> input) {
                global::Simulation.Qualeto.ProcId parentId = input.Item1;
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> cp = input.Item2;
                global::Simulation.Qualeto.Point pt = input.Item3;
                // If cancellation is pending, neither UnitProc nor the transaction return runs.
                if (cp.Aux.Id.CancellationActivated) {
                    cp.Aux.Id.DeactivateCancellation();
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp.Aux.CCont, null, pt);
                }
                // The continuation captures parentId and cp, so when UnitProc finishes, control
                // goes back to this process's caller carrying Transaction.
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> cont = new global::QualetoInterop.Arithmetic.TransactProcStarter(this.Transaction, parentId, cp);
                // Only the success continuation and the result type change; the shared Aux keeps
                // cancel and error handling identical across both steps.
                global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> cp_ = new global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>(cont, cp.Aux);
                // Starts UnitProc under the parent's id; its completion triggers
                // TransactProcStarter at whatever time point UnitProc finishes.
                return this.UnitProc.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(parentId, cp_, pt));
            }
        }
        /// <summary>
        /// Continuation that receives the TimingStats&lt;int&gt; produced by TimingProc and builds
        /// the write-then-return-transaction process.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsWriter : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Transaction that the built process finally yields to the caller.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;
            /// <summary>
            /// Reference cell whose write is built into an Eventive in Invoke.
            /// </summary>
            public global::Simulation.Qualeto.Ref<global::Simulation.Qualeto.TimingStats<int>> TimingStatsRef;
            /// <summary>
            /// Parent process id captured by RefTimingIntAssignProcess; the composed process runs
            /// under it.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ProcId ProcessId;
            /// <summary>
            /// Caller's continuation parameters; they receive either the transaction or a
            /// construction failure.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> ContinuationParams;

            internal TimingStatsWriter(Transact<FSharpMap<string, object>> transaction, Ref<TimingStats<int>> timingStatsRef, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> continuationParams) : base() {
                this.Transaction = transaction;
                this.TimingStatsRef = timingStatsRef;
                this.ProcessId = processId;
                this.ContinuationParams = continuationParams;
            }

            /// <summary>
            /// Builds the chain write Eventive, then EventiveStepRunner as Proc&lt;Unit&gt;, then
            /// UnitProcStarter with Transaction, and runs it. The write runs first and, after it
            /// succeeds, the caller's success continuation receives Transaction at the same time
            /// point.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.TimingStats<int> stats, global::Simulation.Qualeto.Point pt) {
                global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> process = null;
                Exception ex = null;
                Proc<Unit> writeProcess;
                Eventive<Unit> writeEvent;
                try {
                    // The Eventive returned here is executed later, when EventiveStepRunner
                    // invokes it at the time point it receives.
                    writeEvent = RefModule.Write(stats, this.TimingStatsRef);
                    writeProcess = new global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit>(new global::QualetoInterop.Arithmetic.EventiveStepRunner(writeEvent));
                    process = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.UnitProcStarter(this.Transaction, writeProcess));
                }
                catch (Exception thrown) {
                    Exception unwrapped = thrown is global::System.Runtime.CompilerServices.RuntimeWrappedException ? (Exception)((global::System.Runtime.CompilerServices.RuntimeWrappedException)thrown).WrappedException : thrown;
                    ex = unwrapped;
                }
                if (ex == null) {
                    // Runs the composed process as if the original caller had started it, reusing
                    // the captured id and continuation parameters.
                    return process.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(this.ProcessId, this.ContinuationParams, pt));
                }
                // A failure while building the chain goes to the caller's error continuation, and
                // nothing is written.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.ContinuationParams.Aux.ECont, ex, pt);
            }
        }
        /// <summary>
        /// Process body for the timing path: it evaluates TimingProc and passes its
        /// TimingStats&lt;int&gt; to TimingStatsWriter, which stores the value and completes with
        /// Transaction.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RefTimingIntAssignProcess : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Transaction handed to TimingStatsWriter and eventually returned to the caller.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;
            /// <summary>
            /// Reference cell that TimingStatsWriter writes the computed timing statistics into.
            /// </summary>
            public global::Simulation.Qualeto.Ref<global::Simulation.Qualeto.TimingStats<int>> TimingStatsRef;
            /// <summary>
            /// Inner process evaluated first; its result becomes the value written.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.TimingStats<int>> TimingProc;

            internal RefTimingIntAssignProcess(Transact<FSharpMap<string, object>> transaction, Ref<TimingStats<int>> timingStatsRef, Proc<TimingStats<int>> timingProc) : base() {
                this.Transaction = transaction;
                this.TimingStatsRef = timingStatsRef;
                this.TimingProc = timingProc;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> input) {
                global::Simulation.Qualeto.ProcId parentId = input.Item1;
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> cp = input.Item2;
                global::Simulation.Qualeto.Point pt = input.Item3;
                // A pending cancellation is cleared and reported through CCont before TimingProc
                // starts, so no statistics are computed.
                if (cp.Aux.Id.CancellationActivated) {
                    cp.Aux.Id.DeactivateCancellation();
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp.Aux.CCont, null, pt);
                }
                // The continuation captures parentId and cp, so the write and the transaction
                // return happen on behalf of this process's caller.
                global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> cont = new global::QualetoInterop.Arithmetic.TimingStatsWriter(this.Transaction, this.TimingStatsRef, parentId, cp);
                // Shares cp.Aux with TimingProc, so a cancellation or error inside TimingProc
                // reaches this process's handlers.
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.TimingStats<int>> cp_ = new global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.TimingStats<int>>(cont, cp.Aux);
                // Control passes to TimingProc; the rest of the chain runs from its success
                // continuation.
                return this.TimingProc.Invoke.Invoke(new Tuple<ProcId, ContParams<TimingStats<int>>, Point>(parentId, cp_, pt));
            }
        }
        /// <summary>
        /// Proc&lt;Unit&gt; body with the same behaviour as EventiveStepRunner: a cancellation
        /// check, then one Eventive run at the current time point, with its failure routed to
        /// ECont.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EventiveStepHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Eventive invoked synchronously at the time point given to Invoke.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> Action;

            internal EventiveStepHandler(Eventive<Unit> action) : base() {
                this.Action = action;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point> input) {
                global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> cp1 = input.Item2;
                global::Simulation.Qualeto.Point pt1 = input.Item3;
                // Clearing the flag before calling CCont consumes the cancellation, so the action
                // does not run.
                if (cp1.Aux.Id.CancellationActivated) {
                    cp1.Aux.Id.DeactivateCancellation();
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp1.Aux.CCont, null, pt1);
                }
                global::Microsoft.FSharp.Core.Unit u = null;
                Exception ex = null;
                try {
                    // Failures of the action are caught here and passed on, so the process runtime
                    // sees them through ECont rather than as a thrown exception.
                    u = this.Action.Invoke.Invoke(pt1);
                }
                catch (Exception thrown) {
                    Exception unwrapped = thrown is global::System.Runtime.CompilerServices.RuntimeWrappedException ? (Exception)((global::System.Runtime.CompilerServices.RuntimeWrappedException)thrown).WrappedException : thrown;
                    ex = unwrapped;
                }
                if (ex == null) {
                    // The unit result goes to the success continuation at the unchanged time
                    // point.
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp1.Cont, u, pt1);
                }
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp1.Aux.ECont, ex, pt1);
            }
        }
        /// <summary>
        /// Terminal step that, unless cancelled, completes the process with the captured
        /// Transaction and ignores any incoming value.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TransactContinuationInvoker : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Value passed to the success continuation as the process result.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;

            internal TransactContinuationInvoker(Transact<FSharpMap<string, object>> transaction) : base() {
                this.Transaction = transaction;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> input) {
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> cp = input.Item2;
                global::Simulation.Qualeto.Point pt = input.Item3;
                // A pending cancellation is consumed here, and the transaction is then never
                // delivered.
                if (cp.Aux.Id.CancellationActivated) {
                    cp.Aux.Id.DeactivateCancellation();
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp.Aux.CCont, null, pt);
                }
                // Hands the stored transaction to the success continuation at the current time
                // point.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cp.Cont, this.Transaction, pt);
            }
        }
        [global::System.Serializable]
        internal sealed partial class SafeProcStarter : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Transaction captured together with the caller's ProcessId and ContinuationParams,
            /// the same triple that TransactProcStarter holds.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ProcId ProcessId;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> ContinuationParams;

            /// <summary>
            /// Stores the transaction, the parent process id and the continuation parameters;
            /// nothing runs at construction.
            /// </summary>
            internal SafeProcStarter(Transact<FSharpMap<string, object>> input, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> continuationParams) : base() {
                this.Input = input;
                this.ProcessId = processId;
                this.ContinuationParams = continuationParams;
            }
        }
    }
}
