/*
 * Single shared descriptor built once by the static constructor; the private constructor blocks
 * other instances. It reports a fixed module id and display name, and Components hands out the
 * same two-entry array on every call, so a change to its contents is seen by all callers.
 */
namespace Factories {
    public class BoundarySpec : global::Model.NodeDescriptor {
        private static readonly global::Factories.BoundarySpec instance;
        private static readonly global::Model.IDescribable[] components;

        private BoundarySpec() {
        }

        public static global::Factories.BoundarySpec Instance() {
            return instance;
        }

        public override string ModuleId() {
            return "RenreNex.SFM.Boundary";
        }

        public override string DisplayName() {
            return "SFM Boundary";
        }

        public override global::Model.IDescribable[] Components() {
            return components;
        }

        static BoundarySpec() {
            instance = new global::Factories.BoundarySpec();
            components = new global::Model.IDescribable[] { global::Captions.SecondaryFlowFactory.Instance13, global::Captions.PrimaryLinkFactory.Instance12 };
        }
    }
}
