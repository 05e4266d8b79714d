using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop {

    public static partial class Arithmetic {

        /// <summary>
        /// Returns the same result for every simulation run.
        /// </summary>
        internal sealed partial class ConstantEmptyRun : FSharpFunc<Run, NumericValue> {
            internal ConstantEmptyRun(NumericValue result) {
                this.Result = result;
            }
            /// <summary>
            /// The run is ignored. Every run, including repeated and parallel ones, gets the value
            /// stored at construction.
            /// </summary>
            public override NumericValue Invoke(Run run) {
                return this.Result;
            }
        }

        /// <summary>
        /// Runs the integer dynamics and returns its value in the simulation run.
        /// </summary>
        internal sealed class IntDynamicsRunner : FSharpFunc<Run, NumericValue> {
            public Simulation<Dynamics<int>> Source;
            internal IntDynamicsRunner(Simulation<Dynamics<int>> source) {
                this.Source = source;
            }
            public override NumericValue Invoke(Run run) {
                // The source is run first to obtain the dynamics for this run; the lifted
                // simulation is then run with the same run, so both steps see one run and its
                // parameters.
                Dynamics<int> dynamics = this.Source.Invoke.Invoke(run);
                // A new lifted simulation is built on every call, so nothing is cached between
                // runs.
                Simulation<NumericValue> simulation = LiftIntMin(dynamics);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns the rate of the transacts counter.
        /// </summary>
        internal sealed class TransactCounterRateEvent<T> : FSharpFunc<T, Eventive<double>> {
            /// <summary>
            /// This field is public and mutable. A counter assigned after construction is used by
            /// every later call.
            /// </summary>
            public TransactCounter Counter;
            internal TransactCounterRateEvent(TransactCounter counter) {
                this.Counter = counter;
            }
            /// <summary>
            /// The input is ignored; the type parameter exists only so this can stand wherever a
            /// function from any input to an event is expected. The rate is not computed here: the
            /// returned event computes it when it is run, at that event's time.
            /// </summary>
            public override Eventive<double> Invoke(T input) {
                return TransactCounterModule.Rate(this.Counter);
            }
        }

        /// <summary>
        /// Returns the value of the transacts counter in the simulation run.
        /// </summary>
        internal sealed class TransactCounterRunner : FSharpFunc<Run, NumericValue> {
            public TransactCounter Counter;
            internal TransactCounterRunner(TransactCounter counter) {
                this.Counter = counter;
            }
            /// <summary>
            /// A new simulation is built on each call and run at once with the given run, so each
            /// run reads the counter's value for that run.
            /// </summary>
            public override NumericValue Invoke(Run run) {
                Simulation<NumericValue> simulation = TransactCounterSimulation(this.Counter, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns the same result for every simulation run.
        /// </summary>
        internal sealed class ConstantRunOne : FSharpFunc<Run, NumericValue> {
            public NumericValue Value;
            internal ConstantRunOne(NumericValue value) {
                this.Value = value;
            }
            /// <summary>
            /// The run is ignored, so every run gets the same stored value. The field is public,
            /// and reassigning it changes the value for later runs.
            /// </summary>
            public override NumericValue Invoke(Run run) {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs the real dynamics and returns its value in the simulation run.
        /// </summary>
        internal sealed class DoubleDynamicsRunner : FSharpFunc<Run, NumericValue> {
            public Simulation<Dynamics<double>> Source;
            internal DoubleDynamicsRunner(Simulation<Dynamics<double>> source) {
                this.Source = source;
            }
            public override NumericValue Invoke(Run run) {
                // Both steps use the same run, so the dynamics read here belongs to the run whose
                // result is returned.
                Dynamics<double> dynamics = this.Source.Invoke.Invoke(run);
                Simulation<NumericValue> simulation = LiftDoubleTotal(dynamics);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The initial value of the integer reference.
        /// </summary>
        internal sealed class IntRefInitialValue : FSharpFunc<Ref<int>, int> {
            internal IntRefInitialValue() {
            }
            /// <summary>
            /// This returns the value the reference was created with, not its current value, so
            /// later writes do not affect it.
            /// </summary>
            public override int Invoke(Ref<int> reference) {
                return RefModule.InitialValue<int>(reference);
            }
            /// <summary>
            /// The function keeps no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly IntRefInitialValue Instance = new IntRefInitialValue();
        }

        /// <summary>
        /// The initial value of the real reference.
        /// </summary>
        internal sealed class DoubleRefInitialValue : FSharpFunc<Ref<double>, double> {
            internal DoubleRefInitialValue() {
            }
            /// <summary>
            /// This returns the value the reference was created with, not its current value.
            /// </summary>
            public override double Invoke(Ref<double> reference) {
                return RefModule.InitialValue<double>(reference);
            }
            /// <summary>
            /// The function has no state, so a single shared instance is enough.
            /// </summary>
            internal static readonly DoubleRefInitialValue Instance = new DoubleRefInitialValue();
        }

        /// <summary>
        /// The initial value of the reference to integer sampling statistics.
        /// </summary>
        internal sealed class IntSamplingStatsRefInitialValue : FSharpFunc<Ref<SamplingStats<int>>, SamplingStats<int>> {
            internal IntSamplingStatsRefInitialValue() {
            }
            /// <summary>
            /// This returns the statistics the reference started with, whatever has been written to
            /// it since.
            /// </summary>
            public override SamplingStats<int> Invoke(Ref<SamplingStats<int>> reference) {
                return RefModule.InitialValue<SamplingStats<int>>(reference);
            }
            /// <summary>
            /// The function has no state, so a single shared instance is enough.
            /// </summary>
            internal static readonly IntSamplingStatsRefInitialValue Instance = new IntSamplingStatsRefInitialValue();
        }

        /// <summary>
        /// The initial value of the reference to real sampling statistics.
        /// </summary>
        internal sealed class DoubleSamplingStatsRefInitialValue : FSharpFunc<Ref<SamplingStats<double>>, SamplingStats<double>> {
            internal DoubleSamplingStatsRefInitialValue() {
            }
            /// <summary>
            /// This returns the statistics the reference started with, whatever has been written to
            /// it since.
            /// </summary>
            public override SamplingStats<double> Invoke(Ref<SamplingStats<double>> reference) {
                return RefModule.InitialValue<SamplingStats<double>>(reference);
            }
            /// <summary>
            /// The function has no state, so a single shared instance is enough.
            /// </summary>
            internal static readonly DoubleSamplingStatsRefInitialValue Instance = new DoubleSamplingStatsRefInitialValue();
        }

        /// <summary>
        /// The initial value of the reference to integer timing statistics.
        /// </summary>
        internal sealed class IntTimingStatsRefInitialValue : FSharpFunc<Ref<TimingStats<int>>, TimingStats<int>> {
            internal IntTimingStatsRefInitialValue() {
            }
            /// <summary>
            /// This returns the timing statistics the reference started with, not the current ones.
            /// </summary>
            public override TimingStats<int> Invoke(Ref<TimingStats<int>> reference) {
                return RefModule.InitialValue<TimingStats<int>>(reference);
            }
            /// <summary>
            /// The function has no state, so a single shared instance is enough.
            /// </summary>
            internal static readonly IntTimingStatsRefInitialValue Instance = new IntTimingStatsRefInitialValue();
        }

        /// <summary>
        /// The initial value of the reference to real timing statistics.
        /// </summary>
        internal sealed class DoubleTimingStatsRefInitialValue : FSharpFunc<Ref<TimingStats<double>>, TimingStats<double>> {
            internal DoubleTimingStatsRefInitialValue() {
            }
            /// <summary>
            /// This returns the timing statistics the reference started with, not the current ones.
            /// </summary>
            public override TimingStats<double> Invoke(Ref<TimingStats<double>> reference) {
                return RefModule.InitialValue<TimingStats<double>>(reference);
            }
            /// <summary>
            /// The function has no state, so a single shared instance is enough.
            /// </summary>
            internal static readonly DoubleTimingStatsRefInitialValue Instance = new DoubleTimingStatsRefInitialValue();
        }

        /// <summary>
        /// Reads the value of the integer reference.
        /// </summary>
        internal sealed class IntRefReadEvent<T> : FSharpFunc<T, Eventive<int>> {
            /// <summary>
            /// This field is public and mutable. Replacing the reference after construction changes
            /// which value later events read.
            /// </summary>
            public Ref<int> Reference;
            internal IntRefReadEvent(Ref<int> reference) {
                this.Reference = reference;
            }
            /// <summary>
            /// The input is ignored. Invoking only builds the event, and the reference is read when
            /// that event is run, so the value is the one current at that event time, not at the
            /// time of this call.
            /// </summary>
            public override Eventive<int> Invoke(T input) {
                return RefModule.Read<int>(this.Reference);
            }
        }

        /// <summary>
        /// Reads the value of the real reference.
        /// </summary>
        internal sealed class DoubleRefReadEvent<T> : FSharpFunc<T, Eventive<double>> {
            public Ref<double> Reference;
            internal DoubleRefReadEvent(Ref<double> reference) {
                this.Reference = reference;
            }
            /// <summary>
            /// The read is deferred to when the returned event is run, and the input is unused.
            /// </summary>
            public override Eventive<double> Invoke(T input) {
                return RefModule.Read<double>(this.Reference);
            }
        }

        /// <summary>
        /// Reads the value of the reference to integer sampling statistics.
        /// </summary>
        internal sealed class IntSamplingStatsRefReadEvent<T> : FSharpFunc<T, Eventive<SamplingStats<int>>> {
            public Ref<SamplingStats<int>> Reference;
            internal IntSamplingStatsRefReadEvent(Ref<SamplingStats<int>> reference) {
                this.Reference = reference;
            }
            /// <summary>
            /// The statistics are read when the event is run, and the input is unused.
            /// </summary>
            public override Eventive<SamplingStats<int>> Invoke(T input) {
                return RefModule.Read<SamplingStats<int>>(this.Reference);
            }
        }

        /// <summary>
        /// Reads the value of the reference to real sampling statistics.
        /// </summary>
        internal sealed class DoubleSamplingStatsRefReadEvent<T> : FSharpFunc<T, Eventive<SamplingStats<double>>> {
            public Ref<SamplingStats<double>> Reference;
            internal DoubleSamplingStatsRefReadEvent(Ref<SamplingStats<double>> reference) {
                this.Reference = reference;
            }
            /// <summary>
            /// The statistics are read when the event is run, and the input is unused.
            /// </summary>
            public override Eventive<SamplingStats<double>> Invoke(T input) {
                return RefModule.Read<SamplingStats<double>>(this.Reference);
            }
        }

        /// <summary>
        /// Reads the value of the reference to integer timing statistics.
        /// </summary>
        internal sealed class IntTimingStatsRefReadEvent<T> : FSharpFunc<T, Eventive<TimingStats<int>>> {
            public Ref<TimingStats<int>> Reference;
            internal IntTimingStatsRefReadEvent(Ref<TimingStats<int>> reference) {
                this.Reference = reference;
            }
            /// <summary>
            /// The statistics are read when the event is run, and the input is unused.
            /// </summary>
            public override Eventive<TimingStats<int>> Invoke(T input) {
                return RefModule.Read<TimingStats<int>>(this.Reference);
            }
        }

        /// <summary>
        /// Reads the value of the reference to real timing statistics.
        /// </summary>
        internal sealed class DoubleTimingStatsRefReadEvent<T> : FSharpFunc<T, Eventive<TimingStats<double>>> {
            public Ref<TimingStats<double>> Reference;
            internal DoubleTimingStatsRefReadEvent(Ref<TimingStats<double>> reference) {
                this.Reference = reference;
            }
            /// <summary>
            /// The statistics are read when the event is run, and the input is unused.
            /// </summary>
            public override Eventive<TimingStats<double>> Invoke(T input) {
                return RefModule.Read<TimingStats<double>>(this.Reference);
            }
        }

        /// <summary>
        /// Returns the value behind the handle in the simulation run.
        /// </summary>
        internal sealed class EntitySourceRunner : FSharpFunc<Run, NumericValue> {
            public BlockHandle Source;
            internal EntitySourceRunner(BlockHandle source) {
                this.Source = source;
            }
            public override NumericValue Invoke(Run run) {
                // A new simulation over the handle is built on each call and run with the given
                // run.
                Simulation<NumericValue> simulation = ReadRefSimulation(this.Source, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns the same result for every simulation run.
        /// </summary>
        internal sealed class ConstantRunTwo : FSharpFunc<Run, NumericValue> {
            public NumericValue Value;
            internal ConstantRunTwo(NumericValue value) {
                this.Value = value;
            }
            /// <summary>
            /// The run is ignored, so every run gets the same stored value.
            /// </summary>
            public override NumericValue Invoke(Run run) {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs the integer dynamics and returns its value in the simulation run.
        /// </summary>
        internal sealed class IntDynamicsBinder2 : FSharpFunc<Run, NumericValue> {
            public Simulation<Dynamics<int>> Source;
            internal IntDynamicsBinder2(Simulation<Dynamics<int>> source) {
                this.Source = source;
            }
            public override NumericValue Invoke(Run run) {
                // The source is evaluated within this run before lifting, and the result is
                // produced by running the lifted simulation with that same run.
                Dynamics<int> dynamics = this.Source.Invoke.Invoke(run);
                Simulation<NumericValue> simulation = LiftIntCountDelayed(dynamics);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns the same result for every simulation run.
        /// </summary>
        internal sealed class ConstantRunThree : FSharpFunc<Run, NumericValue> {
            public NumericValue Value;
            internal ConstantRunThree(NumericValue value) {
                this.Value = value;
            }
            /// <summary>
            /// The run is ignored, so every run gets the same stored value.
            /// </summary>
            public override NumericValue Invoke(Run run) {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs the real dynamics and returns its value in the simulation run.
        /// </summary>
        internal sealed class DoubleDynamicsBinder : FSharpFunc<Run, NumericValue> {
            public Simulation<Dynamics<double>> Source;
            internal DoubleDynamicsBinder(Simulation<Dynamics<double>> source) {
                this.Source = source;
            }
            public override NumericValue Invoke(Run run) {
                // The dynamics comes from this run, and the lifted simulation is run with the same
                // run object.
                Dynamics<double> dynamics = this.Source.Invoke.Invoke(run);
                Simulation<NumericValue> simulation = LiftDoubleMean(dynamics);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns the same result for every simulation run.
        /// </summary>
        internal sealed class ConstantRunFour : FSharpFunc<Run, NumericValue> {
            public NumericValue Value;
            internal ConstantRunFour(NumericValue value) {
                this.Value = value;
            }
            /// <summary>
            /// The run is ignored, so every run gets the same stored value.
            /// </summary>
            public override NumericValue Invoke(Run run) {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs the dynamics of integer sampling statistics and returns its value in the simulation run.
        /// </summary>
        internal sealed class IntSamplingStatsDynamicsBinder : FSharpFunc<Run, NumericValue> {
            public Simulation<Dynamics<SamplingStats<int>>> Source;
            internal IntSamplingStatsDynamicsBinder(Simulation<Dynamics<SamplingStats<int>>> source) {
                this.Source = source;
            }
            public override NumericValue Invoke(Run run) {
                // Both the source and the lifted simulation are run with one run, so the
                // statistics belong to that run.
                Dynamics<SamplingStats<int>> dynamics = this.Source.Invoke.Invoke(run);
                Simulation<NumericValue> simulation = LiftDynamics(dynamics);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns the same result for every simulation run.
        /// </summary>
        internal sealed class ConstantRunFive : FSharpFunc<Run, NumericValue> {
            public NumericValue Value;
            internal ConstantRunFive(NumericValue value) {
                this.Value = value;
            }
            /// <summary>
            /// The run is ignored, so every run gets the same stored value.
            /// </summary>
            public override NumericValue Invoke(Run run) {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs the dynamics of real sampling statistics and returns its value in the simulation run.
        /// </summary>
        internal sealed class DoubleSamplingStatsDynamicsBinder : FSharpFunc<Run, NumericValue> {
            public Simulation<Dynamics<SamplingStats<double>>> Source;
            internal DoubleSamplingStatsDynamicsBinder(Simulation<Dynamics<SamplingStats<double>>> source) {
                this.Source = source;
            }
            public override NumericValue Invoke(Run run) {
                // The dynamics is obtained and consumed within the same run.
                Dynamics<SamplingStats<double>> dynamics = this.Source.Invoke.Invoke(run);
                Simulation<NumericValue> simulation = LiftDoubleTotal(dynamics);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns the same result for every simulation run.
        /// </summary>
        internal sealed class ConstantRunSix : FSharpFunc<Run, NumericValue> {
            public NumericValue Value;
            internal ConstantRunSix(NumericValue value) {
                this.Value = value;
            }
            /// <summary>
            /// The run is ignored, so every run gets the same stored value.
            /// </summary>
            public override NumericValue Invoke(Run run) {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs the dynamics of integer timing statistics and returns its value in the simulation run.
        /// </summary>
        internal sealed class IntTimingStatsDynamicsBinder : FSharpFunc<Run, NumericValue> {
            public Simulation<Dynamics<TimingStats<int>>> Source;
            internal IntTimingStatsDynamicsBinder(Simulation<Dynamics<TimingStats<int>>> source) {
                this.Source = source;
            }
            public override NumericValue Invoke(Run run) {
                // The source is run first, then the lifted simulation with the same run.
                Dynamics<TimingStats<int>> dynamics = this.Source.Invoke.Invoke(run);
                Simulation<NumericValue> simulation = CountIntDynamics(dynamics);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns the same result for every simulation run.
        /// </summary>
        internal sealed class ConstantRunSeven : FSharpFunc<Run, NumericValue> {
            public NumericValue Value;
            internal ConstantRunSeven(NumericValue value) {
                this.Value = value;
            }
            /// <summary>
            /// The run is ignored, so every run gets the same stored value.
            /// </summary>
            public override NumericValue Invoke(Run run) {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs the dynamics of real timing statistics and returns its value in the simulation run.
        /// </summary>
        internal sealed class DoubleTimingStatsDynamicsBinder : FSharpFunc<Run, NumericValue> {
            public Simulation<Dynamics<TimingStats<double>>> Source;
            internal DoubleTimingStatsDynamicsBinder(Simulation<Dynamics<TimingStats<double>>> source) {
                this.Source = source;
            }
            public override NumericValue Invoke(Run run) {
                // The dynamics comes from this run, and the lifted simulation is run with the same
                // run object.
                Dynamics<TimingStats<double>> dynamics = this.Source.Invoke.Invoke(run);
                Simulation<NumericValue> simulation = LiftDynamics(dynamics);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns the same result for every simulation run.
        /// </summary>
        internal sealed class ConstantRunEight : FSharpFunc<Run, NumericValue> {
            public NumericValue Value;
            internal ConstantRunEight(NumericValue value) {
                this.Value = value;
            }
            /// <summary>
            /// The run is ignored, so every run gets the same stored value.
            /// </summary>
            public override NumericValue Invoke(Run run) {
                return this.Value;
            }
        }
    }
}
