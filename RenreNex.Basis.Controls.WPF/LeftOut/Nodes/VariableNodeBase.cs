/*
 * NamedLinkBase only passes its name to LinkBase2. VariableNodeBase draws its view state on layer
 * 20 and picks a paint model from the runtime type of its definition.
 */
using App.Elements;
using App.Kinds;
using App.Arrows;
using App.Containers;
using Hosting;
using Shaping;
using Variables;

namespace Nodes {
	public abstract class NamedLinkBase : LinkBase2 {
		public NamedLinkBase (string name) : base (name) {}
	}

	public abstract class VariableNodeBase : LinkedElement, IModelProvider, ModuleInstanceType, INodeSource {
		public VariableNodeBase (string name) : base (name) {}

		protected override ShapeViewBase CreateModel () {
			return new VariableNodeBase.VariableNodeState (this);
		}

		/// <summary>
		/// Tries variable, then flow, then stock, and the first successful cast wins. Overload
		/// resolution then pairs the definition with the matching adapter. A definition of none of
		/// these types, or a null one, falls back to a NodeModel wrapping this node.
		/// </summary>
		public IPaintable GetModel () {
			var variableNode = this.GetDefinition () as VariableDefinition;
			var variableFlowNode = this.GetDefinition () as FlowDefinition;
			var variableStockNode = this.GetDefinition () as StockDefinition;

			if (variableNode != null) {
				return CreateVariableModel (variableNode);
			} else if (variableFlowNode != null) {
				return CreateVariableModel (variableFlowNode);
			} else if (variableStockNode != null) {
				return CreateVariableModel (variableStockNode);
			} else {
				return new NodeModel (this);
			}
		}

		private IPaintable CreateVariableModel (VariableDefinition variable) {
			return new RenreNex.UI.Models.VariableModelNode (variable, new VariableAdapter (variable));
		}

		private IPaintable CreateVariableModel (FlowDefinition variable) {
			return new RenreNex.UI.Models.VariableModelNode (variable, new FlowAdapter (variable));
		}

		private IPaintable CreateVariableModel (StockDefinition variable) {
			return new RenreNex.UI.Models.VariableModelNode (variable, new StockAdapter (variable));
		}

		/// <summary>
		/// Because this uses "as", it returns null when the definition isn't a TextNodeSpec.
		/// </summary>
		public TextNodeSpec AsDescriptor () {
			return this.GetDefinition () as TextNodeSpec;
		}

		protected class VariableNodeState : GraphicElement.OffsetLayout {
			private readonly VariableNodeBase node;

			/// <summary>
			/// Shared by all instances and set once to 20 by the static constructor.
			/// </summary>
			private static int layerIndex;

			public VariableNodeState (VariableNodeBase node) : base (node) {
				this.node = node;
			}

			public override int GetLayerIndex () {
				return VariableNodeState.layerIndex;
			}

			static VariableNodeState () {
				VariableNodeState.layerIndex = 20;
			}
		}
	}
}
