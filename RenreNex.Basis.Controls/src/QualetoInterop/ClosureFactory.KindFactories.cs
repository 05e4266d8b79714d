/*
 * Builds small F# function objects that lift plain values, Parameters and Simulations into the
 * Qualeto kinds (Parameter, Simulation, Dynamics, Block), and picks between a given Cell<bool>
 * computation and a fixed true or false one based on a flag. ReduceChoiceArray folds an array of
 * cells with a combiner only to learn a common tag. It then converts every original cell to that
 * kind and passes the array and n to ArrayOps.CombineAll. The nested closures each capture one
 * value or wrapped computation, and the stateless factories share one static Instance. The block
 * and continuation closures check the process's cancellation flag first, clear it, and resume
 * through the cancellation continuation instead of yielding a value.
 */
using System;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop {
  public static partial class ClosureFactory {
    /// <summary>
    /// When u is true, x is returned unchanged. Otherwise x is ignored and a new simulation is
    /// built from FalseRunClosure over a cell holding a boxed false.
    /// </summary>
    internal static Simulation<Cell<bool>> GuardWithFallback(Simulation<Cell<bool>> x, bool u) {
      if (u) return x;
      var p = Cell<bool>.Create(Boxed<bool>.Create(false));
      return new Simulation<Cell<bool>>(new FalseRunClosure(p));
    }

    /// <summary>
    /// When u is true, x is mapped through MapRunOutcome into a Dynamics of cells, then through
    /// PointToBoolFunc down to a Dynamics&lt;bool&gt;. When u is false, the shared
    /// ConstantFalseDynamics.Instance is wrapped and x is never consulted.
    /// </summary>
    internal static Dynamics<bool> LiftDynamicsBool(Simulation<Cell<bool>> x, bool u) {
      if (u) {
        var w = new Dynamics<Cell<bool>>(new MapRunOutcome(x));
        return new Dynamics<bool>(new PointToBoolFunc(w));
      };
      return new Dynamics<bool>(ConstantFalseDynamics.Instance);
    }

    /// <summary>
    /// The polarity is the reverse of GuardWithFallback: a true u discards x in favour of a cell
    /// holding boxed true, and a false u keeps x.
    /// </summary>
    internal static Simulation<Cell<bool>> SimulationOrTrue(Simulation<Cell<bool>> x, bool u) {
      if (u) {
        var w = Cell<bool>.Create(Boxed<bool>.Create(true));
        return new Simulation<Cell<bool>>(new RunValueWrapper(w));
      };
      return x;
    }

    /// <summary>
    /// Same branching as SimulationOrTrue. The only difference is that the true cell is wrapped by
    /// RunValueBox rather than RunValueWrapper.
    /// </summary>
    internal static Simulation<Cell<bool>> SimulationOrTrueRun(Simulation<Cell<bool>> x, bool u) {
      if (u) {
        var w = Cell<bool>.Create(Boxed<bool>.Create(true));
        return new Simulation<Cell<bool>>(new RunValueBox(w));
      };
      return x;
    }

    /// <summary>
    /// The polarity is the reverse of LiftDynamicsBool: a true u yields the shared AlwaysTrue2
    /// constant. A false u lifts x through RunSimulationOfPoint and DynamicsBindPoint.
    /// </summary>
    internal static Dynamics<bool> DynamicsOrFalseConstant(Simulation<Cell<bool>> x, bool u) {
      if (u) return new Dynamics<bool>(AlwaysTrue2.Instance);
      var w = new Dynamics<Cell<bool>>(new RunSimulationOfPoint(x));
      return new Dynamics<bool>(new DynamicsBindPoint(w));
    }

    /// <summary>
    /// n is never inspected here; it is passed unchanged to whichever ArrayOps.CombineAll overload
    /// the folded tag selects.
    /// </summary>
    internal static Cell<T> ReduceChoiceArray<T>(int n, Cell<T>[] x, Unit u = null)
    {
      // Adapt gives a two-argument Invoke, so each fold step is one call rather than a curried
      // pair of calls.
      var combine = Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Cell<T>, Cell<T>, Cell<T>>.Adapt(ChoiceCombiner<T>.Instance);
      // The exception names the parameter "array", not x, so messages match the F# array
      // functions.
      if (x == null) throw new ArgumentNullException("array");
      int p = x.Length;
      // An empty array has no seed for the fold, so it is rejected with the F# core "input array
      // empty" message.
      if (p == 0) throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
      // The fold is left to right. For three cells a, b, c, acc becomes combine(combine(a, b), c).
      // For a single cell the combiner is never called, so that cell's own tag decides the branch.
      Cell<T> acc = x[0];
      var j = 1;
      while (j < x.Length)
      {
        acc = combine.Invoke(acc, x[j]);
        j = j + 1;
      };
      // Only the tag of the folded cell is read, and the folded value is then dropped. Each branch
      // rebuilds from the original elements of x, converting every one to the kind the tag names.
      switch (acc.Tag) {
        case 1: {
          // Tag 1 selects Parameter. The result array has the same length p as x, so index j in r
          // corresponds to x[j].
          var r = new Boxed<Parameter<T>>[p];
          j = 0;
          while (j < r.Length)
          {
            r[j] = ToParameter<T>(x[j]);
            j = j + 1;
          };
          return Cell<T>.Create(ArrayOps.CombineAll<Parameter<T>>(n, r));
        }
        // Tag 2 selects Simulation, using the same one-to-one conversion as the other branches.
        case 2: {
          var s = new Boxed<Simulation<T>>[p];
          j = 0;
          while (j < s.Length)
          {
            s[j] = ToSimulation<T>(x[j]);
            j = j + 1;
          };
          return Cell<T>.Create(ArrayOps.CombineAll<Simulation<T>>(n, s));
        }
        // Tag 3 selects Dynamics.
        case 3: {
          var t = new Boxed<Dynamics<T>>[p];
          j = 0;
          while (j < t.Length)
          {
            t[j] = ToDynamics<T>(x[j]);
            j = j + 1;
          };
          return Cell<T>.Create(ArrayOps.CombineAll<Dynamics<T>>(n, t));
        }
        // Tag 4 selects Block over transacts that carry a string-keyed map of objects.
        case 4: {
          var b = new Boxed<Block<Transact<FSharpMap<string, object>>, T>>[p];
          j = 0;
          while (j < b.Length)
          {
            b[j] = ToBlock<T>(x[j]);
            j = j + 1;
          };
          return Cell<T>.Create(ArrayOps.CombineAll<Block<Transact<FSharpMap<string, object>>, T>>(n, b));
        }
        // Tag 5 selects a function from one transact to an Eventive.
        case 5: {
          var v = new Boxed<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>>[p];
          j = 0;
          while (j < v.Length)
          {
            v[j] = ToExpression<T>(x[j]);
            j = j + 1;
          };
          return Cell<T>.Create(ArrayOps.CombineAll<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>>(n, v));
        }
        // Tag 6 selects a function from a pair of transacts to an Eventive.
        case 6: {
          var w = new Boxed<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>>[p];
          j = 0;
          while (j < w.Length)
          {
            w[j] = ToExpressionPair<T>(x[j]);
            j = j + 1;
          };
          return Cell<T>.Create(ArrayOps.CombineAll<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>>(n, w));
        }
        // Every other tag, including 0, falls through to plain constants extracted with
        // ToConstant.
        default: {
          var qm = new Boxed<T>[p];
          j = 0;
          while (j < qm.Length)
          {
            qm[j] = ToConstant<T>(x[j]);
            j = j + 1;
          };
          return Cell<T>.Create(ArrayOps.CombineAll<T>(n, qm));
        }
      };
    }

    [System.Serializable]
    internal sealed class RunConstant3<T0> : FSharpFunc<Run, T0> {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public T0 Value;
      [System.Diagnostics.DebuggerNonUserCode]
      internal RunConstant3(T0 value) {
        this.Value = value;
      }
      public override T0 Invoke(Run run) {
        return Value;
      }
    }

    /// <summary>
    /// Lifts a plain value into a Parameter through RunConstant3. It holds no state, so one
    /// Instance per T0 is shared.
    /// </summary>
    [System.Serializable]
    internal sealed class ParameterFactory<T0> : FSharpFunc<T0, Parameter<T0>> {
      [System.Diagnostics.DebuggerNonUserCode]
      internal ParameterFactory() { }
      public override Parameter<T0> Invoke(T0 value) {
        return new Parameter<T0>(new RunConstant3<T0>(value));
      }
      internal static readonly ParameterFactory<T0> Instance = new ParameterFactory<T0>();
    }

    /// <summary>
    /// Has the same behaviour as RunConstant3, but is the body SimulationFactory uses for
    /// Simulation values.
    /// </summary>
    [System.Serializable]
    internal sealed class RunValue<T0> : FSharpFunc<Run, T0> {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public T0 Value;
      [System.Diagnostics.DebuggerNonUserCode]
      internal RunValue(T0 value) {
        this.Value = value;
      }
      public override T0 Invoke(Run run) {
        return Value;
      }
    }

    /// <summary>
    /// Lifts a plain value into a Simulation that returns it for any run. The single shared
    /// Instance is stateless.
    /// </summary>
    [System.Serializable]
    internal sealed class SimulationFactory<T0> : FSharpFunc<T0, Simulation<T0>> {
      [System.Diagnostics.DebuggerNonUserCode]
      internal SimulationFactory() { }
      public override Simulation<T0> Invoke(T0 value) {
        return new Simulation<T0>(new RunValue<T0>(value));
      }
      internal static readonly SimulationFactory<T0> Instance = new SimulationFactory<T0>();
    }

    /// <summary>
    /// Reuses a Parameter as a Simulation by evaluating it against the same Run the simulation is
    /// given.
    /// </summary>
    [System.Serializable]
    internal sealed class ParameterToSimulation<T0> : FSharpFunc<Parameter<T0>, Simulation<T0>> {
      [System.Diagnostics.DebuggerNonUserCode]
      internal ParameterToSimulation() { }
      public override Simulation<T0> Invoke(Parameter<T0> value) {
        return new Simulation<T0>(new ParameterRunInvoker2<T0>(value));
      }
      internal static readonly ParameterToSimulation<T0> Instance = new ParameterToSimulation<T0>();
    }

    [System.Serializable]
    internal sealed class ParameterRunInvoker2<T0> : FSharpFunc<Run, T0> {
      public Parameter<T0> Parameter;
      [System.Diagnostics.DebuggerNonUserCode]
      internal ParameterRunInvoker2(Parameter<T0> parameter) {
        this.Parameter = parameter;
      }
      public override T0 Invoke(Run run) {
        // Parameter.Invoke is the wrapped Run-to-T0 function; calling it with run produces the
        // value.
        return Parameter.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Ignores the Point, so the Dynamics it backs has the same value at every time and run.
    /// </summary>
    [System.Serializable]
    internal sealed class PointConstant<T0> : FSharpFunc<Point, T0> {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public T0 Value;
      [System.Diagnostics.DebuggerNonUserCode]
      internal PointConstant(T0 value) {
        this.Value = value;
      }
      public override T0 Invoke(Point point) {
        return Value;
      }
    }

    [System.Serializable]
    internal sealed class DynamicsFactory<T0> : FSharpFunc<T0, Dynamics<T0>> {
      [System.Diagnostics.DebuggerNonUserCode]
      internal DynamicsFactory() { }
      public override Dynamics<T0> Invoke(T0 value) {
        return new Dynamics<T0>(new PointConstant<T0>(value));
      }
      internal static readonly DynamicsFactory<T0> Instance = new DynamicsFactory<T0>();
    }

    /// <summary>
    /// Lifts a Parameter into Dynamics; the parameter is evaluated per point through
    /// ParameterPointInvoker.
    /// </summary>
    [System.Serializable]
    internal sealed class DynamicsFromParameterFunc<T0> : FSharpFunc<Parameter<T0>, Dynamics<T0>> {
      [System.Diagnostics.DebuggerNonUserCode]
      internal DynamicsFromParameterFunc() { }
      public override Dynamics<T0> Invoke(Parameter<T0> value) {
        return new Dynamics<T0>(new ParameterPointInvoker<T0>(value));
      }
      internal static readonly DynamicsFromParameterFunc<T0> Instance = new DynamicsFromParameterFunc<T0>();
    }

    [System.Serializable]
    internal sealed class ParameterPointInvoker<T0> : FSharpFunc<Point, T0> {
      public Parameter<T0> Parameter;
      [System.Diagnostics.DebuggerNonUserCode]
      internal ParameterPointInvoker(Parameter<T0> parameter) {
        this.Parameter = parameter;
      }
      /// <summary>
      /// Only point.Run reaches the parameter, so anything else in the point has no effect on the
      /// result.
      /// </summary>
      public override T0 Invoke(Point point) {
        return Parameter.Invoke.Invoke(point.Run);
      }
    }

    /// <summary>
    /// Lifts a Simulation into Dynamics by running it against the Run of each point.
    /// </summary>
    [System.Serializable]
    internal sealed class DynamicsFromSimulationFunc<T0> : FSharpFunc<Simulation<T0>, Dynamics<T0>> {
      [System.Diagnostics.DebuggerNonUserCode]
      internal DynamicsFromSimulationFunc() { }
      public override Dynamics<T0> Invoke(Simulation<T0> value) {
        return new Dynamics<T0>(new SimulationPointInvoker<T0>(value));
      }
      internal static readonly DynamicsFromSimulationFunc<T0> Instance = new DynamicsFromSimulationFunc<T0>();
    }

    [System.Serializable]
    internal sealed class SimulationPointInvoker<T0> : FSharpFunc<Point, T0> {
      public Simulation<T0> Simulation;
      [System.Diagnostics.DebuggerNonUserCode]
      internal SimulationPointInvoker(Simulation<T0> simulation) {
        this.Simulation = simulation;
      }
      public override T0 Invoke(Point point) {
        // As with ParameterPointInvoker, only the run of the point is passed on.
        return Simulation.Invoke.Invoke(point.Run);
      }
    }

    /// <summary>
    /// Lifts a plain value into a Block whose process body is BlockProcessInvoker over that value.
    /// </summary>
    [System.Serializable]
    internal sealed class BlockFactory<T0> : FSharpFunc<T0, Block<Transact<FSharpMap<string, object>>, T0>> {
      [System.Diagnostics.DebuggerNonUserCode]
      internal BlockFactory() { }
      public override Block<Transact<FSharpMap<string, object>>, T0> Invoke(T0 value) {
        return new Block<Transact<FSharpMap<string, object>>, T0>(new BlockProcessInvoker<T0>(value));
      }
      internal static readonly BlockFactory<T0> Instance = new BlockFactory<T0>();
    }

    [System.Serializable]
    internal sealed class BlockProcessInvoker<T0> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<T0>, Point>, Unit> {
      public T0 Value;
      [System.Diagnostics.DebuggerNonUserCode]
      internal BlockProcessInvoker(T0 value) {
        this.Value = value;
      }
      public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<T0>, Point> tuple) {
        var transact = tuple.Item1;
        var pid = tuple.Item2;
        var cont = tuple.Item3;
        var point = tuple.Item4;
        // Cancellation is checked before any work. The flag is cleared before CCont is called, so
        // one request is consumed only once and the value is never delivered.
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        else {
          // Otherwise the value is turned into a process for this transact via ToProc. The
          // remaining three tuple items are passed on unchanged, so the transact does not reach
          // the process body.
          var w = ClosureFactory.ToProc<T0>(Value, transact);
          return w.Invoke.Invoke(new Tuple<ProcId, ContParams<T0>, Point>(pid, cont, point));
        }
      }
    }

    [System.Serializable]
    internal sealed class ContinuationInvoker<T0> : FSharpFunc<Tuple<ProcId, ContParams<T0>, Point>, Unit> {
      public T0 Value;
      [System.Diagnostics.DebuggerNonUserCode]
      internal ContinuationInvoker(T0 value) {
        this.Value = value;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<T0>, Point> tuple) {
        var cont = tuple.Item2;
        var point = tuple.Item3;
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        else {
          // No evaluation can throw here, so unlike ContinuationWithParameter there is no route to
          // ECont.
          return FSharpFunc<T0, Point>.InvokeFast<Unit>(cont.Cont, Value, point);
        }
      }
    }

    /// <summary>
    /// Lifts a Parameter into a Block whose body is ParameterBlockProcess.
    /// </summary>
    [System.Serializable]
    internal sealed class BlockFromParameterFunc<T0> : FSharpFunc<Parameter<T0>, Block<Transact<FSharpMap<string, object>>, T0>> {
      [System.Diagnostics.DebuggerNonUserCode]
      internal BlockFromParameterFunc() { }
      public override Block<Transact<FSharpMap<string, object>>, T0> Invoke(Parameter<T0> value) {
        return new Block<Transact<FSharpMap<string, object>>, T0>(new ParameterBlockProcess<T0>(value));
      }
      internal static readonly BlockFromParameterFunc<T0> Instance = new BlockFromParameterFunc<T0>();
    }

    [System.Serializable]
    internal sealed class ParameterBlockProcess<T0> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<T0>, Point>, Unit> {
      public Parameter<T0> Parameter;
      [System.Diagnostics.DebuggerNonUserCode]
      internal ParameterBlockProcess(Parameter<T0> parameter) {
        this.Parameter = parameter;
      }
      public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<T0>, Point> tuple) {
        var transact = tuple.Item1;
        var pid = tuple.Item2;
        var cont = tuple.Item3;
        var point = tuple.Item4;
        // This is the same cancellation check as in BlockProcessInvoker, and it must stay ahead of
        // ToProc so a cancelled process never evaluates the parameter.
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        else {
          // The Parameter overload of ToProc is used here, rather than the value overload used by
          // BlockProcessInvoker.
          var w = ClosureFactory.ToProc<T0>(Parameter, transact);
          return w.Invoke.Invoke(new Tuple<ProcId, ContParams<T0>, Point>(pid, cont, point));
        }
      }
    }

    [System.Serializable]
    internal sealed class ContinuationWithParameter<T0> : FSharpFunc<Tuple<ProcId, ContParams<T0>, Point>, Unit> {
      public Parameter<T0> Parameter;
      [System.Diagnostics.DebuggerNonUserCode]
      internal ContinuationWithParameter(Parameter<T0> parameter) {
        this.Parameter = parameter;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<T0>, Point> tuple) {
        var cont = tuple.Item2;
        var point = tuple.Item3;
        if (cont.Aux.Id.CancellationActivated) {
          cont.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
        }
        else {
          var run = point.Run;
          T0 w;
          // Only the parameter evaluation is inside the try. A failure there is routed to ECont at
          // the same point instead of propagating.
          try {
            w = Parameter.Invoke.Invoke(run);
          }
          catch (Exception exn) {
            return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, exn, point);
          }
          // The success continuation runs outside the try, so an exception thrown by Cont itself
          // propagates to the caller rather than reaching ECont.
          return FSharpFunc<T0, Point>.InvokeFast<Unit>(cont.Cont, w, point);
        }
      }
    }

    [System.Serializable]
    internal sealed partial class BlockFromSimulation<T0> : FSharpFunc<Simulation<T0>, Block<Transact<FSharpMap<string, object>>, T0>> {
      /// <summary>
      /// Parameterless and stateless, like the other factory closures in this class.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode]
      internal BlockFromSimulation() { }
    }
  }
}
