namespace Model
{
    /// <summary>
    /// A changed member of a shape.
    /// </summary>
    public enum Placement
    {
        Shape,
        Bordered,
        BorderWidth,
        Expression,
        Rotation,
        Filled,
        LabelExpression,
        Orientation,
        BorderBrush,
        BorderDash,
        FillBrush,
        FillOpacity,
        A = Shape,
        a = Bordered,
        b = BorderWidth,
        c = Filled
    }

    /// <summary>
    /// Handles a change of a member of a shape.
    /// </summary>
    public delegate void ScrollHandler(Flows.ShapeElement shape, Placement member);
}
