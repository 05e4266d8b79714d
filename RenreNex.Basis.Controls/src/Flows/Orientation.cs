namespace Flows
{
    /// <summary>
    /// A changed member of a flow.
    /// </summary>
    public enum Orientation
    {
        Bidirectional,
        Inverted,
        SourcePrioritized,
        TargetPrioritized,
        SourcePriority,
        TargetPriority,
        SourceSpecialized,
        TargetSpecialized,
        SourceSpeciality,
        TargetSpeciality
    }
}
