namespace Model
{
    /// <summary>
    /// The kind of the outline of a shape.
    /// </summary>
    public enum Margin
    {
        Rectangle,
        Ellipse,
        A = Rectangle,
        a = Ellipse
    }
}
