namespace SfmElements
{
    /// <summary>
    /// The data of a change of an item of a list.
    /// </summary>
    public class SourceBase : Model.ChildChange
    {
    }
}
