/*
 * Holds the header, footer, caption and two result-set functions of a per-run table view and
 * builds a TableRendering.TableRenderer in CreateRenderer. The constructor sets defaults and
 * raises initState to 1 last. Each property and CreateRenderer checks that flag with a volatile
 * read and throws through FailInit while it is still 0. For each renderer it builds a fresh map
 * from zero-based run index to a cell holding an empty list of string pairs, and passes that map
 * with the run count and format info.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Avalonia.Controls;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

#pragma warning disable 1591

namespace Charts
{

[Serializable]
public class TableProvider : IExperimentProvider<ExperimentWriter>
{
  /// <summary>
  /// The panel the table is shown in, stored as given and not checked for null.
  /// </summary>
  internal Panel hostPanel;
  internal FSharpRef<TableProvider> selfRef;
  internal string headerText;
  internal string footerText;
  /// <summary>
  /// The default caption carries the tokens $RUN_INDEX and $RUN_COUNT as written; this class does
  /// not replace them.
  /// </summary>
  internal string captionText;
  internal FSharpFunc<ResultSet, ResultSet> transformFn;
  internal FSharpFunc<ResultSet, ResultSet> postTransformFn;
  /// <summary>
  /// 0 during construction and 1 afterwards; every member checks it before touching any field.
  /// </summary>
  internal int initState;

  /// <summary>
  /// A table of the values of every run at its end, shown in the given panel.
  /// </summary>
  public TableProvider(Panel panel)
  {
    this.selfRef = new FSharpRef<TableProvider>(null);
    this.hostPanel = panel;
    this.headerText = "Table";
    this.footerText = "";
    this.captionText = "Run $RUN_INDEX of $RUN_COUNT";
    this.transformFn = ExperimentViews.ResultSetIdentity.Instance;
    this.postTransformFn = ExperimentViews.ResultSetPassthrough.Instance;
    // Set after all defaults and just before the flag, so the self reference never sees a
    // half-filled instance.
    this.selfRef.contents = this;
    this.initState = 1;
  }

  public string Header
  {
    get
    {
      // Guard shared by every member: until initState is 1, FailInit throws instead of returning
      // an unset field.
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.headerText;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.headerText = value;
    }
  }
  public string Footer
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.footerText;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.footerText = value;
    }
  }
  public string Caption
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.captionText;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.captionText = value;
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
  public FSharpFunc<ResultSet, ResultSet> PostTransform
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.postTransformFn;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.postTransformFn = value;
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
    List<Tuple<int, FSharpRef<FSharpList<Tuple<string, string>>>>> entries = new List<Tuple<int, FSharpRef<FSharpList<Tuple<string, string>>>>>();
    // Keys run from 0 to runCount - 1, so 2 runs give keys 0 and 1; a run count of 0 or less adds
    // nothing, yet that count still goes to the renderer.
    for (int i = 1; i <= runCount; i++)
      entries.Add(new Tuple<int, FSharpRef<FSharpList<Tuple<string, string>>>>(i - 1, new FSharpRef<FSharpList<Tuple<string, string>>>(FSharpList<Tuple<string, string>>.Empty)));
    FSharpMap<int, FSharpRef<FSharpList<Tuple<string, string>>>> initValue = MapModule.OfSeq(entries);
    // Each run index has its own cell, so replacing one run's list of string pairs leaves the
    // other runs untouched.
    return new TableRendering.TableRenderer(this, experimentFormatInfo, runCount, initValue);
  }
}

#pragma warning restore 1591
}
