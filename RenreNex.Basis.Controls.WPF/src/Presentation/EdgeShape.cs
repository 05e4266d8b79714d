namespace Presentation
{
	/// <summary>
	/// A shape that stands on a link between two nodes.
	/// </summary>
	public abstract class EdgeShape : ResizableNode
	{
		/// <summary>
		/// Creates the shape with the given name.
		/// </summary>
		protected EdgeShape(string name)
			: base(name)
		{
		}
	}
}
