using App.Axes;
using App.Layout;
using Model;

namespace App.Overlays
{
	// Represents a node that holds a curve value.
	public class ConnectedValueNode
		: ReferenceWrapper
	{
		// Return the curve.
		public override CurveShape Curve
		{
			get
			{
				// The curve must be element 0, as the CurveFactory slot order gives it.
				return (CurveShape)this.GetElements()[0];
			}
		}

		// Define whether the node is flagged.
		protected override bool IsFlagged
		{
			get
			{
				// This node is never flagged.
				return false;
			}
		}
	}
}
