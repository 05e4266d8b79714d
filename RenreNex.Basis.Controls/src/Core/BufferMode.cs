namespace Core
{
    /// <summary>
    /// The template kinds, one slot each in Template.Default.
    /// </summary>
    public enum BufferMode
    {
        None = 0,
        Line = 1,
        Block = 2,
        Full = 3,
        Auto = 4,
        Manual = 5,
        Shared = 6,
        Exclusive = 7,
    }

}
