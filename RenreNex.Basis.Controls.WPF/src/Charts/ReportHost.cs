using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using OxyPlot;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace Charts
{
    /// <summary>
    /// Settings of a time series chart for an experiment: one chart a run, with a line for every
    /// numeric result over the modelling time, shown in a WPF panel.
    /// </summary>
    [Serializable]
    public class ReportHost : IExperimentProvider<ExperimentWriter>
    {
        internal Panel panel;
        internal FSharpRef<ReportHost> self;
        private readonly string title;
        private readonly string description;
        private readonly string runTitleFormat;
        private readonly int plotWidth;
        private readonly int plotHeight;
        private readonly OxyColor[] colors;
        private readonly FSharpFunc<ResultSet, ResultSet> transform;
        private readonly FSharpFunc<ResultSet, ResultSet> seriesTransform;
        private readonly Eventive<bool> condition;

        /// <summary>
        /// A time series chart shown in the given panel.
        /// </summary>
        public ReportHost(Panel panel)
        {
            this.self = new FSharpRef<ReportHost>(null);
            this.panel = panel;
            this.title = "Time Series";
            this.description = "";
            this.runTitleFormat = "$TITLE / Run $RUN_INDEX of $RUN_COUNT";
            this.plotWidth = 640;
            this.plotHeight = 400;
            this.colors = Palette.Predefined;
            this.transform = ChartBuilders.IdentityResultSet.Instance;
            this.seriesTransform = ChartBuilders.PassThroughResultSet.Instance;
            this.condition = new Eventive<bool>(ChartBuilders.EventiveFilter.Instance);
            this.self.contents = this;
        }

        /// <summary>
        /// The title of the chart.
        /// </summary>
        public string GetTitle()
        {
            return title;
        }

        /// <summary>
        /// The text under the title; empty for none.
        /// </summary>
        public string B()
        {
            return description;
        }

        /// <summary>
        /// The heading of a run's chart; $TITLE, $RUN_INDEX and $RUN_COUNT are replaced.
        /// </summary>
        public string GetRunTitleFormat()
        {
            return runTitleFormat;
        }

        public int GetPlotWidth()
        {
            return plotWidth;
        }

        public int GetPlotHeight()
        {
            return plotHeight;
        }

        public OxyColor[] GetColors()
        {
            return colors;
        }

        /// <summary>
        /// Applied first to the results of a run.
        /// </summary>
        public FSharpFunc<ResultSet, ResultSet> D()
        {
            return transform;
        }

        /// <summary>
        /// Applied to what the first transform leaves; every numeric result it leaves is a line.
        /// </summary>
        public FSharpFunc<ResultSet, ResultSet> d()
        {
            return seriesTransform;
        }

        /// <summary>
        /// While false, the values are recorded as NaN and leave gaps in the lines.
        /// </summary>
        public Eventive<bool> c()
        {
            return condition;
        }

        IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(ExperimentContext<ExperimentWriter> context)
        {
            Simulation.Qualeto.Experiments.Experiment experiment = context.Experiment;
            int runCount = experiment.RunCount;
            // One empty plot slot a run, keyed by the zero-based run index.
            List<Tuple<int, FSharpRef<FSharpOption<PlotModel>>>> slots = new List<Tuple<int, FSharpRef<FSharpOption<PlotModel>>>>();
            for (int i = 0; i < runCount; i++)
            {
                slots.Add(Tuple.Create(i, new FSharpRef<FSharpOption<PlotModel>>(null)));
            }
            ChartBuilders.ExperimentChartRenderer renderer = new ChartBuilders.ExperimentChartRenderer();
            renderer.Host = this;
            renderer.FormatInfo = experiment.FormatInfo;
            renderer.Mode = runCount;
            renderer.Plots = MapModule.OfSeq(slots);
            return renderer;
        }
    }
}
