/*
 * Turns a counter's total transact count into a reference to a new value unit. Gradient makes a
 * timer node in the unit's context, under a name numbered from a static counter shared by every
 * instance, adds its value unit to the given unit's inputs, gives it category Value4 and a
 * TransactCounterTotal of the counter expression, and returns a map reference to it. Derivative is
 * that of the constant 0.
 */
using CodeDomAdapters;
using ModelGraph;

namespace ComputeNodes
{
	/// <summary>
	/// The total count of transacts passed through a transact counter: <c>TransactCounter.totalCount</c>.
	/// </summary>
	public class TransactCounterTotalCountDispatcher : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression counter0;

		public TransactCounterTotalCountDispatcher(Expression counter0)
		{
			this.counter0 = counter0;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new App.FunctionTerms.ConstantReturn(0).Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			// The post-increment makes names unique across calls: the first call uses
			// "(transact-counter-total-count-1)", the next "(transact-counter-total-count-2)".
			string name = "(transact-counter-total-count-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetCategory(Status.Value4);
			value.SetValue(new TransactCounterTotal(this.counter0));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "TransactCounter.totalCount(" + this.counter0 + ")";
		}
	}
}
