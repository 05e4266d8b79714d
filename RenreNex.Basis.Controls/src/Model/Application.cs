using Core;

namespace Model
{
	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class Application : Expr
	{
		/// <summary>
		/// Initializes a new instance of the Application.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="function">the tree on the left</param>
		/// <param name="argument">the tree on the right</param>
		public Application(SourceSpan tracedContext, Expr function, Expr argument)
			: base(tracedContext)
		{
			// The function and argument are stored as given, and either may be replaced only
			// through this constructor.
			this.Function = function;
			this.Argument = argument;
		}

		/// <summary>
		/// Get the tree on the left.
		/// </summary>
		public Expr Function
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the tree on the right.
		/// </summary>
		public Expr Argument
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
			// The argument prints inline inside parentheses after a space. A function f applied to
			// a list of a and b gives "f (a, b)".
			return this.Function?.ToString() + " (" + this.Argument.ToInlineString() + ")";
		}
	}
}
