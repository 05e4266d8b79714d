namespace Commands
{
    /// <summary>
    /// Receives search arguments.
    /// </summary>
    public delegate void SearchHandler(object p0, SearchArgs p1);
}
