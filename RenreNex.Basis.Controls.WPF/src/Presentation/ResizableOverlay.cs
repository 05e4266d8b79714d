namespace Presentation
{
	/// <summary>
	/// A resizable node drawn over the diagram, over the nodes it stands for.
	/// </summary>
	public abstract class ResizableOverlay : Captions.RectangleBase
	{
		/// <summary>
		/// Creates the node with the given name.
		/// </summary>
		protected ResizableOverlay(string name)
			: base(name)
		{
		}
	}
}
