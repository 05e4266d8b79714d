/*
 * Runs a Unit step and then returns the LineSeries from a second Eventive, both at the same Point.
 * LineSeriesCreator uses it to apply the title step before the series is filled with points.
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
        internal sealed class SeriesSequence : FSharpFunc<Point, LineSeries>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Eventive<Unit> Setup;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Eventive<LineSeries> Series;

            [DebuggerNonUserCode]
            internal SeriesSequence(Eventive<Unit> setup, Eventive<LineSeries> series)
            {
                Setup = setup;
                Series = series;
            }

            public override LineSeries Invoke(Point point)
            {
                // The Unit result is discarded; the call order is what keeps setup ahead of point
                // filling.
                Setup.Invoke.Invoke(point);
                return Series.Invoke.Invoke(point);
            }
        }
    }
}
