namespace App.Contexts
{
    /// <summary>
    /// A list that takes items in sorted batches.
    /// </summary>
    public interface IBatchSource
    {
    }
}
