using App.Blocks;
using App.Expressions;
using App.Facility;
using CodeDomAdapters;
using ModelGraph;
using Expressions;

namespace App.Evaluation
{
	/// <summary>
	/// The operator <c>if...then...else</c>.
	/// </summary>
	public class ConditionalTerm : ComputationFunction
	{
		/// <summary>
		/// Shared by every instance, so each generated name gets a distinct number; it is not
		/// synchronized, so concurrent translations could produce the same number.
		/// </summary>
		private static long counter;

		private readonly Expression condition;
		private readonly Expression trueExpression;
		private readonly Expression falseExpression;

		/// <summary>
		/// Initializes a new instance with the specified operator arguments.
		/// </summary>
		/// <param name="trueExpression">Contains the expression returned if the condition expression <paramref name="condition"/> is true.</param>
		/// <param name="falseExpression">Contains the expression returned if the condition expression <paramref name="condition"/> is false.</param>
		/// <param name="condition">Defines the condition.</param>
		public ConditionalTerm(Expression condition, Expression trueExpression, Expression falseExpression)
		{
			this.condition = condition;
			this.trueExpression = trueExpression;
			this.falseExpression = falseExpression;
		}

		/// <summary>
		/// Provides 'at time' translation.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			var context = unit.GetContext();
			// Post-increment hands out the current number and advances it, so names go "(cond-1)",
			// "(cond-2)" and so on.
			var index = counter++;
			var name = string.Concat("(cond-", index.ToString(), ")");
			var builder = new ProcessBuilder(context, name);
			var value = builder.Value().Lookup("(value)");
			
			// The value is registered among the unit inputs before its computation is assigned;
			// the returned reference points at this registered value.
			unit.GetInputs().AddUnit(value);
			// Delayed translation wraps each operand in an InitWrapper and evaluates through the
			// init unit, while start translation passes the operands unwrapped.
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new App.Translation.o(
				new InitWrapper(this.condition),
				new InitWrapper(this.trueExpression),
				new InitWrapper(this.falseExpression))));

			return new MapReference(value);
		}

		/// <summary>
		/// Prvides 'start' translation.
		/// </summary>
		public override Expression Gradient(DataUnit unit)
		{
			var context = unit.GetContext();
			var index = counter++;
			var name = string.Concat("(cond-", index.ToString(), ")");
			var builder = new ProcessBuilder(context, name);
			var value = builder.Value().Lookup("(value)");
			
			unit.GetInputs().AddUnit(value);
			value.SetValue(new App.Translation.o(this.condition, this.trueExpression, this.falseExpression));

			return new MapReference(value);
		}

		public override string ToString()
		{
			// Null operands print as empty text, so a missing part shows as "if  then x else y"
			// rather than throwing.
			return "if " + this.condition?.ToString() + " then " +
				this.trueExpression?.ToString() + " else " + this.falseExpression?.ToString();
		}

		static ConditionalTerm()
		{
			// Numbering starts at 1, so the first name is "(cond-1)".
			counter = 1L;
		}
	}
}
