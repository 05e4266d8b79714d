/*
 * Builds blocks over transacts whose payload is a map from string to object, in the curried,
 * continuation-passing style of F# function objects. Each *Apply class takes an argument: a
 * Parameter, a Simulation, a plain value, or a Dynamics in the partial class. From it, the class
 * pairs a block that yields a function T0 -> a with an inner block that applies that function.
 * When the pair runs, the transact block is started with a replacement ContParams whose Cont is a
 * step closure; only when that closure is called does the inner block run, with the caller's
 * process id and original continuations. The caller's Aux is handed through unchanged, so the
 * cancellation flag and the cancel and error continuations are shared by every step. The RunGuard
 * classes evaluate a Parameter or Simulation against the current run and send the value to Cont or
 * the exception to ECont.
 */
namespace QualetoInterop {
public static partial class ClosureFactory
{
    /// <summary>
    /// Curried step that takes a Parameter&lt;T0&gt; and gives a block from a transact to a. It
    /// captures only the function-producing block, and every Invoke builds a fresh pair of blocks,
    /// so one instance can be applied to several parameters.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockParameterApply<T0, a> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Parameter<T0>, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, a>> {
        /// <summary>
        /// Runs first in every block this class builds: for an incoming transact it yields the
        /// function T0 -&gt; a that the inner block later applies.
        /// </summary>
        public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> Block;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BlockParameterApply(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> block) {
            this.Block = block;
        }
        /// <summary>
        /// The inner block captures the parameter, and the outer block captures both blocks.
        /// Nothing runs here; the returned block starts Block only when the returned block is
        /// itself invoked.
        /// </summary>
        public override global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, a> Invoke(global::Simulation.Qualeto.Parameter<T0> parameter) {
            global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> innerBlock = new global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a>(new global::QualetoInterop.ClosureFactory.ParameterProcessInvoker<T0, a>(parameter));
            return new global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, a>(new global::QualetoInterop.ClosureFactory.TransactStepProcessor<T0, a>(this.Block, innerBlock));
        }
    }
    /// <summary>
    /// Continuation taking two arguments, the function and the point, installed as Cont of the
    /// transact block by TransactStepProcessor. It carries the outer call's process id and
    /// ContParams so the inner block reports to the caller's continuations, not to the ones built
    /// for the transact block.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockStepClosure<T0, a> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
        /// <summary>
        /// Inner block that applies the function; it is set once by the constructor and shared by
        /// every resumption.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> Block;
        /// <summary>
        /// Process id of the outer call, passed on unchanged so both blocks run under the same
        /// process.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ProcId ProcessId;
        /// <summary>
        /// The caller's own continuation parameters, whose Cont takes an a; the inner block's
        /// result goes here.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ContParams<a> ContParams;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BlockStepClosure(global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> block, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<a> contParams) {
            this.Block = block;
            this.ProcessId = processId;
            this.ContParams = contParams;
        }
        /// <summary>
        /// The point comes from this call, not from the outer one, so the inner block continues
        /// where the transact block finished rather than where the outer call began.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Core.FSharpFunc<T0, a> function, global::Simulation.Qualeto.Point point) {
            return this.Block.Invoke.Invoke(new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>(function, this.ProcessId, this.ContParams, point));
        }
    }
    /// <summary>
    /// Body of the block returned by BlockParameterApply. It takes a tuple: the transact, the
    /// process id, the caller's ContParams&lt;a&gt; and the point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactStepProcessor<T0, a> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
        public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> TransactBlock;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> InnerBlock;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TransactStepProcessor(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> transactBlock, global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> innerBlock) {
            this.TransactBlock = transactBlock;
            this.InnerBlock = innerBlock;
        }
        /// <summary>
        /// Item1 is the transact, Item2 the process id, Item3 the caller's ContParams&lt;a&gt; and
        /// Item4 the current point.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point> args) {
            // The transact block gives the function, which the inner block then applies.
            global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> next = new global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>>(new global::QualetoInterop.ClosureFactory.BlockStepClosure<T0, a>(this.InnerBlock, args.Item2, args.Item3), args.Item3.Aux);
            // The inner block is reachable only through next.Cont, so it runs only if the transact
            // block completes through its Cont, and at most as often as that Cont is called.
            return this.TransactBlock.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>>, global::Simulation.Qualeto.Point>(args.Item1, args.Item2, next, args.Item4));
        }
    }
    /// <summary>
    /// Body of the inner block for the Parameter variant. It receives the function from the step
    /// closure and runs the process that A builds from the captured parameter and that function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ParameterProcessInvoker<T0, a> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
        /// <summary>
        /// Parameter captured when BlockParameterApply.Invoke was called; the same instance is used
        /// on every run of the inner block.
        /// </summary>
        public global::Simulation.Qualeto.Parameter<T0> Parameter;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ParameterProcessInvoker(global::Simulation.Qualeto.Parameter<T0> parameter) {
            this.Parameter = parameter;
        }
        /// <summary>
        /// Unpacks the tuple passed by BlockStepClosure: function, process id, the caller's
        /// ContParams&lt;a&gt; and the point.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point> args) {
            global::Microsoft.FSharp.Core.FSharpFunc<T0, a> function = args.Item1;
            global::Simulation.Qualeto.ProcId processId = args.Item2;
            global::Simulation.Qualeto.ContParams<a> contParams = args.Item3;
            global::Simulation.Qualeto.Point point = args.Item4;
            // If cancellation was activated while the transact block ran, the flag is cleared and
            // control goes to the cancel continuation with unit, passed as null, so A is never
            // called and Cont is never reached.
            if (contParams.Aux.Id.CancellationActivated) {
                contParams.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Aux.CCont, null, point);
            }
            // The process is run with the caller's id, continuations and point, so its result,
            // errors and cancellation go straight to the caller and this method adds no handling
            // of its own.
            global::Simulation.Qualeto.Proc<a> process = global::QualetoInterop.ClosureFactory.A<T0, a>(this.Parameter, function);
            return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>(processId, contParams, point));
        }
    }
    /// <summary>
    /// Process body that evaluates the captured Parameter for the current run. The value goes to
    /// Cont; an exception thrown during evaluation goes to ECont.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ParameterRunGuard<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
        /// <summary>
        /// Parameter evaluated on each invocation; nothing is cached between calls.
        /// </summary>
        public global::Simulation.Qualeto.Parameter<T0> Parameter;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ParameterRunGuard(global::Simulation.Qualeto.Parameter<T0> parameter) {
            this.Parameter = parameter;
        }
        /// <summary>
        /// Item2 is the ContParams&lt;T0&gt; and Item3 the point; the process id in Item1 is not
        /// read.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args) {
            global::Simulation.Qualeto.ContParams<T0> contParams = args.Item2;
            global::Simulation.Qualeto.Point point = args.Item3;
            // Same cancellation guard as the invokers: the flag is cleared and the cancel
            // continuation gets unit, so the parameter is not evaluated at all.
            if (contParams.Aux.Id.CancellationActivated) {
                contParams.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Aux.CCont, null, point);
            }
            // The parameter is evaluated against the run that owns the current point, not against
            // the point itself.
            global::Simulation.Qualeto.Run run = point.Run;
            // value starts as default(T0) and is only passed on if evaluation succeeds, so the
            // default never reaches Cont.
            T0 value;
            {
                T0 initial;
                initial = default(T0);
                value = initial;
            }
            // caught stays null unless the try fails; its value alone picks the branch below.
            global::System.Exception caught = default(global::System.Exception), error;
            // Only the evaluation sits inside the try. Both continuations are called after it, so
            // an exception thrown by a later step inside Cont is not caught here and turned into a
            // call to ECont.
            try {
                value = this.Parameter.Invoke.Invoke(run);
            } catch (global::System.Exception ex) {
                // A RuntimeWrappedException is replaced by the object it wraps; any other
                // exception is kept as it is.
                object wrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
                error = (global::System.Exception)wrapped;
                caught = error;
            }
            error = caught;
            // Example: if evaluation returns 5, Cont gets (5, point). If evaluation throws, the
            // exception goes to ECont with the same point and Cont is never called.
            if (error == null) {
                return global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Cont, value, point);
            }
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Aux.ECont, error, point);
        }
    }
    /// <summary>
    /// Counterpart of BlockParameterApply for a Simulation&lt;T0&gt; argument. It pairs
    /// SimulationProcessInvoker with SimulationBlockPair in the same order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockSimulationApply2<T0, a> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Simulation<T0>, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, a>> {
        /// <summary>
        /// Block yielding the function T0 -&gt; a from a transact; it runs before the
        /// simulation-based inner block.
        /// </summary>
        public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> Block;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BlockSimulationApply2(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> block) {
            this.Block = block;
        }
        /// <summary>
        /// Builds the two blocks without running either; the simulation is captured by the inner
        /// block.
        /// </summary>
        public override global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, a> Invoke(global::Simulation.Qualeto.Simulation<T0> simulation) {
            global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> innerBlock = new global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a>(new global::QualetoInterop.ClosureFactory.SimulationProcessInvoker<T0, a>(simulation));
            return new global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, a>(new global::QualetoInterop.ClosureFactory.SimulationBlockPair<T0, a>(this.Block, innerBlock));
        }
    }
    /// <summary>
    /// Body of the block returned by BlockSimulationApply2. It has the same flow as
    /// TransactStepProcessor, but resumes through BlockInvocationClosure.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationBlockPair<T0, a> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
        /// <summary>
        /// Outer block, started first on every run with the replacement continuation parameters.
        /// </summary>
        public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> TransactBlock;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> InnerBlock;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SimulationBlockPair(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> transactBlock, global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> innerBlock) {
            this.TransactBlock = transactBlock;
            this.InnerBlock = innerBlock;
        }
        /// <summary>
        /// The tuple holds the transact, process id, the caller's ContParams&lt;a&gt; and the
        /// point, as in TransactStepProcessor.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point> args) {
            // The transact block gives the function, which the inner block then applies.
            global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> next = new global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>>(new global::QualetoInterop.ClosureFactory.BlockInvocationClosure<T0, a>(this.InnerBlock, args.Item2, args.Item3), args.Item3.Aux);
            // The result is whatever the transact block returns; the inner block starts only from
            // within next.Cont.
            return this.TransactBlock.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>>, global::Simulation.Qualeto.Point>(args.Item1, args.Item2, next, args.Item4));
        }
    }
    /// <summary>
    /// Inner block for the Simulation variant. It runs the process that A builds from the captured
    /// simulation and the function the transact block produced.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationProcessInvoker<T0, a> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
        /// <summary>
        /// Simulation captured by BlockSimulationApply2.Invoke and reused on every run.
        /// </summary>
        public global::Simulation.Qualeto.Simulation<T0> Simulation;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SimulationProcessInvoker(global::Simulation.Qualeto.Simulation<T0> simulation) {
            this.Simulation = simulation;
        }
        /// <summary>
        /// Called through BlockInvocationClosure with the function, the outer process id, the
        /// caller's continuations and the point where the transact block finished.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point> args) {
            global::Microsoft.FSharp.Core.FSharpFunc<T0, a> function = args.Item1;
            global::Simulation.Qualeto.ProcId processId = args.Item2;
            global::Simulation.Qualeto.ContParams<a> contParams = args.Item3;
            global::Simulation.Qualeto.Point point = args.Item4;
            // A pending cancellation is consumed here: the flag is cleared and the cancel
            // continuation is called, so A and the process are skipped.
            if (contParams.Aux.Id.CancellationActivated) {
                contParams.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Aux.CCont, null, point);
            }
            // Running the process with the caller's ContParams sends its a result straight to the
            // caller's Cont.
            global::Simulation.Qualeto.Proc<a> process = global::QualetoInterop.ClosureFactory.A<T0, a>(this.Simulation, function);
            return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>(processId, contParams, point));
        }
    }
    /// <summary>
    /// Process body that evaluates the captured Simulation for the current run and sends the value
    /// or the exception onward. It follows the same order as ParameterRunGuard.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationRunGuard<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
        public global::Simulation.Qualeto.Simulation<T0> Simulation;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SimulationRunGuard(global::Simulation.Qualeto.Simulation<T0> simulation) {
            this.Simulation = simulation;
        }
        /// <summary>
        /// Only Item2 (the continuation parameters) and Item3 (the point) are used.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args) {
            global::Simulation.Qualeto.ContParams<T0> contParams = args.Item2;
            global::Simulation.Qualeto.Point point = args.Item3;
            // Cancellation is checked before evaluation, so a cancelled process never evaluates
            // the simulation.
            if (contParams.Aux.Id.CancellationActivated) {
                contParams.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Aux.CCont, null, point);
            }
            // Evaluation uses the run of the current point.
            global::Simulation.Qualeto.Run run = point.Run;
            T0 value;
            {
                T0 initial;
                initial = default(T0);
                value = initial;
            }
            global::System.Exception caught = default(global::System.Exception), error;
            // As in ParameterRunGuard, only the evaluation is guarded; exceptions raised by a
            // continuation propagate out of Invoke instead of reaching ECont.
            try {
                value = this.Simulation.Invoke.Invoke(run);
            } catch (global::System.Exception ex) {
                object wrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
                error = (global::System.Exception)wrapped;
                caught = error;
            }
            error = caught;
            // Exactly one continuation is called: Cont with the value when caught is null,
            // otherwise ECont with the exception.
            if (error == null) {
                return global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Cont, value, point);
            }
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Aux.ECont, error, point);
        }
    }
    [global::System.Serializable]
    internal sealed partial class BlockDynamicsApply<T0, TResult> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Dynamics<T0>, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult>> {
        /// <summary>
        /// Block yielding the function T0 -&gt; TResult from a transact, used by the Dynamics
        /// variant.
        /// </summary>
        public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, TResult>> Block;
    }
    internal sealed partial class DynamicsTupleApplicator<T0, a> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T0>>, global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<a>> {
        /// <summary>
        /// The selector is applied to the pair of transacts straight away, giving an
        /// Eventive&lt;T0&gt;. The Dynamics is turned into an Eventive of functions through
        /// DynamicsPointAdapter, and both are passed to EventiveModule.Ap, whose result is
        /// returned.
        /// </summary>
        public override global::Simulation.Qualeto.Eventive<a> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T0>> selector, global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> pair) {
            return global::Simulation.Qualeto.EventiveModule.Ap<T0, a>(new global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>>(new global::QualetoInterop.ClosureFactory.DynamicsPointAdapter<T0, a>(this.Dynamics)), selector.Invoke(pair));
        }
    }
    /// <summary>
    /// Adapts a Dynamics of functions to the shape the Eventive constructor takes, a closure from
    /// Point to the function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsPointAdapter<T0, a> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> {
        /// <summary>
        /// Dynamics evaluated each time the adapter is called; no value is stored between points.
        /// </summary>
        public global::Simulation.Qualeto.Dynamics<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> Dynamics;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DynamicsPointAdapter(global::Simulation.Qualeto.Dynamics<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> dynamics) {
            this.Dynamics = dynamics;
        }
        /// <summary>
        /// The Dynamics is read at the given point only when this is called, so each point can
        /// yield a different function.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpFunc<T0, a> Invoke(global::Simulation.Qualeto.Point point) {
            return this.Dynamics.Invoke.Invoke(point);
        }
    }
    /// <summary>
    /// Variant for a plain T0 value known when the block is built. Nothing is evaluated against a
    /// run; the value is applied as it is.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockFromValueApply<T0, a> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, a>> {
        /// <summary>
        /// Block yielding the function from a transact; it runs before
        /// ContinuationWithCancellation.
        /// </summary>
        public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> Block;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BlockFromValueApply(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> block) {
            this.Block = block;
        }
        /// <summary>
        /// Captures value in the inner block and pairs it with Block through TransactBlockPair.
        /// </summary>
        public override global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, a> Invoke(T0 value) {
            global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> innerBlock = new global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a>(new global::QualetoInterop.ClosureFactory.ContinuationWithCancellation<T0, a>(value));
            return new global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, a>(new global::QualetoInterop.ClosureFactory.TransactBlockPair<T0, a>(this.Block, innerBlock));
        }
    }
    /// <summary>
    /// Body of the block returned by BlockFromValueApply. It works like TransactStepProcessor but
    /// resumes through ProcessBlockClosure.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactBlockPair<T0, a> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
        /// <summary>
        /// Outer block, run first with the replacement continuation parameters.
        /// </summary>
        public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> TransactBlock;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> InnerBlock;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TransactBlockPair(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> transactBlock, global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> innerBlock) {
            this.TransactBlock = transactBlock;
            this.InnerBlock = innerBlock;
        }
        /// <summary>
        /// The tuple holds the transact, process id, the caller's ContParams&lt;a&gt; and the
        /// point.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point> args) {
            // The transact block gives the function, which the inner block then applies.
            global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>> next = new global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>>(new global::QualetoInterop.ClosureFactory.ProcessBlockClosure<T0, a>(this.InnerBlock, args.Item2, args.Item3), args.Item3.Aux);
            // The inner block runs only when the transact block calls next.Cont.
            return this.TransactBlock.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>>, global::Simulation.Qualeto.Point>(args.Item1, args.Item2, next, args.Item4));
        }
    }
    /// <summary>
    /// Inner block for a plain value. It applies the function to the captured value inside the
    /// block itself, checking for cancellation both before and after the call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ContinuationWithCancellation<T0, a> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
        /// <summary>
        /// Value captured by BlockFromValueApply.Invoke; each run applies the function to this same
        /// value.
        /// </summary>
        public T0 Value;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ContinuationWithCancellation(T0 value) {
            this.Value = value;
        }
        /// <summary>
        /// Item1 is the function, Item3 the caller's continuation parameters and Item4 the point;
        /// the process id is not read.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point> args) {
            global::Microsoft.FSharp.Core.FSharpFunc<T0, a> function = args.Item1;
            global::Simulation.Qualeto.ContParams<a> contParams = args.Item3;
            global::Simulation.Qualeto.Point point = args.Item4;
            // A cancellation pending on entry is cleared and reported to the cancel continuation,
            // so the function is not applied.
            if (contParams.Aux.Id.CancellationActivated) {
                contParams.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Aux.CCont, null, point);
            }
            // The function is applied directly, with no try; an exception it throws leaves Invoke
            // instead of going to ECont.
            a result = function.Invoke(this.Value);
            // Checked again because cancellation can be activated while the function runs.
            // Example: the function maps 3 to 9, but if the flag is set by then, 9 is dropped and
            // the cancel continuation runs instead of Cont.
            if (contParams.Aux.Id.CancellationActivated) {
                contParams.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Aux.CCont, null, point);
            }
            // Reached only if neither check found cancellation; the result goes to the caller's
            // Cont at the same point.
            return global::Microsoft.FSharp.Core.FSharpFunc<a, global::Simulation.Qualeto.Point>.InvokeFast(contParams.Cont, result, point);
        }
    }
    /// <summary>
    /// Continuation that SimulationBlockPair installs as Cont of the transact block. It resumes the
    /// inner block with the stored process id and the caller's ContParams.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockInvocationClosure<T0, a> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
        /// <summary>
        /// Inner block to resume; it is set once by the constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> Block;
        /// <summary>
        /// Process id of the outer call, reused for the inner block.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ProcId ProcessId;
        /// <summary>
        /// The caller's continuation parameters; the inner block reports its a result to them.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ContParams<a> ContParams;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BlockInvocationClosure(global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> block, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<a> contParams) {
            this.Block = block;
            this.ProcessId = processId;
            this.ContParams = contParams;
        }
        /// <summary>
        /// Takes the function and the point at which the transact block finished and starts the
        /// inner block there.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Core.FSharpFunc<T0, a> function, global::Simulation.Qualeto.Point point) {
            return this.Block.Invoke.Invoke(new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>(function, this.ProcessId, this.ContParams, point));
        }
    }
    /// <summary>
    /// Continuation that TransactBlockPair installs as Cont of the transact block. It resumes
    /// ContinuationWithCancellation with the outer process id and continuations.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProcessBlockClosure<T0, a> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
        /// <summary>
        /// Inner block to resume; it is fixed at construction.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> Block;
        /// <summary>
        /// Process id of the outer call, passed on unchanged.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ProcId ProcessId;
        /// <summary>
        /// The caller's own continuation parameters, where the final a is delivered.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ContParams<a> ContParams;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ProcessBlockClosure(global::Simulation.Qualeto.Blocks.Block<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, a> block, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<a> contParams) {
            this.Block = block;
            this.ProcessId = processId;
            this.ContParams = contParams;
        }
        /// <summary>
        /// Repacks the function and the current point with the stored id and continuations into the
        /// tuple the inner block expects.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Core.FSharpFunc<T0, a> function, global::Simulation.Qualeto.Point point) {
            return this.Block.Invoke.Invoke(new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<T0, a>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<a>, global::Simulation.Qualeto.Point>(function, this.ProcessId, this.ContParams, point));
        }
    }
}
}
