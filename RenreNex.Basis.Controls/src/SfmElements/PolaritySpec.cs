/*
 * Describes the SFM link polarity node to the model: a module id, a readable name and the
 * component factories it is built from, all reached through a single static instance.
 */
namespace SfmElements {
    /// <summary>
    /// Single shared descriptor. Its component array is built once in the static constructor and
    /// shared by all callers.
    /// </summary>
    public class PolaritySpec : global::Model.NodeDescriptor {
        private static readonly global::SfmElements.PolaritySpec instance;
        private static readonly global::Model.IDescribable[] components;

        /// <summary>
        /// Private, so Instance() is the only way to reach a descriptor.
        /// </summary>
        private PolaritySpec() : base() {
        }

        public static global::SfmElements.PolaritySpec Instance() {
            return instance;
        }

        public override string ModuleId() {
            return "RenreNex.SFM.Polarity";
        }

        public override string DisplayName() {
            return "SFM Link Polarity";
        }

        /// <summary>
        /// Callers get the same array object each time, so writing into it changes it for all of
        /// them.
        /// </summary>
        public override global::Model.IDescribable[] Components() {
            return components;
        }

        static PolaritySpec() {
            instance = new global::SfmElements.PolaritySpec();
            components = new global::Model.IDescribable[] { global::Flows.ShapeFactory.Instance, global::Captions.ValueCaptionFactory.Instance5 };
        }
    }
}
