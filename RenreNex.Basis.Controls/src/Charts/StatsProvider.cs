/*
 * Holds the settings of a statistics view for a simulation experiment and builds a
 * StatsRendering.StatsRenderer from them in CreateRenderer. The constructor fills in the defaults
 * and sets initState to 1 last, and every member checks that flag before use. CreateRenderer
 * prepares fresh state on each call: a cell with an empty variable-name array, a cell with an
 * empty SamplingStats<double> array, and a lock object. It passes these, the provider and the
 * format info to the renderer.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Avalonia.Controls;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

#pragma warning disable 1591

namespace Charts
{

[Serializable]
public class StatsProvider : IExperimentProvider<ExperimentWriter>
{
  /// <summary>
  /// The panel the statistics are shown in, stored as given and not checked for null.
  /// </summary>
  internal Panel hostPanel;
  internal FSharpRef<StatsProvider> selfRef;
  internal string titleText;
  internal string subtitleText;
  /// <summary>
  /// 640 by default; unlike the other views there is no derived threshold here.
  /// </summary>
  internal int sizeValue;
  internal FSharpFunc<ResultSet, ResultSet> transformFn;
  internal FSharpFunc<ResultSet, ResultSet> reducerFn;
  internal Eventive<bool> conditionEvent;
  /// <summary>
  /// 0 during construction and 1 afterwards; each member throws through FailInit while it is below
  /// 1.
  /// </summary>
  internal int initState;

  /// <summary>
  /// The statistics of the last values over the runs, shown in the given panel.
  /// </summary>
  public StatsProvider(Panel panel)
  {
    this.selfRef = new FSharpRef<StatsProvider>(null);
    this.hostPanel = panel;
    this.titleText = "Statistics";
    this.subtitleText = "";
    this.sizeValue = 640;
    this.transformFn = ExperimentViews.ResultSetIdentity.Instance;
    this.reducerFn = ExperimentViews.ResultSetPassthrough.Instance;
    // A new Eventive for each provider around the shared AlwaysTrueFilter.Instance.
    this.conditionEvent = new Eventive<bool>(ExperimentViews.AlwaysTrueFilter.Instance);
    // Filled only after all defaults, right before the flag is raised.
    this.selfRef.contents = this;
    this.initState = 1;
  }

  public string Title
  {
    get
    {
      // The guard repeated in every accessor: access before initState reaches 1 throws rather than
      // returning an unset field.
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.titleText;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.titleText = value;
    }
  }
  public string Subtitle
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.subtitleText;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.subtitleText = value;
    }
  }
  public int Size
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.sizeValue;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.sizeValue = value;
    }
  }
  public Eventive<bool> Condition
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.conditionEvent;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.conditionEvent = value;
    }
  }
  public FSharpFunc<ResultSet, ResultSet> Transform
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.transformFn;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.transformFn = value;
    }
  }
  public FSharpFunc<ResultSet, ResultSet> Reducer
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.reducerFn;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.reducerFn = value;
    }
  }

  IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(
    ExperimentContext<ExperimentWriter> context)
  {
    if (Volatile.Read(ref this.initState) < 1)
      LanguagePrimitives.IntrinsicFunctions.FailInit();
    Simulation.Qualeto.Experiments.Experiment experiment = context.Experiment;
    ExperimentFormatInfo experimentFormatInfo = experiment.FormatInfo;
    int runCount = experiment.RunCount;
    List<Tuple<int, FSharpRef<FSharpList<object>>>> entries = new List<Tuple<int, FSharpRef<FSharpList<object>>>>();
    // Run numbers 1 to runCount become keys 0 to runCount - 1; with 3 runs the keys are 0, 1 and
    // 2, each with its own cell holding an empty list, and a run count of 0 or less leaves the
    // list empty.
    for (int i = 1; i <= runCount; i++)
      entries.Add(new Tuple<int, FSharpRef<FSharpList<object>>>(i - 1, new FSharpRef<FSharpList<object>>(FSharpList<object>.Empty)));
    // The keys are distinct, so MapModule.OfSeq keeps every entry.
    FSharpMap<int, FSharpRef<FSharpList<object>>> initValue = MapModule.OfSeq(entries);
    FSharpRef<string[]> variableNames = new FSharpRef<string[]>(new string[0]);
    // The statistics start as an empty array inside a cell, so the array can be replaced as a
    // whole through the cell.
    FSharpRef<SamplingStats<double>[]> builders = new FSharpRef<SamplingStats<double>[]>(new SamplingStats<double>[0]);
    // A new lock object per call, so two renderers never lock on the same object.
    object syncRoot = new object();
    return new StatsRendering.StatsRenderer(this, experimentFormatInfo, variableNames, builders, syncRoot);
  }
}
#pragma warning restore 1591
}
