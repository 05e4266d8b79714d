/*
 * Turns double-valued simulation results into line charts and shows them in a Avalonia panel: one
 * PNG bitmap per simulation run, then a header and those images once rendering ends.
 * ChartExperimentRenderer.Simulate builds a chain of Eventive closures that runs once per run.
 * That chain transforms the result set, records a SignalHistory for each double value, reads the
 * histories back into OxyPlot line series, exports the plot as a PNG and stores the bitmap in the
 * ref cell for that run's index. EndRendering then queues ExperimentHeaderPanel on the UI thread,
 * which rebuilds the panel from those shared ref cells. A run whose cell is still empty when that
 * happens gets no image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Experiments;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.SkiaSharp;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Layout;
namespace Charts
{
    /// <summary>
    /// The nested classes are hand-written F# closures (FSharpFunc subclasses). Each Invoke runs
    /// one step of an Eventive computation at a simulation Point, and the step usually builds the
    /// next Eventive and invokes it at the same point.
    /// </summary>
    static class ChartHelpers
    {

		/// <summary>
		/// Wraps around the palette by modulo. With a 3-colour palette, index 4 gives colors[1], so
		/// series beyond the palette size reuse colours. An empty palette makes the modulo throw
		/// DivideByZeroException.
		/// </summary>
		internal static OxyColor GetPaletteColor(ChartHostView o, int index)
		{
			OxyColor[] colors = o.Palette();
			return colors[index % colors.Length];
		}

		internal static Eventive<Unit> AddPoint(double[] xs, double[] ys, LineSeries line, int i)
		{
			// The point's X is taken from ys[i] and its Y from xs[i]. LineSeriesBuilder passes the
			// history's second tuple item as xs and its first item as ys, so the first item of
			// SignalHistoryModule.Read ends up on the horizontal axis. Both arrays must have an
			// element at index i.
			line.Points.Add(new DataPoint(ys[i], xs[i]));
			// The side effect has already happened here; Zero only supplies a unit Eventive so
			// callers can invoke the step inside a workflow.
			return EventiveWorkflow.eventive.Zero();
		}

		internal static Eventive<Unit> AddSeries(PlotModel m, LineSeries line)
		{
			m.Series.Add(line);
			return EventiveWorkflow.eventive.Zero();
		}

		internal static void AddBitmapImage(ChartHostView o, FSharpOption<Bitmap> bmp)
		{
			// F# represents None as null, so a None option adds nothing to the panel and a Some
			// adds one image sized to the owner's plot dimensions.
			if (bmp != null)
			{
				FSharpOption<Bitmap> bmp2 = bmp;
				Bitmap visitedBitmap = bmp2.Value;
				Image image = new Image();
				image.Width = o.PlotWidth();
				image.Height = o.PlotHeight();
				image.Source = visitedBitmap;
				image.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left;
                o.Panel.Children.Add(image);
				return;
			}
			return;
		}

		/// <summary>
		/// Used when there is exactly one run: only the bitmap stored under key 0 is shown, with no
		/// per-run header. The map indexer throws if key 0 is missing.
		/// </summary>
		internal static void AddRunBitmaps(ChartHostView chart, FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> bmpRefs, Unit unit)
		{
			FSharpRef<FSharpOption<Bitmap>> bmpRef = bmpRefs[0];
			ChartHelpers.AddBitmapImage(chart, bmpRef.contents);
		}

		internal static void AddRunHeaders(ChartHostView o, ExperimentFormatInfo fmtInfo, int totalRunCount, FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> bmpRefs, Unit unit)
		{
			// The F# range is inclusive and one-based: for 3 runs it yields 1, 2, 3, and a run
			// count of 0 or less adds nothing.
			foreach (int runIndex in Operators.OperatorIntrinsics.RangeInt32(1, 1, totalRunCount))
			{
				string text = o.Title();
				// The three placeholders are replaced in this order, so text inserted for $TITLE
				// is not itself scanned for $RUN_INDEX or $RUN_COUNT. With title "Run $RUN_INDEX
				// of $RUN_COUNT" and 3 runs, the second pass produces "Run 2 of 3".
				string text2 = text.Replace("$RUN_INDEX", Convert.ToString(runIndex, fmtInfo));
				string text3 = text2.Replace("$RUN_COUNT", Convert.ToString(totalRunCount, fmtInfo));
				string text4 = text3.Replace("$TITLE", o.DisplayTitle());
				TextBlock textBlock = new TextBlock();
				textBlock.FontWeight = FontWeight.Medium;
				textBlock.Text = text4;
				textBlock.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center;
				textBlock.Margin = new Avalonia.Thickness(0.0, 10.0, 0.0, 10.0);
                o.Panel.Children.Add(textBlock);
				// The bitmap map is keyed from zero, so header number runIndex shows the image
				// stored under runIndex - 1.
				FSharpRef<FSharpOption<Bitmap>> bmpRef = bmpRefs[runIndex - 1];
				ChartHelpers.AddBitmapImage(o, bmpRef.contents);
			}
		}

		/// <summary>
		/// A Point predicate that returns true for every point.
		/// </summary>
		[Serializable]
		internal sealed class AlwaysTruePredicate : FSharpFunc<Point, bool>
		{
			[DebuggerNonUserCode]
			internal AlwaysTruePredicate()
			{
			}

			public override bool Invoke(Point point)
			{
				return true;
			}

			internal static readonly AlwaysTruePredicate Instance = new AlwaysTruePredicate();
		}

		/// <summary>
		/// Wraps AlwaysTruePredicate in an Eventive and runs it at the given point, so it also
		/// returns true for every point.
		/// </summary>
		[Serializable]
		internal sealed class EventivePredicate : FSharpFunc<Point, bool>
		{
			[DebuggerNonUserCode]
			internal EventivePredicate()
			{
			}

			public override bool Invoke(Point p)
			{
				Eventive<bool> trueConst = new Eventive<bool>(AlwaysTruePredicate.Instance);
				return trueConst.Invoke.Invoke(p);
			}

			internal static readonly EventivePredicate Instance = new EventivePredicate();
		}

		/// <summary>
		/// Returns the result set it is given, unchanged.
		/// </summary>
		[Serializable]
		internal sealed class IdentityResultSet : FSharpFunc<ResultSet, ResultSet>
		{
			[DebuggerNonUserCode]
			internal IdentityResultSet()
			{
			}

			public override ResultSet Invoke(ResultSet fmtSources)
			{
				return fmtSources;
			}

			internal static readonly IdentityResultSet Instance = new IdentityResultSet();
		}

		/// <summary>
		/// Returns the result set it is given, unchanged, in the same way as IdentityResultSet.
		/// </summary>
		[Serializable]
		internal sealed class PassThroughResultSet : FSharpFunc<ResultSet, ResultSet>
		{
			[DebuggerNonUserCode]
			internal PassThroughResultSet()
			{
			}

			public override ResultSet Invoke(ResultSet experimentSources)
			{
				return experimentSources;
			}

			internal static readonly PassThroughResultSet Instance = new PassThroughResultSet();
		}

		/// <summary>
		/// Reads an int parameter for the run that the given point belongs to.
		/// ExperimentRunWorkflow uses it with the run-index parameter to find which bitmap cell a
		/// run writes to.
		/// </summary>
		[Serializable]
		internal sealed class ParameterValueReader : FSharpFunc<Point, int>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Parameter<int> Parameter;

			[DebuggerNonUserCode]
			internal ParameterValueReader(Parameter<int> runIndexParam)
			{
				this.Parameter = runIndexParam;
			}

			public override int Invoke(Point p)
			{
				return this.Parameter.Invoke.Invoke(p.Run);
			}
		}

		/// <summary>
		/// Returns NaN for any point. ConditionalValueSelector uses it when the owner's condition
		/// is false.
		/// </summary>
		[Serializable]
		internal sealed class NaNValueProvider : FSharpFunc<Point, double>
		{
			[DebuggerNonUserCode]
			internal NaNValueProvider()
			{
			}

			public override double Invoke(Point p)
			{
				return double.NaN;
			}

			internal static readonly NaNValueProvider Instance = new NaNValueProvider();
		}

		[Serializable]
		internal sealed class ConditionalValueSelector : FSharpFunc<Point, double>
		{
			public ResultValue<double> Value;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<bool> Condition;

			[DebuggerNonUserCode]
			internal ConditionalValueSelector(ResultValue<double> rv, Eventive<bool> condition)
			{
				this.Value = rv;
				this.Condition = condition;
			}

			/// <summary>
			/// Checks the condition at this exact point. If it holds, the result value's own data
			/// is sampled; otherwise the sample is NaN. A filtered-out moment therefore still
			/// produces a sample, with value NaN.
			/// </summary>
			public override double Invoke(Point p)
			{
				bool flag = this.Condition.Invoke.Invoke(p);
				Eventive<double> value;
				if (flag)
				{
					value = this.Value.Data;
				}
				else
				{
					value = new Eventive<double>(NaNValueProvider.Instance);
				}
				Eventive<double> rvData = value;
				return rvData.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class ResultSignalSource : FSharpFunc<Point, double>
		{
			public ChartHostView Owner;

			public ResultValue<double> Value;

			[DebuggerNonUserCode]
			internal ResultSignalSource(ChartHostView opts, ResultValue<double> rv)
			{
				this.Owner = opts;
				this.Value = rv;
			}

			public override double Invoke(Point p)
			{
				// The owner's Condition is fetched again on every invocation, not captured once,
				// so each sample uses the condition the owner returns at that time.
				Eventive<bool> condition = this.Owner.Condition();
				Eventive<double> value = new Eventive<double>(new ConditionalValueSelector(this.Value, condition));
				return value.Invoke.Invoke(p);
			}
		}

		/// <summary>
		/// Ignores its unit argument and returns an Eventive that samples the value through the
		/// owner's condition. SignalHistoryFactory uses it as the mapping function of
		/// SignalModule.MapC.
		/// </summary>
		[Serializable]
		internal sealed class ResultDataSource : FSharpFunc<Unit, Eventive<double>>
		{
			public ChartHostView Owner;

			public ResultValue<double> Value;

			[DebuggerNonUserCode]
			internal ResultDataSource(ChartHostView opts, ResultValue<double> rv)
			{
				this.Owner = opts;
				this.Value = rv;
			}

			public override Eventive<double> Invoke(Unit unit)
			{
				return new Eventive<double>(new ResultSignalSource(this.Owner, this.Value));
			}
		}

		[Serializable]
		internal sealed class SignalHistoryFactory : FSharpFunc<ResultValue<double>, Eventive<SignalHistory<double>>>
		{
			public ChartHostView Owner;

			public PredefinedSignalSet SignalSet;

			[DebuggerNonUserCode]
			internal SignalHistoryFactory(ChartHostView opts, PredefinedSignalSet ss)
			{
				this.Owner = opts;
				this.SignalSet = ss;
			}

			/// <summary>
			/// Each signal trigger of the purified result signal is mapped to a fresh
			/// condition-filtered sample, and SignalHistoryModule.Create records those samples. One
			/// history is created per result value for each run.
			/// </summary>
			public override Eventive<SignalHistory<double>> Invoke(ResultValue<double> rv)
			{
				FSharpFunc<Unit, Eventive<double>> getData = new ResultDataSource(this.Owner, rv);
				return SignalHistoryModule.Create<double>(SignalModule.MapC<Unit, double>(getData, ResultSignalModule.Purify(this.SignalSet, rv.Signal)));
			}
		}

		/// <summary>
		/// Holds the two arrays, the target line and the index sequence that LineSeriesBuilder
		/// computes from the length of Ys.
		/// </summary>
		[Serializable]
		internal sealed class SeriesPointsFiller : FSharpFunc<Point, Unit>
		{
			public double[] Xs;

			public double[] Ys;

			public LineSeries Series;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnumerable<int> Indices;

			[DebuggerNonUserCode]
			internal SeriesPointsFiller(double[] xs, double[] ys, LineSeries line, IEnumerable<int> indices)
			{
				this.Xs = xs;
				this.Ys = ys;
				this.Series = line;
				this.Indices = indices;
			}

			/// <summary>
			/// Adds the points at the given indexes to the line, in order.
			/// </summary>
			public override Unit Invoke(Point p)
			{
				foreach (int i in this.Indices)
				{
					// Each AddPoint call appends one point immediately; invoking the returned
					// Eventive only yields unit.
					ChartHelpers.AddPoint(this.Xs, this.Ys, this.Series, i).Invoke.Invoke(p);
				}
				// F# unit is represented as null.
				return null;
			}
		}

		/// <summary>
		/// Returns the stored line for any point.
		/// </summary>
		[Serializable]
		internal sealed class SeriesProvider : FSharpFunc<Point, LineSeries>
		{
			public LineSeries Series;

			[DebuggerNonUserCode]
			internal SeriesProvider(LineSeries line)
			{
				this.Series = line;
			}

			public override LineSeries Invoke(Point p)
			{
				return this.Series;
			}
		}

		[Serializable]
		internal sealed class SeriesEventive : FSharpFunc<Point, LineSeries>
		{
			public LineSeries Series;

			[DebuggerNonUserCode]
			internal SeriesEventive(LineSeries line)
			{
				this.Series = line;
			}

			/// <summary>
			/// Wraps SeriesProvider in an Eventive and runs it, so the result is the same line
			/// instance that was filled earlier.
			/// </summary>
			public override LineSeries Invoke(Point p)
			{
				Eventive<LineSeries> value = new Eventive<LineSeries>(new SeriesProvider(this.Series));
				return value.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class ActionThenSeries : FSharpFunc<Point, LineSeries>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<Unit> Action;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<LineSeries> Result;

			[DebuggerNonUserCode]
			internal ActionThenSeries(Eventive<Unit> action, Eventive<LineSeries> result)
			{
				this.Action = action;
				this.Result = result;
			}

			/// <summary>
			/// Runs the action first, so the line already holds its points when the result step
			/// returns it.
			/// </summary>
			public override LineSeries Invoke(Point p)
			{
				this.Action.Invoke.Invoke(p);
				return this.Result.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class LineSeriesBuilder : FSharpFunc<Point, LineSeries>
		{
			public double[] Xs;

			public double[] Ys;

			public LineSeries Series;

			[DebuggerNonUserCode]
			internal LineSeriesBuilder(double[] xs, double[] ys, LineSeries line)
			{
				this.Xs = xs;
				this.Ys = ys;
				this.Series = line;
			}

			public override LineSeries Invoke(Point p)
			{
				// RangeInt32 is inclusive, so this covers 0 through Ys.Length - 1, and an empty Ys
				// gives no indices. Xs must be at least as long as Ys.
				IEnumerable<int> indices = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.Ys.Length - 1);
				Eventive<Unit> fill = new Eventive<Unit>(new SeriesPointsFiller(this.Xs, this.Ys, this.Series, indices));
				Eventive<LineSeries> result = new Eventive<LineSeries>(new SeriesEventive(this.Series));
				Eventive<LineSeries> value = new Eventive<LineSeries>(new ActionThenSeries(fill, result));
				return value.Invoke.Invoke(p);
			}
		}

		/// <summary>
		/// Same shape as ActionThenSeries: runs the action, then returns the line from the second
		/// step.
		/// </summary>
		[Serializable]
		internal sealed class DelayedThenSeries : FSharpFunc<Point, LineSeries>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<Unit> Action;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<LineSeries> Result;

			[DebuggerNonUserCode]
			internal DelayedThenSeries(Eventive<Unit> action, Eventive<LineSeries> result)
			{
				this.Action = action;
				this.Result = result;
			}

			public override LineSeries Invoke(Point p)
			{
				this.Action.Invoke.Invoke(p);
				return this.Result.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class SeriesConfigurator : FSharpFunc<Point, LineSeries>
		{
			public ChartHostView Owner;

			public FSharpList<ResultValue<double>> Results;

			public int Index;

			public ResultValue<double> Value;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<Tuple<double[], double[]>> Data;

			[DebuggerNonUserCode]
			internal SeriesConfigurator(ChartHostView opts, FSharpList<ResultValue<double>> rvList, int i, ResultValue<double> rv, Eventive<Tuple<double[], double[]>> data)
			{
				this.Owner = opts;
				this.Results = rvList;
				this.Index = i;
				this.Value = rv;
				this.Data = data;
			}

			public override LineSeries Invoke(Point p)
			{
				// Item1 of the history read becomes values and Item2 becomes ts, which
				// LineSeriesBuilder receives as (ts, values).
				Tuple<double[], double[]> tuple = this.Data.Invoke.Invoke(p);
				Eventive<LineSeries> value;
				double[] ts = tuple.Item2;
				double[] values = tuple.Item1;
				LineSeries line = new LineSeries();
				// The colour comes from the series' position in the result list, so the same
				// position gets the same colour in every run.
				line.Color = ChartHelpers.GetPaletteColor(this.Owner, this.Index);
				Eventive<Unit> titleAction;
				// A title, and with it a legend label, is set only when there are at most 10
				// result values. With 11 or more, every line stays untitled. Both branches then
				// continue with a unit action.
				if (this.Results.Length <= 10)
				{
					line.Title = this.Value.Name;
					titleAction = EventiveWorkflow.eventive.Zero();
				}
				else
				{
					titleAction = EventiveWorkflow.eventive.Zero();
				}
				Eventive<Unit> action = titleAction;
				Eventive<LineSeries> built = new Eventive<LineSeries>(new LineSeriesBuilder(ts, values, line));
				value = new Eventive<LineSeries>(new DelayedThenSeries(action, built));
				return value.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class SeriesHistoryBuilder : FSharpFunc<Point, LineSeries>
		{
			public ChartHostView Owner;

			public FSharpList<ResultValue<double>> Results;

			public int Index;

			public ResultValue<double> Value;

			public SignalHistory<double> History;

			[DebuggerNonUserCode]
			internal SeriesHistoryBuilder(ChartHostView opts, FSharpList<ResultValue<double>> rvList, int i, ResultValue<double> rv, SignalHistory<double> hist)
			{
				this.Owner = opts;
				this.Results = rvList;
				this.Index = i;
				this.Value = rv;
				this.History = hist;
			}

			public override LineSeries Invoke(Point p)
			{
				// The history is read when this step runs, so the line shows what was recorded up
				// to the point at which the enclosing workflow is invoked.
				Eventive<Tuple<double[], double[]>> m1 = SignalHistoryModule.Read<double>(this.History);
				Eventive<LineSeries> value = new Eventive<LineSeries>(new SeriesConfigurator(this.Owner, this.Results, this.Index, this.Value, m1));
				return value.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class IndexedSeriesMapper : OptimizedClosures.FSharpFunc<int, Tuple<ResultValue<double>, SignalHistory<double>>, Eventive<LineSeries>>
		{
			public ChartHostView Owner;

			public FSharpList<ResultValue<double>> Results;

			[DebuggerNonUserCode]
			internal IndexedSeriesMapper(ChartHostView opts, FSharpList<ResultValue<double>> rvList)
			{
				this.Owner = opts;
				this.Results = rvList;
			}

			/// <summary>
			/// i is the zero-based position from ListModule.MapIndexed; it is passed on as the
			/// palette index.
			/// </summary>
			public override Eventive<LineSeries> Invoke(int i, Tuple<ResultValue<double>, SignalHistory<double>> tuple)
			{
				ResultValue<double> rv = tuple.Item1;
				SignalHistory<double> hist = tuple.Item2;
				return new Eventive<LineSeries>(new SeriesHistoryBuilder(this.Owner, this.Results, i, rv, hist));
			}
		}

		[Serializable]
		internal sealed class PlotSeriesAdder : FSharpFunc<Point, Unit>
		{
			public PlotModel Plot;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnumerable<LineSeries> Series;

			[DebuggerNonUserCode]
			internal PlotSeriesAdder(PlotModel m, IEnumerable<LineSeries> lineList)
			{
				this.Plot = m;
				this.Series = lineList;
			}

			/// <summary>
			/// Adds every line to the plot, in order.
			/// </summary>
			public override Unit Invoke(Point p)
			{
				foreach (LineSeries line in this.Series)
				{
					ChartHelpers.AddSeries(this.Plot, line).Invoke.Invoke(p);
				}
				return null;
			}
		}

		[Serializable]
		internal sealed class PlotPngExporter : FSharpFunc<Point, Unit>
		{
			public ChartHostView Owner;

			public FSharpRef<FSharpOption<Bitmap>> Bitmap;

			public PlotModel Plot;

			[DebuggerNonUserCode]
			internal PlotPngExporter(ChartHostView opts, FSharpRef<FSharpOption<Bitmap>> bmpRef, PlotModel m)
			{
				this.Owner = opts;
				this.Bitmap = bmpRef;
				this.Plot = m;
			}

			/// <summary>
			/// Renders the model to PNG at the owner's plot width and height, decodes the PNG into
			/// an Avalonia Bitmap and stores Some(bitmap) in the shared ref cell. The panel reads
			/// that cell later in EndRendering.
			/// </summary>
			public override Unit Invoke(Point p)
			{
				Eventive<Unit> value;
				OxyPlot.SkiaSharp.PngExporter exporter = new OxyPlot.SkiaSharp.PngExporter();
				exporter.Width = this.Owner.PlotWidth();
				exporter.Height = this.Owner.PlotHeight();
				MemoryStream stream = new MemoryStream();
				exporter.Export(this.Plot, stream);
				// Export leaves the stream position at the end, so it is rewound before the Bitmap
				// constructor reads the PNG data.
				long num = stream.Seek(0, SeekOrigin.Begin);
				Bitmap bmp = new Bitmap(stream);
				this.Bitmap.contents = FSharpOption<Bitmap>.Some(bmp);
				value = EventiveWorkflow.eventive.Zero();
				return value.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class SequencedUnitAction : FSharpFunc<Point, Unit>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<Unit> First;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<Unit> Second;

			[DebuggerNonUserCode]
			internal SequencedUnitAction(Eventive<Unit> first, Eventive<Unit> second)
			{
				this.First = first;
				this.Second = second;
			}

			/// <summary>
			/// Runs the first action fully before the second. In PlotModelBuilder this guarantees
			/// that every series is added before the PNG is exported.
			/// </summary>
			public override Unit Invoke(Point p)
			{
				this.First.Invoke.Invoke(p);
				return this.Second.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class PlotModelBuilder : FSharpFunc<Point, Unit>
		{
			public ChartHostView Owner;

			public FSharpRef<FSharpOption<Bitmap>> Bitmap;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<FSharpList<LineSeries>> Series;

			[DebuggerNonUserCode]
			internal PlotModelBuilder(ChartHostView opts, FSharpRef<FSharpOption<Bitmap>> bmpRef, Eventive<FSharpList<LineSeries>> series)
			{
				this.Owner = opts;
				this.Bitmap = bmpRef;
				this.Series = series;
			}

			/// <summary>
			/// Reads all line series at this point, then builds a fresh model each time: a linear
			/// time axis at the bottom titled "t", a linear value axis on the left, a legend placed
			/// outside at the bottom left, and a white background.
			/// </summary>
			public override Unit Invoke(Point p)
			{
				FSharpList<LineSeries> lineList = this.Series.Invoke.Invoke(p);
				Eventive<Unit> value;
				OxyPlot.Axes.LinearAxis timeAxis = new OxyPlot.Axes.LinearAxis();
				timeAxis.Title = "t";
				timeAxis.Position = OxyPlot.Axes.AxisPosition.Bottom;
				OxyPlot.Axes.LinearAxis valueAxis = new OxyPlot.Axes.LinearAxis();
				valueAxis.Position = OxyPlot.Axes.AxisPosition.Left;
				PlotModel m = new PlotModel();
				m.Axes.Add(timeAxis);
				m.Axes.Add(valueAxis);
				OxyPlot.Legends.Legend legend = new OxyPlot.Legends.Legend();
				legend.LegendPosition = OxyPlot.Legends.LegendPosition.BottomLeft;
				legend.LegendPlacement = OxyPlot.Legends.LegendPlacement.Outside;
				m.Legends.Add(legend);
				m.Background = OxyColors.White;
				Eventive<Unit> addSeries;
				IEnumerable<LineSeries> lineList2 = lineList;
				addSeries = new Eventive<Unit>(new PlotSeriesAdder(m, lineList2));
				Eventive<Unit> export = new Eventive<Unit>(new PlotPngExporter(this.Owner, this.Bitmap, m));
				// The order matters: if export ran before addSeries, the bitmap would show empty
				// axes.
				value = new Eventive<Unit>(new SequencedUnitAction(addSeries, export));
				return value.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class ExperimentRenderWorkflow : FSharpFunc<Point, Unit>
		{
			public ChartHostView Owner;

			public FSharpList<ResultValue<double>> Results;

			public FSharpRef<FSharpOption<Bitmap>> Bitmap;

			public FSharpList<SignalHistory<double>> Histories;

			[DebuggerNonUserCode]
			internal ExperimentRenderWorkflow(ChartHostView opts, FSharpList<ResultValue<double>> rvList, FSharpRef<FSharpOption<Bitmap>> bmpRef, FSharpList<SignalHistory<double>> histList)
			{
				this.Owner = opts;
				this.Results = rvList;
				this.Bitmap = bmpRef;
				this.Histories = histList;
			}

			/// <summary>
			/// Pairs each result value with its history by position, turns each pair into a
			/// line-building Eventive, and joins them with EventiveModule.OfList so the list of
			/// lines is produced at one point. ListModule.Zip requires the two lists to have equal
			/// length; both come from the same result list in SignalRenderWorkflow.
			/// </summary>
			public override Unit Invoke(Point p)
			{
				Eventive<Unit> value;
				FSharpFunc<int, FSharpFunc<Tuple<ResultValue<double>, SignalHistory<double>>, Eventive<LineSeries>>> makeLine = new IndexedSeriesMapper(this.Owner, this.Results);
				Eventive<FSharpList<LineSeries>> m = EventiveModule.OfList<LineSeries>(ListModule.MapIndexed<Tuple<ResultValue<double>, SignalHistory<double>>, Eventive<LineSeries>>(makeLine, ListModule.Zip<ResultValue<double>, SignalHistory<double>>(this.Results, this.Histories)));
				value = new Eventive<Unit>(new PlotModelBuilder(this.Owner, this.Bitmap, m));
				return value.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class RenderDisposableWorkflow : FSharpFunc<Point, IDisposable>
		{
			public ChartHostView Owner;

			public FSharpList<ResultValue<double>> Results;

			public FSharpRef<FSharpOption<Bitmap>> Bitmap;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<FSharpList<SignalHistory<double>>> Histories;

			[DebuggerNonUserCode]
			internal RenderDisposableWorkflow(ChartHostView opts, FSharpList<ResultValue<double>> rvList, FSharpRef<FSharpOption<Bitmap>> bmpRef, Eventive<FSharpList<SignalHistory<double>>> histories)
			{
				this.Owner = opts;
				this.Results = rvList;
				this.Bitmap = bmpRef;
				this.Histories = histories;
			}

			public override IDisposable Invoke(Point p)
			{
				// The histories are created at the point where this workflow is invoked. Only the
				// resulting list is handed on, and it is wrapped by EventiveModule.ToDisposable.
				FSharpList<SignalHistory<double>> histList = this.Histories.Invoke.Invoke(p);
				Eventive<IDisposable> value = EventiveModule.ToDisposable(new Eventive<Unit>(new ExperimentRenderWorkflow(this.Owner, this.Results, this.Bitmap, histList)));
				return value.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class SignalRenderWorkflow : FSharpFunc<Point, IDisposable>
		{
			public ChartHostView Owner;

			public FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> BitmapsByRun;

			public PredefinedSignalSet SignalSet;

			public FSharpList<ResultValue<double>> Results;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Eventive<int> RunIndex;

			[DebuggerNonUserCode]
			internal SignalRenderWorkflow(ChartHostView opts, FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> bmpRefs, PredefinedSignalSet ss, FSharpList<ResultValue<double>> rvList, Eventive<int> runIndex)
			{
				this.Owner = opts;
				this.BitmapsByRun = bmpRefs;
				this.SignalSet = ss;
				this.Results = rvList;
				this.RunIndex = runIndex;
			}

			public override IDisposable Invoke(Point p)
			{
				// The run index is read at the current point and selects this run's bitmap cell.
				// The map must contain a key for every run index the simulation produces, or the
				// indexer throws.
				int runIndex = this.RunIndex.Invoke.Invoke(p);
				Eventive<IDisposable> value;
				FSharpRef<FSharpOption<Bitmap>> bmpRef = this.BitmapsByRun[runIndex];
				FSharpFunc<ResultValue<double>, Eventive<SignalHistory<double>>> toHistory = new SignalHistoryFactory(this.Owner, this.SignalSet);
				// ListModule.Map keeps the order of Results, so the history list lines up element
				// by element with the result list used later in the Zip.
				Eventive<FSharpList<SignalHistory<double>>> histList = EventiveModule.OfList<SignalHistory<double>>(ListModule.Map<ResultValue<double>, Eventive<SignalHistory<double>>>(toHistory, this.Results));
				value = new Eventive<IDisposable>(new RenderDisposableWorkflow(this.Owner, this.Results, bmpRef, histList));
				return value.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class ExperimentRunWorkflow : FSharpFunc<Point, IDisposable>
		{
			public ChartHostView Owner;

			public FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> BitmapsByRun;

			public PredefinedSignalSet SignalSet;

			public ResultSet ResultSet;

			[DebuggerNonUserCode]
			internal ExperimentRunWorkflow(ChartHostView opts, FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> bmpRefs, PredefinedSignalSet ss, ResultSet results)
			{
				this.Owner = opts;
				this.BitmapsByRun = bmpRefs;
				this.SignalSet = ss;
				this.ResultSet = results;
			}

			public override IDisposable Invoke(Point p)
			{
				Eventive<IDisposable> value;
				// The owner's Transform is applied first and PostTransform to its output. Only the
				// double-valued results of the final set are charted, in the order
				// ResultSetModule.DoubleValues yields them.
				ResultSet visitedSources = this.Owner.Transform().Invoke(this.ResultSet);
				ResultSet sources = this.Owner.PostTransform().Invoke(visitedSources);
				FSharpList<ResultValue<double>> rvList = SeqModule.ToList<ResultValue<double>>(ResultSetModule.DoubleValues(sources));
				Eventive<int> runIndex;
				Parameter<int> runIndexParam = ParameterModule.RunIndex;
				// Captures the run-index parameter as an Eventive so SignalRenderWorkflow can read
				// the index at simulation time, not when this step is built.
				runIndex = new Eventive<int>(new ParameterValueReader(runIndexParam));
				value = new Eventive<IDisposable>(new SignalRenderWorkflow(this.Owner, this.BitmapsByRun, this.SignalSet, rvList, runIndex));
				return value.Invoke.Invoke(p);
			}
		}

		[Serializable]
		internal sealed class ExperimentHeaderPanel
		{
			public ChartHostView Owner;

			public ExperimentFormatInfo FormatInfo;

			public int RunCount;

			public FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> BitmapsByRun;

			public ExperimentHeaderPanel(ChartHostView opts, ExperimentFormatInfo fmtInfo, int totalRunCount, FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> bmpRefs)
			{
				this.Owner = opts;
				this.FormatInfo = fmtInfo;
				this.RunCount = totalRunCount;
				this.BitmapsByRun = bmpRefs;
			}

			/// <summary>
			/// Clears the panel and rebuilds it: a bold display title, then the caption when it is
			/// not the empty string, then either the single run's image alone or one header plus
			/// image per run. The panel must not hold content that is meant to survive, because
			/// Clear removes all of it.
			/// </summary>
			internal void RenderHeader()
			{
                Owner.Panel.Children.Clear();
				TextBlock title = new TextBlock();
				title.FontWeight = FontWeight.Bold;
				title.Text = this.Owner.DisplayTitle();
				title.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center;
				title.Margin = new Avalonia.Thickness(0.0, 20.0, 0.0, 10.0);
                Owner.Panel.Children.Add(title);
				if (!object.Equals(this.Owner.Caption(), ""))
				{
					TextBlock textBlock = new TextBlock();
					textBlock.Text = this.Owner.Caption();
					textBlock.Margin = new Avalonia.Thickness(0.0, 10.0, 0.0, 10.0);
                    Owner.Panel.Children.Add(textBlock);
				}
				// One run gets no "$RUN_INDEX" header, so a title template meant for several runs
				// is not shown. Any other count, including zero, goes through AddRunHeaders, which
				// shows nothing for zero.
				if (this.RunCount == 1)
				{
					ChartHelpers.AddRunBitmaps(this.Owner, this.BitmapsByRun, null);
					return;
				}
				ChartHelpers.AddRunHeaders(this.Owner, this.FormatInfo, this.RunCount, this.BitmapsByRun, null);
			}
		}

		/// <summary>
		/// Has no constructor; the four public fields are assigned directly. The same BitmapsByRun
		/// map must be used here and in every per-run workflow so EndRendering can see the bitmaps
		/// those workflows stored.
		/// </summary>
		[Serializable]
		internal sealed class ChartExperimentRenderer : IExperimentRenderer
		{
			public ChartHostView Owner;

			public ExperimentFormatInfo FormatInfo;

			public int RunCount;

			public FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> BitmapsByRun;

			void IExperimentRenderer.BeginRendering()
			{
			}

			/// <summary>
			/// Returns a new workflow per call. All of them share the Owner and the bitmap map, and
			/// each one writes only the cell for its own run index.
			/// </summary>
			Eventive<IDisposable> IExperimentRenderer.Simulate(PredefinedSignalSet ss, ResultSet results)
			{
				return new Eventive<IDisposable>(new ExperimentRunWorkflow(this.Owner, this.BitmapsByRun, ss, results));
			}

			void IExperimentRenderer.EndRendering()
			{
				// Avalonia controls may only be changed on the UI thread, so the panel rebuild is
				// queued there. InvokeAsync returns without waiting, and the operation handle is
				// not awaited, so the panel updates after this method returns.
				DispatcherOperation operation = Dispatcher.UIThread.InvokeAsync(new Action(new ExperimentHeaderPanel(this.Owner, this.FormatInfo, this.RunCount, this.BitmapsByRun).RenderHeader));
			}
		}
    }
}
