using Diagrams.Nodes;

namespace App.Text
{	
	/// <summary>
	/// Represents a node with a label that cannot be resized.
	/// </summary>
	public abstract class LabeledNodeBase : NodeBase
	{
		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		public LabeledNodeBase (string text) : base (text)
		{
		}
		
		/// <summary>
		/// Creates the node metrics.
		/// </summary>
		protected override NodeMetrics CreateMetrics ()
		{
			return new TextNodeMetrics (this);
		}
		
		/// <summary>
		/// Returns whether the label can be resized.
		/// </summary>
		protected override bool CanResizeLabel ()
		{
			// Always false, so the label on nodes of this kind is never resized.
			return false;
		}
		
		/// <summary>
		/// Provides the metrics for the node.
		/// </summary>
		protected class TextNodeMetrics : Diagrams.Views.J.NodeMetricsBase
		{
			/// <summary>
			/// Every node built on this base reports the same fixed slot index.
			/// </summary>
			private static readonly int slotIndex = 19;
			
			private LabeledNodeBase node;
			
			/// <summary>
			/// Initializes the metrics instance.
			/// </summary>
			public TextNodeMetrics (LabeledNodeBase node) : base (node)
			{
				this.node = node;
			}
			
			/// <summary>
			/// Gets the slot index.
			/// </summary>
			public override int GetSlotIndex ()
			{
				return slotIndex;
			}
		}
	}
}
