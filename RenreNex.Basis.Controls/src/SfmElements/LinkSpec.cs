/*
 * Singleton descriptor whose one-entry components array is built in the private constructor rather
 * than statically. Since the static constructor creates the single instance, Components still
 * returns one shared array.
 */
namespace SfmElements {
    public class LinkSpec : global::Model.NodeDescriptor {
        private static readonly global::SfmElements.LinkSpec instance;
        private readonly global::Model.IDescribable[] components;

        private LinkSpec() {
            components = new global::Model.IDescribable[] { global::Captions.SimpleGateFactory.Instance2 };
        }

        public static global::SfmElements.LinkSpec Instance() {
            return instance;
        }

        public override string ModuleId() {
            return "RenreNex.SFM.Link";
        }

        public override string DisplayName() {
            return "SFM Link";
        }

        public override global::Model.IDescribable[] Components() {
            return components;
        }

        static LinkSpec() {
            instance = new global::SfmElements.LinkSpec();
        }
    }
}
