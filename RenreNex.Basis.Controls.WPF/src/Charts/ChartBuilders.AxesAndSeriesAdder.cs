/*
 * Adds a list of finished line series to one PlotModel when run at a simulation Point.
 * PlotModelAssembler creates it after setting up the axes and legend, and runs it before the model
 * is published to the run's plot slot.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class AxesAndSeriesAdder : FSharpFunc<Point, Unit>
        {
            public PlotModel Model;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerable<LineSeries> Series;

            [DebuggerNonUserCode]
            internal AxesAndSeriesAdder(PlotModel model, IEnumerable<LineSeries> series)
            {
                Model = model;
                Series = series;
            }

            /// <summary>
            /// Adds every line to the model, in order.
            /// </summary>
            public override Unit Invoke(Point point)
            {
                foreach (LineSeries series in Series)
                {
                    // Each add is its own Eventive step, run at the same point before the next
                    // series is taken. The null returned after the loop is the Unit value.
                    ExperimentPlotting.AddSeries(Model, series).Invoke.Invoke(point);
                }
                return null;
            }
        }
    }
}
