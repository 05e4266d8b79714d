/*
 * Turns the link-chain wait-time statistics into model units. Derivative gives what an empty
 * computation gives. Gradient adds a new, uniquely numbered timer node in the unit's context,
 * registers its "(value)" unit as an input of the caller's unit, sets its category, and fills it
 * with a wait-time expression.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The statistics of the time that transacts wait in a link chain: <c>LinkChain.waitTime</c>.
	/// </summary>
	public class SigmoidComputation : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression chain;

		public SigmoidComputation(Expression chain)
		{
			this.chain = chain;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new EmptyComputation().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(link-chain-wait-time-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			// The category is set before the value, in the same order as the other timer-node
			// functions.
			value.SetCategory(Status.Value4);
			value.SetValue(new App.Blocks.WaitTimeExpression(this.chain));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "LinkChain.waitTime(" + this.chain + ")";
		}
	}
}
