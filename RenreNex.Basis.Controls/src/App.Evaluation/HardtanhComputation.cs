/*
 * Turns the link-chain total-wait-time function into model units. Derivative gives what a literal
 * 0.0 term gives. Gradient adds a new timer node in the unit's context, makes that node's
 * "(value)" unit an input of the caller's unit, fills it with the wait-time expression, and
 * returns a reference to it.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The total time that transacts have waited in a link chain: <c>LinkChain.totalWaitTime</c>.
	/// </summary>
	public class HardtanhComputation : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression chain;

		public HardtanhComputation(Expression chain)
		{
			this.chain = chain;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new ComputeNodes.DoubleValueTerm(0.0).Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			// The counter is static, so every instance draws from one sequence: the first call
			// gets suffix 1, the second gets 2, and so on.
			string name = "(link-chain-total-wait-time-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetCategory(Status.Value4);
			value.SetValue(new App.Blocks.TotalWaitTimeExpression(this.chain));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "LinkChain.totalWaitTime(" + this.chain + ")";
		}
	}
}
