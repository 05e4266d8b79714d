/*
 * Two F# closures let the simulation hand a transact to a block from C#, each checking for pending
 * cancellation before it does any work. CancellableProcInvoker2 runs the process held in its Proc
 * member. Its continuation is a ProtectedBlockRunner built from Payload, the process id and the
 * caller's continuation, so the block value that Proc yields reaches that runner.
 * BlockTransferInvoker runs its stored block on a given transact and turns the result into a
 * process of the caller's result type. Both invokers share the caller's Aux data, so cancellation
 * state follows the work into the next step.
 */
using System;
using Microsoft.FSharp.Core;

namespace QualetoInterop
{
    public static partial class ClosureFactory
    {
        internal sealed partial class CancellableProcInvoker2 : FSharpFunc<Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// Reads the F# tuple as process id, continuation and time point, then either cancels
            /// at once or starts Proc.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Point> args)
            {
                Simulation.Qualeto.ProcId pid = args.Item1;
                Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit> cont = args.Item2;
                Simulation.Qualeto.Point point = args.Item3;

                // Cancellation is checked first, so a cancelled process never starts Proc and its
                // flag is cleared.
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    // Null is how F# unit is passed in .NET, so this calls the cancellation
                    // continuation with unit at the current point.
                    return FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, point);
                }

                // The runner keeps Payload, pid and the original continuation, so the block Proc
                // yields can be run later for this same process.
                FSharpFunc<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>, FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit>> continuation = new ClosureFactory.ProtectedBlockRunner(this.Payload, pid, cont);
                // The new continuation reuses cont.Aux, so cancellation and the process id still
                // refer to the caller's context.
                Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>> blockCont = new Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>>(continuation, cont.Aux);

                // Proc is started with the block-typed continuation, and its result goes back to
                // the caller.
                return Proc.Invoke.Invoke(new Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>>, Simulation.Qualeto.Point>(pid, blockCont, point));
            }
        }

        /// <summary>
        /// Holds one block and runs it for each transact passed in, ending in the caller's
        /// continuation type T0.
        /// </summary>
        [Serializable]
        internal sealed class BlockTransferInvoker<T0> : FSharpFunc<Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T0>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// The block each Invoke call runs, set once by the constructor.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit> InputBlock;

            [System.Diagnostics.DebuggerNonUserCode]
            internal BlockTransferInvoker(Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit> block) : base()
            {
                this.InputBlock = block;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T0>, Simulation.Qualeto.Point> args)
            {
                Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transact = args.Item1;
                Simulation.Qualeto.ProcId pid = args.Item2;
                Simulation.Qualeto.ContParams<T0> cont = args.Item3;
                Simulation.Qualeto.Point point = args.Item4;

                // As in CancellableProcInvoker2, a pending cancellation is cleared and handed to
                // the cancellation continuation before the block runs.
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, point);
                }

                // BlockModule.Run applies InputBlock to this transact, and ProcModule.Transfer
                // gives the result the type Proc<T0> so it can take a ContParams<T0>.
                Simulation.Qualeto.Proc<T0> proc = Simulation.Qualeto.ProcModule.Transfer<T0>(Simulation.Qualeto.Blocks.BlockModule.Run<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>(transact, this.InputBlock));

                // The process runs with the caller's own id, continuation and point.
                return proc.Invoke.Invoke(new Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T0>, Simulation.Qualeto.Point>(pid, cont, point));
            }
        }
    }
}
