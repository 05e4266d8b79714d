/*
 * An Eventive body that returns the same LineSeries object at any Point and ignores the point.
 * SeriesWrapper uses it to hand back a series after its points have been added.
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
        internal sealed class ConstantSeries : FSharpFunc<Point, LineSeries>
        {
            public LineSeries Series;

            [DebuggerNonUserCode]
            internal ConstantSeries(LineSeries series)
            {
                Series = series;
            }

            public override LineSeries Invoke(Point point)
            {
                return Series;
            }
        }
    }
}
