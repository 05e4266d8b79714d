namespace Model
{
    /// <summary>
    /// A changed member of a polygon.
    /// </summary>
    public enum Pivot
    {
        Geometry,
        Closed,
        Sides,
        Smoothing,
        SelectedVertex,
        PointCollection,
        InteriorWeight,
        ExteriorWeight
    }

    /// <summary>
    /// Handles a change of a member of a polygon.
    /// </summary>
    public delegate void ZoomHandler(Flows.PolygonFigure figure, Pivot member);
}
