namespace BlockComputations
{
	public class InitExpression : global::Translation.BlockTranslatorBase
	{
		private global::ExpressionTree.ExpressionNode A;
		public
		InitExpression (global::ExpressionTree.ExpressionNode arg)
		{
			this.A = arg;
		}

		/// <summary>
		/// Simplify the expression within the context of first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext unit)
		{
			return this.A.Generate (unit);
		}

		/// <summary>
		/// Duplicate the expression within the first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext unit)
		{
			// Advance resolves rather than advances the wrapped node, so both steps give the same
			// result for the same unit.
			return this.A.Generate (unit);
		}

		public override string ToString ()
		{
			return "init (" + this.A + ")";
		}

		public override global::ExpressionTree.Operand ResolveBlock()
		{
			return new global::Blocks.ComputationLift (this.A.ResolveBlock());
		}
	}
}
