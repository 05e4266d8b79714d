namespace Commands
{
    /// <summary>
    /// Interactive is 0 and is therefore the default for an unset field.
    /// </summary>
    public enum RunMode
    {
        Interactive = 0,
        Batch = 1,
    }
}
