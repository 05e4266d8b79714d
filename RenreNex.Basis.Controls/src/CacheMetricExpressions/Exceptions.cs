using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Raised when a cyclic dependency is detected.
	/// </summary>
	public class CyclicDependencyException : ModelException
	{
		private static string messagePrefix = "Cyclic dependency has been detected for the node: ";
	}

	/// <summary>
	/// Raised when a computational expression is invalid.
	/// </summary>
	public class InvalidExpressionException : ModelException
	{
		private CodeGenerator expression;

		/// <summary>
		/// The invalid expression.
		/// </summary>
		public CodeGenerator Expression
		{
			get { return expression; }
		}

		/// <summary>
		/// The rejected generator is kept so whoever catches this can tell which expression caused
		/// it.
		/// </summary>
		public InvalidExpressionException(CodeGenerator expression, string message) : base(message)
		{
			this.expression = expression;
		}

		private static string messagePrefix = "Invalid computational expression: ";
	}

	/// <summary>
	/// Raised when a computational term is invalid.
	/// </summary>
	public class InvalidTermException : ModelException
	{
		private Expression term;

		/// <summary>
		/// The invalid term.
		/// </summary>
		public Expression Term
		{
			get { return term; }
		}

		/// <summary>
		/// The rejected term is kept for reporting with the message.
		/// </summary>
		public InvalidTermException(Expression term, string message) : base(message)
		{
			this.term = term;
		}

		/// <summary>
		/// The message names the term itself.
		/// </summary>
		public InvalidTermException(Expression term) : base(messagePrefix + term)
		{
			this.term = term;
		}

		private static string messagePrefix = "Invalid computational term: ";
	}

	/// <summary>
	/// Raised when a computational unit is invalid.
	/// </summary>
	public class InvalidUnitException : ModelException
	{
		private DataUnit unit;

		/// <summary>
		/// The invalid unit.
		/// </summary>
		public DataUnit Unit
		{
			get { return unit; }
		}

		/// <summary>
		/// The rejected unit is kept so the error can be tied back to the model variable.
		/// </summary>
		public InvalidUnitException(DataUnit unit, string message) : base(message)
		{
			this.unit = unit;
		}

		private static string messagePrefix = "Invalid computational unit: ";
	}
}
