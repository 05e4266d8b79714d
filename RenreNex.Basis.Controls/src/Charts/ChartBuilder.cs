/*
 * Builds one XY line chart per simulation run and later shows the charts as images in a panel.
 * Simulate passes each result set to ResultSetSimulation. That step applies the context's
 * transforms and requires a single X series. For every Y series it records a history of (x, y)
 * pairs, taken whenever the X or that Y signal fires. ResultChartBuilder and PlotBuilder turn
 * those histories into coloured line series, and PlotExporter renders the model to PNG and stores
 * it in the run's shared reference cell. EndRendering then posts ExperimentPanel.Render to the UI
 * thread, which rebuilds the panel from those cells, keyed by zero-based run index.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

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
    internal static partial class ChartBuilder
    {
	/// <summary>
	/// Cycles through the context's palette by index, so with a palette of 8 colours index 9 gets
	/// colors[1]. An empty palette makes the modulo throw DivideByZeroException.
	/// </summary>
	internal static OxyColor PickColor(ChartContext equation, int i)
	{
		// CheckThis throws if the context's self reference is still null, that is, if it is read
		// before the context has finished initialising.
		OxyColor[] colors = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(equation.Self.contents).Colors();
		return colors[i % colors.Length];
	}

	/// <summary>
	/// Appends the pair at index i as an OxyPlot point, with Item1 as x and Item2 as y. The point
	/// is added as soon as this method is called, not when the returned empty Eventive is run; the
	/// Eventive only lets the call sit inside a workflow.
	/// </summary>
	internal static Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> AddPoint(
		Tuple<double, double>[] points,
		OxyPlot.Series.LineSeries series,
		int i)
	{
		series.Points.Add(new OxyPlot.DataPoint(points[i].Item1, points[i].Item2));
		return Simulation.Qualeto.EventiveWorkflow.eventive.Zero();
	}

	/// <summary>
	/// Like AddPoint, the series is added to the model immediately, and the returned Eventive
	/// carries no further effect.
	/// </summary>
	internal static Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> AddSeries(OxyPlot.PlotModel model, OxyPlot.Series.LineSeries series)
	{
		model.Series.Add(series);
		return Simulation.Qualeto.EventiveWorkflow.eventive.Zero();
	}

	/// <summary>
	/// An F# None option arrives as null, so a run whose bitmap cell is still empty adds nothing to
	/// the panel.
	/// </summary>
	internal static void AddImage(ChartContext equation, FSharpOption<Bitmap> imageOpt)
	{
		if (imageOpt == null) return;
		var image = imageOpt.Value;
		
		var avaloniaImage = new Avalonia.Controls.Image();
		// The displayed size comes from the context, not from the bitmap, and matches the size
		// PlotExporter renders at.
		avaloniaImage.Width = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(equation.Self.contents).ImageWidth();
		avaloniaImage.Height = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(equation.Self.contents).ImageHeight();
		avaloniaImage.Source = image;
		avaloniaImage.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left;
		
		equation._bodyPanel.Children.Add(avaloniaImage);
	}

	/// <summary>
	/// Single-run layout: shows only the image stored under key 0, with no run heading. The
	/// FSharpMap indexer throws KeyNotFoundException if key 0 is absent.
	/// </summary>
	internal static void AddStoredImage(ChartContext equation, FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> images, Unit _)
	{
		var ref_ = images[0];
		AddImage(equation, ref_.contents);
	}

	/// <summary>
	/// Multi-run layout: for runs 1..n it adds a heading and then the image stored under key i-1.
	/// Heading numbers are therefore one-based while map keys are zero-based. With n = 0 nothing is
	/// added.
	/// </summary>
	internal static void AddRunImages(ChartContext equation, Simulation.Qualeto.Experiments.ExperimentFormatInfo format, int n, FSharpMap<int, FSharpRef<FSharpOption<Bitmap>>> images, Unit _)
	{
		for (int i = 1; i <= n; i++)
		{
			// Placeholders are replaced in sequence; with n = 3 and i = 2, $RUN_INDEX becomes "2"
			// and $RUN_COUNT becomes "3", both formatted with the experiment's format info. $TITLE
			// is replaced last, so placeholder text inside the title itself is left as is.
			string title =
				Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(equation.Self.contents)
					.ExperimentIterationName()
					.Replace("$RUN_INDEX", Convert.ToString(i, format))
					.Replace("$RUN_COUNT", Convert.ToString(n, format))
					.Replace("$TITLE", Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(equation.Self.contents).Title());

			var textBlock = new Avalonia.Controls.TextBlock();
			textBlock.FontWeight = Avalonia.Media.FontWeight.Medium;
			textBlock.Text = title;
			textBlock.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center;
			textBlock.Margin = new Avalonia.Thickness(0, 10, 0, 10);
			
			equation._bodyPanel.Children.Add(textBlock);
			
			// Run i's image lives under key i-1, the same zero-based index that RunIndexSampler
			// yields during simulation.
			var ref_ = images[i - 1];
			AddImage(equation, ref_.contents);
		}
	}

	/// <summary>
	/// Predicate that accepts every point.
	/// </summary>
	internal sealed class AlwaysTrueFunc : FSharpFunc<Simulation.Qualeto.Point, bool>
	{
		internal AlwaysTrueFunc()
		{
		}

		public override bool Invoke(Simulation.Qualeto.Point point)
		{
			return true;
		}

		internal static readonly AlwaysTrueFunc Instance = new AlwaysTrueFunc();
	}

	/// <summary>
	/// Accepts every point by running AlwaysTrueFunc through an Eventive wrapper and returning its
	/// result.
	/// </summary>
	internal sealed class EventivePredicate : FSharpFunc<Simulation.Qualeto.Point, bool>
	{
		internal EventivePredicate()
		{
		}

		public override bool Invoke(Simulation.Qualeto.Point point)
		{
			var predicate = new Eventive<bool>(AlwaysTrueFunc.Instance);
			return predicate.Invoke.Invoke(point);
		}

		internal static readonly EventivePredicate Instance = new EventivePredicate();
	}

	/// <summary>
	/// Result-set transform that returns its input unchanged.
	/// </summary>
	internal sealed class IdentityResults : FSharpFunc<ResultSet, ResultSet>
	{
		internal IdentityResults()
		{
		}

		public override ResultSet Invoke(ResultSet results)
		{
			return results;
		}

		internal static readonly IdentityResults Instance = new IdentityResults();
	}

	/// <summary>
	/// Another result-set transform that returns its input unchanged.
	/// </summary>
	internal sealed class PassThroughResults : FSharpFunc<ResultSet, ResultSet>
	{
		internal PassThroughResults()
		{
		}

		public override ResultSet Invoke(ResultSet results)
		{
			return results;
		}

		internal static readonly PassThroughResults Instance = new PassThroughResults();
	}

	/// <summary>
	/// Reads the integer parameter for the point's run. Given ParameterModule.RunIndex, as
	/// ResultSetSimulation passes, it yields the current run's index, which selects that run's
	/// bitmap cell.
	/// </summary>
	internal sealed class RunIndexSampler : FSharpFunc<Simulation.Qualeto.Point, int>
	{
		public Parameter<int> Parameter;

		internal RunIndexSampler(Parameter<int> parameter)
		{
			Parameter = parameter;
		}

		public override int Invoke(Simulation.Qualeto.Point point)
		{
			return Parameter.Invoke.Invoke(point.Run);
		}
	}

	/// <summary>
	/// Returns the same stored pair at every point.
	/// </summary>
	internal sealed class ConstantPair : FSharpFunc<Simulation.Qualeto.Point, Tuple<double, double>>
	{
		public Tuple<double, double> Value;

		internal ConstantPair(Tuple<double, double> value)
		{
			Value = value;
		}

		public override Tuple<double, double> Invoke(Simulation.Qualeto.Point point)
		{
			return Value;
		}
	}

	/// <summary>
	/// Samples Source at the point and pairs it with Offset as (Offset, value). Offset carries the
	/// X value here, so the result is an (x, y) chart point.
	/// </summary>
	internal sealed class TimedPairProducer : FSharpFunc<Simulation.Qualeto.Point, Tuple<double, double>>
	{
		public double Offset;
		public Eventive<double> Source;

		internal TimedPairProducer(double offset, Eventive<double> source)
		{
			Offset = offset;
			Source = source;
		}

		public override Tuple<double, double> Invoke(Simulation.Qualeto.Point point)
		{
			double y = Source.Invoke.Invoke(point);
			var pair = new Tuple<double, double>(Offset, y);
			var result = new Eventive<Tuple<double, double>>(new ConstantPair(pair));
			return result.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Returns the stored pair unchanged; ConditionalValuePair uses it for rejected points.
	/// </summary>
	internal sealed class FixedPair : FSharpFunc<Simulation.Qualeto.Point, Tuple<double, double>>
	{
		public Tuple<double, double> Value;

		internal FixedPair(Tuple<double, double> value)
		{
			Value = value;
		}

		public override Tuple<double, double> Invoke(Simulation.Qualeto.Point point)
		{
			return Value;
		}
	}

	/// <summary>
	/// Builds the (x, y) pair for one signal firing, with Offset as x and Result as the Y series.
	/// </summary>
	internal sealed class ConditionalValuePair : FSharpFunc<Simulation.Qualeto.Point, Tuple<double, double>>
	{
		public ResultValue<double> Result;
		public double Offset;
		public Eventive<bool> Condition;

		internal ConditionalValuePair(ResultValue<double> result, double offset, Eventive<bool> condition)
		{
			Result = result;
			Offset = offset;
			Condition = condition;
		}

		public override Tuple<double, double> Invoke(Simulation.Qualeto.Point point)
		{
			// When Condition is false at the point, the Y series is not sampled and NaN stands in,
			// for example (4.0, NaN). OxyPlot treats such a point as invalid rather than as a
			// value.
			bool accepted = Condition.Invoke.Invoke(point);
			Eventive<Tuple<double, double>> pair;
			if (accepted)
			{
				pair = new Eventive<Tuple<double, double>>(new TimedPairProducer(Offset, Result.Data));
			}
			else
			{
				pair = new Eventive<Tuple<double, double>>(new FixedPair(new Tuple<double, double>(Offset, double.NaN)));
			}
			return pair.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Samples the X value from Value first. It then fetches the context's condition afresh on each
	/// invocation and defers to ConditionalValuePair, with Result as the Y series.
	/// </summary>
	internal sealed class PairFromResult : FSharpFunc<Simulation.Qualeto.Point, Tuple<double, double>>
	{
		public ChartContext Owner;
		public ResultValue<double> Result;
		public Eventive<double> Value;

		internal PairFromResult(ChartContext owner, ResultValue<double> result, Eventive<double> value)
		{
			Owner = owner;
			Result = result;
			Value = value;
		}

		public override Tuple<double, double> Invoke(Simulation.Qualeto.Point point)
		{
			double x = Value.Invoke.Invoke(point);
			Eventive<bool> condition = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(Owner.Self.contents).Condition();
			var pair = new Eventive<Tuple<double, double>>(new ConditionalValuePair(Result, x, condition));
			return pair.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Puts the roles in place: Result supplies the X data, and SecondResult becomes the Y series
	/// passed to PairFromResult.
	/// </summary>
	internal sealed class ResultPairBuilder : FSharpFunc<Simulation.Qualeto.Point, Tuple<double, double>>
	{
		public ChartContext Owner;
		public ResultValue<double> Result;
		public ResultValue<double> SecondResult;

		internal ResultPairBuilder(ChartContext owner, ResultValue<double> result, ResultValue<double> secondResult)
		{
			Owner = owner;
			Result = result;
			SecondResult = secondResult;
		}

		public override Tuple<double, double> Invoke(Simulation.Qualeto.Point point)
		{
			var pair = new Eventive<Tuple<double, double>>(new PairFromResult(Owner, SecondResult, Result.Data));
			return pair.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Ignores the signal's Unit payload and returns a new pair computation each time. Mapping a
	/// signal with it therefore samples X and Y at every firing.
	/// </summary>
	internal sealed class ResultPairWorkflow : FSharpFunc<Unit, Eventive<Tuple<double, double>>>
	{
		public ChartContext Owner;
		public ResultValue<double> FirstResult;
		public ResultValue<double> SecondResult;

		internal ResultPairWorkflow(ChartContext owner, ResultValue<double> firstResult, ResultValue<double> secondResult)
		{
			Owner = owner;
			FirstResult = firstResult;
			SecondResult = secondResult;
		}

		public override Eventive<Tuple<double, double>> Invoke(Unit _)
		{
			return new Eventive<Tuple<double, double>>(new ResultPairBuilder(Owner, FirstResult, SecondResult));
		}
	}

	internal sealed class SignalHistoryMapper : FSharpFunc<ResultValue<double>, Eventive<SignalHistory<Tuple<double, double>>>>
	{
		public ChartContext Owner;
		public PredefinedSignalSet SignalSet;
		public ResultValue<double> Result;

		internal SignalHistoryMapper(ChartContext owner, PredefinedSignalSet signalSet, ResultValue<double> result)
		{
			Owner = owner;
			SignalSet = signalSet;
			Result = result;
		}

		/// <summary>
		/// Result is the single X series and value is one Y series.
		/// </summary>
		public override Eventive<SignalHistory<Tuple<double, double>>> Invoke(ResultValue<double> value)
		{
			FSharpFunc<Unit, Eventive<Tuple<double, double>>> producer = new ResultPairWorkflow(Owner, Result, value);
			ResultSignal signal = value.Signal;
			// The X and Y signals are merged, so a pair is produced when either fires. The merged
			// signal is purified against the predefined signal set, and SignalHistoryModule.Create
			// records every (x, y) pair the mapped signal emits.
			return SignalHistoryModule.Create<Tuple<double, double>>(
				SignalModule.MapC<Unit, Tuple<double, double>>(
					producer,
					ResultSignalModule.Purify(SignalSet, ResultSignalModule.Merge(Result.Signal, signal))));
		}
	}

	internal sealed partial class LineSeriesPointFiller : FSharpFunc<Simulation.Qualeto.Point, Unit>
	{
		public Tuple<double, double>[] Points;
		public LineSeries Series;
		/// <summary>
		/// Index order decides the order of points in the line; LineSeriesBuilder passes
		/// 0..Points.Length-1.
		/// </summary>
		public IEnumerable<int> Indices;

		internal LineSeriesPointFiller(Tuple<double, double>[] points, LineSeries series, IEnumerable<int> indices)
		{
			Points = points;
			Series = series;
			Indices = indices;
		}

		/// <summary>
		/// Adds the recorded pairs at the given indexes to the line, in order.
		/// </summary>
		public override Unit Invoke(Simulation.Qualeto.Point point)
		{
			foreach (int i in Indices)
			{
				AddPoint(Points, Series, i).Invoke.Invoke(point);
			}
			return null;
		}
	}

	/// <summary>
	/// Returns the same series object at every point.
	/// </summary>
	internal sealed class ConstantLineSeries : FSharpFunc<Simulation.Qualeto.Point, LineSeries>
	{
		public LineSeries Series;

		internal ConstantLineSeries(LineSeries series)
		{
			Series = series;
		}

		public override LineSeries Invoke(Simulation.Qualeto.Point point)
		{
			return Series;
		}
	}

	/// <summary>
	/// Yields the given series unchanged, routed through an Eventive so it can be sequenced after
	/// the fill step.
	/// </summary>
	internal sealed class EventiveLineSeries : FSharpFunc<Simulation.Qualeto.Point, LineSeries>
	{
		public LineSeries Series;

		internal EventiveLineSeries(LineSeries series)
		{
			Series = series;
		}

		public override LineSeries Invoke(Simulation.Qualeto.Point point)
		{
			var result = new Eventive<LineSeries>(new ConstantLineSeries(Series));
			return result.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Runs Prepare only for its effects and then yields Series. The order ensures the points are
	/// filled before the series is handed on.
	/// </summary>
	internal sealed class SequencedLineSeries : FSharpFunc<Simulation.Qualeto.Point, LineSeries>
	{
		public Eventive<Unit> Prepare;
		public Eventive<LineSeries> Series;

		internal SequencedLineSeries(Eventive<Unit> prepare, Eventive<LineSeries> series)
		{
			Prepare = prepare;
			Series = series;
		}

		public override LineSeries Invoke(Simulation.Qualeto.Point point)
		{
			Prepare.Invoke.Invoke(point);
			return Series.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Fills Series with every recorded pair in array order, so 3 pairs give indices 0, 1 and 2. It
	/// then returns that same series object.
	/// </summary>
	internal sealed class LineSeriesBuilder : FSharpFunc<Simulation.Qualeto.Point, LineSeries>
	{
		public Tuple<double, double>[] Points;
		public LineSeries Series;

		internal LineSeriesBuilder(Tuple<double, double>[] points, LineSeries series)
		{
			Points = points;
			Series = series;
		}

		public override LineSeries Invoke(Simulation.Qualeto.Point point)
		{
			IEnumerable<int> indices = Enumerable.Range(0, Points.Length);
			var fill = new Eventive<Unit>(new LineSeriesPointFiller(Points, Series, indices));
			var series = new Eventive<LineSeries>(new EventiveLineSeries(Series));
			var result = new Eventive<LineSeries>(new SequencedLineSeries(fill, series));
			return result.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Same sequencing as SequencedLineSeries; SeriesFactory gives it an empty prepare step.
	/// </summary>
	internal sealed class OrderedSeriesWorkflow : FSharpFunc<Simulation.Qualeto.Point, LineSeries>
	{
		public Eventive<Unit> Prepare;
		public Eventive<LineSeries> Series;

		internal OrderedSeriesWorkflow(Eventive<Unit> prepare, Eventive<LineSeries> series)
		{
			Prepare = prepare;
			Series = series;
		}

		public override LineSeries Invoke(Simulation.Qualeto.Point point)
		{
			Prepare.Invoke.Invoke(point);
			return Series.Invoke.Invoke(point);
		}
	}

	internal sealed class SeriesFactory : FSharpFunc<Simulation.Qualeto.Point, LineSeries>
	{
		public ChartContext Owner;
		public FSharpList<ResultValue<double>> Results;
		/// <summary>
		/// Position of Result within Results, set by MapIndexed, and used only to pick the line
		/// colour.
		/// </summary>
		public int RunIndex;
		public ResultValue<double> Result;
		public Eventive<Tuple<double[], Tuple<double, double>[]>> Data;

		internal SeriesFactory(ChartContext owner, FSharpList<ResultValue<double>> results, int runIndex, ResultValue<double> result, Eventive<Tuple<double[], Tuple<double, double>[]>> data)
		{
			Owner = owner;
			Results = results;
			RunIndex = runIndex;
			Result = result;
			Data = data;
		}

		public override LineSeries Invoke(Simulation.Qualeto.Point point)
		{
			// Read yields two arrays, and only the second, the recorded (x, y) pairs, is plotted.
			Tuple<double[], Tuple<double, double>[]> data = Data.Invoke.Invoke(point);
			Tuple<double, double>[] points = data.Item2;
			var series = new LineSeries();
			series.Color = PickColor(Owner, RunIndex);
			// Legend titles are set only when there are at most 10 Y series. With 11 or more,
			// every line is left untitled and the legend lists none of them.
			if (Results.Length <= 10)
			{
				series.Title = Result.Name;
			}
			Eventive<Unit> prepare = Simulation.Qualeto.EventiveWorkflow.eventive.Zero();
			var build = new Eventive<LineSeries>(new LineSeriesBuilder(points, series));
			var result = new Eventive<LineSeries>(new OrderedSeriesWorkflow(prepare, build));
			return result.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Turns one Y series' history into a line by reading the history at the point where this runs
	/// and passing it to SeriesFactory.
	/// </summary>
	internal sealed class SignalHistorySeries : FSharpFunc<Simulation.Qualeto.Point, LineSeries>
	{
		public ChartContext Owner;
		public FSharpList<ResultValue<double>> Results;
		public int RunIndex;
		public ResultValue<double> Result;
		public SignalHistory<Tuple<double, double>> History;

		internal SignalHistorySeries(ChartContext owner, FSharpList<ResultValue<double>> results, int runIndex, ResultValue<double> result, SignalHistory<Tuple<double, double>> history)
		{
			Owner = owner;
			Results = results;
			RunIndex = runIndex;
			Result = result;
			History = history;
		}

		public override LineSeries Invoke(Simulation.Qualeto.Point point)
		{
			Eventive<Tuple<double[], Tuple<double, double>[]>> data = SignalHistoryModule.Read<Tuple<double, double>>(History);
			var result = new Eventive<LineSeries>(new SeriesFactory(Owner, Results, RunIndex, Result, data));
			return result.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Two-argument closure for ListModule.MapIndexed. The list index becomes the colour index of
	/// the line built from each (result, history) pair.
	/// </summary>
	internal sealed class IndexedSeriesMapper : OptimizedClosures.FSharpFunc<int, Tuple<ResultValue<double>, SignalHistory<Tuple<double, double>>>, Eventive<LineSeries>>
	{
		public ChartContext Owner;
		public FSharpList<ResultValue<double>> Results;

		internal IndexedSeriesMapper(ChartContext owner, FSharpList<ResultValue<double>> results)
		{
			Owner = owner;
			Results = results;
		}

		public override Eventive<LineSeries> Invoke(int index, Tuple<ResultValue<double>, SignalHistory<Tuple<double, double>>> item)
		{
			ResultValue<double> result = item.Item1;
			SignalHistory<Tuple<double, double>> history = item.Item2;
			return new Eventive<LineSeries>(new SignalHistorySeries(Owner, Results, index, result, history));
		}
	}

	internal sealed partial class PlotModelRenderer : FSharpFunc<Simulation.Qualeto.Point, Unit>
	{
		public PlotModel Model;
		public IEnumerable<LineSeries> Series;

		internal PlotModelRenderer(PlotModel model, IEnumerable<LineSeries> series)
		{
			Model = model;
			Series = series;
		}

		/// <summary>
		/// Adds every line to the model, in order.
		/// </summary>
		public override Unit Invoke(Simulation.Qualeto.Point point)
		{
			foreach (LineSeries series in Series)
			{
				AddSeries(Model, series).Invoke.Invoke(point);
			}
			return null;
		}
	}

	/// <summary>
	/// Renders a finished plot model to a bitmap and publishes it for the panel.
	/// </summary>
	internal sealed class PlotExporter : FSharpFunc<Simulation.Qualeto.Point, Unit>
	{
		public ChartContext Owner;
		public FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>> Bitmap;
		public PlotModel Model;

		internal PlotExporter(ChartContext owner, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>> bitmap, PlotModel model)
		{
			Owner = owner;
			Bitmap = bitmap;
			Model = model;
		}

		public override Unit Invoke(Simulation.Qualeto.Point point)
		{
			// The PNG is rendered at the context's image size, the same size AddImage later uses
			// to display it.
			var exporter = new PngExporter();
			exporter.Width = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(Owner.Self.contents).ImageWidth();
			exporter.Height = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(Owner.Self.contents).ImageHeight();
			var stream = new MemoryStream();
			exporter.Export(Model, stream);
			// Rewinds the stream after writing so the Bitmap constructor reads the PNG from its
			// start. Without this, reading would begin at the end of the data.
			stream.Seek(0L, SeekOrigin.Begin);
			var image = new Avalonia.Media.Imaging.Bitmap(stream);
			// Stores the image in the shared reference cell, which ExperimentPanel later reads
			// through the same bitmap map.
			Bitmap.contents = FSharpOption<Avalonia.Media.Imaging.Bitmap>.Some(image);
			Eventive<Unit> result = Simulation.Qualeto.EventiveWorkflow.eventive.Zero();
			return result.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Runs First to completion before Second. PlotBuilder relies on this so every series is in the
	/// model before it is exported.
	/// </summary>
	internal sealed class SequentialActions : FSharpFunc<Simulation.Qualeto.Point, Unit>
	{
		public Eventive<Unit> First;
		public Eventive<Unit> Second;

		internal SequentialActions(Eventive<Unit> first, Eventive<Unit> second)
		{
			First = first;
			Second = second;
		}

		public override Unit Invoke(Simulation.Qualeto.Point point)
		{
			First.Invoke.Invoke(point);
			return Second.Invoke.Invoke(point);
		}
	}

	internal sealed class PlotBuilder : FSharpFunc<Simulation.Qualeto.Point, Unit>
	{
		public ChartContext Owner;
		public ResultValue<double> Result;
		public FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>> Bitmap;
		public Eventive<FSharpList<LineSeries>> Series;

		internal PlotBuilder(ChartContext owner, ResultValue<double> result, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>> bitmap, Eventive<FSharpList<LineSeries>> series)
		{
			Owner = owner;
			Result = result;
			Bitmap = bitmap;
			Series = series;
		}

		public override Unit Invoke(Simulation.Qualeto.Point point)
		{
			// Building the series list reads every Y history at this point, so the chart shows
			// what has been recorded by then.
			FSharpList<LineSeries> seriesList = Series.Invoke.Invoke(point);
			// Only the X axis gets a title, taken from the single X result; the Y series are named
			// through the legend instead.
			var xAxis = new LinearAxis();
			xAxis.Title = Result.Name;
			xAxis.Position = AxisPosition.Bottom;
			var yAxis = new LinearAxis();
			yAxis.Position = AxisPosition.Left;
			var model = new PlotModel();
			model.Axes.Add(xAxis);
			model.Axes.Add(yAxis);
			var legend = new Legend();
			legend.LegendPosition = OxyPlot.Legends.LegendPosition.BottomLeft;
			legend.LegendPlacement = OxyPlot.Legends.LegendPlacement.Outside;
			model.Legends.Add(legend);
			model.Background = OxyColors.White;
			var render = new Eventive<Unit>(new PlotModelRenderer(model, seriesList));
			var export = new Eventive<Unit>(new PlotExporter(Owner, Bitmap, model));
			// Series are added to the model first and the PNG export runs second.
			var result = new Eventive<Unit>(new SequentialActions(render, export));
			return result.Invoke.Invoke(point);
		}
	}

	internal sealed class ResultChartBuilder : FSharpFunc<Simulation.Qualeto.Point, Unit>
	{
		public ChartContext Owner;
		public FSharpList<ResultValue<double>> Results;
		public ResultValue<double> Result;
		public FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>> Bitmap;
		public FSharpList<SignalHistory<Tuple<double, double>>> Histories;

		internal ResultChartBuilder(ChartContext owner, FSharpList<ResultValue<double>> results, ResultValue<double> result, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>> bitmap, FSharpList<SignalHistory<Tuple<double, double>>> histories)
		{
			Owner = owner;
			Results = results;
			Result = result;
			Bitmap = bitmap;
			Histories = histories;
		}

		public override Unit Invoke(Simulation.Qualeto.Point point)
		{
			// Zip pairs each Y result with its history by position. This holds because
			// ChartSignalSimulation maps the histories from the same Results list in the same
			// order. ListModule.Zip throws if the lengths differ.
			FSharpFunc<int, FSharpFunc<Tuple<ResultValue<double>, SignalHistory<Tuple<double, double>>>, Eventive<LineSeries>>> mapper = new IndexedSeriesMapper(Owner, Results);
			Eventive<FSharpList<LineSeries>> seriesList =
				EventiveModule.OfList<LineSeries>(
					ListModule.MapIndexed<Tuple<ResultValue<double>, SignalHistory<Tuple<double, double>>>, Eventive<LineSeries>>(
						mapper,
						ListModule.Zip<ResultValue<double>, SignalHistory<Tuple<double, double>>>(Results, Histories)));
			var result = new Eventive<Unit>(new PlotBuilder(Owner, Result, Bitmap, seriesList));
			return result.Invoke.Invoke(point);
		}
	}

	internal sealed class ChartSimulation : FSharpFunc<Simulation.Qualeto.Point, IDisposable>
	{
		public ChartContext Owner;
		public FSharpList<ResultValue<double>> Results;
		public ResultValue<double> Result;
		public FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>> Bitmap;
		public Eventive<FSharpList<SignalHistory<Tuple<double, double>>>> Histories;

		internal ChartSimulation(ChartContext owner, FSharpList<ResultValue<double>> results, ResultValue<double> result, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>> bitmap, Eventive<FSharpList<SignalHistory<Tuple<double, double>>>> histories)
		{
			Owner = owner;
			Results = results;
			Result = result;
			Bitmap = bitmap;
			Histories = histories;
		}

		public override IDisposable Invoke(Simulation.Qualeto.Point point)
		{
			// The histories are created when this runs, so recording begins from this point in the
			// run.
			FSharpList<SignalHistory<Tuple<double, double>>> histories = Histories.Invoke.Invoke(point);
			// ToDisposable turns the chart-drawing computation into the IDisposable that this
			// method returns to the caller.
			Eventive<IDisposable> disposable = EventiveModule.ToDisposable(new Eventive<Unit>(new ResultChartBuilder(Owner, Results, Result, Bitmap, histories)));
			return disposable.Invoke.Invoke(point);
		}
	}

	internal sealed class ChartSignalSimulation : FSharpFunc<Simulation.Qualeto.Point, IDisposable>
	{
		public ChartContext Owner;
		public FSharpMap<int, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>>> Bitmaps;
		public PredefinedSignalSet SignalSet;
		public FSharpList<ResultValue<double>> Results;
		public ResultValue<double> Result;
		public Eventive<int> RunIndex;

		internal ChartSignalSimulation(ChartContext owner, FSharpMap<int, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>>> bitmaps, PredefinedSignalSet signalSet, FSharpList<ResultValue<double>> results, ResultValue<double> result, Eventive<int> runIndex)
		{
			Owner = owner;
			Bitmaps = bitmaps;
			SignalSet = signalSet;
			Results = results;
			Result = result;
			RunIndex = runIndex;
		}

		public override IDisposable Invoke(Simulation.Qualeto.Point point)
		{
			// The run index picks this run's bitmap cell. The map needs a key for every run index,
			// or the indexer throws KeyNotFoundException.
			int runIndex = RunIndex.Invoke.Invoke(point);
			FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>> bitmap = Bitmaps[runIndex];
			// Produces one history per Y result, each pairing that Y series with the single X
			// result.
			FSharpFunc<ResultValue<double>, Eventive<SignalHistory<Tuple<double, double>>>> mapper = new SignalHistoryMapper(Owner, SignalSet, Result);
			Eventive<FSharpList<SignalHistory<Tuple<double, double>>>> histories =
				EventiveModule.OfList<SignalHistory<Tuple<double, double>>>(
					ListModule.Map<ResultValue<double>, Eventive<SignalHistory<Tuple<double, double>>>>(mapper, Results));
			var result = new Eventive<IDisposable>(new ChartSimulation(Owner, Results, Result, bitmap, histories));
			return result.Invoke.Invoke(point);
		}
	}

	internal sealed class ResultSetSimulation : FSharpFunc<Simulation.Qualeto.Point, IDisposable>
	{
		public ChartContext Owner;
		public FSharpMap<int, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>>> Bitmaps;
		public PredefinedSignalSet SignalSet;
		public ResultSet ResultSet;

		internal ResultSetSimulation(ChartContext owner, FSharpMap<int, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>>> bitmaps, PredefinedSignalSet signalSet, ResultSet resultSet)
		{
			Owner = owner;
			Bitmaps = bitmaps;
			SignalSet = signalSet;
			ResultSet = resultSet;
		}

		public override IDisposable Invoke(Simulation.Qualeto.Point point)
		{
			// Transform is applied first, and XTransform and YTransform each start from its
			// output, so both axes derive from the same transformed set.
			ResultSet results = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(Owner.Self.contents).Transform().Invoke(ResultSet);
			ResultSet xSet = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(Owner.Self.contents).XTransform().Invoke(results);
			ResultSet ySet = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(Owner.Self.contents).YTransform().Invoke(results);
			FSharpList<ResultValue<double>> xResults = SeqModule.ToList<ResultValue<double>>(ResultSetModule.DoubleValues(xSet));
			FSharpList<ResultValue<double>> yResults = SeqModule.ToList<ResultValue<double>>(ResultSetModule.DoubleValues(ySet));
			ResultValue<double> xResult;
			// Exactly one double-valued X result is required; zero X values, or two or more, end
			// in an exception.
			if (!xResults.IsEmpty && xResults.Tail.IsEmpty)
			{
				xResult = xResults.Head;
			}
			else
			{
				throw new Exception("Expected a single X series for the XY Chart.");
			}
			// Samples the run index lazily so each run resolves its own index when the computation
			// executes.
			var runIndex = new Eventive<int>(new RunIndexSampler(ParameterModule.RunIndex));
			var result = new Eventive<IDisposable>(new ChartSignalSimulation(Owner, Bitmaps, SignalSet, yResults, xResult, runIndex));
			return result.Invoke.Invoke(point);
		}
	}

	/// <summary>
	/// Rebuilds the chart panel from the bitmap cells that the simulations filled.
	/// </summary>
	internal sealed class ExperimentPanel
	{
		public ChartContext Owner;
		public ExperimentFormatInfo FormatInfo;
		public int RunCount;
		public FSharpMap<int, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>>> Bitmaps;

		public ExperimentPanel(ChartContext owner, ExperimentFormatInfo formatInfo, int runCount, FSharpMap<int, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>>> bitmaps)
		{
			Owner = owner;
			FormatInfo = formatInfo;
			RunCount = runCount;
			Bitmaps = bitmaps;
		}

		internal void Render()
		{
			// Clearing first stops repeated renders from stacking old headings and images.
			Owner._bodyPanel.Children.Clear();

			var titleBlock = new Avalonia.Controls.TextBlock();
			titleBlock.FontWeight = Avalonia.Media.FontWeight.Bold;
			titleBlock.Text = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(Owner.Self.contents).Title();
			titleBlock.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center;
			titleBlock.Margin = new Avalonia.Thickness(0, 20, 0, 10);
			Owner._bodyPanel.Children.Add(titleBlock);

			// A description block is added only when the context's description is non-empty.
			if (!string.Equals(Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(Owner.Self.contents).Description(), ""))
			{
				var descriptionBlock = new Avalonia.Controls.TextBlock();
				descriptionBlock.Text = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis(Owner.Self.contents).Description();
				descriptionBlock.Margin = new Avalonia.Thickness(0, 10, 0, 10);
				Owner._bodyPanel.Children.Add(descriptionBlock);
			}

			// A single run shows its image directly. Any other count goes through AddRunImages,
			// which adds a heading for each run.
			if (RunCount == 1)
			{
				AddStoredImage(Owner, Bitmaps, null);
				return;
			}
			AddRunImages(Owner, FormatInfo, RunCount, Bitmaps, null);
		}
	}

	internal sealed partial class ExperimentRenderer : IExperimentRenderer
	{
		public ChartContext Owner;
		public ExperimentFormatInfo FormatInfo;
		public int RunCount;
		public FSharpMap<int, FSharpRef<FSharpOption<Avalonia.Media.Imaging.Bitmap>>> Bitmaps;

		void IExperimentRenderer.BeginRendering()
		{
		}

		Eventive<IDisposable> IExperimentRenderer.Simulate(PredefinedSignalSet signalSet, ResultSet resultSet)
		{
			// Each call builds a new simulation for the given result set. All simulations share
			// Bitmaps, whose cells receive each run's image.
			return new Eventive<IDisposable>(new ResultSetSimulation(Owner, Bitmaps, signalSet, resultSet));
		}

		void IExperimentRenderer.EndRendering()
		{
			// Render creates and changes Avalonia controls, so it is posted to the UI thread
			// rather than run on the calling thread. InvokeAsync returns without waiting for the
			// render to finish.
			Dispatcher.UIThread.InvokeAsync(new Action(new ExperimentPanel(Owner, FormatInfo, RunCount, Bitmaps).Render));
		}
	}
    }
}
