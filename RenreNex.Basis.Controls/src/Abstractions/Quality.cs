namespace Abstractions
{
    /// <summary>
    /// The kind of a change in a collection.
    /// </summary>
    public enum Quality
    {
        Reset,
        Add,
        Remove,
        High
    }
}
