/*
 * ArrowedBase subclass that takes its shape layer from element 0 and its image layer from element
 * 1, cast to those types.
 */
namespace App.Axes {
    public class FlowElement : global::Presentation.ArrowedBase {
        public FlowElement(string name) : base(name) {
        }

        public override global::Flows.ShapeElement GetShapeLayer() {
            return (global::Flows.ShapeElement)GetElements()[0];
        }

        public override global::App.Layout.ImageItem GetImageLayer() {
            return (global::App.Layout.ImageItem)GetElements()[1];
        }
    }
}
