using App.Diagrams.Bases.H;

namespace ShapeRendering.v
{
	/// <summary>
	/// The view of a node, made by the node from itself; the nodes tell their views apart by
	/// priority.
	/// </summary>
	public abstract class ViewBase : NodeViewBase
	{
		protected ViewBase(object node) : base(node)
		{
		}
	}
}
