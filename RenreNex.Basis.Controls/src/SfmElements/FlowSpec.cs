/*
 * Singleton descriptor created by the static constructor, with a fixed module id and display name.
 * Components returns one shared array holding the basic layer factory followed by the flow model
 * factory, the same object on each call.
 */
namespace SfmElements {
    public class FlowSpec : global::Model.NodeDescriptor {
        private static readonly global::SfmElements.FlowSpec instance;
        private static readonly global::Model.IDescribable[] components;

        private FlowSpec() {
        }

        public static global::SfmElements.FlowSpec Instance() {
            return instance;
        }

        public override string ModuleId() {
            return "RenreNex.SFM.Flow";
        }

        public override string DisplayName() {
            return "SFM Flow";
        }

        public override global::Model.IDescribable[] Components() {
            return components;
        }

        static FlowSpec() {
            instance = new global::SfmElements.FlowSpec();
            components = new global::Model.IDescribable[] { global::Captions.BasicLayerFactory.Instance, global::Flows.FlowModelFactory.Instance };
        }
    }
}
