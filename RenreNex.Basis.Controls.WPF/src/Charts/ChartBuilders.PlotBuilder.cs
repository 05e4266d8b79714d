/*
 * Reads a run's Eventive list of signal histories at a Point. It hands the list to a
 * LineSeriesBuilder, which is wrapped by EventiveModule.ToDisposable, and returns the disposable
 * obtained at the same point to SeriesBuilder.
 */
namespace Charts
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Results;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class PlotBuilder : FSharpFunc<Point, IDisposable>
        {
            public ReportHost Host;
            public FSharpList<ResultValue<double>> Values;
            public FSharpRef<FSharpOption<PlotModel>> Plot;
            /// <summary>
            /// This is still an Eventive here; the histories are created only when Invoke runs it
            /// at the point.
            /// </summary>
            public Eventive<FSharpList<SignalHistory<double>>> Histories;

            [DebuggerNonUserCode]
            internal PlotBuilder(ReportHost host, FSharpList<ResultValue<double>> values, FSharpRef<FSharpOption<PlotModel>> plot, Eventive<FSharpList<SignalHistory<double>>> histories)
            {
                Host = host;
                Values = values;
                Plot = plot;
                Histories = histories;
            }

            public override IDisposable Invoke(Point point)
            {
                FSharpList<SignalHistory<double>> histories = Histories.Invoke.Invoke(point);
                // Plot is this run's own slot from the shared map, so the model built further down
                // lands in that slot.
                Eventive<IDisposable> eventive = EventiveModule.ToDisposable(new Eventive<Unit>(new LineSeriesBuilder(Host, Values, Plot, histories)));
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
