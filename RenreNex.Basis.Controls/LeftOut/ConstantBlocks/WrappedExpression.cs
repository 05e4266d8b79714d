/*
 * Wraps an operand as a constant: binding rebuilds the wrapper around the bound operand, it emits
 * nothing at an index, and it plans as a ConstantPlan.
 */
namespace ConstantBlocks
{
	/// <summary>
	/// Represents the constant.
	/// </summary>
	public class WrappedExpression: StreamAndUnlinkExpressions.OperandWrapper
	{
		public WrappedExpression (ExpressionSemantics.EvalContext unit, ExpressionTree.Operand operand) : base (unit, operand) 
		{
		}

		public WrappedExpression (ExpressionTree.Operand operand) : base (operand)
		{
		}

		public override ExpressionTree.ExpressionNode Instantiate (ExpressionSemantics.EvalContext unit)
		{
			// Instantiate and Bind both return a new wrapper and leave this one unchanged.
			return new WrappedExpression (unit, this.operand.Bind (unit));
		}

		public override ExpressionTree.ExpressionNode Bind (ExpressionSemantics.EvalContext unit)
		{
			return new WrappedExpression (unit, this.operand.Bind (unit));
		}

		public override void EmitStatementsAt (System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
		{
		}

		public override string ToString ()
		{
			// The null-conditional call yields "const ()" for a null operand.
			return "const (" + operand?.ToString () + ")";
		}

		public override ExpressionTree.Operand ToPlan ()
		{
			return new F.ConstantPlan (this.operand);
		}
	}
}
