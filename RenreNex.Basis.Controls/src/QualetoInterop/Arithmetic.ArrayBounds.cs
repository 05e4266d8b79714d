/*
 * Each public method here takes a NumericValue, checks its runtime subtype with a chain of
 * is-tests and casts, hands the unwrapped Item (or Item.Value) to a helper picked for that kind,
 * and passes the helper's result back through NumericValue.Wrap. Apply needs a function value and
 * exactly one argument. The four table methods (Length, LengthByDim, Low, LowByDim) test the same
 * eighteen kinds in the same order, and the first test that matches decides the branch. Any kind
 * that no test matches, including null (an is-test on null is false), ends in a DefinitionError.
 * The methods are static and keep no shared state, so they can be called in any order.
 */
using System;
namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>
        /// Applies the Func value to the arguments. 
        /// </summary>
        public static NumericValue Apply(NumericValue x, NumericValue[] y)
        {
            // A null x fails this test and reaches the "Expected to see a function." error rather
            // than a NullReferenceException; a null y, by contrast, is only read after this test
            // passes.
            if (x is NumericValue.FunctionValue)
            {
                NumericValue.FunctionValue z = (NumericValue.FunctionValue)x;

                // Exactly one argument is accepted: an array of length 0 or 2 both reach the
                // "Expected one argument only." error, while a null y array throws a
                // NullReferenceException here before any DefinitionError can be raised.
                if (y.Length == 1)
                {
                    // The single argument is converted with ToCell, then it and the function's
                    // Item are given to LookupTableOps.Interpolate, and that result is wrapped
                    // back into a NumericValue.
                    return NumericValue.Wrap(LookupTableOps.Interpolate(z.Item, ToCell(y[0])));
                }
                else
                {
                    // Reached for y.Length 0, 2 or more, so callers passing a list of arguments
                    // must already have checked the count or handle this DefinitionError.
                    DefinitionError e = new DefinitionError("Expected one argument only.");
                    throw e;
                }
            }
            else
            {
                // Covers every non-function kind and a null x; no argument in y is looked at on
                // this path.
                DefinitionError e = new DefinitionError("Expected to see a function.");
                throw e;
            }
        }

        /// <summary>
        /// Length of a table.
        /// </summary>
        public static NumericValue Length(NumericValue x)
        {
            // The eighteen branches fall into five groups by helper: nine value and statistics
            // kinds go to ClosureFactory.CaseIndex, ReferenceValue to RangeOperations.Extent, five
            // block-like kinds to ArrayOps.GetStartIndices, BlockSourceValue to CaseIndex on its
            // inner Value, and ProcessorValue and ListValue to their own helpers. A new
            // NumericValue kind must get a branch here and in the other three table methods, or it
            // reaches the final error.
            if (x is NumericValue.UnitValue)
            {
                NumericValue.UnitValue z = (NumericValue.UnitValue)x;
                // Unit, Bool, String, Int, Double and the four statistics kinds all pass their
                // Item straight to the same CaseIndex call; only the cast differs between these
                // nine branches.
                return NumericValue.Wrap(ClosureFactory.CaseIndex(z.Item));
            }
            else if (x is NumericValue.BoolValue)
            {
                NumericValue.BoolValue z = (NumericValue.BoolValue)x;
                return NumericValue.Wrap(ClosureFactory.CaseIndex(z.Item));
            }
            else if (x is NumericValue.StringValue)
            {
                NumericValue.StringValue z = (NumericValue.StringValue)x;
                return NumericValue.Wrap(ClosureFactory.CaseIndex(z.Item));
            }
            else if (x is NumericValue.IntValue)
            {
                NumericValue.IntValue z = (NumericValue.IntValue)x;
                return NumericValue.Wrap(ClosureFactory.CaseIndex(z.Item));
            }
            else if (x is NumericValue.DoubleValue)
            {
                NumericValue.DoubleValue z = (NumericValue.DoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.CaseIndex(z.Item));
            }
            else if (x is NumericValue.SamplingStatsIntValue)
            {
                NumericValue.SamplingStatsIntValue z = (NumericValue.SamplingStatsIntValue)x;
                return NumericValue.Wrap(ClosureFactory.CaseIndex(z.Item));
            }
            else if (x is NumericValue.SamplingStatsDoubleValue)
            {
                NumericValue.SamplingStatsDoubleValue z = (NumericValue.SamplingStatsDoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.CaseIndex(z.Item));
            }
            else if (x is NumericValue.TimingStatsIntValue)
            {
                NumericValue.TimingStatsIntValue z = (NumericValue.TimingStatsIntValue)x;
                return NumericValue.Wrap(ClosureFactory.CaseIndex(z.Item));
            }
            else if (x is NumericValue.TimingStatsDoubleValue)
            {
                NumericValue.TimingStatsDoubleValue z = (NumericValue.TimingStatsDoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.CaseIndex(z.Item));
            }
            else if (x is NumericValue.ReferenceValue)
            {
                NumericValue.ReferenceValue z = (NumericValue.ReferenceValue)x;
                // Unlike the block-like kinds below, the reference branch passes Item itself, not
                // Item.Value, to RangeOperations.Extent.
                return NumericValue.Wrap(RangeOperations.Extent(z.Item));
            }
            else if (x is NumericValue.BlockValue)
            {
                NumericValue.BlockValue z = (NumericValue.BlockValue)x;
                // Block, BlockUnit, GeneratorBlock, Stream and Signal values read Item.Value, ask
                // ArrayOps.GetStartIndices for the result and pass it through Cell<int>.Create
                // before wrapping; all five branches have the same shape.
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetStartIndices(z.Item.Value)));
            }
            else if (x is NumericValue.BlockUnitValue)
            {
                NumericValue.BlockUnitValue z = (NumericValue.BlockUnitValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetStartIndices(z.Item.Value)));
            }
            else if (x is NumericValue.BlockSourceValue)
            {
                NumericValue.BlockSourceValue z = (NumericValue.BlockSourceValue)x;
                // BlockSourceValue also reads Item.Value but, unlike the other block-like kinds,
                // sends it to ClosureFactory.CaseIndex with no Cell<int>.Create step.
                return NumericValue.Wrap(ClosureFactory.CaseIndex(z.Item.Value));
            }
            else if (x is NumericValue.GeneratorBlockValue)
            {
                NumericValue.GeneratorBlockValue z = (NumericValue.GeneratorBlockValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetStartIndices(z.Item.Value)));
            }
            else if (x is NumericValue.StreamValue)
            {
                NumericValue.StreamValue z = (NumericValue.StreamValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetStartIndices(z.Item.Value)));
            }
            else if (x is NumericValue.SignalValue)
            {
                NumericValue.SignalValue z = (NumericValue.SignalValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetStartIndices(z.Item.Value)));
            }
            else if (x is NumericValue.ProcessorValue)
            {
                NumericValue.ProcessorValue z = (NumericValue.ProcessorValue)x;
                // Processor values go to Mapper.ToIntResult, whose result is wrapped as is.
                return NumericValue.Wrap(Mapper.ToIntResult(z.Item));
            }
            else if (x is NumericValue.ListValue)
            {
                NumericValue.ListValue z = (NumericValue.ListValue)x;
                // List values go to ModelFactory.ToIntCombinator; this is the last kind tested
                // before the error.
                return NumericValue.Wrap(ModelFactory.ToIntCombinator(z.Item));
            }
            else
            {
                // Reached by any subtype not listed above and by a null x, since every is-test is
                // false for null.
                DefinitionError e = new DefinitionError("Not supported for tables.");
                throw e;
            }
        }

        /// <summary>
        /// Length of a table by the given dimensions.
        /// </summary>
        public static NumericValue LengthByDim(NumericValue x, int y)
        {
            // The dimension y is forwarded unchanged to every helper, and this method does not
            // check its range or sign; for example, y = 2 on a BlockValue becomes
            // ArrayOps.GetStartIndexAt(z.Item.Value, 2), so any bounds handling happens inside the
            // helper.
            if (x is NumericValue.UnitValue)
            {
                NumericValue.UnitValue z = (NumericValue.UnitValue)x;
                // The nine value and statistics kinds use ClosureFactory.ApplyIndexed with the
                // Item and y, the per-dimension counterpart of CaseIndex in Length.
                return NumericValue.Wrap(ClosureFactory.ApplyIndexed(z.Item, y));
            }
            else if (x is NumericValue.BoolValue)
            {
                NumericValue.BoolValue z = (NumericValue.BoolValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexed(z.Item, y));
            }
            else if (x is NumericValue.StringValue)
            {
                NumericValue.StringValue z = (NumericValue.StringValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexed(z.Item, y));
            }
            else if (x is NumericValue.IntValue)
            {
                NumericValue.IntValue z = (NumericValue.IntValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexed(z.Item, y));
            }
            else if (x is NumericValue.DoubleValue)
            {
                NumericValue.DoubleValue z = (NumericValue.DoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexed(z.Item, y));
            }
            else if (x is NumericValue.SamplingStatsIntValue)
            {
                NumericValue.SamplingStatsIntValue z = (NumericValue.SamplingStatsIntValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexed(z.Item, y));
            }
            else if (x is NumericValue.SamplingStatsDoubleValue)
            {
                NumericValue.SamplingStatsDoubleValue z = (NumericValue.SamplingStatsDoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexed(z.Item, y));
            }
            else if (x is NumericValue.TimingStatsIntValue)
            {
                NumericValue.TimingStatsIntValue z = (NumericValue.TimingStatsIntValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexed(z.Item, y));
            }
            else if (x is NumericValue.TimingStatsDoubleValue)
            {
                NumericValue.TimingStatsDoubleValue z = (NumericValue.TimingStatsDoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexed(z.Item, y));
            }
            else if (x is NumericValue.ReferenceValue)
            {
                NumericValue.ReferenceValue z = (NumericValue.ReferenceValue)x;
                // The reference branch calls the two-argument RangeOperations.Extent overload,
                // again on Item rather than Item.Value.
                return NumericValue.Wrap(RangeOperations.Extent(z.Item, y));
            }
            else if (x is NumericValue.BlockValue)
            {
                NumericValue.BlockValue z = (NumericValue.BlockValue)x;
                // The five block-like kinds use ArrayOps.GetStartIndexAt with Item.Value and y,
                // and pass its result through Cell<int>.Create before wrapping, as Length does
                // with GetStartIndices.
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetStartIndexAt(z.Item.Value, y)));
            }
            else if (x is NumericValue.BlockUnitValue)
            {
                NumericValue.BlockUnitValue z = (NumericValue.BlockUnitValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetStartIndexAt(z.Item.Value, y)));
            }
            else if (x is NumericValue.BlockSourceValue)
            {
                NumericValue.BlockSourceValue z = (NumericValue.BlockSourceValue)x;
                // As in Length, BlockSourceValue is grouped with the value kinds, here through
                // ApplyIndexed on Item.Value, with no Cell<int>.Create step.
                return NumericValue.Wrap(ClosureFactory.ApplyIndexed(z.Item.Value, y));
            }
            else if (x is NumericValue.GeneratorBlockValue)
            {
                NumericValue.GeneratorBlockValue z = (NumericValue.GeneratorBlockValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetStartIndexAt(z.Item.Value, y)));
            }
            else if (x is NumericValue.StreamValue)
            {
                NumericValue.StreamValue z = (NumericValue.StreamValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetStartIndexAt(z.Item.Value, y)));
            }
            else if (x is NumericValue.SignalValue)
            {
                NumericValue.SignalValue z = (NumericValue.SignalValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetStartIndexAt(z.Item.Value, y)));
            }
            else if (x is NumericValue.ProcessorValue)
            {
                NumericValue.ProcessorValue z = (NumericValue.ProcessorValue)x;
                // Processor values use Mapper.ApplyIntToIntResult with y, the dimension form of
                // Mapper.ToIntResult.
                return NumericValue.Wrap(Mapper.ApplyIntToIntResult(z.Item, y));
            }
            else if (x is NumericValue.ListValue)
            {
                NumericValue.ListValue z = (NumericValue.ListValue)x;
                // List values use ModelFactory.ToIntCombinatorAt with y.
                return NumericValue.Wrap(ModelFactory.ToIntCombinatorAt(z.Item, y));
            }
            else
            {
                // Same message as the other table methods, so callers cannot tell from it which
                // operation failed.
                DefinitionError e = new DefinitionError("Not supported for tables.");
                throw e;
            }
        }

        /// <summary>
        /// Take the lower limit of a table.
        /// </summary>
        public static NumericValue Low(NumericValue x)
        {
            // The branch order and grouping match Length exactly, with a different helper for each
            // group: ClosureFactory.EvaluateToInt, RangeOperations.LowerBound,
            // ArrayOps.GetEndIndices, Mapper.ToArray1Result and
            // ModelFactory.ToIntCombinatorSingle. Keeping the four table methods in step makes
            // them easier to compare when a branch is changed.
            if (x is NumericValue.UnitValue)
            {
                NumericValue.UnitValue z = (NumericValue.UnitValue)x;
                // The nine value and statistics kinds share ClosureFactory.EvaluateToInt on their
                // Item.
                return NumericValue.Wrap(ClosureFactory.EvaluateToInt(z.Item));
            }
            else if (x is NumericValue.BoolValue)
            {
                NumericValue.BoolValue z = (NumericValue.BoolValue)x;
                return NumericValue.Wrap(ClosureFactory.EvaluateToInt(z.Item));
            }
            else if (x is NumericValue.StringValue)
            {
                NumericValue.StringValue z = (NumericValue.StringValue)x;
                return NumericValue.Wrap(ClosureFactory.EvaluateToInt(z.Item));
            }
            else if (x is NumericValue.IntValue)
            {
                NumericValue.IntValue z = (NumericValue.IntValue)x;
                return NumericValue.Wrap(ClosureFactory.EvaluateToInt(z.Item));
            }
            else if (x is NumericValue.DoubleValue)
            {
                NumericValue.DoubleValue z = (NumericValue.DoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.EvaluateToInt(z.Item));
            }
            else if (x is NumericValue.SamplingStatsIntValue)
            {
                NumericValue.SamplingStatsIntValue z = (NumericValue.SamplingStatsIntValue)x;
                return NumericValue.Wrap(ClosureFactory.EvaluateToInt(z.Item));
            }
            else if (x is NumericValue.SamplingStatsDoubleValue)
            {
                NumericValue.SamplingStatsDoubleValue z = (NumericValue.SamplingStatsDoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.EvaluateToInt(z.Item));
            }
            else if (x is NumericValue.TimingStatsIntValue)
            {
                NumericValue.TimingStatsIntValue z = (NumericValue.TimingStatsIntValue)x;
                return NumericValue.Wrap(ClosureFactory.EvaluateToInt(z.Item));
            }
            else if (x is NumericValue.TimingStatsDoubleValue)
            {
                NumericValue.TimingStatsDoubleValue z = (NumericValue.TimingStatsDoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.EvaluateToInt(z.Item));
            }
            else if (x is NumericValue.ReferenceValue)
            {
                NumericValue.ReferenceValue z = (NumericValue.ReferenceValue)x;
                // The reference branch uses the one-argument RangeOperations.LowerBound on Item.
                return NumericValue.Wrap(RangeOperations.LowerBound(z.Item));
            }
            else if (x is NumericValue.BlockValue)
            {
                NumericValue.BlockValue z = (NumericValue.BlockValue)x;
                // The five block-like kinds read Item.Value and call ArrayOps.GetEndIndices,
                // passing the result through Cell<int>.Create before Wrap.
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetEndIndices(z.Item.Value)));
            }
            else if (x is NumericValue.BlockUnitValue)
            {
                NumericValue.BlockUnitValue z = (NumericValue.BlockUnitValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetEndIndices(z.Item.Value)));
            }
            else if (x is NumericValue.BlockSourceValue)
            {
                NumericValue.BlockSourceValue z = (NumericValue.BlockSourceValue)x;
                // BlockSourceValue sends Item.Value to ClosureFactory.EvaluateToInt, in line with
                // how Length treats it.
                return NumericValue.Wrap(ClosureFactory.EvaluateToInt(z.Item.Value));
            }
            else if (x is NumericValue.GeneratorBlockValue)
            {
                NumericValue.GeneratorBlockValue z = (NumericValue.GeneratorBlockValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetEndIndices(z.Item.Value)));
            }
            else if (x is NumericValue.StreamValue)
            {
                NumericValue.StreamValue z = (NumericValue.StreamValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetEndIndices(z.Item.Value)));
            }
            else if (x is NumericValue.SignalValue)
            {
                NumericValue.SignalValue z = (NumericValue.SignalValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetEndIndices(z.Item.Value)));
            }
            else if (x is NumericValue.ProcessorValue)
            {
                NumericValue.ProcessorValue z = (NumericValue.ProcessorValue)x;
                // Processor values go to Mapper.ToArray1Result, wrapped without a Cell<int>.Create
                // step.
                return NumericValue.Wrap(Mapper.ToArray1Result(z.Item));
            }
            else if (x is NumericValue.ListValue)
            {
                NumericValue.ListValue z = (NumericValue.ListValue)x;
                // List values go to ModelFactory.ToIntCombinatorSingle.
                return NumericValue.Wrap(ModelFactory.ToIntCombinatorSingle(z.Item));
            }
            else
            {
                DefinitionError e = new DefinitionError("Not supported for tables.");
                throw e;
            }
        }

        /// <summary>
        /// Take the lower limit of a table by the given dimensions.
        /// </summary>
        public static NumericValue LowByDim(NumericValue x, int y)
        {
            // Same layout as Low with the dimension y added and forwarded unchanged; for example,
            // y = 1 on a StreamValue becomes ArrayOps.GetEndIndexAt(z.Item.Value, 1). The method
            // does no range check on y.
            if (x is NumericValue.UnitValue)
            {
                NumericValue.UnitValue z = (NumericValue.UnitValue)x;
                // The nine value and statistics kinds use ClosureFactory.ApplyIndexedDeferred with
                // Item and y, not the ApplyIndexed used in LengthByDim.
                return NumericValue.Wrap(ClosureFactory.ApplyIndexedDeferred(z.Item, y));
            }
            else if (x is NumericValue.BoolValue)
            {
                NumericValue.BoolValue z = (NumericValue.BoolValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexedDeferred(z.Item, y));
            }
            else if (x is NumericValue.StringValue)
            {
                NumericValue.StringValue z = (NumericValue.StringValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexedDeferred(z.Item, y));
            }
            else if (x is NumericValue.IntValue)
            {
                NumericValue.IntValue z = (NumericValue.IntValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexedDeferred(z.Item, y));
            }
            else if (x is NumericValue.DoubleValue)
            {
                NumericValue.DoubleValue z = (NumericValue.DoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexedDeferred(z.Item, y));
            }
            else if (x is NumericValue.SamplingStatsIntValue)
            {
                NumericValue.SamplingStatsIntValue z = (NumericValue.SamplingStatsIntValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexedDeferred(z.Item, y));
            }
            else if (x is NumericValue.SamplingStatsDoubleValue)
            {
                NumericValue.SamplingStatsDoubleValue z = (NumericValue.SamplingStatsDoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexedDeferred(z.Item, y));
            }
            else if (x is NumericValue.TimingStatsIntValue)
            {
                NumericValue.TimingStatsIntValue z = (NumericValue.TimingStatsIntValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexedDeferred(z.Item, y));
            }
            else if (x is NumericValue.TimingStatsDoubleValue)
            {
                NumericValue.TimingStatsDoubleValue z = (NumericValue.TimingStatsDoubleValue)x;
                return NumericValue.Wrap(ClosureFactory.ApplyIndexedDeferred(z.Item, y));
            }
            else if (x is NumericValue.ReferenceValue)
            {
                NumericValue.ReferenceValue z = (NumericValue.ReferenceValue)x;
                // The two-argument RangeOperations.LowerBound overload receives Item and y.
                return NumericValue.Wrap(RangeOperations.LowerBound(z.Item, y));
            }
            else if (x is NumericValue.BlockValue)
            {
                NumericValue.BlockValue z = (NumericValue.BlockValue)x;
                // The block-like kinds call ArrayOps.GetEndIndexAt on Item.Value with y, passing
                // the result through Cell<int>.Create.
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetEndIndexAt(z.Item.Value, y)));
            }
            else if (x is NumericValue.BlockUnitValue)
            {
                NumericValue.BlockUnitValue z = (NumericValue.BlockUnitValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetEndIndexAt(z.Item.Value, y)));
            }
            else if (x is NumericValue.BlockSourceValue)
            {
                NumericValue.BlockSourceValue z = (NumericValue.BlockSourceValue)x;
                // BlockSourceValue uses ApplyIndexedDeferred on Item.Value, matching the value
                // kinds above rather than the other block-like kinds.
                return NumericValue.Wrap(ClosureFactory.ApplyIndexedDeferred(z.Item.Value, y));
            }
            else if (x is NumericValue.GeneratorBlockValue)
            {
                NumericValue.GeneratorBlockValue z = (NumericValue.GeneratorBlockValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetEndIndexAt(z.Item.Value, y)));
            }
            else if (x is NumericValue.StreamValue)
            {
                NumericValue.StreamValue z = (NumericValue.StreamValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetEndIndexAt(z.Item.Value, y)));
            }
            else if (x is NumericValue.SignalValue)
            {
                NumericValue.SignalValue z = (NumericValue.SignalValue)x;
                return NumericValue.Wrap(Cell<int>.Create(ArrayOps.GetEndIndexAt(z.Item.Value, y)));
            }
            else if (x is NumericValue.ProcessorValue)
            {
                NumericValue.ProcessorValue z = (NumericValue.ProcessorValue)x;
                // Processor values go to Mapper.ApplyIntToResult2 with y.
                return NumericValue.Wrap(Mapper.ApplyIntToResult2(z.Item, y));
            }
            else if (x is NumericValue.ListValue)
            {
                NumericValue.ListValue z = (NumericValue.ListValue)x;
                // List values go to ModelFactory.ToIntCombinatorIndexed with y.
                return NumericValue.Wrap(ModelFactory.ToIntCombinatorIndexed(z.Item, y));
            }
            else
            {
                DefinitionError e = new DefinitionError("Not supported for tables.");
                // A null x or an unlisted kind ends here before y is used.
                throw e;
            }
        }
    }
}
