/*
 * Builds random numbers for each transact from other per-transact actions: a uniform double, a
 * uniform integer and a triangular double. Each builder takes a transact and returns an Eventive
 * that does nothing until it is run at a Point. When run, the Eventive evaluates the first
 * action's Eventive, applies the next action to the same transact, and nests one closure per
 * bound. The last factory turns the gathered values into a Parameter and samples it against the
 * point's Run. Every bound is read at the same Point in argument order, and a new Parameter is
 * built on each run, so the bounds can differ between transacts and times.
 */
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using TransactItem = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        internal sealed partial class ChainTransactDouble : FSharpFunc<TransactItem, Eventive<double>>
        {
            internal ChainTransactDouble(FSharpFunc<TransactItem, Eventive<double>> firstAction, FSharpFunc<TransactItem, Eventive<double>> secondAction)
            {
                FirstAction = firstAction;
                SecondAction = secondAction;
            }

            /// <summary>
            /// Captures both actions and this transact in a TransactEventiveChain and wraps it in
            /// an Eventive. Nothing is evaluated until that Eventive is run at a Point.
            /// </summary>
            public override Eventive<double> Invoke(TransactItem transact)
            {
                return new Eventive<double>(new TransactEventiveChain(FirstAction, SecondAction, transact));
            }
        }

        /// <summary>
        /// Samples a Parameter at a Point. A Parameter is a function of the simulation run, so it
        /// is invoked with point.Run rather than the point itself.
        /// </summary>
        internal sealed class ParameterSamplerDouble : FSharpFunc<Point, double>
        {
            public Parameter<double> Parameter;

            internal ParameterSamplerDouble(Parameter<double> parameter)
            {
                Parameter = parameter;
            }

            public override double Invoke(Point point)
            {
                return Parameter.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Point function that ignores its point and always returns Value. It is used to return an
        /// already computed number through an Eventive.
        /// </summary>
        internal sealed class ConstantDouble2 : FSharpFunc<Point, double>
        {
            public double Value;

            internal ConstantDouble2(double value)
            {
                Value = value;
            }

            public override double Invoke(Point point)
            {
                return Value;
            }
        }

        internal sealed class EventLiftDouble : FSharpFunc<Point, double>
        {
            public Eventive<double> Source;

            internal EventLiftDouble(Eventive<double> source)
            {
                Source = source;
            }

            /// <summary>
            /// Runs Source once at this point, so a random source makes one draw. The number is
            /// then wrapped in a ConstantDouble2 Eventive and run at the same point, which returns
            /// it unchanged.
            /// </summary>
            public override double Invoke(Point point)
            {
                double value = Source.Invoke.Invoke(point);
                Eventive<double> constant = new Eventive<double>(new ConstantDouble2(value));
                return constant.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Last step of the uniform double chain. Minimum is already a number, but the maximum is
        /// still an Eventive and is evaluated here.
        /// </summary>
        internal sealed class UniformDoubleFactory : FSharpFunc<Point, double>
        {
            public double Minimum;
            public Eventive<double> MaximumSource;

            internal UniformDoubleFactory(double minimum, Eventive<double> maximumSource)
            {
                Minimum = minimum;
                MaximumSource = maximumSource;
            }

            public override double Invoke(Point point)
            {
                // Example: Minimum 2.0, with MaximumSource giving 5.0 at this point, produces
                // RandomUniform(2.0, 5.0) and one sample from it.
                double maximum = MaximumSource.Invoke.Invoke(point);
                // A new Parameter is built on every run, so the upper bound follows whatever
                // MaximumSource gives at the current point.
                Parameter<double> parameter = ParameterModule.RandomUniform(Minimum, maximum);
                Eventive<double> sampled = new Eventive<double>(new ParameterSamplerDouble(parameter));
                Eventive<double> lifted = new Eventive<double>(new EventLiftDouble(sampled));
                return lifted.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Middle step of the uniform double chain. Source is the Eventive for the lower bound, and
        /// Inner is an action that has not yet been applied to Input.
        /// </summary>
        internal sealed class TransactDoubleBinder : FSharpFunc<Point, double>
        {
            public FSharpFunc<TransactItem, Eventive<double>> Inner;
            public TransactItem Input;
            public Eventive<double> Source;

            internal TransactDoubleBinder(FSharpFunc<TransactItem, Eventive<double>> inner, TransactItem input, Eventive<double> source)
            {
                Inner = inner;
                Input = input;
                Source = source;
            }

            public override double Invoke(Point point)
            {
                // The minimum is evaluated before Inner is applied to Input. Any effects of the
                // first Eventive at this point therefore happen before the second Eventive is even
                // built.
                double minimum = Source.Invoke.Invoke(point);
                Eventive<double> maximumSource = Inner.Invoke(Input);
                // The minimum is now a fixed number, while the maximum stays an Eventive for
                // UniformDoubleFactory to run at this same point.
                Eventive<double> next = new Eventive<double>(new UniformDoubleFactory(minimum, maximumSource));
                return next.Invoke.Invoke(point);
            }
        }

        internal sealed class TransactIntEvaluator : FSharpFunc<Point, int>
        {
            public FSharpFunc<TransactItem, Eventive<int>> First;
            public FSharpFunc<TransactItem, Eventive<int>> Second;
            public TransactItem Subject;

            internal TransactIntEvaluator(FSharpFunc<TransactItem, Eventive<int>> first, FSharpFunc<TransactItem, Eventive<int>> second, TransactItem subject)
            {
                First = first;
                Second = second;
                Subject = subject;
            }

            /// <summary>
            /// Runs the integer uniform chain for one transact. First is applied to Subject for the
            /// lower bound's Eventive. Second is passed on unapplied to TransactIntBinder, which
            /// evaluates it at the same point.
            /// </summary>
            public override int Invoke(Point point)
            {
                Eventive<int> source = First.Invoke(Subject);
                Eventive<int> next = new Eventive<int>(new TransactIntBinder(Second, Subject, source));
                return next.Invoke.Invoke(point);
            }
        }

        internal sealed class TransactIntEventive : FSharpFunc<TransactItem, Eventive<int>>
        {
            public FSharpFunc<TransactItem, Eventive<int>> First;
            public FSharpFunc<TransactItem, Eventive<int>> Second;

            internal TransactIntEventive(FSharpFunc<TransactItem, Eventive<int>> first, FSharpFunc<TransactItem, Eventive<int>> second)
            {
                First = first;
                Second = second;
            }

            /// <summary>
            /// Gives each transact its own TransactIntEvaluator bound to it. First and Second are
            /// applied only when the returned Eventive runs.
            /// </summary>
            public override Eventive<int> Invoke(TransactItem transact)
            {
                return new Eventive<int>(new TransactIntEvaluator(First, Second, transact));
            }
        }

        internal sealed class ParameterSamplerInt : FSharpFunc<Point, int>
        {
            public Parameter<int> Parameter;

            internal ParameterSamplerInt(Parameter<int> parameter)
            {
                Parameter = parameter;
            }

            /// <summary>
            /// Integer counterpart of ParameterSamplerDouble: the Parameter is evaluated against
            /// point.Run.
            /// </summary>
            public override int Invoke(Point point)
            {
                return Parameter.Invoke.Invoke(point.Run);
            }
        }

        internal sealed class ConstantInt : FSharpFunc<Point, int>
        {
            public int Value;

            internal ConstantInt(int value)
            {
                Value = value;
            }

            /// <summary>
            /// Ignores the point and always returns the stored integer.
            /// </summary>
            public override int Invoke(Point point)
            {
                return Value;
            }
        }

        internal sealed class EventLiftInt : FSharpFunc<Point, int>
        {
            public Eventive<int> Source;

            internal EventLiftInt(Eventive<int> source)
            {
                Source = source;
            }

            /// <summary>
            /// Runs Source once, then returns the integer through a ConstantInt Eventive at the
            /// same point, so the value comes back unchanged.
            /// </summary>
            public override int Invoke(Point point)
            {
                int value = Source.Invoke.Invoke(point);
                Eventive<int> constant = new Eventive<int>(new ConstantInt(value));
                return constant.Invoke.Invoke(point);
            }
        }

        internal sealed class UniformIntFactory : FSharpFunc<Point, int>
        {
            public int Minimum;
            public Eventive<int> MaximumSource;

            internal UniformIntFactory(int minimum, Eventive<int> maximumSource)
            {
                Minimum = minimum;
                MaximumSource = maximumSource;
            }

            /// <summary>
            /// Last step of the integer uniform chain. The upper bound is evaluated now, at the
            /// point where the sample is drawn.
            /// </summary>
            public override int Invoke(Point point)
            {
                int maximum = MaximumSource.Invoke.Invoke(point);
                // Example: Minimum 1, with MaximumSource giving 6, produces RandomUniformInt(1,
                // 6), sampled once against point.Run.
                Parameter<int> parameter = ParameterModule.RandomUniformInt(Minimum, maximum);
                Eventive<int> sampled = new Eventive<int>(new ParameterSamplerInt(parameter));
                Eventive<int> lifted = new Eventive<int>(new EventLiftInt(sampled));
                return lifted.Invoke.Invoke(point);
            }
        }

        internal sealed class TransactIntBinder : FSharpFunc<Point, int>
        {
            public FSharpFunc<TransactItem, Eventive<int>> Inner;
            public TransactItem Input;
            public Eventive<int> Source;

            internal TransactIntBinder(FSharpFunc<TransactItem, Eventive<int>> inner, TransactItem input, Eventive<int> source)
            {
                Inner = inner;
                Input = input;
                Source = source;
            }

            /// <summary>
            /// Evaluates the lower bound before Inner is applied to Input. This keeps the first
            /// action's effects ahead of the second's.
            /// </summary>
            public override int Invoke(Point point)
            {
                int minimum = Source.Invoke.Invoke(point);
                Eventive<int> maximumSource = Inner.Invoke(Input);
                // The upper bound stays an Eventive and is run by UniformIntFactory at this same
                // point.
                Eventive<int> next = new Eventive<int>(new UniformIntFactory(minimum, maximumSource));
                return next.Invoke.Invoke(point);
            }
        }

        internal sealed class TransactDoubleSelector : FSharpFunc<Point, double>
        {
            public FSharpFunc<TransactItem, Eventive<double>> First;
            public FSharpFunc<TransactItem, Eventive<double>> Second;
            public FSharpFunc<TransactItem, Eventive<double>> Third;
            public TransactItem Input;

            internal TransactDoubleSelector(FSharpFunc<TransactItem, Eventive<double>> first, FSharpFunc<TransactItem, Eventive<double>> second, FSharpFunc<TransactItem, Eventive<double>> third, TransactItem input)
            {
                First = first;
                Second = second;
                Third = third;
                Input = input;
            }

            /// <summary>
            /// Starts the triangular chain for Input. First gives the Eventive for the minimum.
            /// Second and Third are passed on unapplied to TransactDoubleChain, which later turns
            /// them into the maximum and the mode.
            /// </summary>
            public override double Invoke(Point point)
            {
                Eventive<double> source = First.Invoke(Input);
                Eventive<double> next = new Eventive<double>(new TransactDoubleChain(Second, Third, Input, source));
                return next.Invoke.Invoke(point);
            }
        }

        internal sealed class TransactDoubleSelectorBuilder : FSharpFunc<TransactItem, Eventive<double>>
        {
            public FSharpFunc<TransactItem, Eventive<double>> First;
            public FSharpFunc<TransactItem, Eventive<double>> Second;
            public FSharpFunc<TransactItem, Eventive<double>> Third;

            internal TransactDoubleSelectorBuilder(FSharpFunc<TransactItem, Eventive<double>> first, FSharpFunc<TransactItem, Eventive<double>> second, FSharpFunc<TransactItem, Eventive<double>> third)
            {
                First = first;
                Second = second;
                Third = third;
            }

            /// <summary>
            /// Builds a TransactDoubleSelector for each transact. None of the three actions is
            /// applied until the returned Eventive runs.
            /// </summary>
            public override Eventive<double> Invoke(TransactItem transact)
            {
                return new Eventive<double>(new TransactDoubleSelector(First, Second, Third, transact));
            }
        }

        internal sealed class ParameterSamplerDoubleAlt : FSharpFunc<Point, double>
        {
            public Parameter<double> Parameter;

            internal ParameterSamplerDoubleAlt(Parameter<double> parameter)
            {
                Parameter = parameter;
            }

            /// <summary>
            /// Evaluates the triangular Parameter against point.Run, like ParameterSamplerDouble.
            /// </summary>
            public override double Invoke(Point point)
            {
                return Parameter.Invoke.Invoke(point.Run);
            }
        }

        internal sealed class ConstantDoubleFunc2 : FSharpFunc<Point, double>
        {
            public double Value;

            internal ConstantDoubleFunc2(double value)
            {
                Value = value;
            }

            /// <summary>
            /// Ignores the point and always returns Value.
            /// </summary>
            public override double Invoke(Point point)
            {
                return Value;
            }
        }

        internal sealed class ValueLiftDouble : FSharpFunc<Point, double>
        {
            public Eventive<double> Source;

            internal ValueLiftDouble(Eventive<double> source)
            {
                Source = source;
            }

            /// <summary>
            /// Runs Source once and returns its number through a ConstantDoubleFunc2 Eventive at
            /// the same point, unchanged.
            /// </summary>
            public override double Invoke(Point point)
            {
                double value = Source.Invoke.Invoke(point);
                Eventive<double> constant = new Eventive<double>(new ConstantDoubleFunc2(value));
                return constant.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Last step of the triangular chain. Minimum and Maximum were fixed by earlier steps, and
        /// the mode is the only bound still evaluated here.
        /// </summary>
        internal sealed class TriangularDoubleFactory : FSharpFunc<Point, double>
        {
            public double Minimum;
            public double Maximum;
            public Eventive<double> ModeSource;

            internal TriangularDoubleFactory(double minimum, double maximum, Eventive<double> modeSource)
            {
                Minimum = minimum;
                Maximum = maximum;
                ModeSource = modeSource;
            }

            public override double Invoke(Point point)
            {
                // Example: Minimum 1.0 and Maximum 4.0, with ModeSource giving 2.0, produce
                // RandomTriangular(1.0, 4.0, 2.0). The arguments are passed in the order minimum,
                // maximum, mode.
                double mode = ModeSource.Invoke.Invoke(point);
                // A new Parameter is built on every run, so all three bounds reflect the current
                // point.
                Parameter<double> parameter = ParameterModule.RandomTriangular(Minimum, Maximum, mode);
                Eventive<double> sampled = new Eventive<double>(new ParameterSamplerDoubleAlt(parameter));
                Eventive<double> lifted = new Eventive<double>(new ValueLiftDouble(sampled));
                return lifted.Invoke.Invoke(point);
            }
        }

        internal sealed class TriangularDoubleBinder : FSharpFunc<Point, double>
        {
            public FSharpFunc<TransactItem, Eventive<double>> Inner;
            public TransactItem Input;
            public double Minimum;
            public Eventive<double> MaximumSource;

            internal TriangularDoubleBinder(FSharpFunc<TransactItem, Eventive<double>> inner, TransactItem input, double minimum, Eventive<double> maximumSource)
            {
                Inner = inner;
                Input = input;
                Minimum = minimum;
                MaximumSource = maximumSource;
            }

            /// <summary>
            /// Evaluates the maximum first, then applies Inner to Input to get the Eventive for the
            /// mode. The mode is therefore read after both the minimum and the maximum.
            /// </summary>
            public override double Invoke(Point point)
            {
                double maximum = MaximumSource.Invoke.Invoke(point);
                Eventive<double> modeSource = Inner.Invoke(Input);
                // Minimum and maximum are now fixed numbers, and only the mode is left as an
                // Eventive for TriangularDoubleFactory to run.
                Eventive<double> next = new Eventive<double>(new TriangularDoubleFactory(Minimum, maximum, modeSource));
                return next.Invoke.Invoke(point);
            }
        }

        internal sealed class TransactDoubleChain : FSharpFunc<Point, double>
        {
            public FSharpFunc<TransactItem, Eventive<double>> First;
            public FSharpFunc<TransactItem, Eventive<double>> Second;
            public TransactItem Input;
            public Eventive<double> Source;

            internal TransactDoubleChain(FSharpFunc<TransactItem, Eventive<double>> first, FSharpFunc<TransactItem, Eventive<double>> second, TransactItem input, Eventive<double> source)
            {
                First = first;
                Second = second;
                Input = input;
                Source = source;
            }

            /// <summary>
            /// Evaluates the minimum from Source, then applies First to Input for the maximum's
            /// Eventive. Second is kept unapplied so that TriangularDoubleBinder can turn it into
            /// the mode.
            /// </summary>
            public override double Invoke(Point point)
            {
                double value = Source.Invoke.Invoke(point);
                Eventive<double> maximumSource = First.Invoke(Input);
                // The evaluated value becomes TriangularDoubleBinder's Minimum, and maximumSource
                // is run inside that binder at the same point.
                Eventive<double> next = new Eventive<double>(new TriangularDoubleBinder(Second, Input, value, maximumSource));
                return next.Invoke.Invoke(point);
            }
        }

        internal sealed class TransactDoubleCompose : FSharpFunc<Point, double>
        {
            public FSharpFunc<TransactItem, Eventive<double>> First;
            public FSharpFunc<TransactItem, Eventive<double>> Second;
            public TransactItem Input;

            internal TransactDoubleCompose(FSharpFunc<TransactItem, Eventive<double>> first, FSharpFunc<TransactItem, Eventive<double>> second, TransactItem input)
            {
                First = first;
                Second = second;
                Input = input;
            }

            /// <summary>
            /// Applies First to Input, then hands its Eventive, Input and the still unapplied
            /// Second to a NormalTransactApplication. That Eventive is run at this same point.
            /// </summary>
            public override double Invoke(Point point)
            {
                Eventive<double> source = First.Invoke(Input);
                Eventive<double> next = new Eventive<double>(new NormalTransactApplication(Second, Input, source));
                return next.Invoke.Invoke(point);
            }
        }

        internal sealed partial class EventiveTransactFunction : FSharpFunc<TransactItem, Eventive<double>>
        {
            /// <summary>
            /// Holds the two per-transact double actions that this function combines. Each one maps
            /// a transact to an Eventive&lt;double&gt;.
            /// </summary>
            public FSharpFunc<TransactItem, Eventive<double>> First;
            public FSharpFunc<TransactItem, Eventive<double>> Second;
        }
    }
}
