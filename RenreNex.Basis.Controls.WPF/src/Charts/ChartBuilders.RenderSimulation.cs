/*
 * Starts chart building for one simulation run at a Point. The run's ResultSet passes through two
 * transformations taken from the report host, and its double-valued results are collected into a
 * list. A run-index Eventive is prepared, and SeriesBuilder then picks the run's plot slot and
 * builds the series.
 */
namespace Charts
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Experiments;
    using Simulation.Qualeto.Results;
    using System;
    using System.Runtime.CompilerServices;
    using static Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class RenderSimulation : FSharpFunc<Point, IDisposable>
        {
            public ReportHost Host;
            public FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> Plots;
            public PredefinedSignalSet Signals;
            public ResultSet Results;

            internal RenderSimulation(ReportHost host, FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots, PredefinedSignalSet signals, ResultSet results)
            {
                Host = host;
                Plots = plots;
                Signals = signals;
                Results = results;
            }

            public override IDisposable Invoke(Point point)
            {
                Eventive<IDisposable> eventive;
                // CheckThis checks that the host's self reference is initialised before use. The
                // result of D() is applied first, and the result of d() is then applied to the
                // already transformed set.
                ResultSet transformed = CheckThis<ReportHost>(Host.self.contents).D().Invoke(Results);
                ResultSet filtered = CheckThis<ReportHost>(Host.self.contents).d().Invoke(transformed);
                // Only double-valued results reach the chart. The sequence becomes a list so its
                // order and length stay fixed for zipping and indexing later.
                FSharpList<ResultValue<double>> values = SeqModule.ToList<ResultValue<double>>(ResultSetModule.DoubleValues(filtered));
                Eventive<int> runIndex;
                Parameter<int> parameter = ParameterModule.RunIndex;
                {
                    runIndex = new Eventive<int>(new RunIndexProvider(parameter));
                }
                // The run index is passed as an Eventive and is read only when SeriesBuilder runs
                // at the point.
                eventive = new Eventive<IDisposable>(new SeriesBuilder(Host, Plots, Signals, values, runIndex));
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
