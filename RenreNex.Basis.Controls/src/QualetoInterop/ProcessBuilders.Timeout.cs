/*
 * Builds a simulation process that runs a transform block on a transaction under a timeout and
 * runs a finalizer block on the original transaction when the timed process yields None.
 * TimeoutTransactProcess is the block-level entry that hands its incoming transaction to
 * ProcessBuilders.A. TimeoutBlockProcess wraps the transform with
 * TransactModule.TimeoutPropagatingCancel and binds the optional result through
 * BindOptionalProcess. BindOptionalProcess runs that timed process with an AwaitOptionalTransact
 * continuation, which either forwards the finished transaction via TransactHolder or runs the
 * finalizer through RunBlockProcess. Every Invoke except AwaitOptionalTransact's first checks the
 * caller's cancellation flag, clears it and resumes through the cancel continuation instead of
 * doing work.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Numerics;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;
namespace QualetoInterop
{
    public static partial class ProcessBuilders
    {
        internal sealed partial class TransactHolder : global::Microsoft.FSharp.Core.FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            /// <summary>
            /// Captures the transaction that Invoke later hands to the success continuation.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TransactHolder(Transact<FSharpMap<string, object>> bh)
            {
                this.Transaction = bh;
            }

            /// <summary>
            /// Acts as a process that completes at once with the captured transaction and ignores
            /// the ProcId in Item1. A pending cancellation takes priority over delivering the
            /// value.
            /// </summary>
            public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> bh)
            {
                ContParams<Transact<FSharpMap<string, object>>> bi = bh.Item2;
                Point bj = bh.Item3;
                // Cancellation is checked before any work. The flag is cleared so it is consumed
                // here, then control resumes through CCont with unit (null) at the current point.
                if (bi.Aux.Id.CancellationActivated)
                {
                    bi.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(bi.Aux.CCont, null, bj);
                }
                else
                {
                    return FSharpFunc<Transact<FSharpMap<string, object>>, Point>.InvokeFast(bi.Cont, this.Transaction, bj);
                }
            }
        }

        /// <summary>
        /// Adapts the unit-returning block Body into a function from a transaction to a process.
        /// This lets it be wrapped as a Block&lt;Transact, Transact&gt; and applied to a given
        /// transaction by BlockModule.Run.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RunBlockProcess : global::Microsoft.FSharp.Core.FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Block<Transact<FSharpMap<string, object>>, Unit> Body;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RunBlockProcess(Block<Transact<FSharpMap<string, object>>, Unit> bh)
            {
                this.Body = bh;
            }

            /// <summary>
            /// Item1 is the transaction the body is applied to. The other three items are the usual
            /// process arguments and are passed unchanged to the process built by
            /// ProcessBuilders.A.
            /// </summary>
            public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> bh)
            {
                Transact<FSharpMap<string, object>> bi = bh.Item1;
                ProcId bj = bh.Item2;
                ContParams<Transact<FSharpMap<string, object>>> bk = bh.Item3;
                Point bl = bh.Item4;
                // The body is never started if cancellation is already pending; the flag is
                // cleared and CCont resumes instead.
                if (bk.Aux.Id.CancellationActivated)
                {
                    bk.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(bk.Aux.CCont, null, bl);
                }
                else
                {
                    Proc<Transact<FSharpMap<string, object>>> bm = ProcessBuilders.A(this.Body, bi);
                    return bm.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(bj, bk, bl));
                }
            }
        }

        /// <summary>
        /// Continuation for the optional result of the timed process: Some carries on with the
        /// returned transaction, and None runs Body on the original Input. It keeps the outer
        /// process's ProcId and continuation parameters, so whichever branch is chosen resumes that
        /// process's continuations.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AwaitOptionalTransact : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<FSharpOption<Transact<FSharpMap<string, object>>>, Point, Unit>
        {
            public Block<Transact<FSharpMap<string, object>>, Unit> Body;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Transact<FSharpMap<string, object>> Input;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ProcId ProcessId;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ContParams<Transact<FSharpMap<string, object>>> ContinuationParams;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal AwaitOptionalTransact(Block<Transact<FSharpMap<string, object>>, Unit> bh, Transact<FSharpMap<string, object>> bi, ProcId bj, ContParams<Transact<FSharpMap<string, object>>> bk)
            {
                this.Body = bh;
                this.Input = bi;
                this.ProcessId = bj;
                this.ContinuationParams = bk;
            }

            public override Unit Invoke(FSharpOption<Transact<FSharpMap<string, object>>> bh, Point bi)
            {
                Proc<Transact<FSharpMap<string, object>>> checked2;
                Exception checkException2;
                // Only building the next process is guarded. Exceptions raised while that process
                // runs are not caught here, because its invocation sits after the try.
                try
                {
                    Proc<Transact<FSharpMap<string, object>>> checked1;
                    // F# represents None as null, so a non-null option is Some. For example, Some
                    // t forwards t via TransactHolder, while None makes the finalizer run on Input
                    // rather than on any transformed value.
                    if (bh is not null)
                    {
                        FSharpOption<Transact<FSharpMap<string, object>>> bm = bh;
                        Transact<FSharpMap<string, object>> bn = bm.Value;
                        checked1 = new Proc<Transact<FSharpMap<string, object>>>(new TransactHolder(bn));
                    }
                    else
                    {
                        // The body is adapted with RunBlockProcess so BlockModule.Run can apply it
                        // to Input and yield a process of the outer transaction type.
                        checked1 = BlockModule.Run<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(this.Input, new Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(new RunBlockProcess(this.Body)));
                    }
                    checked2 = checked1;
                    checkException2 = null;
                }
                catch (global::System.Exception ex)
                {
                    global::System.Exception wrapper;
                    // Non-Exception objects thrown from other languages arrive as
                    // RuntimeWrappedException. The wrapped object is taken out and cast, so the
                    // error continuation receives the thrown value itself.
                    if (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException e)
                    {
                        object wrapped;
                        wrapped = e.WrappedException;
                        wrapper = (global::System.Exception)wrapped;
                    }
                    else
                    {
                        wrapper = ex;
                    }
                    checkException2 = wrapper;
                    checked2 = null;
                }
                // A failure while building the process is reported through the outer error
                // continuation ECont instead of propagating out of Invoke.
                if (checkException2 is null)
                {
                    Proc<Transact<FSharpMap<string, object>>> p = checked2;
                    return p.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(this.ProcessId, this.ContinuationParams, bi));
                }
                else
                {
                    return FSharpFunc<Exception, Point>.InvokeFast(this.ContinuationParams.Aux.ECont, checkException2, bi);
                }
            }
        }

        /// <summary>
        /// A process that runs the option-producing Process and feeds its result to an
        /// AwaitOptionalTransact built from this call's ProcId and continuation parameters.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindOptionalProcess : global::Microsoft.FSharp.Core.FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Block<Transact<FSharpMap<string, object>>, Unit> Body;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Transact<FSharpMap<string, object>> Transaction;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Proc<FSharpOption<Transact<FSharpMap<string, object>>>> Process;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BindOptionalProcess(Block<Transact<FSharpMap<string, object>>, Unit> bh, Transact<FSharpMap<string, object>> bi, Proc<FSharpOption<Transact<FSharpMap<string, object>>>> bj)
            {
                this.Body = bh;
                this.Transaction = bi;
                this.Process = bj;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> bh)
            {
                ProcId bi = bh.Item1;
                ContParams<Transact<FSharpMap<string, object>>> bj = bh.Item2;
                Point bk = bh.Item3;
                // A pending cancellation stops the option-producing Process from starting at all.
                if (bj.Aux.Id.CancellationActivated)
                {
                    bj.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(bj.Aux.CCont, null, bk);
                }
                else
                {
                    FSharpFunc<FSharpOption<Transact<FSharpMap<string, object>>>, FSharpFunc<Point, Unit>> bl = new AwaitOptionalTransact(this.Body, this.Transaction, bi, bj);
                    // The new continuation parameters reuse the caller's Aux, so the id, cancel
                    // continuation and error continuation are shared with the inner process. Only
                    // the success continuation changes, to the option handler.
                    ContParams<FSharpOption<Transact<FSharpMap<string, object>>>> bm = new ContParams<FSharpOption<Transact<FSharpMap<string, object>>>>(bl, bj.Aux);
                    return this.Process.Invoke.Invoke(new Tuple<ProcId, ContParams<FSharpOption<Transact<FSharpMap<string, object>>>>, Point>(bi, bm, bk));
                }
            }
        }

        /// <summary>
        /// A process that assembles the whole timeout pipeline for one stored transaction each time
        /// it is invoked: the transform, then the timeout wrapper, then the bind with the
        /// finalizer.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimeoutBlockProcess : global::Microsoft.FSharp.Core.FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public double TimeoutValue;
            public Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Transform;
            public Block<Transact<FSharpMap<string, object>>, Unit> Finalizer;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Transact<FSharpMap<string, object>> Transaction;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TimeoutBlockProcess(double bh, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> bi, Block<Transact<FSharpMap<string, object>>, Unit> bj, Transact<FSharpMap<string, object>> bk)
            {
                this.TimeoutValue = bh;
                this.Transform = bi;
                this.Finalizer = bj;
                this.Transaction = bk;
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
                else
                {
                    Proc<Transact<FSharpMap<string, object>>> checked3;
                    Exception checkException2;
                    try
                    {
                        Proc<Transact<FSharpMap<string, object>>> checked2;
                        // Transform is applied to the stored Transaction, not to anything taken
                        // from the invocation tuple.
                        checked2 = BlockModule.Run<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(this.Transaction, this.Transform);
                        Proc<FSharpOption<Transact<FSharpMap<string, object>>>> checked1;
                        // The timeout is keyed to the transaction's own TransactId and receives
                        // TimeoutValue unchanged. Its result is an option of the transformed
                        // transaction.
                        checked1 = TransactModule.TimeoutPropagatingCancel<Transact<FSharpMap<string, object>>>(this.Transaction.TransactId, this.TimeoutValue, checked2);
                        // Finalizer is bound with the original Transaction, so a None result runs
                        // it on the input as it was before Transform.
                        checked3 = new Proc<Transact<FSharpMap<string, object>>>(new BindOptionalProcess(this.Finalizer, this.Transaction, checked1));
                        checkException2 = null;
                    }
                    catch (global::System.Exception ex)
                    {
                        // An exception thrown while building any of the three processes is
                        // unwrapped the same way as in AwaitOptionalTransact. It then goes to
                        // ECont, and nothing is run.
                        global::System.Exception wrapper;
                        if (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException e)
                        {
                            object wrapped;
                            wrapped = e.WrappedException;
                            wrapper = (global::System.Exception)wrapped;
                        }
                        else
                        {
                            wrapper = ex;
                        }
                        checkException2 = wrapper;
                        checked3 = null;
                    }
                    if (checkException2 is null)
                    {
                        Proc<Transact<FSharpMap<string, object>>> p = checked3;
                        // The assembled process runs with the caller's ProcId, continuation
                        // parameters and point, so its result reaches the caller's success
                        // continuation.
                        return p.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(bi, bj, bk));
                    }
                    else
                    {
                        return FSharpFunc<Exception, Point>.InvokeFast(bj.Aux.ECont, checkException2, bk);
                    }
                }
            }
        }

        /// <summary>
        /// A function from a transaction to a running process. It captures the timeout, transform
        /// and body, so the timeout step can be applied to whichever transaction arrives.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimeoutTransactProcess : global::Microsoft.FSharp.Core.FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public double TimeoutValue;
            public Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Transform;
            public Block<Transact<FSharpMap<string, object>>, Unit> Body;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TimeoutTransactProcess(double bh, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> bi, Block<Transact<FSharpMap<string, object>>, Unit> bj)
            {
                this.TimeoutValue = bh;
                this.Transform = bi;
                this.Body = bj;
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
                else
                {
                    // Construction is delegated to the four-argument ProcessBuilders.A overload
                    // with the incoming transaction. The result runs with the same ProcId,
                    // continuation parameters and point.
                    Proc<Transact<FSharpMap<string, object>>> bm = ProcessBuilders.A(this.TimeoutValue, this.Transform, this.Body, bi);
                    return bm.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(bj, bk, bl));
                }
            }
        }
    }
}
