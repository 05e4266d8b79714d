namespace Commands
{
    /// <summary>
    /// The settings a state list is made with; a host rebuilds its state when they are replaced.
    /// </summary>
    public sealed class ListSettings
    {
    }
}
