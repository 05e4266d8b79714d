/*
 * Collects repeated simulation runs into per-series sampling statistics and draws them as a chart.
 * SimulationRenderer gives each run a SimulateClosure. That closure transforms the run's results
 * and, on the first run that has values, names the series and sizes a shared table of statistics
 * per series and slot. It then subscribes a sample handler to the integration times. The writer
 * closures read the integration iteration at a point and fold each series' value into its slot.
 * After the last run, EndRendering turns the table into a band and a mean line per series, and
 * ReportPanelBuilder lays out the panel on its dispatcher; the labels and table live in shared ref
 * cells and are written here under a lock on the one State object every closure carries.
 */
namespace Charts
{
  using LabelsRef = global::Microsoft.FSharp.Core.FSharpRef<string[]>;
  using StatisticsTable = global::Simulation.Qualeto.SamplingStats<double>[][];
  /// <summary>
  /// Groups the closure types; they share state only through the ref cells and lock object passed
  /// to their constructors.
  /// </summary>
  internal static class ReportClosures
  {
    /// <summary>
    /// Function that returns the result set it is given, unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IdentityResults : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Results.ResultSet, global::Simulation.Qualeto.Results.ResultSet>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IdentityResults()
      {
      }
      public override global::Simulation.Qualeto.Results.ResultSet
        Invoke(global::Simulation.Qualeto.Results.ResultSet results)
      {
        return results;
      }
      /// <summary>
      /// One shared instance, so no new object is needed each time the identity function is used.
      /// </summary>
      internal static readonly global::Charts.ReportClosures.IdentityResults IdentityInstance = new global::Charts.ReportClosures.IdentityResults();
    }
    /// <summary>
    /// Behaves exactly like IdentityResults: the result set passes through untouched.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class PassThroughResults : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Results.ResultSet, global::Simulation.Qualeto.Results.ResultSet>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PassThroughResults()
      {
      }
      public override global::Simulation.Qualeto.Results.ResultSet
        Invoke(global::Simulation.Qualeto.Results.ResultSet results)
      {
        return results;
      }
      internal static readonly global::Charts.ReportClosures.PassThroughResults PassThroughInstance = new global::Charts.ReportClosures.PassThroughResults();
    }
    [global::System.Serializable()]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class SimulationRenderer:global::Simulation.Qualeto.Experiments.IExperimentRenderer
    {
      public global::Charts.StatisticsChartProvider Source;
      /// <summary>
      /// Number of slots each series row gets in the statistics table; EndRendering plots at most
      /// min(RunCount, Timings.Length) of them.
      /// </summary>
      public int RunCount;
      /// <summary>
      /// Only the length of this array is used in this file, to cap how many slots are plotted.
      /// </summary>
      public double[] Timings;
      /// <summary>
      /// Ref cell of series names, empty until the first run with values fills it; its length is
      /// the series count that EndRendering loops over.
      /// </summary>
      public LabelsRef Labels;
      /// <summary>
      /// Ref cell to the table indexed [series][slot]; the first run replaces it whole, and later
      /// writes update single slots.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> Statistics;
      /// <summary>
      /// Lock object shared with every closure built here, guarding Labels and Statistics.
      /// </summary>
      public object State;
      internal SimulationRenderer(global::Charts.StatisticsChartProvider source, int runCount, double[] timings, LabelsRef labels, global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> statistics, object state)
      {
        Source = source;
        RunCount = runCount;
        Timings = timings;
        Labels = labels;
        Statistics = statistics;
        State = state;
      }
      /// <summary>
      /// Nothing to prepare, because the first run's SimulateClosure creates the table lazily.
      /// </summary>
      void global::Simulation.Qualeto.Experiments.IExperimentRenderer.BeginRendering()
      {
      }
      /// <summary>
      /// Called once per run and returns a deferred Eventive, so nothing happens until the
      /// simulation evaluates it at a point. Each run gets its own signals and results but the same
      /// Labels, Statistics and State cells.
      /// </summary>
      global::Simulation.Qualeto.Eventive<global::System.IDisposable>
        global::Simulation.Qualeto.Experiments.IExperimentRenderer.Simulate(
        global::Simulation.Qualeto.PredefinedSignalSet signals,
        global::Simulation.Qualeto.Results.ResultSet results)
      {
        return new global::Simulation.Qualeto.Eventive<global::System.IDisposable>
          (new global::Charts.ReportClosures.SimulateClosure(Source, RunCount, Labels, Statistics, State, signals, results));
      }
      /// <summary>
      /// After the last run the chart is built: for each series the band between the minimum and
      /// the maximum over the runs, and the mean line; the panel is rebuilt on its dispatcher.
      /// </summary>
      void global::Simulation.Qualeto.Experiments.IExperimentRenderer.EndRendering()
      {
        // The plot model is built on the calling thread; only the panel work below goes to the UI
        // dispatcher.
        global::OxyPlot.PlotModel model = new global::OxyPlot.PlotModel();
        model.Background = global::OxyPlot.OxyColors.White;
        model.Axes.Add(new global::OxyPlot.Axes.LinearAxis { Position = global::OxyPlot.Axes.AxisPosition.Bottom });
        model.Axes.Add(new global::OxyPlot.Axes.LinearAxis { Position = global::OxyPlot.Axes.AxisPosition.Left });
        global::OxyPlot.Legends.Legend legend = new global::OxyPlot.Legends.Legend();
        legend.LegendPosition = global::OxyPlot.Legends.LegendPosition.BottomLeft;
        legend.LegendPlacement = global::OxyPlot.Legends.LegendPlacement.Outside;
        model.Legends.Add(legend);
        // Locked so a run still writing cannot change the table or labels while the series are
        // built from them.
        lock (State)
        {
          // With RunCount 100 and 50 timings, count is 50, so slots past the last timing are not
          // plotted; a smaller RunCount caps it the same way.
          int count = global::System.Math.Min(RunCount, Timings.Length);
          // If no run ever produced values, Labels stays empty and the chart gets axes and a
          // legend but no series.
          for (int i = 0; i < Labels.contents.Length; i++)
          {
            // Two series per name, range before mean, so series i sits at model positions 2i and
            // 2i+1.
            model.Series.Add(global::Charts.ChartSeriesFactory.CreateRangeSeries(Source, count, Timings, Labels, Statistics, i));
            model.Series.Add(global::Charts.ChartSeriesFactory.CreateMeanSeries(Source, count, Timings, Labels, Statistics, i));
          }
        }
        // The panel is a WPF element and must be changed on its dispatcher thread. BeginInvoke
        // queues BuildPanel and returns at once, so EndRendering does not wait for the panel to
        // update.
        global::System.Windows.Threading.DispatcherOperation operation = Source.plotPanel.Dispatcher.BeginInvoke(new global::System.Action(new global::Charts.ReportClosures.ReportPanelBuilder(Source, model).BuildPanel));
      }
    }
    [global::System.Serializable()]
    internal sealed class SimulateClosure :
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point,
        global::System.IDisposable>
    {
      public global::Charts.StatisticsChartProvider Source;
      public int RunCount;
      public LabelsRef Labels;
      public global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> Statistics;
      public object State;
      /// <summary>
      /// This run's signals and untransformed results, captured by Simulate.
      /// </summary>
      public global::Simulation.Qualeto.PredefinedSignalSet Signals;
      public global::Simulation.Qualeto.Results.ResultSet Results;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal SimulateClosure(global::Charts.StatisticsChartProvider source, int runCount, LabelsRef labels,
        global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> statistics,
        object state,
        global::Simulation.Qualeto.PredefinedSignalSet signals,
        global::Simulation.Qualeto.Results.ResultSet results)
      {
        Source = source;
        RunCount = runCount;
        Labels = labels;
        Statistics = statistics;
        State = state;
        Signals = signals;
        Results = results;
      }
      /// <summary>
      /// Starts the run: the results pass through both transforms, the first run names the series
      /// and sizes the statistics, and every integration time records the values.
      /// </summary>
      public override global::System.IDisposable Invoke(global::Simulation.Qualeto.Point point)
      {
        // The transforms, like the titles later, come from the object reached through
        // Source.owner, not from Source itself.
        global::Charts.StatisticsChartProvider owner = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.StatisticsChartProvider>(Source.owner.contents);
        // PrimaryTransform runs first, and its output is what SecondaryTransform receives.
        global::Simulation.Qualeto.Results.ResultSet results = owner.SecondaryTransform.Invoke(owner.PrimaryTransform.Invoke(Results));
        // Only double-valued results are kept, and their order fixes the series index used for
        // labels, table rows and steps.
        global::Simulation.Qualeto.Results.ResultValue<double>[] values = global::Microsoft.FSharp.Collections.SeqModule.ToArray(global::Simulation.Qualeto.Results.ResultSetModule.DoubleValues(results));
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] steps = new global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
          // Every step wraps the value as Choice1Of2, so a number is added as one sample; this
          // closure never builds a Choice2Of2.
          steps[i] = global::Simulation.Qualeto.EventiveModule.Map(
            global::Microsoft.FSharp.Core.FuncConvert.FromFunc<double, global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>(global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>.NewChoice1Of2),
            values[i].Data);
        }
        lock (State)
        {
          // Only the first run that finds no labels and has at least one value builds the table.
          // Later runs reuse it, and their steps are matched to rows by position alone.
          if (Labels.contents.Length == 0 && values.Length > 0)
          {
            string[] names = new string[values.Length];
            StatisticsTable table = new global::Simulation.Qualeto.SamplingStats<double>[values.Length][];
            for (int i = 0; i < values.Length; i++)
            {
              names[i] = values[i].Name;
              // Three values with RunCount 100 give a 3 by 100 table, with every slot starting at
              // EmptyDoubles.
              table[i] = new global::Simulation.Qualeto.SamplingStats<double>[RunCount];
              for (int j = 0; j < RunCount; j++)
              {
                table[i][j] = global::Simulation.Qualeto.SamplingStatsModule.EmptyDoubles;
              }
            }
            // The table is installed before the names, and both happen inside the lock, so
            // EndRendering never sees names without rows.
            Statistics.contents = table;
            Labels.contents = names;
          }
        }
        // The handler is subscribed to the integration-time signal and started at this point. The
        // returned IDisposable is that subscription, handed back so the run can release it.
        return Signals.SignalInIntegTimes.Subscribe(global::Charts.ChartSeriesFactory.CreateSampleHandler<double>(Statistics, State, steps)).Invoke.Invoke(point);
      }
    }
    [global::System.Serializable()]
    internal sealed class IntegrationRunner :
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point,
        global::Microsoft.FSharp.Core.Unit>
    {
      public global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> Statistics;
      public object State;
      public global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] Steps;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IntegrationRunner(
        global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> statistics,
        object state,
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] steps)
      {
        Statistics = statistics;
        State = state;
        Steps = steps;
      }
      /// <summary>
      /// Builds an Eventive that reads the integration iteration through IterationCounter. It then
      /// evaluates a SeriesRangeRunner at this same point, so the iteration and the recorded values
      /// come from one moment.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit
        Invoke(global::Simulation.Qualeto.Point point)
      {
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> runner;
        global::Simulation.Qualeto.Eventive<int> iteration;
        global::Simulation.Qualeto.Dynamics<int> dynamics =
          global::Simulation.Qualeto.DynamicsModule.IntegIteration;
        iteration =
          new global::Simulation.Qualeto.Eventive<int>
          (new global::Charts.ReportClosures.IterationCounter(dynamics));
        runner =
          new global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>
          (new global::Charts.ReportClosures.SeriesRangeRunner(Statistics, State, Steps, iteration));
        return runner.Invoke.Invoke(point);
      }
    }
    [global::System.Serializable()]
    internal sealed class DeferredRunner<T0> :
      global::Microsoft.FSharp.Core.FSharpFunc<T0,
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>>
    {
      public global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> Statistics;
      public object State;
      public global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] Steps;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal DeferredRunner(
        global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> statistics,
        object state,
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] steps)
      {
        Statistics = statistics;
        State = state;
        Steps = steps;
      }
      /// <summary>
      /// Ignores its argument and returns a fresh IntegrationRunner over the same table, lock and
      /// steps, so any event value triggers one round of sampling.
      /// </summary>
      public override global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>
        Invoke(T0 argument)
      {
        return new global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>
          (new global::Charts.ReportClosures.IntegrationRunner(Statistics, State, Steps));
      }
    }
    [global::System.Serializable()]
    internal sealed class IterationCounter :
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point,
        int>
    {
      public global::Simulation.Qualeto.Dynamics<int> Dynamics;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IterationCounter(global::Simulation.Qualeto.Dynamics<int> dynamics)
      {
        Dynamics = dynamics;
      }
      public override int
        Invoke(global::Simulation.Qualeto.Point point)
      {
        // Evaluates the wrapped dynamics at the given point and returns its integer.
        return this.Dynamics.Invoke.Invoke(point);
      }
    }
    [global::System.Serializable()]
    internal sealed class SeriesWriter :
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point,
        global::Microsoft.FSharp.Core.Unit>
    {
      public global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> Statistics;
      public object State;
      public global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] Steps;
      /// <summary>
      /// Slot index passed to every sampling event, taken from the iteration read by
      /// SeriesRangeRunner.
      /// </summary>
      public int Count;
      public global::System.Collections.Generic.IEnumerable<int> Indices;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal SeriesWriter(
        global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> statistics,
        object state,
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] steps,
        int count,
        global::System.Collections.Generic.IEnumerable<int> indices)
      {
        Statistics = statistics;
        State = state;
        Steps = steps;
        Count = count;
        Indices = indices;
      }
      /// <summary>
      /// Records every series in turn at the iteration given by Count.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit
        Invoke(global::Simulation.Qualeto.Point point)
      {
        // Each series gets its own sampling event for slot Count, evaluated immediately at the
        // same point, so series are written one after another.
        foreach (int index in Indices)
        {
          global::Charts.ChartSeriesFactory.CreateSampleEvent(Statistics, State, Steps, Count, index).Invoke.Invoke(point);
        }
        // null is how F# unit is returned.
        return null;
      }
    }
    [global::System.Serializable()]
    internal sealed class SeriesRangeRunner :
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point,
        global::Microsoft.FSharp.Core.Unit>
    {
      public global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> Statistics;
      public object State;
      public global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] Steps;
      public global::Simulation.Qualeto.Eventive<int> IterationCount;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal SeriesRangeRunner(
        global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> statistics,
        object state,
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] steps,
        global::Simulation.Qualeto.Eventive<int> iterationCount)
      {
        Statistics = statistics;
        State = state;
        Steps = steps;
        IterationCount = iterationCount;
      }
      public override global::Microsoft.FSharp.Core.Unit
        Invoke(global::Simulation.Qualeto.Point point)
      {
        // Reads the iteration once, and every series is then written to that same slot.
        int iteration =
          IterationCount.Invoke.Invoke(point);
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> writer;
        // RangeInt32(0, 1, n - 1) is inclusive, so 3 steps give 0, 1, 2; with no steps the range
        // is empty and nothing is written.
        System.Collections.Generic.IEnumerable<int> indices =
          global::Microsoft.FSharp.Core.Operators.OperatorIntrinsics.RangeInt32
          (0, 1, Steps.Length -
            1);
        writer =
          new global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>
          (new global::Charts.ReportClosures.SeriesWriter(Statistics, State, Steps, iteration, indices));
        return writer.Invoke.Invoke(point);
      }
    }
    [global::System.Serializable()]
    internal sealed class SingleSeriesRunner :
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point,
        global::Microsoft.FSharp.Core.Unit>
    {
      public global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> Statistics;
      public object State;
      /// <summary>
      /// Slot within the row to update.
      /// </summary>
      public int StartIndex;
      /// <summary>
      /// Row of the statistics table, which is the series position.
      /// </summary>
      public int Index;
      public global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>> Step;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal SingleSeriesRunner(
        global::Microsoft.FSharp.Core.FSharpRef<StatisticsTable> statistics,
        object state,
        int startIndex,
        int index,
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>> step)
      {
        Statistics = statistics;
        State = state;
        StartIndex = startIndex;
        Index = index;
        Step = step;
      }
      /// <summary>
      /// Adds the series' value at this iteration to the statistics of that iteration: a number is
      /// added as one sample, statistics are merged in.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit
        Invoke(global::Simulation.Qualeto.Point point)
      {
        // The step is evaluated before the lock is taken, so the simulation read does not happen
        // while holding it.
        global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>> value = Step.Invoke.Invoke(point);
        lock (State)
        {
          // The row is read from the ref cell inside the lock, which picks up the table installed
          // by the first run.
          global::Simulation.Qualeto.SamplingStats<double>[] stats = Statistics.contents[Index];
          if (value.IsChoice1Of2)
          {
            // A plain number becomes one more sample in the slot, and Add's result is stored back
            // into the slot.
            stats[StartIndex] = stats[StartIndex].Add(((global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>.Choice1Of2)value).Item);
          }
          else
          {
            // A whole statistics value is merged into the slot with Append, and the result is
            // stored back.
            stats[StartIndex] = stats[StartIndex].Append(((global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>.Choice2Of2)value).Item);
          }
        }
        return null;
      }
    }
    [global::System.Serializable()]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ReportPanelBuilder
    {
      /// <summary>
      /// Provider whose plotPanel is rebuilt and whose owner supplies the titles and sizes.
      /// </summary>
      public global::Charts.StatisticsChartProvider Host;
      /// <summary>
      /// Fully built model from EndRendering, shown as is.
      /// </summary>
      public global::OxyPlot.PlotModel Model;
      public ReportPanelBuilder(global::Charts.StatisticsChartProvider host, global::OxyPlot.PlotModel model)
      {
        Host = host;
        Model = model;
      }
      internal void BuildPanel()
      {
        // Clearing first makes each call replace the panel's content instead of adding a second
        // chart.
        Host.plotPanel.Children.Clear();
        global::System.Windows.Controls.TextBlock title = new global::System.Windows.Controls.TextBlock ();
        title.FontWeight = global::System.Windows.FontWeights.Bold;
        title.Text =
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.StatisticsChartProvider>(Host.owner.contents).Title;
        title.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Center;
        // 20 units of space above the title and 10 below.
        title.Margin =
           new global::System.Windows.Thickness(System.Convert.ToDouble(0),
             System.Convert.ToDouble(20), System.Convert.ToDouble(0),
             System.Convert.ToDouble(10));
        int index = Host.plotPanel.Children.Add(title);
        string xAxisTitle =
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.StatisticsChartProvider>(Host.owner.contents).XAxisTitle;
        // Only an empty string skips the axis label; a null title leaves isEmpty false, so a block
        // is still added.
        bool isEmpty;
        if (xAxisTitle != null)
        {
          isEmpty = xAxisTitle.Length == 0;
        }
        else
        {
          isEmpty = false;
        }
        global::System.Windows.Controls.TextBlock xAxisBlock;
        if (!isEmpty)
        {
          xAxisBlock = new global::System.Windows.Controls.TextBlock ();
          xAxisBlock.Text =
            global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.StatisticsChartProvider>(Host.owner.contents).XAxisTitle;
          xAxisBlock.Margin =
            new global::System.Windows.Thickness(System.Convert.ToDouble(0),
              System.Convert.ToDouble(10), System.Convert.ToDouble(0),
              System.Convert.ToDouble(10));
          // Children are appended in order: title, then this optional label, then the chart.
          index = Host.plotPanel.Children.Add(xAxisBlock);
        }
        global::OxyPlot.Wpf.PlotView plotView = new global::OxyPlot.Wpf.PlotView ();
        plotView.Model = Model;
        // Disabled so the view takes no mouse or keyboard input, and the chart stays as drawn.
        plotView.IsEnabled = false;
        // Width comes from the owner's SampleCount and height from its ReducedSampleCount, both
        // converted to double for WPF sizing.
        plotView.Width =
          System.Convert.ToDouble(global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.StatisticsChartProvider>(Host.owner.contents).SampleCount);
        plotView.Height =
          System.Convert.ToDouble(global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.StatisticsChartProvider>(Host.owner.contents).ReducedSampleCount);
        plotView.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Left;
        index = Host.plotPanel.Children.Add(plotView);
      }
    }
  }
}
