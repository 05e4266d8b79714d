/*
 * Receives notifications from Plot's property setters, which cast the plot's Diagram to this type.
 * ApplyChanging runs before a field is assigned and ApplyChanged runs after, so each hands the
 * Listen call a change command for the same property. Before the change the current value is
 * passed first and the binder second. After the change the binder comes first and the new value
 * second. Each of the six PlotProperty members maps to its own command type.
 */
using System;
using App.Tabs;
using Commands;
namespace Diagrams.Parameters
{
  ///<summary>
  /// Represents a diagram program for the plot.
  ///</summary>
  public partial class PlotLayerBinder : PlotLayerBase
  {
    ///<summary>
    /// The component.
    ///</summary>
    protected Plot GetPlot()
    {
      return (Plot)this.Element;
    }

    ///<summary>
    /// Constructs a program for the specified diagram component.
    ///</summary>
    public PlotLayerBinder(Plot c) : base(c)
    {
      // nop
    }

    ///<summary>
    /// Listen for events associated with the component.
    ///</summary>
    public void ApplyChanging(PlotProperty id)
    {
      // The whole method does nothing while CanListen is false or IsProgramRunning is true, so no
      // command is recorded then.
      if (this.CanListen && (!this.IsProgramRunning))
      {
        switch (id)
        {
          case PlotProperty.Template:
          // Plot calls this from OnPropertyChanging, before the setter assigns the field, so the
          // getter still yields the old template.
          this.Listen(new ObjectChangeCommand(this.GetPlot().Template, this));
          break;
          case PlotProperty.PlotKind:
          this.Listen(new ReferenceChangeCommand(this.GetPlot().PlotType, this));
          break;
          case PlotProperty.PlotTypeFormatter:
          // The Title setter raises PlotTypeFormatter, so this case records the title string.
          this.Listen(new StringChangeCommand(this.GetPlot().Title, this));
          break;
          case PlotProperty.DataStep:
          this.Listen(new Int16ChangeCommand(this.GetPlot().DataStep, this));
          break;
          case PlotProperty.ShowMarks:
          this.Listen(new BoolFlagChangeCommand(this.GetPlot().ShowMarks, this));
          break;
          case PlotProperty.ShowGrid:
          this.Listen(new FlagChangeCommand(this.GetPlot().ShowGrid, this));
          break;
          default:
          // Reached only for values outside the six members, for example (PlotProperty)6.
          throw new ArgumentException("Invalid plot layer member: " + id.ToString());
        }
      }
    }

    ///<summary>
    /// Listen for events after the component has been changed.
    ///</summary>
    public void ApplyChanged(PlotProperty id)
    {
      if (this.CanListen && (!this.IsProgramRunning))
      {
        switch (id)
        {
          case PlotProperty.Template:
          // Plot calls this from OnPropertyChanged, after assignment, so the getter yields the new
          // value; the argument order is the reverse of ApplyChanging.
          this.Listen(new ObjectChangeCommand(this, this.GetPlot().Template));
          break;
          case PlotProperty.PlotKind:
          this.Listen(new ReferenceChangeCommand(this, this.GetPlot().PlotType));
          break;
          case PlotProperty.PlotTypeFormatter:
          this.Listen(new StringChangeCommand(this, this.GetPlot().Title));
          break;
          case PlotProperty.DataStep:
          this.Listen(new Int16ChangeCommand(this, this.GetPlot().DataStep));
          break;
          case PlotProperty.ShowMarks:
          this.Listen(new BoolFlagChangeCommand(this, this.GetPlot().ShowMarks));
          break;
          case PlotProperty.ShowGrid:
          this.Listen(new FlagChangeCommand(this, this.GetPlot().ShowGrid));
          break;
          default:
          throw new ArgumentException("Invalid plot layer member: " + id.ToString());
        }
      }
    }
  }
}
