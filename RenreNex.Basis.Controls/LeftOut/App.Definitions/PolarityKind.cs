using RenreNex;
using RenreNex.Basis;
using RenreNex.Basis.UI;

namespace App.Definitions
{
    /// <summary>
    /// Represents the kind of link polarity components.
    /// </summary>
    public class PolarityKind : ComponentClass
    {
        /// <summary>
        /// Private constructor; Instance is the only way to reach the class.
        /// </summary>
        private PolarityKind()
        {
        }

        /// <summary>
        /// Get the single instance.
        /// </summary>
        public static PolarityKind Instance => instance;

        /// <summary>
        /// Get the name of the component class.
        /// </summary>
        public override string PolarityNamespace => "RenreNex.SFM.Polarity";

        /// <summary>
        /// Get the display name of the component class.
        /// </summary>
        public override string PolarityDisplayName => "SFM Link Polarity";

        /// <summary>
        /// Get the properties.
        /// </summary>
        public override ComponentProperty[] PolarityElements => propList;

        // Define the properties
        private static PolarityKind instance;
        /// <summary>
        /// Filled once in the static constructor and returned as is by PolarityElements.
        /// </summary>
        private static ComponentProperty[] propList;

        // Define the static constructor
        static PolarityKind()
        {
            // Create the class
            instance = new PolarityKind();
            // Define the properties
            propList =  new ComponentProperty[] {
                SFMComponentLib.NamedNode.Name,
                SFMComponentLib.Link.Sign
            };
        }
    }
}
