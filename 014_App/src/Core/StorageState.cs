namespace Core
{
    /// <summary>
    /// Values pair an in-progress state with the finished state after it; Failed is 12.
    /// </summary>
    public enum StorageState
    {
        None = 0,
        Created = 1,
        Opening = 2,
        Opened = 3,
        Loading = 4,
        Loaded = 5,
        Saving = 6,
        Saved = 7,
        Closing = 8,
        Closed = 9,
        Deleting = 10,
        Deleted = 11,
        Failed = 12,
    }
}
