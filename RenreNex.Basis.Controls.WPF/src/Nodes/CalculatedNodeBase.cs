using Presentation;

namespace Nodes
{
	/// <summary>
	/// A node whose value is calculated from an equation.
	/// </summary>
	public abstract class CalculatedNodeBase : Captions.RectangleBase
	{
		/// <summary>
		/// Creates the node with the given name.
		/// </summary>
		protected CalculatedNodeBase(string name)
			: base(name)
		{
		}
	}
}
