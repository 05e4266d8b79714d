using System;
namespace App
{
  ///<summary>
  /// A source of plot data.
  ///</summary>
  public interface IPlotSource
  {
    /// <summary>
    /// Returns the item holding the data to plot.
    /// </summary>
    PanelItem GetData();
  }

  ///<summary>
  /// An object that can be shown, hidden and notified.
  ///</summary>
  public interface INotifiable
  {
    /// <summary>
    /// Visibility state with the matching show and hide calls.
    /// </summary>
    bool IsVisible { get; }
    void Show();
    void Hide();
    event EventHandler HostChanging;
    event EventHandler HostChanged;
    event EventHandler OwnerChanged;
    event EventHandler SelectionChanged;
    event EventHandler Activated;
    /// <summary>
    /// These On methods let a caller raise the corresponding events.
    /// </summary>
    void OnHostChanging(EventArgs e);
    void OnHostChanged(EventArgs e);
    void OnActivated(EventArgs e);
    void OnOwnerChanged(EventArgs e);
  }

  ///<summary>
  /// A filter of panel items.
  ///</summary>
  public interface IPlotFilter
  {
    /// <summary>
    /// Returns true when the item should be kept.
    /// </summary>
    bool Accepts(PanelItem item);
  }
}
