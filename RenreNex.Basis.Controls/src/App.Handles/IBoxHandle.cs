namespace App.Handles
{
    /// <summary>
    /// The handle of an elliptic shape: its placement and the area of its bounding box.
    /// </summary>
    public interface IBoxHandle : global::ConnectorDragging.ShapeHandle
    {
        global::App.Contracts.Matcher GetMatcher();
    }
}
