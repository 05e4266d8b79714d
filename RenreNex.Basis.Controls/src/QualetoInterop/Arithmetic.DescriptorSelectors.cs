/*
 * Builds continuation-passing simulation steps for transacts that carry a string-keyed map of
 * values. One chain runs a timing-statistics process, stores its result in a shared reference and
 * then resumes the caller with the same transact. RefTimingDoubleAssignProcess starts the stats
 * process with TimingStatsWriter2 as its continuation. That writer runs the store step through
 * CancellableProcContinuation, and SafeProcStarter then hands the transact onward. Small lookup
 * closures read one numeric map entry as a constant eventive value, stateless singletons turn a
 * NumericValue into a ProcessRef and unwrap its block, and guarded-block closures run a condition
 * block together with two branch simulations.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;
namespace QualetoInterop;

public static partial class Arithmetic
{
    internal sealed partial class SafeProcStarter : OptimizedClosures.FSharpFunc<Unit, Point, Unit> {
      /// <summary>
      /// Runs once the preceding unit step has finished. It builds a process from Input through
      /// TransactContinuationInvoker and runs it with the captured process id and continuation
      /// parameters, which are those of the outer process.
      /// </summary>
      public override Unit Invoke(Unit unitVar, Point point) {
        Proc<Transact<FSharpMap<string, object>>> proc = default;
        Exception error = default;
        // Only the construction of the process is guarded. An exception thrown while the process
        // runs below propagates to the caller rather than reaching ECont.
        try {
          proc = new Proc<Transact<FSharpMap<string, object>>>(
            new TransactContinuationInvoker(this.Input));
        } catch (Exception exn) {
          // A RuntimeWrappedException carries something thrown that is not an Exception. Its
          // wrapped object replaces the wrapper before it is passed on.
          object wrapped = exn is RuntimeWrappedException
                ? ((RuntimeWrappedException)exn).WrappedException
                : exn;
          error = (Exception)wrapped;
        }
        if (error == null) {
          return proc.Invoke.Invoke(
            new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(ProcessId, ContinuationParams, point));
        } else {
          // On failure the error continuation receives the exception at the same point, so the
          // process ends on its error path instead of throwing.
          return FSharpFunc<Exception, Point>.InvokeFast(ContinuationParams.Aux.ECont, error, point);
        };
      }
    }

    /// <summary>
    /// Process body that first runs the unit-returning Process. SafeProcStarter then continues with
    /// Input under the same process id and parameters, so the caller gets the transact only after
    /// Process has completed.
    /// </summary>
    [Serializable]
    internal sealed class CancellableProcContinuation : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit> {
      public Transact<FSharpMap<string, object>> Input;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Proc<Unit> Process;
      [DebuggerNonUserCode()]
      internal CancellableProcContinuation(Transact<FSharpMap<string, object>> input, Proc<Unit> process) {
        this.Input = input;
        this.Process = process;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> x) {
        ProcId processId = x.Item1;
        ContParams<Transact<FSharpMap<string, object>>> parameters = x.Item2;
        Point point = x.Item3;
        // A pending cancellation is consumed here, so it is acted on once. The cancel continuation
        // is called with a null unit, and no step of the process runs.
        if (parameters.Aux.Id.CancellationActivated) {
          parameters.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast(parameters.Aux.CCont, null, point);
        } else {
          FSharpFunc<Unit, FSharpFunc<Point, Unit>> continuation =
            new SafeProcStarter(this.Input, processId, parameters);
          // Keeps the caller's Aux, so the cancel and error continuations stay those of the outer
          // process and only the success continuation is replaced.
          var unitParams = new ContParams<Unit>(continuation, parameters.Aux);
          return this.Process.Invoke.Invoke(
            new Tuple<ProcId, ContParams<Unit>, Point>(
              processId, unitParams, point));
        }
      }
    }

    /// <summary>
    /// Continuation that receives computed timing statistics, stores them into StatsRef and then
    /// returns Input to the continuation parameters captured when the stats process was started.
    /// </summary>
    [Serializable]
    internal sealed class TimingStatsWriter2 : OptimizedClosures.FSharpFunc<TimingStats<double>, Point, Unit> {
      public Transact<FSharpMap<string, object>> Input;
      public Ref<TimingStats<double>> StatsRef;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ProcId ProcessId;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ContParams<Transact<FSharpMap<string, object>>> Parameters;
      [DebuggerNonUserCode()]
      internal TimingStatsWriter2(Transact<FSharpMap<string, object>> input,
        Ref<TimingStats<double>> statsRef, ProcId processId,
        ContParams<Transact<FSharpMap<string, object>>> parameters) {
        this.Input = input;
        this.StatsRef = statsRef;
        this.ProcessId = processId;
        this.Parameters = parameters;
      }
      public override Unit Invoke(TimingStats<double> stats, Point point) {
        Proc<Transact<FSharpMap<string, object>>> proc = default;
        Exception error = default;
        Proc<Unit> writeProc;
        Eventive<Unit> write;
        try {
          // RefModule.Write only yields an Eventive value here. The store takes effect when
          // writeProc runs inside CancellableProcContinuation, after that closure's cancellation
          // check.
          write = RefModule.Write(stats, this.StatsRef);
          writeProc = new Proc<Unit>(new EventiveStepHandler(write));
          proc = new Proc<Transact<FSharpMap<string, object>>>(
            new CancellableProcContinuation(this.Input, writeProc));
        } catch (Exception exn) {
          object wrapped = exn is RuntimeWrappedException
                ? ((RuntimeWrappedException)exn).WrappedException
                : exn;
          error = (Exception)wrapped;
        }
        if (error == null) {
          // Uses the stored ProcessId and Parameters rather than new ones. For example, if
          // StatsProcess was started for transact T, the continuation that began the chain is the
          // one that receives T.
          return proc.Invoke.Invoke(
            new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(
              this.ProcessId, this.Parameters, point));
        } else {
          return FSharpFunc<Exception, Point>.InvokeFast(this.Parameters.Aux.ECont,
            error, point);
        };
      }
    }

    /// <summary>
    /// Process body for the assign chain. It runs StatsProcess, and its result s is written to
    /// StatsRef by TimingStatsWriter2 before Input is passed on. If cancellation is pending on
    /// entry, neither the stats process nor the write runs.
    /// </summary>
    [Serializable]
    internal sealed class RefTimingDoubleAssignProcess : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit> {
      public Transact<FSharpMap<string, object>> Input;
      public Ref<TimingStats<double>> StatsRef;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Proc<TimingStats<double>> StatsProcess;
      [DebuggerNonUserCode()]
      internal RefTimingDoubleAssignProcess(Transact<FSharpMap<string, object>> input,
        Ref<TimingStats<double>> statsRef, Proc<TimingStats<double>> statsProcess) {
        this.Input = input;
        this.StatsRef = statsRef;
        this.StatsProcess = statsProcess;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> x) {
        ProcId processId = x.Item1;
        ContParams<Transact<FSharpMap<string, object>>> parameters = x.Item2;
        Point point = x.Item3;
        if (parameters.Aux.Id.CancellationActivated) {
          parameters.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast(parameters.Aux.CCont, null, point);
        } else {
          FSharpFunc<TimingStats<double>, FSharpFunc<Point, Unit>>
            continuation =
              new TimingStatsWriter2(this.Input, this.StatsRef, processId, parameters);
          // The stats process gets the writer as its success continuation but the caller's Aux, so
          // its failures and cancellations go straight to the outer handlers.
          var statsParams = new ContParams<TimingStats<double>>(continuation, parameters.Aux);
          return this.StatsProcess.Invoke.Invoke(
            new Tuple<ProcId, ContParams<TimingStats<double>>, Point>(
              processId, statsParams, point));
        }
      }
    }

    /// <summary>
    /// Turns a transact into a constant eventive number by reading Key from the transact's map.
    /// </summary>
    [Serializable]
    internal sealed class MapDoubleReader : FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>> {
      public string Key;
      [DebuggerNonUserCode()]
      internal MapDoubleReader(string key) {
        this.Key = key;
      }
      public override Eventive<double> Invoke(Transact<FSharpMap<string, object>> transact) {
        double value = Convert.ToDouble(MapModule.Find(this.Key, transact.Value));
        // The lookup happens once, when Invoke is called, and the returned Eventive yields that
        // same number at every point.
        return new Eventive<double>(new ConstantDoubleFunc(value));
      }
    }

    /// <summary>
    /// Point-independent function that holds the value read by MapDoubleReader.
    /// </summary>
    [Serializable]
    internal sealed class ConstantDoubleFunc : FSharpFunc<Point, double> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public double Value;
      [DebuggerNonUserCode()]
      internal ConstantDoubleFunc(double value) {
        this.Value = value;
      }
      public override double Invoke(Point point) {
        return this.Value;
      }
    }

    /// <summary>
    /// Same lookup as MapDoubleReader but applied to a pair of transacts. Only the second
    /// transact's map is read, and the first is ignored.
    /// </summary>
    [Serializable]
    internal sealed class SecondTransactDoubleLookup : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<double>> {
      public string Key;
      [DebuggerNonUserCode()]
      internal SecondTransactDoubleLookup(string key) {
        this.Key = key;
      }
      public override Eventive<double> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> x) {
        Transact<FSharpMap<string, object>> transact = x.Item2;
        double value = Convert.ToDouble(MapModule.Find(this.Key, transact.Value));
        // As in MapDoubleReader, the map value is fixed at Invoke time and not re-read at later
        // points.
        return new Eventive<double>(new ConstantDoubleEventFunc(value));
      }
    }

    /// <summary>
    /// Point-independent function that holds the value read by SecondTransactDoubleLookup.
    /// </summary>
    [Serializable]
    internal sealed class ConstantDoubleEventFunc : FSharpFunc<Point, double> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public double Value;
      [DebuggerNonUserCode()]
      internal ConstantDoubleEventFunc(double value) {
        this.Value = value;
      }
      public override double Invoke(Point point) {
        return this.Value;
      }
    }

    /// <summary>
    /// Stateless mapping from a NumericValue to a ProcessRef through Arithmetic.ToProcessRef.
    /// Because it holds no fields, one shared Instance can serve every caller.
    /// </summary>
    [Serializable]
    internal sealed class WrapperToDescriptor : FSharpFunc<NumericValue, ProcessRef> {
      [DebuggerNonUserCode()]
      internal WrapperToDescriptor() {
      }
      public override ProcessRef Invoke(NumericValue value) {
        return Arithmetic.ToProcessRef(value);
      }
      internal static readonly WrapperToDescriptor Instance = new WrapperToDescriptor();
    }

    /// <summary>
    /// Selects the Block member of a ProcessRef and leaves it in its Boxed holder. It is usually
    /// followed by BlockFromHolder.
    /// </summary>
    [Serializable]
    internal sealed class DescriptorBlockSelector : FSharpFunc<ProcessRef, Boxed<Block<Transact<FSharpMap<string, object>>, Unit>>> {
      [DebuggerNonUserCode()]
      internal DescriptorBlockSelector() {
      }
      public override Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> Invoke(ProcessRef reference) {
        return reference.Block;
      }
      internal static readonly DescriptorBlockSelector Instance = new DescriptorBlockSelector();
    }

    /// <summary>
    /// Unwraps a Boxed block holder through ArrayOps.GetScalar to get the plain block.
    /// </summary>
    [Serializable]
    internal sealed class BlockFromHolder : FSharpFunc<Boxed<Block<Transact<FSharpMap<string, object>>, Unit>>, Block<Transact<FSharpMap<string, object>>, Unit>> {
      [DebuggerNonUserCode()]
      internal BlockFromHolder() {
      }
      public override Block<Transact<FSharpMap<string, object>>, Unit> Invoke(Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> holder) {
        return ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, Unit>>(holder);
      }
      internal static readonly BlockFromHolder Instance = new BlockFromHolder();
    }

    /// <summary>
    /// Stateless NumericValue to ProcessRef mapping, with the same body as WrapperToDescriptor.
    /// </summary>
    [Serializable]
    internal sealed class GenericToDescriptor : FSharpFunc<NumericValue, ProcessRef> {
      [DebuggerNonUserCode()]
      internal GenericToDescriptor() {
      }
      public override ProcessRef Invoke(NumericValue value) {
        return Arithmetic.ToProcessRef(value);
      }
      internal static readonly GenericToDescriptor Instance = new GenericToDescriptor();
    }

    /// <summary>
    /// Returns the still-boxed Block of a ProcessRef, like DescriptorBlockSelector.
    /// </summary>
    [Serializable]
    internal sealed class DescriptorHolderSelector : FSharpFunc<ProcessRef, Boxed<Block<Transact<FSharpMap<string, object>>, Unit>>> {
      [DebuggerNonUserCode()]
      internal DescriptorHolderSelector() {
      }
      public override Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> Invoke(ProcessRef reference) {
        return reference.Block;
      }
      internal static readonly DescriptorHolderSelector Instance = new DescriptorHolderSelector();
    }

    /// <summary>
    /// Extracts the block from its Boxed holder with ArrayOps.GetScalar, like BlockFromHolder.
    /// </summary>
    [Serializable]
    internal sealed class HolderToBlock : FSharpFunc<Boxed<Block<Transact<FSharpMap<string, object>>, Unit>>, Block<Transact<FSharpMap<string, object>>, Unit>> {
      [DebuggerNonUserCode()]
      internal HolderToBlock() {
      }
      public override Block<Transact<FSharpMap<string, object>>, Unit> Invoke(Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> holder) {
        return ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, Unit>>(holder);
      }
      internal static readonly HolderToBlock Instance = new HolderToBlock();
    }

    /// <summary>
    /// Process body that receives the transact as the first item of its tuple instead of capturing
    /// it. After the cancellation check it asks Arithmetic.RunGuardedBlock for a process built from
    /// the condition, both branches and that transact. It then runs that process with the same id
    /// and parameters.
    /// </summary>
    [Serializable]
    internal sealed class GuardedBlockProcess : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Unit>, Point>, Unit> {
      public Block<Transact<FSharpMap<string, object>>, bool> Condition;
      public Simulation<Block<Transact<FSharpMap<string, object>>, Unit>> TrueBranch;
      public Simulation<Block<Transact<FSharpMap<string, object>>,
        Unit>> FalseBranch;
      [DebuggerNonUserCode()]
      internal GuardedBlockProcess(Block<Transact<FSharpMap<string, object>>, bool> condition,
        Simulation<Block<Transact<FSharpMap<string, object>>, Unit>> trueBranch,
        Simulation<Block<Transact<FSharpMap<string, object>>, Unit>> falseBranch) {
        this.Condition = condition;
        this.TrueBranch = trueBranch;
        this.FalseBranch = falseBranch;
      }
      public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Unit>, Point> x) {
        Transact<FSharpMap<string, object>> transact = x.Item1;
        ProcId processId = x.Item2;
        ContParams<Unit> parameters = x.Item3;
        Point point = x.Item4;
        if (parameters.Aux.Id.CancellationActivated) {
          parameters.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast(parameters.Aux.CCont, null, point);
        } else {
          // This call is not wrapped in try/catch, so an exception while building the process
          // propagates to the caller instead of going to ECont.
          Proc<Unit> proc = Arithmetic.RunGuardedBlock(this.Condition, this.TrueBranch, this.FalseBranch,
            transact);
          return proc.Invoke.Invoke(
            new Tuple<ProcId, ContParams<Unit>, Point>(processId, parameters,
              point));
        }
      }
    }

    /// <summary>
    /// Like GuardedBlockProcess, but the transact is captured at construction and the body is a
    /// plain process taking id, parameters and point.
    /// </summary>
    [Serializable]
    internal sealed class BlockRunContinuation2 : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit> {
      public Block<Transact<FSharpMap<string, object>>, bool> Condition;
      public Simulation<Block<Transact<FSharpMap<string, object>>, Unit>> TrueBranch;
      public Simulation<Block<Transact<FSharpMap<string, object>>, Unit>> FalseBranch;
      public Transact<FSharpMap<string, object>> Transact;
      [DebuggerNonUserCode()]
      internal BlockRunContinuation2(Block<Transact<FSharpMap<string, object>>, bool> condition,
        Simulation<Block<Transact<FSharpMap<string, object>>, Unit>> trueBranch,
        Simulation<Block<Transact<FSharpMap<string, object>>, Unit>> falseBranch, Transact<FSharpMap<string, object>> transact) {
        this.Condition = condition;
        this.TrueBranch = trueBranch;
        this.FalseBranch = falseBranch;
        this.Transact = transact;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> x) {
        ProcId processId = x.Item1;
        ContParams<Unit> parameters = x.Item2;
        Point point = x.Item3;
        if (parameters.Aux.Id.CancellationActivated) {
          parameters.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast(parameters.Aux.CCont, null, point);
        } else {
          Proc<Unit> proc = default;
          Exception error = default;
          Proc<bool> conditionProc;
          try {
            // BlockModule.Run applies the condition block to the captured transact and gives a
            // Proc<bool>. ConditionWaitContinuation receives that process together with both
            // branches and the transact.
            conditionProc = BlockModule.Run(this.Transact, this.Condition);
            proc = new Proc<Unit>(
              new ConditionWaitContinuation(this.TrueBranch, this.FalseBranch, this.Transact, conditionProc));
          } catch (Exception exn) {
            object wrapped = exn is RuntimeWrappedException
                  ? ((RuntimeWrappedException)exn).WrappedException
                  : exn;
            error = (Exception)wrapped;
          }
          if (error == null) {
            // The combined process runs with the caller's id and parameters, so the outcome of the
            // selected branch reaches the caller's continuations.
            return proc.Invoke.Invoke(
              new Tuple<ProcId, ContParams<Unit>, Point>(processId, parameters, point));
          } else {
            return FSharpFunc<Exception, Point>.InvokeFast(parameters.Aux.ECont,
              error, point);
          };
        }
      }
    }

    [Serializable]
    internal sealed partial class BranchProcessState : OptimizedClosures.FSharpFunc<bool, Point, Unit> {
      /// <summary>
      /// State captured for a two-argument closure that takes a bool and a point. It holds both
      /// branch simulations, the transact, and the process id and parameters of the running process
      /// so that process can be resumed.
      /// </summary>
      public Simulation<Block<Transact<FSharpMap<string, object>>,
        Unit>> TrueBranch;
      public Simulation<Block<Transact<FSharpMap<string, object>>,
        Unit>> FalseBranch;
      public Transact<FSharpMap<string, object>> Input;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ProcId ProcessId;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ContParams<Unit> Parameters;
    }
}
