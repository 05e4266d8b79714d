/*
 * Links a signal history to series creation. At a Point it asks SignalHistoryModule to read the
 * recorded history as a pair of arrays. It passes that Eventive, with the value, its index and the
 * full value list, to LineSeriesCreator and runs that at the same point.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Results;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class LineSeriesFactory : FSharpFunc<Point, LineSeries>
        {
            public ReportHost Host;
            /// <summary>
            /// The whole list is passed on only so LineSeriesCreator can count it when deciding on
            /// titles.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpList<Simulation.Qualeto.Results.ResultValue<double>> Values;
            public int Index;
            public Simulation.Qualeto.Results.ResultValue<double> Value;
            public Simulation.Qualeto.SignalHistory<double> History;

            [DebuggerNonUserCode]
            internal LineSeriesFactory(ReportHost host, Microsoft.FSharp.Collections.FSharpList<Simulation.Qualeto.Results.ResultValue<double>> values, int index, Simulation.Qualeto.Results.ResultValue<double> value, Simulation.Qualeto.SignalHistory<double> history)
            {
                Host = host;
                Values = values;
                Index = index;
                Value = value;
                History = history;
            }

            public override LineSeries Invoke(Point point)
            {
                Eventive<LineSeries> eventive;
                // Read returns an Eventive, so the history is read only when LineSeriesCreator
                // invokes it at the point.
                Eventive<Tuple<double[], double[]>> points = SignalHistoryModule.Read<double>(History);
                eventive = new Eventive<LineSeries>(new LineSeriesCreator(Host, Values, Index, Value, points));
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
