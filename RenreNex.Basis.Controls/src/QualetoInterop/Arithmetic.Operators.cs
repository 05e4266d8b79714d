/*
 * Defines the F# function objects that the interop code passes to the simulation library. They
 * cover one-argument math on reals and ints, two-argument powers, angles and remainders,
 * operations on sampling and timing statistics, and factories that turn named dynamics into result
 * sources, plus two small holders of captured state. Every class is Serializable, and all but the
 * last two expose one shared Instance built once, which callers can pass instead of allocating a
 * closure. The two- and three-argument classes derive from OptimizedClosures.FSharpFunc, which
 * lets F# call Invoke with all arguments at once rather than applying them one at a time.
 */
using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>
        /// Math.Abs on a double never overflows: NaN stays NaN, and -3.5 gives 3.5.
        /// </summary>
        [Serializable]
        internal sealed class AbsOperator : FSharpFunc<double, double>
        {
            internal static readonly AbsOperator Instance = new AbsOperator();

            public override double Invoke(double x) => Math.Abs(x);
        }

        /// <summary>
        /// The result is in radians from 0 to π. Inputs outside -1 to 1, such as 1.5, give NaN
        /// rather than an exception.
        /// </summary>
        [Serializable]
        internal sealed class ArcCosineOperator : FSharpFunc<double, double>
        {
            internal static readonly ArcCosineOperator Instance = new ArcCosineOperator();

            public override double Invoke(double x) => Math.Acos(x);
        }

        /// <summary>
        /// The result lies between -π/2 and π/2; as with the arc cosine, inputs outside -1 to 1
        /// give NaN.
        /// </summary>
        [Serializable]
        internal sealed class ArcSineOperator : FSharpFunc<double, double>
        {
            internal static readonly ArcSineOperator Instance = new ArcSineOperator();

            public override double Invoke(double x) => Math.Asin(x);
        }

        /// <summary>
        /// Defined for every real. Results stay between -π/2 and π/2, and the infinities map to
        /// those bounds.
        /// </summary>
        [Serializable]
        internal sealed class ArcTangentOperator : FSharpFunc<double, double>
        {
            internal static readonly ArcTangentOperator Instance = new ArcTangentOperator();

            public override double Invoke(double x) => Math.Atan(x);
        }

        /// <summary>
        /// Rounds toward positive infinity, so -1.5 gives -1 and 1.2 gives 2.
        /// </summary>
        [Serializable]
        internal sealed class CeilingOperator : FSharpFunc<double, double>
        {
            internal static readonly CeilingOperator Instance = new CeilingOperator();

            public override double Invoke(double x) => Math.Ceiling(x);
        }

        /// <summary>
        /// Computes e raised to x. Inputs above about 709.78 overflow to positive infinity, and
        /// very negative inputs underflow to 0.
        /// </summary>
        [Serializable]
        internal sealed class ExponentialOperator : FSharpFunc<double, double>
        {
            internal static readonly ExponentialOperator Instance = new ExponentialOperator();

            public override double Invoke(double x) => Math.Exp(x);
        }

        /// <summary>
        /// Rounds toward negative infinity, so -1.5 gives -2; this differs from the truncation
        /// below.
        /// </summary>
        [Serializable]
        internal sealed class FloorOperator : FSharpFunc<double, double>
        {
            internal static readonly FloorOperator Instance = new FloorOperator();

            public override double Invoke(double x) => Math.Floor(x);
        }

        /// <summary>
        /// Drops the fraction toward zero, so -1.5 gives -1 and 2.7 gives 2.
        /// </summary>
        [Serializable]
        internal sealed class TruncateOperator : FSharpFunc<double, double>
        {
            internal static readonly TruncateOperator Instance = new TruncateOperator();

            public override double Invoke(double x) => Math.Truncate(x);
        }

        /// <summary>
        /// The one-argument Math.Round rounds halves to the even neighbour, so 2.5 gives 2 and 3.5
        /// gives 4.
        /// </summary>
        [Serializable]
        internal sealed class RoundOperator : FSharpFunc<double, double>
        {
            internal static readonly RoundOperator Instance = new RoundOperator();

            public override double Invoke(double x) => Math.Round(x);
        }

        /// <summary>
        /// Natural logarithm: 0 gives negative infinity and any negative input gives NaN, with no
        /// exception.
        /// </summary>
        [Serializable]
        internal sealed class NaturalLogarithmOperator : FSharpFunc<double, double>
        {
            internal static readonly NaturalLogarithmOperator Instance = new NaturalLogarithmOperator();

            public override double Invoke(double x) => Math.Log(x);
        }

        /// <summary>
        /// Base-10 logarithm with the same edge cases as the natural one; 1000 gives 3.
        /// </summary>
        [Serializable]
        internal sealed class Logarithm10Operator : FSharpFunc<double, double>
        {
            internal static readonly Logarithm10Operator Instance = new Logarithm10Operator();

            public override double Invoke(double x) => Math.Log10(x);
        }

        /// <summary>
        /// Negative inputs give NaN, and -0.0 gives -0.0.
        /// </summary>
        [Serializable]
        internal sealed class SquareRootOperator : FSharpFunc<double, double>
        {
            internal static readonly SquareRootOperator Instance = new SquareRootOperator();

            public override double Invoke(double x) => Math.Sqrt(x);
        }

        /// <summary>
        /// Takes radians, so an input of π gives -1.
        /// </summary>
        [Serializable]
        internal sealed class CosineOperator : FSharpFunc<double, double>
        {
            internal static readonly CosineOperator Instance = new CosineOperator();

            public override double Invoke(double x) => Math.Cos(x);
        }

        /// <summary>
        /// Never below 1 for finite input, and reaches positive infinity for large magnitudes of
        /// either sign.
        /// </summary>
        [Serializable]
        internal sealed class HyperbolicCosineOperator : FSharpFunc<double, double>
        {
            internal static readonly HyperbolicCosineOperator Instance = new HyperbolicCosineOperator();

            public override double Invoke(double x) => Math.Cosh(x);
        }

        /// <summary>
        /// Takes radians; results lie between -1 and 1, and an infinite input gives NaN.
        /// </summary>
        [Serializable]
        internal sealed class SineOperator : FSharpFunc<double, double>
        {
            internal static readonly SineOperator Instance = new SineOperator();

            public override double Invoke(double x) => Math.Sin(x);
        }

        /// <summary>
        /// Keeps the sign of its input and overflows to an infinity of that sign for large
        /// magnitudes.
        /// </summary>
        [Serializable]
        internal sealed class HyperbolicSineOperator : FSharpFunc<double, double>
        {
            internal static readonly HyperbolicSineOperator Instance = new HyperbolicSineOperator();

            public override double Invoke(double x) => Math.Sinh(x);
        }

        /// <summary>
        /// Takes radians. Near odd multiples of π/2 the result becomes very large in magnitude but
        /// not infinite, because π/2 is not exact in a double.
        /// </summary>
        [Serializable]
        internal sealed class TangentOperator : FSharpFunc<double, double>
        {
            internal static readonly TangentOperator Instance = new TangentOperator();

            public override double Invoke(double x) => Math.Tan(x);
        }

        /// <summary>
        /// Results stay between -1 and 1, so large inputs saturate instead of overflowing.
        /// </summary>
        [Serializable]
        internal sealed class HyperbolicTangentOperator : FSharpFunc<double, double>
        {
            internal static readonly HyperbolicTangentOperator Instance = new HyperbolicTangentOperator();

            public override double Invoke(double x) => Math.Tanh(x);
        }

        /// <summary>
        /// Flips only the sign, so 0.0 becomes -0.0 and NaN stays NaN.
        /// </summary>
        [Serializable]
        internal sealed class NegateDoubleOperator : FSharpFunc<double, double>
        {
            internal static readonly NegateDoubleOperator Instance = new NegateDoubleOperator();

            public override double Invoke(double x) => -x;
        }

        /// <summary>
        /// Integer negation. In an unchecked context int.MinValue negates to itself, because its
        /// positive counterpart does not fit in an int.
        /// </summary>
        [Serializable]
        internal sealed class NegateIntOperator : FSharpFunc<int, int>
        {
            internal static readonly NegateIntOperator Instance = new NegateIntOperator();

            public override int Invoke(int x) => -x;
        }

        /// <summary>
        /// Math.Atan2 takes the y coordinate first, so the first argument here acts as y and the
        /// second as x. Invoke(1, 0) gives π/2, and results span -π to π.
        /// </summary>
        [Serializable]
        internal sealed class ArcTangent2Operator : OptimizedClosures.FSharpFunc<double, double, double>
        {
            internal static readonly ArcTangent2Operator Instance = new ArcTangent2Operator();

            public override double Invoke(double x, double y) => Math.Atan2(x, y);
        }

        /// <summary>
        /// Raises x to y: Pow(2, 10) gives 1024 and Pow(0, 0) gives 1. A negative base with a
        /// fractional exponent, such as Pow(-8, 1/3), gives NaN.
        /// </summary>
        [Serializable]
        internal sealed class PowerOperator : OptimizedClosures.FSharpFunc<double, double, double>
        {
            internal static readonly PowerOperator Instance = new PowerOperator();

            public override double Invoke(double x, double y) => Math.Pow(x, y);
        }

        /// <summary>
        /// The four int remainder classes share one body. The C# remainder keeps the sign of the
        /// dividend, so -7 % 3 gives -1 and 7 % -3 gives 1, and a zero divisor throws
        /// DivideByZeroException.
        /// </summary>
        [Serializable]
        internal sealed class ModuloIntOperatorA : OptimizedClosures.FSharpFunc<int, int, int>
        {
            internal static readonly ModuloIntOperatorA Instance = new ModuloIntOperatorA();

            public override int Invoke(int x, int y) => x % y;
        }

        [Serializable]
        internal sealed class ModuloIntOperatorB : OptimizedClosures.FSharpFunc<int, int, int>
        {
            internal static readonly ModuloIntOperatorB Instance = new ModuloIntOperatorB();

            public override int Invoke(int x, int y) => x % y;
        }

        [Serializable]
        internal sealed class ModuloIntOperatorC : OptimizedClosures.FSharpFunc<int, int, int>
        {
            internal static readonly ModuloIntOperatorC Instance = new ModuloIntOperatorC();

            public override int Invoke(int x, int y) => x % y;
        }

        [Serializable]
        internal sealed class ModuloIntOperatorD : OptimizedClosures.FSharpFunc<int, int, int>
        {
            internal static readonly ModuloIntOperatorD Instance = new ModuloIntOperatorD();

            public override int Invoke(int x, int y) => x % y;
        }

        /// <summary>
        /// The real remainder follows the same sign rule, and 5.5 % 2 gives 1.5. A zero divisor
        /// yields NaN instead of throwing. The four classes after this one repeat the same body.
        /// </summary>
        [Serializable]
        internal sealed class ModuloDoubleOperatorA : OptimizedClosures.FSharpFunc<double, double, double>
        {
            internal static readonly ModuloDoubleOperatorA Instance = new ModuloDoubleOperatorA();

            public override double Invoke(double x, double y) => x % y;
        }

        [Serializable]
        internal sealed class ModuloDoubleOperatorB : OptimizedClosures.FSharpFunc<double, double, double>
        {
            internal static readonly ModuloDoubleOperatorB Instance = new ModuloDoubleOperatorB();

            public override double Invoke(double x, double y) => x % y;
        }

        [Serializable]
        internal sealed class ModuloDoubleOperatorC : OptimizedClosures.FSharpFunc<double, double, double>
        {
            internal static readonly ModuloDoubleOperatorC Instance = new ModuloDoubleOperatorC();

            public override double Invoke(double x, double y) => x % y;
        }

        [Serializable]
        internal sealed class ModuloDoubleOperatorD : OptimizedClosures.FSharpFunc<double, double, double>
        {
            internal static readonly ModuloDoubleOperatorD Instance = new ModuloDoubleOperatorD();

            public override double Invoke(double x, double y) => x % y;
        }

        [Serializable]
        internal sealed class ModuloDoubleOperatorE : OptimizedClosures.FSharpFunc<double, double, double>
        {
            internal static readonly ModuloDoubleOperatorE Instance = new ModuloDoubleOperatorE();

            public override double Invoke(double x, double y) => x % y;
        }

        /// <summary>
        /// The result is the value SamplingStats.Add returns for the new sample, not the argument
        /// passed in.
        /// </summary>
        [Serializable]
        internal sealed class IntSamplingStatsAddOperator : OptimizedClosures.FSharpFunc<SamplingStats<int>, int, SamplingStats<int>>
        {
            internal static readonly IntSamplingStatsAddOperator Instance = new IntSamplingStatsAddOperator();

            public override SamplingStats<int> Invoke(SamplingStats<int> stats, int x) => stats.Add(x);
        }

        /// <summary>
        /// Works on dynamics rather than plain statistics, so the time of each observation is
        /// available. Each evaluation of the returned dynamics runs both inputs at the same point
        /// and adds the value at point.Time; nothing is computed until a point is supplied.
        /// </summary>
        [Serializable]
        internal sealed class IntTimingStatsAddOperator : OptimizedClosures.FSharpFunc<Dynamics<TimingStats<int>>, Dynamics<int>, Dynamics<TimingStats<int>>>
        {
            internal static readonly IntTimingStatsAddOperator Instance = new IntTimingStatsAddOperator();

            /// <summary>The statistics with the value added at the time of each point.</summary>
            public override Dynamics<TimingStats<int>> Invoke(Dynamics<TimingStats<int>> stats, Dynamics<int> x) =>
                new Dynamics<TimingStats<int>>(FuncConvert.FromFunc<Point, TimingStats<int>>(point => stats.Invoke.Invoke(point).Add(point.Time, x.Invoke.Invoke(point))));
        }

        /// <summary>
        /// Count is an int for both element types. This reader and the minimum, maximum and mean
        /// readers below read a single property of the statistics.
        /// </summary>
        [Serializable]
        internal sealed class IntSamplingStatsCountOperator : FSharpFunc<SamplingStats<int>, int>
        {
            internal static readonly IntSamplingStatsCountOperator Instance = new IntSamplingStatsCountOperator();

            public override int Invoke(SamplingStats<int> stats) => stats.Count;
        }

        [Serializable]
        internal sealed class IntSamplingStatsMinimumOperator : FSharpFunc<SamplingStats<int>, int>
        {
            internal static readonly IntSamplingStatsMinimumOperator Instance = new IntSamplingStatsMinimumOperator();

            public override int Invoke(SamplingStats<int> stats) => stats.Minimum;
        }

        [Serializable]
        internal sealed class IntSamplingStatsMaximumOperator : FSharpFunc<SamplingStats<int>, int>
        {
            internal static readonly IntSamplingStatsMaximumOperator Instance = new IntSamplingStatsMaximumOperator();

            public override int Invoke(SamplingStats<int> stats) => stats.Maximum;
        }

        /// <summary>
        /// Mean is read as a double even for int samples.
        /// </summary>
        [Serializable]
        internal sealed class IntSamplingStatsMeanOperator : FSharpFunc<SamplingStats<int>, double>
        {
            internal static readonly IntSamplingStatsMeanOperator Instance = new IntSamplingStatsMeanOperator();

            public override double Invoke(SamplingStats<int> stats) => stats.Mean;
        }

        /// <summary>
        /// As in the int version, the result is the statistics that Add returns for the new real
        /// sample.
        /// </summary>
        [Serializable]
        internal sealed class DoubleSamplingStatsAddOperator : OptimizedClosures.FSharpFunc<SamplingStats<double>, double, SamplingStats<double>>
        {
            internal static readonly DoubleSamplingStatsAddOperator Instance = new DoubleSamplingStatsAddOperator();

            public override SamplingStats<double> Invoke(SamplingStats<double> stats, double x) => stats.Add(x);
        }

        /// <summary>
        /// Like the int timing version, it evaluates stats and x at one point and adds the value at
        /// point.Time.
        /// </summary>
        [Serializable]
        internal sealed class DoubleTimingStatsAddOperator : OptimizedClosures.FSharpFunc<Dynamics<TimingStats<double>>, Dynamics<double>, Dynamics<TimingStats<double>>>
        {
            internal static readonly DoubleTimingStatsAddOperator Instance = new DoubleTimingStatsAddOperator();

            /// <summary>The statistics with the value added at the time of each point.</summary>
            public override Dynamics<TimingStats<double>> Invoke(Dynamics<TimingStats<double>> stats, Dynamics<double> x) =>
                new Dynamics<TimingStats<double>>(FuncConvert.FromFunc<Point, TimingStats<double>>(point => stats.Invoke.Invoke(point).Add(point.Time, x.Invoke.Invoke(point))));
        }

        [Serializable]
        internal sealed class DoubleSamplingStatsCountOperator : FSharpFunc<SamplingStats<double>, int>
        {
            internal static readonly DoubleSamplingStatsCountOperator Instance = new DoubleSamplingStatsCountOperator();

            public override int Invoke(SamplingStats<double> stats) => stats.Count;
        }

        [Serializable]
        internal sealed class DoubleSamplingStatsMinimumOperator : FSharpFunc<SamplingStats<double>, double>
        {
            internal static readonly DoubleSamplingStatsMinimumOperator Instance = new DoubleSamplingStatsMinimumOperator();

            public override double Invoke(SamplingStats<double> stats) => stats.Minimum;
        }

        [Serializable]
        internal sealed class DoubleSamplingStatsMaximumOperator : FSharpFunc<SamplingStats<double>, double>
        {
            internal static readonly DoubleSamplingStatsMaximumOperator Instance = new DoubleSamplingStatsMaximumOperator();

            public override double Invoke(SamplingStats<double> stats) => stats.Maximum;
        }

        [Serializable]
        internal sealed class DoubleSamplingStatsMeanOperator : FSharpFunc<SamplingStats<double>, double>
        {
            internal static readonly DoubleSamplingStatsMeanOperator Instance = new DoubleSamplingStatsMeanOperator();

            public override double Invoke(SamplingStats<double> stats) => stats.Mean;
        }

        /// <summary>
        /// Each factory passes name, data and id unchanged to ResultSourceModule.FromDynamics. The
        /// overload is chosen at compile time by the element type of the dynamics, so the classes
        /// differ only in that type.
        /// </summary>
        [Serializable]
        internal sealed class IntResultSourceFactory : OptimizedClosures.FSharpFunc<string, Dynamics<int>, ResultId, ResultSource>
        {
            internal static readonly IntResultSourceFactory Instance = new IntResultSourceFactory();

            public override ResultSource Invoke(string name, Dynamics<int> data, ResultId id) => ResultSourceModule.FromDynamics(name, data, id);
        }

        /// <summary>
        /// Same signature and body as IntResultSourceFactory, with its own singleton.
        /// </summary>
        [Serializable]
        internal sealed class IntCellResultSourceFactory : OptimizedClosures.FSharpFunc<string, Dynamics<int>, ResultId, ResultSource>
        {
            internal static readonly IntCellResultSourceFactory Instance = new IntCellResultSourceFactory();

            public override ResultSource Invoke(string name, Dynamics<int> data, ResultId id) => ResultSourceModule.FromDynamics(name, data, id);
        }

        /// <summary>
        /// Forwards string dynamics, so text-valued results take the same FromDynamics path as
        /// numbers.
        /// </summary>
        [Serializable]
        internal sealed class StringResultSourceFactory : OptimizedClosures.FSharpFunc<string, Dynamics<string>, ResultId, ResultSource>
        {
            internal static readonly StringResultSourceFactory Instance = new StringResultSourceFactory();

            public override ResultSource Invoke(string name, Dynamics<string> data, ResultId id) => ResultSourceModule.FromDynamics(name, data, id);
        }

        [Serializable]
        internal sealed class DoubleResultSourceFactory : OptimizedClosures.FSharpFunc<string, Dynamics<double>, ResultId, ResultSource>
        {
            internal static readonly DoubleResultSourceFactory Instance = new DoubleResultSourceFactory();

            public override ResultSource Invoke(string name, Dynamics<double> data, ResultId id) => ResultSourceModule.FromDynamics(name, data, id);
        }

        /// <summary>
        /// The statistics factories pass whole SamplingStats or TimingStats dynamics, not their
        /// summary values.
        /// </summary>
        [Serializable]
        internal sealed class IntSamplingStatsResultSourceFactory : OptimizedClosures.FSharpFunc<string, Dynamics<SamplingStats<int>>, ResultId, ResultSource>
        {
            internal static readonly IntSamplingStatsResultSourceFactory Instance = new IntSamplingStatsResultSourceFactory();

            public override ResultSource Invoke(string name, Dynamics<SamplingStats<int>> data, ResultId id) => ResultSourceModule.FromDynamics(name, data, id);
        }

        [Serializable]
        internal sealed class DoubleSamplingStatsResultSourceFactory : OptimizedClosures.FSharpFunc<string, Dynamics<SamplingStats<double>>, ResultId, ResultSource>
        {
            internal static readonly DoubleSamplingStatsResultSourceFactory Instance = new DoubleSamplingStatsResultSourceFactory();

            public override ResultSource Invoke(string name, Dynamics<SamplingStats<double>> data, ResultId id) => ResultSourceModule.FromDynamics(name, data, id);
        }

        [Serializable]
        internal sealed class IntTimingStatsResultSourceFactory : OptimizedClosures.FSharpFunc<string, Dynamics<TimingStats<int>>, ResultId, ResultSource>
        {
            internal static readonly IntTimingStatsResultSourceFactory Instance = new IntTimingStatsResultSourceFactory();

            public override ResultSource Invoke(string name, Dynamics<TimingStats<int>> data, ResultId id) => ResultSourceModule.FromDynamics(name, data, id);
        }

        [Serializable]
        internal sealed class DoubleTimingStatsResultSourceFactory : OptimizedClosures.FSharpFunc<string, Dynamics<TimingStats<double>>, ResultId, ResultSource>
        {
            internal static readonly DoubleTimingStatsResultSourceFactory Instance = new DoubleTimingStatsResultSourceFactory();

            public override ResultSource Invoke(string name, Dynamics<TimingStats<double>> data, ResultId id) => ResultSourceModule.FromDynamics(name, data, id);
        }

        /// <summary>
        /// Unlike the classes above, each instance holds its own divisor, and there is no shared
        /// Instance.
        /// </summary>
        [Serializable]
        internal sealed class DivideDoubleByLengthFunc : FSharpFunc<double, double>
        {
            /// <summary>
            /// Public and writable, so changing it alters every later Invoke of this instance.
            /// </summary>
            public int Length;

            internal DivideDoubleByLengthFunc(int length)
            {
                Length = length;
            }

            /// <summary>
            /// The int length is converted to double before dividing, so 10 with a length of 4
            /// gives 2.5. A length of 0 gives infinity, or NaN when the value is also 0.
            /// </summary>
            public override double Invoke(double value) => value / Length;
        }

        internal sealed partial class EventContinuation
        {
            /// <summary>
            /// Holds the event given at construction. The field is public and not readonly, so it
            /// can be replaced afterwards.
            /// </summary>
            public Eventive<Microsoft.FSharp.Core.Unit> PendingEvent;

            internal EventContinuation(Eventive<Microsoft.FSharp.Core.Unit> pendingEvent)
            {
                PendingEvent = pendingEvent;
            }
        }
    }
}
