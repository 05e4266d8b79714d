using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// An expression that carries a name, as it was written in the model; it translates as the
	/// expression itself.
	/// </summary>
	public class NamedComputation : App.Expressions.ComputationFunction
	{
		private readonly Expression expression;
		private readonly string name;

		public NamedComputation(Expression expression, string name)
		{
			this.expression = expression;
			this.name = name;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return this.expression.Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			return this.expression.Gradient(unit);
		}

		public override string ToString()
		{
			return this.name;
		}
	}
}
