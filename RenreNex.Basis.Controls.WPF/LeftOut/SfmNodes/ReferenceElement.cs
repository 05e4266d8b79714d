/*
 * Reference node that reads its shape layer from element 0 and its label layer from element 1,
 * casting each to the expected type.
 */
namespace SfmNodes {
    public class ReferenceElement : global::App.Overlays.ReferenceNode {
        public ReferenceElement(string name) : base(name) {
        }

        public override global::Flows.ShapeElement GetShapeLayer() {
            return (global::Flows.ShapeElement)((global::Model.ElementHost)this).GetElements()[0];
        }

        public override global::Flows.LabelElement GetLabelLayer() {
            return (global::Flows.LabelElement)((global::Model.ElementHost)this).GetElements()[1];
        }
    }
}
