/*
 * Holds the settings of a text view that lists run results for a simulation experiment, and
 * through CreateRenderer builds an ExperimentViews.ExperimentTextRenderer from them and from the
 * experiment's run count and format info. The constructor sets every default, then the self
 * reference, and only then raises initState to 1. Each property and CreateRenderer fails through
 * FailInit while that flag is below 1. Renderers hold the provider itself rather than copies of
 * its fields.
 */
using System;
using System.Threading;

using Avalonia.Controls;

using Microsoft.FSharp.Core;

using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

#pragma warning disable 1591

namespace Charts
{

[Serializable]
public partial class SignalProvider : IExperimentProvider<ExperimentWriter>
{
  /// <summary>
  /// The panel the view is shown in, stored as given and not checked for null.
  /// </summary>
  internal Panel hostPanel;
  internal FSharpRef<SignalProvider> selfRef;
  internal string titleText;
  internal string subtitleText;
  internal string labelText;
  internal int sizeValue;
  /// <summary>
  /// Not set by the constructor, so it stays 0 unless code with internal access assigns it.
  /// </summary>
  internal int extent;
  /// <summary>
  /// Empty by default; set only through the Tag property.
  /// </summary>
  internal string tagText;
  internal FSharpFunc<ResultSet, ResultSet> transformFn;
  internal FSharpFunc<ResultSet, ResultSet> reducerFn;
  internal Eventive<bool> conditionEvent;
  /// <summary>
  /// 0 during construction and 1 afterwards; every member compares it with 1 through a volatile
  /// read before doing anything else.
  /// </summary>
  internal int initState;

  /// <summary>
  /// A table of the last values of every run, shown in the given panel.
  /// </summary>
  public SignalProvider(Panel panel)
  {
    this.selfRef = new FSharpRef<SignalProvider>(null);
    this.hostPanel = panel;
    this.titleText = "Last Values";
    this.subtitleText = "";
    this.labelText = "Values:";
    this.sizeValue = 640;
    this.tagText = "";
    this.transformFn = ExperimentViews.ResultSetIdentity.Instance;
    this.reducerFn = ExperimentViews.ResultSetPassthrough.Instance;
    // Each provider gets its own Eventive wrapped around the shared AlwaysTrueFilter.Instance.
    this.conditionEvent = new Eventive<bool>(ExperimentViews.AlwaysTrueFilter.Instance);
    // Set after every other field, just before the flag, so the cell never points at an instance
    // whose defaults are still missing.
    this.selfRef.contents = this;
    this.initState = 1;
  }

  public string Title
  {
    get
    {
      // Guard shared by all members: before initState is 1, FailInit throws instead of handing out
      // an unset field.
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
  public string Label
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.labelText;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.labelText = value;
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
      // Integer math, multiply first: 640 gives 3200 / 8 = 400, and 9 gives 45 / 8 = 5 with the
      // remainder dropped.
      return 5 * this.sizeValue / 8;
    }
  }
  public string Tag
  {
    get
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      return this.tagText;
    }
    set
    {
      if (Volatile.Read(ref this.initState) < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      this.tagText = value;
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

  IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(ExperimentContext<ExperimentWriter> context)
  {
    if (Volatile.Read(ref this.initState) < 1)
      LanguagePrimitives.IntrinsicFunctions.FailInit();
    Simulation.Qualeto.Experiments.Experiment experiment = context.Experiment;
    int runCount = experiment.RunCount;
    // One slot per run; a run fills only its own slot, and the column names come from the first
    // run that starts.
    ExperimentViews.ExperimentTextRenderer renderer = new ExperimentViews.ExperimentTextRenderer();
    // Experiment receives this provider, not the experiment object; the experiment's format info
    // and run count go into the next fields.
    renderer.Experiment = this;
    renderer.FormatInfo = experiment.FormatInfo;
    renderer.RunCount = runCount;
    // Run names start as an empty array inside a cell, so the whole array can be replaced later
    // through the cell.
    renderer.RunNames = new FSharpRef<string[]>(new string[0]);
    // Each of the runCount slots starts null, which is how F# represents None; a run count of 0
    // gives an empty array, and a negative one makes the allocation throw.
    renderer.ResultOptions = new FSharpOption<string[]>[runCount];
    // A new object on every call, so no two renderers share a Context value.
    renderer.Context = new object();
    return renderer;
  }
}

#pragma warning restore 1591
}
