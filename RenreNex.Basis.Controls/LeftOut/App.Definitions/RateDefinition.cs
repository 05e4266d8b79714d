/*
 * Describes the rate element kind by a type name, a display name and a fixed list of three
 * features built once.
 */
using App.Model;
using StockFlow.Labels;
using Switching;

namespace App.Definitions
{
    /// <summary>
    /// The definition of the rate (valve) element.
    /// </summary>
    public class RateDefinition : DefinitionBase
    {
        /// <summary>
        /// Created by the static constructor before first use of the type; the private constructor
        /// prevents other instances.
        /// </summary>
        private static RateDefinition instance;
        private static DefinitionFeature[] attributes;

        private RateDefinition()
        {
        }

        public override string GetTypeName()
        {
            return "RenreNex.SFM.Rate";
        }

        public override string GetDisplayName()
        {
            return "SFM Valve";
        }

        public override DefinitionFeature[] GetAttributes()
        {
            // Every caller receives the same array, so a change to one of its slots is seen by all
            // callers.
            return attributes;
        }

        static RateDefinition()
        {
            instance = new RateDefinition();
            attributes = new DefinitionFeature[] { RateLabelFeature.Instance, ExpressionFeature.Instance, DescriptionFeature.Instance };
        }
    }
}
