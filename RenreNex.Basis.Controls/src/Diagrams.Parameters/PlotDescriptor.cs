using App.Selection;
using App.Tabs;
namespace Diagrams.Parameters
{
  ///<summary>
  /// A plot.
  ///</summary>
  public class PlotDescriptor : PlotDescriptorBase
  {
    ///<summary>
    /// Constructs a descriptor.
    ///</summary>
    protected PlotDescriptor()
    {
    }

    ///<summary>
    /// Create an instance of the component corresponding to the metamodel.
    ///</summary>
    public override IProjectNode CreatePlot()
    {
      // Each call returns a new Plot with default settings.
      return new Plot();
    }

    ///<summary>
    /// Return a name of the type.
    ///</summary>
    public override string Name
    {
      get
      {
        return "Plot";
      }
    }

    ///<summary>
    /// The single instance of the class.
    ///</summary>
    public static readonly PlotDescriptor Instance = new PlotDescriptor();
  }
}
