namespace App.Layout
{
    /// <summary>
    /// An element that shows an image of a list under a title.
    /// </summary>
    public interface IImageOwner
    {
        ImageEntry GetImage();

        string GetTitle();

        ItemSource GetItemList();
    }
}
