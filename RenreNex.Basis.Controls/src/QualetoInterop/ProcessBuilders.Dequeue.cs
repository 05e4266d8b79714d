/*
 * Builds queue-related steps of a block-based simulation as F# function objects that pass a
 * process id, continuation parameters and a simulation Point along in continuation-passing style.
 * DequeueFunc turns a queue and an int-producing block into a transaction block whose
 * QueueBlockProcess gives each incoming transaction to EnterQueueByBlock. QueueEntryProcess
 * applies BlockModule.Run to Entity and Counter to get a Proc<int>. ProcessWithIntClosure,
 * QueueRunClosure and QueueEnterClosure then carry that int forward as the ordinal given to
 * EnterQueue. ChainedProcessStart runs a unit process and then resumes with a stored transaction
 * through StartProcessClosure2 and TransactContinuation7, while EventiveContinuation runs an
 * Eventive computation as a process step. Every Invoke that takes a ProcId tuple first honours
 * pending cancellation through CCont, and the try blocks send exceptions to ECont instead of
 * throwing them.
 */
namespace QualetoInterop;

public static partial class ProcessBuilders
{
    internal sealed partial class QueueEntryProcess : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
        Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// Builds the step that first gets an int from Counter for Entity and then enters
        /// SourceQueue with it. The pid and cont received here are passed unchanged through
        /// ProcessWithIntClosure into QueueRunClosure, which runs the final queue-entering process
        /// with them.
        /// </summary>
        public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId,
            Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
            Simulation.Qualeto.Point> args)
        {
            var pid = args.Item1;
            Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> cont = args.Item2;
            var point = args.Item3;
            // When cont.Aux.Id reports CancellationActivated, the flag is cleared before CCont is
            // called and nothing else in this step runs; null is the F# unit value passed as
            // CCont's argument.
            if (cont.Aux.Id.CancellationActivated) {
                cont.Aux.Id.DeactivateCancellation();
                return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, point);
            }
            // proc and next both start as null. proc is replaced only if the try block completes,
            // and next takes it just before the call.
            Simulation.Qualeto.Proc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> proc, next = default;
            proc = next;
            System.Exception error = default;
            Simulation.Qualeto.Proc<int> counting;
            System.Exception caught;
            try {
                // BlockModule.Run pairs Entity with Counter to give a Proc<int>. It is not run
                // here; it is handed to ProcessWithIntClosure, which runs it later with the
                // caller's pid and continuation.
                counting = Simulation.Qualeto.Blocks.BlockModule.Run<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int>(Entity, Counter);
                proc = new Simulation.Qualeto.Proc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>((new ProcessWithIntClosure(SourceQueue, Entity, counting)));
            }
            catch (System.Exception ex) {
                // A RuntimeWrappedException is replaced by the object it wraps, so ECont receives
                // the originally thrown value as an Exception.
                var unwrapped = ex is System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : ex;
                caught = (System.Exception)unwrapped;
                error = caught;
            }
            // error stays null only when both the Run call and the constructor completed, so this
            // null test chooses between running the built process and reporting the failure.
            caught = error;
            if (caught == null) {
                next = proc;
                // This call is outside the try block. An exception thrown while the built process
                // runs propagates to the caller instead of going to ECont.
                return next.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId,
                    Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
                    Simulation.Qualeto.Point>(pid, cont, point));
            }
            // On the failure path, the caught exception and the current point go to ECont, and no
            // process is run.
            return Microsoft.FSharp.Core.FSharpFunc<System.Exception, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.ECont, caught, point);
        }
    }

    /// <summary>
    /// Adapts an Eventive&lt;Unit&gt; computation into a process step: it runs Computation at the
    /// current point and continues with its result.
    /// </summary>
    [System.Serializable]
    internal sealed class EventiveContinuation : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>,
        Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// DebuggerBrowsable Never hides this captured field from debugger variable views; the
        /// captured fields below carry the same attribute.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> Computation;

        /// <summary>
        /// Only stores the computation; nothing is evaluated until Invoke is called.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EventiveContinuation(Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> computation) : base()
        {
            this.Computation = computation;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId,
            Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>,
            Simulation.Qualeto.Point> args)
        {
            Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit> cont = args.Item2;
            var point = args.Item3;
            // Same cancellation check as the other process steps: the flag is cleared, CCont is
            // called, and Computation is skipped.
            if (cont.Aux.Id.CancellationActivated) {
                cont.Aux.Id.DeactivateCancellation();
                return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, point);
            }
            // result starts as null, which is also the unit value, so it needs no other value when
            // Computation completes.
            Microsoft.FSharp.Core.Unit result = null;
            System.Exception error = default, caught;
            try {
                // Computation is evaluated synchronously at this point, inside the try block, so
                // its exceptions are captured in error.
                result = Computation.Invoke.Invoke(point);
            }
            catch (System.Exception ex) {
                var unwrapped = ex is System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : ex;
                caught = (System.Exception)unwrapped;
                error = caught;
            }
            caught = error;
            // Only when Computation did not throw is its result passed to cont.Cont. An exception
            // thrown by cont.Cont itself is outside the try block and is not routed to ECont.
            if (caught == null) {
                return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Cont, result, point);
            }
            return Microsoft.FSharp.Core.FSharpFunc<System.Exception, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.ECont, caught, point);
        }
    }

    /// <summary>
    /// A process step that does not read its ProcId. It delivers the captured Transaction to
    /// cont.Cont, unless cancellation is pending.
    /// </summary>
    [System.Serializable]
    internal sealed class TransactContinuation7 : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
        Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal TransactContinuation7(Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transaction) : base()
        {
            // The transaction is fixed at construction, so every run of this step yields the same
            // Transaction object.
            this.Transaction = transaction;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId,
            Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
            Simulation.Qualeto.Point> args)
        {
            Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> cont = args.Item2;
            var point = args.Item3;
            if (cont.Aux.Id.CancellationActivated) {
                cont.Aux.Id.DeactivateCancellation();
                return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, point);
            }
            // The stored Transaction becomes the result of this step, replacing whatever value the
            // preceding process produced.
            return Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Cont, Transaction, point);
        }
    }

    /// <summary>
    /// Continuation called with the unit result of the process that ChainedProcessStart runs; it
    /// resumes the transaction flow with the pid and parameters captured there. Deriving from
    /// OptimizedClosures.FSharpFunc lets FSharpFunc.InvokeFast call the two-argument Invoke
    /// directly.
    /// </summary>
    [System.Serializable]
    internal sealed class StartProcessClosure2 : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Core.Unit,
        Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Simulation.Qualeto.ProcId ProcessId;

        /// <summary>
        /// Params is the original transaction continuation: its Cont later receives Transaction,
        /// and its Aux.ECont receives construction failures.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> Params;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StartProcessClosure2(Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transaction, Simulation.Qualeto.ProcId processId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters) : base()
        {
            this.Transaction = transaction;
            // ProcessId is the pid of the ChainedProcessStart call that created this closure, so
            // the resumed step runs under the same process.
            this.ProcessId = processId;
            this.Params = parameters;
        }

        /// <summary>
        /// This method has no cancellation check of its own; TransactContinuation7 performs it when
        /// the built process is invoked.
        /// </summary>
        public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unit, Simulation.Qualeto.Point point)
        {
            Simulation.Qualeto.Proc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> proc, next = default;
            proc = next;
            System.Exception error = default;
            System.Exception caught;
            try {
                // Wrapping TransactContinuation7 in a Proc lets the stored transaction be
                // delivered through the same Proc invocation path as the other steps.
                proc = new Simulation.Qualeto.Proc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new TransactContinuation7(Transaction));
            }
            catch (System.Exception ex) {
                var unwrapped = ex is System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : ex;
                caught = (System.Exception)unwrapped;
                error = caught;
            }
            caught = error;
            if (caught == null) {
                next = proc;
                // Runs with the captured ProcessId and Params, so Params.Cont receives Transaction
                // after the cancellation check in TransactContinuation7.
                return next.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId,
                        Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
                        Simulation.Qualeto.Point>(ProcessId, Params, point));
            }
            // If building the Proc threw, the error goes to the captured parameters' ECont and
            // Transaction is never delivered.
            return Microsoft.FSharp.Core.FSharpFunc<System.Exception, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(Params.Aux.ECont, caught, point);
        }
    }

    /// <summary>
    /// Runs the unit process Process first and then continues with the captured Transaction, so the
    /// caller's continuation sees Transaction rather than the unit result.
    /// </summary>
    [System.Serializable]
    internal sealed class ChainedProcessStart : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
        Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> Process;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ChainedProcessStart(Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transaction, Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> process) : base()
        {
            this.Transaction = transaction;
            this.Process = process;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId,
            Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
            Simulation.Qualeto.Point> args)
        {
            var pid = args.Item1;
            Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> cont = args.Item2;
            var point = args.Item3;
            if (cont.Aux.Id.CancellationActivated) {
                cont.Aux.Id.DeactivateCancellation();
                return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, point);
            }
            // onDone captures this call's pid and cont so that, once Process finishes,
            // StartProcessClosure2 can resume with them.
            Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit>> onDone = (new StartProcessClosure2(Transaction, pid, cont));
            // The unit continuation reuses cont.Aux, so Process shares the same Id, CCont and
            // ECont as the transaction continuation; only the success path differs.
            Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit> unitCont = (new Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>(onDone, cont.Aux));
            // Process runs under the same pid, and control returns to the transaction flow only
            // through onDone.
            return Process.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId,
                Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Point>(pid, unitCont, point));
        }
    }

    /// <summary>
    /// Transaction block body that enters Queue using a fixed Ordinal received earlier;
    /// QueueRunClosure creates one for each ordinal it receives.
    /// </summary>
    [System.Serializable]
    internal sealed class QueueEnterClosure : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>,
        Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
        Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
    {
        public Simulation.Qualeto.Blocks.Queue Queue;

        /// <summary>
        /// Ordinal is the int delivered by the Proc&lt;int&gt; in ProcessWithIntClosure; for
        /// example, if that process yields 3, EnterQueue is called with 3.
        /// </summary>
        public int Ordinal;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal QueueEnterClosure(Simulation.Qualeto.Blocks.Queue queue, int ordinal) : base()
        {
            // Both values are fixed here, so only the transaction, pid, cont and point vary
            // between calls.
            this.Queue = queue;
            this.Ordinal = ordinal;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>,
            Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
            Simulation.Qualeto.Point> args)
        {
            var transact = args.Item1;
            var pid = args.Item2;
            Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> cont = args.Item3;
            var point = args.Item4;
            if (cont.Aux.Id.CancellationActivated) {
                cont.Aux.Id.DeactivateCancellation();
                return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, point);
            }
            // EnterQueue returns a process rather than acting directly. That process is run at
            // once with the caller's pid, cont and point, and exceptions from EnterQueue or from
            // the run are not caught here.
            Simulation.Qualeto.Proc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> proc = EnterQueue(Queue, Ordinal, transact);
            return proc.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId,
                Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Point>(pid, cont, point));
        }
    }

    /// <summary>
    /// Continuation that receives the int from the Proc&lt;int&gt; and turns it into a queue-entry
    /// process for Transaction. It then runs that process with the pid and parameters captured when
    /// the Proc&lt;int&gt; was started.
    /// </summary>
    [System.Serializable]
    internal sealed class QueueRunClosure : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int,
        Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit>
    {
        public Simulation.Qualeto.Blocks.Queue Queue;

        public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Simulation.Qualeto.ProcId ProcessId;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> Params;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal QueueRunClosure(Simulation.Qualeto.Blocks.Queue queue, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transaction, Simulation.Qualeto.ProcId processId,
            Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters) : base()
        {
            this.Queue = queue;
            this.Transaction = transaction;
            this.ProcessId = processId;
            this.Params = parameters;
        }

        /// <summary>
        /// ordinal arrives as the first curried argument; the captured fields supply everything
        /// else.
        /// </summary>
        public override Microsoft.FSharp.Core.Unit Invoke(int ordinal, Simulation.Qualeto.Point point)
        {
            Simulation.Qualeto.Proc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> proc, next = default;
            proc = next;
            System.Exception error = default;
            System.Exception caught;
            try {
                // BlockModule.Run applies a block built around QueueEnterClosure to Transaction,
                // yielding the Proc that will call EnterQueue with this ordinal.
                proc = Simulation.Qualeto.Blocks.BlockModule.Run<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>,
                        Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(Transaction,
                        new Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>,
                            Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>((new QueueEnterClosure(Queue, ordinal))));
            }
            catch (System.Exception ex) {
                var unwrapped = ex is System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : ex;
                caught = (System.Exception)unwrapped;
                error = caught;
            }
            caught = error;
            if (caught == null) {
                next = proc;
                // Runs with the captured ProcessId and Params, so the Proc's result goes through
                // the continuation parameters originally given to ProcessWithIntClosure.
                return next.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId,
                        Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
                        Simulation.Qualeto.Point>(ProcessId, Params, point));
            }
            // If building the Proc threw, the error goes to the captured ECont and the queue is
            // never entered.
            return Microsoft.FSharp.Core.FSharpFunc<System.Exception, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(Params.Aux.ECont, caught, point);
        }
    }

    /// <summary>
    /// Process step that runs the Proc&lt;int&gt; first, then uses its int as the ordinal for
    /// entering Queue with Transaction.
    /// </summary>
    [System.Serializable]
    internal sealed class ProcessWithIntClosure : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
        Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
    {
        public Simulation.Qualeto.Blocks.Queue Queue;

        public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Simulation.Qualeto.Proc<int> Process;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ProcessWithIntClosure(Simulation.Qualeto.Blocks.Queue queue, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transaction, Simulation.Qualeto.Proc<int> process) : base()
        {
            this.Queue = queue;
            this.Transaction = transaction;
            this.Process = process;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
            Simulation.Qualeto.Point> args)
        {
            var pid = args.Item1;
            Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> cont = args.Item2;
            var point = args.Item3;
            if (cont.Aux.Id.CancellationActivated) {
                cont.Aux.Id.DeactivateCancellation();
                return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, point);
            }
            // onOrdinal is the success continuation for the int. It captures pid and cont so the
            // transaction flow can resume with them.
            Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit>> onOrdinal =
                (new QueueRunClosure(Queue, Transaction, pid, cont));
            // cont.Aux is shared, so cancellation and errors during the int process are handled by
            // the same CCont and ECont as the surrounding transaction step.
            Simulation.Qualeto.ContParams<int> intCont = (new Simulation.Qualeto.ContParams<int>(onOrdinal, cont.Aux));
            return Process.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<int>,
                Simulation.Qualeto.Point>(pid, intCont, point));
        }
    }

    /// <summary>
    /// Curried function from a queue and an int-producing block to a transaction-to-transaction
    /// block. It captures nothing, so a single Instance serves every call.
    /// </summary>
    [System.Serializable]
    internal sealed class DequeueFunc : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Simulation.Qualeto.Blocks.Queue, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int>,
        Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>
    {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DequeueFunc() : base()
        {
        }

        public override Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> Invoke(Simulation.Qualeto.Blocks.Queue queue,
            Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int> block)
        {
            // No work happens here; the returned Block only wraps QueueBlockProcess, which acts
            // when the block is run with a transaction.
            return (new Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>,
                Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>((new QueueBlockProcess(queue, block))));
        }

        /// <summary>
        /// Shared instance; DequeueFunc has no fields, so reusing it carries no per-call state.
        /// </summary>
        internal static readonly DequeueFunc Instance = (new DequeueFunc());
    }

    /// <summary>
    /// Block body that, for each incoming transaction, asks EnterQueueByBlock for a process built
    /// from Queue, Block and that transaction, and runs it.
    /// </summary>
    [System.Serializable]
    internal sealed class QueueBlockProcess : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>,
        Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
        Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
    {
        public Simulation.Qualeto.Blocks.Queue Queue;

        public Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int> Block;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal QueueBlockProcess(Simulation.Qualeto.Blocks.Queue queue, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int> block) : base()
        {
            this.Queue = queue;
            this.Block = block;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>,
            Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
            Simulation.Qualeto.Point> args)
        {
            var transact = args.Item1;
            var pid = args.Item2;
            Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> cont = args.Item3;
            var point = args.Item4;
            if (cont.Aux.Id.CancellationActivated) {
                cont.Aux.Id.DeactivateCancellation();
                return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, point);
            }
            // Unlike QueueEnterClosure, no ordinal is computed here: the Block itself is passed to
            // EnterQueueByBlock together with the transaction.
            Simulation.Qualeto.Proc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> proc = EnterQueueByBlock(Queue, Block, transact);
            return proc.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId,
                Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Point>(pid, cont, point));
        }
    }

    [System.Serializable]
    internal sealed partial class QueueBlockState : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
        Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// Holds the same queue, int block and transaction that QueueBlockProcess combines, as
        /// public fields set by the constructor.
        /// </summary>
        public Simulation.Qualeto.Blocks.Queue BlockQueue;

        public Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int> Block;

        public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal QueueBlockState(Simulation.Qualeto.Blocks.Queue blockQueue, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int> block,
            Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> payload) : base()
        {
            this.BlockQueue = blockQueue;
            this.Block = block;
            this.Payload = payload;
        }
    }
}
