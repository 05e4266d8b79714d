namespace Arcs
{
    /// <summary>
    /// The data of a request for an item of a list.
    /// </summary>
    public class ArcBase : Model.ItemRequestArgs
    {
    }
}
