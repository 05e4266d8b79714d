namespace Contracts
{
    /// <summary>
    /// The kind of a flow, of a flow parameter and of a flow priority.
    /// </summary>
    public enum Density
    {
        None,
        Outflow,
        Overflow,
        LeakageFlow,
        Leakflow,
        Default,
        OutflowKind,
        OverflowKind,
        LeakflowKind,
        UnknownFlowKind,
        Transit,
        Capacity,
        Decay,
        Low,
        Medium,
        High
    }
}
