/*
 * Describes the auxiliary element kind by a type name, a display name and three features, set up
 * once when the type is first used.
 */
using App.Model;
using StockFlow.Labels;
using Switching;

namespace App.Kinds
{
    /// <summary>
    /// The definition of the auxiliary element.
    /// </summary>
    public class AuxiliaryDefinition : DefinitionBase
    {
        /// <summary>
        /// Created by the static constructor; with a private constructor, this is the only instance
        /// the class makes itself.
        /// </summary>
        private static AuxiliaryDefinition instance;
        private static DefinitionFeature[] attributes;

        private AuxiliaryDefinition()
        {
        }

        public override string GetTypeName()
        {
            return "RenreNex.SFM.Auxiliary";
        }

        public override string GetDisplayName()
        {
            return "SFM Auxiliary";
        }

        public override DefinitionFeature[] GetAttributes()
        {
            // The same feature array goes to every caller, not a copy.
            return attributes;
        }

        static AuxiliaryDefinition()
        {
            instance = new AuxiliaryDefinition();
            attributes = new DefinitionFeature[] { AuxiliaryLabelFeature.Instance, ExpressionFeature.Instance, DescriptionFeature.Instance };
        }
    }
}
