using App.Tabs;
using Commands;
namespace Diagrams.Parameters
{
  ///<summary>
  /// Represents a diagram component model used in the diagram state.
  ///</summary>
  public class PlotLayerNullBinder : PlotLayerNullBase
  {
    ///<summary>
    /// Constructs a model.
    ///</summary>
    public PlotLayerNullBinder(Plot c) : base(c)
    {
      // nop
    }

    ///<summary>
    /// The property is being changed.
    ///</summary>
    public void ApplyChanging(PlotProperty xm)
    {
      // nop
    }

    ///<summary>
    /// The property has been changed.
    ///</summary>
    public void ApplyChanged(PlotProperty xm)
    {
      // nop
    }
  }
}
