/*
 * Collects per-iteration statistics for each double-valued result over all runs of a simulation
 * experiment. When the experiment ends, it draws them as mean lines over min–max bands.
 * ExperimentRenderer hands out one ChartSimulator per run. The first run to start names the series
 * and allocates a grid of statistics indexed by series and iteration, and each run subscribes to
 * the integration-time signal. Each time the signal fires, a chain of recorder functions reads the
 * current integration iteration and folds every series' value into its cell. EndRendering reads
 * the grid under the same shared lock, builds an OxyPlot model, exports it to PNG and rebuilds the
 * summary panel on the Avalonia UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Charts;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.SkiaSharp;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace Charts
{
    internal static partial class ChartFactory
    {
        /// <summary>
        /// Builds the recorder for one cell: i is the integration iteration and j picks both the
        /// source and the grid row. Example: i = 3, j = 1 folds the value of sources[1] into
        /// sr.contents[1][3].
        /// </summary>
        public static Eventive<Unit> CreateSampleRecorder(FSharpRef<SamplingStats<double>[][]> sr, object temp, Eventive<FSharpChoice<double, SamplingStats<double>>>[] sources, int i, int j)
        {
            Eventive<FSharpChoice<double, SamplingStats<double>>> Value = sources[j];

            return new Eventive<Unit>(new MeanSampleRecorder(sr, temp, i, j, Value));
        }

        /// <summary>
        /// Returns the handler given to the integration-time signal; T is the signal's payload
        /// type, which the handler ignores.
        /// </summary>
        public static FSharpFunc<T, Eventive<Unit>> CreateRecorderFactory<T>(FSharpRef<SamplingStats<double>[][]> sr, object temp, Eventive<FSharpChoice<double, SamplingStats<double>>>[] sources)
        {
            return new SampleRecorderFactory<T>(sr, temp, sources);
        }

        /// <summary>
        /// Gives true only for ordinary numbers; NaN and both infinities give false, so such values
        /// are left out of the plotted series.
        /// </summary>
        public static bool IsFinite(double x)
        {
            if (!double.IsNaN(x))
                return !double.IsInfinity(x);
            else
                return false;
        }

        /// <summary>
        /// Picks a color from the owning provider's palette, wrapping round: with an eight-color
        /// palette, series 10 gets index 10 % 8 = 2. The palette must not be empty and i must not
        /// be negative, or the modulo throws or yields a negative index.
        /// </summary>
        public static OxyColor GetPaletteColor(ChartProvider chart, int i)
        {
            OxyColor[] array = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider>(chart.Owner.contents).Palette;
            int index = i % array.Length;
            return array[index];
        }

        /// <summary>
        /// Keeps the series' palette hue but sets alpha to 100 out of 255, so the min–max band is
        /// translucent under the mean line.
        /// </summary>
        public static OxyColor GetTransparentColor(ChartProvider chart, int i)
        {
            OxyColor lineColor = ChartFactory.GetPaletteColor(chart, i);
            return OxyColor.FromArgb(100, lineColor.R, lineColor.G, lineColor.B);
        }

        /// <summary>
        /// Turns row j of the grid into means and pairs the first n of them with xs; n must not
        /// exceed the row length or xs, which EndRendering ensures by passing the smaller of the
        /// two.
        /// </summary>
        public static LineSeries CreateMeanLineSeries(ChartProvider chart, int n, double[] xs, FSharpRef<string[]> titles, FSharpRef<SamplingStats<double>[][]> sr, int j)
        {
            string estimationSeriesTitle = titles.contents[j];
            double[] values;
            SamplingStats<double>[] samplingStatsArray1 = sr.contents[j];
            // Guards the copy below, so a row that was never allocated throws here instead of
            // failing on Length.
            if (samplingStatsArray1 == null)
                throw new ArgumentNullException("array");
            double[] doubleArray1 = new double[samplingStatsArray1.Length];
            for (int index = 0; index < doubleArray1.Length; ++index)
                doubleArray1[index] = samplingStatsArray1[index].Mean;
            values = doubleArray1;
            LineSeries estimationSeries;
            estimationSeries = new LineSeries();
            estimationSeries.Color = ChartFactory.GetPaletteColor(chart, j);
            // Titles are set only when there are at most ten series; with more, every line is left
            // untitled and so stays out of the legend.
            if (titles.contents.Length <= 10)
            {
                estimationSeries.Title = estimationSeriesTitle;
            }
            // Non-finite means are skipped, so the line runs straight from the previous finite
            // point to the next one.
            for (int k = 0; k < n; k = k + 1)
            {
                if (ChartFactory.IsFinite(values[k]))
                    estimationSeries.Points.Add(new DataPoint(xs[k], values[k]));
            }
            return estimationSeries;
        }

        /// <summary>
        /// Builds the shaded band of series j: Points holds the per-iteration minimum and Points2
        /// the maximum, and AreaSeries fills between the two.
        /// </summary>
        public static AreaSeries CreateMinMaxAreaSeries(ChartProvider chart, int n, double[] xs, FSharpRef<string[]> titles, FSharpRef<SamplingStats<double>[][]> sr, int j)
        {
            double[] values1;
            SamplingStats<double>[] samplingStatsArray1 = sr.contents[j];
            if (samplingStatsArray1 == null)
                throw new ArgumentNullException("array");
            double[] doubleArray1 = new double[samplingStatsArray1.Length];
            for (int index = 0; index < doubleArray1.Length; ++index)
                doubleArray1[index] = samplingStatsArray1[index].Minimum;
            values1 = doubleArray1;
            double[] values2;
            SamplingStats<double>[] samplingStatsArray2 = sr.contents[j];
            if (samplingStatsArray2 == null)
                throw new ArgumentNullException("array");
            double[] doubleArray2 = new double[samplingStatsArray2.Length];
            for (int index = 0; index < doubleArray2.Length; ++index)
                doubleArray2[index] = samplingStatsArray2[index].Maximum;
            values2 = doubleArray2;
            AreaSeries areaSeries1 = new AreaSeries();
            // Stroke and fill share the translucent color, so the band has no solid outline.
            areaSeries1.Color = ChartFactory.GetTransparentColor(chart, j);
            areaSeries1.Fill = ChartFactory.GetTransparentColor(chart, j);
            for (int k = 0; k < n; k = k + 1)
            {
                // A pair is added only when both ends are finite, which keeps Points and Points2
                // the same length and aligned on the same xs.
                if (ChartFactory.IsFinite(values1[k]) && ChartFactory.IsFinite(values2[k]))
                {
                    areaSeries1.Points.Add(new DataPoint(xs[k], values1[k]));
                    areaSeries1.Points2.Add(new DataPoint(xs[k], values2[k]));
                }
            }
            return areaSeries1;
        }

        /// <summary>
        /// Function object that returns the result set it is given, unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IdentityResultSet : FSharpFunc<ResultSet, ResultSet>
        {
            internal IdentityResultSet()
            {
            }

            public override ResultSet Invoke(ResultSet results)
            {
                return results;
            }

            internal static readonly IdentityResultSet Instance = new IdentityResultSet();
        }

        /// <summary>
        /// Also returns its argument unchanged; its body is the same as that of IdentityResultSet.
        /// </summary>
        [Serializable]
        internal sealed class ForwardResultSet : FSharpFunc<ResultSet, ResultSet>
        {
            internal ForwardResultSet()
            {
            }

            public override ResultSet Invoke(ResultSet results)
            {
                return results;
            }

            internal static readonly ForwardResultSet Instance = new ForwardResultSet();
        }

        /// <summary>
        /// Adapts an integer Dynamics to a plain function of the point, so it can be wrapped in an
        /// Eventive; IntegIterationRecorder uses it to read the current integration iteration.
        /// </summary>
        [Serializable]
        internal sealed class IntegerDynamicsFunc : FSharpFunc<Point, int>
        {
            public Dynamics<int> Dynamics;

            internal IntegerDynamicsFunc(Dynamics<int> dynamics)
            {
                this.Dynamics = dynamics;
            }

            public override int Invoke(Point point)
            {
                return this.Dynamics.Invoke.Invoke(point);
            }
        }

        [Serializable]
        internal sealed partial class MeanSampleRecorder : FSharpFunc<Point, Unit>
        {
            /// <summary>
            /// Grid shared by all recorders: the first index is the series, the second the
            /// iteration.
            /// </summary>
            public FSharpRef<SamplingStats<double>[][]> Samples;
            /// <summary>
            /// Lock object shared with ChartSimulator and ExperimentRenderer; all reads and writes
            /// of the grid in this file take it.
            /// </summary>
            public object Context;
            /// <summary>
            /// Iteration slot within the row; it must be below the row length that ChartSimulator
            /// allocated.
            /// </summary>
            public int Count;
            /// <summary>
            /// Row of the grid, which is the series index.
            /// </summary>
            public int Index;
            public Eventive<FSharpChoice<double, SamplingStats<double>>> Value;

            internal MeanSampleRecorder(FSharpRef<SamplingStats<double>[][]> samples, object context, int count, int index, Eventive<FSharpChoice<double, SamplingStats<double>>> value)
            {
                this.Samples = samples;
                this.Context = context;
                this.Count = count;
                this.Index = index;
                this.Value = value;
            }

            /// <summary>
            /// Adds the series' value at this iteration to the statistics of that iteration: a
            /// number is added as one sample, statistics are merged in.
            /// </summary>
            public override Unit Invoke(Point point)
            {
                // The value is evaluated before the lock is taken, so the lock covers only the
                // update of the single cell.
                FSharpChoice<double, SamplingStats<double>> value = this.Value.Invoke.Invoke(point);
                lock (this.Context)
                {
                    // The row is fetched inside the lock because ChartSimulator replaces the whole
                    // grid when the first run starts.
                    SamplingStats<double>[] stats = this.Samples.contents[this.Index];
                    // Whichever branch runs, the returned statistics are written back into the
                    // same slot in place of the old value.
                    if (value.IsChoice1Of2)
                        stats[this.Count] = stats[this.Count].Add(((FSharpChoice<double, SamplingStats<double>>.Choice1Of2)value).Item);
                    else
                        stats[this.Count] = stats[this.Count].Append(((FSharpChoice<double, SamplingStats<double>>.Choice2Of2)value).Item);
                }
                // Unit is represented by null when returned from a C# override of an F# function.
                return null;
            }
        }

        [Serializable]
        internal sealed partial class SeriesRangeRecorder : FSharpFunc<Point, Unit>
        {
            public FSharpRef<SamplingStats<double>[][]> Samples;
            public object Context;
            public Eventive<FSharpChoice<double, SamplingStats<double>>>[] Series;
            /// <summary>
            /// Iteration slot at which every listed series is recorded.
            /// </summary>
            public int Length;
            /// <summary>
            /// Series rows to record; CountedSeriesRecorder passes 0 through the last series index.
            /// </summary>
            public IEnumerable<int> Indices;

            internal SeriesRangeRecorder(FSharpRef<SamplingStats<double>[][]> samples, object context, Eventive<FSharpChoice<double, SamplingStats<double>>>[] series, int length, IEnumerable<int> indices)
            {
                this.Samples = samples;
                this.Context = context;
                this.Series = series;
                this.Length = length;
                this.Indices = indices;
            }

            /// <summary>
            /// Records every series in turn at the iteration given by Length.
            /// </summary>
            public override Unit Invoke(Point point)
            {
                // A fresh single-cell recorder is built and run for each series at the same point,
                // so all series land in one iteration slot.
                foreach (int j in this.Indices)
                {
                    ChartFactory.CreateSampleRecorder(this.Samples, this.Context, this.Series, this.Length, j).Invoke.Invoke(point);
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class CountedSeriesRecorder : FSharpFunc<Point, Unit>
        {
            public FSharpRef<SamplingStats<double>[][]> Samples;
            public object Context;
            public Eventive<FSharpChoice<double, SamplingStats<double>>>[] Series;
            public Eventive<int> Total;

            internal CountedSeriesRecorder(FSharpRef<SamplingStats<double>[][]> samples, object context, Eventive<FSharpChoice<double, SamplingStats<double>>>[] series, Eventive<int> total)
            {
                this.Samples = samples;
                this.Context = context;
                this.Series = series;
                this.Total = total;
            }

            public override Unit Invoke(Point point)
            {
                // The iteration is read once at this point and becomes the slot for all series.
                int length = this.Total.Invoke.Invoke(point);
                // RangeInt32(start, step, stop) includes stop: with three series it yields 0, 1,
                // 2, and with no series it yields nothing.
                IEnumerable<int> indices = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.Series.Length - 1);
                Eventive<Unit> step = new Eventive<Unit>(new SeriesRangeRecorder(this.Samples, this.Context, this.Series, length, indices));
                return step.Invoke.Invoke(point);
            }
        }

        [Serializable]
        internal sealed class IntegIterationRecorder : FSharpFunc<Point, Unit>
        {
            public FSharpRef<SamplingStats<double>[][]> Samples;
            public object Context;
            public Eventive<FSharpChoice<double, SamplingStats<double>>>[] Series;

            internal IntegIterationRecorder(FSharpRef<SamplingStats<double>[][]> samples, object context, Eventive<FSharpChoice<double, SamplingStats<double>>>[] series)
            {
                this.Samples = samples;
                this.Context = context;
                this.Series = series;
            }

            public override Unit Invoke(Point point)
            {
                // The number of the current integration step serves as the column index into every
                // grid row.
                Dynamics<int> iteration = DynamicsModule.IntegIteration;
                Eventive<int> total = new Eventive<int>(new IntegerDynamicsFunc(iteration));
                Eventive<Unit> step = new Eventive<Unit>(new CountedSeriesRecorder(this.Samples, this.Context, this.Series, total));
                return step.Invoke.Invoke(point);
            }
        }

        [Serializable]
        internal sealed class SampleRecorderFactory<T> : FSharpFunc<T, Eventive<Unit>>
        {
            public FSharpRef<SamplingStats<double>[][]> Samples;
            public object Context;
            public Eventive<FSharpChoice<double, SamplingStats<double>>>[] Series;

            internal SampleRecorderFactory(FSharpRef<SamplingStats<double>[][]> samples, object context, Eventive<FSharpChoice<double, SamplingStats<double>>>[] series)
            {
                this.Samples = samples;
                this.Context = context;
                this.Series = series;
            }

            /// <summary>
            /// The argument is ignored; each time the signal fires it gets a recorder bound to the
            /// same grid, lock and sources.
            /// </summary>
            public override Eventive<Unit> Invoke(T arg)
            {
                return new Eventive<Unit>(new IntegIterationRecorder(this.Samples, this.Context, this.Series));
            }
        }

        [Serializable]
        internal sealed partial class ChartSimulator : FSharpFunc<Point, IDisposable>
        {
            public ChartProvider Chart;
            /// <summary>
            /// Number of iteration slots to allocate per series.
            /// </summary>
            public int Index;
            /// <summary>
            /// Series names, shared with the renderer; an empty array means the grid is not yet
            /// allocated.
            /// </summary>
            public FSharpRef<string[]> Labels;
            public FSharpRef<SamplingStats<double>[][]> Samples;
            public object Context;
            public PredefinedSignalSet Signals;
            public ResultSet Results;

            internal ChartSimulator(ChartProvider chart, int index, FSharpRef<string[]> labels, FSharpRef<SamplingStats<double>[][]> samples, object context, PredefinedSignalSet signals, ResultSet results)
            {
                this.Chart = chart;
                this.Index = index;
                this.Labels = labels;
                this.Samples = samples;
                this.Context = context;
                this.Signals = signals;
                this.Results = results;
            }

            /// <summary>
            /// Starts the run: the results pass through both transforms, the first run names the
            /// series and sizes the statistics, and every integration time records the values.
            /// </summary>
            public override IDisposable Invoke(Point point)
            {
                // The transforms belong to the owning provider, not to Chart itself.
                ChartProvider owner = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider>(this.Chart.Owner.contents);
                // PreTransform runs first, and PostTransform receives its output.
                ResultSet results = owner.PostTransform.Invoke(owner.PreTransform.Invoke(this.Results));
                // Only double-valued results are charted; their order fixes the series index j
                // used by the recorders and by EndRendering.
                ResultValue<double>[] values = SeqModule.ToArray<ResultValue<double>>(ResultSetModule.DoubleValues(results));
                Eventive<FSharpChoice<double, SamplingStats<double>>>[] sources = new Eventive<FSharpChoice<double, SamplingStats<double>>>[values.Length];
                for (int j = 0; j < values.Length; j++)
                {
                    // Each result's data is wrapped as a single number, so recorders built from
                    // these sources take the Add branch.
                    sources[j] = EventiveModule.Map<double, FSharpChoice<double, SamplingStats<double>>>(
                        FuncConvert.FromFunc<double, FSharpChoice<double, SamplingStats<double>>>(FSharpChoice<double, SamplingStats<double>>.NewChoice1Of2),
                        values[j].Data);
                }
                lock (this.Context)
                {
                    // Only the first run with at least one double result allocates; later runs
                    // find labels already set and reuse the grid. Later runs must yield the same
                    // number of double results in the same order, because their sources index the
                    // rows made here.
                    if (this.Labels.contents.Length == 0 && values.Length > 0)
                    {
                        string[] names = new string[values.Length];
                        SamplingStats<double>[][] samples = new SamplingStats<double>[values.Length][];
                        for (int j = 0; j < values.Length; j++)
                        {
                            names[j] = values[j].Name;
                            // Each row gets Index slots, one per integration iteration, all
                            // starting as empty statistics.
                            samples[j] = new SamplingStats<double>[this.Index];
                            for (int k = 0; k < this.Index; k++)
                                samples[j][k] = SamplingStatsModule.EmptyDoubles;
                        }
                        // The grid is stored before the labels, so non-empty labels always come
                        // with allocated rows.
                        this.Samples.contents = samples;
                        this.Labels.contents = names;
                    }
                }
                // Subscribes the recorder factory to the integration-time signal, and the run
                // receives the subscription's disposable.
                return this.Signals.SignalInIntegTimes.Subscribe(ChartFactory.CreateRecorderFactory<double>(this.Samples, this.Context, sources)).Invoke.Invoke(point);
            }
        }

        [Serializable]
        internal sealed class SummaryPanelBuilder
        {
            public ChartProvider Chart;
            public Avalonia.Media.Imaging.Bitmap Image;

            public SummaryPanelBuilder(ChartProvider chart, Avalonia.Media.Imaging.Bitmap image)
            {
                this.Chart = chart;
                this.Image = image;
            }

            /// <summary>
            /// Rebuilds the panel: a bold centred title, the description if there is one, then the
            /// chart image at the provider's width and aspect height. It must run on the UI thread,
            /// which EndRendering arranges.
            /// </summary>
            internal void RenderSummary()
            {
                ChartProvider owner = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider>(this.Chart.Owner.contents);
                // Clearing first keeps a redraw from stacking a second copy of the panel.
                this.Chart.Canvas.Children.Clear();

                Avalonia.Controls.TextBlock title = new Avalonia.Controls.TextBlock();
                title.FontWeight = Avalonia.Media.FontWeight.Bold;
                title.Text = owner.Title;
                title.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center;
                title.Margin = new Avalonia.Thickness(0, 20, 0, 10);
                this.Chart.Canvas.Children.Add(title);

                // An empty description adds no text block, so no blank gap appears under the
                // title.
                if (!string.Equals(owner.Description, ""))
                {
                    Avalonia.Controls.TextBlock description = new Avalonia.Controls.TextBlock();
                    description.Text = owner.Description;
                    description.Margin = new Avalonia.Thickness(0, 10, 0, 10);
                    this.Chart.Canvas.Children.Add(description);
                }

                Avalonia.Controls.Image picture = new Avalonia.Controls.Image();
                picture.Width = owner.Width;
                picture.Height = owner.AspectHeight;
                picture.Source = this.Image;
                picture.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left;
                this.Chart.Canvas.Children.Add(picture);
            }
        }

        [Serializable]
        internal sealed partial class ExperimentRenderer : IExperimentRenderer
        {
            public ChartProvider Chart;
            public int Index;
            /// <summary>
            /// X values for the iterations; index k pairs with grid slot k.
            /// </summary>
            public double[] Times;
            public FSharpRef<string[]> Labels;
            public FSharpRef<SamplingStats<double>[][]> Samples;
            public object Context;

            internal ExperimentRenderer(ChartProvider chart, int index, double[] times, FSharpRef<string[]> labels, FSharpRef<SamplingStats<double>[][]> samples, object context)
            {
                this.Chart = chart;
                this.Index = index;
                this.Times = times;
                this.Labels = labels;
                this.Samples = samples;
                this.Context = context;
            }

            /// <summary>
            /// Nothing is prepared here; the first run allocates the grid.
            /// </summary>
            void IExperimentRenderer.BeginRendering()
            {
            }

            Eventive<IDisposable> IExperimentRenderer.Simulate(PredefinedSignalSet signals, ResultSet results)
            {
                // Each run gets its own simulator, but all of them share this renderer's labels,
                // grid and lock.
                return new Eventive<IDisposable>(new ChartSimulator(this.Chart, this.Index, this.Labels, this.Samples, this.Context, signals, results));
            }

            /// <summary>
            /// After the last run the chart is drawn: for each series the band between the
            /// minimum and the maximum, and the mean over the runs. The PNG has the provider's
            /// width and aspect height, and the panel is rebuilt on the UI thread.
            /// </summary>
            void IExperimentRenderer.EndRendering()
            {
                ChartProvider owner = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider>(this.Chart.Owner.contents);
                PlotModel model = new PlotModel();
                model.Background = OxyColors.White;
                model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom });
                model.Axes.Add(new LinearAxis { Position = AxisPosition.Left });
                Legend legend = new Legend();
                legend.LegendPosition = LegendPosition.BottomLeft;
                legend.LegendPlacement = LegendPlacement.Outside;
                model.Legends.Add(legend);
                lock (this.Context)
                {
                    // Plots only iterations that have both a slot and a time: with 100 slots and
                    // 80 times, n = 80.
                    int n = Math.Min(this.Index, this.Times.Length);
                    for (int j = 0; j < this.Labels.contents.Length; j++)
                    {
                        // The band is added before the mean line, so OxyPlot draws the line on top
                        // of it.
                        model.Series.Add(ChartFactory.CreateMinMaxAreaSeries(this.Chart, n, this.Times, this.Labels, this.Samples, j));
                        model.Series.Add(ChartFactory.CreateMeanLineSeries(this.Chart, n, this.Times, this.Labels, this.Samples, j));
                    }
                }
                PngExporter exporter = new PngExporter();
                exporter.Width = owner.Width;
                exporter.Height = owner.AspectHeight;
                MemoryStream stream = new MemoryStream();
                exporter.Export(model, stream);
                // Export leaves the stream at its end; rewinding lets Bitmap read the PNG from the
                // first byte.
                stream.Seek(0L, SeekOrigin.Begin);
                Avalonia.Media.Imaging.Bitmap image = new Avalonia.Media.Imaging.Bitmap(stream);
                // The bitmap is built on the calling thread and handed to the UI thread, where
                // RenderSummary replaces the panel's contents.
                Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(new Action(new SummaryPanelBuilder(this.Chart, image).RenderSummary));
            }
        }
    }
}
