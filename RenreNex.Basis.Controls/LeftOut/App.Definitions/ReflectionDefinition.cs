/*
 * Describes the reference element kind by a type name, a display name and two features built once
 * when the type is first used.
 */
using App.Model;
using StockFlow.Labels;
using Switching;

namespace App.Definitions
{
    /// <summary>
    /// The definition of the reference element.
    /// </summary>
    public class ReflectionDefinition : DefinitionBase
    {
        /// <summary>
        /// Built once in the static constructor; the private constructor stops any other instance
        /// from being made outside the class.
        /// </summary>
        private static ReflectionDefinition instance;
        private static DefinitionFeature[] attributes;

        private ReflectionDefinition()
        {
        }

        public override string GetTypeName()
        {
            return "RenreNex.SFM.Reflection";
        }

        public override string GetDisplayName()
        {
            return "SFM Reference";
        }

        public override DefinitionFeature[] GetAttributes()
        {
            // The same array goes to every caller, so a change to a slot is visible to all of
            // them.
            return attributes;
        }

        static ReflectionDefinition()
        {
            instance = new ReflectionDefinition();
            attributes = new DefinitionFeature[] { ReflectionLabelFeature.Instance, ExpressionFeature.Instance };
        }
    }
}
