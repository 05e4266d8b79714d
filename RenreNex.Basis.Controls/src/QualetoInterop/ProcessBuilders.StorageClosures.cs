/*
 * Builds the continuation-passing closures that carry a transaction through storage blocks in the
 * Qualeto process model. Each process or block closure receives a process id, continuation
 * parameters and a point, and checks the cancellation flag first. If cancellation is pending it
 * runs the cancellation continuation; otherwise it continues, and failures while building the next
 * step go to the exception continuation. ContinuationRunClosure runs a unit process, then hands
 * the transaction back through ProcStartWithHandler and CancelCheckedResume. IntStorageProcClosure
 * runs an integer process whose result StorageBlockClosure passes to StorageRunClosure as the
 * Slot. Inner ContParams reuse the outer Aux, so nested steps share one id, cancellation flag and
 * set of handlers.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
  public static partial class ProcessBuilders
  {
    internal sealed partial class CancelCheckedResume : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
    {
      /// <summary>
      /// Resumes with the stored Transact value. Unless cancellation is pending, that value goes to
      /// the main continuation at the current point, so the process result is the captured
      /// transaction itself. The process id in Item1 is not read.
      /// </summary>
      public override Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
      {
        global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> item = tupledArg.Item2;
        global::Simulation.Qualeto.Point item2 = tupledArg.Item3;
        // The cancellation flag lives on the process id inside Aux. Checking it before any other
        // work lets a cancel requested earlier stop the chain at this step.
        if (item.Aux.Id.CancellationActivated)
        {
          // Clearing the flag first consumes the request, so later checks on the same id do not
          // see it again and CCont is entered once for it.
          item.Aux.Id.DeactivateCancellation();
          // F# represents unit as null, so null is the unit argument passed to the cancellation
          // continuation.
          return FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item.Aux.CCont, null, item2);
        }
        return FSharpFunc<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item.Cont, Transact, item2);
      }
    }

    /// <summary>
    /// Two-argument continuation taking unit and a point, used after a unit process finishes. It
    /// restarts the outer transaction-valued process by wrapping CancelCheckedResume, so the
    /// original continuation receives the stored transaction. Deriving from OptimizedClosures lets
    /// both arguments be supplied in one call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProcStartWithHandler : OptimizedClosures.FSharpFunc<Unit, global::Simulation.Qualeto.Point, Unit>
    {
      /// <summary>
      /// Transaction is the value handed on when this continuation fires. ProcessId and ContParams
      /// belong to the outer process and are saved because the inner unit process only sees a unit
      /// continuation.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Transact<FSharpMap<string, object>> Transaction;
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> ContParams;

      [DebuggerNonUserCode]
      internal ProcStartWithHandler(Transact<FSharpMap<string, object>> transaction, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> contParams)
      {
        this.Transaction = transaction;
        this.ProcessId = processId;
        this.ContParams = contParams;
      }

      /// <summary>
      /// The unit argument t is ignored, since the inner process result carries no data; only the
      /// point is used.
      /// </summary>
      public override Unit Invoke(Unit t, global::Simulation.Qualeto.Point p)
      {
        global::Simulation.Qualeto.Proc<Transact<FSharpMap<string, object>>> proc;
        // Only construction of the Proc is guarded. A throw here goes to the outer ECont at the
        // same point, and nothing is resumed.
        try
        {
          proc = new global::Simulation.Qualeto.Proc<Transact<FSharpMap<string, object>>>(new CancelCheckedResume(Transaction));
        }
        catch (System.Exception ex)
        {
          return FSharpFunc<System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(ContParams.Aux.ECont, ex, p);
        }
        // Invocation stays outside the try, so exceptions raised while the resumed process runs
        // are not redirected to this step's ECont. A cancellation requested while the unit process
        // ran is seen by the check inside CancelCheckedResume.
        return proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(ProcessId, ContParams, p));
      }
    }

    /// <summary>
    /// Process body that runs the unit-valued Process and then yields the captured Transaction.
    /// That run leaves the transaction value itself unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ContinuationRunClosure : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Transact<FSharpMap<string, object>> Transaction;
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<Unit> Process;

      [DebuggerNonUserCode]
      internal ContinuationRunClosure(Transact<FSharpMap<string, object>> transaction, global::Simulation.Qualeto.Proc<Unit> process)
      {
        this.Transaction = transaction;
        this.Process = process;
      }

      public override Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
      {
        global::Simulation.Qualeto.ProcId item = tupledArg.Item1;
        global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> item2 = tupledArg.Item2;
        global::Simulation.Qualeto.Point item3 = tupledArg.Item3;
        if (item2.Aux.Id.CancellationActivated)
        {
          item2.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item2.Aux.CCont, null, item3);
        }
        // The continuation remembers this step's id and ContParams. Once Process completes,
        // control returns to the caller's continuation with the transaction.
        FSharpFunc<Unit, FSharpFunc<global::Simulation.Qualeto.Point, Unit>> fSharpFunc = new ProcStartWithHandler(Transaction, item, item2);
        // Reusing item2.Aux keeps the same id and the same exception and cancellation
        // continuations for the inner process. A failure or cancel inside Process therefore
        // reaches the outer handlers directly.
        global::Simulation.Qualeto.ContParams<Unit> cp = new global::Simulation.Qualeto.ContParams<Unit>(fSharpFunc, item2.Aux);
        return Process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Unit>, global::Simulation.Qualeto.Point>(item, cp, item3));
      }
    }

    /// <summary>
    /// Block body bound to one Storage and a fixed Slot. Given the incoming transaction, it builds
    /// a process with RunStorageSlot and runs it with the caller's id, continuations and point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageRunClosure : FSharpFunc<global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
    {
      /// <summary>
      /// Storage and Slot are fixed at construction; StorageBlockClosure creates a fresh instance
      /// for each integer result it receives.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Storage Storage;
      public int Slot;

      [DebuggerNonUserCode]
      internal StorageRunClosure(global::Simulation.Qualeto.Blocks.Storage storage, int slot)
      {
        this.Storage = storage;
        this.Slot = slot;
      }

      public override Unit Invoke
      (
        global::System.Tuple
        <
          Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
          global::Simulation.Qualeto.ProcId,
          global::Simulation.Qualeto.ContParams
          <
            Transact
            <
              FSharpMap
              <
                string,
                object
              >
            >
          >,
          global::Simulation.Qualeto.Point
        >
        tupledArg
      )
      {
        // A block body receives the transaction as the first tuple element. The value run through
        // the storage slot is this incoming item, not a captured field.
        Transact<FSharpMap<string, object>> item = tupledArg.Item1;
        global::Simulation.Qualeto.ProcId item2 = tupledArg.Item2;
        global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> item3 = tupledArg.Item3;
        global::Simulation.Qualeto.Point item4 = tupledArg.Item4;
        if (item3.Aux.Id.CancellationActivated)
        {
          item3.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item3.Aux.CCont, null, item4);
        }
        // The process is built only after the cancellation check, so a cancelled step never calls
        // RunStorageSlot.
        global::Simulation.Qualeto.Proc<Transact<FSharpMap<string, object>>> p = ProcessBuilders.RunStorageSlot(Storage, Slot, item);
        return p.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(item2, item3, item4));
      }
    }

    /// <summary>
    /// Continuation for the integer-valued process. Its int argument becomes the Slot of a
    /// StorageRunClosure, which is wrapped in a Block and run on Transaction to produce the next
    /// process. For example, if the integer process finishes with 3, the block runs
    /// RunStorageSlot(Storage, 3, transaction), and its result flows to the saved ContParams.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageBlockClosure : OptimizedClosures.FSharpFunc<int, global::Simulation.Qualeto.Point, Unit>
    {
      /// <summary>
      /// Storage and Transaction are the inputs for the block. ProcessId and ContParams belong to
      /// the outer transaction-valued process that finally receives the result.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Storage Storage;
      public Transact<FSharpMap<string, object>> Transaction;
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> ContParams;

      [DebuggerNonUserCode]
      internal StorageBlockClosure(global::Simulation.Qualeto.Blocks.Storage storage, Transact<FSharpMap<string, object>> transaction, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> contParams)
      {
        this.Storage = storage;
        this.Transaction = transaction;
        this.ProcessId = processId;
        this.ContParams = contParams;
      }

      public override Unit Invoke(int i, global::Simulation.Qualeto.Point p)
      {
        global::Simulation.Qualeto.Proc<Transact<FSharpMap<string, object>>> proc;
        // Building the block process may throw. Such exceptions go to ECont at point p, and the
        // block is never started.
        try
        {
          proc = global::Simulation.Qualeto.Blocks.BlockModule.Run
          <Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>
          (Transaction, new global::Simulation.Qualeto.Blocks.Block
          <Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(new StorageRunClosure(Storage, i)));
        }
        catch (System.Exception ex)
        {
          return FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(ContParams.Aux.ECont, ex, p);
        }
        // The block process continues under the outer id and ContParams, so its transaction result
        // goes straight to the original caller's continuation.
        return proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(ProcessId, ContParams, p));
      }
    }

    /// <summary>
    /// Process body that first runs IntProcess and then feeds its integer result to
    /// StorageBlockClosure. This is the two-stage path from a computed integer to a storage slot
    /// run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStorageProcClosure : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
    {
      public global::Simulation.Qualeto.Blocks.Storage Storage;
      public Transact<FSharpMap<string, object>> Transaction;
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<int> IntProcess;

      [DebuggerNonUserCode]
      internal IntStorageProcClosure(global::Simulation.Qualeto.Blocks.Storage storage, Transact<FSharpMap<string, object>> transaction, global::Simulation.Qualeto.Proc<int> intProcess)
      {
        this.Storage = storage;
        this.Transaction = transaction;
        this.IntProcess = intProcess;
      }

      public override Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
      {
        global::Simulation.Qualeto.ProcId item = tupledArg.Item1;
        global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> item2 = tupledArg.Item2;
        global::Simulation.Qualeto.Point item3 = tupledArg.Item3;
        if (item2.Aux.Id.CancellationActivated)
        {
          item2.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item2.Aux.CCont, null, item3);
        }
        // The continuation carries this step's id and ContParams, so the storage step later
        // resumes the caller of this process.
        FSharpFunc<int, FSharpFunc<global::Simulation.Qualeto.Point, Unit>> fSharpFunc = new StorageBlockClosure(Storage, Transaction, item, item2);
        // The int-valued ContParams pairs StorageBlockClosure with the outer Aux. Cancellation and
        // errors in IntProcess use the outer handlers, while a normal result resumes into the
        // storage step.
        global::Simulation.Qualeto.ContParams<int> cp = new global::Simulation.Qualeto.ContParams<int>(fSharpFunc, item2.Aux);
        return IntProcess.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<int>, global::Simulation.Qualeto.Point>(item, cp, item3));
      }
    }

    /// <summary>
    /// Curried function from a Storage and an integer-valued block to a transaction block. It only
    /// wraps the pair in StorageBlockRunner and does no work until the resulting block runs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RetrieveFunc : OptimizedClosures.FSharpFunc<global::Simulation.Qualeto.Blocks.Storage, global::Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, int>, global::Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>
    {
      [DebuggerNonUserCode]
      internal RetrieveFunc()
      {
      }

      public override global::Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Invoke(global::Simulation.Qualeto.Blocks.Storage storage, global::Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, int> block)
      {
        return new global::Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(new StorageBlockRunner(storage, block));
      }

      /// <summary>
      /// Single shared instance. The closure captures nothing, so one object serves every call.
      /// </summary>
      internal static readonly RetrieveFunc Instance = new RetrieveFunc();
    }

    /// <summary>
    /// Block body holding a Storage and an int-valued Block. When run with a transaction, it defers
    /// to RunStorageBlock and executes the resulting process with the caller's id, continuations
    /// and point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageBlockRunner : FSharpFunc<global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
    {
      public global::Simulation.Qualeto.Blocks.Storage Storage;
      public global::Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, int> Block;

      [DebuggerNonUserCode]
      internal StorageBlockRunner(global::Simulation.Qualeto.Blocks.Storage storage, global::Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, int> block)
      {
        this.Storage = storage;
        this.Block = block;
      }

      public override Unit Invoke(global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
      {
        Transact<FSharpMap<string, object>> item = tupledArg.Item1;
        global::Simulation.Qualeto.ProcId item2 = tupledArg.Item2;
        global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> item3 = tupledArg.Item3;
        global::Simulation.Qualeto.Point item4 = tupledArg.Item4;
        if (item3.Aux.Id.CancellationActivated)
        {
          item3.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item3.Aux.CCont, null, item4);
        }
        // The transaction from the tuple is passed in. Here the int block, rather than a fixed
        // slot as in StorageRunClosure, decides the storage step.
        global::Simulation.Qualeto.Proc<Transact<FSharpMap<string, object>>> p = ProcessBuilders.RunStorageBlock(Storage, Block, item);
        return p.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(item2, item3, item4));
      }
    }

    /// <summary>
    /// Process body that runs Block on the captured Transaction to get an integer process. It wraps
    /// that process with Storage and Transaction in IntProcContinuation2 and runs the wrapper under
    /// the caller's id and continuations.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockRunWithCatch : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
    {
      public global::Simulation.Qualeto.Blocks.Storage Storage;
      public global::Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, int> Block;
      public Transact<FSharpMap<string, object>> Transaction;

      [DebuggerNonUserCode]
      internal BlockRunWithCatch(global::Simulation.Qualeto.Blocks.Storage storage, global::Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, int> block, Transact<FSharpMap<string, object>> transaction)
      {
        this.Storage = storage;
        this.Block = block;
        this.Transaction = transaction;
      }

      public override Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> tupledArg)
      {
        global::Simulation.Qualeto.ProcId item = tupledArg.Item1;
        global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> item2 = tupledArg.Item2;
        global::Simulation.Qualeto.Point item3 = tupledArg.Item3;
        if (item2.Aux.Id.CancellationActivated)
        {
          item2.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item2.Aux.CCont, null, item3);
        }
        global::Simulation.Qualeto.Proc<Transact<FSharpMap<string, object>>> item4;
        // Both BlockModule.Run and the wrapper construction sit inside the try. A failure in
        // either goes to ECont at the current point, and the wrapper is not invoked.
        try
        {
          global::Simulation.Qualeto.Proc<int> p = global::Simulation.Qualeto.Blocks.BlockModule.Run
          <Transact<FSharpMap<string, object>>, int>(Transaction, Block);
          item4 = new global::Simulation.Qualeto.Proc<Transact<FSharpMap<string, object>>>(new IntProcContinuation2(Storage, Transaction, p));
        }
        catch (System.Exception ex)
        {
          return FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item2.Aux.ECont, ex, item3);
        }
        // The same id, ContParams and point received here are passed on, so the wrapped process
        // runs as a continuation of this one rather than as a separate process.
        return item4.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(item, item2, item3));
      }
    }

    /// <summary>
    /// Lifts a unit Eventive into a process step. After the cancellation check, it evaluates the
    /// eventive at the current point and passes its unit result to the main continuation.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EventiveInvokeClosure : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Unit>, global::Simulation.Qualeto.Point>, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Eventive<Unit> Eventive;

      [DebuggerNonUserCode]
      internal EventiveInvokeClosure(global::Simulation.Qualeto.Eventive<Unit> eventive)
      {
        this.Eventive = eventive;
      }

      public override Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Unit>, global::Simulation.Qualeto.Point> tupledArg)
      {
        global::Simulation.Qualeto.ContParams<Unit> item = tupledArg.Item2;
        global::Simulation.Qualeto.Point item2 = tupledArg.Item3;
        if (item.Aux.Id.CancellationActivated)
        {
          item.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item.Aux.CCont, null, item2);
        }
        Unit unitVar;
        try
        {
          // Only the eventive evaluation is guarded. An exception from it goes to ECont at the
          // same point, and Cont is skipped.
          unitVar = Eventive.Invoke.Invoke(item2);
        }
        catch (System.Exception ex)
        {
          return FSharpFunc<System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item.Aux.ECont, ex, item2);
        }
        // Cont is called outside the try, so exceptions thrown by later steps are not caught and
        // rerouted to this step's ECont.
        return FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(item.Cont, unitVar, item2);
      }
    }

    [global::System.Serializable]
    internal sealed partial class CancelOrContinue : FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
    {
      /// <summary>
      /// Transaction given to the constructor, kept as a public field so code holding the closure
      /// can read it.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Transact<FSharpMap<string, object>> Transaction;

      [DebuggerNonUserCode]
      internal CancelOrContinue(Transact<FSharpMap<string, object>> transaction)
      {
        this.Transaction = transaction;
      }
    }
  }
}
