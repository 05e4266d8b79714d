/*
 * Runs a Unit setup step and then a series-producing step at the same Point, and returns the
 * series. SeriesPointsSetup uses it to add points before handing the series back.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class SeriesAppender : FSharpFunc<Point, LineSeries>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Eventive<Unit> Setup;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Eventive<LineSeries> Series;

            [DebuggerNonUserCode]
            internal SeriesAppender(Eventive<Unit> setup, Eventive<LineSeries> series)
            {
                Setup = setup;
                Series = series;
            }

            public override LineSeries Invoke(Point point)
            {
                // Setup has to run first so that the series returned below already holds its
                // points.
                Setup.Invoke.Invoke(point);
                return Series.Invoke.Invoke(point);
            }
        }
    }
}
