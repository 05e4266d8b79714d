using System.Collections;
using System.Collections.Generic;
using System.Xml;
using App.Selection;
using Modifications;

namespace Diagrams.Parameters
{
  ///<summary>
  /// A component of a diagram, kept in XML. Its model in the diagram state and its diagram
  /// program are made on first use by the subclass.
  ///</summary>
  public abstract class PlotElementBase : IProjectNode
  {
    private XComponentModel parent;
    private XComponentDiagramProgram diagram;
    private readonly List<IProjectNode> nodes = new List<IProjectNode>();

    ///<summary>
    /// The model of the component in the diagram state.
    ///</summary>
    public XComponentModel Parent
    {
      get
      {
        if (parent == null)
        {
          parent = CreateStateSaver();
        }
        return parent;
      }
    }

    ///<summary>
    /// The diagram program of the component.
    ///</summary>
    public XComponentDiagramProgram Diagram
    {
      get
      {
        if (diagram == null)
        {
          diagram = CreateStateLoader();
        }
        return diagram;
      }
    }

    ///<summary>
    /// Create a component model.
    ///</summary>
    protected abstract XComponentModel CreateStateSaver();

    ///<summary>
    /// Create a diagram program corresponding to the component.
    ///</summary>
    protected abstract XComponentDiagramProgram CreateStateLoader();

    ///<summary>
    /// Copy the values of the properties from the specified diagram component.
    ///</summary>
    public virtual void CopyFrom(IProjectNode x)
    {
    }

    ///<summary>
    /// Reset the component to its initial state.
    ///</summary>
    public virtual void Reset()
    {
    }

    ///<summary>
    /// Save data of the diagram component to a XML file.
    ///</summary>
    public virtual void WriteXml(XmlWriter xml)
    {
    }

    ///<summary>
    /// Load data of the diagram component from a XML file; false when the element is not its.
    ///</summary>
    public virtual bool ReadXml(XmlReader xml)
    {
      return false;
    }

    public void Add(IProjectNode node)
    {
      nodes.Add(node);
    }

    public bool Load(XmlReader reader)
    {
      return ReadXml(reader);
    }

    public void Save(XmlWriter writer)
    {
      WriteXml(writer);
    }

    public NodeStatus GetStatus()
    {
      return new NodeStatus(true, true, true);
    }

    public NodeOwner GetOwner()
    {
      return null;
    }
  }

  ///<summary>
  /// The properties of a plot.
  ///</summary>
  public interface IPlotElement
  {
    PlotTemplate Template { get; set; }

    Commands.DisplayMode PlotType { get; set; }

    string Title { get; set; }

    short DataStep { get; set; }

    bool ShowMarks { get; set; }

    bool ShowGrid { get; set; }
  }

  ///<summary>
  /// The templates to search for.
  ///</summary>
  public interface ITemplateSet : IEnumerable
  {
  }

  ///<summary>
  /// A template of a plot: its format and text.
  ///</summary>
  public class PlotTemplate
  {
    private readonly string format;
    private readonly string text;

    public PlotTemplate(string format, string text)
    {
      this.format = format;
      this.text = text;
    }

    public string Format
    {
      get { return format; }
    }

    public string Text
    {
      get { return text; }
    }
  }

  ///<summary>
  /// The model of a component in the diagram state.
  ///</summary>
  public abstract class XComponentModel
  {
    private readonly IProjectNode element;

    protected XComponentModel(IProjectNode element)
    {
      this.element = element;
    }

    public IProjectNode Element
    {
      get { return element; }
    }
  }

  ///<summary>
  /// The diagram program of a component: it records the component's changes as undo steps, except
  /// those that its own steps make and those made while the program runs.
  ///</summary>
  public abstract class XComponentDiagramProgram
  {
    private readonly IProjectNode element;
    private readonly List<SelectionBase> steps = new List<SelectionBase>();
    internal bool applyingChange;
    private bool programRunning;

    protected XComponentDiagramProgram(IProjectNode element)
    {
      this.element = element;
    }

    public IProjectNode Element
    {
      get { return element; }
    }

    ///<summary>
    /// False while one of the program's own steps is being applied.
    ///</summary>
    public bool CanListen
    {
      get { return !applyingChange; }
    }

    public bool IsProgramRunning
    {
      get { return programRunning; }
      set { programRunning = value; }
    }

    ///<summary>
    /// The recorded steps, oldest first.
    ///</summary>
    public IList<SelectionBase> Steps
    {
      get { return steps; }
    }

    protected void Listen(SelectionBase step)
    {
      steps.Add(step);
    }
  }

  ///<summary>
  /// The model of a plot in the diagram state.
  ///</summary>
  public abstract class PlotLayerNullBase : XComponentModel
  {
    protected PlotLayerNullBase(Plot c) : base(c)
    {
    }
  }

  ///<summary>
  /// The diagram program of a plot.
  ///</summary>
  public abstract class PlotLayerBase : XComponentDiagramProgram
  {
    protected PlotLayerBase(Plot c) : base(c)
    {
    }
  }

  ///<summary>
  /// The metamodel of a plot; as a container it gives a new plot under its name.
  ///</summary>
  public abstract class PlotDescriptorBase : IContainer
  {
    ///<summary>
    /// Create an instance of the component corresponding to the metamodel.
    ///</summary>
    public abstract IProjectNode CreatePlot();

    ///<summary>
    /// Return a name of the type.
    ///</summary>
    public abstract string Name { get; }

    public IProjectNode GetNode()
    {
      return CreatePlot();
    }

    public string Title
    {
      get { return Name; }
    }
  }
}
