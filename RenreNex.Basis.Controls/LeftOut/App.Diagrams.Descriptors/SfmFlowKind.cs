using System;
using Adapters;
using App.Selection;
using Diagrams.Parameters;

namespace App.Diagrams.Descriptors
{
	/// <summary>
	/// This is the kind that specifies a SFM flow.
	/// </summary>
	public class SfmFlowKind : ElementKind
	{
		private static SfmFlowKind sharedInstance = new SfmFlowKind();
		
		/// <summary>
		/// The order here fixes the layer indices that FlowNode reads: polygonal at zero, flow
		/// chart at one.
		/// </summary>
		private static IContainer[] ports = {
			PolygonalDiagramNodeModel.PolygonalLayerDefinition,
			FlowChartDiagramNodeModel.FlowChartLayerDefinition
		};
		
		private SfmFlowKind()
		{
		}

		/// <summary>
		/// Gets the shared instance of the <code>SfmFlowKind</code> class.
		/// </summary>
		public static SfmFlowKind Instance()
		{
			return sharedInstance;
		}

		/// <summary>
		/// Gets the type name of the kind.
		/// </summary>
		public override String GetTypeName()
		{
			// This name identifies the kind and is kept apart from the display name, which may be
			// changed freely.
			return "RenreNex.SFM.Flow";
		}
		
		/// <summary>
		/// Gets the display name of the kind.
		/// </summary>
		public override String GetDisplayName()
		{
			return "SFM Flow";
		}

		/// <summary>
		/// Gets a sequence of layer definitions.
		/// </summary>
		public override IContainer[] GetPorts()
		{
			// The shared array is returned itself, so a caller that writes to it changes the ports
			// for every user.
			return ports;
		}
	}
}
