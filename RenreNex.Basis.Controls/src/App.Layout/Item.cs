namespace App.Layout
{
    /// <summary>
    /// A changed member of a described item: its description.
    /// </summary>
    public enum Item
    {
        Description
    }

    /// <summary>
    /// Handles a change of a member of a described item.
    /// </summary>
    public delegate void ResizeHandler(DescribedItem item, Item member);
}
