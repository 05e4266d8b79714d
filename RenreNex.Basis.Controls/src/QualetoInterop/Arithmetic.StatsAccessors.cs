/*
 * Exposes read-outs and combinators for sampling and timing statistics stored inside a
 * NumericValue, each under the lower-camel name in its CompilationSourceName attribute. Every
 * method checks which NumericValue case it received and picks the int or double variant. It then
 * builds an FSharpFunc from a lambda that reads one property or calls Add or Append, passes that
 * function with the unwrapped Item values to ClosureFactory.LiftBinary, and wraps the result with
 * NumericValue.Wrap. Any other case raises DefinitionError. The methods share no state and can be
 * called in any order.
 */
using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>
        /// The 'SamplingStats-Mean2' function.
        /// </summary>
        [CompilationSourceName("samplingStatsMean2")]
        public static NumericValue SamplingStatsMean2(NumericValue x)
        {
            // Type patterns never match null, so a null x falls through to the default branch and
            // raises DefinitionError rather than a null dereference.
            switch(x)
            {
                // Integer-valued sampling stats: the property read is the same as for doubles,
                // only the generic argument of SamplingStats differs.
                case NumericValue.SamplingStatsIntValue v:
                    // Mean2 is read as a double for both element types, so the wrapped result is
                    // double-typed whichever variant came in.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<SamplingStats<int>, double>.FromConverter(s => s.Mean2), v.Item));
                case NumericValue.SamplingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<SamplingStats<double>, double>.FromConverter(s => s.Mean2), v.Item));
                // Any case that is not sampling stats, including timing stats, is rejected here.
                default:
                    throw new DefinitionError("Expected the SamplingStats instance");
            }
        }

        /// <summary>
        /// The 'SamplingStats-Variance' function.
        /// </summary>
        [CompilationSourceName("samplingStatsVariance")]
        public static NumericValue SamplingStatsVariance(NumericValue x)
        {
            // Same dispatch as SamplingStatsMean2; only the property read (Variance) changes.
            switch(x)
            {
                case NumericValue.SamplingStatsIntValue v:
                    // The lambda is wrapped in an FSharpFunc via FromConverter so that LiftBinary
                    // receives an F# function value rather than a C# delegate.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<SamplingStats<int>, double>.FromConverter(s => s.Variance), v.Item));
                case NumericValue.SamplingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<SamplingStats<double>, double>.FromConverter(s => s.Variance), v.Item));
                default:
                    throw new DefinitionError("Expected the SamplingStats instance");
            }
        }

        /// <summary>
        /// The 'SamplingStats-Deviation' function.
        /// </summary>
        [CompilationSourceName("samplingStatsDeviation")]
        public static NumericValue SamplingStatsDeviation(NumericValue x)
        {
            // Same dispatch as the other sampling accessors, reading Deviation instead.
            switch(x)
            {
                case NumericValue.SamplingStatsIntValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<SamplingStats<int>, double>.FromConverter(s => s.Deviation), v.Item));
                case NumericValue.SamplingStatsDoubleValue v:
                    // Double-valued sampling stats also yield a double deviation, so both branches
                    // produce the same result type.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<SamplingStats<double>, double>.FromConverter(s => s.Deviation), v.Item));
                default:
                    throw new DefinitionError("Expected the SamplingStats instance");
            }
        }

        /// <summary>
        /// The 'SamplingStats-Add' function.
        /// </summary>
        [CompilationArgumentCounts(new int[]{ 1, 1 }), CompilationSourceName("samplingStatsAdd")]
        public static NumericValue SamplingStatsAdd(NumericValue a, NumericValue b)
        {
            // The kind of b alone picks the branch; a is not inspected here and is handed to
            // IntegerNumber or Number, which decide how to read it.
            if(b is NumericValue.SamplingStatsIntValue)
            {
                // The cast cannot fail because the is-check above has just confirmed the case.
                var b1 = (NumericValue.SamplingStatsIntValue)b;
                var dyn_b1 = b1.Item;
                // For integer stats the value to add is read with IntegerNumber, so its type lines
                // up with the int parameter of the curried function below.
                var dyn_a = IntegerNumber(a);
                // The function is curried: the outer FSharpFunc takes the number x and returns an
                // inner one that calls s.Add(x) on the stats. LiftBinary receives the number first
                // and the stats second, matching that order.
                return NumericValue.Wrap(ClosureFactory.LiftBinary(
                    FSharpFunc<int, FSharpFunc<SamplingStats<int>, SamplingStats<int>>>.FromConverter(
                        x => FSharpFunc<SamplingStats<int>, SamplingStats<int>>.FromConverter(s => s.Add(x))),
                    dyn_a, dyn_b1));
            }
            else if(b is NumericValue.SamplingStatsDoubleValue)
            {
                // Double-stats branch, mirroring the integer one.
                var b1 = (NumericValue.SamplingStatsDoubleValue)b;
                var dyn_b1 = b1.Item;
                // Here the added value is read with Number so it matches the double parameter; an
                // integer argument is accepted as long as Number can read it.
                var dyn_a = Number(a);
                // The result is the SamplingStats<double> returned by Add, wrapped back into a
                // NumericValue.
                return NumericValue.Wrap(ClosureFactory.LiftBinary(
                    FSharpFunc<double, FSharpFunc<SamplingStats<double>, SamplingStats<double>>>.FromConverter(
                        x => FSharpFunc<SamplingStats<double>, SamplingStats<double>>.FromConverter(s => s.Add(x))),
                    dyn_a, dyn_b1));
            }
            else
            {
                // Reached when b is neither sampling-stats case, including when b is null.
                throw new DefinitionError("Expected the integer number and SamplingStats instance");
            }                
        }

        /// <summary>
        /// The 'SamplingStats-Append' function.
        /// </summary>
        [CompilationArgumentCounts(new int[]{ 1, 1 }), CompilationSourceName("samplingStatsAppend")]
        public static NumericValue SamplingStatsAppend(NumericValue a, NumericValue b)
        {
            // Append requires both arguments to be sampling stats with the same element type;
            // mixing int and double stats is rejected rather than converted.
            if (a is NumericValue.SamplingStatsIntValue)
            {
                // a is already known to hold int stats, so b must match that case too.
                if (b is NumericValue.SamplingStatsIntValue)
                {
                    var a1r = ((NumericValue.SamplingStatsIntValue)a).Item;
                    var b1r = ((NumericValue.SamplingStatsIntValue)b).Item;
                    // The curried function calls x.Append(y) with x taken from a and y from b.
                    // Swapping the arguments to LiftBinary would make b the receiver of Append.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(
                        FSharpFunc<SamplingStats<int>, FSharpFunc<SamplingStats<int>, SamplingStats<int>>>.FromConverter(
                            x => FSharpFunc<SamplingStats<int>, SamplingStats<int>>.FromConverter(y => x.Append(y))),
                        a1r, b1r));
                }
                else
                {
                    // Thrown when a holds int stats but b is any other case, for example double
                    // stats.
                    throw new DefinitionError("Expected the both arguments to be SamplingStats instances of the same type");
                }
            }
            else if(a is NumericValue.SamplingStatsDoubleValue)
            {
                // Symmetric check for the double case: b must also hold double stats.
                if (b is NumericValue.SamplingStatsDoubleValue)
                {
                    var a1r = ((NumericValue.SamplingStatsDoubleValue)a).Item;
                    var b1r = ((NumericValue.SamplingStatsDoubleValue)b).Item;
                    // Same curried Append as the integer branch, with SamplingStats<double> on
                    // both sides and as the result.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(
                        FSharpFunc<SamplingStats<double>, FSharpFunc<SamplingStats<double>, SamplingStats<double>>>.FromConverter(
                            x => FSharpFunc<SamplingStats<double>, SamplingStats<double>>.FromConverter(y => x.Append(y))),
                        a1r, b1r));
                }
                else
                {
                    // Thrown when a holds double stats but b does not.
                    throw new DefinitionError("Expected the both arguments to be SamplingStats instances of the same type");
                }
            }
            else
            {
                // Reached when a is not sampling stats at all, including null; b is not examined
                // in that case.
                throw new DefinitionError("Expected the both arguments to be SamplingStats instances of the same type");
            }
        }

        /// <summary>
        /// The 'TimingStats-Count' function.
        /// </summary>
        [CompilationSourceName("timingStatsCount")]
        public static NumericValue TimingStatsCount(NumericValue x)
        {
            // Timing-stats accessors follow the same dispatch, switching on the TimingStats cases
            // instead of the SamplingStats ones.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    // Count is an int for both element types, so both branches build a function
                    // returning int.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, int>.FromConverter(s => s.Count), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, int>.FromConverter(s => s.Count), v.Item));
                // Sampling stats, plain numbers and null all land here.
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-Minimum' function.
        /// </summary>
        [CompilationSourceName("timingStatsMinimum")]
        public static NumericValue TimingStatsMinimum(NumericValue x)
        {
            // Minimum keeps the element type: int stats give an int and double stats give a
            // double, so the wrapped result's case depends on the input.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    // Integer timing stats yield an int minimum.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, int>.FromConverter(s => s.Minimum), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    // Double timing stats yield a double minimum.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.Minimum), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-Maximum' function.
        /// </summary>
        [CompilationSourceName("timingStatsMaximum")]
        public static NumericValue TimingStatsMaximum(NumericValue x)
        {
            // Like Minimum, Maximum returns the element type of the stats rather than a fixed
            // double.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, int>.FromConverter(s => s.Maximum), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    // Double branch returns a double maximum.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.Maximum), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-Last' function.
        /// </summary>
        [CompilationSourceName("timingStatsLast")]
        public static NumericValue TimingStatsLast(NumericValue x)
        {
            // Last also follows the element type: int for int stats, double for double stats.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    // Integer timing stats: the lambda's return type is int.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, int>.FromConverter(s => s.Last), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.Last), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-MinimumTime' function.
        /// </summary>
        [CompilationSourceName("timingStatsMinimumTime")]
        public static NumericValue TimingStatsMinimumTime(NumericValue x)
        {
            // MinimumTime is read as a double for both element types, unlike Minimum, whose type
            // follows the stats.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    // The int variant still produces a double here, because the property read is a
                    // time.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, double>.FromConverter(s => s.MinimumTime), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.MinimumTime), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-MaximumTime' function.
        /// </summary>
        [CompilationSourceName("timingStatsMaximumTime")]
        public static NumericValue TimingStatsMaximumTime(NumericValue x)
        {
            // MaximumTime, like MinimumTime, is double for both variants.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, double>.FromConverter(s => s.MaximumTime), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.MaximumTime), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-StartTime' function.
        /// </summary>
        [CompilationSourceName("timingStatsStartTime")]
        public static NumericValue TimingStatsStartTime(NumericValue x)
        {
            // StartTime is read as a double from either variant.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, double>.FromConverter(s => s.StartTime), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.StartTime), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-LastTime' function.
        /// </summary>
        [CompilationSourceName("timingStatsLastTime")]
        public static NumericValue TimingStatsLastTime(NumericValue x)
        {
            // LastTime is a double for both variants, unlike Last, which follows the element type.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, double>.FromConverter(s => s.LastTime), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.LastTime), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-Sum' function.
        /// </summary>
        [CompilationSourceName("timingStatsSum")]
        public static NumericValue TimingStatsSum(NumericValue x)
        {
            // Sum is typed double even for int stats, so integer inputs produce a double-valued
            // result.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    // Integer timing stats: the converter is declared as TimingStats<int> to
                    // double.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, double>.FromConverter(s => s.Sum), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.Sum), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-Sum2' function.
        /// </summary>
        [CompilationSourceName("timingStatsSum2")]
        public static NumericValue TimingStatsSum2(NumericValue x)
        {
            // Sum2 follows the same pattern as Sum and is double for both variants.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, double>.FromConverter(s => s.Sum2), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.Sum2), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-Mean' function.
        /// </summary>
        [CompilationSourceName("timingStatsMean")]
        public static NumericValue TimingStatsMean(NumericValue x)
        {
            // Mean is read as a double from either variant.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, double>.FromConverter(s => s.Mean), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.Mean), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-Mean2' function.
        /// </summary>
        [CompilationSourceName("timingStatsMean2")]
        public static NumericValue TimingStatsMean2(NumericValue x)
        {
            // Mean2 mirrors the SamplingStats-Mean2 accessor but accepts only the timing cases.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, double>.FromConverter(s => s.Mean2), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.Mean2), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-Variance' function.
        /// </summary>
        [CompilationSourceName("timingStatsVariance")]
        public static NumericValue TimingStatsVariance(NumericValue x)
        {
            // Variance for timing stats, double for both variants; sampling stats are rejected
            // here and must go through SamplingStatsVariance.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, double>.FromConverter(s => s.Variance), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.Variance), v.Item));
                default:
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }

        /// <summary>
        /// The 'TimingStats-Deviation' function.
        /// </summary>
        [CompilationSourceName("timingStatsDeviation")]
        public static NumericValue TimingStatsDeviation(NumericValue x)
        {
            // Deviation for timing stats, double for both variants; it is the timing counterpart
            // of SamplingStatsDeviation.
            switch(x)
            {
                case NumericValue.TimingStatsIntValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<int>, double>.FromConverter(s => s.Deviation), v.Item));
                case NumericValue.TimingStatsDoubleValue v:
                    return NumericValue.Wrap(ClosureFactory.LiftBinary(FSharpFunc<TimingStats<double>, double>.FromConverter(s => s.Deviation), v.Item));
                default:
                    // Any non-timing case, including null, raises DefinitionError.
                    throw new DefinitionError("Expected the TimingStats instance");
            }
        }
    }
}
