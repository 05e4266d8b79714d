/*
 * Defines hand-written F# closure classes that adapt values and parameters to the Qualeto
 * simulation library's run-level and point-level computations. Most classes build a random
 * parameter whose inputs are themselves parameters. An outer sampler wraps a chain of stages. Each
 * stage evaluates one input on the current run and fixes that value in the next stage. The
 * innermost stage passes the fixed values to a ParameterModule factory and evaluates the result on
 * the same run. The other classes convert a NumericValue to dynamics, lift simulations and
 * constants, or evaluate transaction routes at a point.
 */
using System;

using Microsoft.FSharp.Core;

using Simulation.Qualeto;

using TransactMap = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        internal sealed partial class PointRouteEvaluator : FSharpFunc<Point, double>
        {
            /// <summary>
            /// Reads the input event at the given point and converts the NumericValue to a
            /// Cell&lt;double&gt;. It then builds a route function with
            /// ClosureFactory.ToExpressionPair and uses ArrayOps.GetScalar to turn that function
            /// into an eventive over Routes. Finally it runs the eventive at the same point, so the
            /// input and the route result both come from one moment.
            /// </summary>
            public override double Invoke(Point point)
            {
                NumericValue value = InputEvent.Invoke.Invoke(point);
                var routeFunction = ClosureFactory.ToExpressionPair<double>(ToDoubleOutcome(value));
                // GetScalar returns a function over the route pair; applying it to Routes gives
                // the eventive that the next line runs.
                Eventive<double> eventive = ArrayOps.GetScalar(routeFunction).Invoke(Routes);
                return eventive.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Lifts a run-level simulation to a point-level function by running it on the run that the
        /// given point belongs to.
        /// </summary>
        internal sealed class SimulationRunner2 : FSharpFunc<Point, NumericValue>
        {
            /// <summary>
            /// Invoked anew on each call, so no result is kept between points.
            /// </summary>
            public Simulation<NumericValue> Computation;

            internal SimulationRunner2(Simulation<NumericValue> computation)
            {
                Computation = computation;
            }

            public override NumericValue Invoke(Point point)
            {
                // Only point.Run reaches the computation; the point itself is not passed on.
                return Computation.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Performs the same evaluation as PointRouteEvaluator, but keeps its route pair and input
        /// event in fields set by its own constructor.
        /// </summary>
        internal sealed class PointRouteEvaluatorWithInput : FSharpFunc<Point, double>
        {
            /// <summary>
            /// The pair of transactions that the function from ArrayOps.GetScalar is applied to in
            /// Invoke.
            /// </summary>
            public Tuple<TransactMap, TransactMap> Routes;
            /// <summary>
            /// Read at each evaluation point to produce the value that shapes the route function.
            /// </summary>
            public Eventive<NumericValue> InputEvent;

            internal PointRouteEvaluatorWithInput(Tuple<TransactMap, TransactMap> routes, Eventive<NumericValue> inputEvent)
            {
                Routes = routes;
                InputEvent = inputEvent;
            }

            public override double Invoke(Point point)
            {
                // The input is read at the same point at which the resulting eventive is later
                // run.
                NumericValue value = InputEvent.Invoke.Invoke(point);
                var routeFunction = ClosureFactory.ToExpressionPair<double>(ToDoubleOutcome(value));
                Eventive<double> eventive = ArrayOps.GetScalar(routeFunction).Invoke(Routes);
                return eventive.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// A run-level function that ignores its run and returns the value given at construction;
        /// every run therefore gets the same NumericValue object.
        /// </summary>
        internal sealed class ConstantResult : FSharpFunc<Run, NumericValue>
        {
            public NumericValue Value;

            internal ConstantResult(NumericValue value)
            {
                Value = value;
            }

            /// <summary>
            /// The run argument is never read.
            /// </summary>
            public override NumericValue Invoke(Run run)
            {
                return Value;
            }
        }

        internal sealed class StateToSeries : FSharpFunc<NumericValue, Cell<double>>
        {
            internal static readonly StateToSeries Instance = new StateToSeries();

            public override Cell<double> Invoke(NumericValue value)
            {
                return ToDoubleOutcome(value);
            }
        }

        /// <summary>
        /// A stateless converter that boxes a Cell&lt;double&gt; as dynamics via
        /// ClosureFactory.ToDynamics. Its input type matches the output of StateToSeries, so the
        /// two can run in sequence to turn a NumericValue into dynamics.
        /// </summary>
        internal sealed class SeriesToDynamics : FSharpFunc<Cell<double>, Boxed<Dynamics<double>>>
        {
            internal static readonly SeriesToDynamics Instance = new SeriesToDynamics();

            public override Boxed<Dynamics<double>> Invoke(Cell<double> outcome)
            {
                return ClosureFactory.ToDynamics<double>(outcome);
            }
        }

        internal sealed class StateToSeriesCopy : FSharpFunc<NumericValue, Cell<double>>
        {
            internal static readonly StateToSeriesCopy Instance = new StateToSeriesCopy();

            public override Cell<double> Invoke(NumericValue value)
            {
                return ToDoubleOutcome(value);
            }
        }

        /// <summary>
        /// Performs the same ToDynamics boxing as SeriesToDynamics, as a separate type with its own
        /// singleton.
        /// </summary>
        internal sealed class SeriesToDynamicsCopy : FSharpFunc<Cell<double>, Boxed<Dynamics<double>>>
        {
            internal static readonly SeriesToDynamicsCopy Instance = new SeriesToDynamicsCopy();

            public override Boxed<Dynamics<double>> Invoke(Cell<double> outcome)
            {
                return ClosureFactory.ToDynamics<double>(outcome);
            }
        }

        internal sealed class StateToSeriesAlt : FSharpFunc<NumericValue, Cell<double>>
        {
            internal static readonly StateToSeriesAlt Instance = new StateToSeriesAlt();

            public override Cell<double> Invoke(NumericValue value)
            {
                return ToDoubleOutcome(value);
            }
        }

        /// <summary>
        /// Performs the same ToDynamics boxing as SeriesToDynamics, as a separate type with its own
        /// singleton.
        /// </summary>
        internal sealed class SeriesToDynamicsAlt : FSharpFunc<Cell<double>, Boxed<Dynamics<double>>>
        {
            internal static readonly SeriesToDynamicsAlt Instance = new SeriesToDynamicsAlt();

            public override Boxed<Dynamics<double>> Invoke(Cell<double> outcome)
            {
                return ClosureFactory.ToDynamics<double>(outcome);
            }
        }

        internal sealed class StateToSeriesExtra : FSharpFunc<NumericValue, Cell<double>>
        {
            internal static readonly StateToSeriesExtra Instance = new StateToSeriesExtra();

            public override Cell<double> Invoke(NumericValue value)
            {
                return ToDoubleOutcome(value);
            }
        }

        /// <summary>
        /// Performs the same ToDynamics boxing as SeriesToDynamics, as a separate type with its own
        /// singleton.
        /// </summary>
        internal sealed class SeriesToDynamicsExtra : FSharpFunc<Cell<double>, Boxed<Dynamics<double>>>
        {
            internal static readonly SeriesToDynamicsExtra Instance = new SeriesToDynamicsExtra();

            public override Boxed<Dynamics<double>> Invoke(Cell<double> outcome)
            {
                return ClosureFactory.ToDynamics<double>(outcome);
            }
        }

        /// <summary>
        /// The entry point for a real-valued parameter whose bounds are themselves parameters. Each
        /// call wraps a new UniformParameterFromBounds and evaluates it on the same run, so the
        /// bounds are read on every run rather than once. Example: if the minimum yields 2 and the
        /// maximum yields 5 on a run, the chain ends in ParameterModule.RandomUniform(2, 5) on that
        /// run.
        /// </summary>
        internal sealed class MinMaxParameter : FSharpFunc<Run, double>
        {
            /// <summary>
            /// Source of the lower bound; it is evaluated first in each call.
            /// </summary>
            public Parameter<double> MinParameter;
            /// <summary>
            /// Source of the upper bound; it is evaluated only after the minimum has been fixed as
            /// a number.
            /// </summary>
            public Parameter<double> MaxParameter;

            internal MinMaxParameter(Parameter<double> minParameter, Parameter<double> maxParameter)
            {
                MinParameter = minParameter;
                MaxParameter = maxParameter;
            }

            public override double Invoke(Run run)
            {
                var parameter = new Parameter<double>(new UniformParameterFromBounds(MinParameter, MaxParameter));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The last stage of the uniform chain: the minimum is already a number and the maximum is
        /// still a parameter.
        /// </summary>
        internal sealed class UniformParameterWithMinimum : FSharpFunc<Run, double>
        {
            public Parameter<double> MaxParameter;
            public double Minimum;

            internal UniformParameterWithMinimum(Parameter<double> maxParameter, double minimum)
            {
                MaxParameter = maxParameter;
                Minimum = minimum;
            }

            public override double Invoke(Run run)
            {
                // The maximum is read on the same run that the resulting parameter is then
                // evaluated on, so both the bound and the sample belong to one run.
                double maximum = MaxParameter.Invoke.Invoke(run);
                // The bounds reach RandomUniform in the order (minimum, maximum), exactly as read;
                // nothing here reorders or checks them.
                Parameter<double> parameter = ParameterModule.RandomUniform(Minimum, maximum);
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The middle stage: it reads the minimum on the run and fixes it in a
        /// UniformParameterWithMinimum, so the minimum is always evaluated before the maximum.
        /// </summary>
        internal sealed class UniformParameterFromBounds : FSharpFunc<Run, double>
        {
            public Parameter<double> MinParameter;
            public Parameter<double> MaxParameter;

            internal UniformParameterFromBounds(Parameter<double> minParameter, Parameter<double> maxParameter)
            {
                MinParameter = minParameter;
                MaxParameter = maxParameter;
            }

            public override double Invoke(Run run)
            {
                double minimum = MinParameter.Invoke.Invoke(run);
                var parameter = new Parameter<double>(new UniformParameterWithMinimum(MaxParameter, minimum));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The integer counterpart of MinMaxParameter. Example: bounds yielding 1 and 6 on a run
        /// end in ParameterModule.RandomUniformInt(1, 6) evaluated on that run.
        /// </summary>
        internal sealed class IntMinMaxParameter : FSharpFunc<Run, int>
        {
            public Parameter<int> MinParameter;
            public Parameter<int> MaxParameter;

            internal IntMinMaxParameter(Parameter<int> minParameter, Parameter<int> maxParameter)
            {
                MinParameter = minParameter;
                MaxParameter = maxParameter;
            }

            public override int Invoke(Run run)
            {
                var parameter = new Parameter<int>(new UniformIntParameterFromBounds(MinParameter, MaxParameter));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The last integer stage: the minimum is fixed and the maximum is read on the current run.
        /// </summary>
        internal sealed class UniformIntParameterWithMinimum : FSharpFunc<Run, int>
        {
            public Parameter<int> MaxParameter;
            public int Minimum;

            internal UniformIntParameterWithMinimum(Parameter<int> maxParameter, int minimum)
            {
                MaxParameter = maxParameter;
                Minimum = minimum;
            }

            public override int Invoke(Run run)
            {
                int maximum = MaxParameter.Invoke.Invoke(run);
                // The values go to RandomUniformInt as read, in the order (minimum, maximum).
                Parameter<int> parameter = ParameterModule.RandomUniformInt(Minimum, maximum);
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Reads the integer minimum first and passes the maximum parameter on unevaluated.
        /// </summary>
        internal sealed class UniformIntParameterFromBounds : FSharpFunc<Run, int>
        {
            public Parameter<int> MinParameter;
            public Parameter<int> MaxParameter;

            internal UniformIntParameterFromBounds(Parameter<int> minParameter, Parameter<int> maxParameter)
            {
                MinParameter = minParameter;
                MaxParameter = maxParameter;
            }

            public override int Invoke(Run run)
            {
                int minimum = MinParameter.Invoke.Invoke(run);
                var parameter = new Parameter<int>(new UniformIntParameterWithMinimum(MaxParameter, minimum));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The entry point for a triangular parameter. Over three stages it reads the minimum, then
        /// the maximum, then the mode, all on one run. The chain ends in
        /// ParameterModule.RandomTriangular(min, max, mode). Example: 0, 10 and 3 give
        /// RandomTriangular(0, 10, 3). The constructor order (min, maximum, mode) is kept through
        /// every stage.
        /// </summary>
        internal sealed class TriangularParamSampler : FSharpFunc<Run, double>
        {
            /// <summary>
            /// Read by the first stage.
            /// </summary>
            public Parameter<double> MinParameter;
            /// <summary>
            /// Read by the second stage, after the minimum.
            /// </summary>
            public Parameter<double> MaximumParameter;
            /// <summary>
            /// Read last, by TriangularParameterWithMode.
            /// </summary>
            public Parameter<double> ModeParameter;

            internal TriangularParamSampler(Parameter<double> minParameter, Parameter<double> maximumParameter, Parameter<double> modeParameter)
            {
                MinParameter = minParameter;
                MaximumParameter = maximumParameter;
                ModeParameter = modeParameter;
            }

            public override double Invoke(Run run)
            {
                var parameter = new Parameter<double>(new TriangularParameterFromBoundsAndMode(MinParameter, MaximumParameter, ModeParameter));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The last triangular stage: both bounds are fixed numbers and the mode is read on the
        /// current run.
        /// </summary>
        internal sealed class TriangularParameterWithMode : FSharpFunc<Run, double>
        {
            public Parameter<double> ModeParameter;
            public double Minimum;
            public double Maximum;

            internal TriangularParameterWithMode(Parameter<double> modeParameter, double minimum, double maximum)
            {
                ModeParameter = modeParameter;
                Minimum = minimum;
                Maximum = maximum;
            }

            public override double Invoke(Run run)
            {
                double mode = ModeParameter.Invoke.Invoke(run);
                // The argument order is minimum, maximum, mode; the mode comes last even though it
                // is read from a parameter.
                Parameter<double> parameter = ParameterModule.RandomTriangular(Minimum, Maximum, mode);
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The second stage: with the minimum fixed, it reads the maximum on the run and passes the
        /// mode parameter on unevaluated.
        /// </summary>
        internal sealed class TriangularParameterFromModeParameter : FSharpFunc<Run, double>
        {
            public Parameter<double> MaximumParameter;
            public Parameter<double> ModeParameter;
            public double Minimum;

            internal TriangularParameterFromModeParameter(Parameter<double> maximumParameter, Parameter<double> modeParameter, double minimum)
            {
                MaximumParameter = maximumParameter;
                ModeParameter = modeParameter;
                Minimum = minimum;
            }

            public override double Invoke(Run run)
            {
                double maximum = MaximumParameter.Invoke.Invoke(run);
                var parameter = new Parameter<double>(new TriangularParameterWithMode(ModeParameter, Minimum, maximum));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The first stage: it reads the minimum on the run and hands the maximum and mode
        /// parameters to the next stage.
        /// </summary>
        internal sealed class TriangularParameterFromBoundsAndMode : FSharpFunc<Run, double>
        {
            public Parameter<double> MinParameter;
            public Parameter<double> MaximumParameter;
            public Parameter<double> ModeParameter;

            internal TriangularParameterFromBoundsAndMode(Parameter<double> minParameter, Parameter<double> maximumParameter, Parameter<double> modeParameter)
            {
                MinParameter = minParameter;
                MaximumParameter = maximumParameter;
                ModeParameter = modeParameter;
            }

            public override double Invoke(Run run)
            {
                double minimum = MinParameter.Invoke.Invoke(run);
                var parameter = new Parameter<double>(new TriangularParameterFromModeParameter(MaximumParameter, ModeParameter, minimum));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The entry point for a normal parameter. It reads the mean, then the standard deviation,
        /// on the same run. Example: a mean of 100 and a deviation of 15 give
        /// ParameterModule.RandomNormal(100, 15) on that run.
        /// </summary>
        internal sealed class NormalParamSampler : FSharpFunc<Run, double>
        {
            public Parameter<double> MeanParameter;
            public Parameter<double> StdDevParameter;

            internal NormalParamSampler(Parameter<double> meanParameter, Parameter<double> stdDevParameter)
            {
                MeanParameter = meanParameter;
                StdDevParameter = stdDevParameter;
            }

            public override double Invoke(Run run)
            {
                var parameter = new Parameter<double>(new NormalParameterFromMeanParameter(MeanParameter, StdDevParameter));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The last normal stage: the mean is fixed and the standard deviation is read on the
        /// current run.
        /// </summary>
        internal sealed class NormalParameterWithMean : FSharpFunc<Run, double>
        {
            public Parameter<double> StdDevParameter;
            public double Mean;

            internal NormalParameterWithMean(Parameter<double> stdDevParameter, double mean)
            {
                StdDevParameter = stdDevParameter;
                Mean = mean;
            }

            public override double Invoke(Run run)
            {
                double stdDev = StdDevParameter.Invoke.Invoke(run);
                // The standard deviation is passed on exactly as the parameter yields it; nothing
                // here checks its sign.
                Parameter<double> parameter = ParameterModule.RandomNormal(Mean, stdDev);
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The first normal stage: it reads the mean and fixes it in a NormalParameterWithMean.
        /// </summary>
        internal sealed class NormalParameterFromMeanParameter : FSharpFunc<Run, double>
        {
            public Parameter<double> MeanParameter;
            public Parameter<double> StdDevParameter;

            internal NormalParameterFromMeanParameter(Parameter<double> meanParameter, Parameter<double> stdDevParameter)
            {
                MeanParameter = meanParameter;
                StdDevParameter = stdDevParameter;
            }

            public override double Invoke(Run run)
            {
                double mean = MeanParameter.Invoke.Invoke(run);
                var parameter = new Parameter<double>(new NormalParameterWithMean(StdDevParameter, mean));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The entry point for an exponential parameter. The chain has a single stage; each call
        /// wraps a new ExponentialParameter and evaluates it on the run.
        /// </summary>
        internal sealed class ExponentialParamSampler : FSharpFunc<Run, double>
        {
            public Parameter<double> MeanParameter;

            internal ExponentialParamSampler(Parameter<double> meanParameter)
            {
                MeanParameter = meanParameter;
            }

            public override double Invoke(Run run)
            {
                var parameter = new Parameter<double>(new ExponentialParameter(MeanParameter));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Reads the mean on each run and passes it to RandomExponential. Example: a mean of 4.0
        /// gives RandomExponential(4.0).
        /// </summary>
        internal sealed class ExponentialParameter : FSharpFunc<Run, double>
        {
            public Parameter<double> MeanParameter;

            internal ExponentialParameter(Parameter<double> meanParameter)
            {
                MeanParameter = meanParameter;
            }

            public override double Invoke(Run run)
            {
                double mean = MeanParameter.Invoke.Invoke(run);
                Parameter<double> parameter = ParameterModule.RandomExponential(mean);
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The entry point for an Erlang parameter with a real-valued mean and an integer shape.
        /// The mean is read first, then the shape. Example: a mean of 6.0 and a shape of 3 give
        /// ParameterModule.RandomErlang(6.0, 3).
        /// </summary>
        internal sealed class ErlangParamSampler : FSharpFunc<Run, double>
        {
            public Parameter<double> MeanParameter;
            public Parameter<int> ShapeParameter;

            internal ErlangParamSampler(Parameter<double> meanParameter, Parameter<int> shapeParameter)
            {
                MeanParameter = meanParameter;
                ShapeParameter = shapeParameter;
            }

            public override double Invoke(Run run)
            {
                var parameter = new Parameter<double>(new ErlangParameterFromShape(MeanParameter, ShapeParameter));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The last Erlang stage: the mean is fixed and the integer shape is read on the current
        /// run.
        /// </summary>
        internal sealed class ErlangParameter : FSharpFunc<Run, double>
        {
            public Parameter<int> ShapeParameter;
            public double Mean;

            internal ErlangParameter(Parameter<int> shapeParameter, double mean)
            {
                ShapeParameter = shapeParameter;
                Mean = mean;
            }

            public override double Invoke(Run run)
            {
                int shape = ShapeParameter.Invoke.Invoke(run);
                Parameter<double> parameter = ParameterModule.RandomErlang(Mean, shape);
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The first Erlang stage: it reads the mean and passes the shape parameter on unevaluated.
        /// </summary>
        internal sealed class ErlangParameterFromShape : FSharpFunc<Run, double>
        {
            public Parameter<double> MeanParameter;
            public Parameter<int> ShapeParameter;

            internal ErlangParameterFromShape(Parameter<double> meanParameter, Parameter<int> shapeParameter)
            {
                MeanParameter = meanParameter;
                ShapeParameter = shapeParameter;
            }

            public override double Invoke(Run run)
            {
                double mean = MeanParameter.Invoke.Invoke(run);
                var parameter = new Parameter<double>(new ErlangParameter(ShapeParameter, mean));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The entry point for a Poisson parameter; it yields an int from a real-valued mean
        /// parameter.
        /// </summary>
        internal sealed class PoissonParamSampler : FSharpFunc<Run, int>
        {
            public Parameter<double> MeanParameter;

            internal PoissonParamSampler(Parameter<double> meanParameter)
            {
                MeanParameter = meanParameter;
            }

            public override int Invoke(Run run)
            {
                var parameter = new Parameter<int>(new PoissonParameter(MeanParameter));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Reads the mean on each run. Example: 2.5 gives RandomPoisson(2.5), whose int result is
        /// returned.
        /// </summary>
        internal sealed class PoissonParameter : FSharpFunc<Run, int>
        {
            public Parameter<double> MeanParameter;

            internal PoissonParameter(Parameter<double> meanParameter)
            {
                MeanParameter = meanParameter;
            }

            public override int Invoke(Run run)
            {
                double mean = MeanParameter.Invoke.Invoke(run);
                Parameter<int> parameter = ParameterModule.RandomPoisson(mean);
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The entry point for a binomial parameter. It reads the probability, then the number of
        /// trials, on the same run. Example: 0.3 and 10 give ParameterModule.RandomBinomial(0.3,
        /// 10).
        /// </summary>
        internal sealed class BinomialParamSampler : FSharpFunc<Run, int>
        {
            public Parameter<double> ProbabilityParameter;
            public Parameter<int> TrialsParameter;

            internal BinomialParamSampler(Parameter<double> probabilityParameter, Parameter<int> trialsParameter)
            {
                ProbabilityParameter = probabilityParameter;
                TrialsParameter = trialsParameter;
            }

            public override int Invoke(Run run)
            {
                var parameter = new Parameter<int>(new BinomialParameterFromTrials(ProbabilityParameter, TrialsParameter));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The last binomial stage: the probability is fixed and the trial count is read on the
        /// current run.
        /// </summary>
        internal sealed class BinomialParameter : FSharpFunc<Run, int>
        {
            public Parameter<int> TrialsParameter;
            public double Probability;

            internal BinomialParameter(Parameter<int> trialsParameter, double probability)
            {
                TrialsParameter = trialsParameter;
                Probability = probability;
            }

            public override int Invoke(Run run)
            {
                int trials = TrialsParameter.Invoke.Invoke(run);
                Parameter<int> parameter = ParameterModule.RandomBinomial(Probability, trials);
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// The first binomial stage: it reads the probability and passes the trials parameter on
        /// unevaluated.
        /// </summary>
        internal sealed class BinomialParameterFromTrials : FSharpFunc<Run, int>
        {
            public Parameter<double> ProbabilityParameter;
            public Parameter<int> TrialsParameter;

            internal BinomialParameterFromTrials(Parameter<double> probabilityParameter, Parameter<int> trialsParameter)
            {
                ProbabilityParameter = probabilityParameter;
                TrialsParameter = trialsParameter;
            }

            public override int Invoke(Run run)
            {
                double probability = ProbabilityParameter.Invoke.Invoke(run);
                var parameter = new Parameter<int>(new BinomialParameter(TrialsParameter, probability));
                return parameter.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// A point-level function that chains two actions on one transaction. FirstAction, applied
        /// to Transact, gives an eventive. That eventive, SecondAction and Transact are passed to a
        /// TransactDoubleBinder, and the wrapped binder is evaluated at the point.
        /// </summary>
        internal sealed class TransactEventiveChain : FSharpFunc<Point, double>
        {
            /// <summary>
            /// Applied to Transact at the start of every call.
            /// </summary>
            public FSharpFunc<TransactMap, Eventive<double>> FirstAction;
            /// <summary>
            /// Handed, unevaluated, to the binder together with the first eventive.
            /// </summary>
            public FSharpFunc<TransactMap, Eventive<double>> SecondAction;
            /// <summary>
            /// The transaction that both actions receive.
            /// </summary>
            public TransactMap Transact;

            internal TransactEventiveChain(FSharpFunc<TransactMap, Eventive<double>> firstAction, FSharpFunc<TransactMap, Eventive<double>> secondAction, TransactMap transact)
            {
                FirstAction = firstAction;
                SecondAction = secondAction;
                Transact = transact;
            }

            public override double Invoke(Point point)
            {
                // FirstAction runs on every call before the binder is built, so each point gets a
                // new first eventive.
                Eventive<double> first = FirstAction.Invoke(Transact);
                var chained = new Eventive<double>(new TransactDoubleBinder(SecondAction, Transact, first));
                return chained.Invoke.Invoke(point);
            }
        }

        internal sealed partial class ChainTransactDouble : FSharpFunc<TransactMap, Eventive<double>>
        {
            /// <summary>
            /// An action from a transaction to an eventive double; it is held together with
            /// SecondAction.
            /// </summary>
            public FSharpFunc<TransactMap, Eventive<double>> FirstAction;
            /// <summary>
            /// The second action of the pair, with the same type as FirstAction.
            /// </summary>
            public FSharpFunc<TransactMap, Eventive<double>> SecondAction;
        }
    }
}
