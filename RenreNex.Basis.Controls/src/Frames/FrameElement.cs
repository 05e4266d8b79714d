using Avalonia.Input;
using Documents;
using Handles;
using Interaction;

namespace Frames
{
  /// <summary>
  /// An element drawn as an outline shape: it is moved and resized on the canvas, and shows its
  /// grips while it is selected.
  /// </summary>
  public class FrameElement : EntryBase, Binding
  {
    internal string id;
    internal FrameShapeModel handle;
    internal ElementWrapper wrapper;
    internal BindingTraits traits;

    public FrameElement(string id, ShapeKind kind, double width, double height)
    {
      this.id = id;
      this.handle = new FrameShapeModel(this, kind, 0.0, 0.0, width, height);
      this.wrapper = new ElementWrapper(this);
      this.wrapper.Cursor = new Cursor(StandardCursorType.SizeAll);
      this.traits = new BindingTraits(new CanvasAttacher(new CanvasDrawing.ShapeSubscriptionFactory(this.handle)), new CanvasAttacher(new CanvasDrawing.HandleFrameFactory(this.handle)), true, true, false);
    }

    public ElementWrapper Wrapper()
    {
      return this.wrapper;
    }

    public CanvasEntries.EntryHandle Handle()
    {
      return this.handle;
    }

    public BindingTraits BK()
    {
      return this.traits;
    }

    /// <summary>
    /// The grips make the second view of the element.
    /// </summary>
    public override bool SupportsClose()
    {
      return true;
    }
  }
}
