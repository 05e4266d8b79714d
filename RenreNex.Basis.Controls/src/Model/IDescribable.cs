namespace Model
{
    /// <summary>
    /// A described kind of element that creates the elements of its kind.
    /// </summary>
    public interface IDescribable
    {
        string GetDescription();

        IShape CreateElement();
    }
}
