/*
 * Turns a counter's transact rate into a reference to a new value unit. Gradient makes a timer
 * node in the unit's context, under a name numbered from a static counter shared by every
 * instance, adds its value unit to the given unit's inputs, gives it category Value4 and a
 * TransactCounterRate of the counter expression, and returns a map reference to it. Derivative is
 * that of the double 0.0.
 */
using CodeDomAdapters;
using ModelGraph;

namespace ComputeNodes
{
	/// <summary>
	/// The rate of transacts passing through a transact counter: <c>TransactCounter.rate</c>.
	/// </summary>
	public class TransactCounterRateDispatcher : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression counter0;

		public TransactCounterRateDispatcher(Expression counter0)
		{
			this.counter0 = counter0;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new DoubleValueTerm(0.0).Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			// The post-increment makes names unique across calls: the first call uses
			// "(transact-counter-rate-1)", the next "(transact-counter-rate-2)".
			string name = "(transact-counter-rate-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetCategory(Status.Value4);
			value.SetValue(new TransactCounterRate(this.counter0));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "TransactCounter.rate(" + this.counter0 + ")";
		}
	}
}
