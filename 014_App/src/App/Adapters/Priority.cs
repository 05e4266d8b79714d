namespace App.Adapters
{
    /// <summary>
    /// Normal is 0 and is the default.
    /// </summary>
    public enum Priority
    {
        Normal = 0,
        High = 1,
    }
}
