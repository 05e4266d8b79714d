namespace ShapeParameters;

/// <summary>
/// A parameter of a shape that is about to change or has changed: its position, its size, the
/// radii of its corners, or all of them at once.
/// </summary>
public enum ShapeProperty
{
    X,
    Y,
    Width,
    Height,
    RadiusX,
    RadiusY,
    All
}
