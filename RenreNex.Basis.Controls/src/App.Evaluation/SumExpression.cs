/*
 * Sums any number of terms by folding them into one chain of additions, then hands that chain to
 * Derivative or Gradient. The fold is rebuilt on every call. ToString lists the terms as written.
 */
using System.Text;
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The sum of the specified terms; no terms sum to zero.
	/// </summary>
	public class SumExpression : App.Expressions.ComputationFunction
	{
		private readonly Expression[] items;

		public SumExpression(params Expression[] items)
		{
			this.items = items;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return this.Fold().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			return this.Fold().Gradient(unit);
		}

		private Expression Fold()
		{
			// With no terms, the sum is a constant 0, and ToString gives "sum ()".
			if (this.items.Length == 0)
			{
				return new App.FunctionTerms.ConstantReturn(0);
			}
			Expression result = this.items[0];
			for (int i = 1; i < this.items.Length; i++)
			{
				// Left fold: for terms a, b and c, the result is (a + b) + c; a single term is
				// returned as it is.
				result = result + this.items[i];
			}
			return result;
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder("sum (");
			for (int i = 0; i < this.items.Length; i++)
			{
				builder.Append(i > 0 ? ", " : "").Append(this.items[i]);
			}
			return builder.Append(")").ToString();
		}
	}
}
