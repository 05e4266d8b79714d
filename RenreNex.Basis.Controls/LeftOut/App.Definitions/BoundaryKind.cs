using RenreNex;
using RenreNex.Basis;
using RenreNex.Basis.UI;

namespace App.Definitions
{
    /// <summary>
    /// Represents the kind of boundary components.
    /// </summary>
    public class BoundaryKind : ComponentClass
    {
        /// <summary>
        /// Private constructor; Instance is the only way to reach the class.
        /// </summary>
        private BoundaryKind()
        {
        }

        /// <summary>
        /// Get the single instance.
        /// </summary>
        public static BoundaryKind Instance => instance;

        /// <summary>
        /// Get the name of the component class.
        /// </summary>
        public override string BoundaryNamespace => "RenreNex.SFM.Boundary";

        /// <summary>
        /// Get the display name of the component class.
        /// </summary>
        public override string BoundaryDisplayName => "SFM Boundary";

        /// <summary>
        /// Get the properties.
        /// </summary>
        public override ComponentProperty[] BoundaryElements => propList;

        // Define the properties
        private static BoundaryKind instance;
        /// <summary>
        /// Filled once in the static constructor and returned as is by BoundaryElements.
        /// </summary>
        private static ComponentProperty[] propList;

        // Define the static constructor
        static BoundaryKind()
        {
            // Create the class
            instance = new BoundaryKind();
            // Define the properties
            propList =  new ComponentProperty[] {
                SFMComponentLib.Boundary.Transfer,
                SFMComponentLib.Boundary.State
            };
        }
    }
}
