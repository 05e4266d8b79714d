/*
 * Builds OxyPlot XY line charts for a simulation experiment. In each run, the renderer's Simulate
 * step transforms the results, takes exactly one X series and any number of Y series, and records
 * an (x, y) history of each Y series against X. Those histories become coloured LineSeries in a
 * PlotModel, which is stored in the ref cell keyed by the run's index. Each step is a small
 * function object over Point that is built and invoked at once at the same point, so the steps run
 * in the order they are nested. The map of run index to mutable plot ref is the state shared by
 * runs, which fill the refs, and by Render, which EndRendering posts to the panel's dispatcher to
 * lay the charts out through SeriesColors.
 */
namespace Charts
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Windows.Threading;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using Simulation.Qualeto;
  using Simulation.Qualeto.Experiments;
  using Simulation.Qualeto.Results;
  using OxyPlot;
  using OxyPlot.Axes;
  using OxyPlot.Legends;
  using Point = Simulation.Qualeto.Point;
  using Unit = Microsoft.FSharp.Core.Unit;
  using LineSeries = OxyPlot.Series.LineSeries;

  internal static partial class ChartBuilder
  {
    /// <summary>
    /// A Point predicate that wraps AlwaysTrue in an Eventive and evaluates it, so it yields true
    /// at every point.
    /// </summary>
    [Serializable]
    internal sealed class EventPredicate : FSharpFunc<Point, bool>
    {
      internal EventPredicate()
      {
      }
      public override bool Invoke(Point point)
      {
        // Going through Eventive gives the same result as calling AlwaysTrue directly: true for
        // any point.
        Eventive<bool> predicate;
        predicate = new Eventive<bool>(AlwaysTrue.Instance);
        return predicate.Invoke.Invoke(point);
      }
      internal static readonly EventPredicate Instance = new EventPredicate();
    }

    [Serializable]
    internal sealed class AlwaysTrue : FSharpFunc<Point, bool>
    {
      internal AlwaysTrue()
      {
      }
      public override bool Invoke(Point point)
      {
        return true;
      }
      internal static readonly AlwaysTrue Instance = new AlwaysTrue();
    }

    /// <summary>
    /// Returns the result set it is given unchanged, as a ResultSet-to-ResultSet function.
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
    /// Also returns its input unchanged; its behaviour is identical to IdentityResultSet.
    /// </summary>
    [Serializable]
    internal sealed class PassThroughResultSet : FSharpFunc<ResultSet, ResultSet>
    {
      internal PassThroughResultSet()
      {
      }
      public override ResultSet Invoke(ResultSet results)
      {
        return results;
      }
      internal static readonly PassThroughResultSet Instance = new PassThroughResultSet();
    }

    /// <summary>
    /// The renderer handed to the experiment: it does nothing before the runs, builds one chart per
    /// run in Simulate, and lays the charts out after the last run.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    internal sealed class ExperimentRenderer : IExperimentRenderer
    {
      /// <summary>
      /// The control that supplies the Transform, XSeries, YSeries, Predicate, Title and
      /// Description settings, and whose Panel receives the output.
      /// </summary>
      public ExperimentControl view;
      public ExperimentFormatInfo formatInfo;
      /// <summary>
      /// Render checks whether this equals 1 to choose between SeriesColors.AddFirstRunPlot and
      /// SeriesColors.AddRunSections.
      /// </summary>
      public int chartCount;
      /// <summary>
      /// Run index to a mutable cell holding the run's PlotModel once it is built. The map is
      /// immutable, so its keys are fixed and only the cells' contents change. The same instance
      /// reaches both SimulateAction and RenderAction, so models written during runs are visible to
      /// Render.
      /// </summary>
      public FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots;
      void IExperimentRenderer.BeginRendering()
      {
      }
      /// <summary>
      /// Experiment.RunOne invokes the returned Eventive at the run's start point and disposes its
      /// result once the run has stopped.
      /// </summary>
      Eventive<IDisposable> IExperimentRenderer.Simulate(PredefinedSignalSet signals, ResultSet results)
      {
        return new Eventive<IDisposable>(new SimulateAction(view, plots, signals, results));
      }
      void IExperimentRenderer.EndRendering()
      {
        DispatcherOperation operation;
        // Experiment.RunAsync calls EndRendering from a worker thread inside a finally block.
        // Because WPF elements may only be touched on their owning thread, Render is queued on the
        // panel's dispatcher. BeginInvoke returns without waiting, so the panel changes some time
        // after this method returns.
        operation = DispatcherExtensions.BeginInvoke(view.Panel.Dispatcher, new Action(new RenderAction(view, formatInfo, chartCount, plots).Render));
      }
    }

    /// <summary>
    /// Per-run setup: selects the X and Y values from this run's results and passes them on to
    /// PlotUpdater at the same point.
    /// </summary>
    [Serializable]
    internal sealed class SimulateAction : FSharpFunc<Point, IDisposable>
    {
      public ExperimentControl view;
      public FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots;
      public PredefinedSignalSet signals;
      public ResultSet results;
      internal SimulateAction(ExperimentControl view, FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots, PredefinedSignalSet signals, ResultSet results)
      {
        this.view = view;
        this.plots = plots;
        this.signals = signals;
        this.results = results;
      }
      public override IDisposable Invoke(Point point)
      {
        Eventive<IDisposable> action;
        ResultSet transformed;
        // Transform is applied once, and both the X and Y selections are taken from its output
        // rather than from the raw results.
        transformed = LanguagePrimitives.IntrinsicFunctions.CheckThis<ExperimentControl>(this.view.Self.contents).Transform().Invoke(this.results);
        ResultSet xResults;
        xResults = LanguagePrimitives.IntrinsicFunctions.CheckThis<ExperimentControl>(this.view.Self.contents).XSeries().Invoke(transformed);
        ResultSet yResults;
        yResults = LanguagePrimitives.IntrinsicFunctions.CheckThis<ExperimentControl>(this.view.Self.contents).YSeries().Invoke(transformed);
        FSharpList<ResultValue<double>> xValues;
        FSharpList<ResultValue<double>> yValues;
        // Each selected result becomes a list of double-valued results; for example, a Y selection
        // that yields three values produces three lines in the chart.
        xValues = SeqModule.ToList<ResultValue<double>>(ResultSetModule.DoubleValues(xResults));
        yValues = SeqModule.ToList<ResultValue<double>>(ResultSetModule.DoubleValues(yResults));
        ResultValue<double> xValue;
        // An F# list has exactly one element when its tail exists and is the empty list, whose own
        // tail is null. With zero X values, or with two or more, the formatted failure throws and
        // this run's setup stops.
        if (xValues.TailOrNull != null && xValues.TailOrNull.TailOrNull == null)
          xValue = xValues.HeadOrDefault;
        else
          xValue = PrintfModule.PrintFormatToStringThenFail<ResultValue<double>, ResultValue<double>>(new PrintfFormat<ResultValue<double>, Unit, string, ResultValue<double>, Unit>("Expected a single X series for the XY Chart."));
        Eventive<int> plotIndex;
        // The chart for a run is found by the value of ParameterModule.RunIndex for the point's
        // run, which is also the key used in the plots map.
        plotIndex = new Eventive<int>(new RunIndexProvider(ParameterModule.RunIndex));
        // All remaining setup happens at this same point; Experiment.RunOne calls it at the run's
        // start point.
        action = new Eventive<IDisposable>(new PlotUpdater(this.view, this.plots, this.signals, yValues, xValue, plotIndex));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Evaluates the given int parameter for the run of the point it receives.
    /// </summary>
    [Serializable]
    internal sealed class RunIndexProvider : FSharpFunc<Point, int>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Parameter<int> runIndex;
      internal RunIndexProvider(Parameter<int> runIndex)
      {
        this.runIndex = runIndex;
      }
      public override int Invoke(Point point)
      {
        return this.runIndex.Invoke.Invoke(point.Run);
      }
    }

    /// <summary>
    /// Finds this run's plot cell and creates one signal history per Y value before the series are
    /// set up.
    /// </summary>
    [Serializable]
    internal sealed class PlotUpdater : FSharpFunc<Point, IDisposable>
    {
      public ExperimentControl view;
      public FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots;
      public PredefinedSignalSet signals;
      public FSharpList<ResultValue<double>> values;
      public ResultValue<double> xValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<int> plotIndex;
      internal PlotUpdater(ExperimentControl view, FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots, PredefinedSignalSet signals, FSharpList<ResultValue<double>> values, ResultValue<double> xValue, Eventive<int> plotIndex)
      {
        this.view = view;
        this.plots = plots;
        this.signals = signals;
        this.values = values;
        this.xValue = xValue;
        this.plotIndex = plotIndex;
      }
      public override IDisposable Invoke(Point point)
      {
        int index;
        Eventive<IDisposable> action;
        FSharpRef<FSharpOption<PlotModel>> plotRef;
        FSharpFunc<ResultValue<double>, Eventive<SignalHistory<Tuple<double, double>>>> createHistory;
        Eventive<FSharpList<SignalHistory<Tuple<double, double>>>> histories;
        index = this.plotIndex.Invoke.Invoke(point);
        // F# Map indexing throws KeyNotFoundException when no cell exists for this run index.
        plotRef = this.plots[index];
        createHistory = new SignalHistoryBuilder(this.view, this.signals, this.xValue);
        // Turns the list of per-value Eventive histories into one Eventive that creates them all,
        // in list order, when SeriesSetup evaluates it.
        histories = EventiveModule.OfList<SignalHistory<Tuple<double, double>>>(ListModule.Map<ResultValue<double>, Eventive<SignalHistory<Tuple<double, double>>>>(createHistory, this.values));
        // The histories stay in the same order as values; LineSeriesBuilder relies on this when it
        // zips the two lists.
        action = new Eventive<IDisposable>(new SeriesSetup(this.view, this.values, this.xValue, plotRef, histories));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Creates, for one Y value, a history that records an (x, y) pair whenever the merged X and Y
    /// signal fires.
    /// </summary>
    [Serializable]
    internal sealed class SignalHistoryBuilder : FSharpFunc<ResultValue<double>, Eventive<SignalHistory<Tuple<double, double>>>>
    {
      public ExperimentControl view;
      public PredefinedSignalSet signals;
      public ResultValue<double> xValue;
      internal SignalHistoryBuilder(ExperimentControl view, PredefinedSignalSet signals, ResultValue<double> xValue)
      {
        this.view = view;
        this.signals = signals;
        this.xValue = xValue;
      }
      public override Eventive<SignalHistory<Tuple<double, double>>> Invoke(ResultValue<double> yValue)
      {
        FSharpFunc<Unit, Eventive<Tuple<double, double>>> readPoint;
        readPoint = new PointSequence(this.view, this.xValue, yValue);
        PredefinedSignalSet predefined;
        predefined = this.signals;
        ResultSignal signal;
        signal = yValue.Signal;
        // The X and Y signals are merged and purified with the run's predefined signals. Each
        // firing is then mapped to the point that PointSequence computes at that moment, and
        // SignalHistoryModule.Create keeps every mapped pair.
        return SignalHistoryModule.Create<Tuple<double, double>>(SignalModule.MapC<Unit, Tuple<double, double>>(readPoint, ResultSignalModule.Purify(predefined, ResultSignalModule.Merge(this.xValue.Signal, signal))));
      }
    }

    /// <summary>
    /// Computes one (x, y) pair at a point by reading the X data and delegating to CheckedPoint.
    /// </summary>
    [Serializable]
    internal sealed class DataPointProvider : FSharpFunc<Point, Tuple<double, double>>
    {
      public ExperimentControl view;
      public ResultValue<double> xValue;
      public ResultValue<double> yValue;
      internal DataPointProvider(ExperimentControl view, ResultValue<double> xValue, ResultValue<double> yValue)
      {
        this.view = view;
        this.xValue = xValue;
        this.yValue = yValue;
      }
      public override Tuple<double, double> Invoke(Point point)
      {
        Eventive<Tuple<double, double>> action;
        Eventive<double> xData;
        xData = this.xValue.Data;
        // CheckedPoint's series field receives the Y value here, and its yValue field receives the
        // X data.
        action = new Eventive<Tuple<double, double>>(new CheckedPoint(this.view, this.yValue, xData));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// The function the history maps each signal firing through; it ignores its unit argument and
    /// returns a fresh DataPointProvider computation.
    /// </summary>
    [Serializable]
    internal sealed class PointSequence : FSharpFunc<Unit, Eventive<Tuple<double, double>>>
    {
      public ExperimentControl view;
      public ResultValue<double> xValue;
      public ResultValue<double> yValue;
      internal PointSequence(ExperimentControl view, ResultValue<double> xValue, ResultValue<double> yValue)
      {
        this.view = view;
        this.xValue = xValue;
        this.yValue = yValue;
      }
      public override Eventive<Tuple<double, double>> Invoke(Unit unit)
      {
        return new Eventive<Tuple<double, double>>(new DataPointProvider(this.view, this.xValue, this.yValue));
      }
    }

    /// <summary>
    /// Yields (x, y) when the control's predicate holds at the point, and (x, NaN) when it does
    /// not.
    /// </summary>
    [Serializable]
    internal sealed class ConditionalPoint : FSharpFunc<Point, Tuple<double, double>>
    {
      public ResultValue<double> series;
      public double xCoordinate;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<bool> hasValue;
      internal ConditionalPoint(ResultValue<double> series, double xCoordinate, Eventive<bool> hasValue)
      {
        this.series = series;
        this.xCoordinate = xCoordinate;
        this.hasValue = hasValue;
      }
      public override Tuple<double, double> Invoke(Point point)
      {
        bool accepted;
        Eventive<Tuple<double, double>> action;
        Eventive<Tuple<double, double>> selected;
        // The predicate is evaluated at the same point as the data, so it filters each recorded
        // pair individually.
        accepted = this.hasValue.Invoke.Invoke(point);
        if (accepted)
        {
          Eventive<double> yData = this.series.Data;
          selected = new Eventive<Tuple<double, double>>(new TimePoint(this.xCoordinate, yData));
        }
        else
        {
          // A NaN y keeps this x in the history, so the recorded pairs still line up with the
          // signal firings. OxyPlot treats NaN as an undefined point in a line.
          Tuple<double, double> missing = new Tuple<double, double>(this.xCoordinate, double.NaN);
          selected = new Eventive<Tuple<double, double>>(new FixedPoint(missing));
        }
        action = selected;
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Reads the X coordinate, gets the control's current predicate and passes both to
    /// ConditionalPoint.
    /// </summary>
    [Serializable]
    internal sealed class CheckedPoint : FSharpFunc<Point, Tuple<double, double>>
    {
      public ExperimentControl view;
      public ResultValue<double> series;
      /// <summary>
      /// Despite its name, this holds the X data (see DataPointProvider), and Invoke reads the x
      /// coordinate from it.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<double> yValue;
      internal CheckedPoint(ExperimentControl view, ResultValue<double> series, Eventive<double> yValue)
      {
        this.view = view;
        this.series = series;
        this.yValue = yValue;
      }
      public override Tuple<double, double> Invoke(Point point)
      {
        double x;
        Eventive<Tuple<double, double>> action;
        Eventive<bool> predicate;
        x = this.yValue.Invoke.Invoke(point);
        // Predicate() is fetched from the control each time a point is recorded, not once for the
        // whole run.
        predicate = LanguagePrimitives.IntrinsicFunctions.CheckThis<ExperimentControl>(this.view.Self.contents).Predicate();
        action = new Eventive<Tuple<double, double>>(new ConditionalPoint(this.series, x, predicate));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Returns the stored pair for any point.
    /// </summary>
    [Serializable]
    internal sealed class ConstantPoint : FSharpFunc<Point, Tuple<double, double>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Tuple<double, double> point;
      internal ConstantPoint(Tuple<double, double> point)
      {
        this.point = point;
      }
      public override Tuple<double, double> Invoke(Point time)
      {
        return this.point;
      }
    }

    /// <summary>
    /// Pairs a fixed x with the y value read at the invoked point.
    /// </summary>
    [Serializable]
    internal sealed class TimePoint : FSharpFunc<Point, Tuple<double, double>>
    {
      public double xValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<double> yValue;
      internal TimePoint(double xValue, Eventive<double> yValue)
      {
        this.xValue = xValue;
        this.yValue = yValue;
      }
      public override Tuple<double, double> Invoke(Point point)
      {
        double y;
        Eventive<Tuple<double, double>> action;
        Tuple<double, double> data;
        // The y value is read at the same point the pair is requested, so it is the Y data's value
        // at that moment.
        y = this.yValue.Invoke.Invoke(point);
        data = new Tuple<double, double>(this.xValue, y);
        action = new Eventive<Tuple<double, double>>(new ConstantPoint(data));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Returns the stored pair for any point; ConditionalPoint uses it for the (x, NaN) case.
    /// </summary>
    [Serializable]
    internal sealed class FixedPoint : FSharpFunc<Point, Tuple<double, double>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Tuple<double, double> point;
      internal FixedPoint(Tuple<double, double> point)
      {
        this.point = point;
      }
      public override Tuple<double, double> Invoke(Point time)
      {
        return this.point;
      }
    }

    /// <summary>
    /// Creates this run's histories, then wraps chart building into the disposable that Simulate
    /// returns.
    /// </summary>
    [Serializable]
    internal sealed class SeriesSetup : FSharpFunc<Point, IDisposable>
    {
      public ExperimentControl view;
      public FSharpList<ResultValue<double>> values;
      public ResultValue<double> xValue;
      public FSharpRef<FSharpOption<PlotModel>> plotRef;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<FSharpList<SignalHistory<Tuple<double, double>>>> histories;
      internal SeriesSetup(ExperimentControl view, FSharpList<ResultValue<double>> values, ResultValue<double> xValue, FSharpRef<FSharpOption<PlotModel>> plotRef, Eventive<FSharpList<SignalHistory<Tuple<double, double>>>> histories)
      {
        this.view = view;
        this.values = values;
        this.xValue = xValue;
        this.plotRef = plotRef;
        this.histories = histories;
      }
      public override IDisposable Invoke(Point point)
      {
        FSharpList<SignalHistory<Tuple<double, double>>> historyList;
        Eventive<IDisposable> action;
        // The histories are created here, at the point where Simulate was invoked, which
        // Experiment.RunOne makes the run's start point.
        historyList = this.histories.Invoke.Invoke(point);
        // EventiveModule.ToDisposable turns the chart-building step into the IDisposable that
        // Experiment.RunOne disposes after run.RunToStop.
        action = EventiveModule.ToDisposable(new Eventive<Unit>(new LineSeriesBuilder(this.view, this.values, this.xValue, this.plotRef, historyList)));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Builds one LineSeries per Y value from its history and passes them to PlotModelFactory.
    /// </summary>
    [Serializable]
    internal sealed class LineSeriesBuilder : FSharpFunc<Point, Unit>
    {
      public ExperimentControl view;
      public FSharpList<ResultValue<double>> values;
      public ResultValue<double> xValue;
      public FSharpRef<FSharpOption<PlotModel>> plotRef;
      public FSharpList<SignalHistory<Tuple<double, double>>> histories;
      internal LineSeriesBuilder(ExperimentControl view, FSharpList<ResultValue<double>> values, ResultValue<double> xValue, FSharpRef<FSharpOption<PlotModel>> plotRef, FSharpList<SignalHistory<Tuple<double, double>>> histories)
      {
        this.view = view;
        this.values = values;
        this.xValue = xValue;
        this.plotRef = plotRef;
        this.histories = histories;
      }
      public override Unit Invoke(Point point)
      {
        Eventive<Unit> action;
        FSharpFunc<int, FSharpFunc<Tuple<ResultValue<double>, SignalHistory<Tuple<double, double>>>, Eventive<LineSeries>>> mapper;
        Eventive<FSharpList<LineSeries>> seriesList;
        mapper = new LineSeriesMapper(this.view, this.values);
        // Zip pairs each Y value with its history by position; F# List.zip throws if the lengths
        // differ, and here both lists come from the same values list. MapIndexed numbers the pairs
        // from 0, and that number chooses the series colour.
        seriesList = EventiveModule.OfList<LineSeries>(ListModule.MapIndexed<Tuple<ResultValue<double>, SignalHistory<Tuple<double, double>>>, Eventive<LineSeries>>(mapper, ListModule.Zip<ResultValue<double>, SignalHistory<Tuple<double, double>>>(this.values, this.histories)));
        action = new Eventive<Unit>(new PlotModelFactory(this.xValue, this.plotRef, seriesList));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Reads one history and hands its recorded data to LineSeriesFiller.
    /// </summary>
    [Serializable]
    internal sealed class LineSeriesCreator : FSharpFunc<Point, LineSeries>
    {
      public ExperimentControl view;
      public FSharpList<ResultValue<double>> values;
      public int index;
      public ResultValue<double> value;
      public SignalHistory<Tuple<double, double>> history;
      internal LineSeriesCreator(ExperimentControl view, FSharpList<ResultValue<double>> values, int index, ResultValue<double> value, SignalHistory<Tuple<double, double>> history)
      {
        this.view = view;
        this.values = values;
        this.index = index;
        this.value = value;
        this.history = history;
      }
      public override LineSeries Invoke(Point point)
      {
        Eventive<LineSeries> action;
        Eventive<Tuple<double[], Tuple<double, double>[]>> points;
        // The read gives two arrays; only the second, the recorded (x, y) pairs, is used
        // downstream.
        points = SignalHistoryModule.Read<Tuple<double, double>>(this.history);
        action = new Eventive<LineSeries>(new LineSeriesFiller(this.view, this.values, this.index, this.value, points));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// A two-argument function from (index, (value, history)) to an Eventive that builds that
    /// series' LineSeries.
    /// </summary>
    [Serializable]
    internal sealed class LineSeriesMapper : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, Tuple<ResultValue<double>, SignalHistory<Tuple<double, double>>>, Eventive<LineSeries>>
    {
      public ExperimentControl view;
      public FSharpList<ResultValue<double>> values;
      internal LineSeriesMapper(ExperimentControl view, FSharpList<ResultValue<double>> values)
      {
        this.view = view;
        this.values = values;
      }
      public override Eventive<LineSeries> Invoke(int index, Tuple<ResultValue<double>, SignalHistory<Tuple<double, double>>> item)
      {
        ResultValue<double> value;
        SignalHistory<Tuple<double, double>> history;
        value = item.Item1;
        history = item.Item2;
        return new Eventive<LineSeries>(new LineSeriesCreator(this.view, this.values, index, value, history));
      }
    }

    /// <summary>
    /// Creates the LineSeries for one Y value, sets its colour and title, and fills its points.
    /// </summary>
    [Serializable]
    internal sealed class LineSeriesFiller : FSharpFunc<Point, LineSeries>
    {
      public ExperimentControl view;
      public FSharpList<ResultValue<double>> values;
      public int index;
      public ResultValue<double> value;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<Tuple<double[], Tuple<double, double>[]>> points;
      internal LineSeriesFiller(ExperimentControl view, FSharpList<ResultValue<double>> values, int index, ResultValue<double> value, Eventive<Tuple<double[], Tuple<double, double>[]>> points)
      {
        this.view = view;
        this.values = values;
        this.index = index;
        this.value = value;
        this.points = points;
      }
      public override LineSeries Invoke(Point point)
      {
        Tuple<double[], Tuple<double, double>[]> data;
        Eventive<LineSeries> action;
        Tuple<double, double>[] items;
        data = this.points.Invoke.Invoke(point);
        // The first array of the read is not used here.
        items = data.Item2;
        LineSeries lineSeries;
        lineSeries = new LineSeries();
        // The colour comes from SeriesColors.GetPaletteColor for the series' position in the
        // values list.
        lineSeries.Color = SeriesColors.GetPaletteColor(this.view, this.index);
        Eventive<Unit> titleAction;
        // Titles, and so legend entries, are set only when there are at most 10 Y values. With 11,
        // every line is drawn without a title. Both branches use the same empty Eventive, so the
        // branch changes only the Title.
        if (this.values.Length <= 10)
        {
          lineSeries.Title = this.value.Name;
          titleAction = EventiveWorkflow.eventive.Zero();
        }
        else
        {
          titleAction = EventiveWorkflow.eventive.Zero();
        }
        Eventive<LineSeries> fill;
        fill = new Eventive<LineSeries>(new LinePointsBuilder(items, lineSeries));
        // Runs the empty title step first, then fills the points and returns the series.
        action = new Eventive<LineSeries>(new SequencedLineSeries(titleAction, fill));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Adds each recorded pair to the series as a DataPoint, then returns the same series.
    /// </summary>
    [Serializable]
    internal sealed class LinePointsBuilder : FSharpFunc<Point, LineSeries>
    {
      public Tuple<double, double>[] points;
      public LineSeries lineSeries;
      internal LinePointsBuilder(Tuple<double, double>[] points, LineSeries lineSeries)
      {
        this.points = points;
        this.lineSeries = lineSeries;
      }
      public override LineSeries Invoke(Point point)
      {
        Eventive<LineSeries> action;
        Eventive<Unit> loop;
        IEnumerable<int> indices;
        // The inclusive range runs from 0 to Length - 1 in steps of 1: 3 pairs give indices 0, 1
        // and 2, and an empty array gives 0 to -1, which is empty, so no points are added.
        indices = Microsoft.FSharp.Core.Operators.OperatorIntrinsics.RangeInt32(0, 1, this.points.Length - 1);
        loop = new Eventive<Unit>(new PointRangeLoop(this.points, this.lineSeries, indices));
        Eventive<LineSeries> result;
        result = new Eventive<LineSeries>(new LineSeriesProvider(this.lineSeries));
        // The points are added before the series is returned, so callers always get a filled
        // series.
        action = new Eventive<LineSeries>(new DeferredLineSeries(loop, result));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Runs the unit step, discards its result, then evaluates and returns the series at the same
    /// point.
    /// </summary>
    [Serializable]
    internal sealed class SequencedLineSeries : FSharpFunc<Point, LineSeries>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<Unit> action;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<LineSeries> lineSeries;
      internal SequencedLineSeries(Eventive<Unit> action, Eventive<LineSeries> lineSeries)
      {
        this.action = action;
        this.lineSeries = lineSeries;
      }
      /// <summary>
      /// Order matters only for side effects: the first step must finish before the series is read.
      /// </summary>
      public override LineSeries Invoke(Point point)
      {
        this.action.Invoke.Invoke(point);
        return this.lineSeries.Invoke.Invoke(point);
      }
    }

    [Serializable]
    internal sealed partial class PointRangeLoop : FSharpFunc<Point, Unit>
    {
      /// <summary>
      /// The recorded pairs, indexed by the values in indices.
      /// </summary>
      public Tuple<double, double>[] points;
      public LineSeries lineSeries;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerable<int> indices;
      internal PointRangeLoop(Tuple<double, double>[] points, LineSeries lineSeries, IEnumerable<int> indices)
      {
        this.points = points;
        this.lineSeries = lineSeries;
        this.indices = indices;
      }

      /// <summary>
      /// Adds the recorded (x, y) pair of each index to the line, in order.
      /// </summary>
      public override Unit Invoke(Point point)
      {
        // With an empty index range the loop does nothing and the series stays empty. The null
        // return is F#'s unit value.
        foreach (int i in this.indices)
        {
          this.lineSeries.Points.Add(new DataPoint(this.points[i].Item1, this.points[i].Item2));
        }
        return null;
      }
    }

    /// <summary>
    /// Returns the series object it holds, by way of LineSeriesConstant, at any point.
    /// </summary>
    [Serializable]
    internal sealed class LineSeriesProvider : FSharpFunc<Point, LineSeries>
    {
      public LineSeries lineSeries;
      internal LineSeriesProvider(LineSeries lineSeries)
      {
        this.lineSeries = lineSeries;
      }
      public override LineSeries Invoke(Point point)
      {
        Eventive<LineSeries> action;
        action = new Eventive<LineSeries>(new LineSeriesConstant(this.lineSeries));
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Runs the points loop and then returns the series; it behaves exactly like
    /// SequencedLineSeries.
    /// </summary>
    [Serializable]
    internal sealed class DeferredLineSeries : FSharpFunc<Point, LineSeries>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<Unit> action;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<LineSeries> lineSeries;
      internal DeferredLineSeries(Eventive<Unit> action, Eventive<LineSeries> lineSeries)
      {
        this.action = action;
        this.lineSeries = lineSeries;
      }
      /// <summary>
      /// The loop mutates the same LineSeries object the second step returns, so the returned
      /// series contains the added points.
      /// </summary>
      public override LineSeries Invoke(Point point)
      {
        this.action.Invoke.Invoke(point);
        return this.lineSeries.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Returns the held LineSeries unchanged for any point.
    /// </summary>
    [Serializable]
    internal sealed class LineSeriesConstant : FSharpFunc<Point, LineSeries>
    {
      public LineSeries lineSeries;
      internal LineSeriesConstant(LineSeries lineSeries)
      {
        this.lineSeries = lineSeries;
      }
      public override LineSeries Invoke(Point point)
      {
        return this.lineSeries;
      }
    }

    /// <summary>
    /// Builds the run's PlotModel around the finished series and publishes it into the run's plot
    /// cell.
    /// </summary>
    [Serializable]
    internal sealed class PlotModelFactory : FSharpFunc<Point, Unit>
    {
      public ResultValue<double> xValue;
      public FSharpRef<FSharpOption<PlotModel>> plotRef;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<FSharpList<LineSeries>> seriesList;
      internal PlotModelFactory(ResultValue<double> xValue, FSharpRef<FSharpOption<PlotModel>> plotRef, Eventive<FSharpList<LineSeries>> seriesList)
      {
        this.xValue = xValue;
        this.plotRef = plotRef;
        this.seriesList = seriesList;
      }
      public override Unit Invoke(Point point)
      {
        FSharpList<LineSeries> series;
        Eventive<Unit> action;
        // Every series, with its points, is built here before any model is created.
        series = this.seriesList.Invoke.Invoke(point);
        LinearAxis xAxis;
        xAxis = new LinearAxis();
        xAxis.Title = this.xValue.Name;
        xAxis.Position = AxisPosition.Bottom;
        LinearAxis yAxis;
        yAxis = new LinearAxis();
        yAxis.Position = AxisPosition.Left;
        PlotModel plotModel;
        // The X axis is titled with the X series' name and placed at the bottom; the Y axis has no
        // title and sits on the left.
        plotModel = new PlotModel();
        plotModel.Axes.Add(xAxis);
        plotModel.Axes.Add(yAxis);
        Legend legend;
        legend = new Legend();
        // The legend is drawn outside the plot area at the bottom left; it lists only series that
        // have titles.
        legend.LegendPosition = LegendPosition.BottomLeft;
        legend.LegendPlacement = LegendPlacement.Outside;
        plotModel.Legends.Add(legend);
        plotModel.Background = OxyColors.White;
        Eventive<Unit> addSeries;
        Eventive<Unit> assign;
        IEnumerable<LineSeries> items;
        items = series;
        addSeries = new Eventive<Unit>(new PlotSeriesAdder(plotModel, items));
        assign = new Eventive<Unit>(new PlotModelAssigner(this.plotRef, plotModel));
        // Series are added before the model is stored in plotRef, so the cell never holds a model
        // without its lines.
        action = new Eventive<Unit>(new SequencedAction(addSeries, assign));
        return action.Invoke.Invoke(point);
      }
    }

    [Serializable]
    internal sealed partial class PlotSeriesAdder : FSharpFunc<Point, Unit>
    {
      /// <summary>
      /// The model that receives the lines; it is shared with PlotModelAssigner in the same
      /// sequence.
      /// </summary>
      public PlotModel plotModel;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerable<LineSeries> series;
      internal PlotSeriesAdder(PlotModel plotModel, IEnumerable<LineSeries> series)
      {
        this.plotModel = plotModel;
        this.series = series;
      }

      /// <summary>
      /// Adds every line to the model, in order.
      /// </summary>
      public override Unit Invoke(Point point)
      {
        // The F# list is enumerated in list order, which is the order of the Y values.
        foreach (LineSeries lineSeries in this.series)
        {
          this.plotModel.Series.Add(lineSeries);
        }
        return null;
      }
    }

    /// <summary>
    /// Stores the finished model in the run's cell, replacing whatever the cell held before, and
    /// then does nothing further.
    /// </summary>
    [Serializable]
    internal sealed class PlotModelAssigner : FSharpFunc<Point, Unit>
    {
      public FSharpRef<FSharpOption<PlotModel>> plotRef;
      public PlotModel plotModel;
      internal PlotModelAssigner(FSharpRef<FSharpOption<PlotModel>> plotRef, PlotModel plotModel)
      {
        this.plotRef = plotRef;
        this.plotModel = plotModel;
      }
      public override Unit Invoke(Point point)
      {
        // This write is what Render later sees through the shared plots map.
        this.plotRef.contents = FSharpOption<PlotModel>.Some(this.plotModel);
        Eventive<Unit> action;
        action = EventiveWorkflow.eventive.Zero();
        return action.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Runs the first unit step and then the second at the same point, returning the second's
    /// result.
    /// </summary>
    [Serializable]
    internal sealed class SequencedAction : FSharpFunc<Point, Unit>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<Unit> first;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Eventive<Unit> second;
      internal SequencedAction(Eventive<Unit> first, Eventive<Unit> second)
      {
        this.first = first;
        this.second = second;
      }
      public override Unit Invoke(Point point)
      {
        this.first.Invoke.Invoke(point);
        return this.second.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// The work queued on the panel's dispatcher after the last run: it rebuilds the panel from the
    /// control's texts and the filled plot cells.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    internal sealed class RenderAction
    {
      public ExperimentControl view;
      public ExperimentFormatInfo formatInfo;
      public int chartCount;
      public FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots;
      public RenderAction(ExperimentControl view, ExperimentFormatInfo formatInfo, int chartCount, FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots)
      {
        this.view = view;
        this.formatInfo = formatInfo;
        this.chartCount = chartCount;
        this.plots = plots;
      }
      /// <summary>
      /// Must run on the panel's dispatcher thread, because it changes WPF elements; EndRendering
      /// queues it there.
      /// </summary>
      internal void Render()
      {
        // Removes everything already on the panel, so each render starts with empty content.
        this.view.Panel.Children.Clear();
        System.Windows.Controls.TextBlock title;
        title = new System.Windows.Controls.TextBlock();
        title.FontWeight = System.Windows.FontWeights.Bold;
        title.Text = LanguagePrimitives.IntrinsicFunctions.CheckThis<ExperimentControl>(this.view.Self.contents).Title();
        title.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        title.Margin = new System.Windows.Thickness(0d, 20d, 0d, 10d);
        int index;
        // The index returned by Add is not used.
        index = this.view.Panel.Children.Add(title);
        string description;
        description = LanguagePrimitives.IntrinsicFunctions.CheckThis<ExperimentControl>(this.view.Self.contents).Description();
        // The description block is skipped only when Description returns the empty string; a null
        // result still adds a block.
        if (!(description != null && description.Length == 0))
        {
          System.Windows.Controls.TextBlock text;
          text = new System.Windows.Controls.TextBlock();
          text.Text = LanguagePrimitives.IntrinsicFunctions.CheckThis<ExperimentControl>(this.view.Self.contents).Description();
          text.Margin = new System.Windows.Thickness(0d, 10d, 0d, 10d);
          index = this.view.Panel.Children.Add(text);
        }
        // With a count of 1, SeriesColors.AddFirstRunPlot gets the plots; otherwise
        // SeriesColors.AddRunSections gets them together with the format info and the count.
        if (this.chartCount == 1)
        {
          SeriesColors.AddFirstRunPlot(this.view, this.plots, null);
        }
        else
        {
          SeriesColors.AddRunSections(this.view, this.formatInfo, this.chartCount, this.plots, null);
        }
      }
    }
  }
}
