using System;
using System.Collections.Generic;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Documents
{
  /// <summary>
  /// An entry of a document. A new entry is pending until its placement completes; it reports
  /// when it joins a document (enabled), leaves it (disabled) and completes.
  /// </summary>
  public abstract class EntryBase
  {
    internal FSharpOption<Document> document;
    internal bool pending = true;
    internal Dictionary<object, object> properties = new Dictionary<object, object>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> completedEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> enabledEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> disabledEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> selectedEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

    /// <summary>
    /// Gets the document that holds the entry, or None.
    /// </summary>
    public FSharpOption<Document> Document()
    {
      return this.document;
    }

    /// <summary>
    /// Test whether the placement of the entry has not completed yet.
    /// </summary>
    public bool IsPending()
    {
      return this.pending;
    }

    public IDelegateEvent<EventHandler<EventArgs>> CompletedEvent()
    {
      return this.completedEvent.Publish;
    }

    public IDelegateEvent<EventHandler<EventArgs>> EnabledEvent()
    {
      return this.enabledEvent.Publish;
    }

    public IDelegateEvent<EventHandler<EventArgs>> DisabledEvent()
    {
      return this.disabledEvent.Publish;
    }

    /// <summary>
    /// Gets the event raised when the entry is selected or unselected.
    /// </summary>
    public IEvent<EventHandler<EventArgs>, EventArgs> SelectedChanged()
    {
      return this.selectedEvent.Publish;
    }

    /// <summary>
    /// Gets the values that the views keep with the entry.
    /// </summary>
    public IDictionary<object, object> Properties()
    {
      return this.properties;
    }

    /// <summary>
    /// Test whether the entry belongs to the selection of its document.
    /// </summary>
    public bool IsSelected()
    {
      return this.document != null && this.document.Value.Selection().Contains(this);
    }

    /// <summary>
    /// Selects or unselects the entry. An entry outside a document cannot be selected.
    /// </summary>
    public void SetSelected(bool selected)
    {
      if (this.document == null || selected == this.IsSelected())
        {
          return;
        }

      if (selected)
        {
          this.document.Value.Selection().Add(this);
        }
      else
        {
          this.document.Value.Selection().Remove(this);
        }

      this.selectedEvent.Trigger(this, EventArgs.Empty);
    }

    /// <summary>
    /// Test whether the entry has a second, closing view beside its open view.
    /// </summary>
    public virtual bool SupportsClose()
    {
      return false;
    }

    /// <summary>
    /// Ends the placement of the entry.
    /// </summary>
    public void Complete()
    {
      if (this.pending)
        {
          this.pending = false;
          this.completedEvent.Trigger(this, EventArgs.Empty);
        }
    }
  }
}
