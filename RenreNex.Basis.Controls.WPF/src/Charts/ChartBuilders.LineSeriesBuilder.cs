/*
 * Builds one line series per result value from histories already read, and assembles them into the
 * plot model stored in the run's plot slot. PlotBuilder creates it once the histories are known.
 * It pairs each value with its history, maps every pair to an Eventive series and hands the
 * combined Eventive list to PlotModelAssembler.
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
        internal sealed class LineSeriesBuilder : FSharpFunc<Point, Unit>
        {
            public ReportHost Host;
            public FSharpList<ResultValue<double>> Values;
            public FSharpRef<FSharpOption<PlotModel>> Plot;
            public FSharpList<SignalHistory<double>> Histories;

            [DebuggerNonUserCode]
            internal LineSeriesBuilder(ReportHost host, FSharpList<ResultValue<double>> values, FSharpRef<FSharpOption<PlotModel>> plot, FSharpList<SignalHistory<double>> histories)
            {
                Host = host;
                Values = values;
                Plot = plot;
                Histories = histories;
            }

            public override Unit Invoke(Point point)
            {
                Eventive<Unit> eventive;
                FSharpFunc<int, FSharpFunc<Tuple<ResultValue<double>, SignalHistory<double>>, Eventive<LineSeries>>> mapper = new IndexedSeriesMapper(Host, Values);
                // Zip throws unless both lists have the same length. The histories were mapped
                // from this same Values list, so there is one per value; for example, three values
                // give pairs at indices 0, 1 and 2.
                Eventive<FSharpList<LineSeries>> series = EventiveModule.OfList<LineSeries>(ListModule.MapIndexed<Tuple<ResultValue<double>, SignalHistory<double>>, Eventive<LineSeries>>(mapper, ListModule.Zip<ResultValue<double>, SignalHistory<double>>(Values, Histories)));
                eventive = new Eventive<Unit>(new PlotModelAssembler(Plot, series));
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
