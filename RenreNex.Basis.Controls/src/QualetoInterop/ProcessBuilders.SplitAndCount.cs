/*
 * Builds continuation-passing process steps for transacts whose payload is an F# map from string
 * to object. The main chain first runs a count process, then evaluates a simulation to get a
 * block, then runs Blocks.SplitByCount with that count and block on a stored transact and hands
 * the result to the caller's continuation. Each ContParams built along the way reuses the incoming
 * Aux, so cancellation and error handling stay shared down the chain. Steps that take the id,
 * ContParams and Point tuple first consume any pending cancellation and call CCont. The other
 * types turn count blocks into transact blocks, or pass a stored transact to Cont.
 */
namespace QualetoInterop;

public static partial class ProcessBuilders
{
    internal sealed partial class SimulationHolder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
#pragma warning disable 1591
        /// <summary>
        /// Evaluates the held simulation against the current run and passes the resulting block to
        /// Cont. The incoming process id is not read. If cancellation is pending on Aux.Id, the
        /// simulation body is never invoked.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>, global::Simulation.Qualeto.Point> bh)
        {
            global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> bi = bh.Item2;
            global::Simulation.Qualeto.Point bj = bh.Item3;
            if (bi.Aux.Id.CancellationActivated)
            {
                // The flag is cleared before CCont is called. CCont gets null as its Unit
                // argument, which is how F# represents the unit value at runtime.
                bi.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bi.Aux.CCont, null, bj);
            }
            // The Point carries the Run. The simulation body is a function from Run to a block and
            // is applied below through this.Body.Invoke.
            global::Simulation.Qualeto.Run bk = bj.Run;
            global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit> bl, bm;
        
            bl = bm = null;
            // The exception is kept in a local rather than handled inside the catch, so Cont and
            // ECont are both called after the try has ended. An exception thrown later by Cont is
            // then not caught here and is not also sent to ECont.
            global::System.Exception bn = null;
            global::System.Exception bo;
            try
            {
                // Only evaluating the body is guarded. Whatever it throws becomes the error passed
                // to ECont below.
                bl = this.Body.Invoke.Invoke(bk);
            }
            catch (global::System.Exception bq)
            {
                // A RuntimeWrappedException is replaced by its WrappedException object before the
                // cast to Exception. Any other exception passes through unchanged.
                object bp = bq is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)bq).WrappedException : bq;
                bo = (global::System.Exception)bp;
                bn = bo;
            }
            bo = bn;
            // A null exception means the body returned normally and bl holds the block for Cont.
            if (bo == null)
            {
                // InvokeFast applies the curried Cont to the block and the Point in a single call.
                // It uses the two-argument override when Cont is an optimized closure.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bi.Cont, bl, bj);
            }
            // On failure, the unwrapped exception and the same Point go to the error continuation
            // of this process's Aux.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bi.Aux.ECont, bo, bj);
        }
    }

    /// <summary>
    /// Continuation for the block produced by the simulation. It wraps the block in SplitByCount
    /// with the stored batch size, runs it on the stored transact, and delivers the resulting
    /// transact to the stored continuation.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SplitTransactClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// The transact the split block is run on. It is copied from ProcessBodyContinuation.
        /// </summary>
        public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;

        /// <summary>
        /// The count passed to SplitByCount, which is the int delivered by the count process. For
        /// example, a count of 5 arrives here as BatchSize 5 and becomes SplitByCount(5, block).
        /// </summary>
        public int BatchSize;

        /// <summary>
        /// Id and continuation of the outer transact-producing process. The split run executes
        /// under them, so its result and errors reach that caller. DebuggerBrowsable Never hides
        /// these fields from debugger variable views.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ProcId ProcessId;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> Continuation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SplitTransactClosure(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> bh, int bi, global::Simulation.Qualeto.ProcId bj, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bk)
        {
            // A new instance is created on each ProcessBodyContinuation.Invoke, so each run
            // captures its own id and continuation.
            this.Payload = bh;
            this.BatchSize = bi;
            this.ProcessId = bj;
            this.Continuation = bk;
        }

        /// <summary>
        /// Receives the block and Point as two arguments, in the optimized two-argument closure
        /// form. No cancellation check is made here.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit> bh, global::Simulation.Qualeto.Point bi)
        {
            global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bj, bk;
        
            bj = bk = null;
            global::System.Exception bl = null;
            global::System.Exception bm;
            try
            {
                // Building the split block and the process that runs it on Payload both happen
                // inside the try. A failure in SplitByCount or BlockModule.Run is therefore routed
                // to ECont instead of escaping.
                bj = global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(this.Payload, global::Simulation.Qualeto.Blocks.Blocks.SplitByCount<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(this.BatchSize, bh));
            }
            catch (global::System.Exception bo)
            {
                object bn = bo is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)bo).WrappedException : bo;
                bm = (global::System.Exception)bn;
                bl = bm;
            }
            // The captured exception is tested only after the try, which keeps the call to the
            // built process outside the guarded region.
            bm = bl;
            if (bm == null)
            {
                bk = bj;
                // On success, the built process starts with the stored id, the stored continuation
                // and the current Point. Its transact result then reaches the original caller's
                // Cont.
                return bk.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(this.ProcessId, this.Continuation, bi));
            }
            // Uses the stored Continuation's ECont. ProcessBodyContinuation gives the block
            // continuation the same Aux, so both lead to the same error handler.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.Continuation.Aux.ECont, bm, bi);
        }
    }

    /// <summary>
    /// Process body that asks NextProcess for a block and continues with SplitTransactClosure. It
    /// carries Payload and BatchSize forward to that closure.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProcessBodyContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;

        public int BatchSize;

        /// <summary>
        /// Process whose result is a block. SplitProcessClosure builds it from a SimulationHolder,
        /// and Invoke replaces its continuation with SplitTransactClosure.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> NextProcess;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ProcessBodyContinuation(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> bh, int bi, global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> bj)
        {
            this.Payload = bh;
            this.BatchSize = bi;
            this.NextProcess = bj;
        }

        /// <summary>
        /// After the cancellation check, wraps SplitTransactClosure in a ContParams that reuses the
        /// incoming Aux. NextProcess therefore shares the caller's cancel and error continuations,
        /// while its block result goes to the split step.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> bh)
        {
            global::Simulation.Qualeto.ProcId bi = bh.Item1;
            global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bj = bh.Item2;
            global::Simulation.Qualeto.Point bk = bh.Item3;
            // A pending cancellation is consumed here and CCont is called, so NextProcess is not
            // started.
            if (bj.Aux.Id.CancellationActivated)
            {
                bj.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bj.Aux.CCont, null, bk);
            }
            // The closure captures this process's id and ContParams, so the split result can be
            // delivered to the original caller after NextProcess yields its block.
            global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> bl = new global::QualetoInterop.ProcessBuilders.SplitTransactClosure(this.Payload, this.BatchSize, bi, bj);
            global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> bm = new global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>(bl, bj.Aux);
            // NextProcess runs under the same process id and Point that this step received.
            return this.NextProcess.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>, global::Simulation.Qualeto.Point>(bi, bm, bk));
        }
    }

    /// <summary>
    /// Continuation of the count process. It receives the computed int and the Point, builds the
    /// block-producing and splitting processes for that count, and starts them under the stored id
    /// and continuation.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SplitProcessClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// Simulation whose body maps a Run to the block to be split. It is wrapped in a new
        /// SimulationHolder on each Invoke.
        /// </summary>
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> SimulationBody;

        public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ProcId ProcessId;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> Continuation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SplitProcessClosure(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> bh, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> bi, global::Simulation.Qualeto.ProcId bj, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bk)
        {
            // Values are stored as given. CountProcessContinuation creates a new closure on each
            // Invoke, so instances are not shared between runs.
            this.SimulationBody = bh;
            this.Payload = bi;
            this.ProcessId = bj;
            this.Continuation = bk;
        }

        /// <summary>
        /// bh is the count. If the count process yields 3, this builds
        /// ProcessBodyContinuation(Payload, 3, bm), whose split step later calls SplitByCount(3,
        /// block).
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(int bh, global::Simulation.Qualeto.Point bi)
        {
            global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bj, bk;
        
            bj = bk = null;
            global::System.Exception bl = null;
            global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> bm;
            global::System.Exception bn;
            try
            {
                // Only construction is inside the try. The processes are started after it, so
                // exceptions raised while they run are not caught by this method.
                bm = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>(new global::QualetoInterop.ProcessBuilders.SimulationHolder(this.SimulationBody));
                bj = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new global::QualetoInterop.ProcessBuilders.ProcessBodyContinuation(this.Payload, bh, bm));
            }
            catch (global::System.Exception bp)
            {
                object bo = bp is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)bp).WrappedException : bp;
                bn = (global::System.Exception)bo;
                bl = bn;
            }
            bn = bl;
            if (bn == null)
            {
                bk = bj;
                // On success, the new transact process starts with the stored process id, the
                // stored continuation and the current Point.
                return bk.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(this.ProcessId, this.Continuation, bi));
            }
            // If construction fails, the exception goes to the stored continuation's ECont with
            // the current Point.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.Continuation.Aux.ECont, bn, bi);
        }
    }

    /// <summary>
    /// Entry of the split chain. After the cancellation check, it runs CountProcess and continues
    /// with SplitProcessClosure, which receives the count. SimulationBody and Payload are only
    /// passed on, not used here.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CountProcessContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> SimulationBody;

        public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;

        /// <summary>
        /// Process yielding the batch count. It is run with a ContParams of int that shares the
        /// incoming Aux.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Proc<int> CountProcess;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CountProcessContinuation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> bh, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> bi, global::Simulation.Qualeto.Proc<int> bj)
        {
            this.SimulationBody = bh;
            this.Payload = bi;
            this.CountProcess = bj;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> bh)
        {
            global::Simulation.Qualeto.ProcId bi = bh.Item1;
            global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bj = bh.Item2;
            global::Simulation.Qualeto.Point bk = bh.Item3;
            // If cancellation is pending, it is consumed and CCont is called before CountProcess
            // starts.
            if (bj.Aux.Id.CancellationActivated)
            {
                bj.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bj.Aux.CCont, null, bk);
            }
            // The closure captures the id and ContParams taken from the tuple, so the final
            // transact goes back to whoever invoked this process.
            global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> bl = new global::QualetoInterop.ProcessBuilders.SplitProcessClosure(this.SimulationBody, this.Payload, bi, bj);
            // Reusing bj.Aux lets a cancellation or error inside CountProcess reach the same CCont
            // and ECont as the rest of the chain.
            global::Simulation.Qualeto.ContParams<int> bm = new global::Simulation.Qualeto.ContParams<int>(bl, bj.Aux);
            return this.CountProcess.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<int>, global::Simulation.Qualeto.Point>(bi, bm, bk));
        }
    }

    /// <summary>
    /// Maps a count-producing block to a transact-producing block whose process is a
    /// TransactProcessInvoker holding the given block. The class holds no state, so the shared
    /// Instance can serve every call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CountToTransactBlock : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, int>, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CountToTransactBlock()
        {
        }

        public override global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> Invoke(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, int> bh)
        {
            return new global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new global::QualetoInterop.ProcessBuilders.TransactProcessInvoker(bh));
        }

        /// <summary>
        /// Single stateless instance that callers reuse instead of allocating a new one.
        /// </summary>
        internal static readonly global::QualetoInterop.ProcessBuilders.CountToTransactBlock Instance = new global::QualetoInterop.ProcessBuilders.CountToTransactBlock();
    }

    /// <summary>
    /// Process function of a block built by CountToTransactBlock. It takes the input transact
    /// together with the process id, ContParams and Point, and gets from
    /// ProcessBuilders.RunCountBlock a process that yields a transact from InnerBlock and that
    /// input.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactProcessInvoker : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// The count-producing block supplied to CountToTransactBlock.Invoke.
        /// </summary>
        public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, int> InnerBlock;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TransactProcessInvoker(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, int> bh)
        {
            this.InnerBlock = bh;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> bh)
        {
            global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> bi = bh.Item1;
            global::Simulation.Qualeto.ProcId bj = bh.Item2;
            global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bk = bh.Item3;
            global::Simulation.Qualeto.Point bl = bh.Item4;
            // A pending cancellation is consumed and sent to CCont before RunCountBlock is called.
            if (bk.Aux.Id.CancellationActivated)
            {
                bk.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bk.Aux.CCont, null, bl);
            }
            // There is no try here, so an exception from RunCountBlock or from running its process
            // leaves this method rather than going to ECont.
            global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bm = global::QualetoInterop.ProcessBuilders.RunCountBlock(this.InnerBlock, bi);
            // The built process runs with the caller's id, ContParams and Point, so its transact
            // result goes straight to the caller's Cont.
            return bm.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(bj, bk, bl));
        }
    }

    /// <summary>
    /// Runs InnerBlock on Payload to get an int-producing process, wraps it with Payload in
    /// IntProcessStep, and starts the result as a transact-producing process under the caller's id
    /// and continuation.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunBlockContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, int> InnerBlock;

        public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RunBlockContinuation(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, int> bh, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> bi)
        {
            this.InnerBlock = bh;
            this.Payload = bi;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> bh)
        {
            global::Simulation.Qualeto.ProcId bi = bh.Item1;
            global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bj = bh.Item2;
            global::Simulation.Qualeto.Point bk = bh.Item3;
            // If cancellation is pending, it is consumed and CCont is called, and neither
            // InnerBlock nor IntProcessStep is touched.
            if (bj.Aux.Id.CancellationActivated)
            {
                bj.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bj.Aux.CCont, null, bk);
            }
            global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bl, bm;
        
            bl = bm = null;
            global::System.Exception bn = null;
            global::Simulation.Qualeto.Proc<int> bo;
            global::System.Exception bp;
            try
            {
                // BlockModule.Run binds InnerBlock to the stored transact and yields a process
                // producing an int. This call and the IntProcessStep wrapping are both inside the
                // try, so a failure in either is sent to ECont.
                bo = global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, int>(this.Payload, this.InnerBlock);
                bl = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new global::QualetoInterop.ProcessBuilders.IntProcessStep(this.Payload, bo));
            }
            catch (global::System.Exception bq)
            {
                object bn2 = bq is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)bq).WrappedException : bq;
                bp = (global::System.Exception)bn2;
                bn = bp;
            }
            bp = bn;
            if (bp == null)
            {
                bm = bl;
                // The process starts outside the try, so exceptions raised while it runs are not
                // turned into ECont calls here.
                return bm.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(bi, bj, bk));
            }
            // The error path uses the incoming ContParams' ECont with the current Point.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bj.Aux.ECont, bp, bk);
        }
    }

    /// <summary>
    /// Process step that, unless cancelled, delivers the stored Payload to Cont. It reads only the
    /// ContParams and Point from its input tuple.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactContinuation4 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TransactContinuation4(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> bh)
        {
            this.Payload = bh;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> bh)
        {
            global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bi = bh.Item2;
            global::Simulation.Qualeto.Point bj = bh.Item3;
            // If cancellation is pending, it is consumed and CCont is called instead of delivering
            // Payload.
            if (bi.Aux.Id.CancellationActivated)
            {
                bi.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bi.Aux.CCont, null, bj);
            }
            // Payload and the Point go to Cont in one InvokeFast call.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bi.Cont, this.Payload, bj);
        }
    }

    [global::System.Serializable]
    internal sealed partial class ProcessRunClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// Transact handed to ContParams.Cont when the closure is applied.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ProcId ProcId;

        /// <summary>
        /// Continuation parameters whose Cont receives Payload.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> ContParams;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ProcessRunClosure(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> bh, global::Simulation.Qualeto.ProcId bi, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> bj)
        {
            this.Payload = bh;
            this.ProcId = bi;
            this.ContParams = bj;
        }

        /// <summary>
        /// Two-argument form of a Unit continuation. It ignores the unit argument and passes
        /// Payload and point to ContParams.Cont, without the cancellation check the tuple-based
        /// steps make.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Core.Unit unit, global::Simulation.Qualeto.Point point)
        {
            return global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.ContParams.Cont, this.Payload, point);
        }
    }
#pragma warning restore 1591
}
