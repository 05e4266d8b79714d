namespace Blocks2
{
	public class InitExpression : global::Translation.BlockTranslatorBase
	{
		private global::C.ExpressionNode A;
		public
		InitExpression (global::C.ExpressionNode arg)
		{
			this.A = arg;
		}

		/// <summary>
		/// Simplify the expression within the context of first specified unit.
		/// </summary>
		public override global::C.ExpressionNode Generate (global::ExpressionSemantics.EvalContext unit)
		{
			return this.A.Generate (unit);
		}

		/// <summary>
		/// Duplicate the expression within the first specified unit.
		/// </summary>
		public override global::C.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext unit)
		{
			// Advance resolves rather than advances the wrapped node, so both steps give the same
			// result for the same unit.
			return this.A.Generate (unit);
		}

		public override string ToString ()
		{
			return "init (" + this.A + ")";
		}

		public override global::C.Operand ResolveBlock()
		{
			return new global::Blocks.ComputationLift (this.A.ResolveBlock());
		}
	}
}
