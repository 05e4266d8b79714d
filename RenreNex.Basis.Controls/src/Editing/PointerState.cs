using System;
using Avalonia;
using Avalonia.Input;
using Interaction;

namespace Editing
{
  /// <summary>
  /// Represents information about the current mouse and keyboard state.
  /// </summary>
  public class PointerState : PointerBase
  {
    internal PointerEventArgs pointerArgs;
    /// <summary>
    /// The pointer properties are read lazily, only once the first button query needs them.
    /// </summary>
    internal Lazy<PointerPointProperties> pointerProperties;

    public PointerState(PointerEventArgs e, OverlayCanvas overlay)
      : base(e, overlay)
    {
      this.pointerArgs = e;
      this.pointerProperties = new Lazy<PointerPointProperties>(() => new InteractionHelpers.PointerPropertiesGetter(this, overlay).Invoke(null));
    }

    /// <summary>
    /// Gets the horizontal position of the mouse pointer.
    /// </summary>
    public double PointX
    {
      get { return go.A(); }
    }

    /// <summary>
    /// Gets the vertical position of the mouse pointer.
    /// </summary>
    public double PointY
    {
      get { return go.a(); }
    }

    /// <summary>
    /// Test whether no mouse button is pressed.
    /// </summary>
    public bool NoButtonPressed
    {
      get { return !this.LeftButtonDown && !this.RightButtonDown && !this.MiddleButtonDown; }
    }

    /// <summary>
    /// Test whether the left mouse button is pressed.
    /// </summary>
    public bool LeftButtonDown
    {
      get { return pointerProperties.Value.IsLeftButtonPressed; }
    }

    /// <summary>
    /// Test whether the right mouse button is pressed.
    /// </summary>
    public bool RightButtonDown
    {
      get { return pointerProperties.Value.IsRightButtonPressed; }
    }

    /// <summary>
    /// Test whether the middle mouse button is pressed.
    /// </summary>
    public bool MiddleButtonDown
    {
      get { return pointerProperties.Value.IsMiddleButtonPressed; }
    }

    /// <summary>
    /// Test whether the Ctrl key is pressed.
    /// </summary>
    public bool ControlPressed
    {
      // HasFlag tests a single modifier, so this stays true when other modifiers are held as well.
      get { return pointerArgs.KeyModifiers.HasFlag(KeyModifiers.Control); }
    }

    /// <summary>
    /// Test whether the Alt key is pressed.
    /// </summary>
    public bool AltPressed
    {
      get { return pointerArgs.KeyModifiers.HasFlag(KeyModifiers.Alt); }
    }

    /// <summary>
    /// Test whether the Shift key is pressed.
    /// </summary>
    public bool ShiftPressed
    {
      get { return pointerArgs.KeyModifiers.HasFlag(KeyModifiers.Shift); }
    }
  }
}
