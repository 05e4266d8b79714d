namespace Abstractions
{
    /// <summary>
    /// A member of a rectangle that is about to change or has changed: its left edge, width,
    /// right or bottom edge, its position, its size, or its whole bounds.
    /// </summary>
    public enum Options
    {
        X,
        Width,
        Right,
        Bottom,
        Position,
        Size,
        Bounds
    }
}
