/*
 * Adapts facility operations on transacts, whose data is an FSharpMap of string to object, into
 * the continuation-passing Proc and Block functions of Simulation.Qualeto. Each Invoke unpacks a
 * process id, continuation parameters and a time point. It first honours a pending cancellation,
 * and otherwise builds an inner Proc and runs it with the same id, parameters and point.
 * FacilityBlockFactory turns a facility into a Block backed by FacilityProcInvoker, while the
 * runner classes wire a label, a facility and check, fallback and body blocks into preemption
 * procs. UnitProcChain and ProcResumer run a unit-valued proc and then a transact-valued one, and
 * several steps send exceptions thrown while building their inner proc to the error continuation.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop {
  public static partial class ProcessBuilders {
    internal sealed partial class ProcHolder : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit> {
      /// <summary>
      /// Runs the Proc&lt;Unit&gt; named Process, then continues with a ProcStartWithArgsFunc built
      /// from Payload, the id and the caller's parameters. The new ContParams&lt;Unit&gt; replaces
      /// only the success continuation and keeps the caller's Aux, so cancellation, error and
      /// cancel continuations stay shared.
      /// </summary>
      public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args) {
        ProcId procId = args.Item1;
        ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item2;
        Point point = args.Item3;
        // A pending cancellation is consumed here: it is deactivated and CCont is called with a
        // null unit at the current point, so nothing else in this step runs. The same check opens
        // every tuple-taking Invoke below.
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        }
        FSharpFunc<Unit, FSharpFunc<Point, Unit>> continuation = new ProcStartWithArgsFunc(this.Payload, procId, contParams);
        ContParams<Unit> unitParams = new ContParams<Unit>(continuation, contParams.Aux);
        return Process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(procId, unitParams, point));
      }
    }

    /// <summary>
    /// Block body that seizes one fixed facility for each incoming transact; FacilityBlockFactory
    /// creates one instance per facility.
    /// </summary>
    [Serializable]
    internal sealed class FacilityProcInvoker : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Facility<FSharpMap<string, object>> TargetFacility;
      [DebuggerNonUserCode]
      internal FacilityProcInvoker(Facility<FSharpMap<string, object>> facility) {
        this.TargetFacility = facility;
      }
      public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args) {
        Transact<FSharpMap<string, object>> transact = args.Item1;
        ProcId procId = args.Item2;
        ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item3;
        Point point = args.Item4;
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        }
        // SeizeFacility yields a Proc for this transact, and the caller's id, parameters and point
        // are handed to it unchanged, so its outcome goes to the caller's continuations.
        Proc<Transact<FSharpMap<string, object>>> proc = ProcessBuilders.SeizeFacility(this.TargetFacility, transact);
        return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(procId, contParams, point));
      }
    }

    /// <summary>
    /// Maps a facility to a Block. The single shared Instance is enough because it holds no fields,
    /// and each call allocates a fresh FacilityProcInvoker bound to the given facility.
    /// </summary>
    [Serializable]
    internal sealed class FacilityBlockFactory : FSharpFunc<Facility<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>> {
      [DebuggerNonUserCode]
      internal FacilityBlockFactory() {
      }
      public override Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Invoke(Facility<FSharpMap<string, object>> facility) {
        return new Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(new FacilityProcInvoker(facility));
      }

      internal static readonly FacilityBlockFactory Instance = new FacilityBlockFactory();
    }

    /// <summary>
    /// Block body that runs PreemptViaTransfer for each transact, using the stored label, facility
    /// and check, fallback and body blocks.
    /// </summary>
    [Serializable]
    internal sealed class FacilityBlockRunner : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit> {
      public string Label;
      public Facility<FSharpMap<string, object>> Resource;
      public Block<Transact<FSharpMap<string, object>>, bool> CheckBlock;
      public Block<Transact<FSharpMap<string, object>>, bool> FallbackBlock;
      public Block<Transact<FSharpMap<string, object>>, Unit> BodyBlock;
      [DebuggerNonUserCode]
      internal FacilityBlockRunner(string label, Facility<FSharpMap<string, object>> resource, Block<Transact<FSharpMap<string, object>>, bool> checkBlock, Block<Transact<FSharpMap<string, object>>, bool> fallbackBlock, Block<Transact<FSharpMap<string, object>>, Unit> bodyBlock) {
        this.Label = label;
        this.Resource = resource;
        this.CheckBlock = checkBlock;
        this.FallbackBlock = fallbackBlock;
        this.BodyBlock = bodyBlock;
      }
      public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args) {
        Transact<FSharpMap<string, object>> transact = args.Item1;
        ProcId procId = args.Item2;
        ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item3;
        Point point = args.Item4;
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        }
        // Unlike SafeTransactRunner, building the proc here is not inside try/catch, so an
        // exception from PreemptViaTransfer leaves Invoke instead of reaching ECont.
        Proc<Transact<FSharpMap<string, object>>> proc = ProcessBuilders.PreemptViaTransfer(this.Label, Resource, CheckBlock, this.FallbackBlock, BodyBlock, transact);
        return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(procId, contParams, point));
      }
    }

    /// <summary>
    /// Runs a facility step for one fixed Payload rather than a transact passed in, using the check
    /// block's Proc&lt;bool&gt; and FacilityTransactContinuation.
    /// </summary>
    [Serializable]
    internal sealed class SafeTransactRunner : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit> {
      public string Label;
      public Facility<FSharpMap<string, object>> TargetFacility;
      public Block<Transact<FSharpMap<string, object>>, bool> CheckBlock;
      public Block<Transact<FSharpMap<string, object>>, bool> FallbackBlock;
      public Block<Transact<FSharpMap<string, object>>, Unit> BodyBlock;
      public Transact<FSharpMap<string, object>> Payload;
      [DebuggerNonUserCode]
      internal SafeTransactRunner(string label, Facility<FSharpMap<string, object>> targetFacility, Block<Transact<FSharpMap<string, object>>, bool> checkBlock, Block<Transact<FSharpMap<string, object>>, bool> fallbackBlock, Block<Transact<FSharpMap<string, object>>, Unit> bodyBlock, Transact<FSharpMap<string, object>> payload) {
        this.Label = label;
        this.TargetFacility = targetFacility;
        this.CheckBlock = checkBlock;
        this.FallbackBlock = fallbackBlock;
        this.BodyBlock = bodyBlock;
        this.Payload = payload;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args) {
        ProcId procId = args.Item1;
        ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item2;
        Point point = args.Item3;
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        }
        // proc stays null only when error is set, so exactly one of the two branches below runs.
        Proc<Transact<FSharpMap<string, object>>> proc = null;
        Exception error = null;
        try {
          // BlockModule.Run only builds the check Proc<bool> from Payload and CheckBlock. It is
          // not invoked here but passed, along with the label, facility, fallback, body and
          // payload, into FacilityTransactContinuation.
          Proc<bool> checkProc = BlockModule.Run<Transact<FSharpMap<string, object>>, bool>(Payload, CheckBlock);
          proc = new Proc<Transact<FSharpMap<string, object>>>(new FacilityTransactContinuation(this.Label, TargetFacility, this.FallbackBlock, BodyBlock, Payload, checkProc));
        } catch (Exception ex) {
          error = ex;
        }
        if (error == null) {
          return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(procId, contParams, point));
        }
        // Exceptions from building the proc go to ECont at the same point rather than escaping
        // Invoke.
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(contParams.Aux.ECont, error, point);
      }
    }

    /// <summary>
    /// Proc body over one fixed Payload: after the cancellation check it runs a
    /// TransactPassContinuation built from that payload.
    /// </summary>
    [Serializable]
    internal sealed class TransactProcWrapper : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit> {
      public Transact<FSharpMap<string, object>> Payload;
      [DebuggerNonUserCode]
      internal TransactProcWrapper(Transact<FSharpMap<string, object>> payload) {
        this.Payload = payload;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args) {
        ProcId procId = args.Item1;
        ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item2;
        Point point = args.Item3;
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        }
        Proc<Transact<FSharpMap<string, object>>> proc = null;
        Exception error = null;
        try {
          // Only construction is guarded; an exception raised while the proc itself runs on the
          // next lines is not caught by this block.
          proc = new Proc<Transact<FSharpMap<string, object>>>(new TransactPassContinuation(this.Payload));
        } catch (Exception ex) {
          error = ex;
        }
        if (error == null) {
          return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(procId, contParams, point));
        }
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(contParams.Aux.ECont, error, point);
      }
    }

    /// <summary>
    /// Two-argument continuation taking unit and a point. UnitProcChain installs it as the unit
    /// proc's success continuation, so when that proc finishes, the stored Process resumes with the
    /// stored id and outer parameters at the point where it finished.
    /// </summary>
    [Serializable]
    internal sealed class ProcResumer : OptimizedClosures.FSharpFunc<Unit, Point, Unit> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Proc<Transact<FSharpMap<string, object>>> Process;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ProcId ProcessId;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ContParams<Transact<FSharpMap<string, object>>> ContinuationParams;
      [DebuggerNonUserCode]
      internal ProcResumer(Proc<Transact<FSharpMap<string, object>>> process, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> continuationParams) {
        this.Process = process;
        this.ProcessId = processId;
        this.ContinuationParams = continuationParams;
      }
      public override Unit Invoke(Unit unit, Point point) {
        Proc<Transact<FSharpMap<string, object>>> proc = null;
        Exception error = null;
        try {
          proc = this.Process;
        } catch (Exception ex) {
          error = ex;
        }
        if (error == null) {
          // The unit argument is ignored; only the point is carried into the resumed proc.
          return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(ProcessId, ContinuationParams, point));
        }
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(ContinuationParams.Aux.ECont, error, point);
      }
    }

    /// <summary>
    /// Sequences UnitProc, then TransactProc. The unit proc gets ContParams&lt;Unit&gt; whose
    /// success continuation is a ProcResumer, while the transact proc later gets the caller's own
    /// parameters, so the caller's success continuation receives only the transact proc's result.
    /// </summary>
    [Serializable]
    internal sealed class UnitProcChain : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Proc<Unit> UnitProc;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Proc<Transact<FSharpMap<string, object>>> TransactProc;
      [DebuggerNonUserCode]
      internal UnitProcChain(Proc<Unit> unitProc, Proc<Transact<FSharpMap<string, object>>> transactProc) {
        this.UnitProc = unitProc;
        this.TransactProc = transactProc;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args) {
        ProcId procId = args.Item1;
        ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item2;
        Point point = args.Item3;
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        }
        // The resumer captures procId and contParams now, because the unit proc's continuation
        // receives only unit and a point.
        FSharpFunc<Unit, FSharpFunc<Point, Unit>> continuation = new ProcResumer(TransactProc, procId, contParams);
        // Reusing contParams.Aux means a cancellation or error in the unit proc goes to the same
        // handlers as the outer proc.
        ContParams<Unit> unitParams = new ContParams<Unit>(continuation, contParams.Aux);
        return this.UnitProc.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(procId, unitParams, point));
      }
    }

    /// <summary>
    /// Continuation over a bool result and a point. The bool becomes the flag argument of
    /// PreemptMapViaTransfer, next to the stored payload, preemptive setting, release block, label
    /// and resource.
    /// </summary>
    [Serializable]
    internal sealed class PreemptionHandler : OptimizedClosures.FSharpFunc<bool, Point, Unit> {
      public string Label;
      public Facility<FSharpMap<string, object>> Resource;
      public Block<Transact<FSharpMap<string, object>>, Unit> ReleaseBlock;
      public Transact<FSharpMap<string, object>> Payload;
      public bool Preemptive;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ProcId Identifier;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ContParams<Transact<FSharpMap<string, object>>> ContinuationParams;
      [DebuggerNonUserCode]
      internal PreemptionHandler(string label, Facility<FSharpMap<string, object>> resource, Block<Transact<FSharpMap<string, object>>, Unit> releaseBlock, Transact<FSharpMap<string, object>> payload, bool preemptive, ProcId identifier, ContParams<Transact<FSharpMap<string, object>>> continuationParams) {
        this.Label = label;
        this.Resource = resource;
        this.ReleaseBlock = releaseBlock;
        this.Payload = payload;
        this.Preemptive = preemptive;
        this.Identifier = identifier;
        this.ContinuationParams = continuationParams;
      }
      public override Unit Invoke(bool flag, Point point) {
        Proc<Transact<FSharpMap<string, object>>> proc = null;
        Exception error = null;
        try {
          // Trace: UnitProcChain runs unitProc; on success, ProcResumer runs transactProc with
          // Identifier and ContinuationParams. TransactProcWrapper checks cancellation again and
          // then runs TransactPassContinuation over the same Payload.
          Proc<Unit> unitProc = FacilityExtraModule.PreemptMapViaTransfer(Payload, Preemptive, flag, ReleaseBlock, this.Label, Resource);
          Proc<Transact<FSharpMap<string, object>>> transactProc = new Proc<Transact<FSharpMap<string, object>>>(new TransactProcWrapper(Payload));
          proc = new Proc<Transact<FSharpMap<string, object>>>(new UnitProcChain(unitProc, transactProc));
        } catch (Exception ex) {
          error = ex;
        }
        if (error == null) {
          // Identifier and ContinuationParams were captured when this handler was built; Invoke
          // supplies only the flag and the point.
          return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(Identifier, ContinuationParams, point));
        }
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(ContinuationParams.Aux.ECont, error, point);
      }
    }
  }
}
