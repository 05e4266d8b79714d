using Collections;
namespace Commands
{
  ///<summary>
  /// Provides a graphic style.
  ///</summary>
  public interface IStyleProvider
  {
    /// <summary>
    /// Returns the style to apply when drawing.
    /// </summary>
    IGraphicStyle GetStyle();
  }
}
