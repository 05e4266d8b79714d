/*
 * A dual node whose left side is the shape-layer child and whose right side is the label-layer
 * child.
 */
using Modifications;

namespace App.Diagrams.Links
{
	public class DualInputNode : DualNodeBase
	{
		public override ShapeLayer GetLeft ()
		{
			return (ShapeLayer)Children [0];
		}

		public override LabelLayer GetRight ()
		{
			return (LabelLayer)Children [1];
		}
	}
}
