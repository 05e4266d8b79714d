namespace Relays;

/// <summary>
/// A relay for flow changes.
/// </summary>
public class Relay : global::Tracking.RelayBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public Relay(RelayOwner owner) : base(owner)
    {
    }

    public void Forward(global::a.FlowChange change)
    {
    }

    public void Reverse(global::a.FlowChange change)
    {
    }
}
