/*
 * Routes ref(expr) by the space of the translation unit. Transaction spaces read the reference
 * through ReferenceValue, block spaces get a ComputationException operand, and every other space
 * builds a RefComputation.
 */
namespace App.Expressions
{
	/// <summary>
	/// Represents the ref function that reads a reference.
	/// </summary>
	/// <remarks>
	/// ref (expr).
	/// </remarks>
	public class RefFunction : global::Expressions.ExpressionTranslator
	{
		private global::ExpressionTree.Operand argument;
		
		public RefFunction(global::ExpressionTree.Operand argument)
		{
			this.argument = argument;
		}
		
		#pragma warning disable 1591
		public override global::ExpressionTree.Operand Translate(global::ExpressionSemantics.EvalContext unit)
		{
			// The transaction space is tested first, so a space that answers yes to both checks
			// takes the ReferenceValue path.
			if (unit.Space().IsTransactSpace())
			{
				return new ReferenceValue(argument).Translate(unit);
			}
			if (unit.Space().IsBlockSpace())
			{
				// The exception object is returned as the translated operand rather than thrown,
				// so the error travels onward in the tree.
				return new global::ExpressionErrors.ComputationException("The ref function cannot be nested within block computation");
			}
			return new RefComputation(argument).Rewrite(unit);
		}
		
		public override global::ExpressionTree.Operand TranslateDirect(global::ExpressionSemantics.EvalContext unit)
		{
			if (unit.Space().IsTransactSpace())
			{
				return new ReferenceValue(argument).TranslateDirect(unit);
			}
			if (unit.Space().IsBlockSpace())
			{
				return new global::ExpressionErrors.ComputationException("The ref function cannot be nested within block computation");
			}
			return new RefComputation(argument).RewriteLazy(unit);
		}
		#pragma warning restore 1591
		
		public override string ToString()
		{
			return "ref(" + argument + ")";
		}
	}
}
