using App.Layout;

namespace Presentation
{
	/// <summary>
	/// A node whose text is laid out by an image item.
	/// </summary>
	public interface ILayoutHost
	{
		/// <summary>
		/// Returns the item that lays out the node's text.
		/// </summary>
		ImageItem GetLayout();
	}
}
