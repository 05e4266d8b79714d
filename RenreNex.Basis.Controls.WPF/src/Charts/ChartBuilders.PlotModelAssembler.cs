/*
 * Builds the PlotModel for one run at a Point. It reads the list of finished line series and
 * creates a model with a bottom time axis, a left value axis, an outside bottom-left legend and a
 * white background. It adds every series, and only then stores the model in the run's plot slot.
 */
namespace Charts
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using OxyPlot.Axes;
    using OxyPlot.Legends;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class PlotModelAssembler : FSharpFunc<Point, Unit>
        {
            public FSharpRef<FSharpOption<PlotModel>> Plot;
            public Eventive<FSharpList<LineSeries>> Series;

            [DebuggerNonUserCode]
            internal PlotModelAssembler(FSharpRef<FSharpOption<PlotModel>> plot, Eventive<FSharpList<LineSeries>> series)
            {
                Plot = plot;
                Series = series;
            }

            public override Unit Invoke(Point point)
            {
                // Running the series Eventive here creates every series and fills its points
                // before the model exists.
                FSharpList<LineSeries> seriesList = Series.Invoke.Invoke(point);
                Eventive<Unit> eventive;
                LinearAxis timeAxis = new LinearAxis();
                timeAxis.Title = "t";
                timeAxis.Position = AxisPosition.Bottom;
                LinearAxis valueAxis = new LinearAxis();
                valueAxis.Position = AxisPosition.Left;
                PlotModel model = new PlotModel();
                model.Axes.Add(timeAxis);
                model.Axes.Add(valueAxis);
                Legend legend = new Legend();
                legend.LegendPosition = LegendPosition.BottomLeft;
                legend.LegendPlacement = LegendPlacement.Outside;
                model.Legends.Add(legend);
                model.Background = OxyColors.White;
                Eventive<Unit> addSeries;
                IEnumerable<LineSeries> items = seriesList;
                addSeries = new Eventive<Unit>(new AxesAndSeriesAdder(model, items));
                Eventive<Unit> assign = new Eventive<Unit>(new PlotModelAssigner(Plot, model));
                // SequenceRunner keeps the order: the series are added first and the slot is set
                // second, so a model found in the slot already holds its series.
                eventive = new Eventive<Unit>(new SequenceRunner(addSeries, assign));
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
