using Factories;
using Model;

namespace App.Layout
{
    /// <summary>
    /// Creates image items.
    /// </summary>
    public class ImageItemFactory: FactoryBase
    {
        /// <summary>
        /// Provides static access to the factory.
        /// </summary>
        public static readonly ImageItemFactory Instance = new ImageItemFactory();

        /// <summary>
        /// Protected constructor.
        /// </summary>
        protected ImageItemFactory()
        {            
        }

        /// <summary>
        /// Creates and returns a new item.
        /// </summary>
        public override IShape CreateElement()
        {
            // Each call returns a new image item in its default state.
            return new ImageItem();
        }

        /// <summary>
        /// Returns an item name.
        /// </summary>
        public override string GetDescription()
        {
            // This name is returned as a fixed string.
            return "Image";
        }
    }
}
