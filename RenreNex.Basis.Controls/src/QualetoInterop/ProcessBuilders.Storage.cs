/*
 * Builds the continuation-passing steps that carry a transact through processes, storage procs and
 * blocks, as hand-written F# closure objects. Each step takes a ProcId, continuation parameters
 * and a Point, and hands its result on through the continuation. ProcInvokeWrapper runs a unit
 * process, then ProcRunner and CancelOrContinue pass the saved transaction back.
 * IntProcContinuation2 runs an int process, then BlockRunClosure2 uses that int as the index for
 * StorageProcInvoker. Each Invoke that receives ContParams in its argument tuple first checks the
 * cancellation flag. Exceptions thrown while a proc is being built go to the error continuation
 * ECont.
 */
using System;

using Microsoft.FSharp.Core;

using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

using MapTransact = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
using TransactUnitBlock = Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>;
using TransactIntBlock = Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int>;
using TransactBlock = Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;
using BlockSimulation = Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>;
using TransactProc = Simulation.Qualeto.Proc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;
using TransactContParams = Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;
using TransactProcArgs = System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Point>;
using TransactBlockArgs = System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Point>;
using UnitBlockProcArgs = System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>, Simulation.Qualeto.Point>;

namespace QualetoInterop
{
    public static partial class ProcessBuilders
    {
        internal sealed partial class CancelOrContinue
        {
            /// <summary>
            /// Ends a chain by giving the saved Transaction to the success continuation. The
            /// transact that arrives as Item1 of the tuple is never read, so the caller gets back
            /// the transaction that was captured, not a new value.
            /// </summary>
            public override Unit Invoke(TransactProcArgs args)
            {
                TransactContParams cont = args.Item2;
                Point point = args.Item3;
                // A pending cancellation takes priority over the normal result.
                // DeactivateCancellation is called before CCont, so the request is consumed here
                // and not acted on again further down the chain.
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    // null is how F# unit is represented at run time, so it stands for the unit
                    // argument of the cancel continuation.
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                return FSharpFunc<MapTransact, Point>.InvokeFast<Unit>(cont.Cont, Transaction, point);
            }
        }

        /// <summary>
        /// Continuation that ProcInvokeWrapper installs after its unit process. When that process
        /// finishes, it starts a proc that returns Transaction to the continuation saved from the
        /// outer call.
        /// </summary>
        [Serializable]
        internal sealed class ProcRunner : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
        {
            /// <summary>
            /// Transaction that is passed on once the unit process has completed.
            /// </summary>
            public MapTransact Transaction;

            public ProcId ProcId;

            /// <summary>
            /// Outer continuation parameters. Its Aux supplies ECont if building the proc fails.
            /// </summary>
            public TransactContParams Continuation;

            internal ProcRunner(MapTransact transaction, ProcId procId, TransactContParams continuation)
            {
                Transaction = transaction;
                ProcId = procId;
                Continuation = continuation;
            }

            /// <summary>
            /// The unit result is ignored, because only the completion point matters here. The
            /// captured ProcId and Continuation are used, not any values from the unit process, so
            /// the chain resumes where ProcInvokeWrapper was called.
            /// </summary>
            public override Unit Invoke(Unit unit, Point point)
            {
                TransactProc proc = default;
                Exception error = null;
                try
                {
                    // Only building the proc is inside the try. Exceptions raised later by the
                    // proc or its continuations are not caught here.
                    proc = new TransactProc(new CancelOrContinue(Transaction));
                }
                catch (Exception e)
                {
                    error = e;
                }
                if (error == null)
                {
                    return proc.Invoke.Invoke(Tuple.Create(ProcId, Continuation, point));
                }
                // A construction failure goes to the error continuation with the current point
                // instead of being thrown to the caller.
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(Continuation.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Proc body that first runs Process and then yields Transaction. Process receives the same
        /// ProcId and Aux, so cancellation and errors raised inside it reach the outer handlers.
        /// </summary>
        [Serializable]
        internal sealed class ProcInvokeWrapper : FSharpFunc<TransactProcArgs, Unit>
        {
            public MapTransact Transaction;

            /// <summary>
            /// Unit-valued process that runs before the transaction is handed on.
            /// </summary>
            public Proc<Unit> Process;

            internal ProcInvokeWrapper(MapTransact transaction, Proc<Unit> process)
            {
                Transaction = transaction;
                Process = process;
            }

            public override Unit Invoke(TransactProcArgs args)
            {
                ProcId procId = args.Item1;
                TransactContParams cont = args.Item2;
                Point point = args.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                // ProcRunner captures this call's ProcId and cont, so that after Process finishes
                // the transaction goes to the original continuation.
                FSharpFunc<Unit, FSharpFunc<Point, Unit>> next = new ProcRunner(Transaction, procId, cont);
                // Reusing cont.Aux keeps one shared set of cancel and error continuations and one
                // Id across both stages.
                ContParams<Unit> unitCont = new ContParams<Unit>(next, cont.Aux);
                return Process.Invoke.Invoke(Tuple.Create(procId, unitCont, point));
            }
        }

        /// <summary>
        /// Block body that passes each incoming transact to StorageProc with a fixed Storage and
        /// index, then runs the proc it gets back.
        /// </summary>
        [Serializable]
        internal sealed class StorageProcInvoker : FSharpFunc<TransactBlockArgs, Unit>
        {
            public Storage Storage;

            /// <summary>
            /// Index passed unchanged to StorageProc. BlockRunClosure2 fills it with the int
            /// produced by an earlier process.
            /// </summary>
            public int StorageIndex;

            internal StorageProcInvoker(Storage storage, int storageIndex)
            {
                Storage = storage;
                StorageIndex = storageIndex;
            }

            public override Unit Invoke(TransactBlockArgs args)
            {
                MapTransact transact = args.Item1;
                ProcId procId = args.Item2;
                TransactContParams cont = args.Item3;
                Point point = args.Item4;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                // Unlike CancelOrContinue, this uses the transact from the argument tuple (Item1),
                // not a captured one.
                TransactProc proc = StorageProc(Storage, StorageIndex, transact);
                return proc.Invoke.Invoke(Tuple.Create(procId, cont, point));
            }
        }

        /// <summary>
        /// Continuation that receives an int from IntProcContinuation2's process. It builds a
        /// transact block keyed by that int and runs it on the saved Transaction.
        /// </summary>
        [Serializable]
        internal sealed class BlockRunClosure2 : OptimizedClosures.FSharpFunc<int, Point, Unit>
        {
            public Storage Storage;

            public MapTransact Transaction;

            public ProcId ProcId;

            public TransactContParams Continuation;

            internal BlockRunClosure2(Storage storage, MapTransact transaction, ProcId procId, TransactContParams continuation)
            {
                Storage = storage;
                Transaction = transaction;
                ProcId = procId;
                Continuation = continuation;
            }

            /// <summary>
            /// For example, if the process yields 3, a StorageProcInvoker with index 3 is wrapped
            /// in a block. BlockModule.Run applies that block to Transaction, and the resulting
            /// proc continues with the saved ProcId and Continuation.
            /// </summary>
            public override Unit Invoke(int index, Point point)
            {
                TransactProc proc = default;
                Exception error = null;
                try
                {
                    // BlockModule.Run is inside the try, so a failure while binding the block to
                    // Transaction is sent to ECont.
                    proc = BlockModule.Run<MapTransact, MapTransact>(Transaction,
                        new TransactBlock(new StorageProcInvoker(Storage, index)));
                }
                catch (Exception e)
                {
                    error = e;
                }
                if (error == null)
                {
                    return proc.Invoke.Invoke(Tuple.Create(ProcId, Continuation, point));
                }
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(Continuation.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Proc body that runs an int-valued process and then chains into BlockRunClosure2, so the
        /// process's result selects the storage index.
        /// </summary>
        [Serializable]
        internal sealed class IntProcContinuation2 : FSharpFunc<TransactProcArgs, Unit>
        {
            public Storage Storage;

            public MapTransact Transaction;

            public Proc<int> Process;

            internal IntProcContinuation2(Storage storage, MapTransact transaction, Proc<int> process)
            {
                Storage = storage;
                Transaction = transaction;
                Process = process;
            }

            public override Unit Invoke(TransactProcArgs args)
            {
                ProcId procId = args.Item1;
                TransactContParams cont = args.Item2;
                Point point = args.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                // The outer ProcId and cont are captured, so the storage proc's result ends up at
                // the original continuation.
                FSharpFunc<int, FSharpFunc<Point, Unit>> next = new BlockRunClosure2(Storage, Transaction, procId, cont);
                // Sharing cont.Aux means a cancellation or error inside Process is handled by the
                // same continuations as the outer chain.
                ContParams<int> intCont = new ContParams<int>(next, cont.Aux);
                return Process.Invoke.Invoke(Tuple.Create(procId, intCont, point));
            }
        }

        /// <summary>
        /// Stateless projection that reads a ProcessRef's BlockSlot. It needs no state, so the
        /// single Instance can be reused.
        /// </summary>
        [Serializable]
        internal sealed class BlockSlotSelector : FSharpFunc<ProcessRef, Boxed<TransactUnitBlock>>
        {
            internal BlockSlotSelector()
            {
            }

            public override Boxed<TransactUnitBlock> Invoke(ProcessRef processRef)
            {
                return processRef.BlockSlot;
            }

            internal static readonly BlockSlotSelector Instance = new BlockSlotSelector();
        }

        /// <summary>
        /// Stateless function that takes the block out of its Boxed holder through
        /// ArrayOps.GetScalar. It is shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class BlockUnwrapper : FSharpFunc<Boxed<TransactUnitBlock>, TransactUnitBlock>
        {
            internal BlockUnwrapper()
            {
            }

            public override TransactUnitBlock Invoke(Boxed<TransactUnitBlock> deferred)
            {
                return ArrayOps.GetScalar<TransactUnitBlock>(deferred);
            }

            internal static readonly BlockUnwrapper Instance = new BlockUnwrapper();
        }

        /// <summary>
        /// Turns an int-valued block into a transact-to-transact block bound to Simulation. The int
        /// block is saved and only run when a transact arrives.
        /// </summary>
        [Serializable]
        internal sealed class BlockMapper : FSharpFunc<TransactIntBlock, TransactBlock>
        {
            public BlockSimulation Simulation;

            internal BlockMapper(BlockSimulation simulation)
            {
                Simulation = simulation;
            }

            public override TransactBlock Invoke(TransactIntBlock block)
            {
                // No work is done during mapping. SimulationBlockRunner2 keeps Simulation and the
                // block until its Invoke is called.
                return new TransactBlock(new SimulationBlockRunner2(Simulation, block));
            }
        }

        /// <summary>
        /// Block body that uses SelectBlockProc to pick the proc to run for the current transact,
        /// the saved int block and the simulation.
        /// </summary>
        [Serializable]
        internal sealed class SimulationBlockRunner2 : FSharpFunc<TransactBlockArgs, Unit>
        {
            public BlockSimulation Simulation;

            public TransactIntBlock Block;

            internal SimulationBlockRunner2(BlockSimulation simulation, TransactIntBlock block)
            {
                Simulation = simulation;
                Block = block;
            }

            public override Unit Invoke(TransactBlockArgs args)
            {
                MapTransact transact = args.Item1;
                ProcId procId = args.Item2;
                TransactContParams cont = args.Item3;
                Point point = args.Item4;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                // The transact comes from the argument tuple, so each arriving transact is passed
                // in on its own.
                TransactProc proc = SelectBlockProc(Simulation, Block, transact);
                return proc.Invoke.Invoke(Tuple.Create(procId, cont, point));
            }
        }

        /// <summary>
        /// Proc body that runs IntBlock on the saved Transaction to get an int process. It passes
        /// that process to CountProcessContinuation and runs the result with the caller's
        /// continuation.
        /// </summary>
        [Serializable]
        internal sealed class SafeBlockRunner : FSharpFunc<TransactProcArgs, Unit>
        {
            public BlockSimulation Simulation;

            public TransactIntBlock IntBlock;

            public MapTransact Transaction;

            internal SafeBlockRunner(BlockSimulation simulation, TransactIntBlock intBlock, MapTransact transaction)
            {
                Simulation = simulation;
                IntBlock = intBlock;
                Transaction = transaction;
            }

            public override Unit Invoke(TransactProcArgs args)
            {
                ProcId procId = args.Item1;
                TransactContParams cont = args.Item2;
                Point point = args.Item3;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                TransactProc proc = default;
                Exception error = null;
                try
                {
                    // The int block is bound to Transaction here, at run time, not when the runner
                    // is built.
                    Proc<int> indexProc = BlockModule.Run<MapTransact, int>(Transaction, IntBlock);
                    // Building CountProcessContinuation is also inside the try, so a failure in
                    // either step goes to ECont.
                    proc = new TransactProc(new CountProcessContinuation(Simulation, Transaction, indexProc));
                }
                catch (Exception e)
                {
                    error = e;
                }
                if (error == null)
                {
                    // Running the proc stays outside the try, so exceptions from later steps are
                    // not caught by this handler.
                    return proc.Invoke.Invoke(Tuple.Create(procId, cont, point));
                }
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, error, point);
            }
        }

        [Serializable]
        internal sealed partial class SimulationHolder : FSharpFunc<UnitBlockProcArgs, Unit>
        {
            /// <summary>
            /// Simulation whose result is a unit block for a transact. It is saved when the object
            /// is built and read later by the type's Invoke.
            /// </summary>
            public BlockSimulation Body;

            internal SimulationHolder(BlockSimulation body)
            {
                Body = body;
            }
        }
    }
}
