/*
 * Wires facility seize and release and storage entry into simulation blocks, where each step is a
 * continuation-passing closure taking a process id, continuation parameters and a time point.
 * Block handlers get a transact along with those three values. They first honour a pending
 * cancellation by clearing it and resuming through the cancel continuation. Otherwise they build a
 * per-transact Proc and run it with the same id, continuation and point. Factories wrap a fresh
 * handler in a Block and expose a shared Instance. TransactPrefixedProcess runs a unit process and
 * then hands the transact on through DelayedTransactProcess and TransactContinuation5. When
 * building a Proc throws, the exception goes to the error continuation rather than up the stack.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;
using T = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace QualetoInterop
{
  /// <summary>Represents a module of some functions.</summary>
  public static partial class ProcessBuilders
  {
    internal sealed partial class FacilityHandler :
      FSharpFunc<Tuple<T, ProcId, ContParams<T>, Point>, Unit>
    {
      [System.Diagnostics.DebuggerNonUserCode]
      internal FacilityHandler(Facility<FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }
      
      /// <summary>
      /// Each call builds a seize process from SeizeProc for this particular transact, then runs it
      /// with the caller's process id, continuation and point, so the caller's Cont eventually
      /// receives the transact.
      /// </summary>
      public override Unit Invoke(Tuple<T, ProcId, ContParams<T>, Point> args)
      {
        T transact = args.Item1;
        ProcId procId = args.Item2;
        ContParams<T> cont = args.Item3;
        Point point = args.Item4;
        // A cancellation requested before the seize starts is consumed here: the flag is cleared
        // and the cancel continuation is resumed with unit (null) at the same point, so no seize
        // is attempted.
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        // The Proc depends on the transact, so it is built anew on every invocation and never
        // cached on the handler.
        Proc<T> result = ProcessBuilders.SeizeProc(this.Facility, transact);
        return result.Invoke.Invoke(new Tuple<ProcId, ContParams<T>, Point>(procId, cont, point));
      }
    }
    
    [Serializable]
    internal sealed class FacilitySeizeBlockFactory :
      FSharpFunc<Facility<FSharpMap<string, object>>, Block<T, T>>
    {
      [System.Diagnostics.DebuggerNonUserCode]
      internal FacilitySeizeBlockFactory()
      {
      }
      
      /// <summary>
      /// The factory keeps no state of its own; each facility gets its own handler, which is why a
      /// single shared Instance is enough.
      /// </summary>
      public override Block<T, T> Invoke(Facility<FSharpMap<string, object>> facility) =>
        new Block<T, T>(new FacilityHandler(facility));
      
      internal static readonly FacilitySeizeBlockFactory Instance = new FacilitySeizeBlockFactory();
    }
    
    [Serializable]
    internal sealed class EventiveUnitRunner3 :
      FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<Unit> Eventive;
      
      [System.Diagnostics.DebuggerNonUserCode]
      internal EventiveUnitRunner3(Eventive<Unit> eventive)
      {
        this.Eventive = eventive;
      }
      
      /// <summary>
      /// Runs the action at the given point and passes its unit result to the normal continuation;
      /// a thrown exception goes to the error continuation instead, and a pending cancellation
      /// skips the action entirely.
      /// </summary>
      public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> args)
      {
        ContParams<Unit> cont = args.Item2;
        Point point = args.Item3;
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        Unit result;
        try {
          result = this.Eventive.Invoke.Invoke(point);
        }
        catch (Exception ex) {
          // Non-Exception throws arrive wrapped in RuntimeWrappedException, so the wrapped value
          // is taken out to give the error continuation the thrown object itself rather than the
          // wrapper.
          var error =
            ex is System.Runtime.CompilerServices.RuntimeWrappedException wex
              ? (Exception)wex.WrappedException
              : ex;
          return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, error, point);
        }
        // Reached only when the action returned normally, so the continuation is never invoked
        // after the error path.
        return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Cont, result, point);
      }
    }
    
    [Serializable]
    internal sealed class TransactContinuation5 :
      FSharpFunc<Tuple<ProcId, ContParams<T>, Point>, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public T Transact;
      
      [System.Diagnostics.DebuggerNonUserCode]
      internal TransactContinuation5(T transact)
      {
        this.Transact = transact;
      }
      
      /// <summary>
      /// Completes immediately: unless cancelled, it passes the stored transact to the normal
      /// continuation at the same point, with no waiting.
      /// </summary>
      public override Unit Invoke(Tuple<ProcId, ContParams<T>, Point> args)
      {
        ContParams<T> cont = args.Item2;
        Point point = args.Item3;
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        return FSharpFunc<T, Point>.InvokeFast<Unit>(cont.Cont, this.Transact, point);
      }
    }
    
    [Serializable]
    internal sealed class DelayedTransactProcess : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public T Transact;
      
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public ProcId ProcId;
      
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public ContParams<T> Params;
      
      [System.Diagnostics.DebuggerNonUserCode]
      internal DelayedTransactProcess(T transact, ProcId procId, ContParams<T> contParams)
      {
        this.Transact = transact;
        this.ProcId = procId;
        this.Params = contParams;
      }
      
      public override Unit Invoke(Unit unit, Point point)
      {
        Proc<T> result;
        try {
          // Constructing the Proc sits inside try, so a failure here reaches the captured error
          // continuation instead of escaping to whoever finished the unit process.
          result = new Proc<T>(new TransactContinuation5(this.Transact));
        }
        catch (Exception ex) {
          var error =
            ex is System.Runtime.CompilerServices.RuntimeWrappedException wex
              ? (Exception)wex.WrappedException
              : ex;
          return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Params.Aux.ECont, error, point);
        }
        // Runs with the ProcId and Params captured from the original caller, so the transact lands
        // in that caller's Cont; for example, if the prefixed process finished at point p, Cont
        // receives Transact at p.
        return result.Invoke.Invoke(new Tuple<ProcId, ContParams<T>, Point>(this.ProcId, this.Params, point));
      }
    }
    
    [Serializable]
    internal sealed class TransactPrefixedProcess :
      FSharpFunc<Tuple<ProcId, ContParams<T>, Point>, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public T Transact;
      
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Proc<Unit> Process;
      
      [System.Diagnostics.DebuggerNonUserCode]
      internal TransactPrefixedProcess(T transact, Proc<Unit> process)
      {
        this.Transact = transact;
        this.Process = process;
      }
      
      /// <summary>
      /// Runs Process first and only then yields Transact. Cancellation or an error inside Process
      /// bypasses the transact and goes straight to the caller's handlers.
      /// </summary>
      public override Unit Invoke(Tuple<ProcId, ContParams<T>, Point> args)
      {
        var procId = args.Item1;
        var cont = args.Item2;
        var point = args.Item3;
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        // Stored as a curried Unit -> Point -> Unit function because that is the continuation
        // shape ContParams<Unit> needs; the optimized closure base provides the two-argument call.
        FSharpFunc<Unit, FSharpFunc<Point, Unit>> next = new DelayedTransactProcess(this.Transact, procId, cont);
        // Reusing cont.Aux gives the unit process the caller's process id together with its cancel
        // and error continuations, so only the success path differs.
        var unitCont = new ContParams<Unit>(next, cont.Aux);
        return this.Process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(procId, unitCont, point));
      }
    }
    
    [Serializable]
    internal sealed class FacilityReleaseProcess :
      FSharpFunc<Tuple<T, ProcId, ContParams<T>, Point>, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Facility<FSharpMap<string, object>> Facility;
      
      [System.Diagnostics.DebuggerNonUserCode]
      internal FacilityReleaseProcess(Facility<FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }
      
      /// <summary>
      /// Mirrors the seize handler: after the same cancellation check, it builds a per-transact
      /// process with ReleaseProc and runs it with the caller's id, continuation and point.
      /// </summary>
      public override Unit Invoke(Tuple<T, ProcId, ContParams<T>, Point> args)
      {
        T transact = args.Item1;
        ProcId procId = args.Item2;
        ContParams<T> cont = args.Item3;
        Point point = args.Item4;
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        Proc<T> result = ProcessBuilders.ReleaseProc(this.Facility, transact);
        return result.Invoke.Invoke(new Tuple<ProcId, ContParams<T>, Point>(procId, cont, point));
      }
    }
    
    [Serializable]
    internal sealed class FacilityReleaseBlockFactory :
      FSharpFunc<Facility<FSharpMap<string, object>>, Block<T, T>>
    {
      [System.Diagnostics.DebuggerNonUserCode]
      internal FacilityReleaseBlockFactory()
      {
      }
      
      public override Block<T, T> Invoke(Facility<FSharpMap<string, object>> facility) =>
        new Block<T, T>(new FacilityReleaseProcess(facility));
      
      internal static readonly FacilityReleaseBlockFactory Instance = new FacilityReleaseBlockFactory();
    }
    
    [Serializable]
    internal sealed class StorageBlockFactory :
      OptimizedClosures.FSharpFunc<Storage, Block<T, int>, Block<T, T>>
    {
      [System.Diagnostics.DebuggerNonUserCode]
      internal StorageBlockFactory()
      {
      }
      
      /// <summary>
      /// countBlock is not run here; it is stored in the handler and only used once a transact
      /// arrives.
      /// </summary>
      public override Block<T, T> Invoke(Storage storage, Block<T, int> countBlock) =>
        new Block<T, T>(new StorageAcquireProcess(storage, countBlock));
      
      internal static readonly StorageBlockFactory Instance = new StorageBlockFactory();
    }
    
    [Serializable]
    internal sealed class StorageAcquireProcess :
      FSharpFunc<Tuple<T, ProcId, ContParams<T>, Point>, Unit>
    {
      public Storage Storage;
      
      public Block<T, int> CountBlock;
      
      [System.Diagnostics.DebuggerNonUserCode]
      internal StorageAcquireProcess(Storage storage, Block<T, int> countBlock)
      {
        this.Storage = storage;
        this.CountBlock = countBlock;
      }
      
      /// <summary>
      /// After the usual cancellation check, it builds the storage-entry process for this transact
      /// from the storage, count block and transact, and runs it in the caller's context.
      /// </summary>
      public override Unit Invoke(Tuple<T, ProcId, ContParams<T>, Point> args)
      {
        T transact = args.Item1;
        ProcId procId = args.Item2;
        ContParams<T> cont = args.Item3;
        Point point = args.Item4;
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        Proc<T> result = ProcessBuilders.EnterStorageProc(this.Storage, this.CountBlock, transact);
        return result.Invoke.Invoke(new Tuple<ProcId, ContParams<T>, Point>(procId, cont, point));
      }
    }
    
    [Serializable]
    internal sealed class StorageRunProcess :
      FSharpFunc<Tuple<ProcId, ContParams<T>, Point>, Unit>
    {
      public Storage Storage;
      
      public Block<T, int> CountBlock;
      
      public T Transact;
      
      [System.Diagnostics.DebuggerNonUserCode]
      internal StorageRunProcess(Storage storage, Block<T, int> countBlock, T transact)
      {
        this.Storage = storage;
        this.CountBlock = countBlock;
        this.Transact = transact;
      }
      
      /// <summary>
      /// Evaluates CountBlock against the stored transact to get a Proc&lt;int&gt;, wraps that with
      /// the storage and transact in IntStorageProcClosure, and runs the result with the caller's
      /// id and continuation.
      /// </summary>
      public override Unit Invoke(Tuple<ProcId, ContParams<T>, Point> args)
      {
        ProcId procId = args.Item1;
        ContParams<T> cont = args.Item2;
        Point point = args.Item3;
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        Proc<T> result;
        try {
          // Only building the Proc<int> and its wrapper is guarded; exceptions thrown while
          // running the result at the last step are outside this try and are not routed to ECont
          // here.
          Proc<int> count = BlockModule.Run<T, int>(this.Transact, this.CountBlock);
          result = new Proc<T>(new IntStorageProcClosure(this.Storage, this.Transact, count));
        }
        catch (Exception ex) {
          var error =
            ex is System.Runtime.CompilerServices.RuntimeWrappedException wex
              ? (Exception)wex.WrappedException
              : ex;
          // The error continuation gets the unwrapped exception at the same point, and the normal
          // continuation is skipped for this transact.
          return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, error, point);
        }
        return result.Invoke.Invoke(new Tuple<ProcId, ContParams<T>, Point>(procId, cont, point));
      }
    }
    
    [Serializable]
    internal sealed partial class CancelCheckedResume :
      FSharpFunc<Tuple<ProcId, ContParams<T>, Point>, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public T Transact;
      
      [System.Diagnostics.DebuggerNonUserCode]
      internal CancelCheckedResume(T transact)
      {
        this.Transact = transact;
      }
    }
  }
}
