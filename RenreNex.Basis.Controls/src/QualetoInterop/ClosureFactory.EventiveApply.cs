/*
 * Closure objects that combine blocks over Transact<FSharpMap<string, object>> inputs with
 * Dynamics, Eventive, Parameter and Simulation computations, each written as an FSharpFunc
 * subclass. Block-level application chains two blocks: the first yields a function T0 -> TResult,
 * a BlockInvokeClosure continuation receives it, and the second block applies it to an argument
 * while reusing the caller's ProcId and the Aux of the caller's continuation parameters. The block
 * bodies take a four-item tuple (input, ProcId, ContParams, Point), and the runners here check the
 * cancellation flag on Aux.Id first, clearing it and resuming through CCont instead of doing any
 * work. Eventive-level application turns a plain value, Parameter, Simulation or Dynamics into an
 * Eventive<T0> through a Point function and combines it with EventiveModule.Ap.
 */
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop;

public static partial class ClosureFactory
{
    internal sealed partial class BlockDynamicsApply<T0, TResult> : FSharpFunc<global::Simulation.Qualeto.Dynamics<T0>, Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult>>
    {
        /// <summary>
        /// Keeps the block that, given the transaction input, produces the function T0 -&gt;
        /// TResult; Invoke reuses this same stored block for every Dynamics argument it is applied
        /// to.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BlockDynamicsApply(Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, FSharpFunc<T0, TResult>> dw)
        {
            this.Block = dw;
        }

        /// <summary>
        /// Nothing is evaluated here: the result is a new block whose body is a TransactBlockChain,
        /// so the stored block and dw are only evaluated when that returned block is run with a
        /// tuple.
        /// </summary>
        public override Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult> Invoke(global::Simulation.Qualeto.Dynamics<T0> dw)
        {
            // The second stage takes the function produced by the first stage as its input and,
            // through CancellableProcRunner, applies it to the value of dw.
            Block<FSharpFunc<T0, TResult>, TResult> dx = new Block<FSharpFunc<T0, TResult>, TResult>(new CancellableProcRunner<T0, TResult>(dw));
            return new Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult>(new TransactBlockChain<T0, TResult>(this.Block, dx));
        }
    }

    /// <summary>
    /// Continuation handed to the first stage of a chain: it receives the function value and the
    /// Point at which it was produced, and resumes the second block with the ProcId and ContParams
    /// captured when the chain started. As a two-argument OptimizedClosures subclass it can be
    /// called by InvokeFast with both arguments at once.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockInvokeClosure<T0, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<T0, TResult>, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// The second-stage block, which takes the function as its input and produces the final
        /// TResult.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Block<FSharpFunc<T0, TResult>, TResult> Block;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ProcId ProcId;

        /// <summary>
        /// Continuation parameters of the whole chain; the second block reports its TResult to
        /// these, so the result reaches the chain's caller and not the first stage.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.ContParams<TResult> ContinuationParams;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BlockInvokeClosure(Block<FSharpFunc<T0, TResult>, TResult> dw, global::Simulation.Qualeto.ProcId dx, global::Simulation.Qualeto.ContParams<TResult> dy)
        {
            this.Block = dw;
            this.ProcId = dx;
            this.ContinuationParams = dy;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(FSharpFunc<T0, TResult> dw, global::Simulation.Qualeto.Point dx)
        {
            // Packs the function, the captured ProcId and ContParams, and the Point into the
            // four-item tuple that block bodies expect, in the order input, ProcId, ContParams,
            // Point.
            return this.Block.Invoke.Invoke(new global::System.Tuple<FSharpFunc<T0, TResult>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>(dw, this.ProcId, this.ContinuationParams, dx));
        }
    }

    /// <summary>
    /// Block body whose tuple follows the same layout as the other bodies here: Item1 is the
    /// transaction input, Item2 the ProcId, Item3 the caller's ContParams&lt;TResult&gt;, Item4 the
    /// current Point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactBlockChain<T0, TResult> : FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// First stage; fed the transaction input from Item1, it yields a function T0 -&gt; TResult
        /// rather than a final value.
        /// </summary>
        public Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, FSharpFunc<T0, TResult>> TransactBlock;

        /// <summary>
        /// Second stage; it does not receive the transaction input, only the function reported by
        /// the first stage.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Block<FSharpFunc<T0, TResult>, TResult> NextBlock;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal TransactBlockChain(Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, FSharpFunc<T0, TResult>> dw, Block<FSharpFunc<T0, TResult>, TResult> dx)
        {
            this.TransactBlock = dw;
            this.NextBlock = dx;
        }

        /// <summary>
        /// The transact block gives the function, which the next block then applies.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point> args)
        {
            // The intermediate ContParams carries a BlockInvokeClosure as its value continuation
            // but reuses args.Item3.Aux, so an error or cancellation raised in the first stage
            // goes directly to the caller's ECont or CCont without passing through the second
            // stage.
            global::Simulation.Qualeto.ContParams<FSharpFunc<T0, TResult>> next = new global::Simulation.Qualeto.ContParams<FSharpFunc<T0, TResult>>(new BlockInvokeClosure<T0, TResult>(this.NextBlock, args.Item2, args.Item3), args.Item3.Aux);
            // Control passes to the first stage here; the second stage starts only when the first
            // calls the continuation built above, and the Unit returned is whatever the first
            // stage returns.
            return this.TransactBlock.Invoke.Invoke(new global::System.Tuple<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<FSharpFunc<T0, TResult>>, global::Simulation.Qualeto.Point>(args.Item1, args.Item2, next, args.Item4));
        }
    }

    /// <summary>
    /// Body of the second stage built by BlockDynamicsApply: its input in Item1 is the function
    /// from the first stage, which it applies to the value of the stored Dynamics.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CancellableProcRunner<T0, TResult> : FSharpFunc<global::System.Tuple<FSharpFunc<T0, TResult>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// The argument computation, captured when BlockDynamicsApply.Invoke built this runner.
        /// </summary>
        public global::Simulation.Qualeto.Dynamics<T0> Dynamics;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CancellableProcRunner(global::Simulation.Qualeto.Dynamics<T0> dw)
        {
            this.Dynamics = dw;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<FSharpFunc<T0, TResult>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point> dw)
        {
            FSharpFunc<T0, TResult> item = dw.Item1;
            global::Simulation.Qualeto.ProcId item2 = dw.Item2;
            global::Simulation.Qualeto.ContParams<TResult> item3 = dw.Item3;
            global::Simulation.Qualeto.Point item4 = dw.Item4;
            // A pending cancellation on the process id is consumed here: the flag is cleared
            // before CCont is called, so code reached from CCont sees it cleared, and neither
            // Dynamics nor the function is evaluated.
            if (item3.Aux.Id.CancellationActivated)
            {
                item3.Aux.Id.DeactivateCancellation();
                // null is how F# represents the unit value passed to CCont; InvokeFast supplies it
                // and the Point as two arguments in one call.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(item3.Aux.CCont, null, item4);
            }

            // LiftDynamicsToProc builds a Proc<TResult> from the Dynamics and the function; the
            // next line runs it with the same ProcId, ContParams and Point this body received, so
            // its result and errors go to the caller's continuations.
            global::Simulation.Qualeto.Proc<TResult> eb = ClosureFactory.LiftDynamicsToProc<T0, TResult>(this.Dynamics, item);
            return eb.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>(item2, item3, item4));
        }
    }

    /// <summary>
    /// Proc body that evaluates a Dynamics&lt;T0&gt; at the current Point and passes the value to
    /// Cont, a caught exception to Aux.ECont, or a pending cancellation to Aux.CCont.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsContinuation<T0> : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Simulation.Qualeto.Dynamics<T0> Dynamics;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DynamicsContinuation(global::Simulation.Qualeto.Dynamics<T0> dw)
        {
            this.Dynamics = dw;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> dw)
        {
            global::Simulation.Qualeto.ContParams<T0> item = dw.Item2;
            global::Simulation.Qualeto.Point item2 = dw.Item3;
            // Same cancellation check as in the runners: clear the flag, then resume through CCont
            // with unit without evaluating Dynamics.
            if (item.Aux.Id.CancellationActivated)
            {
                item.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(item.Aux.CCont, null, item2);
            }

            // val and eb are set inside the try and read after it; eb staying null is what marks
            // success, and when eb is set val still holds its default and is not used.
            T0 val = default;
            global::System.Exception eb = null;
            try
            {
                // The Dynamics is evaluated at the full Point, which is the third item of the
                // tuple.
                val = this.Dynamics.Invoke.Invoke(item2);
            }
            catch (global::System.Exception ee)
            {
                // A RuntimeWrappedException carries a thrown object that does not derive from
                // Exception; the wrapped object is taken in its place and cast to Exception before
                // being stored.
                object ed = ee is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ee).WrappedException : ee;
                eb = (global::System.Exception)ed;
            }

            // Continuations are called after the try block, so an exception thrown by Cont itself,
            // or by anything it runs, is not caught here and does not reach ECont.
            if (eb == null)
            {
                return global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(item.Cont, val, item2);
            }

            // Error path: the caught exception and the Point go to Aux.ECont, and the Unit it
            // returns is returned from this body.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(item.Aux.ECont, eb, item2);
        }
    }

    /// <summary>
    /// Curried block application: applied to a block of T0, it returns BlockModule.Ap of the stored
    /// function block and that argument block, both typed over the same transaction input.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockApplyFunction<T0, TResult> : FSharpFunc<Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>, Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult>>
    {
        public Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, FSharpFunc<T0, TResult>> Block;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BlockApplyFunction(Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, FSharpFunc<T0, TResult>> dw)
        {
            this.Block = dw;
        }

        public override Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult> Invoke(Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0> dw)
        {
            // The stored function block is passed first and the argument block second, matching
            // the type order of Ap's generic parameters.
            return BlockModule.Ap<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0, TResult>(this.Block, dw);
        }
    }

    /// <summary>
    /// Like BlockApplyFunction, but its argument is a function from the transaction input to
    /// Eventive&lt;T0&gt;; that function is first wrapped as a block through EventiveProcRunner so
    /// BlockModule.Ap can combine it with the stored function block.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockEventiveApply<T0, TResult> : FSharpFunc<FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T0>>, Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult>>
    {
        public Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, FSharpFunc<T0, TResult>> Block;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BlockEventiveApply(Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, FSharpFunc<T0, TResult>> dw)
        {
            this.Block = dw;
        }

        public override Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult> Invoke(FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T0>> dw)
        {
            // A new EventiveProcRunner block is built on each Invoke, so each argument function
            // gets its own block.
            return BlockModule.Ap<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0, TResult>(this.Block, new Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>(new EventiveProcRunner<T0>(dw)));
        }
    }

    /// <summary>
    /// Block body for an argument given as Transact -&gt; Eventive&lt;T0&gt;: it takes the
    /// transaction input from Item1 and runs the lifted Proc&lt;T0&gt;, which reports to the
    /// ContParams in Item3.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EventiveProcRunner<T0> : FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        public FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T0>> EventiveFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EventiveProcRunner(FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T0>> dw)
        {
            this.EventiveFunction = dw;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> dw)
        {
            Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> item = dw.Item1;
            global::Simulation.Qualeto.ProcId item2 = dw.Item2;
            global::Simulation.Qualeto.ContParams<T0> item3 = dw.Item3;
            global::Simulation.Qualeto.Point item4 = dw.Item4;
            // Cancellation is consumed before the Eventive function is called, so a cancelled
            // process does not evaluate it at all.
            if (item3.Aux.Id.CancellationActivated)
            {
                item3.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(item3.Aux.CCont, null, item4);
            }

            // The transaction input arrives at run time from Item1 and is passed to
            // LiftEventiveToProc together with the function, instead of being captured when the
            // block is built.
            global::Simulation.Qualeto.Proc<T0> eb = ClosureFactory.LiftEventiveToProc<T0>(this.EventiveFunction, item);
            return eb.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(item2, item3, item4));
        }
    }

    /// <summary>
    /// Same shape as DynamicsContinuation, with an Eventive&lt;T0&gt; evaluated at the current
    /// Point: value to Cont, caught exception to Aux.ECont, pending cancellation to Aux.CCont.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EventiveContinuation<T0> : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Eventive<T0> Eventive;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EventiveContinuation(global::Simulation.Qualeto.Eventive<T0> dw)
        {
            this.Eventive = dw;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> dw)
        {
            global::Simulation.Qualeto.ContParams<T0> item = dw.Item2;
            global::Simulation.Qualeto.Point item2 = dw.Item3;
            if (item.Aux.Id.CancellationActivated)
            {
                item.Aux.Id.DeactivateCancellation();
                return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(item.Aux.CCont, null, item2);
            }

            // As in DynamicsContinuation, a null eb after the try means the Eventive returned
            // normally and val holds its result.
            T0 val = default;
            global::System.Exception eb = null;
            try
            {
                val = this.Eventive.Invoke.Invoke(item2);
            }
            catch (global::System.Exception ee)
            {
                // Non-Exception throwables arrive wrapped in RuntimeWrappedException; the wrapped
                // object is unwrapped and cast so ECont receives it as an Exception.
                object ed = ee is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ee).WrappedException : ee;
                eb = (global::System.Exception)ed;
            }

            // The continuation call sits outside the try, so exceptions raised by Cont propagate
            // to the caller instead of being reported to ECont.
            if (eb == null)
            {
                return global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(item.Cont, val, item2);
            }

            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(item.Aux.ECont, eb, item2);
        }
    }

    /// <summary>
    /// Two-argument closure taking a value and a transaction input: it applies the Eventive
    /// function selected by the transaction input to the value lifted into a constant Eventive.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EventiveValueApply<T0, TResult> : OptimizedClosures.FSharpFunc<T0, Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<TResult>>
    {
        /// <summary>
        /// Maps a transaction input to an Eventive that yields the function T0 -&gt; TResult.
        /// </summary>
        public FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> ValueFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EventiveValueApply(FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> dw)
        {
            this.ValueFunction = dw;
        }

        public override global::Simulation.Qualeto.Eventive<TResult> Invoke(T0 dw, Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> dx)
        {
            // ConstantPointFunction does not read the Point, so the lifted Eventive yields dw
            // wherever it is evaluated; for example dw = 5 gives 5 at any Point.
            global::Simulation.Qualeto.Eventive<T0> dy = new global::Simulation.Qualeto.Eventive<T0>(new ConstantPointFunction<T0>(dw));
            // ValueFunction is called with dx on each Invoke, and EventiveModule.Ap combines the
            // function Eventive it returns with the constant argument Eventive.
            return global::Simulation.Qualeto.EventiveModule.Ap<T0, TResult>(this.ValueFunction.Invoke(dx), dy);
        }
    }

    /// <summary>
    /// Point function that returns the captured value unchanged; the Point argument is not read.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantPointFunction<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public T0 Value;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantPointFunction(T0 dw)
        {
            this.Value = dw;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point dw)
        {
            return this.Value;
        }
    }

    /// <summary>
    /// Same pattern as EventiveValueApply, with the argument given as a Parameter&lt;T0&gt;, lifted
    /// into an Eventive through ParameterPointFunction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EventiveParameterLift<T0, TResult> : OptimizedClosures.FSharpFunc<global::Simulation.Qualeto.Parameter<T0>, Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<TResult>>
    {
        public FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> EventiveFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EventiveParameterLift(FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> dw)
        {
            this.EventiveFunction = dw;
        }

        public override global::Simulation.Qualeto.Eventive<TResult> Invoke(global::Simulation.Qualeto.Parameter<T0> dw, Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> dx)
        {
            // The Parameter is not evaluated here; it is wrapped so evaluation happens when the
            // combined Eventive is run at a Point.
            global::Simulation.Qualeto.Eventive<T0> dy = new global::Simulation.Qualeto.Eventive<T0>(new ParameterPointFunction<T0>(dw));
            return global::Simulation.Qualeto.EventiveModule.Ap<T0, TResult>(this.EventiveFunction.Invoke(dx), dy);
        }
    }

    [global::System.Serializable]
    internal sealed class ParameterPointFunction<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Parameter<T0> Parameter;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ParameterPointFunction(global::Simulation.Qualeto.Parameter<T0> dw)
        {
            this.Parameter = dw;
        }

        /// <summary>
        /// Only dw.Run, not the whole Point, is passed to the Parameter.
        /// </summary>
        public override T0 Invoke(global::Simulation.Qualeto.Point dw)
        {
            return this.Parameter.Invoke.Invoke(dw.Run);
        }
    }

    /// <summary>
    /// Same pattern again, with the argument given as a Simulation&lt;T0&gt;, lifted into an
    /// Eventive through SimulationPointFunction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EventiveSimulationLift<T0, TResult> : OptimizedClosures.FSharpFunc<global::Simulation.Qualeto.Simulation<T0>, Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<TResult>>
    {
        public FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> EventiveFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EventiveSimulationLift(FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> dw)
        {
            this.EventiveFunction = dw;
        }

        public override global::Simulation.Qualeto.Eventive<TResult> Invoke(global::Simulation.Qualeto.Simulation<T0> dw, Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> dx)
        {
            // As with Parameter, the Simulation is wrapped rather than run, and is evaluated later
            // at the Point the combined Eventive receives.
            global::Simulation.Qualeto.Eventive<T0> dy = new global::Simulation.Qualeto.Eventive<T0>(new SimulationPointFunction<T0>(dw));
            return global::Simulation.Qualeto.EventiveModule.Ap<T0, TResult>(this.EventiveFunction.Invoke(dx), dy);
        }
    }

    [global::System.Serializable]
    internal sealed class SimulationPointFunction<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Simulation<T0> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SimulationPointFunction(global::Simulation.Qualeto.Simulation<T0> dw)
        {
            this.Simulation = dw;
        }

        /// <summary>
        /// Like ParameterPointFunction, the Simulation receives only the Run of the Point.
        /// </summary>
        public override T0 Invoke(global::Simulation.Qualeto.Point dw)
        {
            return this.Simulation.Invoke.Invoke(dw.Run);
        }
    }

    /// <summary>
    /// Same pattern for a Dynamics&lt;T0&gt; argument, lifted into an Eventive through
    /// DynamicsPointFunction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsEventiveApply<T0, TResult> : OptimizedClosures.FSharpFunc<global::Simulation.Qualeto.Dynamics<T0>, Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<TResult>>
    {
        public FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> EventiveFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DynamicsEventiveApply(FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> dw)
        {
            this.EventiveFunction = dw;
        }

        public override global::Simulation.Qualeto.Eventive<TResult> Invoke(global::Simulation.Qualeto.Dynamics<T0> dw, Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> dx)
        {
            // The Dynamics is wrapped and evaluated later, when the combined Eventive is run at a
            // Point.
            global::Simulation.Qualeto.Eventive<T0> dy = new global::Simulation.Qualeto.Eventive<T0>(new DynamicsPointFunction<T0>(dw));
            return global::Simulation.Qualeto.EventiveModule.Ap<T0, TResult>(this.EventiveFunction.Invoke(dx), dy);
        }
    }

    [global::System.Serializable]
    internal sealed class DynamicsPointFunction<T0> : FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Simulation.Qualeto.Dynamics<T0> Dynamics;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DynamicsPointFunction(global::Simulation.Qualeto.Dynamics<T0> dw)
        {
            this.Dynamics = dw;
        }

        /// <summary>
        /// Unlike the Parameter and Simulation wrappers, a Dynamics receives the whole Point rather
        /// than its Run.
        /// </summary>
        public override T0 Invoke(global::Simulation.Qualeto.Point dw)
        {
            return this.Dynamics.Invoke.Invoke(dw);
        }
    }

    /// <summary>
    /// Curried map over blocks: applied to a block of T0, it returns a new block of TResult whose
    /// body is a BlockEventiveProc holding both the Eventive function and that block.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockEventiveMap<T0, TResult> : FSharpFunc<Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>, Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult>>
    {
        public FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> EventiveFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BlockEventiveMap(FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> dw)
        {
            this.EventiveFunction = dw;
        }

        public override Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult> Invoke(Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0> dw)
        {
            // No work happens here; the stored function and the argument block are only used when
            // the returned block is run with a tuple.
            return new Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, TResult>(new BlockEventiveProc<T0, TResult>(this.EventiveFunction, dw));
        }
    }

    [global::System.Serializable]
    internal sealed partial class BlockEventiveProc<T0, TResult> : FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TResult>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// Function from the transaction input to an Eventive yielding T0 -&gt; TResult, as stored
        /// by BlockEventiveMap.
        /// </summary>
        public FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> EventiveFunction;

        /// <summary>
        /// Argument block handed to BlockEventiveMap.Invoke, producing the T0 the function is
        /// applied to.
        /// </summary>
        public Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0> Block;

        /// <summary>
        /// Captures the function and block that BlockEventiveMap.Invoke supplies when it builds the
        /// new block.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BlockEventiveProc(FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<FSharpFunc<T0, TResult>>> dw, Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0> dx)
        {
            this.EventiveFunction = dw;
            this.Block = dx;
        }
    }
}
