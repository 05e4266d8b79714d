using a;
using ExpressionSemantics;
using App.Expressions;
using Blocks;
using Expressions;
using StreamAndUnlinkExpressions;

namespace BlockExpressions
{
	/// <summary>
	/// Represents the Block.unlinkN computation that transfers the specified count.
	/// </summary>
	public class UnlinkNBlock : ExpressionTranslator
	{
		/// <summary>
		/// Holds count.
		/// </summary>
		private static long upseq = 1;

		/// <summary>
		/// The link chain.
		/// </summary>
		protected readonly Operand V;

		/// <summary>
		/// The block.
		/// </summary>
		protected readonly Operand M;

		/// <summary>
		/// The count of blocks to be unlinked
		/// </summary>
		protected readonly Operand C;

		/// <summary>
		/// Initializes a new instance of the <see cref="UnlinkNBlock"/> class.
		/// </summary>
		public UnlinkNBlock(Operand v, Operand m, Operand c)
		{
			V = v;
			M = m;
			C = c;
		}

		/// <summary>
		/// Transforms itself into the computational expression of type `CE a`.
		/// </summary>
		public override Operand EvaluateLazy(EvalContext scope)
		{
			// The lazy form ignores the chain, block and count and always yields an identity
			// block.
			return new IdentityBlock().Translate(scope);
		}

		/// <summary>
		/// Transforms itself into the event computational expression of type `Event (CE a)`.
		/// </summary>
		public override Operand Evaluate(EvalContext scope)
		{
			Space oldScope = scope.GetSpace();
			// This counter is separate from the one in the predicate form, so both can reach the
			// same number, but the prefixes keep the labels apart, e.g. "(unlink-block-n-1)".
			string s_label = "(unlink-block-n-" + (upseq++) + ")";
			DerivedSpace labelScope = new DerivedSpace(oldScope, s_label);
			// The delay space hangs off the caller's space; only its name derives from the label
			// space.
			DelaySpace converterScope = new DelaySpace(scope.GetSpace(), labelScope.GetName() + ".(delay)");
			TransactBlock newQScope = new TransactBlock(converterScope, converterScope.GetName() + ".(transact)");
			CalcSpace newCalcScope = new CalcSpace(converterScope, converterScope.GetName() + ".(calc-transact)");
			EvalContext qScope1 = labelScope.GetScope().RetainBindings ("(value)");
			EvalContext qScope2 = newQScope.GetScope().RetainBindings ("(link-chain)");
			EvalContext qScope3 = newCalcScope.GetScope().RetainBindings ("(block)");
			// The count is bound in the same calc space as the block, unlike the predicate form,
			// which uses a separate pair space.
			EvalContext qScope4 = newCalcScope.GetScope().RetainBindings ("(count)");
			EvalContext qScope5 = labelScope.GetScope().RetainBindings ("(entity)");
			// Only the "(value)" binding goes to the root; the rest are reached through the
			// expression.
			scope.Root ().AddBinding (qScope1);
			// create the actual computation
			UnlinkBlockNExpression m1 = new UnlinkBlockNExpression (qScope1, qScope2, qScope3, qScope4, qScope5);
			UnlinkBlockNExpression.UnlinkBlockNEntity e1 = new UnlinkBlockNExpression.UnlinkBlockNEntity (m1);
			qScope2.Assign (V);
			qScope3.Assign (new RequireBlockChain (M));
			qScope5.Assign (e1);
			qScope4.Assign (C);
			// The result is assigned last, once its inputs are bound.
			qScope1.Assign (m1);
			return new ExpressionWrapper(qScope1);
		}

		/// <summary>
		/// Gets the string representation.
		/// </summary>
		public override string ToString()
		{
			return "Block.unlinkN(" + V + ", transfer(" + M + "), " + C + ")";
		}
	}
}
