/*
 * Provides one shared definition of the reference name element, with its type name, display name
 * and two features, reached through GetInstance.
 */
using App.Containers;
using App.Model;
using StockFlow.Labels;

namespace App.Definitions
{
    /// <summary>
    /// The definition of the reference name element.
    /// </summary>
    public class ReferenceDefinition : DefinitionBase
    {
        /// <summary>
        /// Set by the static constructor, which runs before any static member is first used, so
        /// GetInstance never sees it unset.
        /// </summary>
        private static ReferenceDefinition instance;
        private static DefinitionFeature[] attributes;

        private ReferenceDefinition()
        {
        }

        public static ReferenceDefinition GetInstance()
        {
            return instance;
        }

        public override string GetTypeName()
        {
            return "RenreNex.SFM.Reference";
        }

        public override string GetDisplayName()
        {
            return "SFM Reference Name";
        }

        public override DefinitionFeature[] GetAttributes()
        {
            // Returns the shared array itself, not a copy.
            return attributes;
        }

        static ReferenceDefinition()
        {
            instance = new ReferenceDefinition();
            attributes = new DefinitionFeature[] { ReferenceTargetFeature.Instance, ReferenceLabelFeature.Instance };
        }
    }
}
