using a;
using ExpressionSemantics;
using App.Expressions;
using Blocks;
using Expressions;
using StreamAndUnlinkExpressions;

namespace BlockExpressions
{
	/// <summary>
	/// Represents the Block.unlink computation that transfers by the predicate.
	/// </summary>
	public class UnlinkBlock : ExpressionTranslator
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
		/// The predicate
		/// </summary>
		protected readonly Operand P;

		/// <summary>
		/// Initializes a new instance of the <see cref="UnlinkBlock"/> class.
		/// </summary>
		public UnlinkBlock(Operand v, Operand m, Operand p)
		{
			V = v;
			M = m;
			P = p;
		}

		/// <summary>
		/// Transforms itself into the computational expression of type `CE a`.
		/// </summary>
		public override Operand EvaluateLazy(EvalContext scope)
		{
			// The lazy form ignores the chain, block and predicate and always yields an identity
			// block.
			return new IdentityBlock().Translate(scope);
		}

		/// <summary>
		/// Transforms itself into the event computational expression of type `Event (CE a)`.
		/// </summary>
		public override Operand Evaluate(EvalContext scope)
		{
			Space oldScope = scope.GetSpace();
			// The static counter gives every translation its own label, such as
			// "(unlink-block-by-predicate-1)" on the first call, so two unlinks in one model never
			// share space names.
			string s_label = "(unlink-block-by-predicate-" + (upseq++) + ")";
			DerivedSpace labelScope = new DerivedSpace(oldScope, s_label);
			// The delay space hangs off the caller's space, not off the label space; only its name
			// is built from the label's name.
			DelaySpace converterScope = new DelaySpace(scope.GetSpace(), labelScope.GetName() + ".(delay)");
			TransactBlock newQScope = new TransactBlock(converterScope, converterScope.GetName() + ".(transact)");
			CalcSpace newCalcScope = new CalcSpace(converterScope, converterScope.GetName() + ".(calc-transact)");
			// Only the predicate form needs this pair space, and the predicate binding lives in
			// it.
			CalcPairSpace newCalcPairScope = new CalcPairSpace(converterScope, converterScope.GetName() + ".(calc-transact-pair)");
			EvalContext qScope1 = labelScope.GetScope().RetainBindings ("(value)");
			EvalContext qScope2 = newQScope.GetScope().RetainBindings ("(link-chain)");
			EvalContext qScope3 = newCalcScope.GetScope().RetainBindings ("(block)");
			EvalContext qScope4 = newCalcPairScope.GetScope().RetainBindings ("(pred)");
			EvalContext qScope5 = labelScope.GetScope().RetainBindings ("(entity)");
			// Only the "(value)" binding is registered at the root; the other four are reached
			// through the expression built below.
			scope.Root ().AddBinding (qScope1);
			// create the actual computation
			UnlinkBlockByPredicateExpression m1 = new UnlinkBlockByPredicateExpression (qScope1, qScope2, qScope3, qScope4, qScope5);
			UnlinkBlockByPredicateExpression.UnlinkBlockByPredicateEntity e1 = new UnlinkBlockByPredicateExpression.UnlinkBlockByPredicateEntity (m1);
			qScope2.Assign (V);
			// The block operand is always wrapped in RequireBlockChain before it is bound.
			qScope3.Assign (new RequireBlockChain (M));
			qScope5.Assign (e1);
			qScope4.Assign (P);
			// The result binding is assigned last, after all of its inputs are in place.
			qScope1.Assign (m1);
			return new ExpressionWrapper(qScope1);
		}

		/// <summary>
		/// Gets the string representation.
		/// </summary>
		public override string ToString()
		{
			return "Block.unlink(" + V + ", transfer(" + M + ") if " + P + ")";
		}
	}
}
