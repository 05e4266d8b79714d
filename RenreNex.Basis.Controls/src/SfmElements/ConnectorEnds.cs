/*
 * Connector that stores a start and an end density alongside its owner.
 */
namespace SfmElements;


using Contracts;

public class ConnectorEnds : ConnectorBase
{
    private Density start;

    private Density end;

    public ConnectorEnds(ConnectorOwner owner, Density start, Density end)
        : base(owner)
    {
        this.start = start;
        this.end = end;
    }

    /// <summary>
    /// Hides the base GetConnectorKind with new: a call through a ConnectorBase reference still
    /// returns the owner, while a call through ConnectorEnds returns the start density.
    /// </summary>
    public new Density GetConnectorKind()
    {
        return start;
    }

    public Density GetEnd()
    {
        return end;
    }
}
