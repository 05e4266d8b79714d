namespace App.Elements;

/// <summary>
/// This is a base class for nodes.
/// </summary>
public abstract class NodeBase : global::App.Boundaries.ShapeNodeBase
{
    /// <summary>
    /// Creates a new node with a specified name.
    /// </summary>
    public NodeBase(string name)
        : base(name)
    {
    }
}
