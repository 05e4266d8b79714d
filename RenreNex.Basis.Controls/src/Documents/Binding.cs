namespace Documents
{
  /// <summary>
  /// An entry that is shown on the canvas: its canvas model, the wrapper that takes its pointer
  /// and key input, and the traits that say how it is drawn and edited.
  /// </summary>
  public interface Binding
  {
    Handles.ElementWrapper Wrapper();

    CanvasEntries.EntryHandle Handle();

    BindingTraits BK();
  }

  /// <summary>
  /// Gives the element that a canvas model or a frame belongs to.
  /// </summary>
  public interface ElementAccessor
  {
    object Element();
  }
}
