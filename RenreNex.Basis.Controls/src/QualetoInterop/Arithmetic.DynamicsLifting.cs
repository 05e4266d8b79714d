/*
 * Bridges simulation values and the NumericValue wrapper in both directions.
 * ReferenceComputationChangedExpression turns a Ref-bearing BlockHandle into a wrapped change
 * signal. CombineValues folds an array of NumericValues to choose one of nineteen reducers by tag,
 * then converts every element to that reducer's input type. The remaining methods lift a Dynamics
 * value (or a BlockHandle) into a Simulation<NumericValue> by boxing it, wrapping it as a Cell and
 * a NumericValue, and handing it to a per-method outcome class. The methods share no state and
 * need no call order.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>
        /// Only handle tags 6 to 11 are accepted, one per Ref element type: int, double, and
        /// SamplingStats and TimingStats of each. Any other tag raises NumericException. For
        /// example, a handle with tag 8 is cast to IntSamplingStatsRefComputation, and its
        /// Ref&lt;SamplingStats&lt;int&gt;&gt; goes to ChangedMap.
        /// </summary>
        internal static NumericValue ReferenceComputationChangedExpression(NumericValue value) {
            // AsBlockHandle turns the NumericValue into a handle; its Tag alone selects the branch
            // below.
            BlockHandle handle = AsBlockHandle(value);
            // Declared without a value: each non-throwing branch assigns it exactly once, and the
            // default branch throws, so the compiler accepts its use after the switch.
            Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<FSharpMap<string, object>>> changed;
            switch (handle.Tag) {
                case 6: {
                    // The cast matches the tag checked by this case. If the tag-to-subclass
                    // pairing changes elsewhere, every cast here must move with it.
                    BlockHandle.IntRefCell cell = (BlockHandle.IntRefCell)handle;
                    Boxed<Simulation.Qualeto.Ref<int>> boxed = cell.Reference;
                    // Reference holds the Ref in a Boxed wrapper; GetScalar, given the exact
                    // Ref<int> type argument, yields the Ref passed on.
                    Simulation.Qualeto.Ref<int> reference = ArrayOps.GetScalar<Simulation.Qualeto.Ref<int>>(boxed);
                    // ChangedMap is called with the concrete element type. Every branch produces
                    // the same signal type, so all branches can share the single wrapping step
                    // after the switch.
                    changed = Simulation.Qualeto.RefExtraModule.ChangedMap<int>(reference);
                    break;
                }
                case 7: {
                    BlockHandle.DoubleRefCell cell = (BlockHandle.DoubleRefCell)handle;
                    Boxed<Simulation.Qualeto.Ref<double>> boxed = cell.Reference;
                    Simulation.Qualeto.Ref<double> reference = ArrayOps.GetScalar<Simulation.Qualeto.Ref<double>>(boxed);
                    changed = Simulation.Qualeto.RefExtraModule.ChangedMap<double>(reference);
                    break;
                }
                case 8: {
                    BlockHandle.IntSamplingStatsRefComputation cell = (BlockHandle.IntSamplingStatsRefComputation)handle;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> boxed = cell.Reference;
                    Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>> reference = ArrayOps.GetScalar<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>(boxed);
                    changed = Simulation.Qualeto.RefExtraModule.ChangedMap<Simulation.Qualeto.SamplingStats<int>>(reference);
                    break;
                }
                case 9: {
                    BlockHandle.DoubleSamplingStatsRefComputation cell = (BlockHandle.DoubleSamplingStatsRefComputation)handle;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> boxed = cell.Reference;
                    Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>> reference = ArrayOps.GetScalar<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>(boxed);
                    changed = Simulation.Qualeto.RefExtraModule.ChangedMap<Simulation.Qualeto.SamplingStats<double>>(reference);
                    break;
                }
                case 10: {
                    BlockHandle.IntTimingStatsRefComputation cell = (BlockHandle.IntTimingStatsRefComputation)handle;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> boxed = cell.Reference;
                    Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>> reference = ArrayOps.GetScalar<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>(boxed);
                    changed = Simulation.Qualeto.RefExtraModule.ChangedMap<Simulation.Qualeto.TimingStats<int>>(reference);
                    break;
                }
                case 11: {
                    BlockHandle.DoubleTimingStatsRefComputation cell = (BlockHandle.DoubleTimingStatsRefComputation)handle;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> boxed = cell.Reference;
                    Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>> reference = ArrayOps.GetScalar<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>(boxed);
                    changed = Simulation.Qualeto.RefExtraModule.ChangedMap<Simulation.Qualeto.TimingStats<double>>(reference);
                    break;
                }
                // Tags outside 6 to 11 cover handles that carry no Ref, so no change signal can be
                // built for them.
                default: {
                    NumericException error = new NumericException("Expected the Ref<_> entity");
                    throw error;
                }
            }
            // The signal is boxed, turned into an AwaitSignal, and wrapped as a NumericValue, so
            // callers receive the same wrapper type they passed in.
            return NumericValue.Wrap(AwaitSignal.Create(Boxed<Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<FSharpMap<string, object>>>>.Create(changed)));
        }
        /// <summary>
        /// Uses a left fold over values with CombineResults only to compute a combined tag, then
        /// rebuilds the typed array from the original values, not from the fold result. For three
        /// values, acc = combine(combine(v0, v1), v2); if acc.Tag is 3, all three go through
        /// AsIntCell into a Cell&lt;int&gt;[3], which ReduceChoiceArray&lt;int&gt; receives along
        /// with count. The unit parameter is not read.
        /// </summary>
        internal static NumericValue CombineValues(int count, NumericValue[] values, Microsoft.FSharp.Core.Unit unit) {
            // Adapt gives the F# function a two-argument Invoke, so each fold step is one call
            // instead of two curried applications.
            Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue> combine = Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>.Adapt(CombineResults.Instance);
            // Null and empty input are rejected before the fold because values[0] seeds the
            // accumulator. The messages and the "array" parameter name follow the F# array
            // functions' conventions.
            if (values == null) {
                throw new System.ArgumentNullException("array");
            }
            if (values.Length == 0) {
                throw new System.ArgumentException(Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
            }
            // With a single element the loop body never runs, so the element's own tag picks the
            // reducer.
            NumericValue acc = values[0];
            for (int index = 1; index < values.Length; index = index + 1) {
                acc = combine.Invoke(acc, values[index]);
            }
            // Tags 1 to 8 each reduce typed Cells through the same ReduceChoiceArray, specialised
            // per element type. Tags 9 to 18 each go to their own combiner. If the combined tag
            // names one kind while some element is of another, that element's As* conversion is
            // what encounters the mismatch.
            switch (acc.Tag) {
                case 1: {
                    Cell<bool>[] cells = MapValues<Cell<bool>>(values, AsBoolCell);
                    return NumericValue.Wrap(ClosureFactory.ReduceChoiceArray<bool>(count, cells));
                }
                case 2: {
                    Cell<string>[] cells = MapValues<Cell<string>>(values, AsStringCell);
                    return NumericValue.Wrap(ClosureFactory.ReduceChoiceArray<string>(count, cells));
                }
                case 3: {
                    Cell<int>[] cells = MapValues<Cell<int>>(values, AsIntCell);
                    return NumericValue.Wrap(ClosureFactory.ReduceChoiceArray<int>(count, cells));
                }
                case 4: {
                    Cell<double>[] cells = MapValues<Cell<double>>(values, AsDoubleCell);
                    return NumericValue.Wrap(ClosureFactory.ReduceChoiceArray<double>(count, cells));
                }
                case 5: {
                    Cell<Simulation.Qualeto.SamplingStats<int>>[] cells = MapValues<Cell<Simulation.Qualeto.SamplingStats<int>>>(values, AsIntSamplingStatsCell);
                    return NumericValue.Wrap(ClosureFactory.ReduceChoiceArray<Simulation.Qualeto.SamplingStats<int>>(count, cells));
                }
                case 6: {
                    Cell<Simulation.Qualeto.SamplingStats<double>>[] cells = MapValues<Cell<Simulation.Qualeto.SamplingStats<double>>>(values, AsDoubleSamplingStatsCell);
                    return NumericValue.Wrap(ClosureFactory.ReduceChoiceArray<Simulation.Qualeto.SamplingStats<double>>(count, cells));
                }
                case 7: {
                    Cell<Simulation.Qualeto.TimingStats<int>>[] cells = MapValues<Cell<Simulation.Qualeto.TimingStats<int>>>(values, AsIntTimingStatsCell);
                    return NumericValue.Wrap(ClosureFactory.ReduceChoiceArray<Simulation.Qualeto.TimingStats<int>>(count, cells));
                }
                case 8: {
                    Cell<Simulation.Qualeto.TimingStats<double>>[] cells = MapValues<Cell<Simulation.Qualeto.TimingStats<double>>>(values, AsDoubleTimingStatsCell);
                    return NumericValue.Wrap(ClosureFactory.ReduceChoiceArray<Simulation.Qualeto.TimingStats<double>>(count, cells));
                }
                // From here on, each tag uses a combiner of its own kind rather than
                // ReduceChoiceArray, but all receive the same count and a converted array of the
                // same length as values.
                case 9: {
                    Cell2[] tables = MapValues<Cell2>(values, AsCell2);
                    return NumericValue.Wrap(LookupTableOps.ZipTables(count, tables));
                }
                case 10: {
                    FloatConverter[] ranges = MapValues<FloatConverter>(values, AsFloatConverter);
                    return NumericValue.Wrap(RangeOperations.Combine(count, ranges));
                }
                case 11: {
                    BlockNode[] nodes = MapValues<BlockNode>(values, AsBlockNode);
                    return NumericValue.Wrap(ProcessBuilders.Sequence(count, nodes));
                }
                case 12: {
                    ProcessRef[] processes = MapValues<ProcessRef>(values, AsProcessRef);
                    return NumericValue.Wrap(BlockComposer.ChainAll(count, processes));
                }
                case 13: {
                    BlockSourceNode[] sources = MapValues<BlockSourceNode>(values, AsBlockSourceNode);
                    return NumericValue.Wrap(Pulser.Sequence(count, sources));
                }
                case 14: {
                    Dial[] dials = MapValues<Dial>(values, AsDial);
                    return NumericValue.Wrap(GeneratorBlocks.Chain(count, dials));
                }
                case 15: {
                    Matrix[] streams = MapValues<Matrix>(values, AsMatrix);
                    return NumericValue.Wrap(StreamFunctions.MergeArray(count, streams));
                }
                case 16: {
                    AwaitSignal[] signals = MapValues<AwaitSignal>(values, AsAwaitSignal);
                    return NumericValue.Wrap(SignalFunctions.MergeArray(count, signals));
                }
                case 17: {
                    HoldingTimeExpr[] expressions = MapValues<HoldingTimeExpr>(values, AsHoldingTimeExpr);
                    // BuildArrayAction takes a third argument, which is passed as null here; none
                    // of the other combiners take one.
                    return NumericValue.Wrap(Mapper.BuildArrayAction(count, expressions, null));
                }
                case 18: {
                    BlockHandle[] handles = MapValues<BlockHandle>(values, AsBlockHandle);
                    return NumericValue.Wrap(ModelFactory.CombineArray(count, handles));
                }
                // Catches tag 0 and any tag above 18. All values are then read as unit Cells, so
                // no case ends the switch without returning.
                default: {
                    Cell<Microsoft.FSharp.Core.Unit>[] cells = MapValues<Cell<Microsoft.FSharp.Core.Unit>>(values, AsUnitCell);
                    return NumericValue.Wrap(ClosureFactory.ReduceChoiceArray<Microsoft.FSharp.Core.Unit>(count, cells));
                }
            }
        }
        /// <summary>
        /// Converts each element in order with convert, keeping positions, so index i of the result
        /// comes from values[i]. This must stay order-preserving, because the reducers receive
        /// parallel arrays.
        /// </summary>
        private static T[] MapValues<T>(NumericValue[] values, System.Func<NumericValue, T> convert) {
            if (values == null) {
                throw new System.ArgumentNullException("array");
            }
            // An empty input returns the shared Array.Empty<T>() instead of a new array. The loop
            // then never runs, and the result must not be written to. A length of 2 allocates a
            // new T[2].
            T[] result = values.Length == 0 ? System.Array.Empty<T>() : new T[values.Length];
            for (int index = 0; index < result.Length; index = index + 1) {
                // A failure in convert for any element propagates at once, leaving the partly
                // filled array unreturned.
                result[index] = convert(values[index]);
            }
            return result;
        }
        /// <summary>
        /// Unlike the Lift methods below, the handle is wrapped directly as a NumericValue, without
        /// a Cell or Boxed layer.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> ToSimulation(BlockHandle handle) {
            NumericValue value = NumericValue.Wrap(handle);
            // ConstantOutcome receives the already built value; the Simulation is just a
            // constructor around that outcome object.
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantOutcome(value));
        }
        /// <summary>
        /// All the methods from here down share one shape: the Dynamics is boxed, placed in a Cell
        /// of the same element type, wrapped as a NumericValue, and given to an outcome class of
        /// its own. The same-named overloads are chosen at compile time by the Dynamics element
        /// type.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDynamics(Simulation.Qualeto.Dynamics<bool> dynamics) {
            // The Boxed and Cell layers keep the element type bool, so the value's tag matches the
            // bool Cell kind used by CombineValues.
            NumericValue value = NumericValue.Wrap(Cell<bool>.Create(Boxed<Simulation.Qualeto.Dynamics<bool>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new BoolLiftSimulation(value));
        }
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDynamics(Simulation.Qualeto.Dynamics<int> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Create(dynamics)));
            // This overload differs from its bool and double siblings only in the element type and
            // in passing the value to ConstantOutcomeThree.
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantOutcomeThree(value));
        }
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDynamics(Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantOutcomeFour(value));
        }
        /// <summary>
        /// The name does not pick the element type: this overload takes Dynamics&lt;int&gt;. Its
        /// body matches ConvertDoubleDynamics(Dynamics&lt;int&gt;) and several others except for
        /// the outcome class, ConstantOutcomeFive.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> WrapDoubleDynamics(Simulation.Qualeto.Dynamics<int> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantOutcomeFive(value));
        }
        internal static Simulation.Qualeto.Simulation<NumericValue> ConvertDoubleDynamics(Simulation.Qualeto.Dynamics<int> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantOutcomeSix(value));
        }
        /// <summary>
        /// The TimingStats&lt;int&gt; overload of WrapDoubleDynamics wraps the value as a
        /// Cell&lt;TimingStats&lt;int&gt;&gt; and hands it to ConstantOutcomeSeven.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> WrapDoubleDynamics(Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantOutcomeSeven(value));
        }
        /// <summary>
        /// LiftSamplingStatsDouble has three overloads (int, TimingStats&lt;int&gt;, double), each
        /// tied to a different outcome class. Changing the argument type at a call site therefore
        /// changes which outcome is built.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftSamplingStatsDouble(Simulation.Qualeto.Dynamics<int> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantResultSimulation(value));
        }
        internal static Simulation.Qualeto.Simulation<NumericValue> ConvertDoubleDynamics(Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantResultSimulationAlt(value));
        }
        /// <summary>
        /// The double overload of LiftDynamics builds a Cell&lt;double&gt; and passes it to
        /// ConstantResultSimulationB.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDynamics(Simulation.Qualeto.Dynamics<double> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<double>.Create(Boxed<Simulation.Qualeto.Dynamics<double>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantResultSimulationB(value));
        }
        /// <summary>
        /// This overload is the only LiftDynamics for SamplingStats&lt;double&gt;. Like every
        /// method here, it keeps the element type unchanged from the Dynamics to the Cell.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDynamics(Simulation.Qualeto.Dynamics<Simulation.Qualeto.SamplingStats<double>> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<double>>.Create(Boxed<Simulation.Qualeto.Dynamics<Simulation.Qualeto.SamplingStats<double>>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantResultSimulationC(value));
        }
        internal static Simulation.Qualeto.Simulation<NumericValue> WrapDoubleDynamics(Simulation.Qualeto.Dynamics<double> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<double>.Create(Boxed<Simulation.Qualeto.Dynamics<double>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantResultSimulationD(value));
        }
        internal static Simulation.Qualeto.Simulation<NumericValue> WrapDoubleDynamics(Simulation.Qualeto.Dynamics<Simulation.Qualeto.SamplingStats<double>> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<double>>.Create(Boxed<Simulation.Qualeto.Dynamics<Simulation.Qualeto.SamplingStats<double>>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantResultSimulationE(value));
        }
        /// <summary>
        /// LiftDoubleValue, LiftDoubleSample, LiftDoubleTotal, LiftDoubleMean, CountIntDynamics and
        /// TraceIntDynamics all accept Dynamics&lt;int&gt; and build identical NumericValues. They
        /// differ solely in the outcome class handed to the Simulation constructor.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDoubleValue(Simulation.Qualeto.Dynamics<int> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantResultSimulationF(value));
        }
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftSamplingStatsDouble(Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantResultSimulationG(value));
        }
        /// <summary>
        /// For Dynamics&lt;int&gt; the outcome is ConstantResultSimulationH, while the
        /// TimingStats&lt;int&gt; overload further down uses ConstantRunResultFourth.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDoubleSample(Simulation.Qualeto.Dynamics<int> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantResultSimulationH(value));
        }
        /// <summary>
        /// Same wrapping as the other int lifters; the distinct part is ConstantResultSimulationI.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDoubleTotal(Simulation.Qualeto.Dynamics<int> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantResultSimulationI(value));
        }
        /// <summary>
        /// Same wrapping as the other int lifters; the distinct part is ConstantRunResult2.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDoubleMean(Simulation.Qualeto.Dynamics<int> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantRunResult2(value));
        }
        /// <summary>
        /// The TimingStats&lt;int&gt; overload of LiftDoubleValue; its value carries a
        /// Cell&lt;TimingStats&lt;int&gt;&gt;, not a Cell&lt;int&gt;.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDoubleValue(Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantRunResultSecond(value));
        }
        /// <summary>
        /// The int value is wrapped as a Cell&lt;int&gt;, as with the other int lifters, and passed
        /// to ConstantRunResultThird.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> CountIntDynamics(Simulation.Qualeto.Dynamics<int> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantRunResultThird(value));
        }
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftDoubleSample(Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<Simulation.Qualeto.Dynamics<Simulation.Qualeto.TimingStats<int>>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantRunResultFourth(value));
        }
        /// <summary>
        /// The double overload of ConvertDoubleDynamics, alongside its int, TimingStats&lt;int&gt;
        /// and SamplingStats&lt;double&gt; siblings, each with its own outcome class.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> ConvertDoubleDynamics(Simulation.Qualeto.Dynamics<double> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<double>.Create(Boxed<Simulation.Qualeto.Dynamics<double>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantRunResultFifth(value));
        }
        /// <summary>
        /// Wraps SamplingStats&lt;double&gt; dynamics with the same Cell kind as the LiftDynamics
        /// and WrapDoubleDynamics overloads for that type, but passes it to ConstantRunResultSixth.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> ConvertDoubleDynamics(Simulation.Qualeto.Dynamics<Simulation.Qualeto.SamplingStats<double>> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<double>>.Create(Boxed<Simulation.Qualeto.Dynamics<Simulation.Qualeto.SamplingStats<double>>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantRunResultSixth(value));
        }
        /// <summary>
        /// The double overload of LiftSamplingStatsDouble takes Dynamics&lt;double&gt; and wraps it
        /// as a Cell&lt;double&gt; for ConstantRunResultSeventh.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> LiftSamplingStatsDouble(Simulation.Qualeto.Dynamics<double> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<double>.Create(Boxed<Simulation.Qualeto.Dynamics<double>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantRunResultSeventh(value));
        }
        /// <summary>
        /// Another int lifter: the boxing and wrapping match the others, and only the
        /// ConstantRunResultEighth outcome differs.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<NumericValue> TraceIntDynamics(Simulation.Qualeto.Dynamics<int> dynamics) {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Create(dynamics)));
            return new Simulation.Qualeto.Simulation<NumericValue>(new ConstantRunResultEighth(value));
        }
    }
}
