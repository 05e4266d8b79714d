using System.Reflection;
using App.Diagrams.Bases;
using Diagrams.Parameters;
using Domain;
using Modifications;
using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;

namespace App.Diagrams.Elements
{
	/// <summary>
	/// This is the <code>Flow</code> node.
	/// </summary>
	public class FlowNode : FlowNodeBase, IPropertySheetProvider
	{
		/// <summary>
		/// Gets the first node layer.
		/// </summary>
		public override PolygonalLayer GetPolygonalLayer()
		{
			// The cast relies on the layer order being polygonal first, flow second; reordering
			// the layers makes it throw InvalidCastException.
			return (PolygonalLayer)GetLayers()[0];
		}

		/// <summary>
		/// Gets the second node layer.
		/// </summary>
		public override ValueSource GetFlowLayer()
		{
			// Index 1 must hold a ValueSource, or the cast throws InvalidCastException.
			return (ValueSource)GetLayers()[1];
		}

		/// <summary>
		/// Gets the bounds of the second node layer.
		/// </summary>
		public override Bounds GetFlowLayerBounds()
		{
			// This reads the same layer as GetFlowLayer, so both must change together if the layer
			// order changes.
			return ((ValueSource)GetLayers()[1]).GetBounds();
		}

		/// <summary>
		/// Gets the property sheet of the node.
		/// </summary>
		public IPropertySheet GetPropertySheet()
		{
			return new NodePropertySheet(this);
		}

		/// <summary>
		/// This is the property sheet of the <code>Flow</code> node.
		/// </summary>
		[Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : FlowPropertySheet
		{
			/// <summary>
			/// Creates a new property sheet.
			/// </summary>
			public NodePropertySheet(NodeContainer flowNode)
			{
				// The sheet keeps the node rather than the layers, so each property read fetches
				// the node's current layer.
				this.flowNode = flowNode;
			}

			/// <summary>
			/// The first node layer.
			/// </summary>
			protected override PolygonalLayer PolygonalLayer {
				get {
					return flowNode.GetPolygonalLayer();
				}
			}

			/// <summary>
			/// The second node layer.
			/// </summary>
			protected override ValueSource FlowLayer {
				get {
					return flowNode.GetFlowLayer();
				}
			}
		}
	}
}
