/*
 * Contracts for chart data. They cover a plot item collection keyed by Alignment, an axis provider
 * exposing primary and secondary chart elements, and a plot series with layout, style and many
 * plain EventHandler notifications. A chart element links back to its provider. IAxisProvider and
 * IChartElement both extend IBindingSource, and IChartElement also extends TextStyle, which must
 * therefore be an interface.
 */
using System;
using Collections;
using Diagrams.Styles;
using Flows;
namespace Domain
{
  ///<summary>
  /// A collection of plot items.
  ///</summary>
  public interface IPlotItemCollection
  {
    event AnnotationEventHandler ItemAdded;
    event AnnotationEventHandler ItemRemoved;
    /// <summary>
    /// Returns one ItemStyle per alignment key; Contains and IsValid test a key separately from
    /// this lookup.
    /// </summary>
    ItemStyle this[Alignment key] { get; }
    event AnnotationEventHandler ItemChanged;
    event AnnotationEventHandler ItemMoved;
    bool Contains(Alignment key);
    bool IsValid(Alignment key);
  }

  ///<summary>
  /// Provides the chart axes.
  ///</summary>
  public interface IAxisProvider : IBindingSource
  {
    /// <summary>
    /// Both axes are read-only here and are typed as IChartElement.
    /// </summary>
    IChartElement Primary { get; }
    IChartElement Secondary { get; }
  }

  ///<summary>
  /// A plot series.
  ///</summary>
  public interface IPlotSeries
  {
    Reservoir Layout { get; }
    bool Visible { get; set; }
    bool Enabled { get; set; }
    int Order { get; set; }
    int Width { get; set; }
    bool Filled { get; set; }
    bool Smooth { get; set; }
    /// <summary>
    /// Alignment and Anchor share the TextAlignment2 type, with Top, Middle, Bottom and Baseline.
    /// </summary>
    TextAlignment2 Alignment { get; set; }
    TextAlignment2 Anchor { get; set; }
    Stock Border { get; }
    Stock Fill { get; }
    bool Locked { get; set; }
    bool Hidden { get; set; }
    event EventHandler Resized;
    event EventHandler Moved;
    event EventHandler Selected;
    event EventHandler Hovered;
    event EventHandler Clicked;
    event EventHandler Dragged;
    event EventHandler Focused;
    event EventHandler Blurred;
    event EventHandler Loaded;
    event EventHandler Unloaded;
    event EventHandler Updated;
    event EventHandler Painted;
    event EventHandler Measured;
    event EventHandler Scrolled;
    event EventHandler Zoomed;
    event EventHandler Pressed;
    event EventHandler Released;
    event EventHandler Entered;
    event EventHandler Exited;
    event EventHandler Edited;
    event EventHandler Saved;
    event EventHandler Reset;
    event EventHandler Renamed;
    event EventHandler Sorted;
    event EventHandler Filtered;
    event EventHandler Grouped;
    event EventHandler Split;
    event EventHandler Merged;
  }

  ///<summary>
  /// A chart element.
  ///</summary>
  public interface IChartElement : TextStyle, IBindingSource
  {
    /// <summary>
    /// Provider leads back to an IAxisProvider whose Primary and Secondary are themselves
    /// IChartElement, so the two interfaces refer to each other.
    /// </summary>
    IAxisProvider Provider { get; }
    int Index { get; set; }
    bool Active { get; set; }
    bool Dirty { get; set; }
    /// <summary>
    /// Axis events use AxisEventHandler with AxisArgs, while DataChanged uses DataEventHandler with
    /// DataChangedArgs.
    /// </summary>
    event AxisEventHandler AxisChanged;
    event AxisEventHandler AxisMoved;
    TextAlignment2 Position { get; set; }
    event DataEventHandler DataChanged;
    bool IsSelected { get; set; }
    bool IsLocked { get; set; }
    event AxisEventHandler AxisAdded;
    event AxisEventHandler AxisRemoved;
  }
}
