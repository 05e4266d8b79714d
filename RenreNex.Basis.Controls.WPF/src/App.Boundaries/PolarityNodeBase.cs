/*
 * Labeled shape base for polarity nodes. Rotation is disallowed, and the view state reports
 * drawing layer 19. The static constructor sets that value once for every instance.
 */
using App.Arrows;

namespace App.Boundaries {
	public abstract class PolarityNodeBase : LabeledShapeBase {
		public PolarityNodeBase (string name) : base (name) {}

		protected override ShapeViewBase CreateModel () {
			return new PolarityNodeBase.PolarityNodeState (this);
		}

		protected override bool AllowsRotation () {
			return false;
		}

		protected class PolarityNodeState : GraphicElement.OffsetLayout {
			private readonly PolarityNodeBase node;

			private static int layerIndex;

			public PolarityNodeState (PolarityNodeBase node) : base (node) {
				this.node = node;
			}

			public override int GetLayerIndex () {
				return PolarityNodeState.layerIndex;
			}

			static PolarityNodeState () {
				PolarityNodeState.layerIndex = 19;
			}
		}
	}
}
