namespace Commands
{
    /// <summary>
    /// Receives a row change (the row before and after), as the row validation events raise it.
    /// </summary>
    public delegate void SearchHandler(object p0, RowChangedArgs p1);
}
