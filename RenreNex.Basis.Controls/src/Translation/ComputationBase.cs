using ExpressionSemantics;
using ExpressionTree;

namespace Translation
{
	/// <summary>
	/// A node of the generated model that holds no constant value.
	/// </summary>
	public abstract class ComputationBase : ExpressionNode
	{
		protected ComputationBase ()
		{
		}

		public override ExpressionInfo DescribeExpression ()
		{
			return null;
		}
	}
}
