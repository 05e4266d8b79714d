namespace Switching
{
	/// <summary>
	/// The image layer of a drawn element: the library's image layer.
	/// </summary>
	public abstract class ImageLayerBase : App.Layout.ImageItem
	{
	}

	/// <summary>
	/// The image layer of an element.
	/// </summary>
	public class ImageLayer : ImageLayerBase
	{
	}
}
