/*
 * An overlay control whose source is the curve style in its first child, and which does not allow
 * self links.
 */
using Modifications;

namespace App.Diagrams.Links
{
	public class ConnectionNode : OverlayControlBase
	{
		public override CurveStyle GetSource ()
		{
			return (CurveStyle)Children [0];
		}

		protected override bool IsSelfLinkAllowed {
			get {
				return false;
			}
		}
	}
}
