/*
 * Concrete link arrow whose layers come from fixed positions in the element list: the shape at 0,
 * the image at 1 and a described item at 2. Each is cast to its type, so a different order throws
 * InvalidCastException.
 */
namespace App.Overlays {
    public class LinkArrow : global::App.Axes.LinkArrowBase {
        public LinkArrow(string name) : base(name) {
        }

        public override global::Flows.ShapeElement GetShapeLayer() {
            return (global::Flows.ShapeElement)((global::Model.ElementHost)this).GetElements()[0];
        }

        public override global::App.Layout.ImageItem GetImageLayer() {
            return (global::App.Layout.ImageItem)((global::Model.ElementHost)this).GetElements()[1];
        }

        private global::App.Layout.DescribedItem GetDescribedItem() {
            return (global::App.Layout.DescribedItem)((global::Model.ElementHost)this).GetElements()[2];
        }
    }
}
