/*
 * Sets up a deviation-chart experiment provider that keeps a target panel, a title, a description,
 * a width, a pair of result-set transforms and a colour palette, and builds a renderer when an
 * experiment runs. The constructor sets InitState to 1 as its last step. Every property accessor
 * and CreateRenderer reads InitState first and calls FailInit while it is below 1. CreateRenderer
 * takes the iteration count and integration times from the experiment specs and hands them to
 * ChartFactory.ExperimentRenderer, together with this provider, two fresh shared cells and a new
 * object.
 */
using System;
using System.Threading;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;
using OxyPlot;
using Avalonia.Controls;
namespace Charts;
[Serializable]
public class ChartProvider : IExperimentProvider<ExperimentWriter>
{
  internal Panel Canvas;
  /// <summary>
  /// Self-reference cell. It is created holding null and filled with this instance just before
  /// InitState is raised.
  /// </summary>
  internal FSharpRef<ChartProvider> Owner;
  internal string title;
  internal string description;
  internal int width;
  internal int Margin;
  internal FSharpFunc<ResultSet, ResultSet> preTransform;
  internal FSharpFunc<ResultSet, ResultSet> postTransform;
  internal OxyColor[] palette;
  /// <summary>
  /// Stays 0 until the constructor's final step sets it to 1. Every member reads it with
  /// Volatile.Read and calls FailInit when it is below 1.
  /// </summary>
  internal int InitState;

  /// <summary>
  /// A deviation chart drawn into the given panel: the mean and the bounds of every numeric
  /// result over the runs.
  /// </summary>
  public ChartProvider(Panel canvas)
  {
    this.Owner = new FSharpRef<ChartProvider>(null);
    this.Canvas = canvas;
    this.title = "Deviation Chart";
    this.description = "";
    this.width = 640;
    this.preTransform = ChartFactory.IdentityResultSet.Instance;
    this.postTransform = ChartFactory.ForwardResultSet.Instance;
    // Copies OxyPlot's default series colours out of a throwaway PlotModel into a new array, which
    // Palette can later replace wholesale.
    this.palette = System.Linq.Enumerable.ToArray(new PlotModel().DefaultColors);
    this.Owner.contents = this;
    this.InitState = 1;
  }

  public string Title
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.title;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.title = value;
    }
  }

  public string Description
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.description;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.description = value;
    }
  }

  public int Width
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.width;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.width = value;
    }
  }

  /// <summary>
  /// Read-only and recomputed on each get, so it follows any later change to Width.
  /// </summary>
  public int AspectHeight
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      int num = this.width;
      // Uses a 5:8 ratio with integer division, multiplying before dividing. A width of 640 gives
      // 3200 / 8 = 400, and a width of 100 gives 500 / 8 = 62.
      return 5 * num / 8;
    }
  }

  public FSharpFunc<ResultSet, ResultSet> PreTransform
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.preTransform;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.preTransform = value;
    }
  }

  public FSharpFunc<ResultSet, ResultSet> PostTransform
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.postTransform;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.postTransform = value;
    }
  }

  public OxyColor[] Palette
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.palette;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.palette = value;
    }
  }

  /// <summary>
  /// Explicit interface implementation, so it is reachable only through an
  /// IExperimentProvider&lt;ExperimentWriter&gt; reference.
  /// </summary>
  IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(ExperimentContext<ExperimentWriter> context)
  {
    if (Volatile.Read(ref InitState) < 1)
      LanguagePrimitives.IntrinsicFunctions.FailInit();
    Simulation.Qualeto.Experiments.Experiment experiment = context.Experiment;
    ExperimentFormatInfo formatInfo = experiment.FormatInfo;
    int runCount = experiment.RunCount;
    Specs specs = experiment.Specs;
    int iterationCount = specs.IterationCount;
    // Copies the spec's integration times into an array once, so the renderer holds its own array
    // of time points.
    double[] times = SeqModule.ToArray<double>(specs.IntegTimes);
    // Both cells start empty, with zero names and zero statistics rows. The renderer receives the
    // cells themselves, so anything it stores in them replaces their contents rather than these
    // initial arrays.
    FSharpRef<string[]> fSharpRef = new FSharpRef<string[]>(new string[0]);
    FSharpRef<SamplingStats<double>[][]> samplingStatsRef = new FSharpRef<SamplingStats<double>[][]>(new SamplingStats<double>[0][]);
    object obj = new object();
    return new ChartFactory.ExperimentRenderer(this, iterationCount, times, fSharpRef, samplingStatsRef, obj);
  }
}
