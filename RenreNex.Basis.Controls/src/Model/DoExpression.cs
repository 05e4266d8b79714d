using Core;

namespace Model
{
	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class DoExpression : Expr
	{
		/// <summary>
		/// Initializes a new instance of the DoExpression.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="operand">the result of the expression</param>
		public DoExpression(SourceSpan tracedContext, Expr operand)
			: base(tracedContext)
		{
			this.Operand = operand;
		}

		/// <summary>
		/// Get the result of the expression.
		/// </summary>
		public Expr Operand
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the source code of this phrase.
		/// </summary>
		/// <returns>the source code of phrase</returns>
		public override string ToString()
		{
			// The operand is printed in full form, not inline, after the "do! " prefix. An operand
			// x gives "do! x".
			return "do! " + this.Operand.ToString();
		}
	}
}
