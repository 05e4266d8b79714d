namespace Commands
{
    /// <summary>
    /// A column of a tracker's state.
    /// </summary>
    public abstract class ColumnInfo
    {
    }
}
