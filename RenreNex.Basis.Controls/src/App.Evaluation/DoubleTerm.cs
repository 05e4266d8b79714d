/*
 * Builds Signal.exponential from a rate expression. Derivative and Gradient do the same thing:
 * each call creates a new numbered timer node and sets, on its value unit, a reference computation
 * over the unit's init unit and a signal expression.
 */
using App.Blocks;
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// A signal triggered at exponentially distributed intervals: <c>Signal.exponential</c>.
	/// </summary>
	public class DoubleTerm : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression rate;

		public DoubleTerm(Expression rate)
		{
			this.rate = rate;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return this.Create(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			return this.Create(unit);
		}

		private Expression Create(DataUnit unit)
		{
			// Both paths share one static counter, so calling Derivative and then Gradient yields
			// names ending -1 and -2.
			string name = "(create-exponential-signal-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new App.Translation.SignalExpression(this.rate)));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Signal.exponential(" + this.rate + ")";
		}
	}
}
