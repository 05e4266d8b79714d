namespace Core
{
    /// <summary>
    /// ReadWrite 3 equals Read|Write, but this enum is not Flags.
    /// </summary>
    public enum BufferMode
    {
        None = 0,
        Read = 1,
        Write = 2,
        ReadWrite = 3,
        Append = 4,
        Truncate = 5,
        Shared = 6,
        Exclusive = 7,
    }

}
