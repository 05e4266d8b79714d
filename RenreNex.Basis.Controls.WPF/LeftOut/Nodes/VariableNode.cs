/*
 * Variable node whose layers are looked up by position: the shape layer is at index 0 and the
 * label layer at index 1. Its property sheet extends NamePropertySheet and supplies those two
 * layers. While bound, it listens on the node itself and relays every shape changing or changed
 * notification as the sheet's own event.
 */
using System;

using Modeling;
using Shaping;
using Switching;
using App.Containers;
using StockFlow.Labels;
using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;

namespace Nodes {
	public class VariableNode : VariableNodeBase, IPropertySheetProvider {
		public override ShapeLayerBase GetShapeLayer () {
			return (ShapeLayerBase)((NodeData)this).GetLayers () [0];
		}

		public override IChannelSource GetLabelLayer () {
			// The cast throws at run time if the layer at index 1 isn't an IChannelSource.
			return (IChannelSource)((NodeData)this).GetLayers () [1];
		}

		public IPropertySheet GetPropertySheet () {
			return new NodePropertySheet (this);
		}

		[System.Reflection.Obfuscation (Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : NamePropertySheet {
			private VariableNodeBase node;

			public NodePropertySheet (VariableNodeBase node) {
				this.node = node;
			}

			protected override ShapeLayerBase ShapeLayer {
				get {
					return this.node.GetShapeLayer ();
				}
			}

			protected override IChannelSource LabelLayer {
				get {
					return this.node.GetLabelLayer ();
				}
			}

			/// <summary>
			/// Listens on the node cast to ShapeBase, not on a layer. The cast throws if the node
			/// isn't a ShapeBase.
			/// </summary>
			protected override void Bind () {
				base.Bind ();
				((ShapeBase)this.node).AddChanging (new ShapeEventHandler (NameRectangleChanging));
				((ShapeBase)this.node).AddChanged (new ShapeEventHandler (NameRectangleChanged));
			}

			protected override void Unbind () {
				base.Unbind ();
				((ShapeBase)this.node).RemoveChanging (new ShapeEventHandler (NameRectangleChanging));
				((ShapeBase)this.node).RemoveChanged (new ShapeEventHandler (NameRectangleChanged));
			}

			/// <summary>
			/// The shape and member arguments are ignored; any shape change raises the sheet event
			/// with empty args.
			/// </summary>
			void NameRectangleChanging (ShapeBase node, ShapeProperty member) {
				this.OnPropertySheetChanging (EventArgs.Empty);
			}

			void NameRectangleChanged (ShapeBase node, ShapeProperty member) {
				this.OnPropertySheetChanged (EventArgs.Empty);
			}
		}
	}
}
