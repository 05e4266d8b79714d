/*
 * Continuation-passing closures move a transaction through a simulation model.
 * SimulationBlockRunner builds a Proc that resolves a ProcessRef from the model. It then applies a
 * handler to the transaction and passes the chain, the transaction, the ProcessRef's deferred
 * block and the handler's count into an UnlinkContinuation, which runs under the caller's ProcId
 * and continuations. Each Invoke here that takes a ProcId, ContParams and Point tuple first checks
 * the cancellation flag on ContParams.Aux.Id; if it is set, it clears the flag and calls CCont
 * instead of doing its work. Where a step builds or evaluates something inside a try block, a
 * thrown exception goes to Aux.ECont instead of propagating. Continuations created along the way
 * reuse the caller's Aux, so the whole chain shares one set of cancel and error handlers.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace QualetoInterop
{
    public static partial class ProcessBuilders
    {
        internal sealed partial class StartProcessClosure : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
        {
            /// <summary>
            /// Used as the success continuation of CancellableProcessInvoker, so it runs once the
            /// process body has finished. It ignores the unit result, builds a Proc from the stored
            /// Input via TransactContinuation3, and runs it with the stored ProcId and ContParams
            /// at point bi, so the original caller's Cont receives the outcome. It does not check
            /// cancellation itself.
            /// </summary>
            public override Unit Invoke(Unit bh, Point bi)
            {
                // bj keeps its default unless construction succeeds; the later null test on the
                // captured exception ensures bj is only invoked when it was actually assigned.
                Proc<Transact<FSharpMap<string, object>>> bj, bk = default;
                bj = bk;
                Exception bl = default, bm;
                try
                {
                    bj = new Proc<Transact<FSharpMap<string, object>>>(new TransactContinuation3(Input));
                }
                catch (Exception bo)
                {
                    // Objects thrown that do not derive from Exception arrive wrapped in
                    // RuntimeWrappedException; unwrapping hands the originally thrown object on to
                    // the error continuation.
                    object bn = (!(bo is RuntimeWrappedException)) ? bo : ((RuntimeWrappedException)bo).WrappedException;
                    bm = (Exception)bn;
                    bl = bm;
                }
                bm = bl;
                if (bm == null)
                {
                    bk = bj;
                    return bk.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(ProcId, ContParams, bi));
                }
                // Construction failed, so the error goes to ECont at the same point and no Proc
                // runs.
                return FSharpFunc<Exception, Point>.InvokeFast(ContParams.Aux.ECont, bm, bi);
            }
        }

        /// <summary>
        /// Runs ProcessBody first and chains a StartProcessClosure holding Payload and the caller's
        /// ProcId and ContParams as its success continuation, so the payload's Proc starts only
        /// after the body completes and then reports to the caller.
        /// </summary>
        [Serializable]
        internal sealed class CancellableProcessInvoker : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Transact<FSharpMap<string, object>> Payload;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Proc<Unit> ProcessBody;

            internal CancellableProcessInvoker(Transact<FSharpMap<string, object>> bh, Proc<Unit> bi)
            {
                Payload = bh;
                ProcessBody = bi;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> bh)
            {
                ProcId bi = bh.Item1;
                ContParams<Transact<FSharpMap<string, object>>> bj = bh.Item2;
                Point bk = bh.Item3;
                // A pending cancellation is consumed here: the flag is cleared before CCont fires,
                // so neither ProcessBody nor the payload Proc runs, and a later step starts with
                // the flag clear.
                if (bj.Aux.Id.CancellationActivated)
                {
                    bj.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(bj.Aux.CCont, null, bk);
                }
                FSharpFunc<Unit, FSharpFunc<Point, Unit>> onStarted = new StartProcessClosure(Payload, bi, bj);
                // The new ContParams keeps bj.Aux, so the body's cancel and error paths are the
                // caller's own; only the success continuation is swapped for onStarted.
                ContParams<Unit> unitParams = new ContParams<Unit>(onStarted, bj.Aux);
                // This call sits outside any try block, so an exception thrown synchronously by
                // ProcessBody leaves Invoke instead of reaching ECont.
                return ProcessBody.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(bi, unitParams, bk));
            }
        }

        /// <summary>
        /// Block body for a single chain: for each incoming transaction it gets a Proc from
        /// RunLinkChain using Model, ArrivalFunction and Chain, and runs it with the caller's
        /// ProcId, ContParams and point, so the chain's result goes straight to the caller's Cont.
        /// </summary>
        [Serializable]
        internal sealed class ChainedBlockRunner : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Simulation<ProcessRef> Model;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<int>> ArrivalFunction;
            public LinkChain<FSharpMap<string, object>> Chain;

            internal ChainedBlockRunner(Simulation<ProcessRef> bh, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<int>> bi, LinkChain<FSharpMap<string, object>> bj)
            {
                Model = bh;
                ArrivalFunction = bi;
                Chain = bj;
            }

            public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> bh)
            {
                Transact<FSharpMap<string, object>> bi = bh.Item1;
                ProcId bj = bh.Item2;
                ContParams<Transact<FSharpMap<string, object>>> bk = bh.Item3;
                Point bl = bh.Item4;
                if (bk.Aux.Id.CancellationActivated)
                {
                    bk.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(bk.Aux.CCont, null, bl);
                }
                // RunLinkChain is called again for every transaction, and the Proc it returns is
                // not kept between calls.
                Proc<Transact<FSharpMap<string, object>>> bm = ProcessBuilders.RunLinkChain(Model, ArrivalFunction, Chain, bi);
                return bm.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(bj, bk, bl));
            }
        }

        /// <summary>
        /// Turns a LinkChain into a Block. Each Invoke wraps a new ChainedBlockRunner that shares
        /// this factory's Model and Builder, so one factory can serve many chains.
        /// </summary>
        [Serializable]
        internal sealed class BlockFactory : FSharpFunc<LinkChain<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>
        {
            public Simulation<ProcessRef> Model;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<int>> Builder;

            internal BlockFactory(Simulation<ProcessRef> bh, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<int>> bi)
            {
                Model = bh;
                Builder = bi;
            }

            public override Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Invoke(LinkChain<FSharpMap<string, object>> bh)
            {
                return new Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(new ChainedBlockRunner(Model, Builder, bh));
            }
        }

        /// <summary>
        /// Starts the arrival path for one transaction. It composes a Proc that evaluates Model
        /// into a ProcessRef with a DataProcessStarter holding Step, Links and Transaction, then
        /// runs the result with the caller's continuations.
        /// </summary>
        [Serializable]
        internal sealed class SimulationBlockRunner : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Simulation<ProcessRef> Model;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<int>> Step;
            public LinkChain<FSharpMap<string, object>> Links;
            public Transact<FSharpMap<string, object>> Transaction;

            internal SimulationBlockRunner(Simulation<ProcessRef> bh, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<int>> bi, LinkChain<FSharpMap<string, object>> bj, Transact<FSharpMap<string, object>> bk)
            {
                Model = bh;
                Step = bi;
                Links = bj;
                Transaction = bk;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> bh)
            {
                ProcId bi = bh.Item1;
                ContParams<Transact<FSharpMap<string, object>>> bj = bh.Item2;
                Point bk = bh.Item3;
                if (bj.Aux.Id.CancellationActivated)
                {
                    bj.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(bj.Aux.CCont, null, bk);
                }
                Proc<Transact<FSharpMap<string, object>>> bl, bm = default;
                bl = bm;
                Exception bn = default;
                Proc<ProcessRef> bo;
                Exception bp;
                try
                {
                    // Nothing is evaluated while these two Procs are being built.
                    // SimulationStarter reads Model only when DataProcessStarter runs it, and it
                    // uses the point reached at that moment.
                    bo = new Proc<ProcessRef>(new SimulationStarter(Model));
                    bl = new Proc<Transact<FSharpMap<string, object>>>(new DataProcessStarter(Step, Links, Transaction, bo));
                }
                catch (Exception br)
                {
                    object bq = (!(br is RuntimeWrappedException)) ? br : ((RuntimeWrappedException)br).WrappedException;
                    bp = (Exception)bq;
                    bn = bp;
                }
                bp = bn;
                if (bp == null)
                {
                    bm = bl;
                    // Same ProcId, ContParams and point as received, so the data process reports
                    // directly to this runner's caller.
                    return bm.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(bi, bj, bk));
                }
                return FSharpFunc<Exception, Point>.InvokeFast(bj.Aux.ECont, bp, bk);
            }
        }

        /// <summary>
        /// Evaluates Model against the Run taken from the current point and hands the resulting
        /// ProcessRef to Cont. The ProcId in the tuple is never read.
        /// </summary>
        [Serializable]
        internal sealed class SimulationStarter : FSharpFunc<Tuple<ProcId, ContParams<ProcessRef>, Point>, Unit>
        {
            public Simulation<ProcessRef> Model;

            internal SimulationStarter(Simulation<ProcessRef> bh)
            {
                Model = bh;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<ProcessRef>, Point> bh)
            {
                ContParams<ProcessRef> bi = bh.Item2;
                Point bj = bh.Item3;
                if (bi.Aux.Id.CancellationActivated)
                {
                    bi.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(bi.Aux.CCont, null, bj);
                }
                Run bk = bj.Run;
                ProcessRef bl = null;
                Exception bm = default, bn;
                try
                {
                    // A throw from the model is captured so that bl reaches Cont only when the
                    // call returned normally; otherwise ECont gets the exception at the same
                    // point.
                    bl = Model.Invoke.Invoke(bk);
                }
                catch (Exception bp)
                {
                    object bo = (!(bp is RuntimeWrappedException)) ? bp : ((RuntimeWrappedException)bp).WrappedException;
                    bn = (Exception)bo;
                    bm = bn;
                }
                bn = bm;
                if (bn == null)
                {
                    return FSharpFunc<ProcessRef, Point>.InvokeFast(bi.Cont, bl, bj);
                }
                return FSharpFunc<Exception, Point>.InvokeFast(bi.Aux.ECont, bn, bj);
            }
        }

        /// <summary>
        /// Success continuation for the ProcessRef produced by SimulationStarter. It holds the
        /// transaction data and the original caller's ProcId and ContParams until the reference
        /// arrives, then builds and runs the unlink step.
        /// </summary>
        [Serializable]
        internal sealed class DataArrivalHandler : OptimizedClosures.FSharpFunc<ProcessRef, Point, Unit>
        {
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<int>> Handler;
            public LinkChain<FSharpMap<string, object>> Chain;
            public Transact<FSharpMap<string, object>> Input;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ProcId ProcessId;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ContParams<Transact<FSharpMap<string, object>>> Continuation;

            internal DataArrivalHandler(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<int>> bh, LinkChain<FSharpMap<string, object>> bi, Transact<FSharpMap<string, object>> bj, ProcId bk, ContParams<Transact<FSharpMap<string, object>>> bl)
            {
                Handler = bh;
                Chain = bi;
                Input = bj;
                ProcessId = bk;
                Continuation = bl;
            }

            public override Unit Invoke(ProcessRef bh, Point bi)
            {
                Proc<Transact<FSharpMap<string, object>>> bj, bk = default;
                bj = bk;
                Exception bl = default;
                Exception failure;
                try
                {
                    // The block to pass on comes from the ProcessRef's DeferredBlock box, read
                    // through ArrayOps.GetScalar.
                    Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> deferredBlock = bh.DeferredBlock;
                    Block<Transact<FSharpMap<string, object>>, Unit> block = ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, Unit>>(deferredBlock);
                    // Handler is applied to Input inside the try, so a throw from Handler goes to
                    // ECont. The Eventive it returns is not evaluated here; IntEventiveRunner
                    // wraps it so it runs later as a Proc step.
                    Eventive<int> count = Handler.Invoke(Input);
                    Proc<int> countProc = new Proc<int>(new IntEventiveRunner(count));
                    // UnlinkContinuation receives the chain, the transaction, the extracted block
                    // and the deferred count Proc together.
                    bj = new Proc<Transact<FSharpMap<string, object>>>(new UnlinkContinuation(Chain, Input, block, countProc));
                }
                catch (Exception ex)
                {
                    object wrapped = (!(ex is RuntimeWrappedException)) ? ex : ((RuntimeWrappedException)ex).WrappedException;
                    failure = (Exception)wrapped;
                    bl = failure;
                }
                failure = bl;
                if (failure == null)
                {
                    bk = bj;
                    // Runs with the ProcessId and Continuation captured by DataProcessStarter, but
                    // at point bi, where the ProcessRef arrived, which may differ from the point
                    // where the starter ran.
                    return bk.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(ProcessId, Continuation, bi));
                }
                return FSharpFunc<Exception, Point>.InvokeFast(Continuation.Aux.ECont, failure, bi);
            }
        }

        /// <summary>
        /// Runs Process to obtain a ProcessRef, with a DataArrivalHandler as its continuation that
        /// carries Handler, Chain, Input and the caller's ProcId and ContParams forward.
        /// </summary>
        [Serializable]
        internal sealed class DataProcessStarter : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<int>> Handler;
            public LinkChain<FSharpMap<string, object>> Chain;
            public Transact<FSharpMap<string, object>> Input;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Proc<ProcessRef> Process;

            internal DataProcessStarter(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<int>> bh, LinkChain<FSharpMap<string, object>> bi, Transact<FSharpMap<string, object>> bj, Proc<ProcessRef> bk)
            {
                Handler = bh;
                Chain = bi;
                Input = bj;
                Process = bk;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> bh)
            {
                ProcId bi = bh.Item1;
                ContParams<Transact<FSharpMap<string, object>>> bj = bh.Item2;
                Point bk = bh.Item3;
                if (bj.Aux.Id.CancellationActivated)
                {
                    bj.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(bj.Aux.CCont, null, bk);
                }
                // A new handler is built on every run, so the ProcId and ContParams it captures
                // always belong to the current invocation.
                FSharpFunc<ProcessRef, FSharpFunc<Point, Unit>> onArrival = new DataArrivalHandler(Handler, Chain, Input, bi, bj);
                // Sharing bj.Aux means a cancellation or error raised while Process runs reaches
                // the original caller's CCont or ECont directly.
                ContParams<ProcessRef> refParams = new ContParams<ProcessRef>(onArrival, bj.Aux);
                return Process.Invoke.Invoke(new Tuple<ProcId, ContParams<ProcessRef>, Point>(bi, refParams, bk));
            }
        }

        /// <summary>
        /// Lifts an Eventive&lt;int&gt; into Proc form. It evaluates Source at the current point
        /// and passes the integer to Cont, or passes a thrown exception to ECont.
        /// </summary>
        [Serializable]
        internal sealed class IntEventiveRunner : FSharpFunc<Tuple<ProcId, ContParams<int>, Point>, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Eventive<int> Source;

            internal IntEventiveRunner(Eventive<int> bh)
            {
                Source = bh;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<int>, Point> bh)
            {
                ContParams<int> cont = bh.Item2;
                Point point = bh.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(cont.Aux.CCont, null, point);
                }
                // The 0 is only an initial value; if Source throws, it is discarded and Cont is
                // never called.
                int value = 0;
                Exception caught = default;
                try
                {
                    value = Source.Invoke.Invoke(point);
                }
                catch (Exception ex)
                {
                    object wrapped = (!(ex is RuntimeWrappedException)) ? ex : ((RuntimeWrappedException)ex).WrappedException;
                    caught = (Exception)wrapped;
                }
                if (caught == null)
                {
                    return FSharpFunc<int, Point>.InvokeFast(cont.Cont, value, point);
                }
                return FSharpFunc<Exception, Point>.InvokeFast(cont.Aux.ECont, caught, point);
            }
        }

        [Serializable]
        internal sealed partial class EventiveRunner : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
        {
            /// <summary>
            /// Unit-valued computation kept for later evaluation; the constructor sets it once.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Eventive<Unit> Computation;

            internal EventiveRunner(Eventive<Unit> bh)
            {
                Computation = bh;
            }
        }
    }
}
