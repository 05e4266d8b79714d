/*
 * Turns the match-chain block into model units. Derivative gives what an identity block gives.
 * Gradient creates a transact scope named from the static counter, makes its "(value)" unit an
 * input of the caller's unit, sets a match-chain expression for the chain, and returns a reference
 * to that unit.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The block that matches transacts in a match chain: <c>Block.matchChain</c>.
	/// </summary>
	public class ReverseComputation : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression chain;

		public ReverseComputation(Expression chain)
		{
			this.chain = chain;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new App.Facility.IdentityBlock().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(match-chain-block-" + (counter++).ToString() + ")";
			DataUnit value = new App.Expressions.TransactScope(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetValue(new App.Blocks.MatchChainExpression(this.chain));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Block.matchChain (" + this.chain + ")";
		}
	}
}
