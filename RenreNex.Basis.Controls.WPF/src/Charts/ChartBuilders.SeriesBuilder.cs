/*
 * Picks the plot slot of the current run and prepares signal histories for all result values. The
 * run index is read at a Point and its ref cell is taken from the shared map. Each value is mapped
 * to an Eventive history, and the combined list goes to PlotBuilder, whose disposable is returned.
 */
namespace Charts
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Results;
    using System;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class SeriesBuilder : FSharpFunc<Point, IDisposable>
        {
            public ReportHost Host;
            public FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> Plots;
            public PredefinedSignalSet Signals;
            public FSharpList<ResultValue<double>> Values;
            public Eventive<int> RunIndexSource;

            internal SeriesBuilder(ReportHost host, FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots, PredefinedSignalSet signals, FSharpList<ResultValue<double>> values, Eventive<int> runIndexSource)
            {
                Host = host;
                Plots = plots;
                Signals = signals;
                Values = values;
                RunIndexSource = runIndexSource;
            }

            public override IDisposable Invoke(Point point)
            {
                int runIndex = RunIndexSource.Invoke.Invoke(point);
                Eventive<IDisposable> eventive;
                // The FSharpMap indexer throws KeyNotFoundException when the run index has no
                // entry, so the map must hold a slot for every run index.
                FSharpRef<FSharpOption<PlotModel>> plot = Plots[runIndex];
                FSharpFunc<ResultValue<double>, Eventive<SignalHistory<double>>> mapper = new SignalHistoryMapper(Host, Signals);
                // List.Map keeps the order of Values, so LineSeriesBuilder can zip the histories
                // back to their values.
                Eventive<FSharpList<SignalHistory<double>>> histories = EventiveModule.OfList<SignalHistory<double>>(ListModule.Map<ResultValue<double>, Eventive<SignalHistory<double>>>(mapper, Values));
                eventive = new Eventive<IDisposable>(new PlotBuilder(Host, Values, plot, histories));
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
