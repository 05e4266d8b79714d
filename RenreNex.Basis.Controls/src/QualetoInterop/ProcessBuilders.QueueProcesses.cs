/*
 * Builds continuation-passing closures that chain simulation processes over a transact whose
 * payload is a string-to-object map. Each closure's Invoke receives a process id, continuation
 * parameters and a simulation point. Most of them first check the id's cancellation flag; if it is
 * set, they deactivate it and call the cancel continuation instead of doing any work. The queue
 * path runs a block to get an integer and feeds it as an index into QueueRunFunc. QueueRunFunc
 * builds a block around QueueProcFunc, which runs the process that ProcessBuilders.a returns for
 * the queue, the index and the transact. The wrapper path runs a unit process, then resumes with
 * the stored transact through ProcStartFunc and TransactContFunc, and the intermediate closures
 * keep the caller's Aux so error and cancel handling stay shared along the chain.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class ProcessBuilders
    {
        internal sealed partial class QueueBlockState : FSharpFunc<Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
        {
            /// <summary>
            /// Entry point of the queue chain. It runs this.Block on this.Payload to get a
            /// Proc&lt;int&gt;, wraps that in an IntContFunc together with this.BlockQueue and
            /// this.Payload, and invokes it with the caller's id, parameters and point. The block's
            /// integer result later selects the queue index.
            /// </summary>
            public override Unit Invoke(Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
            {
                ProcId procId = tupledArg.Item1;
                // These same parameters are passed on unchanged, so the caller's Cont receives
                // whatever the queue step finally yields.
                ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> contParams = tupledArg.Item2;
                global::Simulation.Qualeto.Point point = tupledArg.Item3;
                // Cancellation is checked before anything is built; when it is active, the block
                // is neither run nor wrapped.
                bool cancellationActivated = contParams.Aux.Id.CancellationActivated;
                Unit result;
                if (cancellationActivated)
                {
                    // The pending cancellation is deactivated before CCont runs. CCont receives
                    // null, which is how F# represents the unit value.
                    contParams.Aux.Id.DeactivateCancellation();
                    result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                else
                {
                    // proc and ex start as null so that the branch after the try can tell whether
                    // building succeeded.
                    Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> proc = null;
                    Exception ex = null;
                    try
                    {
                        // Only construction sits inside the try, so an exception from
                        // BlockModule.Run or from building the Proc goes to ECont instead of
                        // escaping to the caller.
                        Proc<int> intProc = BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, int>(this.Payload, this.Block);
                        proc = new Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>(new IntContFunc(this.BlockQueue, this.Payload, intProc));
                    }
                    catch (Exception ex2)
                    {
                        // A thrown object that is not an Exception arrives wrapped in
                        // RuntimeWrappedException. It is unwrapped here so that ECont gets the
                        // inner object.
                        object ex3 = (ex2 is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex2).WrappedException : ex2;
                        ex = (Exception)ex3;
                    }
                    bool flag = ex == null;
                    if (flag)
                    {
                        // This invocation is outside the try, so an exception raised while the
                        // built process runs is not caught by this frame and does not reach ECont
                        // through it.
                        result = proc.Invoke.Invoke(new Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(procId, contParams, point));
                    }
                    else
                    {
                        // Building failed, so the error continuation from Aux receives the
                        // unwrapped exception at the same point.
                        result = FSharpFunc<Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.ECont, ex, point);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Adapts an Eventive&lt;Unit&gt; computation into a Proc&lt;Unit&gt; body. It runs the
        /// computation at the current point and passes its result to Cont, or passes any exception
        /// it throws to ECont.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EventiveInvokeFunc : FSharpFunc<Tuple<ProcId, ContParams<Unit>, global::Simulation.Qualeto.Point>, Unit>
        {
            /// <summary>
            /// Computation evaluated once for each Invoke, at the point the caller supplies.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Eventive<Unit> Computation;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EventiveInvokeFunc(global::Simulation.Qualeto.Eventive<Unit> computation)
            {
                this.Computation = computation;
            }

            /// <summary>
            /// Item1, the process id, is not read; only the parameters and the point are used.
            /// </summary>
            public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, global::Simulation.Qualeto.Point> tupledArg)
            {
                ContParams<Unit> contParams = tupledArg.Item2;
                global::Simulation.Qualeto.Point point = tupledArg.Item3;
                bool cancellationActivated = contParams.Aux.Id.CancellationActivated;
                Unit result;
                if (cancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                else
                {
                    Unit value = null;
                    Exception ex = null;
                    try
                    {
                        // Unlike the builder closures, the computation itself runs inside the try,
                        // so exceptions it throws reach ECont.
                        value = this.Computation.Invoke.Invoke(point);
                    }
                    catch (Exception ex2)
                    {
                        object ex3 = (ex2 is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex2).WrappedException : ex2;
                        ex = (Exception)ex3;
                    }
                    bool flag = ex == null;
                    if (flag)
                    {
                        // Cont is resumed with the computation's unit result at the same point
                        // that was passed in.
                        result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Cont, value, point);
                    }
                    else
                    {
                        result = FSharpFunc<Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.ECont, ex, point);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// A Proc body that yields the stored transact. Unless cancellation is active, it calls
        /// Cont with Payload at the given point; ProcStartFunc uses it this way to resume after a
        /// unit process.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TransactContFunc : FSharpFunc<Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
        {
            /// <summary>
            /// The transact handed to Cont, fixed at construction; the incoming parameters carry no
            /// value of their own.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> Payload;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TransactContFunc(global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> payload)
            {
                this.Payload = payload;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
            {
                ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> contParams = tupledArg.Item2;
                global::Simulation.Qualeto.Point point = tupledArg.Item3;
                bool cancellationActivated = contParams.Aux.Id.CancellationActivated;
                Unit result;
                if (cancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                else
                {
                    // InvokeFast applies the curried Cont to the transact and the point in one
                    // call.
                    result = FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Cont, this.Payload, point);
                }
                return result;
            }
        }

        /// <summary>
        /// Two-argument continuation that ProcWrapperFunc installs as Cont. When called, it ignores
        /// the unit, builds a TransactContFunc process for Payload and runs it with the captured
        /// ProcessId and Parameters, so the outer continuation receives the transact.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcStartFunc : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Unit, global::Simulation.Qualeto.Point, Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> Payload;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ProcId ProcessId;

            /// <summary>
            /// The outer parameters, kept whole so that their Cont, not the unit continuation, gets
            /// the transact, and so that their Aux handles errors and cancellation.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> Parameters;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ProcStartFunc(global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> payload, ProcId processId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> parameters)
            {
                this.Payload = payload;
                this.ProcessId = processId;
                this.Parameters = parameters;
            }

            /// <summary>
            /// The unit argument is ignored; point is the point at which the transact is handed on.
            /// </summary>
            public override Unit Invoke(Unit u, global::Simulation.Qualeto.Point point)
            {
                Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> proc = null;
                Exception ex = null;
                try
                {
                    // As in the other builders, only the construction of the Proc is inside the
                    // try.
                    proc = new Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>(new TransactContFunc(this.Payload));
                }
                catch (Exception ex2)
                {
                    object ex3 = (ex2 is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex2).WrappedException : ex2;
                    ex = (Exception)ex3;
                }
                bool flag = ex == null;
                if (flag)
                {
                    return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(this.ProcessId, this.Parameters, point));
                }
                // On failure, the outer Aux.ECont receives the exception. On success, cancellation
                // is checked inside the TransactContFunc that runs.
                return FSharpFunc<Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(this.Parameters.Aux.ECont, ex, point);
            }
        }

        /// <summary>
        /// Runs Process, a Proc&lt;Unit&gt;, and then continues the caller with Payload. To do this
        /// it replaces the caller's parameters with ones whose Cont is a ProcStartFunc, which turns
        /// the unit result back into the transact.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcWrapperFunc : FSharpFunc<Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> Payload;

            /// <summary>
            /// The unit process run first; the ProcStartFunc built in Invoke becomes its
            /// continuation.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Proc<Unit> Process;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ProcWrapperFunc(global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> payload, Proc<Unit> process)
            {
                this.Payload = payload;
                this.Process = process;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
            {
                ProcId procId = tupledArg.Item1;
                ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> contParams = tupledArg.Item2;
                global::Simulation.Qualeto.Point point = tupledArg.Item3;
                bool cancellationActivated = contParams.Aux.Id.CancellationActivated;
                Unit result;
                if (cancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                else
                {
                    // ProcStartFunc captures procId and the original contParams so that it can
                    // resume the outer chain with Payload.
                    FSharpFunc<Unit, FSharpFunc<global::Simulation.Qualeto.Point, Unit>> arg = new ProcStartFunc(this.Payload, procId, contParams);
                    // Only Cont is replaced. Reusing contParams.Aux means Process sees the same
                    // id, cancellation state, error continuation and cancel continuation as the
                    // caller.
                    ContParams<Unit> contParams2 = new ContParams<Unit>(arg, contParams.Aux);
                    // Process runs under the same procId as the caller.
                    result = this.Process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, global::Simulation.Qualeto.Point>(procId, contParams2, point));
                }
                return result;
            }
        }

        /// <summary>
        /// Block body for the queue step. It takes the transact as an extra first tuple item and,
        /// unless cancellation is active, runs the Proc that ProcessBuilders.a returns for Queue,
        /// QueueIndex and that transact.
        /// </summary>
        [global::System.Serializable]
        internal sealed class QueueProcFunc : FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
        {
            public global::Simulation.Qualeto.Blocks.Queue Queue;

            /// <summary>
            /// Index produced by the integer process earlier in the chain; QueueRunFunc creates one
            /// QueueProcFunc for each index it receives.
            /// </summary>
            public int QueueIndex;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal QueueProcFunc(global::Simulation.Qualeto.Blocks.Queue queue, int queueIndex)
            {
                this.Queue = queue;
                this.QueueIndex = queueIndex;
            }

            public override Unit Invoke(Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
            {
                global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> item = tupledArg.Item1;
                ProcId item2 = tupledArg.Item2;
                ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> item3 = tupledArg.Item3;
                global::Simulation.Qualeto.Point item4 = tupledArg.Item4;
                // Item3 holds the continuation parameters here, because the transact occupies
                // Item1.
                bool cancellationActivated = item3.Aux.Id.CancellationActivated;
                Unit result;
                if (cancellationActivated)
                {
                    item3.Aux.Id.DeactivateCancellation();
                    result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item3.Aux.CCont, null, item4);
                }
                else
                {
                    // The Proc is obtained per call for this transact. This call is not inside a
                    // try, so an exception from it propagates instead of reaching ECont.
                    Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> proc = ProcessBuilders.a(this.Queue, this.QueueIndex, item);
                    // Invoked with the caller's id, parameters and point unchanged, so its result
                    // flows straight to the outer Cont.
                    result = proc.Invoke.Invoke(new Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(item2, item3, item4));
                }
                return result;
            }
        }

        /// <summary>
        /// Continuation for the integer process. Given the resulting index, it wraps a
        /// QueueProcFunc for Queue and that index in a Block, runs it on Payload, and invokes the
        /// resulting Proc with the ProcessId and Parameters captured by IntContFunc.
        /// </summary>
        [global::System.Serializable]
        internal sealed class QueueRunFunc : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Simulation.Qualeto.Point, Unit>
        {
            public global::Simulation.Qualeto.Blocks.Queue Queue;

            public global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> Payload;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ProcId ProcessId;

            /// <summary>
            /// Outer transact parameters, so the queue step's result flows to the original Cont and
            /// its errors go to that Aux.ECont.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> Parameters;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal QueueRunFunc(global::Simulation.Qualeto.Blocks.Queue queue, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> payload, ProcId processId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> parameters)
            {
                this.Queue = queue;
                this.Payload = payload;
                this.ProcessId = processId;
                this.Parameters = parameters;
            }

            /// <summary>
            /// For example, if the integer process finishes with 2, this builds
            /// QueueProcFunc(Queue, 2), which later calls ProcessBuilders.a(Queue, 2, transact).
            /// There is no cancellation check at this level; QueueProcFunc checks cancellation
            /// itself when it runs.
            /// </summary>
            public override Unit Invoke(int index, global::Simulation.Qualeto.Point point)
            {
                Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> proc = null;
                Exception ex = null;
                try
                {
                    // BlockModule.Run and the Block construction are both inside the try, so a
                    // failure in either reaches ECont below.
                    proc = BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>(this.Payload, new Block<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>(new QueueProcFunc(this.Queue, index)));
                }
                catch (Exception ex2)
                {
                    object ex3 = (ex2 is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex2).WrappedException : ex2;
                    ex = (Exception)ex3;
                }
                bool flag = ex == null;
                if (flag)
                {
                    // Invocation happens outside the try, so exceptions from the running queue
                    // step are not routed to ECont by this frame.
                    return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(this.ProcessId, this.Parameters, point));
                }
                return FSharpFunc<Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(this.Parameters.Aux.ECont, ex, point);
            }
        }

        /// <summary>
        /// Runs IntProcess and feeds its integer result to a QueueRunFunc. This connects the
        /// Proc&lt;int&gt; result to the transact-typed queue step.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntContFunc : FSharpFunc<Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
        {
            public global::Simulation.Qualeto.Blocks.Queue Queue;

            public global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> Payload;

            /// <summary>
            /// The Proc&lt;int&gt; that QueueBlockState gets by running its block on the payload;
            /// its integer becomes the queue index.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Proc<int> IntProcess;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntContFunc(global::Simulation.Qualeto.Blocks.Queue queue, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> payload, Proc<int> intProcess)
            {
                this.Queue = queue;
                this.Payload = payload;
                this.IntProcess = intProcess;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
            {
                ProcId procId = tupledArg.Item1;
                ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> contParams = tupledArg.Item2;
                global::Simulation.Qualeto.Point point = tupledArg.Item3;
                // Cancellation is checked before IntProcess is started.
                bool cancellationActivated = contParams.Aux.Id.CancellationActivated;
                Unit result;
                if (cancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                else
                {
                    // QueueRunFunc captures the outer procId and contParams, so the queue step
                    // resumes the caller's chain and not the integer one.
                    FSharpFunc<int, FSharpFunc<global::Simulation.Qualeto.Point, Unit>> arg = new QueueRunFunc(this.Queue, this.Payload, procId, contParams);
                    // Only Cont changes. Aux is shared, so cancellation and errors inside
                    // IntProcess use the caller's handlers.
                    ContParams<int> contParams2 = new ContParams<int>(arg, contParams.Aux);
                    // IntProcess runs under the caller's procId, and its integer result goes to
                    // QueueRunFunc.Invoke through InvokeFast.
                    result = this.IntProcess.Invoke.Invoke(new Tuple<ProcId, ContParams<int>, global::Simulation.Qualeto.Point>(procId, contParams2, point));
                }
                return result;
            }
        }

        /// <summary>
        /// Behaves the same as TransactContFunc: it yields Payload to Cont unless cancellation is
        /// active. ProcStartWithArgsFunc uses it in the same role.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TransactPassFunc : FSharpFunc<Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
        {
            /// <summary>
            /// Transact passed on unchanged; it is captured at construction.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> Payload;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TransactPassFunc(global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> payload)
            {
                this.Payload = payload;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
            {
                ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> contParams = tupledArg.Item2;
                global::Simulation.Qualeto.Point point = tupledArg.Item3;
                bool cancellationActivated = contParams.Aux.Id.CancellationActivated;
                Unit result;
                if (cancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    result = FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                else
                {
                    // The transact and the point go to the curried Cont in a single InvokeFast
                    // call.
                    result = FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Cont, this.Payload, point);
                }
                return result;
            }
        }

        /// <summary>
        /// Same shape as ProcStartFunc, but it builds its Proc around a TransactPassFunc. It
        /// ignores the unit argument and resumes the captured Parameters with Payload at the given
        /// point.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcStartWithArgsFunc : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Unit, global::Simulation.Qualeto.Point, Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> Payload;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ProcId ProcessId;

            /// <summary>
            /// The outer parameters, whose Cont receives Payload and whose Aux.ECont receives any
            /// construction error.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> Parameters;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ProcStartWithArgsFunc(global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> payload, ProcId processId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> parameters)
            {
                this.Payload = payload;
                this.ProcessId = processId;
                this.Parameters = parameters;
            }

            public override Unit Invoke(Unit u, global::Simulation.Qualeto.Point point)
            {
                Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> proc = null;
                Exception ex = null;
                try
                {
                    // Only the construction of the Proc is inside the try; running it happens
                    // after the check below.
                    proc = new Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>(new TransactPassFunc(this.Payload));
                }
                catch (Exception ex2)
                {
                    object ex3 = (ex2 is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex2).WrappedException : ex2;
                    ex = (Exception)ex3;
                }
                bool flag = ex == null;
                if (flag)
                {
                    return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(this.ProcessId, this.Parameters, point));
                }
                // On failure, the captured outer parameters' error continuation receives the
                // unwrapped exception.
                return FSharpFunc<Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(this.Parameters.Aux.ECont, ex, point);
            }
        }

        [global::System.Serializable]
        internal sealed partial class ProcHolder : FSharpFunc<Tuple<ProcId, ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
        {
            /// <summary>
            /// Transact stored alongside Process, the same pair of values ProcWrapperFunc holds.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> Payload;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Proc<Unit> Process;

            /// <summary>
            /// Stores payload and process as given, without checking either for null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ProcHolder(global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>> payload, Proc<Unit> process)
            {
                this.Payload = payload;
                this.Process = process;
            }
        }
    }
}
