namespace ConnectorDragging
{
    /// <summary>
    /// A place on the page that a cursor can be dropped on; its tag decides what it accepts.
    /// </summary>
    public interface Context
    {
        Tag GetTag();
    }
}
