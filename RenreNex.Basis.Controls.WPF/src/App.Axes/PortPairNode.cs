using Flows;
using Model;
using Presentation;

namespace App.Axes
{
	// Represents a node with a shape and a label.
	public class PortPairNode
		: NodeWithLinkBase
	{
		// Create a new instance.
		public PortPairNode(string name)
			: base(name)
		{
		}

		// Return the shape.
		public override ShapeElement PrimaryData
		{
			get
			{
				// Element 0 must be a shape and element 1 a label, or the casts throw.
				return (ShapeElement)GetElements()[0];
			}
		}

		// Return the label.
		public override LabelElement SecondaryData
		{
			get
			{
				return (LabelElement)GetElements()[1];
			}
		}
	}
}
