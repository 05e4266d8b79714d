/*
 * Named object base whose view is a resizable bounds object reporting the fixed kind 20; the view
 * keeps a reference to the converter that created it.
 */
namespace App.Overlays {
    public abstract class ConverterBase : NamedObject {
        public ConverterBase(string name) : base(name) {
        }

        protected override global::App.Axes.LayoutHelper CreateView() {
            return new ConverterBase.ConverterState(this);
        }

        protected class ConverterState : global::Presentation.ResizableNode.ResizableNodeBounds {
            private static readonly int kind = 20;
            private readonly ConverterBase owner;

            public ConverterState(ConverterBase owner) : base(owner) {
                this.owner = owner;
            }

            public override int GetKind() {
                return kind;
            }
        }
    }
}
