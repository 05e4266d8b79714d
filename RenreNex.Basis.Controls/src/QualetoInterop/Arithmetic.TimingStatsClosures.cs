/*
 * Wraps TimingStats property reads, sample additions and block-running steps as F# function
 * objects, so C# code can pass them to F# simulation APIs that expect FSharpFunc values. The
 * stateless selectors, adders and converters are sealed singletons reached through a static
 * Instance field. The process closures instead hold a Block, a Transact or continuation parameters
 * in public fields. Each process closure follows one shape. It reads the ContParams from its
 * argument. If a cancellation is pending, it clears the flag and calls the cancel continuation.
 * Otherwise it builds or runs a Proc and passes on the same process id, parameters and Point.
 * ScheduleProcess, ProcessStartFunc and TransactContinuation chain together: a unit-returning
 * process runs first, and the stored Transact is then handed to the caller's success continuation.
 */
namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>
        /// Selector that returns the Maximum property of integer timing statistics. Its result type
        /// is int, matching the sample type. The time, sum and moment selectors below are declared
        /// to return double even for int statistics.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntMaximum : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, int>
        {
            /// <summary>
            /// The constructor takes no arguments and sets no state, so every instance behaves the
            /// same and the shared Instance below can stand in for any newly built one.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntMaximum()
            {
            }
            /// <summary>
            /// Applying this function value from F# lands in Invoke, which does nothing but read
            /// the property. Nothing is cached between calls, so each application sees the
            /// statistics object as it is at that moment.
            /// </summary>
            public override int Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                return stats.Maximum;
            }
            /// <summary>
            /// Created once by the static field initializer and reused wherever the selector is
            /// passed. Since the closure holds no fields, reusing one object gives the same results
            /// as allocating a new closure per use.
            /// </summary>
            internal static readonly TimingStatsIntMaximum Instance = new TimingStatsIntMaximum();
        }
        /// <summary>
        /// Double counterpart of the Maximum selector. The result type follows the sample type, so
        /// here it is double.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleMaximum : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            /// <summary>
            /// Stateless constructor, as in every selector. The debugger attribute only affects
            /// stepping and has no effect at run time.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleMaximum()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                // Plain property read with no transformation; the value reaches the caller exactly
                // as TimingStats reports it.
                return stats.Maximum;
            }
            internal static readonly TimingStatsDoubleMaximum Instance = new TimingStatsDoubleMaximum();
        }
        /// <summary>
        /// Reads the Last property of integer statistics. Like Maximum, it keeps the int sample
        /// type rather than widening to double.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntLast : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, int>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntLast()
            {
            }
            public override int Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                // No range or emptiness check is made here; whatever Last holds is returned as is.
                return stats.Last;
            }
            internal static readonly TimingStatsIntLast Instance = new TimingStatsIntLast();
        }
        /// <summary>
        /// Double version of the Last selector, returning the sample-typed value unchanged.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleLast : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleLast()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                return stats.Last;
            }
            internal static readonly TimingStatsDoubleLast Instance = new TimingStatsDoubleLast();
        }
        /// <summary>
        /// Reads MinimumTime from integer statistics. The closure is declared to return double, so
        /// callers always receive a double regardless of the sample type.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntMinimumTime : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntMinimumTime()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                // If MinimumTime has a narrower numeric type, C# converts it implicitly to the
                // declared double result.
                return stats.MinimumTime;
            }
            internal static readonly TimingStatsIntMinimumTime Instance = new TimingStatsIntMinimumTime();
        }
        /// <summary>
        /// Double-sample version of MinimumTime. Its signature matches the int variant's result
        /// type, so both can feed code that expects a double.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleMinimumTime : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleMinimumTime()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                return stats.MinimumTime;
            }
            internal static readonly TimingStatsDoubleMinimumTime Instance = new TimingStatsDoubleMinimumTime();
        }
        /// <summary>
        /// Reads MaximumTime from integer statistics and returns it as double, the same result type
        /// as the other time selectors.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntMaximumTime : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntMaximumTime()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                return stats.MaximumTime;
            }
            internal static readonly TimingStatsIntMaximumTime Instance = new TimingStatsIntMaximumTime();
        }
        /// <summary>
        /// MaximumTime selector for double samples, with a double result like the int version.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleMaximumTime : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleMaximumTime()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                return stats.MaximumTime;
            }
            internal static readonly TimingStatsDoubleMaximumTime Instance = new TimingStatsDoubleMaximumTime();
        }
        /// <summary>
        /// Reads StartTime from integer statistics. Declared as double, so it can be combined with
        /// the other time values without conversion.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntStartTime : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntStartTime()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                return stats.StartTime;
            }
            internal static readonly TimingStatsIntStartTime Instance = new TimingStatsIntStartTime();
        }
        /// <summary>
        /// StartTime selector for double samples.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleStartTime : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleStartTime()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                return stats.StartTime;
            }
            internal static readonly TimingStatsDoubleStartTime Instance = new TimingStatsDoubleStartTime();
        }
        /// <summary>
        /// Reads LastTime from integer statistics as a double.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntLastTime : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntLastTime()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                return stats.LastTime;
            }
            internal static readonly TimingStatsIntLastTime Instance = new TimingStatsIntLastTime();
        }
        /// <summary>
        /// LastTime selector for double samples. Apart from the generic argument, it matches the
        /// int version line for line.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleLastTime : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleLastTime()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                return stats.LastTime;
            }
            internal static readonly TimingStatsDoubleLastTime Instance = new TimingStatsDoubleLastTime();
        }
        /// <summary>
        /// Reads Sum from integer statistics. The closure is declared to return double, so callers
        /// get the total as a double even though each sample is an int.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntSum : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntSum()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                return stats.Sum;
            }
            internal static readonly TimingStatsIntSum Instance = new TimingStatsIntSum();
        }
        /// <summary>
        /// Sum selector for double samples, returning the stored total unchanged.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleSum : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleSum()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                return stats.Sum;
            }
            internal static readonly TimingStatsDoubleSum Instance = new TimingStatsDoubleSum();
        }
        /// <summary>
        /// Reads Sum2 from integer statistics and returns it as double.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntSumOfSquares : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntSumOfSquares()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                // The property read is Sum2, not a property named after the class. Any rename has
                // to follow the TimingStats member, not the closure name.
                return stats.Sum2;
            }
            internal static readonly TimingStatsIntSumOfSquares Instance = new TimingStatsIntSumOfSquares();
        }
        /// <summary>
        /// Sum2 selector for double samples.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleSumOfSquares : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleSumOfSquares()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                return stats.Sum2;
            }
            internal static readonly TimingStatsDoubleSumOfSquares Instance = new TimingStatsDoubleSumOfSquares();
        }
        /// <summary>
        /// Reads Mean from integer statistics. The result is declared as double, so a mean of int
        /// samples is not truncated at this boundary.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntMean : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntMean()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                return stats.Mean;
            }
            internal static readonly TimingStatsIntMean Instance = new TimingStatsIntMean();
        }
        /// <summary>
        /// Mean selector for double samples.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleMean : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleMean()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                return stats.Mean;
            }
            internal static readonly TimingStatsDoubleMean Instance = new TimingStatsDoubleMean();
        }
        /// <summary>
        /// Reads Mean2 from integer statistics and returns it as double, just as the property
        /// provides it.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntMeanOfSquares : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntMeanOfSquares()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                return stats.Mean2;
            }
            internal static readonly TimingStatsIntMeanOfSquares Instance = new TimingStatsIntMeanOfSquares();
        }
        /// <summary>
        /// Mean2 selector for double samples.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleMeanOfSquares : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleMeanOfSquares()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                return stats.Mean2;
            }
            internal static readonly TimingStatsDoubleMeanOfSquares Instance = new TimingStatsDoubleMeanOfSquares();
        }
        /// <summary>
        /// Reads Variance from integer statistics as a double. The standard deviation selectors
        /// below are built from this same property.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntVariance : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntVariance()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                return stats.Variance;
            }
            internal static readonly TimingStatsIntVariance Instance = new TimingStatsIntVariance();
        }
        /// <summary>
        /// Variance selector for double samples.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleVariance : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleVariance()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                return stats.Variance;
            }
            internal static readonly TimingStatsDoubleVariance Instance = new TimingStatsDoubleVariance();
        }
        /// <summary>
        /// The only selector that computes rather than reads. It returns the square root of
        /// Variance, for example a variance of 6.25 gives 2.5 and a variance of 0 gives 0.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsIntStandardDeviation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<int>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsIntStandardDeviation()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<int> stats)
            {
                // Math.Sqrt returns NaN for a negative or NaN variance and infinity for an
                // infinite one. Any such value passes through unchanged to the caller.
                return global::System.Math.Sqrt(stats.Variance);
            }
            internal static readonly TimingStatsIntStandardDeviation Instance = new TimingStatsIntStandardDeviation();
        }
        /// <summary>
        /// Double-sample standard deviation, computed the same way from Variance.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TimingStatsDoubleStandardDeviation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.TimingStats<double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TimingStatsDoubleStandardDeviation()
            {
            }
            public override double Invoke(global::Simulation.Qualeto.TimingStats<double> stats)
            {
                // Same square-root step as the int version. For example, a variance of 0.04 yields
                // 0.2.
                return global::System.Math.Sqrt(stats.Variance);
            }
            internal static readonly TimingStatsDoubleStandardDeviation Instance = new TimingStatsDoubleStandardDeviation();
        }
        /// <summary>
        /// Three-argument function of time, value and statistics. It is built on the optimized
        /// closure base, so F# can apply all three arguments in one Invoke call instead of through
        /// intermediate partial applications. The statistics come last, which suits partial
        /// application and piping.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AddIntSample : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<double, int, global::Simulation.Qualeto.TimingStats<int>, global::Simulation.Qualeto.TimingStats<int>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal AddIntSample()
            {
            }
            /// <summary>
            /// Argument order matters: time comes before value here, and the call to Add keeps that
            /// order.
            /// </summary>
            public override global::Simulation.Qualeto.TimingStats<int> Invoke(double time, int value, global::Simulation.Qualeto.TimingStats<int> stats)
            {
                // Returns Add's result as the statistics value for the next step, rather than
                // returning the argument it received.
                return stats.Add(time, value);
            }
            internal static readonly AddIntSample Instance = new AddIntSample();
        }
        /// <summary>
        /// Double-sample version of AddIntSample, with the same time, value, statistics argument
        /// order.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AddDoubleSample : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<double, double, global::Simulation.Qualeto.TimingStats<double>, global::Simulation.Qualeto.TimingStats<double>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal AddDoubleSample()
            {
            }
            public override global::Simulation.Qualeto.TimingStats<double> Invoke(double time, double value, global::Simulation.Qualeto.TimingStats<double> stats)
            {
                // As in the int version, the closure's result is whatever Add returns for this
                // time and value.
                return stats.Add(time, value);
            }
            internal static readonly AddDoubleSample Instance = new AddDoubleSample();
        }
        /// <summary>
        /// Lifts Arithmetic.ToBlockSource into an F# function value, so a single shared closure can
        /// map NumericValue items to BlockSourceNode.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConvertToWorkflowBlock : global::Microsoft.FSharp.Core.FSharpFunc<global::QualetoInterop.NumericValue, global::QualetoInterop.BlockSourceNode>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ConvertToWorkflowBlock()
            {
            }
            public override global::QualetoInterop.BlockSourceNode Invoke(global::QualetoInterop.NumericValue value)
            {
                // All the work happens in ToBlockSource. The closure adds no checks or caching of
                // its own.
                return global::QualetoInterop.Arithmetic.ToBlockSource(value);
            }
            internal static readonly ConvertToWorkflowBlock Instance = new ConvertToWorkflowBlock();
        }
        /// <summary>
        /// Projects the Block cell out of a BlockSourceNode. Its input type is
        /// ConvertToWorkflowBlock's output, so the two can be chained to go from a NumericValue to
        /// the Cell holding its Block.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ExtractBlock : global::Microsoft.FSharp.Core.FSharpFunc<global::QualetoInterop.BlockSourceNode, global::QualetoInterop.Cell<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ExtractBlock()
            {
            }
            public override global::QualetoInterop.Cell<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> Invoke(global::QualetoInterop.BlockSourceNode node)
            {
                // Returns the Cell object itself, not its contents, so a caller sees whatever the
                // cell holds when it reads it later.
                return node.Block;
            }
            internal static readonly ExtractBlock Instance = new ExtractBlock();
        }
        /// <summary>
        /// Process body taking a four-part tuple. The first item is the Transact to feed into the
        /// stored Block, followed by the process id, continuation parameters and Point. Unlike
        /// TransactContinuation and RunBlockWithHandlers, it receives its Transact on each call
        /// instead of holding it in a field.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RunBlockProcess : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// The block run for every Transact this closure receives. It is set once by the
            /// constructor and read on each invocation.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, double> Block;
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal RunBlockProcess(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, double> block)
            {
                this.Block = block;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> args)
            {
                // The tuple is unpacked by position, so the item order in the type argument must
                // match what callers build.
                global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact = args.Item1;
                global::Simulation.Qualeto.ProcId procId = args.Item2;
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters = args.Item3;
                global::Simulation.Qualeto.Point point = args.Item4;

                // Cancellation is checked before any block work starts, so a cancelled process
                // never reaches RunBlock.
                bool canc = parameters.Aux.Id.CancellationActivated;

                if (canc)
                {
                    // The flag is cleared before CCont runs, so any code reached through the
                    // cancel continuation sees cancellation as inactive.
                    parameters.Aux.Id.DeactivateCancellation();

                    // Passes null as the Unit argument, which is how F# represents the unit value.
                    // InvokeFast applies the two curried arguments in one step when the
                    // continuation supports it.
                    return
                        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>
                        (
                        parameters.Aux.CCont,
                        null,
                        point
                        );
                }
                else
                {
                    // RunBlock builds a fresh process from the stored Block and this call's
                    // Transact. Every invocation therefore gets its own Proc.
                    global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> process = global::QualetoInterop.Arithmetic.RunBlock(this.Block, transact);

                    // The new process receives the caller's process id, continuation parameters
                    // and Point unchanged. Its success, error and cancel paths therefore go
                    // through the same continuations this closure was given.
                    return
                        process.Invoke.Invoke
                        (
                        new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>
                        (
                        procId,
                        parameters,
                        point
                        )
                        );
                }
            }
        }
        /// <summary>
        /// Process body that runs a stored Block on a stored Input Transact. Failures while
        /// building the process are sent to the error continuation instead of being thrown.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RunBlockWithHandlers : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// Block passed to BlockModule.Run, together with Input, on each invocation.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, double> Block;
            /// <summary>
            /// Transact used twice: as the input to BlockModule.Run and as a constructor argument
            /// to HoldThenContinue.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal RunBlockWithHandlers(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, double> block, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input)
            {
                this.Block = block;
                Input = input;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> args)
            {
                global::Simulation.Qualeto.ProcId procId = args.Item1;
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters = args.Item2;
                global::Simulation.Qualeto.Point point = args.Item3;

                // Same cancellation gate as the other process closures. It runs before any Proc is
                // created.
                bool canc = parameters.Aux.Id.CancellationActivated;

                if (canc)
                {
                    // The pending cancellation is consumed here, then control passes to the cancel
                    // continuation with unit.
                    parameters.Aux.Id.DeactivateCancellation();

                    return
                        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>
                        (
                        parameters.Aux.CCont,
                        null,
                        point
                        );
                }
                else
                {
                    // Both locals start as null. created gets a value only if both steps inside
                    // the try finish; otherwise err is set and created is never read.
                    global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> created, current;

                    created =
                    current =
                        null;

                    // A null err after the try means construction succeeded. The branch below
                    // relies on that test alone.
                    System.Exception err = default(global::System.Exception);

                    try
                    {
                        // The argument order is Input first, then Block. The resulting
                        // Proc<double> is not run here; it is only handed to HoldThenContinue.
                        global::Simulation.Qualeto.Proc<double> blockRun =
                            global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, double>
                            (
                            Input,
                            this.Block
                            );

                        // Wraps the block run and Input in HoldThenContinue, producing a process
                        // whose result type is the Transact type that the caller's continuation
                        // expects.
                        created =
                            new
                            global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>
                            (
                            new global::QualetoInterop.Arithmetic.HoldThenContinue(Input, blockRun)
                            );
                    }
                    catch (global::System.Exception ex)
                    {
                        // Exception objects that do not derive from System.Exception reach C#
                        // wrapped in RuntimeWrappedException. The wrapped object is taken out so
                        // the error continuation sees what was actually thrown.
                        object obj = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException
                                        ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException
                                        : ex;

                        err = (global::System.Exception)obj;
                    }

                    // Only failures while building the Proc are routed to ECont. Invoking current
                    // happens outside the try, so anything it throws propagates to this method's
                    // caller.
                    if (!object.ReferenceEquals(err, null))
                        return
                            global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>
                            (
                            parameters.Aux.ECont,
                            err,
                            point
                            );
                    else
                    {
                        // current takes the created process only on the success path, so it is
                        // never used while null.
                        current = created;

                        // Runs the new process with the caller's own id, parameters and Point, so
                        // its result arrives at parameters.Cont.
                        return
                            current.Invoke.Invoke
                            (
                            new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>
                            (
                            procId,
                            parameters,
                            point
                            )
                            );
                    }
                }
            }
        }
        /// <summary>
        /// Process body that finishes at once by handing its stored Transact to the success
        /// continuation. It is the last link in the chain that ScheduleProcess starts.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TransactContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// The value delivered to parameters.Cont when this process runs without cancellation.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TransactContinuation(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact)
            {
                this.Transact = transact;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> args)
            {
                // The process id in Item1 is not read, because finishing with a stored value needs
                // only the parameters and the Point.
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters = args.Item2;
                global::Simulation.Qualeto.Point point = args.Item3;

                // Cancellation is checked again here even when the chain already checked it in
                // ScheduleProcess. A cancellation requested while the earlier process ran is
                // therefore honoured at this step.
                bool canc = parameters.Aux.Id.CancellationActivated;

                if (canc)
                {
                    parameters.Aux.Id.DeactivateCancellation();

                    return
                        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>
                        (
                        parameters.Aux.CCont,
                        null,
                        point
                        );
                }
                else
                {
                    // Completes the process by passing the stored Transact and the Point to the
                    // caller's success continuation.
                    return
                        global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>
                        (
                        parameters.Cont,
                        this.Transact,
                        point);
                }
            }
        }
        /// <summary>
        /// Two-argument continuation of unit and Point used as the success continuation of a
        /// unit-returning process. Once that process completes, this builds a TransactContinuation
        /// and runs it under the stored process id and parameters.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcessStartFunc : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// Transact to be delivered after the unit process finishes. It is forwarded to
            /// TransactContinuation unchanged.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ProcId ProcId;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> Params;
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ProcessStartFunc(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, global::Simulation.Qualeto.ProcId procId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters)
            {
                this.Transact = transact;
                // Fields are assigned in the constructor and not changed afterwards by any code
                // here.
                ProcId = procId;
                Params = parameters;
            }
            /// <summary>
            /// The unit argument carries no information and is ignored; only the Point is
            /// forwarded.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Core.Unit unit, global::Simulation.Qualeto.Point point)
            {
                // created and current both start as null, and current is assigned only after
                // construction succeeds.
                global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> created, current =
                created =
                null;

                System.Exception err = default(global::System.Exception);

                try
                {
                    // Building the follow-up process is the only step inside the try, so it is the
                    // only failure routed to ECont.
                    created =
                        new
                        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>
                        (
                        new global::QualetoInterop.Arithmetic.TransactContinuation(this.Transact)
                        );
                }
                catch (global::System.Exception ex)
                {
                    // Unwraps exception objects that do not derive from System.Exception, in the
                    // same way as RunBlockWithHandlers.
                    object obj = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException
                                    ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException
                                    : ex;

                    err = (global::System.Exception)obj;
                }

                // On a construction failure, control goes to the stored error continuation instead
                // of the success path.
                if (!object.ReferenceEquals(err, null))
                    return
                        global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>
                        (
                        Params.Aux.ECont,
                        err,
                        point
                        );
                else
                {
                    current = created;

                    // Runs TransactContinuation with the ProcId and Params captured when
                    // ScheduleProcess ran, so the Transact reaches the original caller's success
                    // continuation.
                    return
                        current.Invoke.Invoke
                        (
                        new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>
                        (
                        ProcId,
                        Params,
                        point
                        )
                        );
                }
            }
        }
        /// <summary>
        /// Process body that first runs a unit-returning process, then yields the stored Transact.
        /// It does this by giving the inner process a success continuation that resumes the outer
        /// one.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ScheduleProcess : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// Transact returned to the caller once Process completes. It is passed into
            /// ProcessStartFunc on each invocation.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> Process;
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ScheduleProcess(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> process)
            {
                this.Transact = transact;
                Process = process;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> args)
            {
                global::Simulation.Qualeto.ProcId procId = args.Item1;
                global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters = args.Item2;
                global::Simulation.Qualeto.Point point = args.Item3;

                // If cancellation is already pending, neither Process nor the follow-up step runs.
                bool canc = parameters.Aux.Id.CancellationActivated;

                if (canc)
                {
                    // The flag is cleared first, then the cancel continuation is called with unit
                    // at the current Point.
                    parameters.Aux.Id.DeactivateCancellation();

                    return
                        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>
                        (
                        parameters.Aux.CCont,
                        null,
                        point
                        );
                }
                else
                {
                    // The optimized two-argument closure can be used as a curried unit-to-Point
                    // function because that base class derives from the corresponding nested
                    // FSharpFunc type.
                    global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> continuation =
                        new global::QualetoInterop.Arithmetic.ProcessStartFunc(this.Transact, procId, parameters);

                    // Only the success continuation is replaced. Aux is shared, so the inner
                    // process uses the caller's error and cancel continuations and the same
                    // cancellation flag.
                    global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> unitParams =
                        new global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>
                        (
                        continuation,
                        parameters.Aux
                        );

                    // Trace: Process runs and, on success, calls continuation with unit and the
                    // Point. ProcessStartFunc then builds TransactContinuation, which checks
                    // cancellation and passes Transact to parameters.Cont.
                    return
                        Process.Invoke.Invoke
                        (
                        new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point>
                        (
                        procId,
                        unitParams,
                        point
                        )
                        );
                }
            }
        }
        [global::System.Serializable]
        internal sealed partial class CallbackState : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<double, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// Transact held by this two-argument closure of a double and a Point.
            /// </summary>
            public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ProcId ProcId;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> Continuation;
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal CallbackState(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, global::Simulation.Qualeto.ProcId procId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> continuation)
            {
                // All three fields are assigned once here from the constructor arguments.
                this.Transact = transact;
                ProcId = procId;
                Continuation = continuation;
            }
        }
    }
}
