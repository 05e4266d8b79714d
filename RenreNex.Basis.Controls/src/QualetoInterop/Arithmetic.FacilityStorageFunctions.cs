/*
 * Adapts Qualeto facility and storage blocks, and typed dynamics simulations, into F# function
 * objects that yield a NumericValue for a given Run, or an Eventive of a block statistic for any
 * argument. Three shapes repeat. Argument-ignoring functions return a FacilityModule or
 * StorageModule query for the captured block. Run adapters build a simulation through an
 * Arithmetic helper, called with the captured block and null, and then invoke it with the incoming
 * Run. Dynamics adapters evaluate a captured Simulation of Dynamics against the Run, pass the
 * result through an Arithmetic lifting helper, and evaluate the lifted simulation against that
 * same Run. Constant variants return a stored NumericValue for any Run, and no Invoke here writes
 * to a field, so each result depends only on the captured values and the Run.
 */
using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;

namespace QualetoInterop;

public static partial class Arithmetic
{
    internal sealed partial class FacilityHolder : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        /// <summary>
        /// Calls FacilityQueueCountRun with the Facility value and null as the second argument,
        /// then runs the returned simulation's Invoke function with r. Nothing is cached, so every
        /// call builds a new simulation before running it.
        /// </summary>
        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            global::Simulation.Qualeto.Simulation<NumericValue> func = global::QualetoInterop.Arithmetic.FacilityQueueCountRun(Facility, null);
            return func.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// A function from Run to a fixed NumericValue. Invoke never reads the Run, so a value v stored
    /// at construction comes back as v for the first run, the second run and every later one. The
    /// Serializable attribute lets formatters that honor it carry the Result field along.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantResultSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        /// <summary>
        /// The attribute hides this field from debugger variable views. It is public and mutable,
        /// so writing it after construction changes what later Invoke calls return.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NumericValue Result;

        /// <summary>
        /// The attribute marks the constructor as non-user code, so the debugger steps over it; the
        /// constructor only stores the value it receives.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantResultSimulation(NumericValue result)
        {
            this.Result = result;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            return Result;
        }
    }

    /// <summary>
    /// Evaluates a captured simulation of integer dynamics and converts the result into a
    /// NumericValue through LiftSamplingStatsDouble.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntDynamicsRunSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        /// <summary>
        /// The simulation evaluated on each Invoke. A null here makes Invoke throw a
        /// NullReferenceException at the first stage, before any lifting happens.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntDynamicsRunSimulation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> simulation)
        {
            this.Simulation = simulation;
        }

        /// <summary>
        /// Both stages receive the same Run. The stored simulation first produces a
        /// Dynamics&lt;int&gt; for r; the lifted Simulation&lt;NumericValue&gt; is then invoked
        /// with r as well, so the dynamics and its converted form belong to one run.
        /// </summary>
        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            global::Simulation.Qualeto.Dynamics<int> func = Simulation.Invoke.Invoke(r);
            // The helper receives only the dynamics and not the run, so any run-specific
            // evaluation of the converted value happens when func2 is invoked on the next line.
            global::Simulation.Qualeto.Simulation<NumericValue> func2 = global::QualetoInterop.Arithmetic.LiftSamplingStatsDouble(func);
            return func2.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// An argument-ignoring query: for any T0 value, Invoke returns FacilityModule.QueueCountStats
    /// for the captured facility, an Eventive of integer timing statistics. Because T0 is
    /// unconstrained, the same capture fits anywhere a function from some argument type to that
    /// Eventive is expected.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FacilityQueueCountStatsFunction<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.TimingStats<int>>>
    {
        /// <summary>
        /// The facility being queried; its items carry FSharpMap&lt;string, object&gt; values. The
        /// field is public, so replacing it changes the facility that later calls report on.
        /// </summary>
        public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FacilityQueueCountStatsFunction(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
        {
            Facility = facility;
        }

        /// <summary>
        /// x is never read, so calls with two different arguments both return a query on the same
        /// facility.
        /// </summary>
        public override global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.TimingStats<int>> Invoke(T0 x)
        {
            return global::Simulation.Qualeto.Blocks.FacilityModule.QueueCountStats(Facility);
        }
    }

    /// <summary>
    /// A Run-to-NumericValue adapter that reaches the captured facility's queue-count statistics
    /// through FacilityQueueCountStatsRun instead of calling FacilityModule directly.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FacilityBlockSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FacilityBlockSimulation(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
        {
            Facility = facility;
        }

        /// <summary>
        /// Builds the simulation with FacilityQueueCountStatsRun(Facility, null) and evaluates it
        /// with r. The Facility field goes to the helper as it stands, without a null check here.
        /// </summary>
        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            global::Simulation.Qualeto.Simulation<NumericValue> func = global::QualetoInterop.Arithmetic.FacilityQueueCountStatsRun(Facility, null);
            return func.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// Behaves like ConstantResultSimulation: Invoke returns the stored Result for each Run. It is
    /// a separate type with the same members, so the two are not interchangeable where a specific
    /// type is required.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantResultSimulationAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        /// <summary>
        /// Hidden from the debugger and writable at any time; the value held when Invoke runs is
        /// the one returned.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NumericValue Result;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantResultSimulationAlt(NumericValue result)
        {
            this.Result = result;
        }

        /// <summary>
        /// The Run argument is ignored.
        /// </summary>
        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            return Result;
        }
    }

    /// <summary>
    /// Evaluates a captured simulation of timing-statistics dynamics over integers and turns it
    /// into a NumericValue with ConvertDoubleDynamics.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TimingStatsDynamicsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>>> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal TimingStatsDynamicsSimulation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>>> simulation)
        {
            this.Simulation = simulation;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // First stage: running the stored simulation with r gives a
            // Dynamics<TimingStats<int>>. A null Simulation field throws here, before any
            // conversion.
            global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>> func = Simulation.Invoke.Invoke(r);
            // ConvertDoubleDynamics wraps the statistics dynamics into a simulation of
            // NumericValue. That simulation is then evaluated with the same r, so the statistics
            // are read for the run that produced them.
            global::Simulation.Qualeto.Simulation<NumericValue> func2 = global::QualetoInterop.Arithmetic.ConvertDoubleDynamics(func);
            return func2.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// An argument-ignoring query that returns FacilityModule.TotalWaitTime for the captured
    /// facility as an Eventive&lt;double&gt;; the T0 argument plays no part in the result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FacilityTotalWaitTimeFunction<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<double>>
    {
        public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FacilityTotalWaitTimeFunction(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
        {
            Facility = facility;
        }

        public override global::Simulation.Qualeto.Eventive<double> Invoke(T0 x)
        {
            // A new query is requested from FacilityModule on each call; no Eventive is stored in
            // this object.
            return global::Simulation.Qualeto.Blocks.FacilityModule.TotalWaitTime(Facility);
        }
    }

    /// <summary>
    /// A Run-to-NumericValue adapter for the captured facility's total wait time, built through
    /// FacilityTotalWaitTimeRun.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FacilityWaitSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FacilityWaitSimulation(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
        {
            Facility = facility;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // The helper gets the facility and null. The simulation it returns is evaluated at
            // once with r and is not kept between calls.
            global::Simulation.Qualeto.Simulation<NumericValue> func = global::QualetoInterop.Arithmetic.FacilityTotalWaitTimeRun(Facility, null);
            return func.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// Another constant adapter: the stored Result is returned for every Run, and r is never read.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantResultSimulationB : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        /// <summary>
        /// Public and hidden from debugger views; changes made after construction show up in the
        /// next Invoke.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NumericValue Result;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantResultSimulationB(NumericValue result)
        {
            this.Result = result;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            return Result;
        }
    }

    /// <summary>
    /// Evaluates a captured simulation of double-valued dynamics and lifts it into a NumericValue
    /// through LiftDynamics.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DoubleDynamicsRunSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<double>> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DoubleDynamicsRunSimulation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<double>> simulation)
        {
            this.Simulation = simulation;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // Running the stored simulation with r yields the Dynamics<double> that LiftDynamics
            // converts on the next line.
            global::Simulation.Qualeto.Dynamics<double> func = Simulation.Invoke.Invoke(r);
            // LiftDynamics returns a Simulation<NumericValue>. Its Invoke function is applied to
            // the same r, so one run supplies both the dynamics and its lifted value.
            global::Simulation.Qualeto.Simulation<NumericValue> func2 = global::QualetoInterop.Arithmetic.LiftDynamics(func);
            return func2.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// An argument-ignoring query that returns FacilityModule.WaitTime for the captured facility as
    /// an Eventive of double sampling statistics, whatever T0 value is passed.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FacilityWaitTimeStatsFunction<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.SamplingStats<double>>>
    {
        public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FacilityWaitTimeStatsFunction(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
        {
            Facility = facility;
        }

        public override global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.SamplingStats<double>> Invoke(T0 x)
        {
            // Only the captured Facility decides the result; x is discarded.
            return global::Simulation.Qualeto.Blocks.FacilityModule.WaitTime(Facility);
        }
    }

    /// <summary>
    /// A Run-to-NumericValue adapter for the captured facility's wait-time statistics, built
    /// through FacilityWaitTimeRun.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FacilityServiceSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FacilityServiceSimulation(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
        {
            Facility = facility;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // Builds the simulation with null as the second argument and evaluates it with r;
            // every call builds it again.
            global::Simulation.Qualeto.Simulation<NumericValue> func = global::QualetoInterop.Arithmetic.FacilityWaitTimeRun(Facility, null);
            return func.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// A constant adapter with the same behaviour as the other ConstantResultSimulation types: it
    /// ignores the Run and returns Result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantResultSimulationC : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NumericValue Result;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantResultSimulationC(NumericValue result)
        {
            this.Result = result;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            return Result;
        }
    }

    /// <summary>
    /// Evaluates a captured simulation of sampling-statistics dynamics and lifts it into a
    /// NumericValue. The helper name is the same as in DoubleDynamicsRunSimulation, but C# picks
    /// the LiftDynamics that accepts Dynamics&lt;SamplingStats&lt;double&gt;&gt; from the argument
    /// type.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SamplingStatsDynamicsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.SamplingStats<double>>> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SamplingStatsDynamicsSimulation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.SamplingStats<double>>> simulation)
        {
            this.Simulation = simulation;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // First stage: the stored simulation is run with r to get the sampling-statistics
            // dynamics.
            global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.SamplingStats<double>> func = Simulation.Invoke.Invoke(r);
            // Second stage: the lifted simulation is run with the same r, so the value returned
            // comes from one run from start to finish.
            global::Simulation.Qualeto.Simulation<NumericValue> func2 = global::QualetoInterop.Arithmetic.LiftDynamics(func);
            return func2.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// An argument-ignoring query that returns FacilityModule.TotalHoldingTime for the captured
    /// facility as an Eventive&lt;double&gt;.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FacilityTotalHoldingTimeFunction<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<double>>
    {
        public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FacilityTotalHoldingTimeFunction(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
        {
            Facility = facility;
        }

        public override global::Simulation.Qualeto.Eventive<double> Invoke(T0 x)
        {
            // x is ignored; calls with any argument ask for the same facility's total holding
            // time.
            return global::Simulation.Qualeto.Blocks.FacilityModule.TotalHoldingTime(Facility);
        }
    }

    /// <summary>
    /// A Run-to-NumericValue adapter for the captured facility's total holding time, built through
    /// FacilityTotalHoldingTimeRun.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FacilityHoldingSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FacilityHoldingSimulation(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
        {
            Facility = facility;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // Builds the simulation with FacilityTotalHoldingTimeRun(Facility, null) and evaluates
            // it with r; the facility is passed on as captured.
            global::Simulation.Qualeto.Simulation<NumericValue> func = global::QualetoInterop.Arithmetic.FacilityTotalHoldingTimeRun(Facility, null);
            return func.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// A constant adapter: Invoke returns the stored Result and never reads the Run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantResultSimulationD : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NumericValue Result;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantResultSimulationD(NumericValue result)
        {
            this.Result = result;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            return Result;
        }
    }

    /// <summary>
    /// Takes the same input type as DoubleDynamicsRunSimulation, a simulation of
    /// Dynamics&lt;double&gt;, but converts with WrapDoubleDynamics instead of LiftDynamics. The
    /// conversion wanted decides which of the two to construct.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DoubleDynamicsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<double>> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DoubleDynamicsSimulation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<double>> simulation)
        {
            this.Simulation = simulation;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // The Dynamics<double> for run r is produced first, since the wrapping helper needs a
            // dynamics value and not a simulation.
            global::Simulation.Qualeto.Dynamics<double> func = Simulation.Invoke.Invoke(r);
            // The wrapped simulation is evaluated with the same r on the next line, so the
            // dynamics and its NumericValue come from one run.
            global::Simulation.Qualeto.Simulation<NumericValue> func2 = global::QualetoInterop.Arithmetic.WrapDoubleDynamics(func);
            return func2.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// An argument-ignoring query that returns FacilityModule.HoldingTime for the captured facility
    /// as an Eventive of double sampling statistics.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FacilityHoldingTimeFunction<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.SamplingStats<double>>>
    {
        public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FacilityHoldingTimeFunction(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
        {
            Facility = facility;
        }

        public override global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.SamplingStats<double>> Invoke(T0 x)
        {
            // The T0 argument is discarded; only the captured Facility shapes the query.
            return global::Simulation.Qualeto.Blocks.FacilityModule.HoldingTime(Facility);
        }
    }

    /// <summary>
    /// A Run-to-NumericValue adapter for the captured facility's holding-time statistics, built
    /// through FacilityHoldingTimeRun.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FacilityFeedSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        public global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Facility;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FacilityFeedSimulation(global::Simulation.Qualeto.Blocks.Facility<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> facility)
        {
            Facility = facility;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // The helper receives the facility and null, and the simulation it returns is
            // evaluated immediately with r.
            global::Simulation.Qualeto.Simulation<NumericValue> func = global::QualetoInterop.Arithmetic.FacilityHoldingTimeRun(Facility, null);
            return func.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// A constant adapter: the stored Result comes back for each Run unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantResultSimulationE : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NumericValue Result;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantResultSimulationE(NumericValue result)
        {
            this.Result = result;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            return Result;
        }
    }

    /// <summary>
    /// Evaluates a captured simulation of sampling-statistics dynamics and converts it with
    /// WrapDoubleDynamics. SamplingStatsDynamicsSimulation takes the same input type but uses
    /// LiftDynamics, so the helper is the only difference between them.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SamplingStatsRunSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.SamplingStats<double>>> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SamplingStatsRunSimulation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.SamplingStats<double>>> simulation)
        {
            this.Simulation = simulation;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // Running the stored simulation with r gives the statistics dynamics. A null
            // Simulation field fails here with a NullReferenceException.
            global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.SamplingStats<double>> func = Simulation.Invoke.Invoke(r);
            // C# resolves WrapDoubleDynamics from the argument type
            // Dynamics<SamplingStats<double>>. The result is evaluated with the same r on the next
            // line.
            global::Simulation.Qualeto.Simulation<NumericValue> func2 = global::QualetoInterop.Arithmetic.WrapDoubleDynamics(func);
            return func2.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// An argument-ignoring query that returns StorageModule.Content for the captured storage as an
    /// Eventive&lt;int&gt;.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageContentFunction<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<int>>
    {
        /// <summary>
        /// The storage being queried. The field is public and reassignable, so later calls follow
        /// whatever value it holds when they run.
        /// </summary>
        public global::Simulation.Qualeto.Blocks.Storage Storage;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StorageContentFunction(global::Simulation.Qualeto.Blocks.Storage storage)
        {
            Storage = storage;
        }

        public override global::Simulation.Qualeto.Eventive<int> Invoke(T0 x)
        {
            // x is never read; each call asks StorageModule for the content of the same storage.
            return global::Simulation.Qualeto.Blocks.StorageModule.Content(Storage);
        }
    }

    /// <summary>
    /// A Run-to-NumericValue adapter for the captured storage's content, built through
    /// StorageContentRun with null as the second argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        public global::Simulation.Qualeto.Blocks.Storage Storage;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StorageSimulation(global::Simulation.Qualeto.Blocks.Storage storage)
        {
            Storage = storage;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // The simulation is built again on each call and evaluated with r, so nothing from an
            // earlier run is reused here.
            global::Simulation.Qualeto.Simulation<NumericValue> func = global::QualetoInterop.Arithmetic.StorageContentRun(Storage, null);
            return func.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// A constant adapter that returns Result for every Run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantResultSimulationF : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NumericValue Result;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantResultSimulationF(NumericValue result)
        {
            this.Result = result;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            return Result;
        }
    }

    /// <summary>
    /// Evaluates a captured simulation of integer dynamics and converts it with LiftDoubleValue.
    /// IntDynamicsRunSimulation takes the same input but uses LiftSamplingStatsDouble, and
    /// IntDynamicsCountSimulation uses LiftDoubleSample.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntDynamicsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntDynamicsSimulation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> simulation)
        {
            this.Simulation = simulation;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // First stage: the integer dynamics for run r.
            global::Simulation.Qualeto.Dynamics<int> func = Simulation.Invoke.Invoke(r);
            // LiftDoubleValue turns the integer dynamics into a simulation of NumericValue, which
            // is then run with the same r.
            global::Simulation.Qualeto.Simulation<NumericValue> func2 = global::QualetoInterop.Arithmetic.LiftDoubleValue(func);
            return func2.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// An argument-ignoring query that returns StorageModule.ContentStats for the captured storage
    /// as an Eventive of integer timing statistics.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageContentStatsFunction<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.TimingStats<int>>>
    {
        public global::Simulation.Qualeto.Blocks.Storage Storage;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StorageContentStatsFunction(global::Simulation.Qualeto.Blocks.Storage storage)
        {
            Storage = storage;
        }

        public override global::Simulation.Qualeto.Eventive<global::Simulation.Qualeto.TimingStats<int>> Invoke(T0 x)
        {
            // The T0 argument is discarded, so the result depends only on the Storage field.
            return global::Simulation.Qualeto.Blocks.StorageModule.ContentStats(Storage);
        }
    }

    /// <summary>
    /// A Run-to-NumericValue adapter for the captured storage's content statistics, built through
    /// StorageContentStatsRun.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageStartSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        public global::Simulation.Qualeto.Blocks.Storage Storage;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StorageStartSimulation(global::Simulation.Qualeto.Blocks.Storage storage)
        {
            Storage = storage;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // Builds the simulation with the storage and null, then evaluates it with r; a null
            // Storage field is passed on unchecked.
            global::Simulation.Qualeto.Simulation<NumericValue> func = global::QualetoInterop.Arithmetic.StorageContentStatsRun(Storage, null);
            return func.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// A constant adapter: Invoke returns Result whatever Run it gets.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantResultSimulationG : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NumericValue Result;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantResultSimulationG(NumericValue result)
        {
            this.Result = result;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            return Result;
        }
    }

    /// <summary>
    /// Evaluates a captured simulation of timing-statistics dynamics over integers and lifts it
    /// with LiftSamplingStatsDouble. TimingStatsDynamicsSimulation takes the same input type but
    /// converts with ConvertDoubleDynamics.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TimingStatsRunSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>>> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal TimingStatsRunSimulation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>>> simulation)
        {
            this.Simulation = simulation;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // The stored simulation is run with r to produce the timing-statistics dynamics.
            global::Simulation.Qualeto.Dynamics<global::Simulation.Qualeto.TimingStats<int>> func = Simulation.Invoke.Invoke(r);
            // C# selects the LiftSamplingStatsDouble that accepts Dynamics<TimingStats<int>>;
            // IntDynamicsRunSimulation calls the one that accepts Dynamics<int>. The result is run
            // with the same r.
            global::Simulation.Qualeto.Simulation<NumericValue> func2 = global::QualetoInterop.Arithmetic.LiftSamplingStatsDouble(func);
            return func2.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// An argument-ignoring query that returns StorageModule.UseCount for the captured storage as
    /// an Eventive&lt;int&gt;.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageUseCountFunction<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<int>>
    {
        public global::Simulation.Qualeto.Blocks.Storage Storage;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StorageUseCountFunction(global::Simulation.Qualeto.Blocks.Storage storage)
        {
            Storage = storage;
        }

        public override global::Simulation.Qualeto.Eventive<int> Invoke(T0 x)
        {
            // x is ignored; every call targets the same storage's use count.
            return global::Simulation.Qualeto.Blocks.StorageModule.UseCount(Storage);
        }
    }

    /// <summary>
    /// A Run-to-NumericValue adapter for the captured storage's use count, built through
    /// StorageUseCountRun.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageReleaseSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        public global::Simulation.Qualeto.Blocks.Storage Storage;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StorageReleaseSimulation(global::Simulation.Qualeto.Blocks.Storage storage)
        {
            Storage = storage;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // The helper receives the storage and null, and its simulation is evaluated right away
            // with r.
            global::Simulation.Qualeto.Simulation<NumericValue> func = global::QualetoInterop.Arithmetic.StorageUseCountRun(Storage, null);
            return func.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// A constant adapter that returns the stored Result and never reads the Run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantResultSimulationH : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NumericValue Result;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantResultSimulationH(NumericValue result)
        {
            this.Result = result;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            return Result;
        }
    }

    /// <summary>
    /// Evaluates a captured simulation of integer dynamics and converts it with LiftDoubleSample,
    /// the third integer conversion in this class alongside LiftDoubleValue and
    /// LiftSamplingStatsDouble.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntDynamicsCountSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> Simulation;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntDynamicsCountSimulation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> simulation)
        {
            this.Simulation = simulation;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // The integer dynamics for run r are computed first.
            global::Simulation.Qualeto.Dynamics<int> func = Simulation.Invoke.Invoke(r);
            // LiftDoubleSample wraps the dynamics into a simulation of NumericValue, evaluated
            // with the same r on the next line.
            global::Simulation.Qualeto.Simulation<NumericValue> func2 = global::QualetoInterop.Arithmetic.LiftDoubleSample(func);
            return func2.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// An argument-ignoring query that returns StorageModule.UsedContent for the captured storage
    /// as an Eventive&lt;int&gt;.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageUsedContentFunction<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Eventive<int>>
    {
        public global::Simulation.Qualeto.Blocks.Storage Storage;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StorageUsedContentFunction(global::Simulation.Qualeto.Blocks.Storage storage)
        {
            Storage = storage;
        }

        public override global::Simulation.Qualeto.Eventive<int> Invoke(T0 x)
        {
            // The T0 value is not read; the Storage field alone sets the query.
            return global::Simulation.Qualeto.Blocks.StorageModule.UsedContent(Storage);
        }
    }

    /// <summary>
    /// A Run-to-NumericValue adapter for the captured storage's used content, built through
    /// StorageUsedContentRun.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StorageRequestSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        public global::Simulation.Qualeto.Blocks.Storage Storage;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StorageRequestSimulation(global::Simulation.Qualeto.Blocks.Storage storage)
        {
            Storage = storage;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            // The simulation is built with the storage and null and evaluated with r, again on
            // every call.
            global::Simulation.Qualeto.Simulation<NumericValue> func = global::QualetoInterop.Arithmetic.StorageUsedContentRun(Storage, null);
            return func.Invoke.Invoke(r);
        }
    }

    /// <summary>
    /// A constant adapter: Invoke returns Result for any Run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantResultSimulationI : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NumericValue Result;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantResultSimulationI(NumericValue result)
        {
            this.Result = result;
        }

        public override NumericValue Invoke(global::Simulation.Qualeto.Run r)
        {
            return Result;
        }
    }

    [global::System.Serializable]
    internal sealed partial class IntDynamicSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, NumericValue>
    {
        /// <summary>
        /// The captured simulation of integer dynamics. It is hidden from the debugger, and like
        /// the other fields here it is public and can be replaced after construction.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> Simulation;

        /// <summary>
        /// Stores the given simulation without checking it, so a null argument leaves the field
        /// null.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntDynamicSimulation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Dynamics<int>> simulation)
        {
            this.Simulation = simulation;
        }
    }
}
