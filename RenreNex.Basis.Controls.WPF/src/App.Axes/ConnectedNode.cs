using App.Layout;
using Flows;
using Model;
using Presentation;

namespace App.Axes
{
	// Represents a node with a shape and an image.
	public class ConnectedNode
		: ObservableShape
	{
		// Create a new instance.
		public ConnectedNode(string name)
			: base(name)
		{
		}

		// Return the shape.
		public override ShapeElement Data
		{
			get
			{
				// Slot 0 holds the shape and slot 1 the image; the casts throw if the element
				// order differs.
				return (ShapeElement)GetElements()[0];
			}
		}

		// Return the image.
		public override ImageItem Display
		{
			get
			{
				return (ImageItem)GetElements()[1];
			}
		}
	}
}
