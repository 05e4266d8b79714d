using System;
using Commands;

namespace Diagrams.Parameters
{
  ///<summary>
  /// The plot is the graphic style of its chart: each change of a setting is told before and
  /// after it by the setting's own events, and an edit may be begun, ended or cancelled, which
  /// puts the settings back as they were when the edit began.
  ///</summary>
  public partial class Plot
  {
    private ChangingSourceBase variables;
    private Snapshot editSnapshot;

    public event EventHandler TemplateChanging;
    public event EventHandler TemplateChanged;
    public event EventHandler PlotTypeChanging;
    public event EventHandler PlotTypeChanged;
    public event EventHandler TitleChanging;
    public event EventHandler TitleChanged;
    public event EventHandler DataStepChanging;
    public event EventHandler DataStepChanged;
    public event EventHandler ShowMarksChanging;
    public event EventHandler ShowMarksChanged;
    public event EventHandler ShowGridChanging;
    public event EventHandler ShowGridChanged;
    public event EventHandler EditBegun;
    public event EventHandler EditEnded;

    ///<summary>
    /// The variables the chart plots.
    ///</summary>
    public ChangingSourceBase Source
    {
      get
      {
        if (variables == null)
        {
          variables = new PlottedVariables();
        }
        return variables;
      }
    }

    ///<summary>
    /// The plot plots the given variables, as the chart whose layer it is holds them.
    ///</summary>
    public void SetSource(ChangingSourceBase source)
    {
      variables = source;
    }

    public bool IsEditing
    {
      get { return editSnapshot != null; }
    }

    ///<summary>
    /// Begins an edit: the settings are kept to be put back if the edit is cancelled.
    ///</summary>
    public void BeginEdit()
    {
      if (editSnapshot == null)
      {
        editSnapshot = new Snapshot(this);
        EditBegun?.Invoke(this, EventArgs.Empty);
      }
    }

    ///<summary>
    /// Ends the edit, keeping the settings as they are.
    ///</summary>
    public void EndEdit()
    {
      if (editSnapshot != null)
      {
        editSnapshot = null;
        EditEnded?.Invoke(this, EventArgs.Empty);
      }
    }

    ///<summary>
    /// Ends the edit, putting the settings back as they were when it began.
    ///</summary>
    public void CancelEdit()
    {
      if (editSnapshot != null)
      {
        Snapshot snapshot = editSnapshot;
        editSnapshot = null;
        snapshot.Restore(this);
        EditEnded?.Invoke(this, EventArgs.Empty);
      }
    }

    private void RaiseStyleChanging(PlotProperty property)
    {
      EventHandler handler = null;
      switch (property)
      {
        case PlotProperty.Template: handler = TemplateChanging; break;
        case PlotProperty.PlotKind: handler = PlotTypeChanging; break;
        case PlotProperty.PlotTypeFormatter: handler = TitleChanging; break;
        case PlotProperty.DataStep: handler = DataStepChanging; break;
        case PlotProperty.ShowMarks: handler = ShowMarksChanging; break;
        case PlotProperty.ShowGrid: handler = ShowGridChanging; break;
      }
      handler?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseStyleChanged(PlotProperty property)
    {
      EventHandler handler = null;
      switch (property)
      {
        case PlotProperty.Template: handler = TemplateChanged; break;
        case PlotProperty.PlotKind: handler = PlotTypeChanged; break;
        case PlotProperty.PlotTypeFormatter: handler = TitleChanged; break;
        case PlotProperty.DataStep: handler = DataStepChanged; break;
        case PlotProperty.ShowMarks: handler = ShowMarksChanged; break;
        case PlotProperty.ShowGrid: handler = ShowGridChanged; break;
      }
      handler?.Invoke(this, EventArgs.Empty);
    }

    ///<summary>
    /// The settings of a plot, and the variables it plots, when an edit began.
    ///</summary>
    private sealed class Snapshot
    {
      private readonly object[] variables;
      private readonly PlotTemplate template;
      private readonly DisplayMode plotType;
      private readonly string title;
      private readonly short dataStep;
      private readonly bool showMarks;
      private readonly bool showGrid;

      public Snapshot(Plot plot)
      {
        template = plot.Template;
        plotType = plot.PlotType;
        title = plot.Title;
        dataStep = plot.DataStep;
        showMarks = plot.ShowMarks;
        showGrid = plot.ShowGrid;
        variables = new object[plot.Source.Count];
        plot.Source.CopyTo(variables, 0);
      }

      public void Restore(Plot plot)
      {
        plot.Template = template;
        plot.PlotType = plotType;
        plot.Title = title;
        plot.DataStep = dataStep;
        plot.ShowMarks = showMarks;
        plot.ShowGrid = showGrid;
        while (plot.Source.Count > 0)
        {
          plot.Source.Remove(plot.Source.Count - 1);
        }
        foreach (object variable in variables)
        {
          plot.Source.Add(variable);
        }
      }
    }

    ///<summary>
    /// The variables a chart plots.
    ///</summary>
    private sealed class PlottedVariables : ObservableParameterList
    {
    }
  }
}
