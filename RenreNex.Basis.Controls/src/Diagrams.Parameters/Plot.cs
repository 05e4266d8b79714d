using System;
using System.Collections;
using System.Xml;
using App.Selection;
using App.Tabs;
using Commands;
namespace Diagrams.Parameters
{
  ///<summary>
  /// A plot layer.
  ///</summary>
  public partial class Plot : PlotElementBase, IPlotElement, Collections.IGraphicStyle
  {
    /// <summary>
    /// Setters raise change notifications only when the new value differs from the stored one.
    /// </summary>
    private PlotTemplate template;
    private DisplayMode plotType;
    private String title;
    private Int16 dataStep;
    private bool showMarks;
    private bool showGrid;
    ///<summary>
    /// An event handler that is invoked when changing a value of the specified property.
    ///</summary>
    public event ChangeHandler LayerChanged;
    ///<summary>
    /// An event handler that is invoked after the specified property has been changed.
    ///</summary>
    public event ChangeHandler Rendered;
    ///<summary>
    /// Return the template.
    ///</summary>
    public PlotTemplate Template
    {
      get
      {
        return template;
      }
      set
      {
        // Skipping equal values keeps editor tracking from recording a change that had no effect.
        if (template != value)
        {
          // The changing notification runs before the assignment, so listeners still read the old
          // value and can record it.
          this.OnPropertyChanging(PlotProperty.Template);
          template = value;
          this.OnPropertyChanged(PlotProperty.Template);
        }
      }
    }

    ///<summary>
    /// Return the plot type.
    ///</summary>
    public DisplayMode PlotType
    {
      get
      {
        return plotType;
      }
      set
      {
        if (plotType != value)
        {
          this.OnPropertyChanging(PlotProperty.PlotKind);
          plotType = value;
          this.OnPropertyChanged(PlotProperty.PlotKind);
        }
      }
    }

    ///<summary>
    /// Return the plot title or null.
    ///</summary>
    public String Title
    {
      get
      {
        return title;
      }
      set
      {
        if (title != value)
        {
          // Title changes are reported as PlotTypeFormatter, which the binder turns into a string
          // change command.
          this.OnPropertyChanging(PlotProperty.PlotTypeFormatter);
          title = value;
          this.OnPropertyChanged(PlotProperty.PlotTypeFormatter);
        }
      }
    }

    ///<summary>
    /// Return the step of enumeration of items of the time series being plotted.
    ///</summary>
    public Int16 DataStep
    {
      get
      {
        return dataStep;
      }
      set
      {
        if (dataStep != value)
        {
          this.OnPropertyChanging(PlotProperty.DataStep);
          dataStep = value;
          this.OnPropertyChanged(PlotProperty.DataStep);
        }
      }
    }

    ///<summary>
    /// Return True if show the plot marks.
    ///</summary>
    public bool ShowMarks
    {
      get
      {
        return showMarks;
      }
      set
      {
        if (showMarks != value)
        {
          this.OnPropertyChanging(PlotProperty.ShowMarks);
          showMarks = value;
          this.OnPropertyChanged(PlotProperty.ShowMarks);
        }
      }
    }

    ///<summary>
    /// Return True if show the grid.
    ///</summary>
    public bool ShowGrid
    {
      get
      {
        return showGrid;
      }
      set
      {
        if (showGrid != value)
        {
          this.OnPropertyChanging(PlotProperty.ShowGrid);
          showGrid = value;
          this.OnPropertyChanged(PlotProperty.ShowGrid);
        }
      }
    }

    ///<summary>
    /// Raise the LayerChanged event.
    ///</summary>
    protected virtual void OnPropertyChanging(PlotProperty xm)
    {
      this.RaiseStyleChanging(xm);
      // Notifications go to this event first, then the parent model, then the diagram program.
      // OnPropertyChanged runs them in the reverse order.
      if (this.LayerChanged != null)
      {
        this.LayerChanged(this, xm);
      }
      if (this.Parent != null)
      {
        // Parent and Diagram are cast to the binder types that CreateStateSaver and
        // CreateStateLoader create. Any other type throws InvalidCastException.
        ToNullBinder(this.Parent).ApplyChanging(xm);
      }
      if (this.Diagram != null)
      {
        ToBinder(this.Diagram).ApplyChanging(xm);
      }
    }

    ///<summary>
    /// Raise the Rendered event.
    ///</summary>
    protected virtual void OnPropertyChanged(PlotProperty xm)
    {
      // This is the reverse of the OnPropertyChanging order, so the outermost listener sees both
      // calls.
      if (this.Diagram != null)
      {
        ToBinder(this.Diagram).ApplyChanged(xm);
      }
      if (this.Parent != null)
      {
        ToNullBinder(this.Parent).ApplyChanged(xm);
      }
      if (this.Rendered != null)
      {
        this.Rendered(this, xm);
      }
      this.RaiseStyleChanged(xm);
    }

    ///<summary>
    /// Return the default plot template or null.
    ///</summary>
    protected virtual PlotTemplate DefaultTemplate
    {
      // The defaults are virtual. The constructor, Reset and WriteXml all use them, so an override
      // changes both the initial value and what WriteXml leaves out.
      get
      {
        return null;
      }
    }

    ///<summary>
    /// Return the default plot type.
    ///</summary>
    protected virtual DisplayMode DefaultPlotType
    {
      get
      {
        return DisplayMode.Lines;
      }
    }

    ///<summary>
    /// Return the default plot title or null.
    ///</summary>
    protected virtual String DefaultTitle
    {
      get
      {
        return "Untitled";
      }
    }

    ///<summary>
    /// Return the default step of enumeration of items of the time series being plotted.
    ///</summary>
    protected virtual Int16 DefaultDataStep
    {
      get
      {
        return 0;
      }
    }

    ///<summary>
    /// Return the default value of the ShowMarks property.
    ///</summary>
    protected virtual bool DefaultShowMarks
    {
      get
      {
        return true;
      }
    }

    ///<summary>
    /// Return the default value of the ShowGrid property.
    ///</summary>
    protected virtual bool DefaultShowGrid
    {
      get
      {
        return true;
      }
    }

    ///<summary>
    /// A wrapper.
    ///</summary>
    static PlotLayerNullBinder ToNullBinder(XComponentModel t)
    {
      return (PlotLayerNullBinder)t;
    }

    ///<summary>
    /// A wrapper.
    ///</summary>
    static PlotLayerBinder ToBinder(XComponentDiagramProgram t)
    {
      return (PlotLayerBinder)t;
    }

    ///<summary>
    /// Create a component model.
    ///</summary>
    protected override XComponentModel CreateStateSaver()
    {
      return new PlotLayerNullBinder(this);
    }

    ///<summary>
    /// Create a diagram program corresponding to the component.
    ///</summary>
    protected override XComponentDiagramProgram CreateStateLoader()
    {
      return new PlotLayerBinder(this);
    }

    ///<summary>
    /// Constructs a plot.
    ///</summary>
    public Plot()
    {
      // These virtual calls run overrides before any derived constructor body, so an override must
      // not rely on derived fields.
      template = DefaultTemplate;
      plotType = DefaultPlotType;
      title = DefaultTitle;
      dataStep = DefaultDataStep;
      showMarks = DefaultShowMarks;
      showGrid = DefaultShowGrid;
    }

    ///<summary>
    /// Copy the values of the properties from the specified diagram component.
    ///</summary>
    public override void CopyFrom(IProjectNode x)
    {
      // A node that is not a Plot throws InvalidCastException. Fields are assigned directly, so no
      // change events are raised and the template reference is shared.
      base.CopyFrom(x);
      Plot x2 = (Plot)x;
      template = x2.template;
      plotType = x2.plotType;
      title = x2.title;
      dataStep = x2.dataStep;
      showMarks = x2.showMarks;
      showGrid = x2.showGrid;
    }

    ///<summary>
    /// Reset the component to its initial state.
    ///</summary>
    public override void Reset()
    {
      // Fields are set directly, bypassing the setters, so Reset raises no change events.
      base.Reset();
      template = DefaultTemplate;
      plotType = DefaultPlotType;
      title = DefaultTitle;
      dataStep = DefaultDataStep;
      showMarks = DefaultShowMarks;
      showGrid = DefaultShowGrid;
    }

    ///<summary>
    /// Save data of the diagram component to a XML file.
    ///</summary>
    public override void WriteXml(XmlWriter xml)
    {
      base.WriteXml(xml);
      // Only values that differ from their defaults are written. When all six match, no plot
      // element is written at all.
      bool c1 = template != DefaultTemplate;
      bool c2 = plotType != DefaultPlotType;
      bool c3 = title != DefaultTitle;
      bool c4 = dataStep != DefaultDataStep;
      bool c5 = showMarks != DefaultShowMarks;
      bool c6 = showGrid != DefaultShowGrid;
      if (c1 || c2 || c3 || c4 || c5 || c6)
      {
        xml.WriteStartElement("plot");
        if (c1)
        {
          this.WriteTemplate(xml);
        }
        if (c2)
        {
          xml.WriteElementString("type", DisplayModeConverter.Convert(plotType));
        }
        if (c3)
        {
          // A null title is written as an empty no-title element. This keeps it apart from the
          // default "Untitled" and from an empty string.
          if (title != null)
          {
            xml.WriteElementString("title", title);
          }
          else
          {
            xml.WriteStartElement("no-title");
            xml.WriteEndElement();
          }
        }
        if (c4)
        {
          // XmlConvert uses an invariant format, for example 5 gives "5" and true gives "true".
          xml.WriteElementString("data-step", XmlConvert.ToString(dataStep));
        }
        if (c5)
        {
          xml.WriteElementString("show-marks", XmlConvert.ToString(showMarks));
        }
        if (c6)
        {
          xml.WriteElementString("show-grid", XmlConvert.ToString(showGrid));
        }
        xml.WriteEndElement();
      }
    }

    ///<summary>
    /// Save the template to a XML file.
    ///</summary>
    void WriteTemplate(XmlWriter xml)
    {
      // A null template is written as an empty no-template element, which ReadXml reads back as
      // null.
      if (template == null)
      {
        xml.WriteStartElement("no-template");
        xml.WriteEndElement();
        return;
      }
      xml.WriteStartElement("template");
      // The format goes in an attribute and the text is the element content.
      xml.WriteAttributeString("format", template.Format);
      xml.WriteString(template.Text);
      xml.WriteEndElement();
    }

    ///<summary>
    /// Load data of the diagram component from a XML file.
    ///</summary>
    public override bool ReadXml(XmlReader xml)
    {
      // Any other element is passed to the base class. A plot element makes this return true even
      // if it is empty.
      if (xml.IsStartElement("plot"))
      {
        if (!xml.IsEmptyElement)
        {
          int num;
          bool ok1 = false;
          bool ok2 = false;
          bool ok3 = false;
          bool ok4 = false;
          bool ok5 = false;
          bool ok6 = false;
          // Only direct children are examined. For example, a plot element at depth 2 has its
          // settings read at depth 3, and deeper nodes are skipped.
          num = xml.Depth;
          // Settings that are absent keep their current values, so the object should start from
          // its defaults before reading.
          while (xml.Read() && xml.Depth > num)
          {
            if (xml.Depth == 1 + num)
            {
              // Each ok flag keeps the first occurrence of a setting and ignores later duplicates.
              // Paired alternatives share one flag, so whichever comes first wins.
              if ((!ok1) && xml.IsStartElement("template"))
              {
                template = ReadTemplate(xml);
                ok1 = true;
              }
              if ((!ok1) && xml.IsStartElement("no-template"))
              {
                template = null;
                ok1 = true;
              }
              if ((!ok2) && xml.IsStartElement("type"))
              {
                plotType = DisplayModeConverter.Convert(xml.ReadString());
                ok2 = true;
              }
              if ((!ok3) && xml.IsStartElement("title"))
              {
                title = xml.ReadString();
                ok3 = true;
              }
              if ((!ok3) && xml.IsStartElement("no-title"))
              {
                title = null;
                ok3 = true;
              }
              if ((!ok4) && xml.IsStartElement("data-step"))
              {
                // XmlConvert.ToInt16 throws for text that is not a number or lies outside
                // -32768..32767.
                dataStep = XmlConvert.ToInt16(xml.ReadString());
                ok4 = true;
              }
              if ((!ok5) && xml.IsStartElement("show-marks"))
              {
                showMarks = XmlConvert.ToBoolean(xml.ReadString());
                ok5 = true;
              }
              // "marked" is read as the same setting as show-marks. WriteXml only writes
              // show-marks.
              if ((!ok5) && xml.IsStartElement("marked"))
              {
                showMarks = XmlConvert.ToBoolean(xml.ReadString());
                ok5 = true;
              }
              if ((!ok6) && xml.IsStartElement("show-grid"))
              {
                showGrid = XmlConvert.ToBoolean(xml.ReadString());
                ok6 = true;
              }
            }
          }
        }
        return true;
      }
      return base.ReadXml(xml);
    }

    ///<summary>
    /// Load the template from a XML file.
    ///</summary>
    static PlotTemplate ReadTemplate(XmlReader xml)
    {
      // The attribute is read first because ReadString moves the reader past the start tag.
      String format = xml.GetAttribute("format");
      String text = xml.ReadString();
      return new PlotTemplate(format, text);
    }

    ///<summary>
    /// Return the templates to search for.
    ///</summary>
    public ITemplateSet CreateTemplates()
    {
      // With no template this returns null rather than an empty set.
      if (template != null)
      {
        return new TemplateCollection(template);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// This wraps the given array and enumerates it in order.
    /// </summary>
    private class TemplateCollection : ITemplateSet, IEnumerable
    {
      private PlotTemplate[] templates;
      public TemplateCollection(params PlotTemplate[] templates)
      {
        this.templates = templates;
      }

      public IEnumerator GetEnumerator()
      {
        return this.templates.GetEnumerator();
      }
    }
  }
}
