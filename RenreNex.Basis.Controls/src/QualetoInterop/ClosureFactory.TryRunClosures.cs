/*
 * Adapts Qualeto simulation computations (Dynamics, Parameter, Simulation, Eventive and plain
 * values) into F# function objects that the Qualeto process machinery calls through a tuple of
 * process id, continuation parameters and a time point. Every process-step closure first checks
 * the cancellation flag on contParams.Aux.Id: if it is set, the closure clears it and resumes
 * through CCont. Otherwise it either evaluates its source itself and routes the result to Cont or
 * the exception to ECont, or it obtains a Proc from ClosureFactory.ToProc using the transact and
 * hands the remaining tuple on to it. The Eventive closures instead merge a fixed source with a
 * transact-dependent Eventive through EventiveModule.Lift2.
 */
namespace QualetoInterop;

public static partial class ClosureFactory
{
  internal sealed partial class DynamicsContStep<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    /// <summary>
    /// Item1, the process id, is not read here, so only the continuation parameters and the point
    /// decide the outcome. For example, if Computation yields 7 at point p, the result is Cont
    /// applied to 7 and p. If Computation throws, ECont receives the exception with p. If the
    /// cancellation flag was already set, neither Computation nor Cont runs.
    /// </summary>
    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item2;
      global::Simulation.Qualeto.Point point = t.Item3;
      // Cancellation is checked before any work, so a cancelled process never evaluates its
      // computation at this step.
      if (contParams.Aux.Id.CancellationActivated)
      {
        // The flag is cleared before CCont is entered, so the request is consumed at this step
        // rather than seen again by the next closure on the same id.
        contParams.Aux.Id.DeactivateCancellation();
        // null is how F# represents the unit value, so this calls the curried CCont with unit and
        // the current point.
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      else
      {
        // Placeholder only. When an exception is caught, this default value is never passed to
        // Cont, because the dispatch below picks ECont instead.
        T0 value = default (T0);
        global::System.Exception error = null;
        try
        {
          // Only this evaluation is inside the try. Its failure goes to ECont, while exceptions
          // thrown later by Cont or ECont propagate to the caller unchanged.
          value = this.Computation.Invoke.Invoke(point);
        }
        catch (global::System.Exception ex)
        {
          // A RuntimeWrappedException carries a thrown object that did not derive from Exception.
          // The wrapped object is cast and forwarded so ECont sees the original failure instead of
          // the wrapper.
          error = (global::System.Exception) (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : ex);
        }
        // error being null is the sole success test: a value of default(T0), such as null or 0,
        // still goes to Cont when nothing was thrown.
        return error == null ? global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Cont, value, point) : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.ECont, error, point);
      }
    }
  }

  /// <summary>
  /// Given a transact, builds an Eventive that pairs the fixed Dynamics source with the Eventive
  /// the producer makes for that transact, then combines the two through Combiner.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class EventiveDynamicsBindClosure<T0, T1, TResult> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<TResult>>
  {
    /// <summary>
    /// Curried combiner. The Dynamics value is its first argument and the producer's value its
    /// second.
    /// </summary>
    public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T1, TResult>> Combiner;
    /// <summary>
    /// Called anew on every Invoke, so each transact gets its own Eventive&lt;T1&gt;.
    /// </summary>
    public global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T1>> Producer;
    /// <summary>
    /// Wrapped into an Eventive&lt;T0&gt; through PointEvaluator, so it is evaluated at whatever
    /// point Lift2's result is run at.
    /// </summary>
    public global::Simulation.Qualeto.Dynamics<T0> Source;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal EventiveDynamicsBindClosure(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T1, TResult>> combiner, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T1>> producer, global::Simulation.Qualeto.Dynamics<T0> source)
    {
      this.Combiner = combiner;
      this.Producer = producer;
      this.Source = source;
    }

    public override global::Simulation.Qualeto.Eventive<TResult> Invoke(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact)
    {
      // The argument order to Lift2 fixes the order in Combiner: the Source value first and the
      // producer value second.
      return global::Simulation.Qualeto.EventiveModule.Lift2<T0, T1, TResult>(this.Combiner, new global::Simulation.Qualeto.Eventive<T0>(new ClosureFactory.PointEvaluator<T0>(this.Source)), this.Producer.Invoke(transact));
    }
  }

  /// <summary>
  /// Lifts a Dynamics into a point function so it can back an Eventive. The value is computed fresh
  /// on each call, and nothing is cached between points.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class PointEvaluator<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0>
  {
    public global::Simulation.Qualeto.Dynamics<T0> Computation;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal PointEvaluator(global::Simulation.Qualeto.Dynamics<T0> computation)
    {
      this.Computation = computation;
    }

    /// <summary>
    /// Exceptions from Computation are not caught here; they surface to whoever runs the enclosing
    /// Eventive.
    /// </summary>
    public override T0 Invoke(global::Simulation.Qualeto.Point point)
    {
      return this.Computation.Invoke.Invoke(point);
    }
  }

  /// <summary>
  /// Same shape as EventiveDynamicsBindClosure, except the argument is a pair of transacts, which
  /// is passed as a whole to the producer.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class EventivePairDynamicsClosure<T0, T1, TResult> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<TResult>>
  {
    public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T1, TResult>> Combiner;
    /// <summary>
    /// Receives the full tuple of two transacts; this closure never splits or reorders it.
    /// </summary>
    public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T1>> Producer;
    public global::Simulation.Qualeto.Dynamics<T0> Source;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal EventivePairDynamicsClosure(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T1, TResult>> combiner, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T1>> producer, global::Simulation.Qualeto.Dynamics<T0> source)
    {
      this.Combiner = combiner;
      this.Producer = producer;
      this.Source = source;
    }

    public override global::Simulation.Qualeto.Eventive<TResult> Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> transact)
    {
      // The Source is wrapped through PointSampler and becomes the first Combiner argument; the
      // producer's value becomes the second.
      return global::Simulation.Qualeto.EventiveModule.Lift2<T0, T1, TResult>(this.Combiner, new global::Simulation.Qualeto.Eventive<T0>(new ClosureFactory.PointSampler<T0>(this.Source)), this.Producer.Invoke(transact));
    }
  }

  /// <summary>
  /// Evaluates the captured Dynamics at each point it is given. Its body matches PointEvaluator and
  /// serves EventivePairDynamicsClosure.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class PointSampler<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0>
  {
    public global::Simulation.Qualeto.Dynamics<T0> Computation;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal PointSampler(global::Simulation.Qualeto.Dynamics<T0> computation)
    {
      this.Computation = computation;
    }

    public override T0 Invoke(global::Simulation.Qualeto.Point point)
    {
      return this.Computation.Invoke.Invoke(point);
    }
  }

  /// <summary>
  /// Process step over a fixed value that needs the transact: it defers to the Proc that ToProc
  /// builds from Value and the transact.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class BlockScalarClosure<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    /// <summary>
    /// Captured once at construction and handed to ToProc on every Invoke, so every run of this
    /// step starts from the same value.
    /// </summary>
    public T0 Value;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal BlockScalarClosure(T0 value)
    {
      this.Value = value;
    }

    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact = t.Item1;
      global::Simulation.Qualeto.ProcId procId = t.Item2;
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item3;
      global::Simulation.Qualeto.Point point = t.Item4;
      // Cancellation is checked before ToProc is called, so a cancelled step never builds the Proc
      // at all.
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      else
      {
        // The Proc is rebuilt on each Invoke because the transact varies per call; only Value is
        // fixed.
        global::Simulation.Qualeto.Proc<T0> proc = ClosureFactory.ToProc<T0>(this.Value, transact);
        // The transact is dropped from the tuple here; the inner Proc receives the same procId,
        // contParams and point, so its cancellation and continuations stay those of the caller.
        return proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(procId, contParams, point));
      }
    }
  }

  /// <summary>
  /// Process step that yields a fixed Value with no evaluation, so there is no try/catch and ECont
  /// is never used.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class ValueContinuation2<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    public T0 Value;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal ValueContinuation2(T0 value)
    {
      this.Value = value;
    }

    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item2;
      global::Simulation.Qualeto.Point point = t.Item3;
      // The only branch point: with cancellation set, control goes to CCont and Value is never
      // delivered.
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      // Reached only when cancellation was not set. Cont receives the captured Value and the
      // unchanged point.
      return global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Cont, this.Value, point);
    }
  }

  /// <summary>
  /// Transact-aware wrapper over a Parameter: it converts the Parameter together with the transact
  /// into a Proc through ToProc and runs that Proc.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class BlockParameterClosureB<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    public global::Simulation.Qualeto.Parameter<T0> ParameterSource;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal BlockParameterClosureB(global::Simulation.Qualeto.Parameter<T0> parameterSource)
    {
      this.ParameterSource = parameterSource;
    }

    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact = t.Item1;
      global::Simulation.Qualeto.ProcId procId = t.Item2;
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item3;
      global::Simulation.Qualeto.Point point = t.Item4;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      else
      {
        // ToProc is chosen by overload on the Parameter<T0> argument type; the transact goes along
        // so the Proc can depend on it.
        global::Simulation.Qualeto.Proc<T0> proc = ClosureFactory.ToProc<T0>(this.ParameterSource, transact);
        return proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(procId, contParams, point));
      }
    }
  }

  /// <summary>
  /// Runs a Parameter as a process step, routing its value to Cont or its exception to ECont, after
  /// the usual cancellation check.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class ParameterTryRun<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    public global::Simulation.Qualeto.Parameter<T0> ParameterSource;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal ParameterTryRun(global::Simulation.Qualeto.Parameter<T0> parameterSource)
    {
      this.ParameterSource = parameterSource;
    }

    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item2;
      global::Simulation.Qualeto.Point point = t.Item3;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      else
      {
        // A Parameter is evaluated against the Run rather than the point itself, so only point.Run
        // reaches ParameterSource, while the full point is still passed to the continuations.
        global::Simulation.Qualeto.Run run = point.Run;
        T0 value = default (T0);
        global::System.Exception error = null;
        try
        {
          // As in the other try-run closures, only the Parameter evaluation is guarded; a failure
          // here ends up in ECont with the current point.
          value = this.ParameterSource.Invoke.Invoke(run);
        }
        catch (global::System.Exception ex)
        {
          error = (global::System.Exception) (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : ex);
        }
        // Exactly one of Cont or ECont is called on this path. Their own exceptions are not caught
        // and go straight back to the caller.
        return error == null ? global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Cont, value, point) : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.ECont, error, point);
      }
    }
  }

  /// <summary>
  /// Transact-aware wrapper over a Simulation: it obtains a Proc from ToProc with the transact and
  /// passes the untouched procId, contParams and point to it.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class BlockSimulationClosureB<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    public global::Simulation.Qualeto.Simulation<T0> SimulationSource;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal BlockSimulationClosureB(global::Simulation.Qualeto.Simulation<T0> simulationSource)
    {
      this.SimulationSource = simulationSource;
    }

    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact = t.Item1;
      global::Simulation.Qualeto.ProcId procId = t.Item2;
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item3;
      global::Simulation.Qualeto.Point point = t.Item4;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      else
      {
        // The Simulation<T0> overload of ToProc is selected here; the inner Proc is responsible
        // for its own error routing.
        global::Simulation.Qualeto.Proc<T0> proc = ClosureFactory.ToProc<T0>(this.SimulationSource, transact);
        return proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(procId, contParams, point));
      }
    }
  }

  /// <summary>
  /// Runs a Simulation as a process step with the same cancellation, guard and dispatch sequence as
  /// ParameterTryRun.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class SimulationTryRun<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    public global::Simulation.Qualeto.Simulation<T0> SimulationSource;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal SimulationTryRun(global::Simulation.Qualeto.Simulation<T0> simulationSource)
    {
      this.SimulationSource = simulationSource;
    }

    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item2;
      global::Simulation.Qualeto.Point point = t.Item3;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      else
      {
        global::Simulation.Qualeto.Run run = point.Run;
        T0 value = default (T0);
        global::System.Exception error = null;
        try
        {
          // The Simulation is fed point.Run. For example, a Simulation returning 3.5 for that run
          // makes Cont receive 3.5 with the original point.
          value = this.SimulationSource.Invoke.Invoke(run);
        }
        catch (global::System.Exception ex)
        {
          error = (global::System.Exception) (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : ex);
        }
        return error == null ? global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Cont, value, point) : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.ECont, error, point);
      }
    }
  }

  /// <summary>
  /// Transact-aware wrapper over a Dynamics. Unlike DynamicsTryContinuation, it does not evaluate
  /// the Dynamics itself but delegates to the Proc that ToProc returns.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class BlockDynamicsClosureB<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    public global::Simulation.Qualeto.Dynamics<T0> Computation;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal BlockDynamicsClosureB(global::Simulation.Qualeto.Dynamics<T0> computation)
    {
      this.Computation = computation;
    }

    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact = t.Item1;
      global::Simulation.Qualeto.ProcId procId = t.Item2;
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item3;
      global::Simulation.Qualeto.Point point = t.Item4;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      else
      {
        // The Dynamics<T0> overload of ToProc is used. Cancellation has already been checked
        // above, and the inner Proc receives the same contParams, so the inner Proc checks that
        // same flag again.
        global::Simulation.Qualeto.Proc<T0> proc = ClosureFactory.ToProc<T0>(this.Computation, transact);
        return proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(procId, contParams, point));
      }
    }
  }

  /// <summary>
  /// Runs a Dynamics at the current point as one process step, routing a value to Cont and a thrown
  /// exception to ECont.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class DynamicsTryContinuation<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    public global::Simulation.Qualeto.Dynamics<T0> Computation;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal DynamicsTryContinuation(global::Simulation.Qualeto.Dynamics<T0> computation)
    {
      this.Computation = computation;
    }

    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item2;
      global::Simulation.Qualeto.Point point = t.Item3;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      else
      {
        T0 value = default (T0);
        global::System.Exception error = null;
        try
        {
          // A Dynamics takes the whole point, not only its Run as Parameter and Simulation do, so
          // it can depend on the exact time point.
          value = this.Computation.Invoke.Invoke(point);
        }
        catch (global::System.Exception ex)
        {
          error = (global::System.Exception) (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : ex);
        }
        // Exceptions from Cont itself are outside the try, so they are never misreported to ECont
        // as failures of Computation.
        return error == null ? global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Cont, value, point) : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.ECont, error, point);
      }
    }
  }

  /// <summary>
  /// Transact-aware wrapper over an Eventive producer: the producer function and the transact are
  /// passed to ToProc, and the resulting Proc is run.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class BlockEventiveClosure<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    public global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T0>> Producer;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal BlockEventiveClosure(global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T0>> producer)
    {
      this.Producer = producer;
    }

    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact = t.Item1;
      global::Simulation.Qualeto.ProcId procId = t.Item2;
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item3;
      global::Simulation.Qualeto.Point point = t.Item4;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      else
      {
        // ToProc receives the producer function itself, not an Eventive produced from it, together
        // with the transact.
        global::Simulation.Qualeto.Proc<T0> proc = ClosureFactory.ToProc<T0>(this.Producer, transact);
        return proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(procId, contParams, point));
      }
    }
  }

  /// <summary>
  /// Runs an Eventive at the current point as one process step, with the same cancellation, guard
  /// and Cont or ECont dispatch as the Dynamics version.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class EventiveTryContinuation<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
  {
    /// <summary>
    /// Hidden from debugger variable windows; it has no effect on behaviour.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Simulation.Qualeto.Eventive<T0> EventiveSource;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal EventiveTryContinuation(global::Simulation.Qualeto.Eventive<T0> eventiveSource)
    {
      this.EventiveSource = eventiveSource;
    }

    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> t)
    {
      global::Simulation.Qualeto.ContParams<T0> contParams = t.Item2;
      global::Simulation.Qualeto.Point point = t.Item3;
      if (contParams.Aux.Id.CancellationActivated)
      {
        contParams.Aux.Id.DeactivateCancellation();
        return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
      }
      else
      {
        T0 value = default (T0);
        global::System.Exception error = null;
        try
        {
          // The Eventive is evaluated at the full point. Exceptions are unwrapped as elsewhere and
          // go to ECont instead of escaping.
          value = this.EventiveSource.Invoke.Invoke(point);
        }
        catch (global::System.Exception ex)
        {
          error = (global::System.Exception) (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : ex);
        }
        return error == null ? global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Cont, value, point) : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.ECont, error, point);
      }
    }
  }

  /// <summary>
  /// Combines the producer's Eventive for a transact with a fixed Value, where the producer's value
  /// is the first Combiner argument and Value the second.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class EventiveLeftBindClosure<T0, T1, TResult> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<TResult>>
  {
    public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T1, TResult>> Combiner;
    public T1 Value;
    public global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T0>> Producer;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal EventiveLeftBindClosure(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T1, TResult>> combiner, T1 value, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T0>> producer)
    {
      this.Combiner = combiner;
      this.Value = value;
      this.Producer = producer;
    }

    public override global::Simulation.Qualeto.Eventive<TResult> Invoke(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact)
    {
      // For example, with a Combiner that adds its two arguments, Value 2 and a producer Eventive
      // yielding 5 at some point, the result there is 5 + 2 = 7.
      return global::Simulation.Qualeto.EventiveModule.Lift2<T0, T1, TResult>(this.Combiner, this.Producer.Invoke(transact), new global::Simulation.Qualeto.Eventive<T1>(new ClosureFactory.ConstantPointFunction2<T1>(this.Value)));
    }
  }

  /// <summary>
  /// Point function that ignores its point and returns the captured Value, letting a constant act
  /// as an Eventive.
  /// </summary>
  [global::System.Serializable()]
  internal sealed class ConstantPointFunction2<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0>
  {
    public T0 Value;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal ConstantPointFunction2(T0 value)
    {
      this.Value = value;
    }

    /// <summary>
    /// The point argument is never read, so the result is the same at every time point.
    /// </summary>
    public override T0 Invoke(global::Simulation.Qualeto.Point point)
    {
      return this.Value;
    }
  }

  [global::System.Serializable()]
  internal sealed partial class EventiveParameterLeftClosure<T0, T1, TResult> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<TResult>>
  {
    /// <summary>
    /// Combiner, a Parameter&lt;T1&gt; and a producer of Eventive&lt;T0&gt; per transact. The types
    /// mirror EventiveLeftBindClosure, with a Parameter in place of the fixed Value.
    /// </summary>
    public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T1, TResult>> Combiner;
    public global::Simulation.Qualeto.Parameter<T1> Parameter;
    public global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T0>> Producer;
  }
}
