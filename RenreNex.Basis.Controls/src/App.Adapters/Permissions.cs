namespace App.Adapters
{
    /// <summary>
    /// Which settings of an axis frame a change touches: the four edges of its bounds, the
    /// spacing mode, the caption, the cardinality and the resolution. Flags: combine with |.
    /// </summary>
    /// <remarks>
    /// The enum's old member names (Read, Write, Execute...) were labels that no caller used; the
    /// frame's setters and comparers name the members below.
    /// </remarks>
    [System.Flags]
    public enum Permissions
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
        Spacing = 16,
        Caption = 32,
        Cardinality = 64,
        Resolution = 128,
        /// <summary>Horizontal = Left|Right: a change of the x extent.</summary>
        Horizontal = 3,
        /// <summary>Vertical = Top|Bottom: a change of the y extent.</summary>
        Vertical = 12,
        /// <summary>Bounds = all four edges.</summary>
        Bounds = 15,
        All = 255,
    }
}
