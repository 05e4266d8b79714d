using App.Axes;
using App.Layout;
using Flows;
using Model;

namespace App.Overlays
{
	// Represents a base module node.
	public abstract class ModuleNodeBase
		: ModuleBase
	{
		// Create the new instance.
		public ModuleNodeBase(string id)
			: base(id)
		{
		}
	}

	// Represents a module node.
	public class ModuleNode
		: ModuleNodeBase
	{
		// Create the new instance.
		public ModuleNode(string id)
			: base(id)
		{
		}

		// Return the shape.
		public override ShapeElement Data
		{
			get
			{
				// Element 0 must be a shape and element 1 an image, or the casts throw.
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
