namespace ConnectorDragging
{
    /// <summary>
    /// A handle to a shape's geometry: the point the shape is placed at.
    /// </summary>
    public interface ShapeHandle
    {
        App.Contracts.ElementSource GetSource();
    }
}
