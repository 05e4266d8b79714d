using Interaction;

namespace Documents
{
  /// <summary>
  /// How a binding is drawn and edited: the attacher that draws it, the attacher that draws its
  /// grips, and whether it can be moved, resized and connected.
  /// </summary>
  public class BindingTraits
  {
    internal CanvasAttacher content;
    internal CanvasAttacher frame;
    internal bool movable;
    internal bool resizable;
    internal bool connectable;

    public BindingTraits(CanvasAttacher content, CanvasAttacher frame, bool movable, bool resizable, bool connectable)
    {
      this.content = content;
      this.frame = frame;
      this.movable = movable;
      this.resizable = resizable;
      this.connectable = connectable;
    }

    /// <summary>
    /// Gets the attacher that draws the element.
    /// </summary>
    public CanvasAttacher aj()
    {
      return this.content;
    }

    /// <summary>
    /// Gets the attacher that draws the grips of the element.
    /// </summary>
    public CanvasAttacher aK()
    {
      return this.frame;
    }

    /// <summary>
    /// Test whether the element can be moved.
    /// </summary>
    public bool ak()
    {
      return this.movable;
    }

    /// <summary>
    /// Test whether the element can be resized.
    /// </summary>
    public bool aL()
    {
      return this.resizable;
    }

    /// <summary>
    /// Test whether the element can be connected.
    /// </summary>
    public bool al()
    {
      return this.connectable;
    }
  }
}
