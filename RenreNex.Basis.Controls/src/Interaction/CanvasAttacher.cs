using System;
using Avalonia.Controls;
using Microsoft.FSharp.Core;

namespace Interaction
{
  /// <summary>
  /// Draws something on a canvas; disposing the result takes it off again.
  /// </summary>
  public class CanvasAttacher : FSharpFunc<Canvas, IDisposable>
  {
    internal FSharpFunc<Canvas, IDisposable> inner;

    public CanvasAttacher(FSharpFunc<Canvas, IDisposable> inner)
    {
      this.inner = inner;
    }

    public override IDisposable Invoke(Canvas canvas)
    {
      return this.inner.Invoke(canvas);
    }
  }

  /// <summary>
  /// A builder of visuals that attaches them to a canvas.
  /// </summary>
  public class CanvasHandler
  {
    public FSharpFunc<Canvas, IDisposable> Attach;

    public CanvasHandler(FSharpFunc<Canvas, IDisposable> attach)
    {
      this.Attach = attach;
    }
  }

  /// <summary>
  /// The zoom of a view.
  /// </summary>
  /// <summary>
  /// The scale at which a view shows its canvas; 1 shows it at its size.
  /// </summary>
  public class ZoomState
  {
    internal double scale = 1.0;

    public event EventHandler Changed;

    public double Scale
    {
      get { return this.scale; }
      set
      {
        if (this.scale != value)
          {
            this.scale = value;
            this.Changed?.Invoke(this, EventArgs.Empty);
          }
      }
    }
  }

  /// <summary>
  /// Where an element is put: at a point, wherever there is room, or nowhere.
  /// </summary>
  public abstract class Placement
  {
    public sealed class Point : Placement
    {
      public Point(double x, double y)
      {
        this.X = x;
        this.Y = y;
      }

      public double X { get; }

      public double Y { get; }
    }

    public sealed class Auto : Placement
    {
    }

    public sealed class Hidden : Placement
    {
    }
  }

  /// <summary>
  /// Walks the canvas models of a store.
  /// </summary>
  internal sealed class NodeEnumerator
  {
    internal System.Collections.Generic.IEnumerator<CanvasEntries.EntryHandle> inner;

    internal NodeEnumerator(System.Collections.Generic.IEnumerator<CanvasEntries.EntryHandle> inner)
    {
      this.inner = inner;
    }

    internal bool MoveNext()
    {
      return this.inner.MoveNext();
    }

    internal CanvasEntries.EntryHandle Current
    {
      get { return this.inner.Current; }
    }
  }
}
