namespace Contracts
{
    /// <summary>
    /// An element that owns connectors.
    /// </summary>
    public class ConnectorOwner
    {
    }
}
