/*
 * Builds continuation-passing simulation processes over transactions whose payload is a
 * string-to-object map, as closures that receive a process id, a continuation record and a time
 * point. Each process closure first checks the cancellation flag on the continuation's id; if it
 * is set, the closure clears it and calls the cancel continuation instead of doing any work.
 * Chained steps run in two stages. A producer process, either a delay block or an int-valued
 * block, runs with a fresh continuation that keeps the caller's auxiliary record; the closure that
 * receives the produced value then builds the next process and runs it with the caller's id and
 * continuation. Building the next process sits inside try/catch so a construction failure goes to
 * the error continuation, while running it stays outside the catch. Block handlers take the
 * transaction as an extra leading tuple item and forward to the Arithmetic.A overloads.
 */
using System;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        internal sealed partial class CallbackState : OptimizedClosures.FSharpFunc<double, Point, Unit>
        {
            /// <summary>
            /// Receives the delay produced by HoldThenContinue's delay process, for example 2.5,
            /// builds ProcModule.Hold(2.5) and a ScheduleProcess over this.Transact, then runs that
            /// process with the stored process id and continuation at the same point.
            /// </summary>
            public override Unit Invoke(double delay, Point point)
            {
                // Stays null unless construction succeeds, and is read only when error stays null.
                Proc<Transact<FSharpMap<string, object>>> proc = null;
                Exception error = null;

                // Only construction is guarded. Running proc outside the try means an exception
                // raised while the built process runs is not caught here and routed to ECont as
                // well.
                try
                {
                    Proc<Unit> hold = ProcModule.Hold(delay);
                    proc = new Proc<Transact<FSharpMap<string, object>>>(new ScheduleProcess(this.Transact, hold));
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                if (error == null)
                {
                    return proc.Invoke.Invoke(new Tuple<ProcId,
                            ContParams<Transact<FSharpMap<string, object>>>,
                        Point>(this.ProcId, this.Continuation, point));
                }
                else
                {
                    // A construction failure is reported through the error continuation at the
                    // current point instead of propagating to whoever invoked this closure.
                    return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Continuation.Aux.ECont, error, point);
                }
            }
        }

        /// <summary>
        /// Process closure that first runs DelayProc to obtain a delay, then uses CallbackState to
        /// hold for that delay and continue with Transaction.
        /// </summary>
        [Serializable]
        internal sealed class HoldThenContinue : FSharpFunc<Tuple<ProcId,
            ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Transact<FSharpMap<string, object>> Transaction;
            /// <summary>
            /// Supplies the delay. Its double result is not used directly here and only reaches
            /// CallbackState through the continuation built in Invoke.
            /// </summary>
            public Proc<double> DelayProc;

            internal HoldThenContinue(Transact<FSharpMap<string, object>> transaction,
                Proc<double> delayProc)
            {
                this.Transaction = transaction;
                this.DelayProc = delayProc;
            }

            public override Unit Invoke(
                Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> tuple)
            {
                ProcId pid = tuple.Item1;
                ContParams<Transact<FSharpMap<string, object>>> cont = tuple.Item2;
                Point p = tuple.Item3;
                // A pending cancellation is consumed by clearing the flag. The cancel continuation
                // then runs with a null unit, and neither the delay nor the hold is started.
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, p);
                }

                // Success continuation for the delay: whatever double DelayProc yields is passed
                // to CallbackState together with this transaction, the id and the outer
                // continuation.
                FSharpFunc<double, FSharpFunc<Point, Unit>> x =
                    new CallbackState(this.Transaction, pid, cont);
                // Reusing cont.Aux sends cancellation and errors raised while the delay is
                // computed to the same handlers as the outer process; only the success path is
                // replaced.
                ContParams<double> y = new ContParams<double>(x, cont.Aux);
                return this.DelayProc.Invoke.Invoke(new Tuple<ProcId, ContParams<double>,
                    Point>(pid, y, p));
            }
        }

        /// <summary>
        /// Block body that takes the incoming transaction and runs the process from
        /// Arithmetic.A(Block, transact) with the same id, continuation and point.
        /// </summary>
        [Serializable]
        internal sealed class BlockRunHandler : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId,
            ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Block<Transact<FSharpMap<string, object>>, int> Block;

            internal BlockRunHandler(Block<Transact<FSharpMap<string, object>>, int> block)
            {
                this.Block = block;
            }

            public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId,
                ContParams<Transact<FSharpMap<string, object>>>, Point> tuple)
            {
                Transact<FSharpMap<string, object>> transact = tuple.Item1;
                ProcId pid = tuple.Item2;
                ContParams<Transact<FSharpMap<string, object>>> cont = tuple.Item3;
                Point p = tuple.Item4;
                // Same cancellation check as in HoldThenContinue, done before Arithmetic.A is
                // called, so a cancelled process never builds the inner process.
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, p);
                }

                // Nothing here catches an exception from Arithmetic.A, so one thrown here
                // propagates to the caller instead of reaching ECont.
                Proc<Transact<FSharpMap<string, object>>> r = Arithmetic.A(this.Block, transact);
                return r.Invoke.Invoke(new Tuple<ProcId,
                        ContParams<Transact<FSharpMap<string, object>>>,
                    Point>(pid, cont, p));
            }
        }

        /// <summary>
        /// Process closure bound to a fixed Transaction. It runs Block on that transaction to get
        /// an int process, then chains through IntProcContinuation so that the int result selects
        /// an IndexBlockHandler block.
        /// </summary>
        [Serializable]
        internal sealed class RunBlockHandler : FSharpFunc<Tuple<ProcId,
            ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Block<Transact<FSharpMap<string, object>>, int> Block;
            public Transact<FSharpMap<string, object>> Transaction;

            internal RunBlockHandler(Block<Transact<FSharpMap<string, object>>, int> block,
                Transact<FSharpMap<string, object>> transaction)
            {
                this.Block = block;
                this.Transaction = transaction;
            }

            public override Unit Invoke(
                Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> tuple)
            {
                ProcId pid = tuple.Item1;
                ContParams<Transact<FSharpMap<string, object>>> cont = tuple.Item2;
                Point p = tuple.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, p);
                }

                Proc<Transact<FSharpMap<string, object>>> r = null;
                Exception e = null;

                try
                {
                    // BlockModule.Run turns the int-valued block into a Proc<int>. Wrapping it in
                    // IntProcContinuation defers running it until r is invoked below.
                    Proc<int> t1 = BlockModule.Run<Transact<FSharpMap<string, object>>, int>(this.Transaction, this.Block);
                    r = new Proc<Transact<FSharpMap<string, object>>>(new IntProcContinuation(this.Transaction, t1));
                }
                catch (Exception ex)
                {
                    e = ex;
                }

                // As in CallbackState, only failures while building r reach ECont; r itself runs
                // outside the catch.
                if (e == null)
                {
                    return r.Invoke.Invoke(new Tuple<ProcId,
                            ContParams<Transact<FSharpMap<string, object>>>,
                        Point>(pid, cont, p));
                }
                else
                {
                    return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, e, p);
                }
            }
        }

        /// <summary>
        /// Block body that closes over one index, for example 3, and forwards to Arithmetic.A(3,
        /// transact), reusing the incoming id, continuation and point.
        /// </summary>
        [Serializable]
        internal sealed class IndexBlockHandler : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId,
            ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public int Index;

            internal IndexBlockHandler(int index)
            {
                this.Index = index;
            }

            public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId,
                ContParams<Transact<FSharpMap<string, object>>>, Point> tuple)
            {
                Transact<FSharpMap<string, object>> transact = tuple.Item1;
                ProcId pid = tuple.Item2;
                ContParams<Transact<FSharpMap<string, object>>> cont = tuple.Item3;
                Point p = tuple.Item4;
                // Cancellation is checked again at this inner level because the block may start
                // after the outer process has already passed its own check.
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, p);
                }

                Proc<Transact<FSharpMap<string, object>>> r = Arithmetic.A(this.Index, transact);
                return r.Invoke.Invoke(new Tuple<ProcId,
                        ContParams<Transact<FSharpMap<string, object>>>,
                    Point>(pid, cont, p));
            }
        }

        /// <summary>
        /// Success continuation for the int produced in IntProcContinuation. It keeps the outer
        /// transaction, id and continuation so that the int result can resume the original caller.
        /// </summary>
        [Serializable]
        internal sealed class RunIndexedBlockClosure : OptimizedClosures.FSharpFunc<int, Point, Unit>
        {
            public Transact<FSharpMap<string, object>> Transaction;
            public ProcId ProcessId;
            public ContParams<Transact<FSharpMap<string, object>>> Continuation;

            internal RunIndexedBlockClosure(Transact<FSharpMap<string, object>> transaction,
                ProcId processId,
                ContParams<Transact<FSharpMap<string, object>>> continuation)
            {
                this.Transaction = transaction;
                this.ProcessId = processId;
                this.Continuation = continuation;
            }

            /// <summary>
            /// Given index 3, wraps IndexBlockHandler(3) in a block, runs that block on
            /// Transaction, and runs the resulting process with the stored ProcessId and
            /// Continuation, so the outer continuation receives whatever transaction that process
            /// yields.
            /// </summary>
            public override Unit Invoke(int index, Point p)
            {
                Proc<Transact<FSharpMap<string, object>>> r = null;
                Exception e = null;

                try
                {
                    // The block is rebuilt on each invocation because the index is known only now,
                    // after the int process has produced it.
                    r = BlockModule.Run<Transact<FSharpMap<string, object>>,
                        Transact<FSharpMap<string, object>>>(this.Transaction,
                        new Block<Transact<FSharpMap<string, object>>,
                        Transact<FSharpMap<string, object>>>(new IndexBlockHandler(index)));
                }
                catch (Exception x)
                {
                    e = x;
                }

                if (e == null)
                {
                    return r.Invoke.Invoke(new Tuple<ProcId,
                            ContParams<Transact<FSharpMap<string, object>>>,
                        Point>(this.ProcessId, this.Continuation, p));
                }
                else
                {
                    // A failure while building the indexed block goes to the outer error
                    // continuation, since Continuation.Aux is the caller's auxiliary record.
                    return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Continuation.Aux.ECont, e, p);
                }
            }
        }

        /// <summary>
        /// Runs IntProc with a continuation that turns its int result into the next step;
        /// RunBlockHandler supplies both the transaction and the int process.
        /// </summary>
        [Serializable]
        internal sealed class IntProcContinuation : FSharpFunc<Tuple<ProcId,
            ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Transact<FSharpMap<string, object>> Transaction;
            public Proc<int> IntProc;

            internal IntProcContinuation(Transact<FSharpMap<string, object>> transaction,
                Proc<int> intProc)
            {
                this.Transaction = transaction;
                this.IntProc = intProc;
            }

            public override Unit Invoke(
                Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> tuple)
            {
                ProcId pid = tuple.Item1;
                ContParams<Transact<FSharpMap<string, object>>> cont = tuple.Item2;
                Point p = tuple.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, p);
                }

                // Closes over the transaction and the caller's id and continuation, so the indexed
                // block later resumes exactly where this process was invoked.
                FSharpFunc<int, FSharpFunc<Point, Unit>> x =
                    new RunIndexedBlockClosure(this.Transaction, pid, cont);
                // Sharing cont.Aux makes the int process cancel and fail through the outer
                // handlers.
                ContParams<int> y = new ContParams<int>(x, cont.Aux);
                return this.IntProc.Invoke.Invoke(new Tuple<ProcId, ContParams<int>,
                    Point>(pid, y, p));
            }
        }

        /// <summary>
        /// Block body that forwards Name and the double-valued DelayBlock, with the incoming
        /// transaction, to the three-argument Arithmetic.A.
        /// </summary>
        [Serializable]
        internal sealed class NamedDelayBlockHandler : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId,
            ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public string Name;
            public Block<Transact<FSharpMap<string, object>>, double> DelayBlock;

            internal NamedDelayBlockHandler(string name,
                Block<Transact<FSharpMap<string, object>>, double> delayBlock)
            {
                this.Name = name;
                this.DelayBlock = delayBlock;
            }

            public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId,
                ContParams<Transact<FSharpMap<string, object>>>, Point> tuple)
            {
                Transact<FSharpMap<string, object>> transact = tuple.Item1;
                ProcId pid = tuple.Item2;
                ContParams<Transact<FSharpMap<string, object>>> cont = tuple.Item3;
                Point p = tuple.Item4;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, p);
                }

                // The block's fields are passed unchanged on every invocation; only the
                // transaction varies between runs.
                Proc<Transact<FSharpMap<string, object>>> r = Arithmetic.A(this.Name, this.DelayBlock, transact);
                return r.Invoke.Invoke(new Tuple<ProcId,
                        ContParams<Transact<FSharpMap<string, object>>>,
                    Point>(pid, cont, p));
            }
        }

        /// <summary>
        /// Process closure that runs DelayBlock on Transaction to get a double process, wraps it
        /// with Name and Transaction in SetAttributeProcess, and runs that with the caller's id and
        /// continuation.
        /// </summary>
        [Serializable]
        internal sealed class RunNamedDelayHandler : FSharpFunc<Tuple<ProcId,
            ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public string Name;
            public Block<Transact<FSharpMap<string, object>>, double> DelayBlock;
            public Transact<FSharpMap<string, object>> Transaction;

            internal RunNamedDelayHandler(string name,
                Block<Transact<FSharpMap<string, object>>, double> delayBlock,
                Transact<FSharpMap<string, object>> transaction)
            {
                this.Name = name;
                this.DelayBlock = delayBlock;
                this.Transaction = transaction;
            }

            public override Unit Invoke(
                Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> tuple)
            {
                ProcId pid = tuple.Item1;
                ContParams<Transact<FSharpMap<string, object>>> cont = tuple.Item2;
                Point p = tuple.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, p);
                }

                Proc<Transact<FSharpMap<string, object>>> r = null;
                Exception e = null;

                // BlockModule.Run and the SetAttributeProcess constructor are guarded together, so
                // a failure in either ends up in ECont.
                try
                {
                    Proc<double> t1 = BlockModule.Run<Transact<FSharpMap<string, object>>, double>(this.Transaction, this.DelayBlock);
                    // t1 is not run here; SetAttributeProcess receives it unstarted along with the
                    // name and transaction.
                    r = new Proc<Transact<FSharpMap<string, object>>>(new SetAttributeProcess(this.Name, this.Transaction, t1));
                }
                catch (Exception ex)
                {
                    e = ex;
                }

                if (e == null)
                {
                    return r.Invoke.Invoke(new Tuple<ProcId,
                            ContParams<Transact<FSharpMap<string, object>>>,
                        Point>(pid, cont, p));
                }
                else
                {
                    return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, e, p);
                }
            }
        }

        /// <summary>
        /// Process that does no simulated work: unless it is cancelled, it passes its stored
        /// Transaction straight to the success continuation at the same point.
        /// </summary>
        [Serializable]
        internal sealed class AttributeProcessFactory : FSharpFunc<Tuple<ProcId,
            ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Transact<FSharpMap<string, object>> Transaction;

            internal AttributeProcessFactory(Transact<FSharpMap<string, object>> transaction)
            {
                this.Transaction = transaction;
            }

            public override Unit Invoke(
                Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> tuple)
            {
                // Item1, the process id, is not read because nothing is run under it.
                ContParams<Transact<FSharpMap<string, object>>> cont = tuple.Item2;
                Point p = tuple.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, p);
                }
                else
                {
                    // Calls cont.Cont directly instead of going through a Proc, so no hold,
                    // scheduling or error routing takes place.
                    return FSharpFunc<Transact<FSharpMap<string, object>>, Point>.InvokeFast<Unit>(cont.Cont, this.Transaction, p);
                }
            }
        }

        [Serializable]
        internal sealed partial class AttributeProcessStarter : OptimizedClosures.FSharpFunc<double, Point, Unit>
        {
            /// <summary>
            /// Captured state for a closure taking a double and a point: AttributeName and
            /// TransactInput hold the name and transaction, while ProcessId and Continuation record
            /// where execution resumes.
            /// </summary>
            public string AttributeName;
            public Transact<FSharpMap<string, object>> TransactInput;
            public ProcId ProcessId;
            public ContParams<Transact<FSharpMap<string, object>>> Continuation;
        }
    }
}
