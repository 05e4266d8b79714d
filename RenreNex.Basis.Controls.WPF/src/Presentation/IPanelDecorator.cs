namespace Presentation
{
	/// <summary>
	/// A decorator of a node that lies on the panel of the node, under its shape.
	/// </summary>
	public interface IPanelDecorator : INodeDecorator
	{
	}
}
