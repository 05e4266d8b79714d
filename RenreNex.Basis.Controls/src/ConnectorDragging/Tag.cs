namespace ConnectorDragging
{
    /// <summary>
    /// The receiving side of a connection: it accepts a cursor and is then linked to it.
    /// </summary>
    public interface Tag
    {
        bool Accepts(Cursor cursor);

        void Link(Cursor cursor);
    }
}
