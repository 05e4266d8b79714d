/*
 * Concrete converter that reads its shape layer from element 0 and its label layer from element 1,
 * each by cast.
 */
namespace App.Overlays {
    public class Converter : ConverterBase {
        public Converter(string name) : base(name) {
        }

        public override global::Flows.ShapeElement GetShapeLayer() {
            return (global::Flows.ShapeElement)GetElements()[0];
        }

        public override global::Flows.LabelElement GetLabelLayer() {
            return (global::Flows.LabelElement)GetElements()[1];
        }
    }
}
