using App.Diagrams.Links;

namespace App.Diagrams.Bases.NodeViews
{
	/// <summary>
	/// A view of a node.
	/// </summary>
	public abstract class NodeViewBase : ViewHandle
	{
		protected NodeViewBase(object node) : base(node)
		{
		}
	}
}
