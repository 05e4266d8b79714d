using App.Axes;
using Flows;
using Model;

namespace App.Overlays
{
	// Represents a node with a shape and a label.
	public class TwoPortNode
		: NodeWithLinkBase
	{
		// Create a new instance.
		public TwoPortNode(string name)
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
