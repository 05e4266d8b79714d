/*
 * Builds the continuation-passing closures that move a transact through facility blocks in a
 * process simulation. Every Invoke here that receives ContParams first checks contParams.Aux.Id
 * for a requested cancellation; if one is set, it clears the request and calls the cancel
 * continuation instead of doing any work. A facility step chains as follows:
 * FacilityTransactContinuation runs nextProc, and its bool reaches FacilityRunContinuation. That
 * step runs boolBlock and wraps the resulting bool process in FacilityCancelContinuation, whose
 * result reaches PreemptionHandler together with the first bool as isEnabled. Exceptions raised
 * while building a step's process go to the error continuation, and every new ContParams<bool>
 * reuses the caller's Aux.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;

namespace QualetoInterop;

public static partial class ProcessBuilders
{

  /// <summary>
  /// computation
  /// </summary>
  [Serializable]
  internal sealed class FacilityCancelContinuation : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
  {
    /// <summary>
    /// Label, facility and block are not used here; they are only handed on to PreemptionHandler.
    /// </summary>
    public string label;
    public Facility<FSharpMap<string, object>> facility;
    public Block<Transact<FSharpMap<string, object>>, Unit> block;
    public Transact<FSharpMap<string, object>> transact;
    /// <summary>
    /// Holds the bool that FacilityRunContinuation received from the earlier process; this class
    /// forwards it to PreemptionHandler without testing it.
    /// </summary>
    public bool isEnabled;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal FacilityCancelContinuation(string label, Facility<FSharpMap<string, object>> facility, Block<Transact<FSharpMap<string, object>>, Unit> block, Transact<FSharpMap<string, object>> transact, bool isEnabled, Proc<bool> nextProc)
    {
      this.label = label;
      this.facility = facility;
      this.block = block;
      this.transact = transact;
      this.isEnabled = isEnabled;
      this.nextProc = nextProc;
    }
    /// <summary>
    /// This process produces the bool that PreemptionHandler receives; when built by
    /// FacilityRunContinuation, it is the process obtained from boolBlock.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public Proc<bool> nextProc;
    public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
    {
      ProcId procId = args.Item1;
      ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item2;
      Point point = args.Item3;
      // A pending cancellation is consumed here: the flag is cleared before the cancel
      // continuation runs, so the same request does not fire again, and nothing else in this step
      // executes.
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return FSharpFunc<Unit, Point>.InvokeFast(contParams.Aux.CCont, null, point);
      }
      // PreemptionHandler gets the original procId and contParams of the transact chain along with
      // the stored values, because its bool arrives through a new ContParams<bool> that does not
      // carry them.
      FSharpFunc<bool, FSharpFunc<Point, Unit>> cont = new PreemptionHandler(label, facility, block, transact, isEnabled, procId, contParams);
      // Only the success continuation changes; Aux is passed through, so cancellation and error
      // routing stay the same for nextProc.
      ContParams<bool> boolParams = new ContParams<bool>(cont, contParams.Aux);
      return nextProc.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(procId, boolParams, point));
    }
  }

  /// <summary>
  /// continuation
  /// </summary>
  [Serializable]
  internal sealed class FacilityRunContinuation : OptimizedClosures.FSharpFunc<bool, Point, Unit>
  {
    /// <summary>
    /// The constructor copies all fields; each Invoke call then builds a fresh
    /// FacilityCancelContinuation from them.
    /// </summary>
    public string label;
    public Facility<FSharpMap<string, object>> facility;
    public Block<Transact<FSharpMap<string, object>>, bool> boolBlock;
    public Block<Transact<FSharpMap<string, object>>, Unit> unitBlock;
    public Transact<FSharpMap<string, object>> transact;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ProcId procId;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ContParams<Transact<FSharpMap<string, object>>> contParams;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal FacilityRunContinuation(string label, Facility<FSharpMap<string, object>> facility, Block<Transact<FSharpMap<string, object>>, bool> boolBlock, Block<Transact<FSharpMap<string, object>>, Unit> unitBlock, Transact<FSharpMap<string, object>> transact, ProcId procId, ContParams<Transact<FSharpMap<string, object>>> contParams)
    {
      this.label = label;
      this.facility = facility;
      this.boolBlock = boolBlock;
      this.unitBlock = unitBlock;
      this.transact = transact;
      this.procId = procId;
      this.contParams = contParams;
    }
    /// <summary>
    /// The flag is the bool produced by FacilityTransactContinuation's nextProc. For example, if
    /// that process yields true, flag is true and becomes isEnabled of the cancel step built below.
    /// </summary>
    public override Unit Invoke(bool flag, Point point)
    {
      Proc<Transact<FSharpMap<string, object>>> proc, readyProc = default(Proc<Transact<FSharpMap<string, object>>>);
      proc = readyProc;
      Exception caught = default(Exception);
      Proc<bool> condition;
      Exception error;
      try
      {
        // BlockModule.Run turns boolBlock and the transact into a Proc<bool>, which becomes
        // nextProc of the cancel step; unitBlock is the block carried forward to
        // PreemptionHandler.
        condition = BlockModule.Run(transact, boolBlock);
        proc = new Proc<Transact<FSharpMap<string, object>>>(new FacilityCancelContinuation(label, facility, unitBlock, transact, flag, condition));
      }
      catch (Exception ex)
      {
        error = ex;
        caught = error;
      }
      // If building the process threw, the exception is passed to ECont at the current point.
      // Otherwise the new process runs with the procId and contParams captured when this
      // continuation was created.
      if ((error = caught) == null)
      {
        readyProc = proc;
        return readyProc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(procId, contParams, point));
      }
      return FSharpFunc<Exception, Point>.InvokeFast(contParams.Aux.ECont, error, point);
    }
  }

  /// <summary>
  /// computation
  /// </summary>
  [Serializable]
  internal sealed class FacilityTransactContinuation : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
  {
    /// <summary>
    /// This step holds both blocks so the chain can use boolBlock for the second bool and unitBlock
    /// for PreemptionHandler.
    /// </summary>
    public string label;
    public Facility<FSharpMap<string, object>> facility;
    public Block<Transact<FSharpMap<string, object>>, bool> boolBlock;
    public Block<Transact<FSharpMap<string, object>>, Unit> unitBlock;
    public Transact<FSharpMap<string, object>> transact;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal FacilityTransactContinuation(string label, Facility<FSharpMap<string, object>> facility, Block<Transact<FSharpMap<string, object>>, bool> boolBlock, Block<Transact<FSharpMap<string, object>>, Unit> unitBlock, Transact<FSharpMap<string, object>> transact, Proc<bool> nextProc)
    {
      this.label = label;
      this.facility = facility;
      this.boolBlock = boolBlock;
      this.unitBlock = unitBlock;
      this.transact = transact;
      this.nextProc = nextProc;
    }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public Proc<bool> nextProc;
    public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
    {
      ProcId procId = args.Item1;
      ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item2;
      Point point = args.Item3;
      // Same cancellation rule as the other computations here: clear the request, call CCont, and
      // skip the step.
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return FSharpFunc<Unit, Point>.InvokeFast(contParams.Aux.CCont, null, point);
      }
      // Starts the facility chain: FacilityRunContinuation receives nextProc's bool and carries
      // both blocks, the transact and this call's procId and contParams forward.
      FSharpFunc<bool, FSharpFunc<Point, Unit>> cont = new FacilityRunContinuation(label, facility, boolBlock, unitBlock, transact, procId, contParams);
      ContParams<bool> boolParams = new ContParams<bool>(cont, contParams.Aux);
      // The ContParams<bool> keeps the original Aux, so a cancellation or error inside nextProc
      // uses the same handlers as the caller.
      return nextProc.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(procId, boolParams, point));
    }
  }

  [Serializable]
  internal sealed class TransactPassContinuation : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
  {
    /// <summary>
    /// The transact is fixed at construction and returned unchanged by Invoke.
    /// </summary>
    public Transact<FSharpMap<string, object>> transact;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal TransactPassContinuation(Transact<FSharpMap<string, object>> transact)
    {
      this.transact = transact;
    }
    public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
    {
      ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item2;
      Point point = args.Item3;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return FSharpFunc<Unit, Point>.InvokeFast(contParams.Aux.CCont, null, point);
      }
      // Without a pending cancellation, the stored transact goes straight to the success
      // continuation at the current point; procId from the tuple is not read.
      return FSharpFunc<Transact<FSharpMap<string, object>>, Point>.InvokeFast(contParams.Cont, transact, point);
    }
  }

  [Serializable]
  internal sealed class FacilityBlockProcessor : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
  {
    /// <summary>
    /// The facility and both blocks are fixed per instance, while the transact arrives with each
    /// call.
    /// </summary>
    public Facility<FSharpMap<string, object>> facility;
    public Block<Transact<FSharpMap<string, object>>, bool> block;
    public Block<Transact<FSharpMap<string, object>>, bool> elseBlock;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal FacilityBlockProcessor(Facility<FSharpMap<string, object>> facility, Block<Transact<FSharpMap<string, object>>, bool> block, Block<Transact<FSharpMap<string, object>>, bool> elseBlock)
    {
      this.facility = facility;
      this.block = block;
      this.elseBlock = elseBlock;
    }
    /// <summary>
    /// The transact is the first item of the argument tuple, so one instance can serve any
    /// transact; TransactBlockContinuation instead fixes its transact at construction.
    /// </summary>
    public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
    {
      Transact<FSharpMap<string, object>> item = args.Item1;
      ProcId procId = args.Item2;
      ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item3;
      Point point = args.Item4;
      // Cancellation is checked before SeizeIf is called, so a cancelled process never builds a
      // seize process.
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return FSharpFunc<Unit, Point>.InvokeFast(contParams.Aux.CCont, null, point);
      }
      // SeizeIf builds the process from the facility, both blocks and this call's transact; it
      // then runs with the caller's procId and contParams unchanged.
      Proc<Transact<FSharpMap<string, object>>> proc = ProcessBuilders.SeizeIf(facility, block, elseBlock, item);
      return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(procId, contParams, point));
    }
  }

  [Serializable]
  internal sealed class TransactBlockContinuation : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
  {
    public Facility<FSharpMap<string, object>> facility;
    public Block<Transact<FSharpMap<string, object>>, bool> block;
    public Block<Transact<FSharpMap<string, object>>, bool> elseBlock;
    /// <summary>
    /// This transact is both the input to block and the value given to FacilityAcquireBlockStep.
    /// </summary>
    public Transact<FSharpMap<string, object>> transact;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal TransactBlockContinuation(Facility<FSharpMap<string, object>> facility, Block<Transact<FSharpMap<string, object>>, bool> block, Block<Transact<FSharpMap<string, object>>, bool> elseBlock, Transact<FSharpMap<string, object>> transact)
    {
      this.facility = facility;
      this.block = block;
      this.elseBlock = elseBlock;
      this.transact = transact;
    }
    public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
    {
      ProcId procId = args.Item1;
      ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item2;
      Point point = args.Item3;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return FSharpFunc<Unit, Point>.InvokeFast(contParams.Aux.CCont, null, point);
      }
      Proc<Transact<FSharpMap<string, object>>> proc, readyProc = default(Proc<Transact<FSharpMap<string, object>>>);
      proc = readyProc;
      Exception caught = default(Exception);
      Proc<bool> condition;
      Exception error;
      try
      {
        // Running block on the transact gives the bool process that FacilityAcquireBlockStep
        // receives; only elseBlock is passed on, not block itself.
        condition = BlockModule.Run(transact, block);
        proc = new Proc<Transact<FSharpMap<string, object>>>(new FacilityAcquireBlockStep(facility, elseBlock, transact, condition));
      }
      catch (Exception ex)
      {
        error = ex;
        caught = error;
      }
      // An exception from BlockModule.Run or from building the step goes to ECont instead of
      // propagating out of Invoke.
      if ((error = caught) == null)
      {
        readyProc = proc;
        return readyProc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(procId, contParams, point));
      }
      return FSharpFunc<Exception, Point>.InvokeFast(contParams.Aux.ECont, error, point);
    }
  }

  [Serializable]
  internal sealed class TransactStartContinuation : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
  {
    /// <summary>
    /// The stored transact is the only value passed to TransactContinuation8.
    /// </summary>
    public Transact<FSharpMap<string, object>> transact;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal TransactStartContinuation(Transact<FSharpMap<string, object>> transact)
    {
      this.transact = transact;
    }
    public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
    {
      ProcId procId = args.Item1;
      ContParams<Transact<FSharpMap<string, object>>> contParams = args.Item2;
      Point point = args.Item3;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return FSharpFunc<Unit, Point>.InvokeFast(contParams.Aux.CCont, null, point);
      }
      Proc<Transact<FSharpMap<string, object>>> proc, readyProc = default(Proc<Transact<FSharpMap<string, object>>>);
      proc = readyProc;
      Exception caught = default(Exception), error;
      try
      {
        // The step process wraps TransactContinuation8 around the stored transact, and any
        // exception from constructing it is sent to ECont below.
        proc = new Proc<Transact<FSharpMap<string, object>>>(new TransactContinuation8(transact));
      }
      catch (Exception ex)
      {
        error = ex;
        caught = error;
      }
      if ((error = caught) == null)
      {
        readyProc = proc;
        // The new process runs at once with the same procId, contParams and point this computation
        // received.
        return readyProc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(procId, contParams, point));
      }
      return FSharpFunc<Exception, Point>.InvokeFast(contParams.Aux.ECont, error, point);
    }
  }

  [Serializable]
  internal sealed class ProcContinuation : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
  {
    /// <summary>
    /// The procId and contParams fields below are captured together with this process, so the
    /// resumed process continues the same chain.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public Proc<Transact<FSharpMap<string, object>>> proc;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ProcId procId;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ContParams<Transact<FSharpMap<string, object>>> contParams;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ProcContinuation(Proc<Transact<FSharpMap<string, object>>> proc, ProcId procId, ContParams<Transact<FSharpMap<string, object>>> contParams)
    {
      this.proc = proc;
      this.procId = procId;
      this.contParams = contParams;
    }
    /// <summary>
    /// The Unit argument is ignored; only the point reaching this continuation is used when the
    /// stored process is restarted.
    /// </summary>
    public override Unit Invoke(Unit unit, Point point)
    {
      Proc<Transact<FSharpMap<string, object>>> current, readyProc = default(Proc<Transact<FSharpMap<string, object>>>);
      current = readyProc;
      Exception caught = default(Exception), error;
      try
      {
        current = proc;
      }
      catch (Exception ex)
      {
        error = ex;
        caught = error;
      }
      if ((error = caught) == null)
      {
        readyProc = current;
        // The stored process restarts with the procId and contParams captured at construction, not
        // with values supplied by the caller.
        return readyProc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(procId, contParams, point));
      }
      return FSharpFunc<Exception, Point>.InvokeFast(contParams.Aux.ECont, error, point);
    }
  }

  [Serializable]
  internal sealed partial class CancellableProcessStart : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
  {
    /// <summary>
    /// Both processes are set only by the constructor below.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public Proc<Unit> UnitProcess;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public Proc<Transact<FSharpMap<string, object>>> TransactProcess;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CancellableProcessStart(Proc<Unit> unitProcess, Proc<Transact<FSharpMap<string, object>>> transactProcess)
    {
      UnitProcess = unitProcess;
      TransactProcess = transactProcess;
    }
  }
}
