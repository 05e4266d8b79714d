using ExpressionSemantics;
using ExpressionTree;

namespace Expressions
{
	/// <summary>
	/// An expression whose value is computed while the model runs, so it has no constant value.
	/// </summary>
	public abstract class ComputedExpression : Operand
	{
		protected ComputedExpression ()
		{
		}

		public override ExpressionInfo ToConstant ()
		{
			return null;
		}
	}
}
