namespace Model
{
    /// <summary>
    /// The alignment of the text in a label.
    /// </summary>
    public enum Tool
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
