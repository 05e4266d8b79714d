using App.Expressions;
using App.Facility;
using App.Translation;
using CodeDomAdapters;
using ModelGraph;
using Expressions;

namespace App.Evaluation
{
	/// <summary>
	/// Defines the unary operator 'Block.count'.
	/// </summary>
	public class BlockCountTerm : ComputationFunction
	{
		/// <summary>
		/// Shared across instances and used only by start translation, whose names look like
		/// "(count-block-1)".
		/// </summary>
		private static long counter;

		private readonly Expression input;

		/// <summary>
		/// Initializes a new instance with the input link.
		/// </summary>
		public BlockCountTerm(Expression input)
		{
			this.input = input;
		}

		/// <summary>
		/// Provides 'at time' translation.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			// Delayed translation ignores the input and the counter and evaluates a fresh
			// IdentityBlock.
			return new IdentityBlock().Derivative(unit);
		}

		/// <summary>
		/// Provides 'start' translation.
		/// </summary>
		public override Expression Gradient(DataUnit unit)
		{
			var context = unit.GetContext();
			var index = counter++;
			var name = string.Concat("(count-block-", index.ToString(), ")");
			var builder = new TransactScope(context, name);
			var value = builder.Value().Lookup("(value)");
			
			unit.GetInputs().AddUnit(value);
			// The input is kept unevaluated inside BlockCountExpression.
			value.SetValue(new BlockCountExpression(this.input));

			return new MapReference(value);
		}

		public override string ToString()
		{
			return "Block.count(" + this.input?.ToString() + ")";
		}

		static BlockCountTerm()
		{
			counter = 1L;
		}
	}
}
