/*
 * Describes the SFM reference name node to the model, built from a shape factory and a hint
 * caption factory, and reached through a single static instance.
 */
namespace SfmElements {
    /// <summary>
    /// Single shared descriptor. Its component array is built once in the static constructor and
    /// shared by all callers.
    /// </summary>
    public class ReferenceSpec : global::Model.NodeDescriptor {
        private static readonly global::SfmElements.ReferenceSpec instance;
        private static readonly global::Model.IDescribable[] components;

        private ReferenceSpec() {
        }

        public static global::SfmElements.ReferenceSpec Instance() {
            return instance;
        }

        public override string ModuleId() {
            return "RenreNex.SFM.Reference";
        }

        public override string DisplayName() {
            return "SFM Reference Name";
        }

        public override global::Model.IDescribable[] Components() {
            return components;
        }

        static ReferenceSpec() {
            instance = new global::SfmElements.ReferenceSpec();
            // The shape comes first and the caption second, the same layout as the name and
            // polarity descriptors, which use the same shape factory.
            components = new global::Model.IDescribable[] { global::Flows.ShapeFactory.Instance, global::Captions.HintCaptionFactory.Instance8 };
        }
    }
}
