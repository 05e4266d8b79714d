using System.Collections;

namespace App.Selection
{
	/// <summary>
	/// A diagram node seen through its layers.
	/// </summary>
	public interface ILayeredNode
	{
		/// <summary>
		/// The layers of the node, in order.
		/// </summary>
		IList CF();
	}
}
