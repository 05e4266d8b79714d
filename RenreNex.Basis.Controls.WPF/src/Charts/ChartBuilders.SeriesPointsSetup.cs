/*
 * Fills one LineSeries with its data points and returns it, all at one Point. It builds the index
 * range of the value array, adds a point for each index through PointsAdder, and then returns the
 * same series through SeriesWrapper.
 */
namespace Charts
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class SeriesPointsSetup : FSharpFunc<Point, LineSeries>
        {
            public double[] XValues;
            public double[] YValues;
            public LineSeries Series;

            [DebuggerNonUserCode]
            internal SeriesPointsSetup(double[] xValues, double[] yValues, LineSeries series)
            {
                XValues = xValues;
                YValues = yValues;
                Series = series;
            }

            public override LineSeries Invoke(Point point)
            {
                Eventive<LineSeries> eventive;
                Eventive<Unit> addPoints;
                // The range is inclusive, 0 to Length - 1 with step 1. For example, four values
                // give 0, 1, 2, 3, and an empty array gives 0..-1, which is empty.
                IEnumerable<int> indices = Operators.OperatorIntrinsics.RangeInt32(0, 1, YValues.Length - 1);
                addPoints = new Eventive<Unit>(new PointsAdder(XValues, YValues, Series, indices));
                Eventive<LineSeries> result = new Eventive<LineSeries>(new SeriesWrapper(Series));
                eventive = new Eventive<LineSeries>(new SeriesAppender(addPoints, result));
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
