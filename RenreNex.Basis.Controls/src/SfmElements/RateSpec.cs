/*
 * Describes the SFM valve node to the model with a module id, a readable name and its component
 * factories.
 */
namespace SfmElements {
    /// <summary>
    /// Single descriptor with three components, built once in the static constructor.
    /// </summary>
    public class RateSpec : global::Model.NodeDescriptor {
        private static readonly global::SfmElements.RateSpec instance;
        private static readonly global::Model.IDescribable[] components;

        /// <summary>
        /// Private, so only the static constructor creates an instance.
        /// </summary>
        private RateSpec() {
        }

        public override string ModuleId() {
            return "RenreNex.SFM.Rate";
        }

        public override string DisplayName() {
            return "SFM Valve";
        }

        public override global::Model.IDescribable[] Components() {
            return components;
        }

        static RateSpec() {
            instance = new global::SfmElements.RateSpec();
            // The order is gated layer, image item, then described item, and Components() returns
            // this same array on every call.
            components = new global::Model.IDescribable[] { global::Captions.GatedLayerFactory.Instance7, global::App.Layout.ImageItemFactory.Instance, global::App.Layout.DescribedItemFactory.Instance };
        }
    }
}
