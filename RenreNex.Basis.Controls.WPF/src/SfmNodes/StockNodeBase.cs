using Abstractions;
using Flows;

namespace SfmNodes
{
	/// <summary>
	/// Represents an abstract stock node.
	/// </summary>
	public abstract partial class StockNodeBase : SelectableLink
	{
		/// <summary>
		/// Called before the stock changes.
		/// </summary>
		protected virtual void OnStockChanging(Weighting kind)
		{
		}

		/// <summary>
		/// Called after the stock has changed.
		/// </summary>
		protected virtual void OnStockChanged(Weighting kind)
		{
		}

		/// <summary>
		/// Adapts the stock listener signature to the virtual hooks; the stock argument is dropped.
		/// </summary>
		private void StockChanging(Stock stock, Weighting kind)
		{
			OnStockChanging(kind);
		}

		private void StockChanged(Stock stock, Weighting kind)
		{
			OnStockChanged(kind);
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		protected StockNodeBase(string nickname) : base(nickname)
		{
			// Subscribes from the base constructor, so GetStock is called on a derived object that
			// is not yet fully constructed.
			GetStock().AddFlowListener(new MoveHandler(StockChanging));
			GetStock().AddStockListener(new MoveHandler(StockChanged));
		}
	}
}
