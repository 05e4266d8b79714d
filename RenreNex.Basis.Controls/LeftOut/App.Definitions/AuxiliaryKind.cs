using RenreNex;
using RenreNex.Basis;
using RenreNex.Basis.UI;

namespace App.Definitions
{
    /// <summary>
    /// Represents the kind of auxiliary components.
    /// </summary>
    public class AuxiliaryKind : ComponentClass
    {
        /// <summary>
        /// Private constructor; the only instance is made by the static constructor.
        /// </summary>
        private AuxiliaryKind()
        {
        }

        /// <summary>
        /// Get the single instance.
        /// </summary>
        public static AuxiliaryKind Instance => instance;

        /// <summary>
        /// Get the name of the component class.
        /// </summary>
        public override string AuxiliaryNamespace => "RenreNex.SFM.Auxiliary";

        /// <summary>
        /// Get the display name of the component class.
        /// </summary>
        public override string AuxiliaryDisplayName => "SFM Auxiliary";

        /// <summary>
        /// Get the properties.
        /// </summary>
        public override ComponentProperty[] Elements => propList;

        // Define the properties
        private static AuxiliaryKind instance;
        /// <summary>
        /// Shared by every caller: Elements hands out this array itself, not a copy.
        /// </summary>
        private static ComponentProperty[] propList;

        // Define the static constructor
        static AuxiliaryKind()
        {
            // Create the class
            instance = new AuxiliaryKind();
            // Define the properties
            propList =  new ComponentProperty[] {
                SFMComponentLib.NamedNode.Label,
                SFMComponentLib.Auxiliary.Value,
                SFMComponentLib.Auxiliary.SimpleValueType
            };
        }
    }
}
