using System;
using Avalonia.Input;
using Documents;
using Editing;
using Frames;
using Interaction;
using Microsoft.FSharp.Control;

namespace Handles
{
  /// <summary>
  /// Takes the pointer and key input of one element on the canvas. A pending element follows the
  /// pointer until a release places it; a placed element is selected by a press and moved by a
  /// drag. Highlight, capture and cursor changes are reported by their events.
  /// </summary>
  public class ElementWrapper
  {
    internal Binding owner;
    internal bool highlighted;
    internal bool pressed;
    internal Cursor cursor;
    internal IPointer capture;
    internal double lastX;
    internal double lastY;
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> hoverChanged = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> captureChanged = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> cursorChanged = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

    public ElementWrapper(Binding owner)
    {
      this.owner = owner;
    }

    /// <summary>
    /// Gets the element that owns the wrapper.
    /// </summary>
    public object Element()
    {
      return this.owner;
    }

    public bool IsHighlighted
    {
      get { return highlighted; }
    }

    public Cursor Cursor
    {
      get { return cursor; }
      set
      {
        if (!ReferenceEquals(this.cursor, value))
          {
            this.cursor = value;
            this.cursorChanged.Trigger(this, EventArgs.Empty);
          }
      }
    }

    /// <summary>
    /// Gets the pointer that the element captured, or null.
    /// </summary>
    public IPointer Capture
    {
      get { return capture; }
    }

    public void SetHighlighted(bool value)
    {
      if (this.highlighted != value)
        {
          this.highlighted = value;
          this.hoverChanged.Trigger(this, EventArgs.Empty);
        }
    }

    public void SetPressed(bool value)
    {
      this.pressed = value;
      if (!value)
        {
          this.SetCapture(null);
        }
    }

    internal void SetCapture(IPointer pointer)
    {
      if (!ReferenceEquals(this.capture, pointer))
        {
          this.capture = pointer;
          this.captureChanged.Trigger(this, EventArgs.Empty);
        }
    }

    public virtual void PointerEnter(PointerBase args)
    {
      this.SetHighlighted(true);
    }

    public virtual void PointerLeave(PointerBase args)
    {
      this.SetHighlighted(false);
    }

    /// <summary>
    /// A pending element is put at the pointer; a placed one is selected and starts a drag. As
    /// with the presses of the canvas, a press selects an element alone unless Shift adds it.
    /// </summary>
    public virtual void PointerPress(PointerState state)
    {
      EntryBase entry = this.owner as EntryBase;
      FrameModel frame = this.owner.Handle() as FrameModel;
      double x = Snapping.Snap(state.PointX, state.pointerArgs);
      double y = Snapping.Snap(state.PointY, state.pointerArgs);
      if (entry != null && entry.IsPending())
        {
          if (frame != null)
            {
              frame.SetBounds(x, y, frame.Width(), frame.Height());
            }
        }
      else
        {
          if (entry != null && !entry.IsSelected())
            {
              if ((state.pointerArgs.KeyModifiers & KeyModifiers.Shift) != KeyModifiers.Shift && entry.Document() != null)
                {
                  entry.Document().Value.Selection().Clear();
                }

              entry.SetSelected(true);
            }

          this.pressed = true;
          this.SetCapture(state.pointerArgs.Pointer);
        }

      this.lastX = x;
      this.lastY = y;
      state.eventArgs.Handled = true;
    }

    /// <summary>
    /// A pending element follows the pointer; a pressed one moves by the snapped distance.
    /// </summary>
    public virtual void PointerMove(PointerState state)
    {
      EntryBase entry = this.owner as EntryBase;
      FrameModel frame = this.owner.Handle() as FrameModel;
      double x = Snapping.Snap(state.PointX, state.pointerArgs);
      double y = Snapping.Snap(state.PointY, state.pointerArgs);
      if (frame != null && entry != null && entry.IsPending())
        {
          frame.SetBounds(x, y, frame.Width(), frame.Height());
          state.eventArgs.Handled = true;
        }
      else if (frame != null && this.pressed && this.owner.BK().ak())
        {
          frame.MoveBy(x - this.lastX, y - this.lastY);
          state.eventArgs.Handled = true;
        }

      this.lastX = x;
      this.lastY = y;
    }

    /// <summary>
    /// A release places a pending element and ends the drag of a pressed one.
    /// </summary>
    public virtual void PointerRelease(PointerState state)
    {
      EntryBase entry = this.owner as EntryBase;
      if (entry != null && entry.IsPending())
        {
          state.eventArgs.Handled = true;
          entry.Complete();
        }
      else if (this.pressed)
        {
          this.SetPressed(false);
          if (entry != null && entry.Document() != null)
            {
              entry.Document().Value.Changes().Flush();
            }

          state.eventArgs.Handled = true;
        }
    }

    public virtual void PointerOver(PointerBase args)
    {
      this.SetHighlighted(true);
    }

    public virtual void PointerDrop(PointerBase args)
    {
      this.SetHighlighted(false);
    }

    public virtual void KeyDown(KeyContext key)
    {
    }

    public virtual void KeyUp(KeyContext key)
    {
    }
  }

  /// <summary>
  /// Wraps an element that is attached to or detached from the layers of a workflow.
  /// </summary>
  public class ItemWrapper
  {
    internal Binding binding;

    public ItemWrapper(Binding binding)
    {
      this.binding = binding;
    }
  }
}
