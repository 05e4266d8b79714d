namespace App.Elements;

/// <summary>
/// Represents a common abstract base class for all reflective nodes.
/// </summary>
public abstract class ReflectiveNode : ReferenceNode
{
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="text">The node text being initialized.</param>
    public ReflectiveNode(string text) : base(text)
    {
    }

    /// <inheritdoc/>
    public override bool IsReflective() => true;
}
