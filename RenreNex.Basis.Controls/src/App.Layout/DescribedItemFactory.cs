using Factories;
using Model;

namespace App.Layout
{
    /// <summary>
    /// Creates described items.
    /// </summary>
    public class DescribedItemFactory: FactoryBase
    {
        /// <summary>
        /// Provides static access to the factory.
        /// </summary>
        public static readonly DescribedItemFactory Instance = new DescribedItemFactory();

        /// <summary>
        /// Protected constructor.
        /// </summary>
        protected DescribedItemFactory()
        {            
        }

        /// <summary>
        /// Creates and returns a new item.
        /// </summary>
        public override IShape CreateElement()
        {
            // Each call returns a new item in its default state.
            return new DescribedItem();
        }

        /// <summary>
        /// Returns an item name.
        /// </summary>
        public override string GetDescription()
        {
            // This name is returned as a fixed string.
            return "Description";
        }
    }
}
