namespace Abstractions
{
    /// <summary>
    /// The kind of a stock, and the scale of a design tool.
    /// </summary>
    public enum Scale
    {
        Default,
        Reservoir,
        Conveyer,
        Queue,
        Oven,
        IntegralKind,
        ConveyorKind,
        OvenKind,
        QueueKind,
        Conveyor,
        Pointer,
        Arrow
    }
}
