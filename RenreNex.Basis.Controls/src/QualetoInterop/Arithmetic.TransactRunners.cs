/*
 * Runs a transact block's steps as hand-written F# continuation-passing closures, where each Proc
 * body receives a process id, the continuations to resume with and the current simulation point.
 * IntStatsRunner runs a process that yields integer sampling stats. IntStatsWriter stores that
 * value into a Ref through an event, which EventContinuation lifts into a process. TransactRunner
 * runs that write, and then TransactProcessStarter2 and TransactContinuation3 pass the unchanged
 * block to the caller's success continuation. TransactUnitRunner, TransactDeferredStarter and
 * TransactPassThrough repeat this chain for any unit process. Every inner ContParams reuses the
 * caller's Aux, so cancellation and errors reach one set of handlers.
 */
namespace QualetoInterop
{
    using System;
    using Microsoft.FSharp.Core;
    using Simulation.Qualeto;

    using TransactMap = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
    using TransactProcArgs = System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Point>;
    using UnitProcArgs = System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Point>;

    public static partial class Arithmetic
    {
        internal sealed partial class EventContinuation : FSharpFunc<UnitProcArgs, Unit>
        {
            /// <summary>
            /// Runs the pending event at the current point and hands its unit result to Cont. If
            /// cancellation is already active, the event is skipped entirely.
            /// </summary>
            public override Unit Invoke(UnitProcArgs args)
            {
                ContParams<Unit> continuation = args.Item2;
                Point point = args.Item3;
                // The cancellation flag is deactivated before CCont runs, and CCont gets null
                // because F# represents unit as null. The same check opens every Proc body in this
                // file.
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
                }

                Unit result = null;
                Exception error = null;
                // Only the event invocation sits inside try. An exception thrown later by Cont or
                // ECont propagates to the caller and is not routed to ECont.
                try
                {
                    result = this.PendingEvent.Invoke.Invoke(point);
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                if (error == null)
                {
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Cont, result, point);
                }
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(continuation.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Last step of the TransactRunner chain. It passes the captured block, not any computed
        /// value, to the success continuation.
        /// </summary>
        [Serializable]
        internal sealed class TransactContinuation3 : FSharpFunc<TransactProcArgs, Unit>
        {
            /// <summary>
            /// The transact block handed back as this process's result.
            /// </summary>
            public TransactMap Block;

            internal TransactContinuation3(TransactMap block)
            {
                this.Block = block;
            }

            public override Unit Invoke(TransactProcArgs args)
            {
                ContParams<TransactMap> continuation = args.Item2;
                Point point = args.Item3;
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
                }
                return FSharpFunc<TransactMap, Point>.InvokeFast<Unit>(continuation.Cont, this.Block, point);
            }
        }

        /// <summary>
        /// Success continuation for the inner unit process. When that process finishes, this builds
        /// a new Proc that yields Block, reusing the outer process id and the caller's
        /// continuations.
        /// </summary>
        [Serializable]
        internal sealed class TransactProcessStarter2 : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
        {
            public TransactMap Block;
            public ProcId ProcessId;
            /// <summary>
            /// The caller's continuations, so the block result, a cancellation or an error reaches
            /// the code that started TransactRunner.
            /// </summary>
            public ContParams<TransactMap> ContinuationParams;

            internal TransactProcessStarter2(TransactMap block, ProcId processId, ContParams<TransactMap> continuationParams)
            {
                this.Block = block;
                this.ProcessId = processId;
                this.ContinuationParams = continuationParams;
            }

            /// <summary>
            /// value is the unit result of the finished inner process and is not used.
            /// </summary>
            public override Unit Invoke(Unit value, Point point)
            {
                Proc<TransactMap> next = null;
                Exception error = null;
                // A failure while building the Proc goes to ECont at the same point instead of
                // being thrown.
                try
                {
                    next = new Proc<TransactMap>(new TransactContinuation3(this.Block));
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                if (error == null)
                {
                    // Because the block is returned through a Proc and not by calling Cont
                    // directly, TransactContinuation3 checks cancellation once more after the
                    // inner process completes.
                    return next.Invoke.Invoke(new TransactProcArgs(this.ProcessId, this.ContinuationParams, point));
                }
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.ContinuationParams.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Runs Process first and, only if it ends through its success continuation, yields Block.
        /// If Process ends through ECont or CCont, the block is never produced.
        /// </summary>
        [Serializable]
        internal sealed class TransactRunner : FSharpFunc<TransactProcArgs, Unit>
        {
            public TransactMap Block;
            public Proc<Unit> Process;

            internal TransactRunner(TransactMap block, Proc<Unit> process)
            {
                this.Block = block;
                this.Process = process;
            }

            public override Unit Invoke(TransactProcArgs args)
            {
                ProcId processId = args.Item1;
                ContParams<TransactMap> continuation = args.Item2;
                Point point = args.Item3;
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
                }

                // resume is the unit process's success continuation. For example, with the stats
                // write from IntStatsWriter as Process, resume fires right after the Ref is
                // written.
                FSharpFunc<Unit, FSharpFunc<Point, Unit>> resume = new TransactProcessStarter2(this.Block, processId, continuation);
                // Passing the outer Aux means the inner process shares the caller's cancel and
                // error continuations and its process id.
                ContParams<Unit> unitContinuation = new ContParams<Unit>(resume, continuation.Aux);
                return this.Process.Invoke.Invoke(new UnitProcArgs(processId, unitContinuation, point));
            }
        }

        /// <summary>
        /// Success continuation for IntStatsRunner's process. It receives the computed stats,
        /// writes them into StatsRef and then yields Block.
        /// </summary>
        [Serializable]
        internal sealed class IntStatsWriter : OptimizedClosures.FSharpFunc<SamplingStats<int>, Point, Unit>
        {
            public TransactMap Block;
            /// <summary>
            /// Target reference that each computed SamplingStats&lt;int&gt; value overwrites.
            /// </summary>
            public Ref<SamplingStats<int>> StatsRef;
            public ProcId ProcessId;
            public ContParams<TransactMap> ContinuationParams;

            internal IntStatsWriter(TransactMap block, Ref<SamplingStats<int>> statsRef, ProcId processId, ContParams<TransactMap> continuationParams)
            {
                this.Block = block;
                this.StatsRef = statsRef;
                this.ProcessId = processId;
                this.ContinuationParams = continuationParams;
            }

            public override Unit Invoke(SamplingStats<int> stats, Point point)
            {
                Proc<TransactMap> next = null;
                Exception error = null;
                try
                {
                    // The write is built as an Eventive, wrapped into a Proc by EventContinuation
                    // and chained by TransactRunner. Order of control: cancellation check, Ref
                    // write, cancellation check, then the block goes to Cont.
                    Eventive<Unit> write = RefModule.Write<SamplingStats<int>>(stats, this.StatsRef);
                    Proc<Unit> writeProcess = new Proc<Unit>(new EventContinuation(write));
                    next = new Proc<TransactMap>(new TransactRunner(this.Block, writeProcess));
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                if (error == null)
                {
                    // Runs the composed write-then-yield process under the outer process id and
                    // continuations.
                    return next.Invoke.Invoke(new TransactProcArgs(this.ProcessId, this.ContinuationParams, point));
                }
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.ContinuationParams.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Entry step: runs Process to get a SamplingStats&lt;int&gt;, stores it in StatsRef, then
        /// yields Block unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntStatsRunner : FSharpFunc<TransactProcArgs, Unit>
        {
            public TransactMap Block;
            public Ref<SamplingStats<int>> StatsRef;
            public Proc<SamplingStats<int>> Process;

            internal IntStatsRunner(TransactMap block, Ref<SamplingStats<int>> statsRef, Proc<SamplingStats<int>> process)
            {
                this.Block = block;
                this.StatsRef = statsRef;
                this.Process = process;
            }

            public override Unit Invoke(TransactProcArgs args)
            {
                ProcId processId = args.Item1;
                ContParams<TransactMap> continuation = args.Item2;
                Point point = args.Item3;
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
                }

                // writer captures the outer continuation so the block can be returned after the
                // write. The stats value itself never reaches the caller; it is kept only in
                // StatsRef.
                FSharpFunc<SamplingStats<int>, FSharpFunc<Point, Unit>> writer = new IntStatsWriter(this.Block, this.StatsRef, processId, continuation);
                ContParams<SamplingStats<int>> statsContinuation = new ContParams<SamplingStats<int>>(writer, continuation.Aux);
                // The stats process gets a continuation typed for SamplingStats<int> but keeps the
                // caller's Aux, so its errors and cancellation skip the write.
                return this.Process.Invoke.Invoke(new Tuple<ProcId, ContParams<SamplingStats<int>>, Point>(processId, statsContinuation, point));
            }
        }

        /// <summary>
        /// Lifts a unit event into a process step: it runs Step at the current point and continues
        /// with its unit result.
        /// </summary>
        [Serializable]
        internal sealed class UnitEventRelay : FSharpFunc<UnitProcArgs, Unit>
        {
            public Eventive<Unit> Step;

            internal UnitEventRelay(Eventive<Unit> step)
            {
                this.Step = step;
            }

            public override Unit Invoke(UnitProcArgs args)
            {
                ContParams<Unit> continuation = args.Item2;
                Point point = args.Item3;
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
                }

                Unit result = null;
                Exception error = null;
                try
                {
                    // Only Step runs under try; exceptions from the continuations below are not
                    // caught here.
                    result = this.Step.Invoke.Invoke(point);
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                if (error == null)
                {
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Cont, result, point);
                }
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(continuation.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Yields the captured block to the success continuation once the cancellation check
        /// passes.
        /// </summary>
        [Serializable]
        internal sealed class TransactPassThrough : FSharpFunc<TransactProcArgs, Unit>
        {
            public TransactMap Block;

            internal TransactPassThrough(TransactMap block)
            {
                this.Block = block;
            }

            public override Unit Invoke(TransactProcArgs args)
            {
                ContParams<TransactMap> continuation = args.Item2;
                Point point = args.Item3;
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
                }
                return FSharpFunc<TransactMap, Point>.InvokeFast<Unit>(continuation.Cont, this.Block, point);
            }
        }

        /// <summary>
        /// Success continuation used by TransactUnitRunner. When the unit process completes, it
        /// starts a TransactPassThrough so the block is returned through one more cancellation
        /// check.
        /// </summary>
        [Serializable]
        internal sealed class TransactDeferredStarter : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
        {
            public TransactMap Block;
            public ProcId ProcessId;
            public ContParams<TransactMap> ContinuationParams;

            internal TransactDeferredStarter(TransactMap block, ProcId processId, ContParams<TransactMap> continuationParams)
            {
                this.Block = block;
                this.ProcessId = processId;
                this.ContinuationParams = continuationParams;
            }

            public override Unit Invoke(Unit value, Point point)
            {
                Proc<TransactMap> next = null;
                Exception error = null;
                try
                {
                    // A failure building the Proc is reported through ECont at the same point.
                    next = new Proc<TransactMap>(new TransactPassThrough(this.Block));
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                if (error == null)
                {
                    return next.Invoke.Invoke(new TransactProcArgs(this.ProcessId, this.ContinuationParams, point));
                }
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.ContinuationParams.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Runs Process and then yields Block, the same two-stage shape as TransactRunner.
        /// </summary>
        [Serializable]
        internal sealed class TransactUnitRunner : FSharpFunc<TransactProcArgs, Unit>
        {
            public TransactMap Block;
            public Proc<Unit> Process;

            internal TransactUnitRunner(TransactMap block, Proc<Unit> process)
            {
                this.Block = block;
                this.Process = process;
            }

            public override Unit Invoke(TransactProcArgs args)
            {
                ProcId processId = args.Item1;
                ContParams<TransactMap> continuation = args.Item2;
                Point point = args.Item3;
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
                }

                // The unit result of Process is dropped. Only a normal completion of Process
                // reaches TransactDeferredStarter and so yields the block.
                FSharpFunc<Unit, FSharpFunc<Point, Unit>> resume = new TransactDeferredStarter(this.Block, processId, continuation);
                ContParams<Unit> unitContinuation = new ContParams<Unit>(resume, continuation.Aux);
                return this.Process.Invoke.Invoke(new UnitProcArgs(processId, unitContinuation, point));
            }
        }

        [Serializable]
        internal sealed partial class DoubleStatsWriter : OptimizedClosures.FSharpFunc<SamplingStats<double>, Point, Unit>
        {
            /// <summary>
            /// Holds the same roles as IntStatsWriter's fields, for double-valued sampling stats:
            /// the block to return, the Ref to write, and the process id and continuations to
            /// resume with.
            /// </summary>
            public TransactMap Block;
            public Ref<SamplingStats<double>> StatsRef;
            public ProcId ProcessId;
            public ContParams<TransactMap> ContinuationParams;

            internal DoubleStatsWriter(TransactMap block, Ref<SamplingStats<double>> statsRef, ProcId processId, ContParams<TransactMap> continuationParams)
            {
                this.Block = block;
                this.StatsRef = statsRef;
                this.ProcessId = processId;
                this.ContinuationParams = continuationParams;
            }
        }
    }
}
