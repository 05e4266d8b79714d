namespace Contracts
{
    /// <summary>
    /// A flow shape connected to a stock: the kind of the flow and the model behind it.
    /// </summary>
    public interface IShapeNode
    {
        Density FlowType { get; }

        object Model { get; }
    }
}
