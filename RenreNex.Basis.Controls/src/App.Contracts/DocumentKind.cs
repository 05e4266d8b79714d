namespace App.Contracts
{
    /// <summary>
    /// The kind of change a document is opened for; its name is the document's name.
    /// </summary>
    public enum DocumentKind
    {
        Added,
        Removed
    }
}
