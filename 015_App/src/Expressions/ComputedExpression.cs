using a;
using ExpressionSemantics;
using C;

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
