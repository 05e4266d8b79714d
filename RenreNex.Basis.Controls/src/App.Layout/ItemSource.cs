using System.Collections;

namespace App.Layout
{
    /// <summary>
    /// A list of the images an image item can show, with the name of each at the same index.
    /// </summary>
    public class ItemSource
    {
        /// <summary>
        /// The list an image item uses when it names none: an empty one.
        /// </summary>
        public static readonly ItemSource Default = new ItemSource();

        private readonly ArrayList items = new ArrayList();
        private readonly ArrayList names = new ArrayList();

        public IList GetItems()
        {
            return items;
        }

        public IList GetNames()
        {
            return names;
        }

        /// <summary>
        /// Appends an image under its name.
        /// </summary>
        public void Add(ImageEntry item)
        {
            items.Add(item);
            names.Add(item.GetName());
        }
    }
}
