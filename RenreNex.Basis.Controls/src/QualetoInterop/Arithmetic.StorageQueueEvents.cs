/*
 * Turns measurements of simulated storage and queue blocks into F# function objects that yield a
 * NumericValue for a Simulation.Qualeto.Run. The generic event classes hand back an Eventive
 * reading from StorageModule or QueueModule for the block they hold. Runner classes ask an
 * Arithmetic helper for a Simulation<NumericValue> built from their block and run it at once
 * against the incoming run. Binder classes first run a source simulation to get a Dynamics value,
 * pass it through an Arithmetic helper, and run the result against that same run, while constant
 * classes return a stored value for any run. Each object keeps its block, source or value in a
 * public field that its internal constructor assigns.
 */
namespace QualetoInterop {
  public static partial class Arithmetic
  {
    internal sealed partial class IntDynamicSimulation : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      /// <summary>
      /// Evaluation has two stages: the held simulation is run to get an integer Dynamics, then
      /// LiftDoubleTotal turns that Dynamics into a Simulation&lt;NumericValue&gt;, which is run in
      /// turn. Both stages receive the same run object, so the Dynamics and the number derived from
      /// it belong to the same run context.
      /// </summary>
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // Simulation exposes its behaviour through Invoke, a function value, so calling
        // Invoke.Invoke(run) is what actually evaluates it for this run.
        Simulation.Qualeto.Dynamics<int> dynamics = this.Simulation.Invoke.Invoke(run);
        // A new lifted Simulation is built on every call, so nothing from an earlier run is
        // carried over by this object.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.LiftDoubleTotal(dynamics);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Function object from any T0 to Eventive&lt;int&gt;. Each Invoke asks
    /// StorageModule.ContentUtilisation for the Eventive of the held storage, and this class keeps
    /// no result between calls.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageContentUtilisationEvent<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<int>>
    {
      /// <summary>
      /// Storage block whose content utilisation is read. The constructor assigns it, and because
      /// it is a public field on a Serializable class it is part of the object's serialized state.
      /// </summary>
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      /// <summary>
      /// DebuggerNonUserCode makes the debugger treat the constructor as non-user code, so stepping
      /// passes over it.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageContentUtilisationEvent(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      /// <summary>
      /// The returned Eventive&lt;int&gt; is derived from StoreRef alone. If StoreRef is null, that
      /// null is passed to StorageModule.ContentUtilisation unchanged.
      /// </summary>
      public override Simulation.Qualeto.Eventive<int> Invoke(T0 arg)
      {
        return Simulation.Qualeto.Blocks.StorageModule.ContentUtilisation(this.StoreRef);
      }
    }
    /// <summary>
    /// Evaluates the storage's content utilisation as a NumericValue for one run by building the
    /// value simulation through Arithmetic and running it immediately.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageRunnerFirst : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageRunnerFirst(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // The Simulation is rebuilt from StoreRef on each Invoke, with null as the second
        // argument, so a change to the public StoreRef field shows up on the next call.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.StorageContentUtilisationValue(this.StoreRef, null);
        // Running the built simulation with the caller's run is what produces the number. Without
        // this step the caller would get an unevaluated simulation instead of a NumericValue.
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Constant function: Invoke returns the stored Value for every run, so repeated calls with
    /// different runs give the same stored NumericValue.
    /// </summary>
    [System.Serializable]
    internal sealed class ConstantRunResult2 : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      /// <summary>
      /// Hidden from debugger variable windows by DebuggerBrowsableState.Never, but still a public
      /// field that is serialized with the object.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.NumericValue Value;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantRunResult2(global::QualetoInterop.NumericValue value)
      {
        this.Value = value;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
    /// <summary>
    /// Same two-stage binder shape as IntDynamicSimulation, but the integer Dynamics is mapped to a
    /// NumericValue through LiftDoubleMean instead of LiftDoubleTotal.
    /// </summary>
    [System.Serializable]
    internal sealed class IntDynamicSimulationBinder : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      /// <summary>
      /// Per-run source of the integer Dynamics that LiftDoubleMean consumes.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<int>> Source;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntDynamicSimulationBinder(Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<int>> source)
      {
        this.Source = source;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // First stage: evaluate Source for this run to get the Dynamics that the lift reads.
        Simulation.Qualeto.Dynamics<int> dynamics = this.Source.Invoke.Invoke(run);
        // Second stage: LiftDoubleMean builds a Simulation<NumericValue> from that Dynamics,
        // afresh on every Invoke.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.LiftDoubleMean(dynamics);
        // The same run is passed again, so the lifted simulation is evaluated in the run that
        // produced its input.
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Like StorageContentUtilisationEvent, but the Eventive carries TimingStats&lt;int&gt; from
    /// StorageModule.ContentUtilisationStats instead of a single int.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageContentStatsEvent<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>
    {
      /// <summary>
      /// Storage block whose content-utilisation statistics are read when Invoke is called.
      /// </summary>
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageContentStatsEvent(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>> Invoke(T0 arg)
      {
        // A new call to the module function is made on every Invoke, with StoreRef passed as is.
        return Simulation.Qualeto.Blocks.StorageModule.ContentUtilisationStats(this.StoreRef);
      }
    }
    /// <summary>
    /// Produces, for one run, the NumericValue of the storage's content-utilisation statistics
    /// through Arithmetic.StorageContentUtilisationStatsValue.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageRunnerSecond : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageRunnerSecond(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // Built on each call from the current StoreRef, with null as the second argument, as the
        // other storage runners do.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.StorageContentUtilisationStatsValue(this.StoreRef, null);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Holds a fixed NumericValue and returns it for any run it is invoked with.
    /// </summary>
    [System.Serializable]
    internal sealed class ConstantRunResultSecond : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.NumericValue Value;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantRunResultSecond(global::QualetoInterop.NumericValue value)
      {
        this.Value = value;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
    /// <summary>
    /// Binder for statistics: evaluates a Dynamics&lt;TimingStats&lt;int&gt;&gt; from Source and
    /// maps it to a NumericValue through LiftDoubleValue.
    /// </summary>
    [System.Serializable]
    internal sealed class TimingStatsDynamicBinder : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      /// <summary>
      /// Source yields TimingStats&lt;int&gt; dynamics, not plain ints, so only helpers that accept
      /// that Dynamics type can be used in Invoke.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>> Source;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TimingStatsDynamicBinder(Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>> source)
      {
        this.Source = source;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // Source is evaluated first, because the lift needs the concrete Dynamics for this run.
        Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>> dynamics = this.Source.Invoke.Invoke(run);
        // LiftDoubleValue receives the statistics Dynamics and returns a simulation that still has
        // to be run.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.LiftDoubleValue(dynamics);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Function object from any T0 to the storage's queue count as Eventive&lt;int&gt;, taken from
    /// StorageModule.QueueCount.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageQueueCountEvent<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<int>>
    {
      /// <summary>
      /// Storage block whose queue count is read when Invoke is called.
      /// </summary>
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageQueueCountEvent(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override Simulation.Qualeto.Eventive<int> Invoke(T0 arg)
      {
        return Simulation.Qualeto.Blocks.StorageModule.QueueCount(this.StoreRef);
      }
    }
    /// <summary>
    /// Evaluates the storage queue count as a NumericValue for one run by building the simulation
    /// through Arithmetic.StorageQueueCountValue and running it.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageRunnerThird : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageRunnerThird(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // The second argument is null here as in the other runners. The simulation is rebuilt from
        // StoreRef on every call.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.StorageQueueCountValue(this.StoreRef, null);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Fixed-result function: the constructor's NumericValue is returned for any run.
    /// </summary>
    [System.Serializable]
    internal sealed class ConstantRunResultThird : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.NumericValue Value;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantRunResultThird(global::QualetoInterop.NumericValue value)
      {
        this.Value = value;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
    /// <summary>
    /// Integer binder whose lift step is CountIntDynamics. Apart from that helper it follows the
    /// same Source-then-lift-then-run order as IntDynamicSimulationBinder.
    /// </summary>
    [System.Serializable]
    internal sealed class IntDynamicBinderE : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<int>> Source;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntDynamicBinderE(Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<int>> source)
      {
        this.Source = source;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // Evaluate the integer Dynamics for this run before lifting.
        Simulation.Qualeto.Dynamics<int> dynamics = this.Source.Invoke.Invoke(run);
        // CountIntDynamics turns the Dynamics into a Simulation<NumericValue>, which is then run
        // with the same run.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.CountIntDynamics(dynamics);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Function object from any T0 to TimingStats&lt;int&gt; of the storage queue count, read
    /// through StorageModule.QueueCountStats.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageQueueCountStatsEvent<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>
    {
      /// <summary>
      /// Storage block whose queue-count statistics are exposed.
      /// </summary>
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageQueueCountStatsEvent(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>> Invoke(T0 arg)
      {
        return Simulation.Qualeto.Blocks.StorageModule.QueueCountStats(this.StoreRef);
      }
    }
    /// <summary>
    /// Evaluates the storage queue-count statistics as a NumericValue for one run through
    /// Arithmetic.StorageQueueCountStatsValue.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageRunnerFourth : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageRunnerFourth(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // Rebuilt per call from StoreRef, with null as the second argument.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.StorageQueueCountStatsValue(this.StoreRef, null);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Returns its stored NumericValue for any run, with no dependence on the run's state.
    /// </summary>
    [System.Serializable]
    internal sealed class ConstantRunResultFourth : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.NumericValue Value;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantRunResultFourth(global::QualetoInterop.NumericValue value)
      {
        this.Value = value;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
    /// <summary>
    /// Statistics binder like TimingStatsDynamicBinder, but the lift is LiftDoubleSample, so the
    /// same TimingStats&lt;int&gt; source can produce a different NumericValue than LiftDoubleValue
    /// would.
    /// </summary>
    [System.Serializable]
    internal sealed class TimingStatsDynamicBinderSecond : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>> Source;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TimingStatsDynamicBinderSecond(Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>> source)
      {
        this.Source = source;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // The statistics Dynamics must be obtained for this run first, because the lifted
        // simulation is built from it.
        Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>> dynamics = this.Source.Invoke.Invoke(run);
        // LiftDoubleSample builds the NumericValue simulation. The result is run with the same run
        // on the next line.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.LiftDoubleSample(dynamics);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Function object from any T0 to the storage's total wait time as Eventive&lt;double&gt;, from
    /// StorageModule.TotalWaitTime.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageTotalWaitEvent<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<double>>
    {
      /// <summary>
      /// Storage block whose total wait time is read.
      /// </summary>
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageTotalWaitEvent(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override Simulation.Qualeto.Eventive<double> Invoke(T0 arg)
      {
        return Simulation.Qualeto.Blocks.StorageModule.TotalWaitTime(this.StoreRef);
      }
    }
    /// <summary>
    /// Evaluates the storage's total wait time as a NumericValue for one run through
    /// Arithmetic.StorageTotalWaitTimeValue.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageRunnerFifth : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageRunnerFifth(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // Null as the second argument and a fresh simulation per call, matching the other storage
        // runners.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.StorageTotalWaitTimeValue(this.StoreRef, null);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Constant function that yields the same stored NumericValue whatever run it receives.
    /// </summary>
    [System.Serializable]
    internal sealed class ConstantRunResultFifth : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.NumericValue Value;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantRunResultFifth(global::QualetoInterop.NumericValue value)
      {
        this.Value = value;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
    /// <summary>
    /// Binder for a Dynamics&lt;double&gt; source, converted to a NumericValue through
    /// ConvertDoubleDynamics.
    /// </summary>
    [System.Serializable]
    internal sealed class DoubleDynamicBinder : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<double>> Source;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DoubleDynamicBinder(Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<double>> source)
      {
        this.Source = source;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // Evaluate the double Dynamics for this run.
        Simulation.Qualeto.Dynamics<double> dynamics = this.Source.Invoke.Invoke(run);
        // ConvertDoubleDynamics is called here with Dynamics<double>. SamplingStatsDynamicBinder
        // calls the same name with Dynamics<SamplingStats<double>>, so the overload or generic
        // form is chosen by the Dynamics type.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.ConvertDoubleDynamics(dynamics);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Function object from any T0 to the storage's wait-time SamplingStats&lt;double&gt;, from
    /// StorageModule.WaitTime.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageWaitTimeEvent<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<Simulation.Qualeto.SamplingStats<double>>>
    {
      /// <summary>
      /// Storage block whose wait-time sampling statistics are read.
      /// </summary>
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageWaitTimeEvent(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override Simulation.Qualeto.Eventive<Simulation.Qualeto.SamplingStats<double>> Invoke(T0 arg)
      {
        return Simulation.Qualeto.Blocks.StorageModule.WaitTime(this.StoreRef);
      }
    }
    /// <summary>
    /// Evaluates the storage wait-time statistics as a NumericValue for one run through
    /// Arithmetic.StorageWaitTimeValue.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageRunnerSixth : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageRunnerSixth(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // The value simulation is rebuilt from StoreRef each call, with null as the second
        // argument.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.StorageWaitTimeValue(this.StoreRef, null);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Returns the stored NumericValue for every run.
    /// </summary>
    [System.Serializable]
    internal sealed class ConstantRunResultSixth : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.NumericValue Value;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantRunResultSixth(global::QualetoInterop.NumericValue value)
      {
        this.Value = value;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
    /// <summary>
    /// Binder for SamplingStats&lt;double&gt; dynamics. Which ConvertDoubleDynamics form is used
    /// depends on the static type of the Dynamics value, here
    /// Dynamics&lt;SamplingStats&lt;double&gt;&gt;.
    /// </summary>
    [System.Serializable]
    internal sealed class SamplingStatsDynamicBinder : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<Simulation.Qualeto.SamplingStats<double>>> Source;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SamplingStatsDynamicBinder(Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<Simulation.Qualeto.SamplingStats<double>>> source)
      {
        this.Source = source;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // The sampling-statistics Dynamics for this run is produced before conversion.
        Simulation.Qualeto.Dynamics<Simulation.Qualeto.SamplingStats<double>> dynamics = this.Source.Invoke.Invoke(run);
        // Changing the declared type of dynamics would change which ConvertDoubleDynamics form the
        // call binds to.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.ConvertDoubleDynamics(dynamics);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Function object from any T0 to the storage's average holding time as Eventive&lt;double&gt;,
    /// read through StorageModule.AverageHoldingTime.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageAverageHoldingEvent<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<double>>
    {
      /// <summary>
      /// Storage block whose average holding time is read.
      /// </summary>
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageAverageHoldingEvent(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override Simulation.Qualeto.Eventive<double> Invoke(T0 arg)
      {
        return Simulation.Qualeto.Blocks.StorageModule.AverageHoldingTime(this.StoreRef);
      }
    }
    /// <summary>
    /// Evaluates the storage's average holding time as a NumericValue for one run through
    /// Arithmetic.StorageAverageHoldingTimeValue.
    /// </summary>
    [System.Serializable]
    internal sealed class StorageRunnerSeventh : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      public Simulation.Qualeto.Blocks.Storage StoreRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StorageRunnerSeventh(Simulation.Qualeto.Blocks.Storage storage)
      {
        this.StoreRef = storage;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // Built per call from StoreRef with null as the second argument, then run at once.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.StorageAverageHoldingTimeValue(this.StoreRef, null);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Holds one NumericValue and returns it for any run.
    /// </summary>
    [System.Serializable]
    internal sealed class ConstantRunResultSeventh : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.NumericValue Value;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantRunResultSeventh(global::QualetoInterop.NumericValue value)
      {
        this.Value = value;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
    /// <summary>
    /// Double binder that lifts through LiftSamplingStatsDouble rather than ConvertDoubleDynamics,
    /// even though its Source has the same Dynamics&lt;double&gt; type as DoubleDynamicBinder's.
    /// </summary>
    [System.Serializable]
    internal sealed class DoubleDynamicBinderSecond : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<double>> Source;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DoubleDynamicBinderSecond(Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<double>> source)
      {
        this.Source = source;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // Obtain the double Dynamics for this run before building the lifted simulation.
        Simulation.Qualeto.Dynamics<double> dynamics = this.Source.Invoke.Invoke(run);
        // LiftSamplingStatsDouble produces the Simulation<NumericValue>, which is then run with
        // the same run.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.LiftSamplingStatsDouble(dynamics);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Queue counterpart of the storage event classes: from any T0 it returns the queue's content
    /// as Eventive&lt;int&gt;, via QueueModule.Content.
    /// </summary>
    [System.Serializable]
    internal sealed class QueueContentEvent<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<int>>
    {
      /// <summary>
      /// Queue block whose content is read. Queue-based classes keep their block in LineRef instead
      /// of StoreRef.
      /// </summary>
      public Simulation.Qualeto.Blocks.Queue LineRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal QueueContentEvent(Simulation.Qualeto.Blocks.Queue queue)
      {
        this.LineRef = queue;
      }
      public override Simulation.Qualeto.Eventive<int> Invoke(T0 arg)
      {
        return Simulation.Qualeto.Blocks.QueueModule.Content(this.LineRef);
      }
    }
    /// <summary>
    /// Evaluates the queue content as a NumericValue for one run through
    /// Arithmetic.QueueContentValue.
    /// </summary>
    [System.Serializable]
    internal sealed class QueueRunnerFirst : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      public Simulation.Qualeto.Blocks.Queue LineRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal QueueRunnerFirst(Simulation.Qualeto.Blocks.Queue queue)
      {
        this.LineRef = queue;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // As with the storage runners, null is passed as the second argument and the simulation is
        // rebuilt on each call.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.QueueContentValue(this.LineRef, null);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Returns its stored NumericValue for every run.
    /// </summary>
    [System.Serializable]
    internal sealed class ConstantRunResultEighth : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.NumericValue Value;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantRunResultEighth(global::QualetoInterop.NumericValue value)
      {
        this.Value = value;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
    /// <summary>
    /// Integer binder whose lift is TraceIntDynamics, evaluated in the usual order: Source first,
    /// then the lifted simulation, both with the same run.
    /// </summary>
    [System.Serializable]
    internal sealed class IntDynamicBinderF : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<int>> Source;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntDynamicBinderF(Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<int>> source)
      {
        this.Source = source;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // The integer Dynamics is produced from Source for this run.
        Simulation.Qualeto.Dynamics<int> dynamics = this.Source.Invoke.Invoke(run);
        // TraceIntDynamics maps the Dynamics to a NumericValue simulation, which is run on the
        // next line.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.TraceIntDynamics(dynamics);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Function object from any T0 to TimingStats&lt;int&gt; of the queue content, read through
    /// QueueModule.ContentStats.
    /// </summary>
    [System.Serializable]
    internal sealed class QueueContentStatsEvent<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>
    {
      /// <summary>
      /// Queue block whose content statistics are read.
      /// </summary>
      public Simulation.Qualeto.Blocks.Queue LineRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal QueueContentStatsEvent(Simulation.Qualeto.Blocks.Queue queue)
      {
        this.LineRef = queue;
      }
      public override Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>> Invoke(T0 arg)
      {
        return Simulation.Qualeto.Blocks.QueueModule.ContentStats(this.LineRef);
      }
    }
    /// <summary>
    /// Evaluates the queue content statistics as a NumericValue for one run through
    /// Arithmetic.QueueContentStatsValue.
    /// </summary>
    [System.Serializable]
    internal sealed class QueueRunnerSecond : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      public Simulation.Qualeto.Blocks.Queue LineRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal QueueRunnerSecond(Simulation.Qualeto.Blocks.Queue queue)
      {
        this.LineRef = queue;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // A fresh simulation is built from LineRef with null as the second argument, then run.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.QueueContentStatsValue(this.LineRef, null);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Constant function returning the stored NumericValue for any run.
    /// </summary>
    [System.Serializable]
    internal sealed class ConstantRunResultNinth : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.NumericValue Value;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantRunResultNinth(global::QualetoInterop.NumericValue value)
      {
        this.Value = value;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
    /// <summary>
    /// Statistics binder using LiftDoubleTotal on Dynamics&lt;TimingStats&lt;int&gt;&gt;.
    /// IntDynamicSimulation calls the same helper name with Dynamics&lt;int&gt;, so the form chosen
    /// follows the Dynamics type.
    /// </summary>
    [System.Serializable]
    internal sealed class TimingStatsDynamicBinderThird : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>> Source;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TimingStatsDynamicBinderThird(Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>> source)
      {
        this.Source = source;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // The TimingStats<int> Dynamics for this run is produced before lifting.
        Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>> dynamics = this.Source.Invoke.Invoke(run);
        // LiftDoubleTotal builds the NumericValue simulation from the statistics Dynamics.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.LiftDoubleTotal(dynamics);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Function object from any T0 to the queue's enqueue count as Eventive&lt;int&gt;, from
    /// QueueModule.EnqueueCount.
    /// </summary>
    [System.Serializable]
    internal sealed class QueueEnqueueCountEvent<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<int>>
    {
      /// <summary>
      /// Queue block whose enqueue count is read.
      /// </summary>
      public Simulation.Qualeto.Blocks.Queue LineRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal QueueEnqueueCountEvent(Simulation.Qualeto.Blocks.Queue queue)
      {
        this.LineRef = queue;
      }
      public override Simulation.Qualeto.Eventive<int> Invoke(T0 arg)
      {
        return Simulation.Qualeto.Blocks.QueueModule.EnqueueCount(this.LineRef);
      }
    }
    /// <summary>
    /// Evaluates the queue enqueue count as a NumericValue for one run through
    /// Arithmetic.QueueEnqueueCountValue.
    /// </summary>
    [System.Serializable]
    internal sealed class QueueRunnerThird : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      public Simulation.Qualeto.Blocks.Queue LineRef;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal QueueRunnerThird(Simulation.Qualeto.Blocks.Queue queue)
      {
        this.LineRef = queue;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // Rebuilt from LineRef on each call, with null as the second argument, then run with the
        // caller's run.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.QueueEnqueueCountValue(this.LineRef, null);
        return simulation.Invoke.Invoke(run);
      }
    }
    /// <summary>
    /// Returns the NumericValue given at construction for any run.
    /// </summary>
    [System.Serializable]
    internal sealed class ConstantRunResultTenth : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.NumericValue Value;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantRunResultTenth(global::QualetoInterop.NumericValue value)
      {
        this.Value = value;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
    /// <summary>
    /// Integer binder that lifts through LiftIntValue. It keeps the same Source-then-lift order,
    /// with one run shared by both stages.
    /// </summary>
    [System.Serializable]
    internal sealed class IntDynamicBinderG : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Run, global::QualetoInterop.NumericValue>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<int>> Source;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntDynamicBinderG(Simulation.Qualeto.Simulation<Simulation.Qualeto.Dynamics<int>> source)
      {
        this.Source = source;
      }
      public override global::QualetoInterop.NumericValue Invoke(Simulation.Qualeto.Run run)
      {
        // The integer Dynamics must be evaluated before LiftIntValue can wrap it.
        Simulation.Qualeto.Dynamics<int> dynamics = this.Source.Invoke.Invoke(run);
        // LiftIntValue yields a Simulation<NumericValue> that is run immediately with the same
        // run.
        Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> simulation = global::QualetoInterop.Arithmetic.LiftIntValue(dynamics);
        return simulation.Invoke.Invoke(run);
      }
    }
    [System.Serializable]
    internal sealed partial class QueueEventFunction<T0> : Microsoft.FSharp.Core.FSharpFunc<T0, Simulation.Qualeto.Eventive<int>>
    {
      /// <summary>
      /// Queue block held by this function object, in the same public-field form as the other
      /// LineRef fields.
      /// </summary>
      public Simulation.Qualeto.Blocks.Queue LineRef;
    }
  }
}
