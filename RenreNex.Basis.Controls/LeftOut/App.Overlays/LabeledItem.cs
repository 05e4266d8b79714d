using App.Axes;
using App.Layout;
using Flows;

namespace App.Overlays
{
	/// <summary>
	/// It represents an item made of a shape and an image.
	/// </summary>
	public class LabeledItem : NamedItem
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="name">The item name.</param>
		public LabeledItem(string name) : base(name)
		{
		}

		public override ShapeElement GetFirstPart()
		{
			// The shape must be the first element and the image the second; the cast throws
			// otherwise, and the index throws if there are fewer elements.
			return (ShapeElement)GetElements()[0];
		}

		public override ImageItem GetSecondPart()
		{
			return (ImageItem)GetElements()[1];
		}
	}
}
