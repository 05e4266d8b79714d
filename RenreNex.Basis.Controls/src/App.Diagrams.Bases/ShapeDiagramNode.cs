/*
 * A resizable shape whose state is the shape layer held as its first child.
 */
using Modifications;
using ShapeRendering;

namespace App.Diagrams.Bases
{
	public class ShapeDiagramNode : ResizableShape
	{
		public ShapeDiagramNode (string name) : base (name)
		{
		}

		public override ShapeLayer GetState ()
		{
			return (ShapeLayer)Children [0];
		}
	}
}
