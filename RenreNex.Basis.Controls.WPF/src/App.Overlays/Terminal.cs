/*
 * Concrete terminal that reads its shape layer from element 0 and its image layer from element 1,
 * each by cast.
 */
namespace App.Overlays {
    public class Terminal : global::App.Axes.TerminalBase {
        public Terminal(string name) : base(name) {
        }

        public override global::Flows.ShapeElement GetShapeLayer() {
            return (global::Flows.ShapeElement)GetElements()[0];
        }

        public override global::App.Layout.ImageItem GetImageLayer() {
            return (global::App.Layout.ImageItem)GetElements()[1];
        }
    }
}
