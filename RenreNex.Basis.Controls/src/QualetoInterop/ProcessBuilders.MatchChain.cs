/*
 * Continuation-passing closures, written as F# function objects, let simulation processes run
 * blocks over transactions whose payload is an FSharpMap<string, object?>. Process-shaped closures
 * take a (ProcId, ContParams, Point) tuple, and block bodies take the transaction as an extra
 * first item. The two OptimizedClosures classes are success continuations that receive an int or
 * unit result plus a Point. One path runs a Proc<int> and feeds the int through
 * ChainedBlockRunner2 into a Block whose body is BlockIndexRunner, which calls RunAtIndex; another
 * runs a Proc<Unit>, then hands the stored transaction back unchanged through UnitProcFactory and
 * TransactContinuation. Every process-shaped Invoke first consumes a pending cancellation and
 * jumps to the cancel continuation.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using QualetoBlocks = Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class ProcessBuilders
    {
        internal sealed partial class ProcessHolder :
            FSharpFunc<Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>, Unit>
        {
            /// <summary>
            /// Runs Process and, once it finishes, continues with a ProcessRunWithIdClosure built
            /// from Transact, this call's id and the caller's parameters.
            /// </summary>
            public override Unit Invoke(Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point> args)
            {
                ProcId procId;
                ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> contParams;
                Point point;
                procId = args.Item1;
                contParams = args.Item2;
                point = args.Item3;
                // A pending cancellation on this process id is consumed here: the flag is cleared
                // and control goes to the cancel continuation CCont with the unit value (null
                // stands for F# Unit) instead of running anything further; the same check opens
                // each process-shaped Invoke below.
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return Microsoft.FSharp.Core.FSharpFunc<Unit, Point>.InvokeFast(
                        contParams.Aux.CCont,
                        null,
                        point);
                }

                // next has the curried unit -> Point -> unit shape that ContParams<Unit> expects
                // as its success continuation.
                FSharpFunc<Unit, FSharpFunc<Point, Unit>> next;
                ContParams<Unit> nextParams;
                next = new ProcessRunWithIdClosure(Transact, procId, contParams);
                // The new parameters reuse the caller's Aux, so the error and cancel continuations
                // and the process id stay shared across the chain; only the success continuation
                // changes.
                nextParams = new ContParams<Unit>(next, contParams.Aux);

                // Control leaves through Process, and the caller's own continuation is reached
                // only through the closure built above.
                return Process.Invoke.Invoke(
                    new Tuple<ProcId, ContParams<Unit>, Point>(procId, nextParams, point));
            }
        }

        /// <summary>
        /// Block body that turns a fixed integer index into the Proc that RunAtIndex returns for
        /// the incoming transaction, so choosing a branch at run time only means building a runner
        /// with a different index.
        /// </summary>
        [Serializable]
        internal sealed class BlockIndexRunner :
            FSharpFunc<Tuple<QualetoBlocks.Transact<FSharpMap<string, object?>>, ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>, Unit>
        {
            /// <summary>
            /// Passed unchanged to RunAtIndex; no range check is made in this class.
            /// </summary>
            public int BlockIndex;

            [DebuggerNonUserCode]
            internal BlockIndexRunner(int blockIndex)
            {
                BlockIndex = blockIndex;
            }

            /// <summary>
            /// This runs as the body of a QualetoBlocks.Block. The transaction comes in as Item1 and is
            /// passed to RunAtIndex, while the caller's continuation parameters are kept as given.
            /// </summary>
            public override Unit Invoke(Tuple<QualetoBlocks.Transact<FSharpMap<string, object?>>, ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point> args)
            {
                QualetoBlocks.Transact<FSharpMap<string, object?>> transact;
                ProcId procId;
                ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> contParams;
                Point point;
                transact = args.Item1;
                procId = args.Item2;
                contParams = args.Item3;
                point = args.Item4;
                // Once a cancellation is cleared here, the block body is skipped entirely and
                // RunAtIndex is never called.
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return Microsoft.FSharp.Core.FSharpFunc<Unit, Point>.InvokeFast(
                        contParams.Aux.CCont,
                        null,
                        point);
                }

                Proc<QualetoBlocks.Transact<FSharpMap<string, object?>>> proc;
                // The Proc is built fresh on each invocation from the current transaction, then
                // run with the caller's id and parameters so its result goes straight to the
                // caller's continuation.
                proc = ProcessBuilders.RunAtIndex(BlockIndex, transact);

                return proc.Invoke.Invoke(
                    new Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>(procId, contParams, point));
            }
        }

        /// <summary>
        /// Success continuation for a Proc&lt;int&gt; whose int is the block index. For example, if
        /// the Proc&lt;int&gt; yields 2, this wraps BlockIndexRunner(2) in a Block, runs it over
        /// Transaction via BlockModule.Run and continues with the stored id and parameters.
        /// </summary>
        [Serializable]
        internal sealed class ChainedBlockRunner2 :
            OptimizedClosures.FSharpFunc<int, Point, Unit>
        {
            /// <summary>
            /// Transaction, ProcIdentity and Params are captured when IntProcContinuation starts
            /// the Proc&lt;int&gt;, because this continuation receives only the index and the
            /// point.
            /// </summary>
            public QualetoBlocks.Transact<FSharpMap<string, object?>> Transaction;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ProcId ProcIdentity;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> Params;

            [DebuggerNonUserCode]
            internal ChainedBlockRunner2(QualetoBlocks.Transact<FSharpMap<string, object?>> transaction, ProcId procIdentity, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> contParams)
            {
                Transaction = transaction;
                ProcIdentity = procIdentity;
                Params = contParams;
            }

            /// <summary>
            /// Unlike the process-shaped closures, this continuation makes no cancellation check
            /// itself.
            /// </summary>
            public override Unit Invoke(int index, Point point)
            {
                Proc<QualetoBlocks.Transact<FSharpMap<string, object?>>> runner = null;
                Exception error = null;

                // Only building the Proc is guarded: an exception here is caught and sent to the
                // error continuation ECont at the same point, while anything thrown during
                // runner.Invoke below is not caught here.
                try
                {
                    runner = Simulation.Qualeto.Blocks.BlockModule.Run<QualetoBlocks.Transact<FSharpMap<string, object?>>, QualetoBlocks.Transact<FSharpMap<string, object?>>>(
                        Transaction,
                        new QualetoBlocks.Block<QualetoBlocks.Transact<FSharpMap<string, object?>>, QualetoBlocks.Transact<FSharpMap<string, object?>>>(
                            new BlockIndexRunner(index)));
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                // runner is non-null on this path, because error stays null only when the
                // assignment in the try completed.
                if (error == null)
                {
                    return runner.Invoke.Invoke(
                        new Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>(ProcIdentity, Params, point));
                }

                return FSharpFunc<Exception, Point>.InvokeFast(
                    Params.Aux.ECont,
                    error,
                    point);
            }
        }

        /// <summary>
        /// Process that runs Process (a Proc&lt;int&gt;) and routes its int result into
        /// ChainedBlockRunner2, so the value it computes picks which block index runs over
        /// Transaction.
        /// </summary>
        [Serializable]
        internal sealed class IntProcContinuation :
            FSharpFunc<Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>, Unit>
        {
            public QualetoBlocks.Transact<FSharpMap<string, object?>> Transaction;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Proc<int> Process;

            [DebuggerNonUserCode]
            internal IntProcContinuation(QualetoBlocks.Transact<FSharpMap<string, object?>> transaction, Proc<int> process)
            {
                Transaction = transaction;
                Process = process;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point> args)
            {
                ProcId procId;
                ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> contParams;
                Point point;
                procId = args.Item1;
                contParams = args.Item2;
                point = args.Item3;
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return Microsoft.FSharp.Core.FSharpFunc<Unit, Point>.InvokeFast(
                        contParams.Aux.CCont,
                        null,
                        point);
                }

                FSharpFunc<int, FSharpFunc<Point, Unit>> next;
                ContParams<int> nextParams;
                // The continuation snapshots procId and contParams from this call, and Aux is
                // reused so cancellation and errors still reach the original caller.
                next = new ChainedBlockRunner2(Transaction, procId, contParams);
                nextParams = new ContParams<int>(next, contParams.Aux);

                return Process.Invoke.Invoke(
                    new Tuple<ProcId, ContParams<int>, Point>(procId, nextParams, point));
            }
        }

        /// <summary>
        /// Stateless F# function from a MatchChain to a Block whose body is MatchChainProcRunner;
        /// the chain is captured now, and the transaction arrives later when the block runs.
        /// </summary>
        [Serializable]
        internal sealed class MatchChainBlockFactory :
            FSharpFunc<QualetoBlocks.MatchChain, QualetoBlocks.Block<QualetoBlocks.Transact<FSharpMap<string, object?>>, QualetoBlocks.Transact<FSharpMap<string, object?>>>>
        {
            [DebuggerNonUserCode]
            internal MatchChainBlockFactory()
            {
            }

            public override QualetoBlocks.Block<QualetoBlocks.Transact<FSharpMap<string, object?>>, QualetoBlocks.Transact<FSharpMap<string, object?>>> Invoke(QualetoBlocks.MatchChain chain)
            {
                // A new MatchChainProcRunner is made for each chain, so each Block keeps its own
                // chain.
                return new QualetoBlocks.Block<QualetoBlocks.Transact<FSharpMap<string, object?>>, QualetoBlocks.Transact<FSharpMap<string, object?>>>(
                    new MatchChainProcRunner(chain));
            }

            /// <summary>
            /// Shared single instance; the class has no fields, so one object serves every call.
            /// </summary>
            internal static readonly MatchChainBlockFactory Instance = new MatchChainBlockFactory();
        }

        /// <summary>
        /// Block body that asks RunMatchChain for a Proc built from the captured chain and the
        /// incoming transaction, then runs it with the caller's id and parameters.
        /// </summary>
        [Serializable]
        internal sealed class MatchChainProcRunner :
            FSharpFunc<Tuple<QualetoBlocks.Transact<FSharpMap<string, object?>>, ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>, Unit>
        {
            public QualetoBlocks.MatchChain Chain;

            [DebuggerNonUserCode]
            internal MatchChainProcRunner(QualetoBlocks.MatchChain chain)
            {
                Chain = chain;
            }

            public override Unit Invoke(Tuple<QualetoBlocks.Transact<FSharpMap<string, object?>>, ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point> args)
            {
                QualetoBlocks.Transact<FSharpMap<string, object?>> transact;
                ProcId procId;
                ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> contParams;
                Point point;
                transact = args.Item1;
                procId = args.Item2;
                contParams = args.Item3;
                point = args.Item4;
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return Microsoft.FSharp.Core.FSharpFunc<Unit, Point>.InvokeFast(
                        contParams.Aux.CCont,
                        null,
                        point);
                }

                Proc<QualetoBlocks.Transact<FSharpMap<string, object?>>> proc;
                // Built anew on each run, so each transaction gets its own Proc from the same
                // Chain.
                proc = ProcessBuilders.RunMatchChain(Chain, transact);

                return proc.Invoke.Invoke(
                    new Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>(procId, contParams, point));
            }
        }

        /// <summary>
        /// Process form of a match-chain step with both chain and transaction fixed at
        /// construction: it builds a Block around TransactMatchClosure(Chain), runs it over
        /// Transaction via BlockModule.Run, and sends construction errors to the error
        /// continuation.
        /// </summary>
        [Serializable]
        internal sealed class GuardedMatchChainRunner :
            FSharpFunc<Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>, Unit>
        {
            public QualetoBlocks.MatchChain Chain;

            public QualetoBlocks.Transact<FSharpMap<string, object?>> Transaction;

            [DebuggerNonUserCode]
            internal GuardedMatchChainRunner(QualetoBlocks.MatchChain chain, QualetoBlocks.Transact<FSharpMap<string, object?>> transaction)
            {
                Chain = chain;
                Transaction = transaction;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point> args)
            {
                ProcId procId;
                ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> contParams;
                Point point;
                procId = args.Item1;
                contParams = args.Item2;
                point = args.Item3;
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return Microsoft.FSharp.Core.FSharpFunc<Unit, Point>.InvokeFast(
                        contParams.Aux.CCont,
                        null,
                        point);
                }

                Proc<QualetoBlocks.Transact<FSharpMap<string, object?>>> runner = null;
                Exception error = null;

                // As in ChainedBlockRunner2, an exception raised while building the runner goes to
                // ECont, but one raised while running it is not caught here.
                try
                {
                    runner = Simulation.Qualeto.Blocks.BlockModule.Run<QualetoBlocks.Transact<FSharpMap<string, object?>>, QualetoBlocks.Transact<FSharpMap<string, object?>>>(
                        Transaction,
                        new QualetoBlocks.Block<QualetoBlocks.Transact<FSharpMap<string, object?>>, QualetoBlocks.Transact<FSharpMap<string, object?>>>(
                            new TransactMatchClosure(Chain)));
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                if (error == null)
                {
                    return runner.Invoke.Invoke(
                        new Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>(procId, contParams, point));
                }

                return FSharpFunc<Exception, Point>.InvokeFast(
                    contParams.Aux.ECont,
                    error,
                    point);
            }
        }

        /// <summary>
        /// Process that yields the captured Transaction unchanged after the cancellation check, by
        /// calling the success continuation Cont with it at the current point.
        /// </summary>
        [Serializable]
        internal sealed class TransactContinuation :
            FSharpFunc<Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public QualetoBlocks.Transact<FSharpMap<string, object?>> Transaction;

            [DebuggerNonUserCode]
            internal TransactContinuation(QualetoBlocks.Transact<FSharpMap<string, object?>> transaction)
            {
                Transaction = transaction;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point> args)
            {
                ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> contParams;
                Point point;
                // The process id in Item1 is not read, since nothing further is started with it.
                contParams = args.Item2;
                point = args.Item3;
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return Microsoft.FSharp.Core.FSharpFunc<Unit, Point>.InvokeFast(
                        contParams.Aux.CCont,
                        null,
                        point);
                }

                return FSharpFunc<QualetoBlocks.Transact<FSharpMap<string, object?>>, Point>.InvokeFast(
                    contParams.Cont,
                    Transaction,
                    point);
            }
        }

        /// <summary>
        /// Success continuation for a Proc&lt;Unit&gt;: when the unit result arrives, it builds a
        /// Proc around TransactContinuation and runs it with the captured id and parameters, so the
        /// caller finally receives Transaction.
        /// </summary>
        [Serializable]
        internal sealed class UnitProcFactory :
            OptimizedClosures.FSharpFunc<Unit, Point, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public QualetoBlocks.Transact<FSharpMap<string, object?>> Transaction;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ProcId ProcIdentity;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> Params;

            [DebuggerNonUserCode]
            internal UnitProcFactory(QualetoBlocks.Transact<FSharpMap<string, object?>> transaction, ProcId procIdentity, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> contParams)
            {
                Transaction = transaction;
                ProcIdentity = procIdentity;
                Params = contParams;
            }

            /// <summary>
            /// Like ChainedBlockRunner2, this continuation makes no cancellation check itself; the
            /// check happens inside TransactContinuation when the built Proc runs.
            /// </summary>
            public override Unit Invoke(Unit unit, Point point)
            {
                Proc<QualetoBlocks.Transact<FSharpMap<string, object?>>> runner = null;
                Exception error = null;

                // The try covers only the Proc constructor; a failure there reaches ECont at the
                // same point instead of propagating.
                try
                {
                    runner = new Proc<QualetoBlocks.Transact<FSharpMap<string, object?>>>(
                        new TransactContinuation(Transaction));
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                if (error == null)
                {
                    return runner.Invoke.Invoke(
                        new Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>(ProcIdentity, Params, point));
                }

                return FSharpFunc<Exception, Point>.InvokeFast(
                    Params.Aux.ECont,
                    error,
                    point);
            }
        }

        /// <summary>
        /// Runs Process (a Proc&lt;Unit&gt;) for its effect, then returns Transaction to the
        /// caller, so control passes from here through Process, UnitProcFactory and
        /// TransactContinuation to the caller's Cont.
        /// </summary>
        [Serializable]
        internal sealed class ProcStartContinuation :
            FSharpFunc<Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public QualetoBlocks.Transact<FSharpMap<string, object?>> Transaction;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Proc<Unit> Process;

            [DebuggerNonUserCode]
            internal ProcStartContinuation(QualetoBlocks.Transact<FSharpMap<string, object?>> transaction, Proc<Unit> process)
            {
                Transaction = transaction;
                Process = process;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point> args)
            {
                ProcId procId;
                ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>> contParams;
                Point point;
                procId = args.Item1;
                contParams = args.Item2;
                point = args.Item3;
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return Microsoft.FSharp.Core.FSharpFunc<Unit, Point>.InvokeFast(
                        contParams.Aux.CCont,
                        null,
                        point);
                }

                FSharpFunc<Unit, FSharpFunc<Point, Unit>> next;
                ContParams<Unit> nextParams;
                // The id and parameters from this call are captured, so the result is delivered to
                // this caller after Process completes.
                next = new UnitProcFactory(Transaction, procId, contParams);
                nextParams = new ContParams<Unit>(next, contParams.Aux);

                return Process.Invoke.Invoke(
                    new Tuple<ProcId, ContParams<Unit>, Point>(procId, nextParams, point));
            }
        }

        [Serializable]
        internal sealed partial class MatchChainProcClosure :
            FSharpFunc<Tuple<ProcId, ContParams<QualetoBlocks.Transact<FSharpMap<string, object?>>>, Point>, Unit>
        {
            /// <summary>
            /// Chain and Input are set once in the constructor and hold the match chain and the
            /// transaction it is applied to.
            /// </summary>
            public QualetoBlocks.MatchChain Chain;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public QualetoBlocks.Transact<FSharpMap<string, object?>> Input;

            [DebuggerNonUserCode]
            internal MatchChainProcClosure(QualetoBlocks.MatchChain chain, QualetoBlocks.Transact<FSharpMap<string, object?>> input)
            {
                Chain = chain;
                Input = input;
            }
        }
    }
}
