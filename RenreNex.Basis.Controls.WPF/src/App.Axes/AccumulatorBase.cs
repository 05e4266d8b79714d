/*
 * Accumulator base that supplies a NodeShapeView-based view whose GetKind returns the fixed value
 * 5.
 */
namespace App.Axes {
    public abstract class AccumulatorBase : ReferenceWrapper {
        public AccumulatorBase(string name) : base(name) {
        }

        protected override LayoutHelper CreateView() {
            return new AccumulatorBase.AccumulatorState(this);
        }

        /// <summary>
        /// Returning false opts this node out of connections, unlike ToggleableElement, which
        /// returns true.
        /// </summary>
        protected override bool AllowConnect() {
            return false;
        }

        protected class AccumulatorState : global::Presentation.NodeShape.NodeShapeView {
            private static readonly int kind = 5;
            private readonly AccumulatorBase owner;

            public AccumulatorState(AccumulatorBase owner) : base(owner) {
                this.owner = owner;
            }

            public override int GetKind() {
                return kind;
            }
        }
    }
}
