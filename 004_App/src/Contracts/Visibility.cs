namespace Contracts
{
    /// <summary>
    /// The fault found when the flows of a stock are classified.
    /// </summary>
    public enum Visibility
    {
        None,
        AmbiguousOutflow,
        AmbiguousOverflow,
        AmbiguousLeakflow,
        UnknownFlow
    }
}
