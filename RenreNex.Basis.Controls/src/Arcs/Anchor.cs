namespace Arcs
{
    /// <summary>
    /// A changed member of an arc: its direction.
    /// </summary>
    public enum Anchor
    {
        A
    }

    /// <summary>
    /// Handles a change of a member of an arc.
    /// </summary>
    public delegate void PaintHandler(ArcSegment arc, Anchor member);
}
