/*
 * Turns typed simulation statistics and values into one NumericValue simulation, and defines the
 * small F# function objects that Arithmetic uses for number conversions and for choosing between
 * two computations. Each Lift or Count method boxes its Dynamics source as a scalar, puts that in
 * a typed Cell and wraps it as a NumericValue. It then hands that value to its own closure class
 * and returns the closure as a Simulation<NumericValue>. ReadRefSimulation picks the Ref cell of a
 * BlockHandle by its tag and binds what it reads. Conversion closures hold no state and are
 * reached through static Instance fields. Branch closures capture two NumericValue computations
 * and a condition; on each call they either test the condition themselves or pass the choice to
 * Arithmetic.SelectBranch, then run the result with the same run or point.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>
        /// The value is built in three layers: Boxed.Scalar boxes the source, Cell.Create makes a
        /// typed cell from that box, and NumericValue.Wrap turns the cell into the shared value
        /// type. Only the closure class differs between methods. Three overloads share this name
        /// and differ only by source type (TimingStats&lt;int&gt;, double,
        /// SamplingStats&lt;double&gt;), and each passes the value to a different closure class. C#
        /// overload resolution on the caller's argument type therefore decides which closure is
        /// used.
        /// </summary>
        internal static Simulation<NumericValue> LiftDoubleTotal(Simulation.Qualeto.Dynamics<TimingStats<int>> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<TimingStats<int>>.Create(Boxed<Simulation.Qualeto.Dynamics<TimingStats<int>>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRunResultNinth(value));
        }

        /// <summary>
        /// Six methods take Dynamics&lt;int&gt;: LiftIntValue, LiftIntSnapshot, LiftIntTotal,
        /// LiftIntMax, LiftIntMin and LiftIntCountDelayed. They build the same NumericValue and
        /// differ only in the closure class that receives it. Swapping one call for another changes
        /// which closure runs, not how the value is wrapped.
        /// </summary>
        internal static Simulation<NumericValue> LiftIntValue(Simulation.Qualeto.Dynamics<int> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRunResultTenth(value));
        }

        internal static Simulation<NumericValue> LiftIntSnapshot(Simulation.Qualeto.Dynamics<int> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRun(value));
        }

        /// <summary>
        /// Four methods take Dynamics&lt;SamplingStats&lt;double&gt;&gt;: this one, a
        /// LiftDoubleValue overload, a LiftDoubleSample overload and a LiftDoubleTotal overload.
        /// Each wraps the source into an identical NumericValue and differs only in the closure
        /// class that receives it.
        /// </summary>
        internal static Simulation<NumericValue> LiftSamplingStatsDouble(Simulation.Qualeto.Dynamics<SamplingStats<double>> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<SamplingStats<double>>.Create(Boxed<Simulation.Qualeto.Dynamics<SamplingStats<double>>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRunResult(value));
        }

        /// <summary>
        /// LiftDoubleValue is overloaded. This version takes SamplingStats&lt;double&gt; dynamics
        /// and hands the value to ConstantStatsRun, while the Dynamics&lt;double&gt; version
        /// further down hands it to ConstantDoubleRun.
        /// </summary>
        internal static Simulation<NumericValue> LiftDoubleValue(Simulation.Qualeto.Dynamics<SamplingStats<double>> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<SamplingStats<double>>.Create(Boxed<Simulation.Qualeto.Dynamics<SamplingStats<double>>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantStatsRun(value));
        }

        internal static Simulation<NumericValue> LiftIntTotal(Simulation.Qualeto.Dynamics<int> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantIntRun(value));
        }

        /// <summary>
        /// LiftDoubleMean is overloaded as well: TimingStats&lt;int&gt; sources go to
        /// ConstantTimingRun here, and double sources go to ConstantRunThree further down.
        /// </summary>
        internal static Simulation<NumericValue> LiftDoubleMean(Simulation.Qualeto.Dynamics<TimingStats<int>> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<TimingStats<int>>.Create(Boxed<Simulation.Qualeto.Dynamics<TimingStats<int>>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantTimingRun(value));
        }

        internal static Simulation<NumericValue> LiftDoubleValue(Simulation.Qualeto.Dynamics<double> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<double>.Create(Boxed<Simulation.Qualeto.Dynamics<double>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantDoubleRun(value));
        }

        /// <summary>
        /// With a SamplingStats&lt;double&gt; argument this overload uses ConstantSamplingRun. A
        /// plain double argument picks the next overload, which uses ConstantDoubleValueRun.
        /// </summary>
        internal static Simulation<NumericValue> LiftDoubleSample(Simulation.Qualeto.Dynamics<SamplingStats<double>> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<SamplingStats<double>>.Create(Boxed<Simulation.Qualeto.Dynamics<SamplingStats<double>>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantSamplingRun(value));
        }

        internal static Simulation<NumericValue> LiftDoubleSample(Simulation.Qualeto.Dynamics<double> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<double>.Create(Boxed<Simulation.Qualeto.Dynamics<double>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantDoubleValueRun(value));
        }

        internal static Simulation<NumericValue> LiftIntMax(Simulation.Qualeto.Dynamics<int> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantIntValueRun(value));
        }

        internal static Simulation<NumericValue> LiftIntMin(Simulation.Qualeto.Dynamics<int> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantEmptyRun(value));
        }

        /// <summary>
        /// This LiftDoubleTotal overload is chosen for plain double dynamics and pairs the value
        /// with ConstantRunOne. The TimingStats&lt;int&gt; and SamplingStats&lt;double&gt;
        /// overloads use ConstantRunResultNinth and ConstantRunFive.
        /// </summary>
        internal static Simulation<NumericValue> LiftDoubleTotal(Simulation.Qualeto.Dynamics<double> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<double>.Create(Boxed<Simulation.Qualeto.Dynamics<double>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRunOne(value));
        }

        internal static Simulation<NumericValue> LiftIntCountDelayed(Simulation.Qualeto.Dynamics<int> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<int>.Create(Boxed<Simulation.Qualeto.Dynamics<int>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRunTwo(value));
        }

        internal static Simulation<NumericValue> LiftDoubleMean(Simulation.Qualeto.Dynamics<double> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<double>.Create(Boxed<Simulation.Qualeto.Dynamics<double>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRunThree(value));
        }

        /// <summary>
        /// LiftDynamics has two overloads, this one for SamplingStats&lt;int&gt; and the one for
        /// TimingStats&lt;double&gt;. They are the only lifting methods in this class for those two
        /// source types.
        /// </summary>
        internal static Simulation<NumericValue> LiftDynamics(Simulation.Qualeto.Dynamics<SamplingStats<int>> source)
        {
            // Int sampling statistics pass through the same wrapping.
            NumericValue value = NumericValue.Wrap(Cell<SamplingStats<int>>.Create(Boxed<Simulation.Qualeto.Dynamics<SamplingStats<int>>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRunFour(value));
        }

        internal static Simulation<NumericValue> LiftDoubleTotal(Simulation.Qualeto.Dynamics<SamplingStats<double>> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<SamplingStats<double>>.Create(Boxed<Simulation.Qualeto.Dynamics<SamplingStats<double>>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRunFive(value));
        }

        /// <summary>
        /// Takes the same TimingStats&lt;int&gt; source type as one LiftDoubleTotal and one
        /// LiftDoubleMean overload. The three build the same NumericValue and differ only in the
        /// closure: ConstantRunSix, ConstantRunResultNinth and ConstantTimingRun.
        /// </summary>
        internal static Simulation<NumericValue> CountIntDynamics(Simulation.Qualeto.Dynamics<TimingStats<int>> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<TimingStats<int>>.Create(Boxed<Simulation.Qualeto.Dynamics<TimingStats<int>>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRunSix(value));
        }

        internal static Simulation<NumericValue> LiftDynamics(Simulation.Qualeto.Dynamics<TimingStats<double>> source)
        {
            NumericValue value = NumericValue.Wrap(Cell<TimingStats<double>>.Create(Boxed<Simulation.Qualeto.Dynamics<TimingStats<double>>>.Scalar(source)));
            return new Simulation<NumericValue>(new ConstantRunSeven(value));
        }

        /// <summary>
        /// Turns a Ref-holding BlockHandle into a NumericValue simulation by dispatching on its tag
        /// A, accepting only tags 6 to 11. Each case first takes the boxed Ref from the subclass
        /// field and unboxes it with ArrayOps.GetScalar. It then builds a read with RefModule.Read,
        /// passes that through VarModule.Tabulate and runs it with EventiveModule.RunInStartTime,
        /// which yields a Simulation of Dynamics. Finally it wraps that result in the binder for
        /// the element type.
        /// </summary>
        internal static Simulation<NumericValue> ReadRefSimulation(BlockHandle entity, Unit unit)
        {
            // Each case casts on the assumption that the tag matches the runtime subclass. A
            // handle tagged 7 that is not a DoubleRefCell would throw InvalidCastException instead
            // of reaching the default branch. Example: tag 9 selects
            // DoubleSamplingStatsRefComputation, reads its zi field and returns a
            // DoubleSamplingStatsDynamicsBinder.
            switch (entity.A)
            {
                // Tags 6 and 7 hold plain int and double references. Tags 8 and 9 hold
                // SamplingStats of int and double, and tags 10 and 11 hold TimingStats of int and
                // double.
                case 6:
                {
                    BlockHandle.IntRefCell cell = (BlockHandle.IntRefCell)entity;
                    Boxed<Ref<int>> reference = cell.zf;
                    Simulation<Simulation.Qualeto.Dynamics<int>> dynamics = Simulation.Qualeto.EventiveModule.RunInStartTime<Simulation.Qualeto.Dynamics<int>>(Simulation.Qualeto.VarModule.Tabulate<int>(Simulation.Qualeto.RefModule.Read<int>(ArrayOps.GetScalar<Ref<int>>(reference))));
                    return new Simulation<NumericValue>(new IntDynamicsBinder2(dynamics));
                }
                case 7:
                {
                    BlockHandle.DoubleRefCell cell = (BlockHandle.DoubleRefCell)entity;
                    Boxed<Ref<double>> reference = cell.zg;
                    Simulation<Simulation.Qualeto.Dynamics<double>> dynamics = Simulation.Qualeto.EventiveModule.RunInStartTime<Simulation.Qualeto.Dynamics<double>>(Simulation.Qualeto.VarModule.Tabulate<double>(Simulation.Qualeto.RefModule.Read<double>(ArrayOps.GetScalar<Ref<double>>(reference))));
                    return new Simulation<NumericValue>(new DoubleDynamicsBinder(dynamics));
                }
                case 8:
                {
                    BlockHandle.IntSamplingStatsRefComputation cell = (BlockHandle.IntSamplingStatsRefComputation)entity;
                    Boxed<Ref<SamplingStats<int>>> reference = cell.zh;
                    Simulation<Simulation.Qualeto.Dynamics<SamplingStats<int>>> dynamics = Simulation.Qualeto.EventiveModule.RunInStartTime<Simulation.Qualeto.Dynamics<SamplingStats<int>>>(Simulation.Qualeto.VarModule.Tabulate<SamplingStats<int>>(Simulation.Qualeto.RefModule.Read<SamplingStats<int>>(ArrayOps.GetScalar<Ref<SamplingStats<int>>>(reference))));
                    return new Simulation<NumericValue>(new IntSamplingStatsDynamicsBinder(dynamics));
                }
                case 9:
                {
                    BlockHandle.DoubleSamplingStatsRefComputation cell = (BlockHandle.DoubleSamplingStatsRefComputation)entity;
                    Boxed<Ref<SamplingStats<double>>> reference = cell.zi;
                    Simulation<Simulation.Qualeto.Dynamics<SamplingStats<double>>> dynamics = Simulation.Qualeto.EventiveModule.RunInStartTime<Simulation.Qualeto.Dynamics<SamplingStats<double>>>(Simulation.Qualeto.VarModule.Tabulate<SamplingStats<double>>(Simulation.Qualeto.RefModule.Read<SamplingStats<double>>(ArrayOps.GetScalar<Ref<SamplingStats<double>>>(reference))));
                    return new Simulation<NumericValue>(new DoubleSamplingStatsDynamicsBinder(dynamics));
                }
                case 10:
                {
                    BlockHandle.IntTimingStatsRefComputation cell = (BlockHandle.IntTimingStatsRefComputation)entity;
                    Boxed<Ref<TimingStats<int>>> reference = cell.zj;
                    Simulation<Simulation.Qualeto.Dynamics<TimingStats<int>>> dynamics = Simulation.Qualeto.EventiveModule.RunInStartTime<Simulation.Qualeto.Dynamics<TimingStats<int>>>(Simulation.Qualeto.VarModule.Tabulate<TimingStats<int>>(Simulation.Qualeto.RefModule.Read<TimingStats<int>>(ArrayOps.GetScalar<Ref<TimingStats<int>>>(reference))));
                    return new Simulation<NumericValue>(new IntTimingStatsDynamicsBinder(dynamics));
                }
                case 11:
                {
                    BlockHandle.DoubleTimingStatsRefComputation cell = (BlockHandle.DoubleTimingStatsRefComputation)entity;
                    Boxed<Ref<TimingStats<double>>> reference = cell.zk;
                    Simulation<Simulation.Qualeto.Dynamics<TimingStats<double>>> dynamics = Simulation.Qualeto.EventiveModule.RunInStartTime<Simulation.Qualeto.Dynamics<TimingStats<double>>>(Simulation.Qualeto.VarModule.Tabulate<TimingStats<double>>(Simulation.Qualeto.RefModule.Read<TimingStats<double>>(ArrayOps.GetScalar<Ref<TimingStats<double>>>(reference))));
                    return new Simulation<NumericValue>(new DoubleTimingStatsDynamicsBinder(dynamics));
                }
                // Every other tag, including tags of handles that are not Ref cells, ends in a
                // DefinitionError, so callers must pass only Ref entities.
                default:
                    throw new DefinitionError("Expected the Ref<_> entity");
            }
        }

        /// <summary>
        /// Treats every nonzero int as true: 0 gives false, while 1, -3 and int.MinValue all give
        /// true.
        /// </summary>
        [Serializable]
        internal sealed class NonZeroIntToBool : FSharpFunc<int, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal NonZeroIntToBool()
            {
            }

            public override bool Invoke(int value)
            {
                return !(value == 0);
            }

            /// <summary>
            /// The class holds no fields, so this one shared instance can serve every caller.
            /// Further instances would behave identically.
            /// </summary>
            internal static readonly NonZeroIntToBool Instance = new NonZeroIntToBool();
        }

        /// <summary>
        /// Both 0.0 and -0.0 compare equal to zero and give false. NaN compares unequal to every
        /// value, so it gives true, as do tiny values such as 1e-300.
        /// </summary>
        [Serializable]
        internal sealed class NonZeroDoubleToBool : FSharpFunc<double, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal NonZeroDoubleToBool()
            {
            }

            public override bool Invoke(double value)
            {
                return !(value == 0d);
            }

            internal static readonly NonZeroDoubleToBool Instance = new NonZeroDoubleToBool();
        }

        /// <summary>
        /// Maps true to 1 and false to 0. BoolToIntFlag below has the same body.
        /// </summary>
        [Serializable]
        internal sealed class BoolToInt : FSharpFunc<bool, int>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal BoolToInt()
            {
            }

            public override int Invoke(bool value)
            {
                if (value)
                {
                    return 1;
                }
                return 0;
            }

            internal static readonly BoolToInt Instance = new BoolToInt();
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer and breaks ties toward the even one: 2.5
        /// gives 2, 3.5 gives 4 and -1.5 gives -2. NaN and values outside the int range throw
        /// OverflowException.
        /// </summary>
        [Serializable]
        internal sealed class DoubleToIntRounded : FSharpFunc<double, int>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal DoubleToIntRounded()
            {
            }

            public override int Invoke(double value)
            {
                return System.Convert.ToInt32(value);
            }

            internal static readonly DoubleToIntRounded Instance = new DoubleToIntRounded();
        }

        /// <summary>
        /// The double counterpart of BoolToInt: true gives 1.0 and false gives 0.0.
        /// </summary>
        [Serializable]
        internal sealed class BoolToDouble : FSharpFunc<bool, double>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal BoolToDouble()
            {
            }

            public override double Invoke(bool value)
            {
                if (value)
                {
                    return 1d;
                }
                return 0d;
            }

            internal static readonly BoolToDouble Instance = new BoolToDouble();
        }

        /// <summary>
        /// The implicit int-to-double widening is exact for every int, because double represents
        /// all integers up to 2^53 in magnitude. This conversion never loses precision or throws.
        /// </summary>
        [Serializable]
        internal sealed class IntToDouble : FSharpFunc<int, double>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntToDouble()
            {
            }

            public override double Invoke(int value)
            {
                return value;
            }

            internal static readonly IntToDouble Instance = new IntToDouble();
        }

        /// <summary>
        /// Same mapping as BoolToInt (true gives 1, false gives 0), but in a separate class with
        /// its own Instance.
        /// </summary>
        [Serializable]
        internal sealed class BoolToIntFlag : FSharpFunc<bool, int>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal BoolToIntFlag()
            {
            }

            public override int Invoke(bool value)
            {
                if (value)
                {
                    return 1;
                }
                return 0;
            }

            internal static readonly BoolToIntFlag Instance = new BoolToIntFlag();
        }

        /// <summary>
        /// The cast drops the fraction toward zero: 2.7 gives 2 and -2.7 gives -2, where
        /// DoubleToIntRounded gives 3 and -3. In an unchecked context, NaN and out-of-range values
        /// give an unspecified int instead of an exception.
        /// </summary>
        [Serializable]
        internal sealed class DoubleToIntTruncated : FSharpFunc<double, int>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal DoubleToIntTruncated()
            {
            }

            public override int Invoke(double value)
            {
                return (int)value;
            }

            internal static readonly DoubleToIntTruncated Instance = new DoubleToIntTruncated();
        }

        /// <summary>
        /// Adapts Arithmetic.Sift as a two-argument F# function. Deriving from
        /// OptimizedClosures.FSharpFunc lets F# callers apply both NumericValue arguments in one
        /// Invoke call, without an intermediate partial application.
        /// </summary>
        [Serializable]
        internal sealed class CombineResults : OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal CombineResults()
            {
            }

            public override NumericValue Invoke(NumericValue first, NumericValue second)
            {
                return Arithmetic.Sift(first, second);
            }

            internal static readonly CombineResults Instance = new CombineResults();
        }

        /// <summary>
        /// Same body as CombineResults: both forward first and second to Sift in that order, so
        /// argument order is preserved.
        /// </summary>
        [Serializable]
        internal sealed class CombineResultsPair : OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal CombineResultsPair()
            {
            }

            public override NumericValue Invoke(NumericValue first, NumericValue second)
            {
                return Arithmetic.Sift(first, second);
            }

            internal static readonly CombineResultsPair Instance = new CombineResultsPair();
        }

        /// <summary>
        /// On every call it asks Arithmetic.SelectBranch for a simulation built from the two
        /// NumericValue simulations, the bool parameter and a null last argument. It then invokes
        /// that simulation with the same run; no choice is kept between calls.
        /// </summary>
        [Serializable]
        internal sealed class ParameterSwitchSimulation : FSharpFunc<Simulation.Qualeto.Run, NumericValue>
        {
            /// <summary>
            /// These fields are public and read on each Invoke, so reassigning them after
            /// construction changes the result of later calls.
            /// </summary>
            public Simulation<NumericValue> left;
            public Simulation<NumericValue> right;
            public Parameter<bool> switchParameter;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ParameterSwitchSimulation(Simulation<NumericValue> left, Simulation<NumericValue> right, Parameter<bool> switchParameter)
            {
                this.left = left;
                this.right = right;
                this.switchParameter = switchParameter;
            }

            public override NumericValue Invoke(Simulation.Qualeto.Run run)
            {
                Simulation<NumericValue> simulation = Arithmetic.SelectBranch(left, right, switchParameter, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Adapts a Parameter&lt;bool&gt; into a plain function of the run by invoking the
        /// parameter's own function with that run.
        /// </summary>
        [Serializable]
        internal sealed class ParameterValueFunction : FSharpFunc<Simulation.Qualeto.Run, bool>
        {
            public Parameter<bool> parameter;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ParameterValueFunction(Parameter<bool> parameter)
            {
                this.parameter = parameter;
            }

            public override bool Invoke(Simulation.Qualeto.Run run)
            {
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Evaluates the condition for the run first, then invokes only the chosen branch with that
        /// same run, so the other simulation is not run on that call. Example: if the condition
        /// gives false for run r, the result is whenFalse evaluated at r.
        /// </summary>
        [Serializable]
        internal sealed class ConditionalSimulation : FSharpFunc<Simulation.Qualeto.Run, NumericValue>
        {
            public Simulation<NumericValue> whenTrue;
            public Simulation<NumericValue> whenFalse;
            /// <summary>
            /// DebuggerBrowsable Never hides this field from debugger variable views. It still
            /// holds the condition that Invoke evaluates.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Simulation<bool> condition;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ConditionalSimulation(Simulation<NumericValue> whenTrue, Simulation<NumericValue> whenFalse, Simulation<bool> condition)
            {
                this.whenTrue = whenTrue;
                this.whenFalse = whenFalse;
                this.condition = condition;
            }

            public override NumericValue Invoke(Simulation.Qualeto.Run run)
            {
                bool flag = condition.Invoke.Invoke(run);
                Simulation<NumericValue> branch;
                if (flag)
                {
                    branch = whenTrue;
                }
                else
                {
                    branch = whenFalse;
                }
                return branch.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Like ParameterSwitchSimulation, but with a Simulation&lt;bool&gt; condition. The choice
        /// goes to the matching SelectBranch overload, with null as the last argument, on every
        /// call, and the result is run with the same run.
        /// </summary>
        [Serializable]
        internal sealed class DynamicBranchSimulation : FSharpFunc<Simulation.Qualeto.Run, NumericValue>
        {
            public Simulation<NumericValue> whenTrue;
            public Simulation<NumericValue> whenFalse;
            public Simulation<bool> condition;
            [System.Diagnostics.DebuggerNonUserCode]
            internal DynamicBranchSimulation(Simulation<NumericValue> whenTrue, Simulation<NumericValue> whenFalse, Simulation<bool> condition)
            {
                this.whenTrue = whenTrue;
                this.whenFalse = whenFalse;
                this.condition = condition;
            }

            public override NumericValue Invoke(Simulation.Qualeto.Run run)
            {
                Simulation<NumericValue> simulation = Arithmetic.SelectBranch(whenTrue, whenFalse, condition, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Follows the same steps as ConditionalSimulation: the condition is evaluated first, then
        /// only the selected branch runs, both with the same run.
        /// </summary>
        [Serializable]
        internal sealed class ConditionalBranchSimulation : FSharpFunc<Simulation.Qualeto.Run, NumericValue>
        {
            public Simulation<NumericValue> whenTrue;
            public Simulation<NumericValue> whenFalse;
            public Simulation<bool> condition;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ConditionalBranchSimulation(Simulation<NumericValue> whenTrue, Simulation<NumericValue> whenFalse, Simulation<bool> condition)
            {
                this.whenTrue = whenTrue;
                this.whenFalse = whenFalse;
                this.condition = condition;
            }

            public override NumericValue Invoke(Simulation.Qualeto.Run run)
            {
                bool flag = condition.Invoke.Invoke(run);
                Simulation<NumericValue> branch;
                if (flag)
                {
                    branch = whenTrue;
                }
                else
                {
                    branch = whenFalse;
                }
                return branch.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Works per time point: SelectBranch combines the two NumericValue simulations and the
        /// Dynamics&lt;bool&gt; condition into a Dynamics&lt;double&gt;. That result is evaluated
        /// at the same point this closure received, and is rebuilt on every call.
        /// </summary>
        [Serializable]
        internal sealed class DynamicsBranchDouble : FSharpFunc<Point, double>
        {
            public Simulation<NumericValue> whenTrue;
            public Simulation<NumericValue> whenFalse;
            public Dynamics<bool> condition;
            [System.Diagnostics.DebuggerNonUserCode]
            internal DynamicsBranchDouble(Simulation<NumericValue> whenTrue, Simulation<NumericValue> whenFalse, Dynamics<bool> condition)
            {
                this.whenTrue = whenTrue;
                this.whenFalse = whenFalse;
                this.condition = condition;
            }

            public override double Invoke(Point point)
            {
                Dynamics<double> dynamics = Arithmetic.SelectBranch(whenTrue, whenFalse, condition, null);
                return dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Unlike DynamicsBranchDouble, this closure evaluates the condition itself at the point
        /// and passes the resulting bool to the SelectBranch overload that takes a flag. The
        /// returned Dynamics&lt;double&gt; is then evaluated at the same point.
        /// </summary>
        [Serializable]
        internal sealed class DynamicsBranchValue : FSharpFunc<Point, double>
        {
            public Simulation<NumericValue> whenTrue;
            public Simulation<NumericValue> whenFalse;
            public Dynamics<bool> condition;
            [System.Diagnostics.DebuggerNonUserCode]
            internal DynamicsBranchValue(Simulation<NumericValue> whenTrue, Simulation<NumericValue> whenFalse, Dynamics<bool> condition)
            {
                this.whenTrue = whenTrue;
                this.whenFalse = whenFalse;
                this.condition = condition;
            }

            public override double Invoke(Point point)
            {
                bool flag = condition.Invoke.Invoke(point);
                Dynamics<double> dynamics = Arithmetic.SelectBranch(whenTrue, whenFalse, flag);
                return dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Lifts a run-level simulation to a point-level function by passing only point.Run; the
        /// point's time is not passed on. Two points of the same run therefore invoke the
        /// simulation with identical input.
        /// </summary>
        [Serializable]
        internal sealed class RunSimulationAtPoint : FSharpFunc<Point, NumericValue>
        {
            public Simulation<NumericValue> simulation;
            [System.Diagnostics.DebuggerNonUserCode]
            internal RunSimulationAtPoint(Simulation<NumericValue> simulation)
            {
                this.simulation = simulation;
            }

            public override NumericValue Invoke(Point point)
            {
                return simulation.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Evaluates twice at one point. The source first gives a NumericValue,
        /// NumericToDoubleDynamics turns that into a Dynamics&lt;double&gt;, and the new dynamics
        /// is evaluated at the same point. The conversion is rebuilt on every call.
        /// </summary>
        [Serializable]
        internal sealed class DynamicsToDouble : FSharpFunc<Point, double>
        {
            [System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dynamics<NumericValue> source;
            [System.Diagnostics.DebuggerNonUserCode]
            internal DynamicsToDouble(Dynamics<NumericValue> source)
            {
                this.source = source;
            }

            public override double Invoke(Point point)
            {
                NumericValue value = source.Invoke.Invoke(point);
                Dynamics<double> dynamics = Arithmetic.NumericToDoubleDynamics(value);
                return dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Returns the stored number for every point, whatever its run or time.
        /// </summary>
        [Serializable]
        internal sealed class ConstantDouble : FSharpFunc<Point, double>
        {
            public double value;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ConstantDouble(double value)
            {
                this.value = value;
            }

            public override double Invoke(Point point)
            {
                return value;
            }
        }

        /// <summary>
        /// Evaluates the source at the point and rebuilds a Dynamics&lt;double&gt; from that number
        /// with DoubleToDynamics. It then evaluates the new dynamics at the same point, so both
        /// steps see one point.
        /// </summary>
        [Serializable]
        internal sealed class DynamicsDoubleLift : FSharpFunc<Point, double>
        {
            [System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dynamics<double> source;
            [System.Diagnostics.DebuggerNonUserCode]
            internal DynamicsDoubleLift(Dynamics<double> source)
            {
                this.source = source;
            }

            public override double Invoke(Point point)
            {
                double value = source.Invoke.Invoke(point);
                Dynamics<double> dynamics = Arithmetic.DoubleToDynamics(value);
                return dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Same behavior as RunSimulationAtPoint: only the point's run reaches the captured
        /// simulation.
        /// </summary>
        [Serializable]
        internal sealed class RunAtPoint : FSharpFunc<Point, NumericValue>
        {
            public Simulation<NumericValue> simulation;
            [System.Diagnostics.DebuggerNonUserCode]
            internal RunAtPoint(Simulation<NumericValue> simulation)
            {
                this.simulation = simulation;
            }

            public override NumericValue Invoke(Point point)
            {
                return simulation.Invoke.Invoke(point.Run);
            }
        }

        [Serializable]
        internal sealed partial class DynamicMapClosure : FSharpFunc<Point, double>
        {
            /// <summary>
            /// Hidden from debugger views. This public field holds the NumericValue dynamics given
            /// to the constructor and can be replaced after construction.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dynamics<NumericValue> Source;
            /// <summary>
            /// Construction only stores the source; no evaluation happens here.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            internal DynamicMapClosure(Dynamics<NumericValue> source)
            {
                Source = source;
            }
        }
    }
}
