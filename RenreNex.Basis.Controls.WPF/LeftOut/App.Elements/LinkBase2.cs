/*
 * Abstract curve link that refuses reconnection and refreshes its layout on load before the base
 * load handling runs. Its view state is a LinkBaseState, which reports a fixed drawing layer.
 */
using System;

using App.Arrows;

namespace App.Elements {
	public abstract class LinkBase2 : CurveLinkBase {
		public LinkBase2 (string name) : base (name) {}

		protected override ShapeViewBase CreateModel () {
			return new LinkBase2.LinkBaseState (this);
		}

		protected override bool CanReconnect () {
			return false;
		}

		public override void OnLoaded (EventArgs args) {
			this.RefreshLayout ();
			base.OnLoaded (args);
		}

		protected class LinkBaseState : ArrowShapeBase.ArrowShapeView {
			private readonly LinkBase2 link;

			/// <summary>
			/// Shared by every LinkBaseState. The static constructor sets it once to 5, so all
			/// links of this kind report layer 5.
			/// </summary>
			private static int layerIndex;

			public LinkBaseState (LinkBase2 link) : base (link) {
				this.link = link;
			}

			public override int GetLayerIndex () {
				return LinkBaseState.layerIndex;
			}

			static LinkBaseState () {
				LinkBaseState.layerIndex = 5;
			}
		}
	}
}
