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
    /// Settings of an XY chart for an experiment: one chart a run, where the X series is the one
    /// result left by the X selection and every result left by the Y selection is a line, shown
    /// in a WPF panel.
    /// </summary>
    [Serializable]
    public class ExperimentControl : IExperimentProvider<ExperimentWriter>
    {
        internal FSharpRef<ExperimentControl> Self;
        internal Panel Panel;
        private readonly string title;
        private readonly string description;
        private readonly string runTitleFormat;
        private readonly int plotWidth;
        private readonly int plotHeight;
        private readonly OxyColor[] colors;
        private readonly FSharpFunc<ResultSet, ResultSet> transform;
        private readonly FSharpFunc<ResultSet, ResultSet> xSeries;
        private readonly FSharpFunc<ResultSet, ResultSet> ySeries;
        private readonly Eventive<bool> predicate;

        /// <summary>
        /// An XY chart shown in the given panel.
        /// </summary>
        public ExperimentControl(Panel panel)
        {
            this.Self = new FSharpRef<ExperimentControl>(null);
            this.Panel = panel;
            this.title = "XY Chart";
            this.description = "";
            this.runTitleFormat = "$TITLE / Run $RUN_INDEX of $RUN_COUNT";
            this.plotWidth = 640;
            this.plotHeight = 400;
            this.colors = Palette.Predefined;
            this.transform = ChartBuilder.IdentityResultSet.Instance;
            this.xSeries = ChartBuilder.IdentityResultSet.Instance;
            this.ySeries = ChartBuilder.PassThroughResultSet.Instance;
            this.predicate = new Eventive<bool>(ChartBuilder.EventPredicate.Instance);
            this.Self.contents = this;
        }

        public string Title()
        {
            return title;
        }

        public string Description()
        {
            return description;
        }

        /// <summary>
        /// The heading of a run's chart; $TITLE, $RUN_INDEX and $RUN_COUNT are replaced.
        /// </summary>
        public string RunTitleFormat()
        {
            return runTitleFormat;
        }

        public int PlotWidth()
        {
            return plotWidth;
        }

        public int PlotHeight()
        {
            return plotHeight;
        }

        public OxyColor[] Colors()
        {
            return colors;
        }

        public FSharpFunc<ResultSet, ResultSet> Transform()
        {
            return transform;
        }

        public FSharpFunc<ResultSet, ResultSet> XSeries()
        {
            return xSeries;
        }

        public FSharpFunc<ResultSet, ResultSet> YSeries()
        {
            return ySeries;
        }

        /// <summary>
        /// While false, the points are recorded with NaN as Y and leave gaps in the lines.
        /// </summary>
        public Eventive<bool> Predicate()
        {
            return predicate;
        }

        IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(ExperimentContext<ExperimentWriter> context)
        {
            Simulation.Qualeto.Experiments.Experiment experiment = context.Experiment;
            int runCount = experiment.RunCount;
            List<Tuple<int, FSharpRef<FSharpOption<PlotModel>>>> slots = new List<Tuple<int, FSharpRef<FSharpOption<PlotModel>>>>();
            for (int i = 0; i < runCount; i++)
            {
                slots.Add(Tuple.Create(i, new FSharpRef<FSharpOption<PlotModel>>(null)));
            }
            ChartBuilder.ExperimentRenderer renderer = new ChartBuilder.ExperimentRenderer();
            renderer.view = this;
            renderer.formatInfo = experiment.FormatInfo;
            renderer.chartCount = runCount;
            renderer.plots = MapModule.OfSeq(slots);
            return renderer;
        }
    }
}
