using App.Blocks;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Models;
using Simulation.Expressions;

namespace App.Evaluation
{
	/// <summary>
	/// Defines the unary operator <c>const</c> that represents constant data.
	/// </summary>
	public class ConstantTerm : ComputationFunction
	{
		/// <summary>
		/// Shared across instances and both translation modes; names get a distinct number, but the
		/// counter is not synchronized.
		/// </summary>
		private static long counter;

		private readonly Expression expression;

		/// <summary>
		/// Initializes a new instance with the specified inner expression.
		/// </summary>
		public ConstantTerm(Expression expression)
		{
			this.expression = expression;
		}

		/// <summary>
		/// Provides 'at time' translation.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			return TranslateConstant(unit, this.expression);
		}

		/// <summary>
		/// Provides 'start' translation.
		/// </summary>
		public override Expression Gradient(DataUnit unit)
		{
			return TranslateConstant(unit, this.expression);
		}

		/// <summary>
		/// Translates the specified expression by the specified translator.
		/// </summary>
		public static Expression TranslateWithDelayed(DataUnit unit, Expression expression)
		{
			return TranslateConstant(unit, expression);
		}

		/// <summary>
		/// Translates the specified expression by the specified translator.
		/// </summary>
		public static Expression TranslateWith(DataUnit unit, Expression expression)
		{
			return TranslateConstant(unit, expression);
		}

		private static Expression TranslateConstant(DataUnit unit, Expression expression)
		{
			// In the Value1 category the expression is translated directly with no named node, and
			// the counter is not advanced.
			if (unit.GetCategory() == Status.Value1)
			{
				return expression.Gradient(unit);
			}

			var context = unit.GetContext();
			var index = counter++;
			// Post-increment gives names such as "(const-1)" then "(const-2)".
			var name = string.Concat("(const-", index.ToString(), ")");
			var builder = new TimerNode(context, name);
			var value = builder.Value().Lookup("(value)");
			
			unit.GetInputs().AddUnit(value);
			// The binding is evaluated through the init unit of the value.
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new ComputeNodes.BindingWrapper(expression)));

			return new MapReference(value);
		}

		public override double? AsNullableDouble()
		{
			// These report the numeric value of the inner expression, if it has one, so the term
			// can be folded like a literal.
			return this.expression.AsNullableDouble();
		}

		public override int? AsNullableInt32()
		{
			return this.expression.AsNullableInt32();
		}

		public override string ToString()
		{
			return "const (" + this.expression?.ToString() + ")";
		}

		static ConstantTerm()
		{
			counter = 1L;
		}
	}
}
