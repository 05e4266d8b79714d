using Avalonia.Input;

namespace Interaction
{
  /// <summary>
  /// Process-wide holder for the standard cursors, so every control shares one instance of each.
  /// </summary>
  public static class CursorCache
  {
    internal static Cursor arrowCursor;
    internal static Cursor iBeamCursor;
    internal static Cursor waitCursor;
    internal static Cursor crossCursor;
    internal static Cursor upArrowCursor;
    internal static Cursor sizeWECursor;
    internal static Cursor sizeNSCursor;
    internal static Cursor handCursor;
    internal static int initState;

    /// <summary>
    /// Gets the arrow cursor.
    /// </summary>
    public static Cursor Arrow
    {
      get { return arrowCursor; }
    }

    /// <summary>
    /// Gets the text cursor.
    /// </summary>
    public static Cursor IBeam
    {
      get { return iBeamCursor; }
    }

    /// <summary>
    /// Gets the wait cursor.
    /// </summary>
    public static Cursor Wait
    {
      get { return waitCursor; }
    }

    /// <summary>
    /// Gets the cursor in the form of a crosshair.
    /// </summary>
    public static Cursor Cross
    {
      get { return crossCursor; }
    }

    /// <summary>
    /// Gets the up arrow cursor.
    /// </summary>
    public static Cursor UpArrow
    {
      get { return upArrowCursor; }
    }

    /// <summary>
    /// Gets the horizontal cursor.
    /// </summary>
    public static Cursor SizeWE
    {
      get { return sizeWECursor; }
    }

    /// <summary>
    /// Gets the vertical cursor.
    /// </summary>
    public static Cursor SizeNS
    {
      get { return sizeNSCursor; }
    }

    /// <summary>
    /// Gets the hand cursor.
    /// </summary>
    public static Cursor Hand
    {
      get { return handCursor; }
    }
  }
}
