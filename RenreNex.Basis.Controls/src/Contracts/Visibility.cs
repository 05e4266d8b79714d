namespace Contracts
{
    /// <summary>
    /// The fault found in a stock and its flows when they are classified.
    /// </summary>
    public enum Visibility
    {
        None,
        AmbiguousOutflow,
        AmbiguousOverflow,
        AmbiguousLeakflow,
        UnderdefinedFlow,
        UnknownFlow,
        UnknownStock,
        NotSupportedStock
    }
}
