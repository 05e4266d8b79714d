/*
 * Turns the signal-merge function into model units. Derivative and Gradient both go through
 * Create. Create makes a fresh timer node named from the shared counter, adds its "(value)" unit
 * to the caller's inputs, wraps a merge of the two signals together with that unit's init unit,
 * and returns a reference.
 */
using App.Blocks;
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The signal triggered whenever either of two signals is triggered: <c>Signal.merge</c>.
	/// </summary>
	public class MergeComputation : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression first;
		private readonly Expression second;

		public MergeComputation(Expression first, Expression second)
		{
			this.first = first;
			this.second = second;
		}

		public override Expression Derivative(DataUnit unit)
		{
			// Each call builds a new node, so calling both Derivative and Gradient on one unit
			// yields two separate merge nodes with suffixes such as 1 and 2.
			return this.Create(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			return this.Create(unit);
		}

		private Expression Create(DataUnit unit)
		{
			string name = "(merge-signals-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			// The unit's own init unit is handed to the computation together with the merge of the
			// two signals.
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new SignalMerge(this.first, this.second)));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Signal.merge(" + this.first + ", " + this.second + ")";
		}
	}
}
