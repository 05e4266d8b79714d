/*
 * Holds the settings of a histogram view for a simulation experiment and turns them, through
 * CreateRenderer, into a ChartBuilders.ChartRenderer. The constructor first fills every field with
 * a default and only then sets initState to 1. Each property and CreateRenderer checks that flag
 * first, so no member can be reached while construction is still running. Each CreateRenderer call
 * builds its own name cell, value store and lock object, so renderers made from one provider share
 * only the provider itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Avalonia.Controls;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using OxyPlot;

using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

#pragma warning disable 1591

namespace Charts
{

[Serializable]
public class ChartProvider2 : IExperimentProvider<ExperimentWriter>
{
  /// <summary>
  /// The panel the chart is drawn into, stored as given and not checked for null.
  /// </summary>
  internal Panel hostPanel;
  /// <summary>
  /// A reference cell that points back at this instance; it holds null until the last steps of the
  /// constructor.
  /// </summary>
  internal FSharpRef<ChartProvider2> selfRef;
  internal string titleText;
  internal string subtitleText;
  internal int sizeValue;
  /// <summary>
  /// Not set by the constructor, so it stays 0 unless code with internal access assigns it.
  /// </summary>
  internal int extent;
  internal Eventive<bool> conditionEvent;
  /// <summary>
  /// Maps a jagged array of doubles to an array of pairs, each a double and an int array.
  /// </summary>
  internal FSharpFunc<double[][], Tuple<double, int[]>[]> aggregatorFn;
  internal FSharpFunc<ResultSet, ResultSet> transformFn;
  internal FSharpFunc<ResultSet, ResultSet> reducerFn;
  internal OxyColor[] palette;
  /// <summary>
  /// 0 while construction runs and 1 afterwards; every member reads it with Volatile.Read and calls
  /// FailInit, which throws, when it is below 1.
  /// </summary>
  internal int initState;

  /// <summary>
  /// A histogram of the last values over the runs, drawn into the given panel.
  /// </summary>
  public ChartProvider2(Panel panel)
  {
    this.selfRef = new FSharpRef<ChartProvider2>(null);
    this.hostPanel = panel;
    this.titleText = "Histogram";
    this.subtitleText = "";
    this.sizeValue = 640;
    // A new Eventive is made for each provider around the shared AlwaysTrueFilter.Instance, so two
    // providers never hold the same Eventive object by default.
    this.conditionEvent = new Eventive<bool>(ChartBuilders.AlwaysTrueFilter.Instance);
    this.aggregatorFn = ChartBuilders.SturgesHistogram.Instance;
    this.transformFn = ChartBuilders.ResultSetIdentity.Instance;
    this.reducerFn = ChartBuilders.ResultSetPassThrough.Instance;
    // ToArray copies the colors of a throwaway PlotModel, so editing this palette changes neither
    // OxyPlot's defaults nor another provider's palette.
    this.palette = System.Linq.Enumerable.ToArray(new PlotModel().DefaultColors);
    // The self reference and then the flag are set after all other fields, so initState only
    // reaches 1 once every default is in place.
    this.selfRef.contents = this;
    this.initState = 1;
  }

  public string Title
  {
    get
    {
      // The same guard opens every member: until the constructor has set initState to 1, access
      // throws through FailInit instead of returning an unset field.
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
  public int ComputeThreshold
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      // Integer math with the multiply first: the default 640 gives 3200 / 8 = 400, and 100 gives
      // 500 / 8 = 62 with the remainder dropped; sizes above int.MaxValue / 5 overflow the
      // product.
      return 5 * this.sizeValue / 8;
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
  public FSharpFunc<double[][], Tuple<double, int[]>[]> Aggregator
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.aggregatorFn;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.aggregatorFn = value;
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
  public OxyColor[] Palette
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      // The array is returned and stored by reference, so a caller that changes its elements
      // changes the colors this provider holds.
      return this.palette;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.palette = value;
    }
  }

  IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(
    ExperimentContext<ExperimentWriter> context) {
    if (Volatile.Read(ref this.initState) < 1)
      LanguagePrimitives.IntrinsicFunctions.FailInit();
    Simulation.Qualeto.Experiments.Experiment experiment = context.Experiment;
    ExperimentFormatInfo experimentFormatInfo = experiment.FormatInfo;
    int runCount = experiment.RunCount;
    Specs specs = experiment.Specs;
    int iterationCount = specs.IterationCount;
    double[] integTimes = SeqModule.ToArray<double>(specs.IntegTimes);
    // Empty to start and wrapped in cells, so the name array and the array of value lists can each
    // be replaced as a whole; together with a new lock object they are made per call and handed to
    // the renderer with the provider.
    FSharpRef<string[]> variableNames = new FSharpRef<string[]>(new string[0]);
    FSharpRef<List<double>[]> integValues = new FSharpRef<List<double>[]>(new List<double>[0]);
    object syncRoot = new object();
    return new ChartBuilders.ChartRenderer(
      this, variableNames, integValues, syncRoot);
  }
}

#pragma warning restore 1591
}
