/*
 * Binds the abstract element to its element list by position: index 0 must be a PolygonFigure and
 * index 1 a FlowModel, whose observer also serves as the change context; any other order makes the
 * casts throw.
 */
namespace App.Axes {
    public class ToggleableElementModel : ToggleableElement {
        public ToggleableElementModel(string name) : base(name) {
        }

        public override global::Flows.PolygonFigure GetSource() {
            return (global::Flows.PolygonFigure)((global::Model.ElementHost)this).GetElements()[0];
        }

        public override global::Flows.FlowModel GetState() {
            return (global::Flows.FlowModel)((global::Model.ElementHost)this).GetElements()[1];
        }

        public override global::Contracts.ChangeContext GetKindInfo() {
            return ((global::Flows.FlowModel)((global::Model.ElementHost)this).GetElements()[1]).Observer();
        }
    }
}
