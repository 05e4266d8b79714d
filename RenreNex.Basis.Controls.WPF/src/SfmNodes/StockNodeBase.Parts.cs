using Flows;

namespace SfmNodes
{
	public abstract partial class StockNodeBase
	{
		/// <summary>
		/// Returns the stock of the node.
		/// </summary>
		public virtual Stock GetStock()
		{
			return GetNamedNode();
		}

		/// <summary>
		/// Returns the design of the node: its stock, whose type is the design's scale.
		/// </summary>
		public Stock GetDesign()
		{
			return GetStock();
		}
	}
}
