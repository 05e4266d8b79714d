using System.Text;
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// An aggregate of the specified terms (the maximum, minimum, mean, sum or product, by stage),
	/// computed in a unit of its own.
	/// </summary>
	public class AggregateComputation : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Stage stage;
		private readonly Expression[] items;

		public AggregateComputation(Stage stage, params Expression[] items)
		{
			this.stage = stage;
			this.items = items;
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
			string name = "(aggregate-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetValue(new App.Blocks.AggregateExpression(this.stage, this.items));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return Format(this.stage, this.items);
		}

		/// <summary>
		/// Return the aggregate as written: the function's name (min, max, mean, sum or prod, by
		/// stage) and its terms.
		/// </summary>
		public static string Format(Stage stage, Expression[] items)
		{
			string[] names = { "min", "max", "mean", "sum", "prod" };
			StringBuilder builder = new StringBuilder(names[(int)stage] + "(");
			for (int i = 0; i < items.Length; i++)
			{
				builder.Append(i > 0 ? ", " : "").Append(items[i]);
			}
			return builder.Append(")").ToString();
		}
	}
}
