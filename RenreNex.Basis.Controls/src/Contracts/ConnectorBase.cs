/*
 * Connector item that exposes its base owner through GetConnectorKind.
 */
namespace Contracts;


using Abstractions;

public class ConnectorBase : ConnectorItem
{
    public ConnectorBase(ConnectorOwner owner)
        : base(owner)
    {
    }

    public ConnectorOwner GetConnectorKind()
    {
        return base.GetOwner();
    }
}
