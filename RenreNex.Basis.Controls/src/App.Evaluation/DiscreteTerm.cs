using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Models;
using Simulation.Expressions;

namespace App.Evaluation
{
	/// <summary>
	/// Defines the unary operator <c>discrete</c>.
	/// </summary>
	public class DiscreteTerm : ComputationFunction
	{
		/// <summary>
		/// Used only by start translation, whose names look like "(discrete-1)".
		/// </summary>
		private static long counter;

		private readonly Expression expression;

		/// <summary>
		/// Initializes a new instance with the specified inner expression.
		/// </summary>
		public DiscreteTerm(Expression expression)
		{
			this.expression = expression;
		}
		
		/// <summary>
		/// Provides 'at time' translation.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			// Delayed translation goes straight to the derivative of the inner expression and
			// creates no node.
			return this.expression.Derivative(unit);
		}

		/// <summary>
		/// Provides 'start' translation.
		/// </summary>
		public override Expression Gradient(DataUnit unit)
		{
			// When the context is already a TimerBase, the expression is translated in place
			// rather than wrapped in another timer, so nested discrete terms add only one node.
			if (unit.GetContext() is TimerBase)
			{
				return this.expression.Gradient(unit);
			}
			
			var context = unit.GetContext();
			var index = counter++;
			var name = string.Concat("(discrete-", index.ToString(), ")");
			var builder = new TimerBase(context, name);
			var value = builder.Value().Lookup("(value)");
			
			unit.GetInputs().AddUnit(value);
			// The inner expression is kept unevaluated inside DiscreteOption.
			value.SetValue(new DiscreteOption(this.expression));

			return new MapReference(value);
		}

		public override string ToString()
		{
			return "discrete (" + this.expression?.ToString() + ")";
		}

		static DiscreteTerm()
		{
			counter = 1L;
		}
	}
}
