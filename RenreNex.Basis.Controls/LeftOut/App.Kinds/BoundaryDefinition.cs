/*
 * Provides one shared definition of the boundary element kind, with its type name, display name
 * and three features, reached through GetInstance.
 */
using App.Model;
using StockFlow.Labels;
using Switching;

namespace App.Kinds
{
    /// <summary>
    /// The definition of the boundary element.
    /// </summary>
    public class BoundaryDefinition : DefinitionBase
    {
        /// <summary>
        /// Set by the static constructor, which runs before any static member is first used, so
        /// GetInstance never sees it unset.
        /// </summary>
        private static BoundaryDefinition instance;
        private static DefinitionFeature[] attributes;

        private BoundaryDefinition()
        {
        }

        public static BoundaryDefinition GetInstance()
        {
            return instance;
        }

        public override string GetTypeName()
        {
            return "RenreNex.SFM.Boundary";
        }

        public override string GetDisplayName()
        {
            return "SFM Boundary";
        }

        public override DefinitionFeature[] GetAttributes()
        {
            // Returns the shared array itself, so a change to a slot is seen by every caller.
            return attributes;
        }

        static BoundaryDefinition()
        {
            instance = new BoundaryDefinition();
            attributes = new DefinitionFeature[] { BoundaryShapeFeature.Instance, BoundaryLabelFeature.Instance, DescriptionFeature.Instance };
        }
    }
}
