/*
 * Singleton descriptor made by its static constructor that reports a fixed module id and display
 * name. Components returns one shared array of the shape factory and the title caption factory, in
 * that order.
 */
namespace SfmElements {
    public class NameSpec : global::Model.NodeDescriptor {
        private static readonly global::SfmElements.NameSpec instance;
        private static readonly global::Model.IDescribable[] components;

        private NameSpec() {
        }

        public static global::SfmElements.NameSpec Instance() {
            return instance;
        }

        public override string ModuleId() {
            return "RenreNex.SFM.Name";
        }

        public override string DisplayName() {
            return "SFM Name";
        }

        public override global::Model.IDescribable[] Components() {
            return components;
        }

        static NameSpec() {
            instance = new global::SfmElements.NameSpec();
            components = new global::Model.IDescribable[] { global::Flows.ShapeFactory.Instance, global::Captions.TitleCaptionFactory.Instance3 };
        }
    }
}
