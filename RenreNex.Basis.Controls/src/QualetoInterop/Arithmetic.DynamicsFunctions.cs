/*
 * Turns NumericValue expressions into simulation building blocks by switching on the case of each
 * value and handing its payload to the matching library routine. Nths first folds the function
 * with its arguments, then either applies cell indices to the result or selects by plain integer
 * indices, depending on the folded case. Init and Discrete lift only the scalar and statistics
 * cases and pass every other case through unchanged. IfThenElse turns its condition into a
 * Cell<bool> and builds a branch from that cell's case. Integ, SmoothN and DelayN map Simulation
 * inputs through two mapping steps into boxed double dynamics before calling ArrayOps, and the two
 * table methods wrap a Table as a lookup value.
 */
using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using TransactMap = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>
        /// Returns the folded function value with the argument indices applied; which routine
        /// receives the indices depends on the case of the fold result, not on the case of func
        /// itself.
        /// </summary>
        public static NumericValue Nths(NumericValue func, NumericValue[] args)
        {
            // Adapt wraps the combiner so the fold below can call it with both arguments in a
            // single Invoke.
            var funcit = OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>.Adapt(CombineResultsPair.Instance);
            // A null args array throws before anything is folded or converted.
            if (args == null) { throw new ArgumentNullException("array"); }
            var acc = func;
            int index;
            // Left fold over the arguments: with args [a, b], acc becomes combine(combine(func,
            // a), b); with an empty array acc stays func.
            for (index = 0; index < args.Length; ++index) { acc = funcit.Invoke(acc, args[index]); }
            var func2 = acc;

            // first holds one Cell<int> per argument, in argument order, so it has the same length
            // as args.
            var first = new Cell<int>[args.Length];
            for (index = 0; index < first.Length; ++index) { first[index] = ToIntCell(args[index]); }

            switch (func2)
            {
                // The nine scalar and statistics cases below pass the Cell<int> array itself to
                // ClosureFactory.ApplyAll, with the element type matching the case.
                case NumericValue.UnitValue expressionUnit:
                    return NumericValue.Wrap(ClosureFactory.ApplyAll<Unit>(expressionUnit.Item, first));
                case NumericValue.BoolValue expressionBool:
                    return NumericValue.Wrap(ClosureFactory.ApplyAll<bool>(expressionBool.Item, first));
                case NumericValue.StringValue expressionString:
                    return NumericValue.Wrap(ClosureFactory.ApplyAll<string>(expressionString.Item, first));
                case NumericValue.IntValue expressionInt:
                    return NumericValue.Wrap(ClosureFactory.ApplyAll<int>(expressionInt.Item, first));
                case NumericValue.DoubleValue expressionDouble:
                    return NumericValue.Wrap(ClosureFactory.ApplyAll<double>(expressionDouble.Item, first));
                case NumericValue.SamplingStatsIntValue expressionSamplingIntStats:
                    return NumericValue.Wrap(ClosureFactory.ApplyAll<SamplingStats<int>>(expressionSamplingIntStats.Item, first));
                case NumericValue.SamplingStatsDoubleValue expressionSamplingDoubleStats:
                    return NumericValue.Wrap(ClosureFactory.ApplyAll<SamplingStats<double>>(expressionSamplingDoubleStats.Item, first));
                case NumericValue.TimingStatsIntValue expressionTimingIntStats:
                    return NumericValue.Wrap(ClosureFactory.ApplyAll<TimingStats<int>>(expressionTimingIntStats.Item, first));
                case NumericValue.TimingStatsDoubleValue expressionTimingDoubleStats:
                    return NumericValue.Wrap(ClosureFactory.ApplyAll<TimingStats<double>>(expressionTimingDoubleStats.Item, first));
                case NumericValue.FunctionValue expressionFunction:
                    // From here on, most cases pass NthsIndices(first) as plain ints together with
                    // a literal 0 to a routine for that kind of value.
                    return NumericValue.Wrap(LookupTableOps.FoldDelays(NthsIndices(first), 0, expressionFunction.Item));
                case NumericValue.ReferenceValue expressionReference:
                    return NumericValue.Wrap(RangeOperations.SelectIndices(NthsIndices(first), 0, expressionReference.Item));
                case NumericValue.BlockValue expressionBlock:
                    return NumericValue.Wrap(ProcessBuilders.ChainBlockList(NthsIndices(first), 0, expressionBlock.Item));
                case NumericValue.BlockUnitValue expressionBlockUnit:
                    return NumericValue.Wrap(BlockComposer.ApplyBlocks(NthsIndices(first), 0, expressionBlockUnit.Item));
                case NumericValue.BlockSourceValue expressionBlockSource:
                    // BlockSourceValue is the one case outside the scalar group that receives the
                    // Cell<int> array rather than plain ints.
                    return NumericValue.Wrap(Pulser.AttachAll(expressionBlockSource.Item, first));
                case NumericValue.GeneratorBlockValue expressionGenerator:
                    return NumericValue.Wrap(GeneratorBlocks.ChainIndices(NthsIndices(first), 0, expressionGenerator.Item));
                case NumericValue.StreamValue expressionStream:
                    return NumericValue.Wrap(StreamFunctions.Chain(NthsIndices(first), 0, expressionStream.Item));
                case NumericValue.SignalValue expressionSignal:
                    return NumericValue.Wrap(SignalFunctions.Chain(NthsIndices(first), 0, expressionSignal.Item));
                case NumericValue.ProcessorValue expressionProcessor:
                    return NumericValue.Wrap(Mapper.CombineIndexed(NthsIndices(first), 0, expressionProcessor.Item));
                default:
                    // Any case not matched above and not a ListValue makes this explicit cast
                    // throw InvalidCastException.
                    var expressionList = (NumericValue.ListValue)func2;
                    return NumericValue.Wrap(ModelFactory.FoldStates(NthsIndices(first), 0, expressionList.Item));
            }
        }

        /// <summary>
        /// Converts each Cell&lt;int&gt; to an int through ClosureFactory.ToConstant and then
        /// ArrayOps.GetScalar; the output keeps the input's length and order, and an empty input
        /// gives an empty array.
        /// </summary>
        private static int[] NthsIndices(Cell<int>[] indices)
        {
            var numArray = new int[indices.Length];
            for (int index = 0; index < numArray.Length; ++index)
            {
                numArray[index] = ArrayOps.GetScalar<int>(ClosureFactory.ToConstant<int>(indices[index]));
            }
            return numArray;
        }

        /// <summary>
        /// Represents the 'Time' identifier.
        /// </summary>
        public static NumericValue Time => SimulationCatalog.TimeDynamics;

        /// <summary>
        /// Represents the 'StartTime' identifier.
        /// </summary>
        public static NumericValue StartTime => SimulationCatalog.StartTimeParameter;

        /// <summary>
        /// Represents the 'StopTime' identifier.
        /// </summary>
        public static NumericValue StopTime => SimulationCatalog.StopTimeParameter;

        /// <summary>
        /// Represents the 'DT' identifier.
        /// </summary>
        public static NumericValue DT2 => SimulationCatalog.DeltaTimeParameter;

        /// <summary>
        /// Rewraps the nine scalar and statistics cases with ClosureFactory.LiftFunctions of the
        /// matching element type. A case added to NumericValue must also be added here to be
        /// lifted; otherwise it falls to the default branch.
        /// </summary>
        public static NumericValue Init(NumericValue name)
        {
            switch (name)
            {
                case NumericValue.UnitValue expressionUnit:
                    return NumericValue.Wrap(ClosureFactory.LiftFunctions<Unit>(expressionUnit.Item));
                case NumericValue.BoolValue expressionBool:
                    return NumericValue.Wrap(ClosureFactory.LiftFunctions<bool>(expressionBool.Item));
                case NumericValue.StringValue expressionString:
                    return NumericValue.Wrap(ClosureFactory.LiftFunctions<string>(expressionString.Item));
                case NumericValue.IntValue expressionInt:
                    return NumericValue.Wrap(ClosureFactory.LiftFunctions<int>(expressionInt.Item));
                case NumericValue.DoubleValue expressionDouble:
                    return NumericValue.Wrap(ClosureFactory.LiftFunctions<double>(expressionDouble.Item));
                case NumericValue.SamplingStatsIntValue expressionSamplingIntStats:
                    return NumericValue.Wrap(ClosureFactory.LiftFunctions<SamplingStats<int>>(expressionSamplingIntStats.Item));
                case NumericValue.SamplingStatsDoubleValue expressionSamplingDoubleStats:
                    return NumericValue.Wrap(ClosureFactory.LiftFunctions<SamplingStats<double>>(expressionSamplingDoubleStats.Item));
                case NumericValue.TimingStatsIntValue expressionTimingIntStats:
                    return NumericValue.Wrap(ClosureFactory.LiftFunctions<TimingStats<int>>(expressionTimingIntStats.Item));
                case NumericValue.TimingStatsDoubleValue expressionTimingDoubleStats:
                    return NumericValue.Wrap(ClosureFactory.LiftFunctions<TimingStats<double>>(expressionTimingDoubleStats.Item));
                default:
                    // Function, block, stream, list and other composite values are returned as the
                    // very same instance.
                    return name;
            }
        }

        /// <summary>
        /// Same case list as Init, but lifts with ClosureFactory.LiftDynamicsOnly; both switches
        /// need the same cases to treat scalar kinds alike.
        /// </summary>
        public static NumericValue Discrete(NumericValue name)
        {
            switch (name)
            {
                case NumericValue.UnitValue expressionUnit:
                    return NumericValue.Wrap(ClosureFactory.LiftDynamicsOnly<Unit>(expressionUnit.Item));
                case NumericValue.BoolValue expressionBool:
                    return NumericValue.Wrap(ClosureFactory.LiftDynamicsOnly<bool>(expressionBool.Item));
                case NumericValue.StringValue expressionString:
                    return NumericValue.Wrap(ClosureFactory.LiftDynamicsOnly<string>(expressionString.Item));
                case NumericValue.IntValue expressionInt:
                    return NumericValue.Wrap(ClosureFactory.LiftDynamicsOnly<int>(expressionInt.Item));
                case NumericValue.DoubleValue expressionDouble:
                    return NumericValue.Wrap(ClosureFactory.LiftDynamicsOnly<double>(expressionDouble.Item));
                case NumericValue.SamplingStatsIntValue expressionSamplingIntStats:
                    return NumericValue.Wrap(ClosureFactory.LiftDynamicsOnly<SamplingStats<int>>(expressionSamplingIntStats.Item));
                case NumericValue.SamplingStatsDoubleValue expressionSamplingDoubleStats:
                    return NumericValue.Wrap(ClosureFactory.LiftDynamicsOnly<SamplingStats<double>>(expressionSamplingDoubleStats.Item));
                case NumericValue.TimingStatsIntValue expressionTimingIntStats:
                    return NumericValue.Wrap(ClosureFactory.LiftDynamicsOnly<TimingStats<int>>(expressionTimingIntStats.Item));
                case NumericValue.TimingStatsDoubleValue expressionTimingDoubleStats:
                    return NumericValue.Wrap(ClosureFactory.LiftDynamicsOnly<TimingStats<double>>(expressionTimingDoubleStats.Item));
                default:
                    // Cases outside the scalar group are returned unchanged, as in Init.
                    return name;
            }
        }

        /// <summary>
        /// Represents the expression "if ... then ... else ...".
        /// </summary>
        public static Simulation<NumericValue> IfThenElse(NumericValue condition, Simulation<NumericValue> consequent, Simulation<NumericValue> alternative)
        {
            // How the branch is built depends on the case of this cell, from an immediate choice
            // down to a deferred one.
            Cell<bool> condOrFun = ToBoolCell(condition);
            NumericValue result;
            switch (condOrFun)
            {
                // A constant condition is read now, and the chosen Simulation is returned as it
                // is; the other branch is never wrapped or used.
                case Cell<bool>.ConstantCase expressionConstant:
                    if (ArrayOps.GetScalar<bool>(expressionConstant.Item)) { return consequent; }
                    return alternative;

                // A parameter condition cannot be read yet, so both branches and the parameter go
                // to ParameterSwitchSimulation and the choice is made there.
                case Cell<bool>.ParameterCase expressionParameter:
                    Parameter<bool> parameter = ArrayOps.GetScalar<Parameter<bool>>(expressionParameter.Item);
                    return new Simulation<NumericValue>(new ParameterSwitchSimulation(consequent, alternative, parameter));

                // A simulation-valued condition likewise keeps both branches and leaves the choice
                // to DynamicBranchSimulation.
                case Cell<bool>.SimulationCase expressionSimulation:
                    Simulation<bool> simulation = ArrayOps.GetScalar<Simulation<bool>>(expressionSimulation.Item);
                    return new Simulation<NumericValue>(new DynamicBranchSimulation(consequent, alternative, simulation));

                // From this case on, the branch is built as a double-valued object, wrapped in a
                // Cell<double>, and then lifted into a Simulation through a run-function type, so
                // the result is double-typed whatever the branches produce.
                case Cell<bool>.DynamicsCase expressionDynamics:
                    Dynamics<bool> dynamics = ArrayOps.GetScalar<Dynamics<bool>>(expressionDynamics.Item);
                    var branchDynamics = new Dynamics<double>(new DynamicsBranchDouble(consequent, alternative, dynamics));
                    result = NumericValue.Wrap(Cell<double>.Create(Boxed<Dynamics<double>>.Create(branchDynamics)));
                    return new Simulation<NumericValue>(new ConstantRunFunction(result));

                // A block condition yields a Block<TransactMap, double> built by
                // CancellableProcessStart from both branches and the condition block.
                case Cell<bool>.BlockCase expressionBlock:
                    Block<TransactMap, bool> block = ArrayOps.GetScalar<Block<TransactMap, bool>>(expressionBlock.Item);
                    var branchBlock = new Block<TransactMap, double>(new CancellableProcessStart(consequent, alternative, block));
                    result = NumericValue.Wrap(Cell<double>.Create(Boxed<Block<TransactMap, double>>.Create(branchBlock)));
                    return new Simulation<NumericValue>(new FixedRunResult(result));

                // BranchEventFactory is assigned directly to an FSharpFunc<TransactMap,
                // Eventive<double>>, so the factory object is itself the per-transact function.
                case Cell<bool>.EventiveCase expressionEventive:
                    FSharpFunc<TransactMap, Eventive<bool>> eventive = ArrayOps.GetScalar<FSharpFunc<TransactMap, Eventive<bool>>>(expressionEventive.Item);
                    FSharpFunc<TransactMap, Eventive<double>> branchEventive = new BranchEventFactory(consequent, alternative, eventive);
                    result = NumericValue.Wrap(Cell<double>.Create(Boxed<FSharpFunc<TransactMap, Eventive<double>>>.Create(branchEventive)));
                    return new Simulation<NumericValue>(new FixedRunValue(result));

                // The last accepted case is EventivePairArgCase; any other case makes this cast
                // throw InvalidCastException.
                default:
                    var expressionPair = (Cell<bool>.EventivePairArgCase)condOrFun;
                    // Same as the eventive case, but the condition takes a tuple of two
                    // TransactMap values, and so does the branch function built from it.
                    FSharpFunc<Tuple<TransactMap, TransactMap>, Eventive<bool>> pairEventive = ArrayOps.GetScalar<FSharpFunc<Tuple<TransactMap, TransactMap>, Eventive<bool>>>(expressionPair.Item);
                    FSharpFunc<Tuple<TransactMap, TransactMap>, Eventive<double>> branchPairEventive = new TupleBranchEventFactory(consequent, alternative, pairEventive);
                    result = NumericValue.Wrap(Cell<double>.Create(Boxed<FSharpFunc<Tuple<TransactMap, TransactMap>, Eventive<double>>>.Create(branchPairEventive)));
                    return new Simulation<NumericValue>(new ConstantResult(result));
            }
        }

        /// <summary>
        /// Define an expression that refers to an integral of the model.
        /// </summary>
        public static NumericValue Integ(Simulation<NumericValue> integrand, NumericValue y0)
        {
            // The integrand is mapped in two steps: StateToSeries first turns each NumericValue
            // into a Cell<double>, then SeriesToDynamics boxes it as Dynamics<double>.
            Simulation<Boxed<Dynamics<double>>> derivative = SimulationModule.Map<Cell<double>, Boxed<Dynamics<double>>>(
                SeriesToDynamics.Instance,
                SimulationModule.Map<NumericValue, Cell<double>>(StateToSeries.Instance, integrand));
            Boxed<Dynamics<double>> initial = ClosureFactory.ToDynamics<double>(ToDoubleCell(y0));
            // The integral from ArrayOps.IntegrateDynamics is wrapped as a double cell, so Integ
            // always returns a double-valued NumericValue.
            return NumericValue.Wrap(Cell<double>.Create(ArrayOps.IntegrateDynamics(derivative, initial)));
        }

        /// <summary>
        /// Smooth the variable using the integer-order exponential smoothing.
        /// </summary>
        public static NumericValue SmoothN(Simulation<NumericValue> expression,
            Simulation<NumericValue> smoothingTime,
            int order, NumericValue x0)
        {
            // The expression goes through the Copy pair of mappers, in the same two steps as in
            // Integ: NumericValue to Cell<double>, then boxed dynamics.
            Simulation<Boxed<Dynamics<double>>> input = SimulationModule.Map<Cell<double>, Boxed<Dynamics<double>>>(
                SeriesToDynamicsCopy.Instance,
                SimulationModule.Map<NumericValue, Cell<double>>(StateToSeriesCopy.Instance, expression));
            // The smoothing time is also a Simulation and gets its own Alt pair of mappers, so it
            // can vary over a run like the input.
            Simulation<Boxed<Dynamics<double>>> time = SimulationModule.Map<Cell<double>, Boxed<Dynamics<double>>>(
                SeriesToDynamicsAlt.Instance,
                SimulationModule.Map<NumericValue, Cell<double>>(StateToSeriesAlt.Instance, smoothingTime));
            // order is passed to ArrayOps.SmoothDynamics unchanged; no range check happens here.
            Boxed<Dynamics<double>> initial = ClosureFactory.ToDynamics<double>(ToDoubleCell(x0));
            return NumericValue.Wrap(Cell<double>.Create(ArrayOps.SmoothDynamics(input, time, order, initial)));
        }

        /// <summary>
        /// Delay the variable using the integer-order delay.
        /// </summary>
        public static NumericValue DelayN(Simulation<NumericValue> expression,
            NumericValue delayTime, int order, NumericValue x0)
        {
            // The delayed expression is mapped through the Extra pair of mappers, as in SmoothN.
            Simulation<Boxed<Dynamics<double>>> input = SimulationModule.Map<Cell<double>, Boxed<Dynamics<double>>>(
                SeriesToDynamicsExtra.Instance,
                SimulationModule.Map<NumericValue, Cell<double>>(StateToSeriesExtra.Instance, expression));
            // Unlike SmoothN's smoothing time, the delay time is a plain NumericValue and is
            // converted at once, without any Simulation mapping.
            Boxed<Dynamics<double>> delay = ClosureFactory.ToDynamics<double>(ToDoubleCell(delayTime));
            Boxed<Dynamics<double>> initial = ClosureFactory.ToDynamics<double>(ToDoubleCell(x0));
            return NumericValue.Wrap(Cell<double>.Create(ArrayOps.DelayDynamics(input, delay, order, initial)));
        }

        /// <summary>
        /// Create a lookup table based on the explicit definition of the memorized function.
        /// </summary>
        public static NumericValue Table(Table dict) => NumericValue.Wrap(Cell2.NewLookupTableValue(Boxed<Table>.Create(dict)));

        /// <summary>
        /// Create a lookup table based on the stepwise function.
        /// </summary>
        public static NumericValue StepwiseTable(NumericValue expression)
        {
            // The expression is converted to a table cell, read as a lookup table, and its Table
            // taken out by GetScalar; that same Table is then boxed again as a stepwise lookup
            // value.
            Table dict = ArrayOps.GetScalar<Table>(LookupTableOps.AsLookupTable(ToTableCell(expression)));
            return NumericValue.Wrap(Cell2.NewStepwiseLookupValue(Boxed<Table>.Create(dict)));
        }
    }
}
