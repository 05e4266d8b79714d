namespace App.Layout
{
    /// <summary>
    /// An image of an image list: the name it is listed under and where the picture is found.
    /// </summary>
    public sealed class ImageEntry
    {
        private readonly string name;
        private readonly string source;

        public ImageEntry(string name, string source)
        {
            this.name = name;
            this.source = source;
        }

        public string GetName()
        {
            return name;
        }

        public string GetSource()
        {
            return source;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
