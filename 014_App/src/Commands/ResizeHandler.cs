namespace Commands
{
    /// <summary>
    /// Receives resize arguments.
    /// </summary>
    public delegate void ResizeHandler(object p0, ResizeArgs p1);
}
