/*
 * Adapts simulation values and facility queries into NumericValue results that the rest of
 * Arithmetic can combine. The stateless mappers turn a BlockHandle into a NumericValue through
 * NumericValue.Wrap, and the converters turn a NumericValue into a ProcessRef through
 * ToBlockHolder. Each is reached through a shared Instance field. The facility classes capture one
 * Facility over an FSharpMap<string, object>; query objects ask FacilityModule for an Eventive,
 * and runner objects hand the facility to the matching Arithmetic method and run the resulting
 * simulation. Binder objects run a captured simulation first, lift its result into a second
 * Simulation<NumericValue>, and run that second one with the same Run, while the constant objects
 * return a value fixed when they were built.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Core;

namespace QualetoInterop
{
  public static partial class Arithmetic
  {
    /// <summary>
    /// Function object from NumericValue to ProcessRef with no fields, so one shared instance can
    /// serve every caller; [Serializable] lets it travel inside serialized function values.
    /// </summary>
    [Serializable]
    internal sealed class GToDConverter : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, ProcessRef>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToDConverter()
      {
      }

      /// <summary>
      /// The whole conversion is delegated to Arithmetic.ToBlockHolder, so any rule about which
      /// NumericValue kinds can become a ProcessRef is kept there and not here.
      /// </summary>
      public override ProcessRef Invoke(NumericValue value)
      {
        return global::QualetoInterop.Arithmetic.ToBlockHolder(value);
      }

      /// <summary>
      /// Created once when the type is first used; callers pass this object wherever an
      /// FSharpFunc&lt;NumericValue, ProcessRef&gt; is expected, rather than allocating a new one.
      /// </summary>
      internal static readonly Arithmetic.GToDConverter Instance = new Arithmetic.GToDConverter();
    }

    /// <summary>
    /// Same signature and same body as GToDConverter: both pass the value straight to
    /// ToBlockHolder, so a change to one conversion path does not reach the other unless both are
    /// edited.
    /// </summary>
    [Serializable]
    internal sealed class GToDForwarder : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, ProcessRef>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToDForwarder()
      {
      }

      /// <summary>
      /// No state is read, so the result depends only on the argument and on what ToBlockHolder
      /// returns for it.
      /// </summary>
      public override ProcessRef Invoke(NumericValue value)
      {
        return global::QualetoInterop.Arithmetic.ToBlockHolder(value);
      }

      /// <summary>
      /// Shared instance; the type has no fields, so sharing it across threads and calls carries no
      /// per-call data.
      /// </summary>
      internal static readonly Arithmetic.GToDForwarder Instance = new Arithmetic.GToDForwarder();
    }

    /// <summary>
    /// Stateless function object from BlockHandle to NumericValue; its single step is
    /// NumericValue.Wrap.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper1 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper1()
      {
      }

      /// <summary>
      /// The handle is handed to Wrap unchanged, so this mapper adds nothing of its own to the
      /// value that comes out.
      /// </summary>
      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      /// <summary>
      /// Single shared instance used wherever this mapping is passed as a function value.
      /// </summary>
      internal static readonly Arithmetic.GToGMapper1 Instance = new Arithmetic.GToGMapper1();
    }

    /// <summary>
    /// Body identical to GToGMapper1: wraps a BlockHandle as a NumericValue with NumericValue.Wrap.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper2 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper2()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      /// <summary>
      /// Shared instance; the type holds no state.
      /// </summary>
      internal static readonly Arithmetic.GToGMapper2 Instance = new Arithmetic.GToGMapper2();
    }

    /// <summary>
    /// Another BlockHandle-to-NumericValue mapper with the same body as the ones above, kept as its
    /// own type.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper3 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper3()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper3 Instance = new Arithmetic.GToGMapper3();
    }

    /// <summary>
    /// Same Wrap-only mapping from BlockHandle to NumericValue as GToGMapper1.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper4 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper4()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper4 Instance = new Arithmetic.GToGMapper4();
    }

    /// <summary>
    /// Same Wrap-only mapping; changing Wrap changes every mapper in this group together.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper5 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper5()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper5 Instance = new Arithmetic.GToGMapper5();
    }

    /// <summary>
    /// Same Wrap-only mapping from BlockHandle to NumericValue, held through its own Instance.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper6 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper6()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper6 Instance = new Arithmetic.GToGMapper6();
    }

    /// <summary>
    /// Step of a Run-to-NumericValue function that carries an int simulation and converts it on
    /// each call through IntSimulationToValue.
    /// </summary>
    [Serializable]
    internal sealed class SimulationIntRunner : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      /// <summary>
      /// Assigned in the constructor; nothing in this class reassigns it, so every Invoke converts
      /// the same int simulation.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<int> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SimulationIntRunner(global::Simulation.Qualeto.Simulation<int> simulation)
      {
        this.Simulation = simulation;
      }

      /// <summary>
      /// The result comes in two steps: IntSimulationToValue builds a
      /// Simulation&lt;NumericValue&gt; from the captured int simulation, and that simulation's
      /// Invoke function is then applied to the given run.
      /// </summary>
      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        // The conversion is rebuilt on every Invoke rather than cached, so each run gets a
        // simulation created for that call; the second argument is passed as null.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.IntSimulationToValue(this.Simulation, null);
        // The converted simulation runs with the same Run object that was passed in, so it sees
        // the same run state as the caller.
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Run-to-NumericValue function that ignores the run and returns the value given at
    /// construction.
    /// </summary>
    [Serializable]
    internal sealed class ConstantOutcome : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      /// <summary>
      /// Hidden from the debugger's variable windows; it is the value returned by every Invoke.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public NumericValue Value;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ConstantOutcome(NumericValue value)
      {
        this.Value = value;
      }

      /// <summary>
      /// The run argument is not read, so the same captured value comes back for every run.
      /// </summary>
      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Runs a BlockHandle simulation and then feeds its result through ToSimulation, making the
    /// final NumericValue depend on a value that is only known during the run.
    /// </summary>
    [Serializable]
    internal sealed class SimulationBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      /// <summary>
      /// The first-stage simulation; it must produce the BlockHandle before the second stage can be
      /// built.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Simulation<BlockHandle> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SimulationBinder(global::Simulation.Qualeto.Simulation<BlockHandle> simulation)
      {
        this.Simulation = simulation;
      }

      /// <summary>
      /// Order matters: the handle is produced by the captured simulation first, ToSimulation
      /// builds a new Simulation&lt;NumericValue&gt; from it, and that one runs last, with both
      /// stages sharing the same run.
      /// </summary>
      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        BlockHandle @string = this.Simulation.Invoke.Invoke(run);
        // A fresh Simulation<NumericValue> is built on each Invoke, because its shape depends on
        // the handle just produced.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.ToSimulation(@string);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Same two-stage pattern as SimulationBinder, but the first stage yields an int and the second
    /// is built with FromInt.
    /// </summary>
    [Serializable]
    internal sealed class IntSimulationBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      /// <summary>
      /// The int simulation run first on each Invoke; set by the constructor only.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<int> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntSimulationBinder(global::Simulation.Qualeto.Simulation<int> simulation)
      {
        this.Simulation = simulation;
      }

      /// <summary>
      /// For example, if the captured simulation yields 3 for this run, FromInt(3) is built and
      /// then run with the same run, and its result is returned.
      /// </summary>
      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        int @int = this.Simulation.Invoke.Invoke(run);
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.FromInt(@int);
        // Both stages use the same Run, so the int and the value built from it belong to one run.
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// BlockHandle-to-NumericValue mapper with the same Wrap-only body as GToGMapper1, used through
    /// its shared Instance.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper7 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper7()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper7 Instance = new Arithmetic.GToGMapper7();
    }

    /// <summary>
    /// Same Wrap-only mapping; the type has no fields.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper8 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper8()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper8 Instance = new Arithmetic.GToGMapper8();
    }

    /// <summary>
    /// Same Wrap-only mapping from BlockHandle to NumericValue.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper9 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper9()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper9 Instance = new Arithmetic.GToGMapper9();
    }

    /// <summary>
    /// Same Wrap-only mapping, kept as a separate type with its own Instance.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper10 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper10()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper10 Instance = new Arithmetic.GToGMapper10();
    }

    /// <summary>
    /// Same Wrap-only mapping from BlockHandle to NumericValue.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper11 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper11()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper11 Instance = new Arithmetic.GToGMapper11();
    }

    /// <summary>
    /// Same Wrap-only mapping; its Instance is created once per type.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper12 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper12()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper12 Instance = new Arithmetic.GToGMapper12();
    }

    /// <summary>
    /// Same Wrap-only mapping from BlockHandle to NumericValue.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper13 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper13()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper13 Instance = new Arithmetic.GToGMapper13();
    }

    /// <summary>
    /// Last mapper in this group, with the same Wrap-only body as the others.
    /// </summary>
    [Serializable]
    internal sealed class GToGMapper14 : global::Microsoft.FSharp.Core.FSharpFunc<BlockHandle, NumericValue>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GToGMapper14()
      {
      }

      public override NumericValue Invoke(BlockHandle source)
      {
        return global::QualetoInterop.NumericValue.Wrap(source);
      }

      internal static readonly Arithmetic.GToGMapper14 Instance = new Arithmetic.GToGMapper14();
    }

    /// <summary>
    /// Function from any input type to an Eventive&lt;bool&gt; that asks FacilityModule whether the
    /// captured facility is interrupted; the generic input lets it fit wherever a one-argument
    /// function is expected.
    /// </summary>
    [Serializable]
    internal sealed class FacilityInterruptedQuery<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<bool>>
    {
      /// <summary>
      /// The facility being queried; its transacts carry an FSharpMap&lt;string, object&gt; of
      /// attributes.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityInterruptedQuery(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      /// <summary>
      /// The input is not read, so the Eventive returned depends only on the captured facility; the
      /// question is answered when the Eventive is run, not when this method returns.
      /// </summary>
      public override global::Simulation.Qualeto.Eventive<bool> Invoke(T0 input)
      {
        return global::Simulation.Qualeto.Blocks.FacilityModule.IsInterrupted<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(this.Facility);
      }
    }

    /// <summary>
    /// Run-to-NumericValue function that reads the interrupted state of the captured facility by
    /// going through Arithmetic.FacilityIsInterrupted.
    /// </summary>
    [Serializable]
    internal sealed class FacilityRunner : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityRunner(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      /// <summary>
      /// Builds the simulation with FacilityIsInterrupted on every call, passing null as the second
      /// argument, and then runs it with the given run.
      /// </summary>
      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.FacilityIsInterrupted(this.Facility, null);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Holds a NumericValue given at construction and returns it for any run; its body is the same
    /// as ConstantOutcome's.
    /// </summary>
    [Serializable]
    internal sealed class BoolLiftSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public NumericValue Value;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BoolLiftSimulation(NumericValue value)
      {
        this.Value = value;
      }

      /// <summary>
      /// The run is ignored; each call returns the stored value.
      /// </summary>
      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Two-stage function: runs a simulation that yields a Dynamics&lt;bool&gt;, then uses
    /// LiftDynamics to make the Simulation&lt;NumericValue&gt; whose result is returned.
    /// </summary>
    [Serializable]
    internal sealed class BoolDynamicsBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      /// <summary>
      /// Simulation that produces the boolean dynamics; it is run anew on each Invoke.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<bool>> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BoolDynamicsBinder(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<bool>> simulation)
      {
        this.Simulation = simulation;
      }

      /// <summary>
      /// Both the first stage and the lifted simulation receive the same run, so the dynamics is
      /// read in the context it was created for.
      /// </summary>
      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        // The dynamics is only obtained here and is not sampled. LiftDynamics decides how it
        // is turned into a value within the run.
        global::Simulation.Qualeto.Dynamics<bool> @bool = this.Simulation.Invoke.Invoke(run);
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.LiftDynamics(@bool);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Function from any input to an Eventive&lt;int&gt; giving the count from FacilityModule.Count
    /// for the captured facility.
    /// </summary>
    [Serializable]
    internal sealed class FacilityCountQuery<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<int>>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityCountQuery(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      /// <summary>
      /// Like FacilityInterruptedQuery, the input is not read and the count is taken only when the
      /// Eventive runs, so it reflects facility state at that point of the simulation.
      /// </summary>
      public override global::Simulation.Qualeto.Eventive<int> Invoke(T0 input)
      {
        return global::Simulation.Qualeto.Blocks.FacilityModule.Count<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(this.Facility);
      }
    }

    /// <summary>
    /// Run-to-NumericValue function that reaches the facility count through
    /// Arithmetic.FacilityCount.
    /// </summary>
    [Serializable]
    internal sealed class FacilityRunnerAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityRunnerAlt(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        // The simulation is rebuilt from the facility each time, with null as the second argument,
        // and run immediately with the caller's run.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.FacilityCount(this.Facility, null);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Constant Run-to-NumericValue function; same behaviour as ConstantOutcome.
    /// </summary>
    [Serializable]
    internal sealed class ConstantOutcomeThree : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public NumericValue Value;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ConstantOutcomeThree(NumericValue value)
      {
        this.Value = value;
      }

      /// <summary>
      /// Returns the stored value whatever run is passed.
      /// </summary>
      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Two-stage function for integer dynamics: runs the captured simulation to get a
    /// Dynamics&lt;int&gt;, then lifts it with LiftDynamics and runs the result.
    /// </summary>
    [Serializable]
    internal sealed class IntDynamicsBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntDynamicsBinder(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> simulation)
      {
        this.Simulation = simulation;
      }

      /// <summary>
      /// Same order as BoolDynamicsBinder: obtain the dynamics, build the lifted simulation, then
      /// run it with the same run.
      /// </summary>
      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        global::Simulation.Qualeto.Dynamics<int> dynamics = this.Simulation.Invoke.Invoke(run);
        // LiftDynamics is given the int dynamics here, where BoolDynamicsBinder gives it a bool
        // dynamics.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.LiftDynamics(dynamics);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Function from any input to an Eventive&lt;TimingStats&lt;int&gt;&gt; built by
    /// FacilityModule.CountStats for the captured facility.
    /// </summary>
    [Serializable]
    internal sealed class FacilityCountStatsQuery<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.TimingStats<int>>>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityCountStatsQuery(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      public override global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.TimingStats<int>> Invoke(T0 input)
      {
        // The statistics are read when the Eventive runs, not when this method is called; the
        // input argument plays no part.
        return global::Simulation.Qualeto.Blocks.FacilityModule.CountStats<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(this.Facility);
      }
    }

    /// <summary>
    /// Run-to-NumericValue function that gets the count statistics of the facility through
    /// Arithmetic.FacilityCountStats.
    /// </summary>
    [Serializable]
    internal sealed class FacilityRunnerB : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityRunnerB(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        // Built per call with null as the second argument, then run with the given run.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.FacilityCountStats(this.Facility, null);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Constant Run-to-NumericValue function returning the value captured by its constructor.
    /// </summary>
    [Serializable]
    internal sealed class ConstantOutcomeFour : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public NumericValue Value;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ConstantOutcomeFour(NumericValue value)
      {
        this.Value = value;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Two-stage function whose first stage yields dynamics of TimingStats&lt;int&gt;, which
    /// LiftDynamics then turns into a Simulation&lt;NumericValue&gt;.
    /// </summary>
    [Serializable]
    internal sealed class TimingStatsDynamicsBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>>> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TimingStatsDynamicsBinder(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>>> simulation)
      {
        this.Simulation = simulation;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>> dynamics = this.Simulation.Invoke.Invoke(run);
        // The lifted simulation is built from this run's dynamics and run with the same run, in
        // the same order as the other binders.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.LiftDynamics(dynamics);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Function from any input to an Eventive&lt;int&gt; built by FacilityModule.CaptureCount for
    /// the captured facility.
    /// </summary>
    [Serializable]
    internal sealed class FacilityCaptureCountQuery<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<int>>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityCaptureCountQuery(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      public override global::Simulation.Qualeto.Eventive<int> Invoke(T0 input)
      {
        // Evaluated lazily: the Eventive is returned unrun, and the input is not read.
        return global::Simulation.Qualeto.Blocks.FacilityModule.CaptureCount<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(this.Facility);
      }
    }

    /// <summary>
    /// Run-to-NumericValue function that goes through Arithmetic.FacilityCaptureCount for the
    /// captured facility.
    /// </summary>
    [Serializable]
    internal sealed class FacilityRunnerC : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityRunnerC(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        // The simulation is created on each Invoke, with null as the second argument, and then run
        // with the caller's run.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.FacilityCaptureCount(this.Facility, null);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Constant Run-to-NumericValue function; the run is ignored.
    /// </summary>
    [Serializable]
    internal sealed class ConstantOutcomeFive : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public NumericValue Value;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ConstantOutcomeFive(NumericValue value)
      {
        this.Value = value;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Like IntDynamicsBinder, but the Dynamics&lt;int&gt; from the first stage is passed to
    /// WrapDoubleDynamics instead of LiftDynamics.
    /// </summary>
    [Serializable]
    internal sealed class IntDynamicsBinderB : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntDynamicsBinderB(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> simulation)
      {
        this.Simulation = simulation;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        global::Simulation.Qualeto.Dynamics<int> dynamics = this.Simulation.Invoke.Invoke(run);
        // The choice of WrapDoubleDynamics here is the only difference from IntDynamicsBinder; the
        // order of the two stages and the shared run are the same.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.WrapDoubleDynamics(dynamics);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Function from any input to an Eventive&lt;int&gt; built by FacilityModule.UtilisationCount
    /// for the captured facility.
    /// </summary>
    [Serializable]
    internal sealed class FacilityUtilisationCountQuery<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<int>>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityUtilisationCountQuery(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      public override global::Simulation.Qualeto.Eventive<int> Invoke(T0 input)
      {
        // The input is ignored; the count is read when the returned Eventive runs.
        return global::Simulation.Qualeto.Blocks.FacilityModule.UtilisationCount<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(this.Facility);
      }
    }

    /// <summary>
    /// Run-to-NumericValue function that reaches the facility's utilisation count through
    /// Arithmetic.FacilityUtilisationCount.
    /// </summary>
    [Serializable]
    internal sealed class FacilityRunnerD : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityRunnerD(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        // Rebuilt per call with null as the second argument, then run with the given run.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.FacilityUtilisationCount(this.Facility, null);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Constant Run-to-NumericValue function returning its stored value for any run.
    /// </summary>
    [Serializable]
    internal sealed class ConstantOutcomeSix : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public NumericValue Value;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ConstantOutcomeSix(NumericValue value)
      {
        this.Value = value;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Two-stage binder for Dynamics&lt;int&gt; that lifts with ConvertDoubleDynamics; it has the
    /// same layout as IntDynamicsBinder and IntDynamicsBinderB, but uses a third lifting method.
    /// </summary>
    [Serializable]
    internal sealed class IntDynamicsBinderC : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntDynamicsBinderC(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> simulation)
      {
        this.Simulation = simulation;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        global::Simulation.Qualeto.Dynamics<int> dynamics = this.Simulation.Invoke.Invoke(run);
        // ConvertDoubleDynamics builds the second-stage simulation, which then runs with the same
        // run as the first stage.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.ConvertDoubleDynamics(dynamics);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Function from any input to an Eventive&lt;TimingStats&lt;int&gt;&gt; built by
    /// FacilityModule.UtilisationCountStats for the captured facility.
    /// </summary>
    [Serializable]
    internal sealed class FacilityUtilisationStatsQuery<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.TimingStats<int>>>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityUtilisationStatsQuery(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      public override global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.TimingStats<int>> Invoke(T0 input)
      {
        // The statistics are taken when the Eventive runs; the input plays no part.
        return global::Simulation.Qualeto.Blocks.FacilityModule.UtilisationCountStats<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(this.Facility);
      }
    }

    /// <summary>
    /// Run-to-NumericValue function that gets the facility's utilisation statistics through
    /// Arithmetic.FacilityUtilisationCountStats.
    /// </summary>
    [Serializable]
    internal sealed class FacilityRunnerE : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityRunnerE(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        // Built on each Invoke with null as the second argument and run with the caller's run.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.FacilityUtilisationCountStats(this.Facility, null);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Constant Run-to-NumericValue function; every call returns the captured value.
    /// </summary>
    [Serializable]
    internal sealed class ConstantOutcomeSeven : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public NumericValue Value;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ConstantOutcomeSeven(NumericValue value)
      {
        this.Value = value;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Two-stage binder for TimingStats&lt;int&gt; dynamics that lifts with WrapDoubleDynamics,
    /// where TimingStatsDynamicsBinder uses LiftDynamics.
    /// </summary>
    [Serializable]
    internal sealed class TimingStatsDynamicsBinderB : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>>> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TimingStatsDynamicsBinderB(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>>> simulation)
      {
        this.Simulation = simulation;
      }

      public override NumericValue Invoke(global::Simulation.Qualeto.Run run)
      {
        global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>> dynamics = this.Simulation.Invoke.Invoke(run);
        // WrapDoubleDynamics receives the TimingStats<int> dynamics here, while IntDynamicsBinderB
        // gives it a Dynamics<int>.
        global::Simulation.Qualeto.Simulation<NumericValue> @simulation = global::QualetoInterop.Arithmetic.WrapDoubleDynamics(dynamics);
        return @simulation.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Function from any input to an Eventive&lt;int&gt; built by FacilityModule.QueueCount for the
    /// captured facility.
    /// </summary>
    [Serializable]
    internal sealed class FacilityQueueCountQuery<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<int>>
    {
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityQueueCountQuery(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        this.Facility = facility;
      }

      public override global::Simulation.Qualeto.Eventive<int> Invoke(T0 input)
      {
        // As with the other facility queries, the input is not read and the queue count is taken
        // only when the Eventive runs.
        return global::Simulation.Qualeto.Blocks.FacilityModule.QueueCount<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(this.Facility);
      }
    }

    [Serializable]
    internal sealed partial class FacilityHolder : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
      /// <summary>
      /// The facility this run-to-value function works on; this part of the class declares only the
      /// field and its constructor.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FacilityHolder(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
      {
        // Stored once at construction; nothing in this part of the class reassigns it.
        this.Facility = facility;
      }
    }
  }
}
