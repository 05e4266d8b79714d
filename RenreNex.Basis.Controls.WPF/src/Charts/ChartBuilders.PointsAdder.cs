/*
 * Adds a series' data points one index at a time, each through an Eventive step from
 * ExperimentPlotting.AddDataPoint run at the same Point. SeriesPointsSetup builds it with the
 * index range of the value array.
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
        internal sealed class PointsAdder : FSharpFunc<Point, Unit>
        {
            public double[] XValues;
            public double[] YValues;
            public LineSeries Series;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerable<int> Indices;

            [DebuggerNonUserCode]
            internal PointsAdder(double[] xValues, double[] yValues, LineSeries series, IEnumerable<int> indices)
            {
                XValues = xValues;
                YValues = yValues;
                Series = series;
                Indices = indices;
            }

            /// <summary>
            /// Adds the point of each index, time as X and value as Y, in order.
            /// </summary>
            public override Unit Invoke(Point point)
            {
                foreach (int i in Indices)
                {
                    // YValues goes in before XValues. Because SeriesPointsSetup received Item2 as
                    // x and Item1 as y, AddDataPoint gets Item1 then Item2.
                    ExperimentPlotting.AddDataPoint(YValues, XValues, Series, i).Invoke.Invoke(point);
                }
                return null;
            }
        }
    }
}
