using System;
using Avalonia;
using Avalonia.Input;

namespace Interaction
{
  /// <summary>
  /// The arguments of a pointer event passed to the elements and the pointer handlers.
  /// </summary>
  public class PointerBase
  {
    internal PointerEventArgs eventArgs;
    internal PointerLocation go;

    public PointerBase(PointerEventArgs e)
    {
      this.eventArgs = e;
    }

    internal PointerBase(PointerEventArgs e, Visual relativeTo)
    {
      this.eventArgs = e;
      this.go = new PointerLocation(e, relativeTo);
    }
  }

  /// <summary>
  /// The position of the pointer relative to a visual, read once on first use.
  /// </summary>
  internal sealed class PointerLocation
  {
    internal Lazy<Point> position;

    internal PointerLocation(PointerEventArgs e, Visual relativeTo)
    {
      this.position = new Lazy<Point>(() => e.GetPosition(relativeTo));
    }

    /// <summary>
    /// Gets the horizontal position.
    /// </summary>
    internal double A()
    {
      return this.position.Value.X;
    }

    /// <summary>
    /// Gets the vertical position.
    /// </summary>
    internal double a()
    {
      return this.position.Value.Y;
    }
  }

  /// <summary>
  /// The arguments of a key event passed to the elements and the pointer handlers.
  /// </summary>
  public class KeyContext
  {
    internal Avalonia.Interactivity.RoutedEventArgs eventArgs;
    internal KeyEventArgs keyArgs;
    internal OverlayCanvas overlay;

    public KeyContext(KeyEventArgs e, OverlayCanvas overlay)
    {
      this.eventArgs = e;
      this.keyArgs = e;
      this.overlay = overlay;
    }
  }

  /// <summary>
  /// Takes the pointer and key input of the canvas, one handler passing it on to the next.
  /// </summary>
  public interface PointerHandler
  {
    void PointerEnter(PointerBase args);

    void PointerLeave(PointerBase args);

    void PointerPress(Editing.PointerState state);

    void PointerMove(Editing.PointerState state);

    void PointerRelease(Editing.PointerState state);

    void PointerOver(PointerBase args);

    void PointerDrop(PointerBase args);

    void KeyDown(KeyContext key);

    void KeyUp(KeyContext key);
  }
}
