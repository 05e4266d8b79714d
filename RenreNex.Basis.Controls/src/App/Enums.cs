/*
 * Two int-backed enums: an off/on switch and three layer kinds.
 */
namespace App
{
  public enum ChangeKind : int
  {
    Off = 0,
    On = 1,
  }

  public enum LayerKind : int
  {
    Background = 0,
    Grid = 1,
    Data = 2,
  }
}
