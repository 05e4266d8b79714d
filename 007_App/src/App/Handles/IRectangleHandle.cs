namespace App.Handles
{
    /// <summary>
    /// The handle of a rectangular shape: its placement and its area.
    /// </summary>
    public interface IRectangleHandle : global::c.ShapeHandle
    {
        global::App.Contracts.Matcher GetMatcher();
    }
}
