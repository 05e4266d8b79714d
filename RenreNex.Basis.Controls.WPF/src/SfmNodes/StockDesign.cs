using Abstractions;
using Flows;

namespace SfmNodes
{
	/// <summary>
	/// Reads the design of a stock node.
	/// </summary>
	public static class StockDesign
	{
		/// <summary>
		/// Returns the scale of the design: the type of the stock.
		/// </summary>
		public static Scale GetScale(this Stock design)
		{
			return design.StockType();
		}
	}
}
