/*
 * An element node that exposes its first child as the owner shape layer and its second child as
 * the target port layer.
 */
using App.Diagrams.Bases;
using Modifications;

namespace App.Diagrams.Links
{
	public class ValueNode : ElementNodeBase
	{
		public override ShapeLayer GetOwner ()
		{
			return (ShapeLayer)Children [0];
		}

		public override PortLayer GetTarget ()
		{
			return (PortLayer)Children [1];
		}
	}
}
