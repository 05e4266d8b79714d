/*
 * Turns a release call into a freshly named nested block whose body is a ReleaseBlockComputation
 * over the operand, and returns a wrapper of that block's context. The plain Translate path
 * instead yields a translated IdentityBlock and does not use the operand.
 */
namespace App.Expressions
{
	/// <summary>
	/// Represents a release function.
	/// </summary>
	/// <remarks>
	/// release (expr).
	/// </remarks>
	public class BlockRelease : global::Expressions.ExpressionTranslator
	{
		/// <summary>
		/// Shared by all instances. Each TranslateDirect takes the next value, so block names run
		/// (release-block-1), (release-block-2) and so on.
		/// </summary>
		private static long nextBlockId = 1;
		
		private global::ExpressionTree.Operand inner;
		
		public BlockRelease (global::ExpressionTree.Operand inner)
		{
			this.inner = inner;
		}
		
		#pragma warning disable 1591
		public override global::ExpressionTree.Operand Translate(global::ExpressionSemantics.EvalContext unit)
		{
			return new global::Blocks.IdentityBlock ().Translate (unit);
		}
		
		public override global::ExpressionTree.Operand TranslateDirect(global::ExpressionSemantics.EvalContext unit)
		{
			global::ExpressionSemantics.Space sp =
				unit.Space ();
			global::ExpressionSemantics.EvalContext recv = 
				new global::Expressions.NamedBlock (sp, "(release-block-" + (nextBlockId++).ToString () + ")").Enter ().Declare ("(value)");
			unit.Nested ().Add (recv);
			recv.SetBody (new global::BlockComputations.ReleaseBlockComputation (inner));
			return new ExpressionWrapper (recv);
		}
		#pragma warning restore 1591

		public override string ToString()
		{
			return "Block.release(" + inner + ")";
		}
	}
}
