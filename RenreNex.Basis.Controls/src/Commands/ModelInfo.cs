namespace Commands
{
    /// <summary>
    /// What a tracker knows of the model it runs.
    /// </summary>
    public sealed class ModelInfo
    {
    }
}
