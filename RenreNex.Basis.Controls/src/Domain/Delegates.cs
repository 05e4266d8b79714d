/*
 * Six delegate types for plot and chart notifications; the first two take an item or value source
 * with a style, the other four follow the sender-and-args event pattern.
 */
using App.Diagrams.Descriptors;
using App.Selection;
using Diagrams.Parameters;
namespace Domain
{
  public delegate void PlotClickHandler(ItemArgs item, DashStyle style);
  public delegate void PlotRenderHandler(ValueSource source, MarkerStyle style);
  public delegate void SeriesEventHandler(object sender, GridEventArgs e);
  public delegate void AxisEventHandler(object sender, AxisArgs e);
  public delegate void AnnotationEventHandler(object sender, LabelEventArgs e);
  public delegate void DataEventHandler(object sender, DataChangedArgs e);
}
