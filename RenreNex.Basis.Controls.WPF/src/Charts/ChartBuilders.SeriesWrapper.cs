/*
 * Returns its LineSeries at a Point by wrapping a ConstantSeries in an Eventive and running it,
 * which gives back the same object. SeriesPointsSetup uses it as the step that follows adding the
 * points.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using System;
    using System.Diagnostics;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class SeriesWrapper : FSharpFunc<Point, LineSeries>
        {
            public LineSeries Series;

            [DebuggerNonUserCode]
            internal SeriesWrapper(LineSeries series)
            {
                Series = series;
            }

            public override LineSeries Invoke(Point point)
            {
                Eventive<LineSeries> eventive = new Eventive<LineSeries>(new ConstantSeries(Series));
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
