using RenreNex;
using RenreNex.Basis;
using RenreNex.Basis.UI;

namespace App.Definitions
{
    /// <summary>
    /// Represents the kind of link components.
    /// </summary>
    public class LinkKind : ComponentClass
    {
        // Define the properties
        private static LinkKind instance;
        /// <summary>
        /// Per-instance here, unlike the other kinds, but since only one instance exists it is
        /// still filled once.
        /// </summary>
        private ComponentProperty[] propList;

        /// <summary>
        /// Runs from the static constructor, so propList is set before Instance can be read.
        /// </summary>
        private LinkKind()
        {
            // Define the properties
            propList =  new ComponentProperty[] {
                SFMComponentLib.Link.Polarity
            };
        }

        /// <summary>
        /// Get the single instance.
        /// </summary>
        public static LinkKind Instance => instance;

        /// <summary>
        /// Get the name of the component class.
        /// </summary>
        public override string LinkNamespace => "RenreNex.SFM.Link";

        /// <summary>
        /// Get the display name of the component class.
        /// </summary>
        public override string LinkDisplayName => "SFM Link";

        /// <summary>
        /// Get the properties.
        /// </summary>
        public override ComponentProperty[] LinkElements => propList;

        // Define the static constructor
        static LinkKind()
        {
            // Create the class
            instance = new LinkKind();
        }
    }
}
