namespace App.Layout
{
    /// <summary>
    /// A changed member of a curve.
    /// </summary>
    public enum Weight
    {
        Flag,
        Count,
        Style,
        Color,
        Closed,
        Smooth,
        Points,
        a = Count,
        C = Closed,
        c = Smooth
    }

    /// <summary>
    /// Handles a change of a member of a curve.
    /// </summary>
    public delegate void LayoutHandler(CurveShape shape, Weight member);
}
