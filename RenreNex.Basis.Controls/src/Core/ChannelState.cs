namespace Core
{
    /// <summary>
    /// The kinds of style a diagram element carries; each style map gives them its own slots.
    /// </summary>
    public enum ChannelState
    {
        FontName = 0,
        FontSize = 1,
        FontBold = 2,
        FontItalic = 3,
        FontUnderline = 4,
        FontColor = 5,
        ArrowHead = 6,
        ArrowSize = 7,
        ArrowFill = 8,
        LoopDirection = 9,
        FillColor = 10,
        HorizontalAlignment = 11,
        VerticalAlignment = 12,
        LineColor = 13,
        LineWidth = 14,
        LineStyle = 15,
        Shadow = 16,
    }
}
