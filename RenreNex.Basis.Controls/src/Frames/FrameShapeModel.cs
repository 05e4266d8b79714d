/*
 * Adds an outline kind, fill, stroke, thickness and dash to the frame model. Each setter stores
 * its value, fires its own event and then calls OnChanged, in that order. A setter does not
 * compare with the old value, so it fires on every call. ShapeKind has exactly two public
 * instances, Rectangle and Ellipse, because its constructor is internal. Snapping rounds a canvas
 * position to a 10-unit grid unless Alt is held.
 */
using System;
using Avalonia.Collections;
using Avalonia.Media;
using Microsoft.FSharp.Control;

namespace Frames
{
  /// <summary>
  /// The canvas model of an element drawn as an outline shape: its kind, fill and stroke.
  /// </summary>
  public class FrameShapeModel : FrameModel
  {
    internal ShapeKind kind;
    internal IBrush fill;
    internal IBrush stroke;
    /// <summary>
    /// The thickness starts at 1.
    /// </summary>
    internal double strokeThickness = 1.0;
    /// <summary>
    /// The dash stays null until SetStrokeDash is called, so StrokeDash() can return null.
    /// </summary>
    internal AvaloniaList<double> strokeDash;
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> kindEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> fillEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> strokeEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> thicknessEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs> dashEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

    public FrameShapeModel(object element, ShapeKind kind, double left, double top, double width, double height)
      : base(element, left, top, width, height)
    {
      this.kind = kind;
      // A new shape is drawn white with a black outline.
      this.fill = Brushes.White;
      this.stroke = Brushes.Black;
    }

    public ShapeKind ShapeKind()
    {
      return this.kind;
    }

    public IBrush Fill()
    {
      return this.fill;
    }

    public IBrush Stroke()
    {
      return this.stroke;
    }

    public double StrokeThickness()
    {
      return this.strokeThickness;
    }

    public AvaloniaList<double> StrokeDash()
    {
      return this.strokeDash;
    }

    public void SetFill(IBrush value)
    {
      // Setting the same brush again still fires FillChanged and OnChanged.
      this.fill = value;
      this.fillEvent.Trigger(this, EventArgs.Empty);
      // The fill event fires before the general change notice, so its listeners run first.
      this.OnChanged();
    }

    public void SetStroke(IBrush value)
    {
      this.stroke = value;
      this.strokeEvent.Trigger(this, EventArgs.Empty);
      this.OnChanged();
    }

    public void SetStrokeDash(AvaloniaList<double> value)
    {
      this.strokeDash = value;
      this.dashEvent.Trigger(this, EventArgs.Empty);
      this.OnChanged();
    }

    public IObservable<EventArgs> ShapeKindChanged()
    {
      return this.kindEvent.Publish;
    }

    public IObservable<EventArgs> FillChanged()
    {
      return this.fillEvent.Publish;
    }

    public IObservable<EventArgs> StrokeChanged()
    {
      return this.strokeEvent.Publish;
    }

    public IObservable<EventArgs> StrokeThicknessChanged()
    {
      return this.thicknessEvent.Publish;
    }

    public IObservable<EventArgs> StrokeDashChanged()
    {
      return this.dashEvent.Publish;
    }
  }

  /// <summary>
  /// The kind of outline of a shape; code 1 is an ellipse, any other code a rectangle.
  /// </summary>
  public sealed class ShapeKind
  {
    /// <summary>
    /// The constructor is internal, so other assemblies can only use these two instances; Code()
    /// tells them apart.
    /// </summary>
    public static readonly ShapeKind Rectangle = new ShapeKind(0);
    public static readonly ShapeKind Ellipse = new ShapeKind(1);

    internal int code;

    internal ShapeKind(int code)
    {
      this.code = code;
    }

    public int Code()
    {
      return this.code;
    }
  }

  /// <summary>
  /// Snaps positions of the canvas to its grid; with Alt held the position is kept as it is.
  /// </summary>
  public static class Snapping
  {
    public const double Grid = 10.0;

    public static double Snap(double value, Avalonia.Input.PointerEventArgs e)
    {
      // The test is bitwise, so holding Alt together with Shift or Control also skips snapping.
      if ((e.KeyModifiers & Avalonia.Input.KeyModifiers.Alt) == Avalonia.Input.KeyModifiers.Alt)
        {
          return value;
        }

      // For example, 23 gives 2.3, which rounds to 2 and returns 20. Math.Round rounds halves to
      // even, so 25 gives 20 and 35 gives 40.
      return Math.Round(value / Grid) * Grid;
    }
  }
}
