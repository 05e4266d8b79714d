#nullable disable

using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using TM = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace QualetoInterop
{
    /// <summary>
    /// The per-transact process builders of ProcessBuilders: the block closure hands over the
    /// transact, and the builder constructs the process closure for that step (for example
    /// QueueEntryProcess for an enqueue with a counted block).
    /// </summary>
    public static partial class ProcessBuilders
    {
        /// <summary>
        /// SEIZE (ProcessBuilders.Seize → FacilityBlockFactory → FacilityProcInvoker): waits for the
        /// facility, then passes the transact on.
        /// </summary>
        internal static Proc<TM> SeizeFacility(Facility<FSharpMap<string, object>> facility, TM transact) =>
            new Proc<TM>(new ProcHolder(transact, FacilityModule.Seize(transact, facility)));

        /// <summary>
        /// RELEASE (ProcessBuilders.Release → FacilitySeizeBlockFactory → FacilityHandler).
        /// </summary>
        internal static Proc<TM> SeizeProc(Facility<FSharpMap<string, object>> facility, TM transact) =>
            new Proc<TM>(new TransactPrefixedProcess(transact,
                new Proc<Unit>(new EventiveUnitRunner3(FacilityModule.Release(transact, facility)))));

        /// <summary>
        /// RETURN (Arithmetic.ReturnBlock → ProcessBuilders.Preempt → FacilityReleaseBlockFactory →
        /// FacilityReleaseProcess): gives a preempted facility back.
        /// </summary>
        internal static Proc<TM> ReleaseProc(Facility<FSharpMap<string, object>> facility, TM transact) =>
            new Proc<TM>(new TransactPrefixedProcess(transact,
                new Proc<Unit>(new EventiveUnitRunner3(FacilityModule.Return_(transact, facility)))));

        /// <summary>
        /// PREEMPT with its two mode conditions (FacilityBlockProcessor).
        /// </summary>
        internal static Proc<TM> SeizeIf(Facility<FSharpMap<string, object>> facility, Block<TM, bool> priorityMode,
            Block<TM, bool> removeMode, TM transact) =>
            new Proc<TM>(new TransactBlockContinuation(facility, priorityMode, removeMode, transact));

        /// <summary>
        /// PREEMPT with a transfer block for the preempted owner (FacilityBlockRunner).
        /// </summary>
        internal static Proc<TM> PreemptViaTransfer(string label, Facility<FSharpMap<string, object>> facility,
            Block<TM, bool> priorityMode, Block<TM, bool> removeMode, Block<TM, Unit> transfer, TM transact) =>
            new Proc<TM>(new SafeTransactRunner(label, facility, priorityMode, removeMode, transfer, transact));

        /// <summary>
        /// ENTER (ProcessBuilders.Store → StorageBlockFactory → StorageAcquireProcess): computes the
        /// count for the transact, then enters the storage with it.
        /// </summary>
        internal static Proc<TM> EnterStorageProc(Storage storage, Block<TM, int> countBlock, TM transact) =>
            new Proc<TM>(new StorageRunProcess(storage, countBlock, transact));

        /// <summary>
        /// The entering itself, once the count is known (StorageRunClosure).
        /// </summary>
        internal static Proc<TM> RunStorageSlot(Storage storage, int count, TM transact) =>
            new Proc<TM>(new ContinuationRunClosure(transact, StorageModule.Enter(transact, count, storage)));

        /// <summary>
        /// LEAVE (ProcessBuilders.Retrieve → RetrieveFunc → StorageBlockRunner): computes the count
        /// for the transact, then leaves the storage with it.
        /// </summary>
        internal static Proc<TM> RunStorageBlock(Storage storage, Block<TM, int> countBlock, TM transact) =>
            new Proc<TM>(new BlockRunWithCatch(storage, countBlock, transact));

        /// <summary>
        /// The leaving itself, once the count is known (StorageProcInvoker).
        /// </summary>
        internal static Proc<TM> StorageProc(Storage storage, int count, TM transact) =>
            new Proc<TM>(new ProcInvokeWrapper(transact,
                new Proc<Unit>(new EventiveInvokeClosure(StorageModule.Leave(count, storage)))));

        /// <summary>
        /// QUEUE (ProcessBuilders.Enqueue → EnqueueFunc → QueueProcessClosure): computes the count
        /// for the transact, then enqueues it.
        /// </summary>
        internal static Proc<TM> EnterQueue(Queue queue, Block<TM, int> countBlock, TM transact) =>
            new Proc<TM>(new QueueEntryProcess(queue, countBlock, transact));

        /// <summary>
        /// The enqueueing itself, once the count is known (QueueEnterClosure).
        /// </summary>
        internal static Proc<TM> EnterQueue(Queue queue, int count, TM transact) =>
            new Proc<TM>(new ChainedProcessStart(transact,
                new Proc<Unit>(new EventiveContinuation(QueueModule.Enqueue(transact.TransactId, count, queue)))));

        /// <summary>
        /// DEPART (ProcessBuilders.Dequeue → DequeueFunc → QueueBlockProcess): computes the count
        /// for the transact, then dequeues it.
        /// </summary>
        internal static Proc<TM> EnterQueueByBlock(Queue queue, Block<TM, int> countBlock, TM transact) =>
            new Proc<TM>(new QueueBlockState(queue, countBlock, transact));

        /// <summary>
        /// The dequeueing itself, once the count is known (QueueProcFunc).
        /// </summary>
        internal static Proc<TM> a(Queue queue, int count, TM transact) =>
            new Proc<TM>(new ProcWrapperFunc(transact,
                new Proc<Unit>(new EventiveInvokeFunc(QueueModule.Dequeue(transact.TransactId, count, queue)))));

        /// <summary>
        /// ASSEMBLE (IntSourceBlock → CountToTransactBlock → TransactProcessInvoker): computes the
        /// count for the transact, then assembles (RunBlockContinuation and IntProcessStep).
        /// </summary>
        internal static Proc<TM> RunCountBlock(Block<TM, int> countBlock, TM transact) =>
            new Proc<TM>(new RunBlockContinuation(countBlock, transact));

        /// <summary>
        /// GATHER (AwaitIntBlock): each count block becomes a block that gathers by that count.
        /// </summary>
        [Serializable]
        internal sealed class BlockWrapperFactory : FSharpFunc<Block<TM, int>, Block<TM, TM>>
        {
            internal BlockWrapperFactory()
            {
            }

            public override Block<TM, TM> Invoke(Block<TM, int> countBlock) =>
                new Block<TM, TM>(new GatherBlockInvoker(countBlock));

            internal static readonly BlockWrapperFactory Instance = new BlockWrapperFactory();
        }

        /// <summary>
        /// Block body of GATHER: runs the count block for the transact and then gathers.
        /// </summary>
        [Serializable]
        internal sealed class GatherBlockInvoker : FSharpFunc<Tuple<TM, ProcId, ContParams<TM>, Point>, Unit>
        {
            public Block<TM, int> CountBlock;

            internal GatherBlockInvoker(Block<TM, int> countBlock)
            {
                this.CountBlock = countBlock;
            }

            public override Unit Invoke(Tuple<TM, ProcId, ContParams<TM>, Point> args)
            {
                TM transact = args.Item1;
                ProcId procId = args.Item2;
                ContParams<TM> cont = args.Item3;
                Point point = args.Item4;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                Proc<TM> proc;
                try
                {
                    Proc<int> count = BlockModule.Run<TM, int>(transact, this.CountBlock);
                    proc = new Proc<TM>(new IntProcessStep(transact, count, true));
                }
                catch (Exception ex)
                {
                    Exception error = ex is System.Runtime.CompilerServices.RuntimeWrappedException wrapped
                        ? (Exception)wrapped.WrappedException
                        : ex;
                    return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, error, point);
                }
                return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<TM>, Point>(procId, cont, point));
            }
        }

        /// <summary>
        /// Runs the count process, then assembles (or, for GATHER, gathers) the transact's set by
        /// that count, and passes the transact on.
        /// </summary>
        [Serializable]
        internal sealed class IntProcessStep : FSharpFunc<Tuple<ProcId, ContParams<TM>, Point>, Unit>
        {
            public TM Payload;
            public Proc<int> CountProcess;
            public bool Gather;

            internal IntProcessStep(TM payload, Proc<int> countProcess)
                : this(payload, countProcess, false)
            {
            }

            internal IntProcessStep(TM payload, Proc<int> countProcess, bool gather)
            {
                this.Payload = payload;
                this.CountProcess = countProcess;
                this.Gather = gather;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<TM>, Point> args)
            {
                ProcId procId = args.Item1;
                ContParams<TM> cont = args.Item2;
                Point point = args.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                FSharpFunc<int, FSharpFunc<Point, Unit>> next = new CountedSetStep(this.Payload, this.Gather, procId, cont);
                return this.CountProcess.Invoke.Invoke(new Tuple<ProcId, ContParams<int>, Point>(procId, new ContParams<int>(next, cont.Aux), point));
            }
        }

        [Serializable]
        internal sealed class CountedSetStep : OptimizedClosures.FSharpFunc<int, Point, Unit>
        {
            public TM Payload;
            public bool Gather;
            public ProcId ProcId;
            public ContParams<TM> Params;

            internal CountedSetStep(TM payload, bool gather, ProcId procId, ContParams<TM> contParams)
            {
                this.Payload = payload;
                this.Gather = gather;
                this.ProcId = procId;
                this.Params = contParams;
            }

            public override Unit Invoke(int count, Point point)
            {
                Proc<TM> proc;
                try
                {
                    Proc<Unit> step = this.Gather
                        ? TransactModule.Gather(this.Payload.TransactId, count)
                        : TransactModule.Assemble(this.Payload.TransactId, count);
                    proc = new Proc<TM>(new TransactPrefixedProcess(this.Payload, step));
                }
                catch (Exception ex)
                {
                    Exception error = ex is System.Runtime.CompilerServices.RuntimeWrappedException wrapped
                        ? (Exception)wrapped.WrappedException
                        : ex;
                    return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Params.Aux.ECont, error, point);
                }
                return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<TM>, Point>(this.ProcId, this.Params, point));
            }
        }

        /// <summary>
        /// MATCH (TransactMatchClosure): waits for the matching transact of the set.
        /// </summary>
        internal static Proc<TM> MatchTransactProc(MatchChain chain, TM transact) =>
            new Proc<TM>(new MatchChainProcClosure(chain, transact));

        /// <summary>
        /// The match block run for the transact (MatchChainProcRunner).
        /// </summary>
        internal static Proc<TM> RunMatchChain(MatchChain chain, TM transact) =>
            new Proc<TM>(new GuardedMatchChainRunner(chain, transact));

        /// <summary>
        /// LINK with a model for the unlinked (LinkTransactClosure).
        /// </summary>
        internal static Proc<Transact<T0>> LinkTransactProc<T0>(Simulation<ProcessRef> model, LinkChain<FSharpMap<string, object>> links, Transact<T0> transact) =>
            new Proc<Transact<T0>>(new LinkTransactProcClosure<T0>(model, links, transact));

        /// <summary>
        /// The factory of link blocks over a chain, for LinkChainBlock.
        /// </summary>
        internal static FSharpFunc<LinkChain<FSharpMap<string, object>>, Block<Transact<T0>, Transact<T0>>> CreateLinkBlock<T0>(Simulation<ProcessRef> model) =>
            new LinkBlockFactory<T0>(model);

        /// <summary>
        /// UNLINK by a predicate (TransactFilterClosure).
        /// </summary>
        internal static Proc<TM> LinkTransact(Simulation<ProcessRef> model,
            FSharpFunc<Tuple<TM, TM>, Eventive<bool>> predicate, LinkChain<FSharpMap<string, object>> chain, TM transact) =>
            new Proc<TM>(new GuardedProcessRunner(model, predicate, chain, transact));

        /// <summary>
        /// UNLINK by a count (ChainedBlockRunner).
        /// </summary>
        internal static Proc<TM> RunLinkChain(Simulation<ProcessRef> model, FSharpFunc<TM, Eventive<int>> count,
            LinkChain<FSharpMap<string, object>> chain, TM transact) =>
            new Proc<TM>(new SimulationBlockRunner(model, count, chain, transact));

        /// <summary>
        /// Counts the transact in the counter (CountTransactProc).
        /// </summary>
        internal static Proc<Transact<T0>> IncrementCounter<T0>(TransactCounter counter, Transact<T0> transact) =>
            new Proc<Transact<T0>>(new IncrementCounterProc<T0>(counter, transact));

        /// <summary>
        /// Gives the transact the priority (BlockIndexRunner), as Arithmetic.A(int, transact).
        /// </summary>
        internal static Proc<TM> RunAtIndex(int priority, TM transact) =>
            TransactModule.WithPriority(transact, priority);

        /// <summary>
        /// SPLIT: computes the count for the transact and starts that many copies in the block of
        /// the model (SimulationBlockRunner2).
        /// </summary>
        internal static Proc<TM> SelectBlockProc(Simulation<Block<TM, Unit>> model, Block<TM, int> countBlock, TM transact) =>
            new Proc<TM>(new SafeBlockRunner(model, countBlock, transact));

        /// <summary>
        /// TRANSFER: the transact goes on in the block and does not come back (RunBlockProcess).
        /// </summary>
        internal static Proc<TM> A(Block<TM, Unit> block, TM transact) =>
            ProcModule.Transfer<TM>(BlockModule.Run<TM, Unit>(transact, block));

        /// <summary>
        /// TIMEOUT: runs the block under the timeout; on expiry the transact goes on in the exit
        /// block (TimeoutTransactProcess).
        /// </summary>
        internal static Proc<TM> A(double timeout, Block<TM, TM> block, Block<TM, Unit> exit, TM transact) =>
            new Proc<TM>(new TimeoutBlockProcess(timeout, block, exit, transact));

        /// <summary>
        /// ADVANCE into a model block by a computed time (ParallelProcessStarter).
        /// </summary>
        internal static Proc<TM> TimedTransactProc(BlockNode owner, Simulation<ProcessRef> model,
            FSharpFunc<TM, Eventive<double>> time, TM transact) =>
            new Proc<TM>(new ProcessStarter(owner, model, time, transact));

        internal sealed partial class ProcessHolder
        {
            public TM Transact;
            public Proc<Unit> Process;

            internal ProcessHolder(TM transact, Proc<Unit> process)
            {
                this.Transact = transact;
                this.Process = process;
            }
        }

        /// <summary>
        /// Resumes with the held transact when the unit process has finished.
        /// </summary>
        [Serializable]
        internal sealed class ProcessRunWithIdClosure : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
        {
            public TM Transact;
            public ProcId ProcId;
            public ContParams<TM> Params;

            internal ProcessRunWithIdClosure(TM transact, ProcId procId, ContParams<TM> contParams)
            {
                this.Transact = transact;
                this.ProcId = procId;
                this.Params = contParams;
            }

            public override Unit Invoke(Unit unit, Point point)
            {
                if (this.Params.Aux.Id.CancellationActivated)
                {
                    this.Params.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(this.Params.Aux.CCont, null, point);
                }
                return FSharpFunc<TM, Point>.InvokeFast<Unit>(this.Params.Cont, this.Transact, point);
            }
        }
    }
}
