namespace Commands
{
    /// <summary>
    /// Receives a column change (the column before and after), as the column scroll events raise
    /// it.
    /// </summary>
    public delegate void ResizeHandler(object p0, ColumnChangedArgs p1);
}
