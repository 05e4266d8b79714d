using RenreNex;
using RenreNex.Basis;
using RenreNex.Basis.UI;

namespace App.Definitions
{
    /// <summary>
    /// Represents the kind of flow components.
    /// </summary>
    public class FlowKind : ComponentClass
    {
        /// <summary>
        /// Private constructor; Instance is the only way to reach the class.
        /// </summary>
        private FlowKind()
        {
        }

        /// <summary>
        /// Get the single instance.
        /// </summary>
        public static FlowKind Instance => instance;

        /// <summary>
        /// Get the name of the component class.
        /// </summary>
        public override string FlowNamespace => "RenreNex.SFM.Flow";

        /// <summary>
        /// Get the display name of the component class.
        /// </summary>
        public override string FlowDisplayName => "SFM Flow";

        /// <summary>
        /// Get the properties.
        /// </summary>
        public override ComponentProperty[] FlowElements => propList;

        // Define the properties
        private static FlowKind instance;
        /// <summary>
        /// Filled once in the static constructor and returned as is by FlowElements.
        /// </summary>
        private static ComponentProperty[] propList;

        // Define the static constructor
        static FlowKind()
        {
            // Create the class
            instance = new FlowKind();
            // Define the properties
            propList =  new ComponentProperty[] {
                SFMComponentLib.Flow.Value,
                SFMComponentLib.Flow.SimpleValueType
            };
        }
    }
}
