/*
 * Two providers set up the output of a simulation experiment in a WPF panel: one is a text report
 * with a text buffer per run, the other a deviation chart of each numeric result's mean and
 * min–max band across runs. Each provider keeps its settings in internal fields behind plain
 * properties. When the experiment asks for a renderer, it reads the run count or the simulation
 * specs and hands its settings and freshly built state to a renderer. ChartSeriesFactory is a set
 * of helpers that wrap the sampling sources into runners and turn the shared statistics array into
 * OxyPlot line and area series.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using OxyPlot;
using OxyPlot.Series;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace Charts
{
    [Serializable]
    public class RunReportProvider : IExperimentProvider<ExperimentWriter>
    {
        internal Panel plotPanel;
        internal string title;
        internal string xAxisTitle;
        internal string yAxisTitle;
        internal string footer;
        internal int width;
        internal int height;
        internal string legend;
        /// <summary>
        /// Both transforms start as the ReportClosures instances assigned in the constructor and
        /// can be replaced through the matching properties before a renderer is created.
        /// </summary>
        internal FSharpFunc<ResultSet, ResultSet> primaryTransform;
        internal FSharpFunc<ResultSet, ResultSet> secondaryTransform;
        internal Eventive<bool> stopSignal;

        /// <summary>
        /// A text report of the values at every integration time, shown in the given panel.
        /// </summary>
        public RunReportProvider(Panel panel)
        {
            this.plotPanel = panel;
            this.title = "Report";
            this.xAxisTitle = "t";
            this.yAxisTitle = "Run";
            this.footer = "";
            this.width = 640;
            this.height = 400;
            this.legend = "";
            this.primaryTransform = ReportClosures.IdentityResults.IdentityInstance;
            this.secondaryTransform = ReportClosures.PassThroughResults.PassThroughInstance;
            this.stopSignal = new Eventive<bool>(ChartBuilder.AlwaysTrue.Instance);
        }

        /// Get or set the title.
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string XAxisTitle
        {
            get { return xAxisTitle; }
            set { xAxisTitle = value; }
        }

        public string YAxisTitle
        {
            get { return yAxisTitle; }
            set { yAxisTitle = value; }
        }

        public string Footer
        {
            get { return footer; }
            set { footer = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public string Legend
        {
            get { return legend; }
            set { legend = value; }
        }

        public FSharpFunc<ResultSet, ResultSet> PrimaryTransform
        {
            get { return primaryTransform; }
            set { primaryTransform = value; }
        }

        public FSharpFunc<ResultSet, ResultSet> SecondaryTransform
        {
            get { return secondaryTransform; }
            set { secondaryTransform = value; }
        }

        public Eventive<bool> StopSignal
        {
            get { return stopSignal; }
            set { stopSignal = value; }
        }

        /// Create a new renderer when the corresponding prerequisites have been already set.
        IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(ExperimentContext<ExperimentWriter> context)
        {
            var experiment = context.Experiment;
            var formats = experiment.FormatInfo;
            var totalRunCount = experiment.RunCount;

            // Builds one empty StringBuilder per run, keyed by run index from 0 to RunCount - 1.
            // With RunCount 3 the keys are 0, 1 and 2, and a count of zero or less leaves the map
            // empty. The indices are distinct, so no key is dropped when the list becomes a map.
            var entries = new List<Tuple<int, StringBuilder>>();
            for (int i = 0; i < totalRunCount; i++)
            {
                entries.Add(new Tuple<int, StringBuilder>(i, new StringBuilder()));
            }
            FSharpMap<int, StringBuilder> texts = MapModule.OfList(ListModule.OfSeq(entries));

            // The renderer gets this provider itself rather than a copy of its settings, along
            // with the format info, the run count and the per-run text map.
            return new RunReportRenderer(this, formats, totalRunCount, texts);
        }
    }

    [Serializable]
    public class StatisticsChartProvider : IExperimentProvider<ExperimentWriter>
    {
        internal Panel plotPanel;
        /// <summary>
        /// A reference cell that points back to the provider. It is created holding null and set to
        /// this as the last step of the constructor, so it only refers to the provider once
        /// construction has finished.
        /// </summary>
        internal FSharpRef<StatisticsChartProvider> owner;
        internal string title;
        internal string xAxisTitle;
        internal int sampleCount;
        internal int maxPoints;
        internal FSharpFunc<ResultSet, ResultSet> primaryTransform;
        internal FSharpFunc<ResultSet, ResultSet> secondaryTransform;
        /// <summary>
        /// Line colors are picked by result index modulo the palette length, so the palette must
        /// hold at least one color.
        /// </summary>
        internal OxyColor[] palette;

        /// <summary>
        /// A deviation chart shown in the given panel: the mean and the bounds of every numeric
        /// result over the runs.
        /// </summary>
        public StatisticsChartProvider(Panel panel)
        {
            this.owner = new FSharpRef<StatisticsChartProvider>(null);
            this.plotPanel = panel;
            this.title = "Deviation Chart";
            this.xAxisTitle = "";
            this.sampleCount = 640;
            this.primaryTransform = ReportClosures.IdentityResults.IdentityInstance;
            this.secondaryTransform = ReportClosures.PassThroughResults.PassThroughInstance;
            this.palette = Charts.Palette.Predefined;
            this.owner.contents = this;
        }

        /// Get or set the title.
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string XAxisTitle
        {
            get { return xAxisTitle; }
            set { xAxisTitle = value; }
        }

        public int SampleCount
        {
            get { return sampleCount; }
            set { sampleCount = value; }
        }

        /// <summary>
        /// Multiplies before dividing with integer arithmetic, so 640 gives 3200 / 8 = 400, and 10
        /// gives 50 / 8 = 6.
        /// </summary>
        public int ReducedSampleCount
        {
            get { return 5 * sampleCount / 8; }
        }

        public FSharpFunc<ResultSet, ResultSet> PrimaryTransform
        {
            get { return primaryTransform; }
            set { primaryTransform = value; }
        }

        public FSharpFunc<ResultSet, ResultSet> SecondaryTransform
        {
            get { return secondaryTransform; }
            set { secondaryTransform = value; }
        }

        /// Get or set the colors assigned to lines.
        public OxyColor[] Palette
        {
            get { return palette; }
            set { palette = value; }
        }

        /// Create a new renderer when the corresponding prerequisites have been already set.
        IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(ExperimentContext<ExperimentWriter> context)
        {
            var experiment = context.Experiment;
            var specs = experiment.Specs;
            int iterationCount = specs.IterationCount;
            // The integration times are copied into an array once, before the renderer is built.
            double[] times = SeqModule.ToArray(specs.IntegTimes);
            // The names and the statistics table start empty in mutable reference cells. The
            // renderer and the factory methods read them through contents, so the cells can be
            // refilled later without replacing them. The locker object is handed on with them to
            // the renderer.
            var names = new FSharpRef<string[]>(Array.Empty<string>());
            var array = new FSharpRef<SamplingStats<double>[][]>(Array.Empty<SamplingStats<double>[]>());
            var locker = new object();

            return new ReportClosures.SimulationRenderer(this, iterationCount, times, names, array, locker);
        }
    }

    internal static class ChartSeriesFactory
    {
        /// <summary>
        /// Wraps the source at the given index in a SingleSeriesRunner that also carries the run
        /// index, the series index, the shared statistics cell and the locker.
        /// </summary>
        internal static Eventive<Unit> CreateSampleEvent(FSharpRef<SamplingStats<double>[][]> array, object locker, Eventive<FSharpChoice<double, SamplingStats<double>>>[] sources, int runIndex, int index)
        {
            var source = sources[index];
            return new Eventive<Unit>(new ReportClosures.SingleSeriesRunner(array, locker, runIndex, index, source));
        }

        /// <summary>
        /// Returns a DeferredRunner, used as a function from T to an Eventive, that closes over the
        /// same statistics cell, locker and the whole source array.
        /// </summary>
        internal static FSharpFunc<T, Eventive<Unit>> CreateSampleHandler<T>(FSharpRef<SamplingStats<double>[][]> array, object locker, Eventive<FSharpChoice<double, SamplingStats<double>>>[] sources)
        {
            return new ReportClosures.DeferredRunner<T>(array, locker, sources);
        }

        /// <summary>
        /// Returns false for NaN and for both infinities, which is how the series builders decide
        /// which samples to skip.
        /// </summary>
        internal static bool IsFinite(double x)
        {
            return !double.IsNaN(x) && !double.IsInfinity(x);
        }

        internal static OxyColor GetPaletteColor(StatisticsChartProvider provider, int i)
        {
            var colors = provider.Palette;
            // Colors cycle through the palette, so with ten colors result 12 gets color 2.
            return colors[i % colors.Length];
        }

        internal static OxyColor GetFillColor(StatisticsChartProvider provider, int i)
        {
            var color = GetPaletteColor(provider, i);
            // Keeps the palette color's RGB but sets alpha to 100 out of 255, which makes the band
            // partly transparent.
            return OxyColor.FromArgb(100, color.R, color.G, color.B);
        }

        /// <summary>
        /// Builds the mean line for result i. array.contents[i] holds one statistics entry per time
        /// point, and indexOf limits the plot to the first indexOf points. indexOf must not exceed
        /// the length of xs or of that row.
        /// </summary>
        internal static LineSeries CreateMeanSeries(StatisticsChartProvider provider, int indexOf, double[] xs, FSharpRef<string[]> names, FSharpRef<SamplingStats<double>[][]> array, int i)
        {
            string name = names.contents[i];
            // Means are computed for the whole row, even though only the first indexOf values are
            // plotted.
            double[] values = Array.ConvertAll(array.contents[i], stats => stats.Mean);
            var series = new LineSeries();
            series.Color = GetPaletteColor(provider, i);
            // A series only gets a title when there are ten or fewer results, so eleven results
            // leave every line untitled.
            if (names.contents.Length <= 10)
            {
                series.Title = name;
            }
            for (int j = 0; j <= indexOf - 1; j++)
            {
                // Non-finite means are left out, so the line has no point at those times.
                if (IsFinite(values[j]))
                {
                    series.Points.Add(new DataPoint(xs[j], values[j]));
                }
            }
            return series;
        }

        /// <summary>
        /// Builds the min–max band for result i, with the minimums in Points and the maximums in
        /// Points2, over the same first indexOf time points as the mean line.
        /// </summary>
        internal static AreaSeries CreateRangeSeries(StatisticsChartProvider provider, int indexOf, double[] xs, FSharpRef<string[]> names, FSharpRef<SamplingStats<double>[][]> array, int i)
        {
            double[] values1 = Array.ConvertAll(array.contents[i], stats => stats.Minimum);
            double[] values2 = Array.ConvertAll(array.contents[i], stats => stats.Maximum);
            var series = new AreaSeries();
            // The border and the fill both use the same translucent color.
            series.Color = GetFillColor(provider, i);
            series.Fill = GetFillColor(provider, i);
            for (int j = 0; j <= indexOf - 1; j++)
            {
                // A time point is kept only when both bounds are finite, so Points and Points2
                // always gain points in pairs and stay the same length.
                if (IsFinite(values1[j]) && IsFinite(values2[j]))
                {
                    series.Points.Add(new DataPoint(xs[j], values1[j]));
                    series.Points2.Add(new DataPoint(xs[j], values2[j]));
                }
            }
            return series;
        }
    }
}
