namespace App.Handles
{
    /// <summary>
    /// The handle of a rectangular shape: its placement and its area.
    /// </summary>
    public interface IRectangleHandle : global::ConnectorDragging.ShapeHandle
    {
        global::App.Contracts.Matcher GetMatcher();
    }
}
