namespace Contracts
{
    /// <summary>
    /// An element whose properties are looked up by kind.
    /// </summary>
    public interface IDocumentIndex
    {
        object GetProperty(Mode mode);
    }
}
