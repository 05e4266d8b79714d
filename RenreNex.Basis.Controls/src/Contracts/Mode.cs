namespace Contracts
{
    /// <summary>
    /// A property of a document index: the shapes it holds, or its forward or backward
    /// neighbours.
    /// </summary>
    public enum Mode
    {
        Shapeless,
        Forward,
        Backward
    }
}
