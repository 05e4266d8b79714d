/*
 * Reads the head and tail layers from child slots 0 and 1; a child of another type makes the cast
 * throw.
 */
using Modifications;

namespace App.Diagrams.Bases
{
	public partial class ArrowPresentation : ArrowBase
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
	}
}
