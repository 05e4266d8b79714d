namespace App.Layout
{
    /// <summary>
    /// The image and title an image item had when the state was captured.
    /// </summary>
    public sealed class ItemState
    {
        private readonly ImageItem owner;
        private readonly ImageEntry image;
        private readonly string title;

        public ItemState(ImageItem owner, ImageEntry image, string title)
        {
            this.owner = owner;
            this.image = image;
            this.title = title;
        }

        public ImageItem GetOwner()
        {
            return owner;
        }

        public ImageEntry GetImage()
        {
            return image;
        }

        public string GetTitle()
        {
            return title;
        }
    }
}
