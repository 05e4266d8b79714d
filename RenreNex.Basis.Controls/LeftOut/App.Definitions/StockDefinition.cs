/*
 * Defines the stock element kind with four features and a shared instance, and offers a validation
 * hook for items.
 */
using App.Containers;
using App.Events;
using App.Model;
using StockFlow.Labels;
using Switching;

namespace App.Definitions
{
    /// <summary>
    /// The definition of the stock element.
    /// </summary>
    public class StockDefinition : DefinitionBase
    {
        private static StockDefinition instance;
        private static DefinitionFeature[] attributes;

        /// <summary>
        /// Returns the instance built by the static constructor. The public constructor still
        /// allows further, separate instances.
        /// </summary>
        public static StockDefinition GetInstance()
        {
            return instance;
        }

        public override string GetTypeName()
        {
            return "RenreNex.SFM.Stock";
        }

        public override string GetDisplayName()
        {
            return "SFM Stock";
        }

        public override DefinitionFeature[] GetAttributes()
        {
            return attributes;
        }

        public string Validate(Item item)
        {
            // Every item passes: the item is not inspected and null is returned.
            return null;
        }

        public StockDefinition()
        {
        }

        static StockDefinition()
        {
            instance = new StockDefinition();
            // GetAttributes reports the features in this order.
            attributes = new DefinitionFeature[] { StockShapeFeature.Instance, StockLabelFeature.Instance, DescriptionFeature.Instance, StockContainerFeature.Instance };
        }
    }
}
