/*
 * Stores an optional selected workspace behind two setters and publishes selected and cleared
 * events through explicit add and remove methods. The typed Selection setter raises the selected
 * event only when the value changes. The untyped SelectionValue maps null to None and an
 * EditorWorkspace to Some before going through the same setter. The cleared event fires only
 * through RaiseCleared, never from setting the selection.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;

namespace Interaction
{
  /// <summary>
  /// Holds the current selection and raises events when it changes or is cleared.
  /// </summary>
  public class SelectionHolder
  {
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> selectedEvent;
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> clearedEvent;
    internal FSharpOption<Editing.EditorWorkspace> selection;

    public SelectionHolder()
    {
      this.selectedEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
      this.clearedEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    }

    public FSharpOption<Editing.EditorWorkspace> Selection
    {
      get { return selection; }
      set
      {
        // None is null, so setting None twice raises nothing, and Some values compare by their
        // contents; assigning Some(w) twice raises the event once.
        if (!Equals(this.selection, value))
          {
            this.selection = value;
            this.selectedEvent.Trigger(this, EventArgs.Empty);
          }
      }
    }

    public object SelectionValue
    {
      get
      {
        var current = this.selection;
        if (current != null)
          {
            return current.Value;
          }

        return null;
      }
      set
      {
        FSharpOption<Editing.EditorWorkspace> option;

        if (value == null)
          {
            option = null;
          }
        else if (value is Editing.EditorWorkspace)
          {
            option = FSharpOption<Editing.EditorWorkspace>.Some((Editing.EditorWorkspace)value);
          }
        else
          {
            // Any value that is neither null nor an EditorWorkspace is rejected before the
            // selection is touched.
            throw new Exception("Expected the node factory");
          }

        this.Selection = option;
      }
    }

    public void AddSelectedHandler(EventHandler<EventArgs> handler)
    {
      this.selectedEvent.Publish.AddHandler(handler);
    }

    public void RemoveSelectedHandler(EventHandler<EventArgs> handler)
    {
      this.selectedEvent.Publish.RemoveHandler(handler);
    }

    public void AddClearedHandler(EventHandler<EventArgs> handler)
    {
      this.clearedEvent.Publish.AddHandler(handler);
    }

    public void RemoveClearedHandler(EventHandler<EventArgs> handler)
    {
      this.clearedEvent.Publish.RemoveHandler(handler);
    }

    public void RaiseCleared()
    {
      this.clearedEvent.Trigger(this, EventArgs.Empty);
    }
  }
}
