/*
 * Adapts simulation blocks and processes into F# function objects so that a block which yields
 * another block can be run against a single transact. Each runner that starts a process first
 * checks the continuation's cancellation flag. If the flag is set, the runner clears it and
 * resumes the cancel continuation instead of doing any work. Runners that build a process inside
 * try/catch send any construction exception to the error continuation, unwrapping
 * RuntimeWrappedException first, and invoke the built process only when nothing was thrown.
 * ProtectedBlockRunner runs an outer block through TransactProcStarter, whose continuation
 * TransactBlockRunner2 then runs the inner block with the same ProcId and ContParams, so the final
 * Unit reaches the original continuation.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
  public static partial class ClosureFactory
  {
    internal sealed partial class TableLookupMapper : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<double>>
    {
      /// <summary>
      /// Gets an Eventive from Mapper for the transact pair, then maps each value it produces
      /// through a stepwise lookup in LookupTable, so the caller receives the table's value rather
      /// than the raw mapped number.
      /// </summary>
      public override Eventive<double> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> dw)
      {
        Eventive<double> p = Mapper.Invoke(dw);
        return EventiveModule.Map<double, double>(new StepwiseLookup(this.LookupTable), p);
      }
    }

    /// <summary>
    /// Function object that answers each number with Table.LookupStepwise for it, for use with
    /// EventiveModule.Map.
    /// </summary>
    [Serializable]
    internal sealed class StepwiseLookup : FSharpFunc<double, double>
    {
      public Table Table;

      internal StepwiseLookup(Table dw)
      {
        this.Table = dw;
      }

      public override double Invoke(double dw)
      {
        return this.Table.LookupStepwise(dw);
      }
    }

    /// <summary>
    /// Stateless adapter reached through the shared Instance; it turns a cell of a Unit-producing
    /// block into the boxed block-of-block form by calling ClosureFactory.ToBlock.
    /// </summary>
    [Serializable]
    internal sealed class BlockWrapper : FSharpFunc<Cell<Block<Transact<FSharpMap<string, object>>, Unit>>, Boxed<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>>>
    {
      internal BlockWrapper()
      {
      }

      public override Boxed<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> Invoke(Cell<Block<Transact<FSharpMap<string, object>>, Unit>> dw)
      {
        return ClosureFactory.ToBlock<Block<Transact<FSharpMap<string, object>>, Unit>>(dw);
      }

      internal static readonly BlockWrapper Instance = new BlockWrapper();
    }

    /// <summary>
    /// Stateless adapter reached through the shared Instance; it takes the block-of-block value out
    /// of its Boxed wrapper with ArrayOps.GetScalar.
    /// </summary>
    [Serializable]
    internal sealed class BlockUnwrapper : FSharpFunc<Boxed<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>>, Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>>
    {
      internal BlockUnwrapper()
      {
      }

      public override Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>> Invoke(Boxed<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> dw)
      {
        return ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>>(dw);
      }

      internal static readonly BlockUnwrapper Instance = new BlockUnwrapper();
    }

    /// <summary>
    /// Process body that receives the transact together with the ProcId, continuation and point as
    /// one four-item tuple, and runs Body for that transact.
    /// </summary>
    [Serializable]
    internal sealed class CancellableProcStarter : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Unit>, Point>, Unit>
    {
      public Simulation<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> Body;

      internal CancellableProcStarter(Simulation<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> dw)
      {
        this.Body = dw;
      }

      public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Unit>, Point> dw)
      {
        Transact<FSharpMap<string, object>> dx = dw.Item1;
        ProcId dy = dw.Item2;
        ContParams<Unit> dz = dw.Item3;
        Point ea = dw.Item4;
        // The cancellation check comes before any work; clearing the flag consumes the request so
        // that it is acted on here once.
        if (dz.Aux.Id.CancellationActivated)
        {
          dz.Aux.Id.DeactivateCancellation();
          // The cancel continuation is resumed with null, which is how F# represents the unit
          // value, at the current point.
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(dz.Aux.CCont, null, ea);
        }

        // ApplySimulationBlock binds Body to this transact and yields a Unit process, which is
        // started with the incoming ProcId, continuation and point; no try/catch guards this path.
        Proc<Unit> eb = ClosureFactory.ApplySimulationBlock(this.Body, dx);
        return eb.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(dy, dz, ea));
      }
    }

    /// <summary>
    /// Process that turns Body into a block-producing process with BlockStepInvoker, wraps it with
    /// Transact in CancellableProcInvoker2, and starts the result, sending construction failures to
    /// the error continuation.
    /// </summary>
    [Serializable]
    internal sealed class SafeProcRunner : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
    {
      public Simulation<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> Body;

      public Transact<FSharpMap<string, object>> Transact;

      internal SafeProcRunner(Simulation<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> dw, Transact<FSharpMap<string, object>> dx)
      {
        this.Body = dw;
        this.Transact = dx;
      }

      public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> dw)
      {
        ProcId dx = dw.Item1;
        ContParams<Unit> dy = dw.Item2;
        Point dz = dw.Item3;
        if (dy.Aux.Id.CancellationActivated)
        {
          dy.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(dy.Aux.CCont, null, dz);
        }
        // The process variable is default-initialized so it is assigned on every path, and ec
        // stays null unless construction throws.
        Proc<Unit> ea;
        Proc<Unit> eb = default(Proc<Unit>);
        ea = eb;
        Exception ec = null;
        try
        {
          Proc<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> ed = new Proc<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>>(new BlockStepInvoker(this.Body));
          ea = new Proc<Unit>(new CancellableProcInvoker2(this.Transact, ed));
        }
        catch (Exception ef)
        {
          // A non-Exception object thrown from other code arrives as RuntimeWrappedException, so
          // the wrapped object is taken out before it is routed.
          object ee = (ef is RuntimeWrappedException ? (ef as RuntimeWrappedException).WrappedException : ef);
          Exception eg = (Exception) ee;
          ec = eg;
        }

        Exception eg2 = ec;
        if (eg2 == null)
        {
          eb = ea;
          // Only construction is guarded; exceptions raised while the started process runs are not
          // caught here.
          return eb.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(dx, dy, dz));
        }
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(dy.Aux.ECont, eg2, dz);
      }
    }

    /// <summary>
    /// Process step that evaluates Body against the current run and hands the resulting block to
    /// the normal continuation, or any thrown exception to the error continuation.
    /// </summary>
    [Serializable]
    internal sealed class BlockStepInvoker : FSharpFunc<Tuple<ProcId, ContParams<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>>, Point>, Unit>
    {
      public Simulation<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> Body;

      internal BlockStepInvoker(Simulation<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> dw)
      {
        this.Body = dw;
      }

      public override Unit Invoke(Tuple<ProcId, ContParams<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>>, Point> dw)
      {
        ContParams<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> dx = dw.Item2;
        Point dy = dw.Item3;
        if (dx.Aux.Id.CancellationActivated)
        {
          dx.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(dx.Aux.CCont, null, dy);
        }
        // The run comes from the point the step resumes at, so Body is evaluated in that run.
        Run dz = dy.Run;
        Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>> ea;
        Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>> eb = default(Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>);
        ea = eb;
        Exception ec = null;
        try
        {
          ea = this.Body.Invoke.Invoke(dz);
        }
        catch (Exception ef)
        {
          object ee = (ef is RuntimeWrappedException ? (ef as RuntimeWrappedException).WrappedException : ef);
          Exception ed = (Exception) ee;
          ec = ed;
        }

        Exception ed2 = ec;
        if (ed2 == null)
        {
          // On success, the produced block goes to the normal continuation at the same point.
          return FSharpFunc<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>, Point>.InvokeFast<Unit>(dx.Cont, ea, dy);
        }
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(dx.Aux.ECont, ed2, dy);
      }
    }

    /// <summary>
    /// Two-argument continuation taking a block and a point; it keeps the transact, ProcId and
    /// ContParams of the process that created it, so the block's Unit result resumes that process.
    /// </summary>
    [Serializable]
    internal sealed class TransactBlockRunner2 : OptimizedClosures.FSharpFunc<Block<Transact<FSharpMap<string, object>>, Unit>, Point, Unit>
    {
      public Transact<FSharpMap<string, object>> Transact;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ProcId ProcId;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ContParams<Unit> ContParams;

      internal TransactBlockRunner2(Transact<FSharpMap<string, object>> dw, ProcId dx, ContParams<Unit> dy)
      {
        this.Transact = dw;
        this.ProcId = dx;
        this.ContParams = dy;
      }

      public override Unit Invoke(Block<Transact<FSharpMap<string, object>>, Unit> dw, Point dx)
      {
        Proc<Unit> dy;
        Proc<Unit> dz = default(Proc<Unit>);
        dy = dz;
        Exception ea = null;
        try
        {
          // BlockModule.Run only builds the process for this transact; running it happens below,
          // outside the try.
          dy = BlockModule.Run<Transact<FSharpMap<string, object>>, Unit>(this.Transact, dw);
        }
        catch (Exception ed)
        {
          object ec = (ed is RuntimeWrappedException ? (ed as RuntimeWrappedException).WrappedException : ed);
          Exception eb = (Exception) ec;
          ea = eb;
        }

        Exception eb2 = ea;
        if (eb2 == null)
        {
          dz = dy;
          // The stored ProcId and ContParams are used rather than fresh ones, so completion,
          // cancellation and errors go to the outer process.
          return dz.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(this.ProcId, this.ContParams, dx));
        }
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.ContParams.Aux.ECont, eb2, dx);
      }
    }

    /// <summary>
    /// Process that runs Proc, which yields a Unit block, and then runs that block for Transact
    /// through a TransactBlockRunner2 continuation.
    /// </summary>
    [Serializable]
    internal sealed class TransactProcStarter : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
    {
      public Transact<FSharpMap<string, object>> Transact;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Proc<Block<Transact<FSharpMap<string, object>>, Unit>> Proc;

      internal TransactProcStarter(Transact<FSharpMap<string, object>> dw, Proc<Block<Transact<FSharpMap<string, object>>, Unit>> dx)
      {
        this.Transact = dw;
        this.Proc = dx;
      }

      public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> dw)
      {
        ProcId dx = dw.Item1;
        ContParams<Unit> dy = dw.Item2;
        Point dz = dw.Item3;
        if (dy.Aux.Id.CancellationActivated)
        {
          dy.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(dy.Aux.CCont, null, dz);
        }
        FSharpFunc<Block<Transact<FSharpMap<string, object>>, Unit>, FSharpFunc<Point, Unit>> ea = new TransactBlockRunner2(this.Transact, dx, dy);
        // The new ContParams reuses the incoming Aux, so the Id, cancel continuation and error
        // continuation stay those of the caller; only the normal continuation is replaced with one
        // that runs the yielded block.
        ContParams<Block<Transact<FSharpMap<string, object>>, Unit>> eb = new ContParams<Block<Transact<FSharpMap<string, object>>, Unit>>(ea, dy.Aux);
        return this.Proc.Invoke.Invoke(new Tuple<ProcId, ContParams<Block<Transact<FSharpMap<string, object>>, Unit>>, Point>(dx, eb, dz));
      }
    }

    /// <summary>
    /// Two-stage runner for a block whose result is another block, both run against the same
    /// transact.
    /// </summary>
    [Serializable]
    internal sealed class ProtectedBlockRunner : OptimizedClosures.FSharpFunc<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>, Point, Unit>
    {
      public Transact<FSharpMap<string, object>> Transact;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ProcId ProcId;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ContParams<Unit> ContParams;

      internal ProtectedBlockRunner(Transact<FSharpMap<string, object>> dw, ProcId dx, ContParams<Unit> dy)
      {
        this.Transact = dw;
        this.ProcId = dx;
        this.ContParams = dy;
      }

      /// <summary>
      /// Example: given an outer block B that yields an inner block C, Run(Transact, B) gives a
      /// process that produces C. TransactProcStarter starts it, and its TransactBlockRunner2
      /// continuation receives C. Run(Transact, C) then gives a Unit process, which is started with
      /// this runner's ProcId and ContParams.
      /// </summary>
      public override Unit Invoke(Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>> dw, Point dx)
      {
        Proc<Unit> dy;
        Proc<Unit> dz = default(Proc<Unit>);
        dy = dz;
        Exception ea = null;
        try
        {
          Proc<Block<Transact<FSharpMap<string, object>>, Unit>> eb = BlockModule.Run<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>(this.Transact, dw);
          dy = new Proc<Unit>(new TransactProcStarter(this.Transact, eb));
        }
        catch (Exception ed)
        {
          object ec = (ed is RuntimeWrappedException ? (ed as RuntimeWrappedException).WrappedException : ed);
          Exception eb2 = (Exception) ec;
          ea = eb2;
        }

        Exception ec2 = ea;
        if (ec2 == null)
        {
          dz = dy;
          return dz.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(this.ProcId, this.ContParams, dx));
        }
        // A failure while building the process is reported through the stored error continuation
        // at the current point instead of propagating.
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.ContParams.Aux.ECont, ec2, dx);
      }
    }

    [Serializable]
    internal sealed partial class CancellableProcInvoker2 : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
    {
      /// <summary>
      /// Transact stored together with a block-producing process; SafeProcRunner sets both through
      /// the constructor.
      /// </summary>
      public Transact<FSharpMap<string, object>> Payload;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Proc<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> Proc;

      internal CancellableProcInvoker2(Transact<FSharpMap<string, object>> dw, Proc<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> dx)
      {
        this.Payload = dw;
        this.Proc = dx;
      }
    }
  }
}
