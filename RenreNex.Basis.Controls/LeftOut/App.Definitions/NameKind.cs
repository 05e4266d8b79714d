using RenreNex;
using RenreNex.Basis;
using RenreNex.Basis.UI;

namespace App.Definitions
{
    /// <summary>
    /// Represents the kind of name components.
    /// </summary>
    public class NameKind : ComponentClass
    {
        /// <summary>
        /// Private constructor; Instance is the only way to reach the class.
        /// </summary>
        private NameKind()
        {
        }

        /// <summary>
        /// Get the single instance.
        /// </summary>
        public static NameKind Instance => instance;

        /// <summary>
        /// Get the name of the component class.
        /// </summary>
        public override string NameNamespace => "RenreNex.SFM.Name";

        /// <summary>
        /// Get the display name of the component class.
        /// </summary>
        public override string NameDisplayName => "SFM Name";

        /// <summary>
        /// Get the properties.
        /// </summary>
        public override ComponentProperty[] NameElements => propList;

        // Define the properties
        private static NameKind instance;
        /// <summary>
        /// Filled once in the static constructor and returned as is by NameElements.
        /// </summary>
        private static ComponentProperty[] propList;

        // Define the static constructor
        static NameKind()
        {
            // Create the class
            instance = new NameKind();
            // Define the properties
            propList =  new ComponentProperty[] {
                SFMComponentLib.NamedNode.Name,
                SFMComponentLib.Name.Text
            };
        }
    }
}
