using Flows;
using Model;

namespace Presentation
{
	// Represents a resizable node with a single shape.
	public class DefaultResizableNode
		: ResizableNode
	{
		// Create a new instance.
		public DefaultResizableNode(string id)
			: base(id)
		{
		}

		// Return the shape.
		public override ShapeElement Data
		{
			get
			{
				// This node reads only element 0, which must be a shape.
				return (ShapeElement)GetElements()[0];
			}
		}
	}
}
