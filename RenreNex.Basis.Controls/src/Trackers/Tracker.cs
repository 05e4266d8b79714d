using System;
using Documents;

namespace Trackers
{
  /// <summary>
  /// Marks its document modified on each change of the entries or of their layout, while it is
  /// started.
  /// </summary>
  public class Tracker
  {
    internal Document document;
    internal EventHandler<EventArgs> itemsHandler;
    internal EventHandler<EventArgs> layoutHandler;

    public Tracker(Document document)
    {
      this.document = document;
    }

    /// <summary>
    /// Starts tracking the changes of the entries.
    /// </summary>
    public void ab()
    {
      if (this.itemsHandler == null)
        {
          this.itemsHandler = (sender, e) => this.document.SetModified(true);
          this.document.AddItemsHandler(this.itemsHandler);
        }
    }

    /// <summary>
    /// Starts tracking the changes of the layout.
    /// </summary>
    public void aC()
    {
      if (this.layoutHandler == null)
        {
          this.layoutHandler = (sender, e) => this.document.SetModified(true);
          this.document.AddLayoutHandler(this.layoutHandler);
        }
    }

    /// <summary>
    /// Stops tracking the changes of the entries.
    /// </summary>
    public void ac()
    {
      if (this.itemsHandler != null)
        {
          this.document.RemoveItemsHandler(this.itemsHandler);
          this.itemsHandler = null;
        }
    }

    /// <summary>
    /// Stops tracking the changes of the layout.
    /// </summary>
    public void aD()
    {
      if (this.layoutHandler != null)
        {
          this.document.RemoveLayoutHandler(this.layoutHandler);
          this.layoutHandler = null;
        }
    }
  }
}
