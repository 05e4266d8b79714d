namespace App.Layout
{
    /// <summary>
    /// A changed member of an image: the image itself, its title, both of them together, its
    /// enabled flag or its selection.
    /// </summary>
    public enum Corner
    {
        Image,
        Title,
        Both,
        Enabled,
        Selection
    }

    /// <summary>
    /// Handles a change of a member of an image.
    /// </summary>
    public delegate void DragHandler(ImageItem item, Corner member);
}
