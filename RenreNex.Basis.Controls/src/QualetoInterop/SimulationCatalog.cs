/*
 * Provides the interop values and F# closures that the simulation helpers build on. The static
 * fields expose the library's time and run parameters in two forms: as NumericValue cells and as
 * known-value Expressions. LazyStateThunk and MapThunk work as a pair: they build a new Signal2
 * whose entry map is the source's map plus one key, and that map is computed lazily. The
 * Run-taking classes each build a Simulation<Expression> when a run invokes them, and most do so
 * by calling back into SimulationHelpers. For example, FoldSimulation, IndexedSimulation and
 * ArrayStepSimulation together produce one array level for one index key.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Simulation.Qualeto;

namespace QualetoInterop
{
  internal static class SimulationCatalog
  {
    /// <summary>
    /// Each NumericValue field wraps a library dynamics or parameter value in a Cell of the
    /// matching element type: double for the time values and int for the run index and run count.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompiledName("Time")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly NumericValue TimeDynamics = NumericValue.Wrap(Cell<double>.Create(Boxed<Dynamics<double>>.Scalar(DynamicsModule.Time)));
    [global::Microsoft.FSharp.Core.CompiledName("StartTime")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly NumericValue StartTimeParameter = NumericValue.Wrap(Cell<double>.Create(Boxed<Parameter<double>>.Scalar(ParameterModule.StartTime)));
    [global::Microsoft.FSharp.Core.CompiledName("StopTime")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly NumericValue StopTimeParameter = NumericValue.Wrap(Cell<double>.Create(Boxed<Parameter<double>>.Scalar(ParameterModule.StopTime)));
    [global::Microsoft.FSharp.Core.CompiledName("DT")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly NumericValue DeltaTimeParameter = NumericValue.Wrap(Cell<double>.Create(Boxed<Parameter<double>>.Scalar(ParameterModule.DT)));
    [global::Microsoft.FSharp.Core.CompiledName("RunIndex")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly NumericValue RunIndexParameter = NumericValue.Wrap(Cell<int>.Create(Boxed<Parameter<int>>.Scalar(ParameterModule.RunIndex)));
    [global::Microsoft.FSharp.Core.CompiledName("RunCount")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly NumericValue RunCountParameter = NumericValue.Wrap(Cell<int>.Create(Boxed<Parameter<int>>.Scalar(ParameterModule.RunCount)));
    /// <summary>
    /// Each Expression field wraps the matching Arithmetic value as a KnownValue expression once,
    /// when the type is initialised; DeltaTimeResult reads Arithmetic.DT2.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompiledName("Time")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Expression TimeResult = Expression.NewKnownValue(Arithmetic.Time);
    [global::Microsoft.FSharp.Core.CompiledName("StartTime")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Expression StartTimeResult = Expression.NewKnownValue(Arithmetic.StartTime);
    [global::Microsoft.FSharp.Core.CompiledName("StopTime")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Expression StopTimeResult = Expression.NewKnownValue(Arithmetic.StopTime);
    [global::Microsoft.FSharp.Core.CompiledName("DT")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Expression DeltaTimeResult = Expression.NewKnownValue(Arithmetic.DT2);
    [global::Microsoft.FSharp.Core.CompiledName("RunIndex")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Expression RunIndexResult = Expression.NewKnownValue(Arithmetic.RunIndex);
    [global::Microsoft.FSharp.Core.CompiledName("RunCount")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Expression RunCountResult = Expression.NewKnownValue(Arithmetic.RunCount);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int LastRunIndex;

    /// <summary>
    /// When invoked, builds a new Signal2 whose entry map is deferred behind a Lazy of MapThunk;
    /// the other four constructor arguments are read from Source, so only the map differs from the
    /// source signal.
    /// </summary>
    [Serializable]
    internal sealed class LazyStateThunk<T> : FSharpFunc<Unit, Signal2<T>>
    {
      public Signal2<T> Source;
      public T Value;
      public Simulation<Expression> Simulation;
      public FSharpSet<T> Keys;
      /// <summary>
      /// Read only when Invoke runs, not at construction, so a value assigned later through cos is
      /// the one that MapThunk receives.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Lazy<Signal2<T>> LazyState;

      /// <summary>
      /// The name under which Signal2.Add2 sets the thunk's own Lazy once it exists.
      /// </summary>
      internal Lazy<Signal2<T>> cos
      {
        get => this.LazyState;
        set => this.LazyState = value;
      }

      [DebuggerNonUserCode]
      internal LazyStateThunk(Signal2<T> source, T value, Simulation<Expression> simulation, FSharpSet<T> keys, Lazy<Signal2<T>> lazyState)
      {
        this.Source = source;
        this.Value = value;
        this.Simulation = simulation;
        this.Keys = keys;
        this.LazyState = lazyState;
      }

      public override Signal2<T> Invoke(Unit unit)
      {
        // No map is built here: LazyExtensions.Create defers MapThunk until the new signal's
        // entries are first forced, and by then LazyState can refer to this new signal.
        return new Signal2<T>(LazyExtensions.Create<FSharpMap<T, Simulation<Expression>>>(new SimulationCatalog.MapThunk<T>(this.Source, this.Value, this.Simulation, this.Keys, this.LazyState)), this.Source.abq, this.Source.abt, this.Source.a, this.Source.abr);
      }
    }

    [Serializable]
    internal sealed class MapThunk<T> : FSharpFunc<Unit, FSharpMap<T, Simulation<Expression>>>
    {
      public Signal2<T> Source;
      public T Value;
      public Simulation<Expression> Simulation;
      public FSharpSet<T> Keys;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Lazy<Signal2<T>> LazyMap;

      [DebuggerNonUserCode]
      internal MapThunk(Signal2<T> source, T value, Simulation<Expression> simulation, FSharpSet<T> keys, Lazy<Signal2<T>> lazyMap)
      {
        this.Source = source;
        this.Value = value;
        this.Simulation = simulation;
        this.Keys = keys;
        this.LazyMap = lazyMap;
      }
      /// <summary>
      /// The map of the source with the key bound to the new simulation. Every other key that
      /// depends on it is registered again, so that it reads the new registry.
      /// </summary>
      public override FSharpMap<T, Simulation<Expression>> Invoke(Unit unit)
      {
        // The source's current entries are the starting point; the same ref cell goes to every
        // Register call, and whatever it holds afterwards is the base for the new entry.
        FSharpRef<FSharpMap<T, Simulation<Expression>>> map = new FSharpRef<FSharpMap<T, Simulation<Expression>>>(this.Source.Entries().Value);
        foreach (T key in this.Keys)
        {
          // The key being replaced is skipped in the loop, because it receives its entry below.
          if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(key, this.Value))
          {
            Signal2<T>.Register(key, this.LazyMap, this.Source.abq, this.Source.a, this.Source.abr, map);
          }
        }
        // Added after the loop, so FSharpMap.Add makes this entry replace any entry for Value that
        // the map already held.
        map.contents = map.contents.Add(this.Value, SimulationModule.Memo(this.Simulation));
        return map.contents;
      }
    }

    /// <summary>
    /// Stateless, so the single Instance can be shared; each call passes the expression through
    /// ExpressionFactory.Init.
    /// </summary>
    [Serializable]
    internal sealed class ResultConverter : FSharpFunc<Expression, Expression>
    {
      [DebuggerNonUserCode]
      internal ResultConverter()
      {
      }

      public override Expression Invoke(Expression expression)
      {
        return ExpressionFactory.Init(expression);
      }

      internal static readonly SimulationCatalog.ResultConverter Instance = new SimulationCatalog.ResultConverter();
    }

    /// <summary>
    /// Forces LazyValue on each call; Lazy computes the signal once, and every later call returns
    /// that same instance.
    /// </summary>
    [Serializable]
    internal sealed class LazyValueWrapper<T> : FSharpFunc<Unit, Signal2<T>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Lazy<Signal2<T>> LazyValue;

      [DebuggerNonUserCode]
      internal LazyValueWrapper(Lazy<Signal2<T>> lazyValue)
      {
        this.LazyValue = lazyValue;
      }

      public override Signal2<T> Invoke(Unit unit)
      {
        return this.LazyValue.Value;
      }
    }

    /// <summary>
    /// On each run, turns Values into an F# list and simulates Value over those keys through
    /// CreateSimulationFromArray, which leads to the same path as ListSimulation.
    /// </summary>
    [Serializable]
    internal sealed class ArraySimulation<T> : FSharpFunc<Run, Expression>
    {
      public Signal2<T> Source;
      public T Value;
      public T[] Values;

      [DebuggerNonUserCode]
      internal ArraySimulation(Signal2<T> source, T value, T[] values)
      {
        this.Source = source;
        this.Value = value;
        this.Values = values;
      }

      public override Expression Invoke(Run run)
      {
        Simulation<Expression> simulation = SimulationHelpers.CreateSimulationFromArray<T>(this.Source, this.Values, this.Value, null);
        return simulation.Invoke.Invoke(run);
      }
    }

    [Serializable]
    internal sealed class ListSimulation<T> : FSharpFunc<Run, Expression>
    {
      public T Value;
      public FSharpList<T> Values;
      public Signal2<T> Source;

      [DebuggerNonUserCode]
      internal ListSimulation(T value, FSharpList<T> values, Signal2<T> source)
      {
        this.Value = value;
        this.Values = values;
        this.Source = source;
      }

      public override Expression Invoke(Run run)
      {
        // With an empty Values list this is the source's own simulation of Value; otherwise each
        // key in Values adds one array level, with the first key outermost.
        Simulation<Expression> simulation = SimulationHelpers.A<T>(this.Value, this.Values, this.Source, null);
        return simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// One array level for the index key Initial; Values holds the index keys still to be expanded
    /// for each element.
    /// </summary>
    [Serializable]
    internal sealed class FoldSimulation<T> : FSharpFunc<Run, Expression>
    {
      public T Value;
      public Signal2<T> Source;
      public FSharpList<T> Values;
      public T Initial;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Simulation<Expression> Prior;

      [DebuggerNonUserCode]
      internal FoldSimulation(T value, Signal2<T> source, FSharpList<T> values, T initial, Simulation<Expression> prior)
      {
        this.Value = value;
        this.Source = source;
        this.Values = values;
        this.Initial = initial;
        this.Prior = prior;
      }

      public override Expression Invoke(Run run)
      {
        // Prior yields the range of the index key in this same run, so the array's size is decided
        // per run and can differ from one run to the next.
        Expression priorResult = this.Prior.Invoke.Invoke(run);
        Simulation<Expression> simulation = SimulationHelpers.A<T>(this.Value, this.Source, this.Values, this.Initial, priorResult);
        return simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// One element of the array: Index is a fixed position in the range, and Invoke simulates Value
    /// over the remaining keys in Values through BuildIndexedSimulation.
    /// </summary>
    [Serializable]
    internal sealed class IndexedSimulation<T> : FSharpFunc<Run, Expression>
    {
      public T Value;
      public Signal2<T> Source;
      public FSharpList<T> Values;
      public T Initial;
      public int Index;

      [DebuggerNonUserCode]
      internal IndexedSimulation(T value, Signal2<T> source, FSharpList<T> values, T initial, int index)
      {
        this.Value = value;
        this.Source = source;
        this.Values = values;
        this.Initial = initial;
        this.Index = index;
      }

      public override Expression Invoke(Run run)
      {
        Simulation<Expression> simulation = SimulationHelpers.BuildIndexedSimulation<T>(this.Value, this.Source, this.Values, this.Initial, this.Index, null);
        return simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Returns the same Result for every run and ignores the Run argument.
    /// </summary>
    [Serializable]
    internal sealed class ConstantResult : FSharpFunc<Run, Expression>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Expression Result;

      [DebuggerNonUserCode]
      internal ConstantResult(Expression result)
      {
        this.Result = result;
      }

      public override Expression Invoke(Run run)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Returns the same Result for every run and ignores the Run argument; CreateArraySimulation
    /// wraps its built array in this class.
    /// </summary>
    [Serializable]
    internal sealed class ConstantRun : FSharpFunc<Run, Expression>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Expression Result;

      [DebuggerNonUserCode]
      internal ConstantRun(Expression result)
      {
        this.Result = result;
      }

      public override Expression Invoke(Run run)
      {
        return this.Result;
      }
    }

    [Serializable]
    internal sealed class ArrayStepSimulation : FSharpFunc<Run, Expression>
    {
      /// <summary>
      /// SimulationHelpers.A passes the range's lower bound here, and the value goes on as the
      /// first argument of ExpressionFactory.FromArray.
      /// </summary>
      public int Count;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Simulation<Expression[]> Inner;

      [DebuggerNonUserCode]
      internal ArrayStepSimulation(int count, Simulation<Expression[]> inner)
      {
        this.Count = count;
        this.Inner = inner;
      }

      public override Expression Invoke(Run run)
      {
        // Every element simulation runs within the same run before the array expression is formed.
        Expression[] items = this.Inner.Invoke.Invoke(run);
        Simulation<Expression> simulation = SimulationHelpers.CreateArraySimulation(this.Count, items);
        return simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Forcing LazyValue is deferred until the first run; on every call Factory then builds a
    /// simulation from the forced signal, and that simulation is run at once.
    /// </summary>
    [Serializable]
    internal sealed class LazyBindSimulation<T> : FSharpFunc<Run, Expression>
    {
      public Lazy<Signal2<T>> LazyValue;
      public ISimulationFactory<T> Factory;

      [DebuggerNonUserCode]
      internal LazyBindSimulation(Lazy<Signal2<T>> lazyValue, ISimulationFactory<T> factory)
      {
        this.LazyValue = lazyValue;
        this.Factory = factory;
      }

      public override Expression Invoke(Run run)
      {
        Simulation<Expression> simulation = this.Factory.Create(this.LazyValue.Value);
        return simulation.Invoke.Invoke(run);
      }
    }
  }

  /// <summary>
  /// Supplies the simulation that LazyBindSimulation runs for a given signal.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public interface ISimulationFactory<T>
  {
    Simulation<Expression> Create(Signal2<T> source);
  }
}
