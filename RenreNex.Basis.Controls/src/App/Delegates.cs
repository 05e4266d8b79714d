/*
 * Declares handler delegate types that each pair a sender object with one event-argument type, so
 * an event declared with one of them passes only that argument type to its subscribers.
 */
using App.Tabs;
namespace App
{
  /// <summary>
  /// Handlers for change notifications, each with its own event argument type.
  /// </summary>
  public delegate void LayerChangedHandler(object sender, ControlEventArgs e);
  public delegate void SeriesChangedHandler(object sender, ProjectPopupEventArgs e);
  /// <summary>
  /// This and ItemChangedHandler take the same ItemEventArgs, so one method with that signature can
  /// subscribe to events of either type.
  /// </summary>
  public delegate void StyleChangedHandler(object sender, ItemEventArgs e);
  public delegate void TemplateChangedHandler(object sender, TemplateEventArgs e);
  public delegate void AxisChangedHandler(object sender, LexemeSetEventArgs e);
  public delegate void LegendChangedHandler(object sender, LexemeEventArgs e);
  public delegate void ItemChangedHandler(object sender, ItemEventArgs e);
  public delegate void ViewChangedHandler(object sender, FileEntryIndexEventArgs e);
  public delegate void NoteChangedHandler(object sender, FileEntryReplacedEventArgs e);
}
