namespace Commands
{
    /// <summary>
    /// Normal is 0 and is therefore the default for an unset field.
    /// </summary>
    public enum DisplayMode
    {
        Normal = 0,
        Compact = 1,
    }
}
