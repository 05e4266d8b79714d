namespace App.Adapters
{
    /// <summary>
    /// X is 0 and is the default.
    /// </summary>
    public enum Priority
    {
        X = 0,
        Y = 1,
    }
}
