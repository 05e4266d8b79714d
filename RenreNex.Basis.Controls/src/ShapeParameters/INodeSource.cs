namespace ShapeParameters;

/// <summary>
/// Marks a node that is the source of the nodes that refer to it.
/// </summary>
public interface INodeSource
{
}
