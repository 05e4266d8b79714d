namespace Auxiliaries2 {
    /// <summary>
    /// Single shared descriptor. Its component array is built once in the static constructor and
    /// shared by all callers.
    /// </summary>
    public class FlowSpec : global::Model.NodeDescriptor {
        private static readonly global::Auxiliaries2.FlowSpec instance;
        private static readonly global::Model.IDescribable[] components;

        private FlowSpec() {
        }

        public static global::Auxiliaries2.FlowSpec Instance() {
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
            instance = new global::Auxiliaries2.FlowSpec();
            components = new global::Model.IDescribable[] { global::Captions.BasicLayerFactory.Instance, global::Flows.FlowModelFactory.Instance };
        }
    }
}
