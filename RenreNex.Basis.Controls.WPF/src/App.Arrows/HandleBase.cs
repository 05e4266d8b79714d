using StockFlow.Connectors;

namespace App.Arrows
{
	/// <summary>
	/// The state of an element handled on the canvas: the element it belongs to and the order
	/// in which its handles are drawn.
	/// </summary>
	public abstract class HandleBase : ShapeViewBase
	{
		/// <summary>
		/// Gets or sets the element the handles belong to.
		/// </summary>
		public ViewElement Owner { get; set; }

		/// <summary>
		/// Returns the order the handles are drawn in; lower first.
		/// </summary>
		public virtual int GetLayerOrder()
		{
			return 0;
		}
	}
}
