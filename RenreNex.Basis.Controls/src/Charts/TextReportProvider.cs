/*
 * Sets up a text-report experiment provider that keeps a target panel, a title, a description,
 * axis labels, a size, an output path, a pair of result-set transforms and an Eventive<bool> stop
 * condition, all exposed as read-write properties. The constructor sets InitState to 1 only after
 * every field is assigned. Each accessor and CreateRenderer reads InitState first and calls
 * FailInit while it is below 1. CreateRenderer builds one empty StringBuilder per run, keyed by
 * the zero-based run index. It passes that map, with the experiment's format info and run count,
 * to TextReportRendering.TextReportRenderer.
 */
using System;
using System.Text;
using System.Linq;
using System.Threading;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;
using Avalonia.Controls;
namespace Charts;
[Serializable]
public class TextReportProvider : IExperimentProvider<ExperimentWriter>
{
  internal Panel Canvas;
  /// <summary>
  /// Self-reference cell. It starts as null and is pointed at this instance just before InitState
  /// is raised.
  /// </summary>
  internal FSharpRef<TextReportProvider> Owner;
  internal string title;
  internal string description;
  internal string xLabel;
  internal string yLabel;
  internal int width;
  internal int height;
  internal string outputPath;
  internal FSharpFunc<ResultSet, ResultSet> preTransform;
  internal FSharpFunc<ResultSet, ResultSet> postTransform;
  /// <summary>
  /// Replaceable through StopCondition. The constructor gives it an Eventive wrapping
  /// ExperimentViews.AlwaysTrueFilter.Instance.
  /// </summary>
  internal Eventive<bool> stopCondition;
  /// <summary>
  /// Set to 1 only as the constructor's final step. Every accessor reads it with Volatile.Read and
  /// fails through FailInit before that.
  /// </summary>
  internal int InitState;

  /// <summary>
  /// A text report of every run, shown in the given panel.
  /// </summary>
  public TextReportProvider(Panel canvas)
  {
    this.Owner = new FSharpRef<TextReportProvider>(null);
    this.Canvas = canvas;
    this.title = "Report";
    this.description = "";
    this.xLabel = "t";
    this.yLabel = "Run";
    this.width = 640;
    this.height = 400;
    this.outputPath = "";
    this.preTransform = ExperimentViews.ResultSetIdentity.Instance;
    this.postTransform = ExperimentViews.ResultSetPassthrough.Instance;
    this.stopCondition = new Eventive<bool>(ExperimentViews.AlwaysTrueFilter.Instance);
    // Assigned after all other fields, so only the final InitState write follows it.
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

  public string XLabel
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.xLabel;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.xLabel = value;
    }
  }

  public string YLabel
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.yLabel;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.yLabel = value;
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

  public int Height
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.height;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.height = value;
    }
  }

  public string OutputPath
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.outputPath;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.outputPath = value;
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

  public Eventive<bool> StopCondition
  {
    get
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.stopCondition;
    }
    set
    {
      if (Volatile.Read(ref InitState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.stopCondition = value;
    }
  }

  /// <summary>
  /// Explicit interface implementation, so it can be called only through an
  /// IExperimentProvider&lt;ExperimentWriter&gt; reference.
  /// </summary>
  IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(ExperimentContext<ExperimentWriter> context)
  {
    if (Volatile.Read(ref InitState) < 1)
      LanguagePrimitives.IntrinsicFunctions.FailInit();
    Simulation.Qualeto.Experiments.Experiment experiment = context.Experiment;
    ExperimentFormatInfo formatInfo = experiment.FormatInfo;
    int runCount = experiment.RunCount;
    // Gives the number of runs as a long, clamped at zero. A RunCount of 3 gives 3 - 1 + 1 = 3. A
    // RunCount of 0 or any negative value gives 0, so Enumerable.Range never receives a negative
    // count.
    long num;
    if (runCount < 1)
      num = 0L;
    else
      num = runCount - 1 + 1L;
    // Maps each zero-based run index to its own StringBuilder; with a RunCount of 3 the keys are
    // 0, 1 and 2. Each lambda call creates a separate builder, so no two runs share a buffer. When
    // the clamped count is 0 the map is empty.
    FSharpMap<int, StringBuilder> fSharpMap = MapModule.OfSeq<int, StringBuilder>(Enumerable.Select<int, Tuple<int, StringBuilder>>(Enumerable.Range(0, (int) num), j =>
    {
      // The index is shifted up by one and then back down, so each key equals j itself.
      int num4 = j + 1;
      StringBuilder stringBuilder = new StringBuilder();
      return new Tuple<int, StringBuilder>(num4 - 1, stringBuilder);
    }));
    // Passes experiment.RunCount as read, not the clamped value. For a RunCount below 1 the
    // renderer therefore gets that raw count alongside an empty map.
    return new TextReportRendering.TextReportRenderer(this, formatInfo, runCount, fSharpMap);
  }
}
