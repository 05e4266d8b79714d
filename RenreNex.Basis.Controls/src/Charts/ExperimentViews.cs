/*
 * Builds a plain-text table of an experiment's results. During each run, the provider's reduced
 * result values are formatted as strings and saved into a per-run slot of a shared array. After
 * rendering ends, all saved rows are written as one delimited table into the provider's host
 * panel. ExperimentTextRenderer.Simulate wraps RenderExperimentFunc, which subscribes to the
 * stop-time signal. When the provider's condition holds, it runs ResultsWorkflowFactory,
 * RunResultsCollector, CollectResultSeries and StoreOptionValue in turn to store the row under the
 * current run index. EndRendering posts ExperimentSummaryRenderer.RenderSummary to the UI thread,
 * which reads those shared slots, so rows stored after it runs are not shown.
 */
using Microsoft.FSharp.Core;

namespace Charts {
using System;
using System.Linq;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Simulation.Qualeto.Experiments;

/// <summary>
/// Static helpers plus the function objects that make up the per-run collection workflow and the
/// final summary view.
/// </summary>
internal static class ExperimentViews {
  /// <summary>
  /// The returned function ignores its argument of type T, so every call yields a fresh eventive
  /// that collects the same results into the same slot array.
  /// </summary>
  internal static FSharpFunc<T, Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>> CreateRunWorkflow<T>(FSharpOption<string[]>[] options, Simulation.Qualeto.Results.ResultValue<string>[] results) {
    return new ResultsWorkflowFactory<T>(options, results);
  }

  /// <summary>
  /// Appends two controls to the provider's host panel: a centred caption with the given label,
  /// then a read-only text box showing the value's ToString text.
  /// </summary>
  internal static void AddLabeledValueRow<T>(global::Charts.SignalProvider provider, T value, string label) {
    TextBlock caption = new TextBlock();
    caption.FontWeight = FontWeight.Medium;
    caption.Text = label;
    caption.HorizontalAlignment = HorizontalAlignment.Center;
    caption.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
    TextBox valueBox = new TextBox();
    valueBox.IsReadOnly = true;
    // The box takes its width from the provider's Size and its height from its ComputeThreshold,
    // so the provider controls the box's dimensions.
    valueBox.Width = LanguagePrimitives.IntrinsicFunctions.CheckThis(provider.selfRef.contents).Size;
    valueBox.Height = LanguagePrimitives.IntrinsicFunctions.CheckThis(provider.selfRef.contents).ComputeThreshold;
    // RenderSummary passes a StringBuilder here, so the box shows the whole accumulated table
    // text.
    valueBox.Text = value.ToString();
    valueBox.Margin = new Thickness(10.0, 0.0, 0.0, 0.0);
    valueBox.HorizontalAlignment = HorizontalAlignment.Left;
    // Adding the caption first places it before the value box in the panel's child order.
    provider.hostPanel.Children.Add(caption);
    provider.hostPanel.Children.Add(valueBox);
  }

  /// <summary>
  /// Function that returns its ResultSet argument unchanged, exposed as one shared instance.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ResultSetIdentity : FSharpFunc<Simulation.Qualeto.Results.ResultSet, Simulation.Qualeto.Results.ResultSet> {
    internal static readonly ResultSetIdentity Instance;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal ResultSetIdentity() {
    }

    public override Simulation.Qualeto.Results.ResultSet Invoke(Simulation.Qualeto.Results.ResultSet results) {
      return results;
    }

    static ResultSetIdentity() {
      Instance = new ResultSetIdentity();
    }
  }

  /// <summary>
  /// Function that returns its ResultSet argument unchanged, exposed as one shared instance.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ResultSetPassthrough : FSharpFunc<Simulation.Qualeto.Results.ResultSet, Simulation.Qualeto.Results.ResultSet> {
    internal static readonly ResultSetPassthrough Instance;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal ResultSetPassthrough() {
    }

    public override Simulation.Qualeto.Results.ResultSet Invoke(Simulation.Qualeto.Results.ResultSet results) {
      return results;
    }

    static ResultSetPassthrough() {
      Instance = new ResultSetPassthrough();
    }
  }

  /// <summary>
  /// Point predicate that returns true for every point.
  /// </summary>
  [global::System.Serializable]
  internal sealed class AlwaysTrueFilter : FSharpFunc<Simulation.Qualeto.Point, bool> {
    internal static readonly AlwaysTrueFilter Instance;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal AlwaysTrueFilter() {
    }

    public override bool Invoke(Simulation.Qualeto.Point point) {
      return true;
    }

    static AlwaysTrueFilter() {
      Instance = new AlwaysTrueFilter();
    }
  }

  /// <summary>
  /// Point predicate that, for every point, yields the result of AlwaysTrueFilter run as an
  /// eventive.
  /// </summary>
  [global::System.Serializable]
  internal sealed class PointPredicateEventive : FSharpFunc<Simulation.Qualeto.Point, bool> {
    internal static readonly PointPredicateEventive Instance;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal PointPredicateEventive() {
    }

    public override bool Invoke(Simulation.Qualeto.Point point) {
      // AlwaysTrueFilter is wrapped and evaluated immediately at the same point, so the result is
      // true for any input.
      Simulation.Qualeto.Eventive<bool> predicate = (new Simulation.Qualeto.Eventive<bool>(AlwaysTrueFilter.Instance));
      return predicate.Invoke.Invoke(point);
    }

    static PointPredicateEventive() {
      Instance = new PointPredicateEventive();
    }
  }

  /// <summary>
  /// Reads the integer run-index parameter for the run that the given point belongs to.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ParameterReader : FSharpFunc<Simulation.Qualeto.Point, int> {
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public Simulation.Qualeto.Parameter<int> RunIndexParameter;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal ParameterReader(Simulation.Qualeto.Parameter<int> runIndexParameter) {
      this.RunIndexParameter = runIndexParameter;
    }

    public override int Invoke(Simulation.Qualeto.Point point) {
      return this.RunIndexParameter.Invoke.Invoke(point.Run);
    }
  }

  /// <summary>
  /// Final step of the collection chain: evaluates the combined string values at the point and
  /// saves them into the slot for one run.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StoreOptionValue : FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
    public FSharpOption<string[]>[] Options;
    public int Index;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public Simulation.Qualeto.Eventive<string[]> Values;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal StoreOptionValue(FSharpOption<string[]>[] options, int index, Simulation.Qualeto.Eventive<string[]> values) {
      this.Options = options;
      this.Index = index;
      this.Values = values;
    }

    public override Microsoft.FSharp.Core.Unit Invoke(Simulation.Qualeto.Point point) {
      // The row holds the string form of each result value as evaluated at this point.
      string[] row = this.Values.Invoke.Invoke(point);
      // Index must lie within the Options bounds, otherwise the assignment throws. Each run writes
      // only its own slot, and a second store for the same index replaces the earlier row.
      this.Options[this.Index] = FSharpOption<string[]>.Some(row);
      // The step ends by running the eventive workflow's Zero at the point, so its result is the
      // unit value of an empty step.
      Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> done = Simulation.Qualeto.EventiveWorkflow.eventive.Zero();
      return done.Invoke.Invoke(point);
    }
  }

  /// <summary>
  /// Reads the run index, gathers the Data eventive of each result value, and hands both to
  /// StoreOptionValue.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CollectResultSeries : FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
    public FSharpOption<string[]>[] Options;
    public Simulation.Qualeto.Results.ResultValue<string>[] ResultValues;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public Simulation.Qualeto.Eventive<int> SeriesValues;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal CollectResultSeries(FSharpOption<string[]>[] options, Simulation.Qualeto.Results.ResultValue<string>[] resultValues, Simulation.Qualeto.Eventive<int> seriesValues) {
      this.Options = options;
      this.ResultValues = resultValues;
      this.SeriesValues = seriesValues;
    }

    public override Microsoft.FSharp.Core.Unit Invoke(Simulation.Qualeto.Point point) {
      // The run index is taken first, so the row is stored under the run that is current at this
      // point.
      int runIndex = this.SeriesValues.Invoke.Invoke(point);
      Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> store;
      Simulation.Qualeto.Eventive<string[]> combined;
      Simulation.Qualeto.Results.ResultValue<string>[] values = this.ResultValues;
      // One entry per result value. With no result values, the combined eventive yields an empty
      // row, and the run still gets a Some slot.
      Simulation.Qualeto.Eventive<string>[] items = new Simulation.Qualeto.Eventive<string>[values.Length];
      int i = 0;
      while (i < items.Length) {
        items[i] = values[i].Data;
        i++;
      }
      // The per-value eventives are merged into one eventive of a string array, evaluated later by
      // StoreOptionValue at the same point.
      combined = Simulation.Qualeto.EventiveModule.OfArray<string>(items);
      store = (new Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>(new StoreOptionValue(this.Options, runIndex, combined)));
      return store.Invoke.Invoke(point);
    }
  }

  /// <summary>
  /// Entry point of the collection chain: builds the run-index reader and the collector, then runs
  /// them at the point.
  /// </summary>
  [global::System.Serializable]
  internal sealed class RunResultsCollector : FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
    public FSharpOption<string[]>[] Options;
    public Simulation.Qualeto.Results.ResultValue<string>[] Results;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal RunResultsCollector(FSharpOption<string[]>[] options, Simulation.Qualeto.Results.ResultValue<string>[] results) {
      this.Options = options;
      this.Results = results;
    }

    public override Microsoft.FSharp.Core.Unit Invoke(Simulation.Qualeto.Point point) {
      Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> collect;
      Simulation.Qualeto.Eventive<int> runIndex;
      // ParameterModule.RunIndex supplies the index that selects the slot in Options.
      Simulation.Qualeto.Parameter<int> runIndexParameter = Simulation.Qualeto.ParameterModule.RunIndex;
      runIndex = (new Simulation.Qualeto.Eventive<int>(new ParameterReader(runIndexParameter)));
      collect = (new Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>(new CollectResultSeries(this.Options, this.Results, runIndex)));
      return collect.Invoke.Invoke(point);
    }
  }

  /// <summary>
  /// Ignores its input and returns an eventive wrapping a new RunResultsCollector over the same
  /// slot array and result values.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ResultsWorkflowFactory<T0> : FSharpFunc<T0, Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>> {
    public FSharpOption<string[]>[] Options;
    public Simulation.Qualeto.Results.ResultValue<string>[] Results;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal ResultsWorkflowFactory(FSharpOption<string[]>[] options, Simulation.Qualeto.Results.ResultValue<string>[] results) {
      this.Options = options;
      this.Results = results;
    }

    public override Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> Invoke(T0 input) {
      return (new Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>(new RunResultsCollector(this.Options, this.Results)));
    }
  }

  /// <summary>
  /// Ignores the time value and returns the provider's Condition eventive, which decides whether a
  /// run's values are stored.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CompletionCheck : FSharpFunc<double, Simulation.Qualeto.Eventive<bool>> {
    public global::Charts.SignalProvider Experiment;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal CompletionCheck(global::Charts.SignalProvider experiment) {
      this.Experiment = experiment;
    }

    public override Simulation.Qualeto.Eventive<bool> Invoke(double time) {
      return LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.SignalProvider>(this.Experiment.selfRef.contents).Condition;
    }
  }

  /// <summary>
  /// Per-run setup closure: prepares the formatted result values and subscribes a storing handler
  /// to the stop-time signal.
  /// </summary>
  [global::System.Serializable]
  internal sealed class RenderExperimentFunc : FSharpFunc<Simulation.Qualeto.Point, IDisposable> {
    public global::Charts.SignalProvider Experiment;
    public ExperimentFormatInfo FormatInfo;
    public FSharpRef<string[]> RunNames;
    public FSharpOption<string[]>[] ResultOptions;
    public object Context;
    public Simulation.Qualeto.PredefinedSignalSet SignalSet;
    public Simulation.Qualeto.Results.ResultSet Results;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal RenderExperimentFunc(global::Charts.SignalProvider experiment, ExperimentFormatInfo formatInfo, FSharpRef<string[]> runNames, FSharpOption<string[]>[] resultOptions, object context, Simulation.Qualeto.PredefinedSignalSet signalSet, Simulation.Qualeto.Results.ResultSet results) {
      this.Experiment = experiment;
      this.FormatInfo = formatInfo;
      this.RunNames = runNames;
      this.ResultOptions = resultOptions;
      this.Context = context;
      this.SignalSet = signalSet;
      this.Results = results;
    }

    /// <summary>
    /// Starts the run: the results pass through the provider's transform and reducer, the first
    /// run names the columns, and the run's values are stored at the stop time when the
    /// provider's condition holds.
    /// </summary>
    public override IDisposable Invoke(Simulation.Qualeto.Point point) {
      global::Charts.SignalProvider provider = LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.SignalProvider>(this.Experiment.selfRef.contents);
      // The provider's Transform is applied to the raw results first, and its Reducer is applied
      // to that output.
      Simulation.Qualeto.Results.ResultSet results = provider.Reducer.Invoke(provider.Transform.Invoke(this.Results));
      // Materialising to an array lets the same formatted values feed both the column names and
      // the storing workflow.
      Simulation.Qualeto.Results.ResultValue<string>[] values = System.Linq.Enumerable.ToArray(Simulation.Qualeto.Results.ResultSetModule.FormatStringValues(this.FormatInfo, results));
      // All runs share RunNames and lock on the same Context object, so only one caller can see
      // the empty array and fill it.
      lock (this.Context) {
        // RunNames must start as an empty array rather than null. Once filled, its names are kept
        // for the rest of the experiment.
        if (this.RunNames.contents.Length == 0) {
          this.RunNames.contents = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(values, v => v.Name));
        }
      }
      // The store workflow is bound to this run's formatted values and to the shared slot array.
      FSharpFunc<double, Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>> store = CreateRunWorkflow<double>(this.ResultOptions, values);
      FSharpFunc<double, Simulation.Qualeto.Eventive<bool>> check = new CompletionCheck(this.Experiment);
      // For each stop-time value t, builds an eventive that evaluates the check and the store at
      // the same point.
      FSharpFunc<double, Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>> handler = FuncConvert.FromFunc<double, Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>>(t =>
        new Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>(FuncConvert.FromFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit>(p => {
          // The condition is evaluated at the event's point, and the row is stored only when it is
          // true. Otherwise the slot for this run stays None.
          if (check.Invoke(t).Invoke.Invoke(p)) {
            store.Invoke(t).Invoke.Invoke(p);
          }
          // Null is how the F# unit value is represented in compiled code.
          return null;
        })));
      // Returns the subscription handle from the stop-time signal. Disposing it stops further
      // stores for this run.
      return this.SignalSet.SignalInStopTime.Subscribe(handler).Invoke.Invoke(point);
    }
  }

  /// <summary>
  /// Builds the final delimited table from the collected run rows and shows it in the provider's
  /// host panel.
  /// </summary>
  [global::System.Serializable]
  [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  [global::System.Runtime.CompilerServices.SpecialName]
  internal sealed class ExperimentSummaryRenderer {
    public global::Charts.SignalProvider Experiment;
    public ExperimentFormatInfo FormatInfo;
    public int RunCount;
    public FSharpRef<string[]> RunNames;
    public FSharpOption<string[]>[] ResultOptions;
    public ExperimentSummaryRenderer(global::Charts.SignalProvider experiment, ExperimentFormatInfo formatInfo, int runCount, FSharpRef<string[]> runNames, FSharpOption<string[]>[] resultOptions) {
      this.Experiment = experiment;
      this.FormatInfo = formatInfo;
      this.RunCount = runCount;
      this.RunNames = runNames;
      this.ResultOptions = resultOptions;
    }

    internal void RenderSummary() {
      // Clearing first means repeated calls replace the panel's content instead of appending a
      // second table.
      this.Experiment.hostPanel.Children.Clear();
      string separator;
      object format;
      System.Globalization.NumberFormatInfo numberFormat;
      string chosen;
      // A non-empty provider Tag overrides the separator. Otherwise the separator is chosen from
      // the culture's decimal separator.
      if (!string.Equals(LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.SignalProvider>(this.Experiment.selfRef.contents).Tag, "")) {
        chosen = LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.SignalProvider>(this.Experiment.selfRef.contents).Tag;
      }
      else {
        format = FormatInfo.GetFormat(typeof(System.Globalization.NumberFormatInfo));
        numberFormat = format as System.Globalization.NumberFormatInfo;
        if (numberFormat != null) {
          // Example: with decimal separator "," a value prints as "1,5", so the separator becomes
          // ";" and the row reads "0;1,5". With "." the row reads "0,1.5". Without
          // NumberFormatInfo the separator defaults to ",".
          if (string.Equals(numberFormat.NumberDecimalSeparator, ",")) {
            chosen = ";";
          }
          else {
            chosen = ",";
          }
        }
        else {
          chosen = ",";
        }
      }
      separator = chosen;
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      // The header's first column is "Run", followed by one column per stored result name.
      builder.Append("Run");
      int last;
      int index = 0;
      // With no names, last is -1, the loop is skipped, and the header is just "Run".
      last = this.RunNames.contents.Length - 1;
      if (last >= index) {
        do {
          builder.Append(separator).Append(this.RunNames.contents[index]);
          index++;
        }
        while (index != last + 1);
      }
      builder.Append('\n');
      index = 0;
      // With RunCount 0, last is -1 and no rows are written, leaving only the header line.
      last = this.RunCount - 1;
      if (last >= index) {
        FSharpOption<string[]> option;
        string[] row;
        int column;
        do {
          option = this.ResultOptions[index];
          // F# None is represented as null, so runs that never stored a row are skipped. The
          // remaining rows keep their real run index in the first column, which can leave gaps
          // such as 0, 2.
          if (option != null) {
            row = option.Value;
            // Each written row starts with the run index, followed by the stored values in order.
            builder.Append(index);
            column = 0;
            while (column < row.Length) {
              builder.Append(separator).Append(row[column]);
              column++;
            }
            builder.Append('\n');
          }
          index++;
        }
        while (index != last + 1);
      }
      TextBlock titleBlock = new TextBlock();
      titleBlock.FontWeight = FontWeight.Bold;
      titleBlock.Text = LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.SignalProvider>(this.Experiment.selfRef.contents).Title;
      titleBlock.HorizontalAlignment = HorizontalAlignment.Center;
      titleBlock.Margin = new Thickness(0.0, 20.0, 0.0, 10.0);
      this.Experiment.hostPanel.Children.Add(titleBlock);
      // The builder's ToString text becomes the read-only box content, shown under the provider's
      // Label.
      ExperimentViews.AddLabeledValueRow(this.Experiment, builder, LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.SignalProvider>(this.Experiment.selfRef.contents).Label);
    }
  }

  /// <summary>
  /// Renderer whose state (slot array, run names, lock object) is shared by every Simulate call and
  /// read once more by EndRendering.
  /// </summary>
  [global::System.Serializable]
  [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  [global::System.Runtime.CompilerServices.SpecialName]
  internal sealed class ExperimentTextRenderer : IExperimentRenderer {
    public global::Charts.SignalProvider Experiment;
    public ExperimentFormatInfo FormatInfo;
    public int RunCount;
    public FSharpRef<string[]> RunNames;
    public FSharpOption<string[]>[] ResultOptions;
    public object Context;
    /// <summary>
    /// Nothing needs preparing before the runs.
    /// </summary>
    void IExperimentRenderer.BeginRendering() {
    }

    Simulation.Qualeto.Eventive<IDisposable> IExperimentRenderer.Simulate(Simulation.Qualeto.PredefinedSignalSet signalSet, Simulation.Qualeto.Results.ResultSet results) {
      // Each call builds a new RenderExperimentFunc for that run's signals and results, reusing
      // the shared fields.
      return (new Simulation.Qualeto.Eventive<IDisposable>(new RenderExperimentFunc(this.Experiment, this.FormatInfo, this.RunNames, this.ResultOptions, this.Context, signalSet, results)));
    }

    void IExperimentRenderer.EndRendering() {
      // Posting to the Avalonia UI thread is needed because RenderSummary creates and adds
      // controls to the host panel.
      Dispatcher.UIThread.InvokeAsync(new ExperimentSummaryRenderer(Experiment, FormatInfo, RunCount, RunNames, ResultOptions).RenderSummary);
    }
  }
}
}
