/*
 * A text-editing node whose input is the shape-layer child and whose output is the label-layer
 * child.
 */
using App.Diagrams.Bases;
using Modifications;

namespace App.Diagrams.Links
{
	public class PanelNode : NodeBase
	{
		public PanelNode (string name) : base (name)
		{
		}

		public override ShapeLayer GetInput ()
		{
			return (ShapeLayer)Children [0];
		}

		public override LabelLayer GetOutput ()
		{
			return (LabelLayer)Children [1];
		}
	}
}
