namespace Nodes;

/// <summary>
/// Represents an abstract base class for all reflection nodes.
/// </summary>
public abstract class ReflectionNodeBase : App.Elements.ReflectiveNode
{
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="refText">The reference text.</param>
    public ReflectionNodeBase(string refText) : base(refText)
    {
    }
}
