using System;

namespace ExpressionCompilation
{
	/// <summary>
	/// A model expression that cannot be translated: its type is not the one its place asks for.
	/// </summary>
	public class CompilationError : Exception
	{
		private readonly ExpressionTree.Operand expression;

		public CompilationError ()
			: this (null, "The expression cannot be compiled")
		{
		}

		public CompilationError (string message)
			: this (null, message)
		{
		}

		public CompilationError (ExpressionTree.Operand expression)
			: this (expression, "The expression cannot be compiled")
		{
		}

		public CompilationError (ExpressionTree.Operand expression, string message)
			: base (expression == null ? message : message + ": " + expression)
		{
			this.expression = expression;
		}

		/// <summary>
		/// The expression that cannot be compiled, or null.
		/// </summary>
		public ExpressionTree.Operand Expression {
			get { return this.expression; }
		}
	}
}
