namespace Factories
{
    /// <summary>
    /// An element whose text is shown as a label.
    /// </summary>
    public interface ILabelTextSource
    {
        string GetText();
    }
}
