/*
 * Reads the head, tail and description layers from child slots 0, 1 and 2 by position, so the
 * children must keep that order; a child of another type makes the cast throw.
 */
using App.Diagrams.Links;
using Modifications;

namespace App.Diagrams.Elements
{
	public partial class ComponentDescriptor : NodeBase
	{
		public override ShapeLayer Head
		{
			get
			{
				return (ShapeLayer)Children[0];
			}
		}

		public override ConnectorLayer Tail
		{
			get
			{
				return (ConnectorLayer)Children[1];
			}
		}

		private DescriptionLayer Description
		{
			get
			{
				return (DescriptionLayer)Children[2];
			}
		}
	}
}
