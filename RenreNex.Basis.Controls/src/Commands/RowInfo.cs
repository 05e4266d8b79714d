namespace Commands
{
    /// <summary>
    /// A row of a tracker's state.
    /// </summary>
    public abstract class RowInfo
    {
    }
}
