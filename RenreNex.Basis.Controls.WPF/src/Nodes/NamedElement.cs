namespace Nodes;

/// <summary>
/// Represents an abstract base class for the named diagram nodes.
/// </summary>
public abstract class NamedElement : DiagramNodeBase
{
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="text">The node text being initialized.</param>
    public NamedElement(string text) : base(text)
    {
    }
}
