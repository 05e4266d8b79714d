/*
 * Creates the LineSeries for one result value from its pair of arrays read at a Point. It picks a
 * palette colour by index and sets the legend title when the value list is small. It then adds the
 * points and returns the series.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Results;
    using System;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class LineSeriesCreator : FSharpFunc<Point, LineSeries>
        {
            public ReportHost Host;
            public Microsoft.FSharp.Collections.FSharpList<Simulation.Qualeto.Results.ResultValue<double>> Values;
            public int Index;
            public Simulation.Qualeto.Results.ResultValue<double> Value;
            public Eventive<Tuple<double[], double[]>> Points;

            internal LineSeriesCreator(ReportHost host, Microsoft.FSharp.Collections.FSharpList<Simulation.Qualeto.Results.ResultValue<double>> values, int index, Simulation.Qualeto.Results.ResultValue<double> value, Eventive<Tuple<double[], double[]>> points)
            {
                Host = host;
                Values = values;
                Index = index;
                Value = value;
                Points = points;
            }

            public override LineSeries Invoke(Point point)
            {
                Tuple<double[], double[]> data = Points.Invoke.Invoke(point);
                Eventive<LineSeries> eventive;
                // The tuple's arrays go to SeriesPointsSetup in reverse order, Item2 then Item1,
                // and are swapped back when each point is added.
                double[] second = data.Item2;
                double[] first = data.Item1;
                LineSeries series = new LineSeries();
                series.Color = ExperimentPlotting.GetPaletteColor(Host, Index);
                Eventive<Unit> titleStep;
                // A title is set only when there are at most ten values; for example, ten series
                // all get names but eleven get none. Both branches yield the no-op Zero step.
                if (Values.Length <= 10) { series.Title = Value.Name; titleStep = EventiveWorkflow.eventive.Zero(); } else { titleStep = EventiveWorkflow.eventive.Zero(); }
                Eventive<Unit> setup = titleStep;
                Eventive<LineSeries> pointsSetup = new Eventive<LineSeries>(new SeriesPointsSetup(second, first, series));
                eventive = new Eventive<LineSeries>(new SeriesSequence(setup, pointsSetup));
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
