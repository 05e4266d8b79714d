/*
 * Arithmetic takes a tagged NumericValue and produces either another NumericValue or an int. It
 * matches on the value's case and hands the payload to a helper typed for that case, then wraps
 * the helper's result with NumericValue.Wrap. High, HighByDim and Card list the same cases in the
 * same order, and each ends with a cast to UnitValue when no listed case matches. The random
 * functions convert every argument with AsDouble or AsInt, lift it to Dynamics or Parameter,
 * reduce it with ArrayOps.GetScalar, build the sampler and wrap the result in a Cell. The Dynamics
 * set calls the DynamicsModule.MemoRandom functions, while the Param set wraps a sampler object in
 * a Parameter and passes it through ParameterModule.Memo.
 */
using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using TransactBlock = Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;
using TerminalBlock = Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>;
using TransactGenerator = Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;
using ArrivalStream = Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;
using ArrivalSignal = Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>Acquire the high value.</summary>
        public static NumericValue High(NumericValue value)
        {
            // The type argument of each helper call must match the case's payload type, or the
            // call will not compile against Item. A case added to NumericValue has to be added
            // here, in HighByDim and in Card. Otherwise it reaches the final cast to UnitValue
            // instead of a helper.
            switch (value)
            {
                // The eight scalar and statistics cases all go through
                // ClosureFactory.EvaluateToIntLazy. They differ only in the element type, and the
                // helper's result is wrapped directly with no Cell.
                case NumericValue.BoolValue boolValue:
                    return NumericValue.Wrap(ClosureFactory.EvaluateToIntLazy<bool>(boolValue.Item));
                case NumericValue.StringValue stringValue:
                    return NumericValue.Wrap(ClosureFactory.EvaluateToIntLazy<string>(stringValue.Item));
                case NumericValue.IntValue intValue:
                    return NumericValue.Wrap(ClosureFactory.EvaluateToIntLazy<int>(intValue.Item));
                case NumericValue.DoubleValue doubleValue:
                    return NumericValue.Wrap(ClosureFactory.EvaluateToIntLazy<double>(doubleValue.Item));
                case NumericValue.SamplingStatsIntValue samplingIntValue:
                    return NumericValue.Wrap(ClosureFactory.EvaluateToIntLazy<SamplingStats<int>>(samplingIntValue.Item));
                case NumericValue.SamplingStatsDoubleValue samplingDoubleValue:
                    return NumericValue.Wrap(ClosureFactory.EvaluateToIntLazy<SamplingStats<double>>(samplingDoubleValue.Item));
                case NumericValue.TimingStatsIntValue timingIntValue:
                    return NumericValue.Wrap(ClosureFactory.EvaluateToIntLazy<TimingStats<int>>(timingIntValue.Item));
                case NumericValue.TimingStatsDoubleValue timingDoubleValue:
                    return NumericValue.Wrap(ClosureFactory.EvaluateToIntLazy<TimingStats<double>>(timingDoubleValue.Item));
                // A FunctionValue has no high value in this method and throws NumericException
                // rather than returning anything. Card, by contrast, accepts the same case and
                // counts it through LookupTableOps.Count.
                case NumericValue.FunctionValue _:
                    throw new NumericException("Not supported for tables.");
                // The reference case passes Item itself to RangeOperations.UpperBound, not
                // Item.Value as the block cases do. Its result is wrapped as returned, without
                // Cell<int>.Create.
                case NumericValue.ReferenceValue referenceValue:
                    return NumericValue.Wrap(RangeOperations.UpperBound(referenceValue.Item));
                // The block, block-unit, generator, stream and signal cases all read the array
                // held in Item.Value. They pass it to ArrayOps.GetLowerBounds and put the int in
                // Cell<int>.Create before wrapping, so these results arrive as cells rather than
                // lazy closures.
                case NumericValue.BlockValue blockValue:
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetLowerBounds<TransactBlock>(blockValue.Item.Value)));
                case NumericValue.BlockUnitValue blockUnitValue:
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetLowerBounds<TerminalBlock>(blockUnitValue.Item.Value)));
                // BlockSourceValue also unwraps Item.Value, but it is evaluated lazily like the
                // scalar cases instead of going through ArrayOps. This is why it is typed as
                // TerminalBlock here and not as an array element.
                case NumericValue.BlockSourceValue blockSourceValue:
                    return NumericValue.Wrap(ClosureFactory.EvaluateToIntLazy<TerminalBlock>(blockSourceValue.Item.Value));
                case NumericValue.GeneratorBlockValue generatorValue:
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetLowerBounds<TransactGenerator>(generatorValue.Item.Value)));
                case NumericValue.StreamValue streamValue:
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetLowerBounds<ArrivalStream>(streamValue.Item.Value)));
                case NumericValue.SignalValue signalValue:
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetLowerBounds<ArrivalSignal>(signalValue.Item.Value)));
                // The processor and list cases each use their own module, Mapper.GetActionCount
                // and ModelFactory.ToIntCombinatorRef. Neither passes through ArrayOps or
                // ClosureFactory.
                case NumericValue.ProcessorValue processorValue:
                    return NumericValue.Wrap(Mapper.GetActionCount(processorValue.Item));
                case NumericValue.ListValue listValue:
                    return NumericValue.Wrap(ModelFactory.ToIntCombinatorRef(listValue.Item));
            }
            // Reaching this line means no case above matched, so the cast assumes UnitValue is the
            // only case left. A value of any other case throws InvalidCastException here. A null
            // value matches no type pattern, passes the cast as null and then fails on .Item with
            // NullReferenceException.
            var unitValue = (NumericValue.UnitValue)value;
            return NumericValue.Wrap(ClosureFactory.EvaluateToIntLazy<Unit>(unitValue.Item));
        }

        /// <summary>Acquire the high value by the specified index.</summary>
        public static NumericValue HighByDim(NumericValue value, int index)
        {
            // HighByDim uses the same dispatch as High, with index forwarded unchanged to every
            // helper. Nothing here checks the sign or range of index, so an out-of-range index is
            // handled, or rejected, by the helper for that case.
            switch (value)
            {
                case NumericValue.BoolValue boolValue:
                    return NumericValue.Wrap(ClosureFactory.ApplyIndexedLazy<bool>(boolValue.Item, index));
                case NumericValue.StringValue stringValue:
                    return NumericValue.Wrap(ClosureFactory.ApplyIndexedLazy<string>(stringValue.Item, index));
                case NumericValue.IntValue intValue:
                    return NumericValue.Wrap(ClosureFactory.ApplyIndexedLazy<int>(intValue.Item, index));
                case NumericValue.DoubleValue doubleValue:
                    return NumericValue.Wrap(ClosureFactory.ApplyIndexedLazy<double>(doubleValue.Item, index));
                case NumericValue.SamplingStatsIntValue samplingIntValue:
                    return NumericValue.Wrap(ClosureFactory.ApplyIndexedLazy<SamplingStats<int>>(samplingIntValue.Item, index));
                case NumericValue.SamplingStatsDoubleValue samplingDoubleValue:
                    return NumericValue.Wrap(ClosureFactory.ApplyIndexedLazy<SamplingStats<double>>(samplingDoubleValue.Item, index));
                case NumericValue.TimingStatsIntValue timingIntValue:
                    return NumericValue.Wrap(ClosureFactory.ApplyIndexedLazy<TimingStats<int>>(timingIntValue.Item, index));
                case NumericValue.TimingStatsDoubleValue timingDoubleValue:
                    return NumericValue.Wrap(ClosureFactory.ApplyIndexedLazy<TimingStats<double>>(timingDoubleValue.Item, index));
                // As in High, a FunctionValue throws NumericException. The index is never looked
                // at for this case.
                case NumericValue.FunctionValue _:
                    throw new NumericException("Not supported for tables.");
                // RangeOperations.UpperBound is the same helper High uses, with index as an extra
                // argument, and it again receives Item rather than Item.Value.
                case NumericValue.ReferenceValue referenceValue:
                    return NumericValue.Wrap(RangeOperations.UpperBound(referenceValue.Item, index));
                // The array cases switch from GetLowerBounds to GetLowerBoundAt with the index.
                // They still put the int in a Cell<int> before wrapping.
                case NumericValue.BlockValue blockValue:
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetLowerBoundAt<TransactBlock>(blockValue.Item.Value, index)));
                case NumericValue.BlockUnitValue blockUnitValue:
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetLowerBoundAt<TerminalBlock>(blockUnitValue.Item.Value, index)));
                case NumericValue.BlockSourceValue blockSourceValue:
                    return NumericValue.Wrap(ClosureFactory.ApplyIndexedLazy<TerminalBlock>(blockSourceValue.Item.Value, index));
                case NumericValue.GeneratorBlockValue generatorValue:
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetLowerBoundAt<TransactGenerator>(generatorValue.Item.Value, index)));
                case NumericValue.StreamValue streamValue:
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetLowerBoundAt<ArrivalStream>(streamValue.Item.Value, index)));
                case NumericValue.SignalValue signalValue:
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetLowerBoundAt<ArrivalSignal>(signalValue.Item.Value, index)));
                // The processor case uses Mapper.ApplyIntToArray1Result here instead of the
                // GetActionCount call in High. A change to one of these two paths does not carry
                // over to the other.
                case NumericValue.ProcessorValue processorValue:
                    return NumericValue.Wrap(Mapper.ApplyIntToArray1Result(processorValue.Item, index));
                // The list case uses ModelFactory.ToIntCombinatorRefAt, the indexed partner of
                // ToIntCombinatorRef in High.
                case NumericValue.ListValue listValue:
                    return NumericValue.Wrap(ModelFactory.ToIntCombinatorRefAt(listValue.Item, index));
            }
            // This is the same fallback as in High: the cast throws InvalidCastException for an
            // unlisted case, and a null value fails on .Item.
            var unitValue = (NumericValue.UnitValue)value;
            return NumericValue.Wrap(ClosureFactory.ApplyIndexedLazy<Unit>(unitValue.Item, index));
        }

        /// <summary>
        /// Card returns a plain int rather than a NumericValue, so each helper's int is returned
        /// directly with no Wrap or Cell around it. Unlike High and HighByDim, it accepts
        /// FunctionValue, so no case here throws NumericException.
        /// </summary>
        public static int Card(NumericValue value)
        {
            switch (value)
            {
                // The scalar and statistics cases, and BlockSourceValue further down, all go
                // through ClosureFactory.ExtractValue with the element type matching the case.
                case NumericValue.BoolValue boolValue:
                    return ClosureFactory.ExtractValue<bool>(boolValue.Item);
                case NumericValue.StringValue stringValue:
                    return ClosureFactory.ExtractValue<string>(stringValue.Item);
                case NumericValue.IntValue intValue:
                    return ClosureFactory.ExtractValue<int>(intValue.Item);
                case NumericValue.DoubleValue doubleValue:
                    return ClosureFactory.ExtractValue<double>(doubleValue.Item);
                case NumericValue.SamplingStatsIntValue samplingIntValue:
                    return ClosureFactory.ExtractValue<SamplingStats<int>>(samplingIntValue.Item);
                case NumericValue.SamplingStatsDoubleValue samplingDoubleValue:
                    return ClosureFactory.ExtractValue<SamplingStats<double>>(samplingDoubleValue.Item);
                case NumericValue.TimingStatsIntValue timingIntValue:
                    return ClosureFactory.ExtractValue<TimingStats<int>>(timingIntValue.Item);
                case NumericValue.TimingStatsDoubleValue timingDoubleValue:
                    return ClosureFactory.ExtractValue<TimingStats<double>>(timingDoubleValue.Item);
                // Here the function case is counted by LookupTableOps.Count instead of being
                // rejected.
                case NumericValue.FunctionValue functionValue:
                    return LookupTableOps.Count(functionValue.Item);
                // The reference case reads Item.Value as an array of Tuple<int, int> and counts it
                // through ArrayOps.GetCount. High and HighByDim, by contrast, give Item itself to
                // RangeOperations.
                case NumericValue.ReferenceValue referenceValue:
                    return ArrayOps.GetCount<Tuple<int, int>>(referenceValue.Item.Value);
                // Each array-backed case passes Item.Value to ArrayOps.GetCount, typed with the
                // same element alias that High uses for that case.
                case NumericValue.BlockValue blockValue:
                    return ArrayOps.GetCount<TransactBlock>(blockValue.Item.Value);
                case NumericValue.BlockUnitValue blockUnitValue:
                    return ArrayOps.GetCount<TerminalBlock>(blockUnitValue.Item.Value);
                case NumericValue.BlockSourceValue blockSourceValue:
                    return ClosureFactory.ExtractValue<TerminalBlock>(blockSourceValue.Item.Value);
                case NumericValue.GeneratorBlockValue generatorValue:
                    return ArrayOps.GetCount<TransactGenerator>(generatorValue.Item.Value);
                case NumericValue.StreamValue streamValue:
                    return ArrayOps.GetCount<ArrivalStream>(streamValue.Item.Value);
                case NumericValue.SignalValue signalValue:
                    return ArrayOps.GetCount<ArrivalSignal>(signalValue.Item.Value);
                // Processors are counted by Mapper.GetElementCount and lists by
                // ModelFactory.StateCount, with one helper per case as in High.
                case NumericValue.ProcessorValue processorValue:
                    return Mapper.GetElementCount(processorValue.Item);
                case NumericValue.ListValue listValue:
                    return ModelFactory.StateCount(listValue.Item);
            }
            // This is the same UnitValue fallback as the other two dispatchers, with the same
            // InvalidCastException and null behaviour.
            var unitValue = (NumericValue.UnitValue)value;
            return ClosureFactory.ExtractValue<Unit>(unitValue.Item);
        }

        /// <summary>Return a pseudorandom value with continuous uniform distribution in the range [min, max] that does not depend on time.</summary>
        public static NumericValue Random(NumericValue min, NumericValue max)
        {
            // Each bound is first forced to a double value by AsDouble, then lifted by ToDynamics,
            // and then reduced to a single Dynamics by GetScalar. The bounds are not compared
            // here, so the case of min greater than max is left to MemoRandomUniform.
            Dynamics<double> minDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(min)));
            Dynamics<double> maxDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(max)));
            // The random number is not drawn at this point. MemoRandomUniform receives the two
            // Dynamics and returns another Dynamics, which is what gets stored.
            Dynamics<double> result = DynamicsModule.MemoRandomUniform(minDynamics, maxDynamics);
            // The Dynamics is boxed and placed in a Cell<double>, so the result travels as a
            // NumericValue just like a plain double would.
            return NumericValue.Wrap(Cell<double>.Create(Boxed<Dynamics<double>>.Create(result)));
        }

        /// <summary>Return a pseudorandom integer value with discrete uniform distribution in the range [min, max] that does not depend on time.</summary>
        public static NumericValue RandomInt(NumericValue min, NumericValue max)
        {
            // Both bounds pass through AsInt rather than AsDouble, so whatever int conversion
            // AsInt applies happens before the range reaches MemoRandomUniformInt.
            Dynamics<int> minDynamics = ArrayOps.GetScalar<Dynamics<int>>(ClosureFactory.ToDynamics<int>(AsInt(min)));
            Dynamics<int> maxDynamics = ArrayOps.GetScalar<Dynamics<int>>(ClosureFactory.ToDynamics<int>(AsInt(max)));
            Dynamics<int> result = DynamicsModule.MemoRandomUniformInt(minDynamics, maxDynamics);
            // The integer result goes into Cell<int> rather than Cell<double>. Callers that switch
            // on the wrapped case see it as an int value.
            return NumericValue.Wrap(Cell<int>.Create(Boxed<Dynamics<int>>.Create(result)));
        }

        /// <summary>Return a pseudorandom value with Triangular distribution in the range [min, max] that does not depend on time.</summary>
        public static NumericValue Triangular(NumericValue min, NumericValue median, NumericValue max)
        {
            // The three arguments are converted in the order min, median, max. They must reach
            // MemoRandomTriangular in that same order, since all three share one type and a swap
            // would still compile.
            Dynamics<double> minDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(min)));
            Dynamics<double> medianDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(median)));
            Dynamics<double> maxDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(max)));
            Dynamics<double> result = DynamicsModule.MemoRandomTriangular(minDynamics, medianDynamics, maxDynamics);
            return NumericValue.Wrap(Cell<double>.Create(Boxed<Dynamics<double>>.Create(result)));
        }

        /// <summary>Return a pseudorandom value with Normal distribution that does not depend on time.</summary>
        public static NumericValue Normal(NumericValue mean, NumericValue deviation)
        {
            // Mean and deviation are both converted as doubles, and neither is checked for sign
            // here; that is left to MemoRandomNormal.
            Dynamics<double> meanDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(mean)));
            Dynamics<double> deviationDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(deviation)));
            Dynamics<double> result = DynamicsModule.MemoRandomNormal(meanDynamics, deviationDynamics);
            return NumericValue.Wrap(Cell<double>.Create(Boxed<Dynamics<double>>.Create(result)));
        }

        /// <summary>Return a pseudorandom value with Exponential distribution that does not depend on time.</summary>
        public static NumericValue Exponential2(NumericValue mean)
        {
            // Exponential2 takes only a mean, converted and reduced like the other double
            // arguments before MemoRandomExponential is called.
            Dynamics<double> meanDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(mean)));
            Dynamics<double> result = DynamicsModule.MemoRandomExponential(meanDynamics);
            return NumericValue.Wrap(Cell<double>.Create(Boxed<Dynamics<double>>.Create(result)));
        }

        /// <summary>Return a pseudorandom value with Erlang distribution that does not depend on time.</summary>
        public static NumericValue Erlang(NumericValue mean, NumericValue scale)
        {
            // Erlang mixes argument types: the mean goes through AsDouble and ToDynamics<double>,
            // while the scale goes through AsInt and ToDynamics<int>.
            Dynamics<double> meanDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(mean)));
            Dynamics<int> scaleDynamics = ArrayOps.GetScalar<Dynamics<int>>(ClosureFactory.ToDynamics<int>(AsInt(scale)));
            Dynamics<double> result = DynamicsModule.MemoRandomErlang(meanDynamics, scaleDynamics);
            return NumericValue.Wrap(Cell<double>.Create(Boxed<Dynamics<double>>.Create(result)));
        }

        /// <summary>Return a pseudorandom integer value with Poisson distribution that does not depend on time.</summary>
        public static NumericValue Poisson(NumericValue mean)
        {
            // The Poisson mean is a double, but the result is Dynamics<int>, so it is boxed as
            // Dynamics<int> and stored in a Cell<int>.
            Dynamics<double> meanDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(mean)));
            Dynamics<int> result = DynamicsModule.MemoRandomPoisson(meanDynamics);
            return NumericValue.Wrap(Cell<int>.Create(Boxed<Dynamics<int>>.Create(result)));
        }

        /// <summary>Return a pseudorandom integer value with Binomial distribution that does not depend on time.</summary>
        public static NumericValue Binomial(NumericValue probability, NumericValue trials)
        {
            // The probability is converted as a double and the trials count as an int. The result
            // is an integer Dynamics wrapped in a Cell<int>, matching Poisson's integer output.
            Dynamics<double> probabilityDynamics = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(AsDouble(probability)));
            Dynamics<int> trialsDynamics = ArrayOps.GetScalar<Dynamics<int>>(ClosureFactory.ToDynamics<int>(AsInt(trials)));
            Dynamics<int> result = DynamicsModule.MemoRandomBinomial(probabilityDynamics, trialsDynamics);
            return NumericValue.Wrap(Cell<int>.Create(Boxed<Dynamics<int>>.Create(result)));
        }

        /// <summary>
        /// Return a pseudorandom value with continuous uniform distribution in the range [min, max] that does not depend on time.
        /// The value is memoized as a parameter of the simulation run.
        /// </summary>
        public static NumericValue RandomParam(NumericValue min, NumericValue max)
        {
            // The Param variants repeat the conversion steps of the Dynamics variants but lift
            // with ToParameter and reduce to Parameter values instead.
            Parameter<double> minParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(min)));
            Parameter<double> maxParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(max)));
            // The MinMaxParameter sampler is wrapped in a new Parameter<double>, and
            // ParameterModule.Memo is applied to that wrapper. The memoized Parameter is what gets
            // boxed, not the bare sampler.
            Parameter<double> result = ParameterModule.Memo<double>(new Parameter<double>(new MinMaxParameter(minParameter, maxParameter)));
            return NumericValue.Wrap(Cell<double>.Create(Boxed<Parameter<double>>.Create(result)));
        }

        /// <summary>
        /// Return a pseudorandom integer value with discrete uniform distribution in the range [min, max] that does not depend on time.
        /// The value is memoized as a parameter of the simulation run.
        /// </summary>
        public static NumericValue RandomIntParam(NumericValue min, NumericValue max)
        {
            // Both bounds go through AsInt and ToParameter<int>, matching the integer sampler
            // built on the next line.
            Parameter<int> minParameter = ArrayOps.GetScalar<Parameter<int>>(ClosureFactory.ToParameter<int>(AsInt(min)));
            Parameter<int> maxParameter = ArrayOps.GetScalar<Parameter<int>>(ClosureFactory.ToParameter<int>(AsInt(max)));
            // IntMinMaxParameter is the integer counterpart of MinMaxParameter and is memoized the
            // same way, through a Parameter<int> wrapper.
            Parameter<int> result = ParameterModule.Memo<int>(new Parameter<int>(new IntMinMaxParameter(minParameter, maxParameter)));
            return NumericValue.Wrap(Cell<int>.Create(Boxed<Parameter<int>>.Create(result)));
        }

        /// <summary>
        /// Return a pseudorandom value with Triangular distribution in the range [min, max] that does not depend on time.
        /// The value is memoized as a parameter of the simulation run.
        /// </summary>
        public static NumericValue TriangularParam(NumericValue min, NumericValue median, NumericValue max)
        {
            // The three Parameter arguments are built in the order min, median, max, the same
            // order the TriangularParamSampler constructor receives them.
            Parameter<double> minParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(min)));
            Parameter<double> medianParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(median)));
            Parameter<double> maxParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(max)));
            // As with the other Param methods, the sampler is wrapped, memoized and then boxed
            // into a Cell<double>.
            Parameter<double> result = ParameterModule.Memo<double>(new Parameter<double>(new TriangularParamSampler(minParameter, medianParameter, maxParameter)));
            return NumericValue.Wrap(Cell<double>.Create(Boxed<Parameter<double>>.Create(result)));
        }

        /// <summary>
        /// Return a pseudorandom value with Normal distribution that does not depend on time.
        /// The value is memoized as a parameter of the simulation run.
        /// </summary>
        public static NumericValue NormalParam(NumericValue mean, NumericValue deviation)
        {
            // The mean and deviation Parameters are built the same way as the double bounds in
            // RandomParam.
            Parameter<double> meanParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(mean)));
            Parameter<double> deviationParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(deviation)));
            // NormalParamSampler receives the mean first and the deviation second, matching the
            // method's own argument order.
            Parameter<double> result = ParameterModule.Memo<double>(new Parameter<double>(new NormalParamSampler(meanParameter, deviationParameter)));
            return NumericValue.Wrap(Cell<double>.Create(Boxed<Parameter<double>>.Create(result)));
        }

        /// <summary>
        /// Return a pseudorandom value with Exponential distribution that does not depend on time.
        /// The value is memoized as a parameter of the simulation run.
        /// </summary>
        public static NumericValue ExponentialParam(NumericValue mean)
        {
            // ExponentialParam takes a single mean Parameter, unlike the Dynamics version
            // Exponential2.
            Parameter<double> meanParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(mean)));
            Parameter<double> result = ParameterModule.Memo<double>(new Parameter<double>(new ExponentialParamSampler(meanParameter)));
            return NumericValue.Wrap(Cell<double>.Create(Boxed<Parameter<double>>.Create(result)));
        }

        /// <summary>
        /// Return a pseudorandom value with Erlang distribution that does not depend on time.
        /// The value is memoized as a parameter of the simulation run.
        /// </summary>
        public static NumericValue ErlangParam(NumericValue mean, NumericValue scale)
        {
            // As in Erlang, the scale is converted through AsInt to a Parameter<int>, while the
            // mean stays a double.
            Parameter<double> meanParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(mean)));
            Parameter<int> scaleParameter = ArrayOps.GetScalar<Parameter<int>>(ClosureFactory.ToParameter<int>(AsInt(scale)));
            // ErlangParamSampler produces a double Parameter even though its scale argument is an
            // integer Parameter.
            Parameter<double> result = ParameterModule.Memo<double>(new Parameter<double>(new ErlangParamSampler(meanParameter, scaleParameter)));
            return NumericValue.Wrap(Cell<double>.Create(Boxed<Parameter<double>>.Create(result)));
        }

        /// <summary>
        /// Return a pseudorandom integer value with Poisson distribution that does not depend on time.
        /// The value is memoized as a parameter of the simulation run.
        /// </summary>
        public static NumericValue PoissonParam(NumericValue mean)
        {
            // The Poisson mean is a double Parameter, but the sampler's Parameter is typed int, so
            // it is memoized with Memo<int>.
            Parameter<double> meanParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(mean)));
            // Because the memoized Parameter is an int, it is boxed as Parameter<int> and stored
            // in a Cell<int>.
            Parameter<int> result = ParameterModule.Memo<int>(new Parameter<int>(new PoissonParamSampler(meanParameter)));
            return NumericValue.Wrap(Cell<int>.Create(Boxed<Parameter<int>>.Create(result)));
        }

        /// <summary>
        /// Return a pseudorandom integer value with Binomial distribution that does not depend on time.
        /// The value is memoized as a parameter of the simulation run.
        /// </summary>
        public static NumericValue BinomialParam(NumericValue probability, NumericValue trials)
        {
            // The probability becomes a double Parameter and the trials count an integer
            // Parameter, mirroring the argument types of Binomial.
            Parameter<double> probabilityParameter = ArrayOps.GetScalar<Parameter<double>>(ClosureFactory.ToParameter<double>(AsDouble(probability)));
            Parameter<int> trialsParameter = ArrayOps.GetScalar<Parameter<int>>(ClosureFactory.ToParameter<int>(AsInt(trials)));
            // BinomialParamSampler yields an integer Parameter, memoized with Memo<int> and
            // returned in a Cell<int> like PoissonParam.
            Parameter<int> result = ParameterModule.Memo<int>(new Parameter<int>(new BinomialParamSampler(probabilityParameter, trialsParameter)));
            return NumericValue.Wrap(Cell<int>.Create(Boxed<Parameter<int>>.Create(result)));
        }
    }
}
