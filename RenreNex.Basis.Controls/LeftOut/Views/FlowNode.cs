using B;
using SfmFlows;
using Tracking;
using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;
using System.Reflection;

namespace Views
{
	/// <summary>
	/// Represents the diagram node of type Flow.
	/// </summary>
	public class FlowNode : NodeBase, IPropertySheetProvider
	{
		#region Properties

		/// <summary>
		/// Get the top polygonal layer.
		/// </summary>
		public override PolygonLayer GetPolygonalLayer()
		{
			// Index 0 holds the top layer; a wrong element type throws InvalidCastException rather
			// than returning null.
			return (PolygonLayer)this.CF()[0];
		}

		/// <summary>
		/// Get the bottom flow layer.
		/// </summary>
		public override FlowLayerModel GetFlowLayer()
		{
			return (FlowLayerModel)this.CF()[1];
		}

		/// <summary>
		/// Get the bounds of the bottom flow layer.
		/// </summary>
		public override LayerBounds GetFlowLayerData()
		{
			// Reads index 1 directly, so an override of GetFlowLayer does not change these bounds.
			return ((FlowLayerModel)this.CF()[1]).z();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Get the property sheet for editing the diagram node.
		/// </summary>
		public IPropertySheet GetPropertySheet()
		{
			return new NodePropertySheet(this);
		}

		#endregion

		#region Property Sheet

		/// <summary>
		/// Represents a property sheet for editing the diagram node.
		/// </summary>
		[Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : FlowPropertySheet
		{
			/// <summary>
			/// Create a new property sheet.
			/// </summary>
			public NodePropertySheet(IFlowNode flowNode)
			{
				this.flowNode = flowNode;
			}

			/// <summary>
			/// Get the top polygonal layer.
			/// </summary>
			protected override PolygonLayer PolygonalLayer
			{
				get
				{
					// Fetched through the node on every read, so the sheet follows later layer
					// changes instead of keeping a copy.
					return flowNode.GetPolygonalLayer();
				}
			}

			/// <summary>
			/// Get the bottom flow layer.
			/// </summary>
			protected override FlowLayerModel FlowLayer
			{
				get
				{
					return flowNode.GetFlowLayer();
				}
			}
		}

		#endregion
	}
}
