using System;
using System.Globalization;
using Core;

namespace Model
{
	/// <summary>
	/// Represents a number.
	/// </summary>
	public class DoubleLiteral : Expr
	{
		/// <summary>
		/// Initializes a new instance of the DoubleLiteral.
		/// </summary>
		/// <param name="tracedContext">the trace context of number</param>
		/// <param name="value">the value of number</param>
		public DoubleLiteral(SourceSpan tracedContext, double value)
			: base(tracedContext)
		{
			this.Value = value;
		}

		/// <summary>
		/// Get the value of number.
		/// </summary>
		public double Value
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the description of this object.
		/// </summary>
		/// <returns>the description of this object</returns>
		public override string ToString()
		{
			// The invariant format keeps a dot as the decimal separator in every culture, so 1.5
			// prints "1.5".
			string s = Convert.ToString(this.Value, NumberFormatInfo.InvariantInfo);
			// Negatives are parenthesised, so -2.5 prints "(-2.5)". The test is written as !(Value
			// < 0), so NaN and negative zero print without parentheses.
			return !(this.Value < 0) ? s : "(" + s + ")";
		}
	}

	/// <summary>
	/// Represents an integer number.
	/// </summary>
	public class IntegerLiteral : Expr
	{
		/// <summary>
		/// Initializes a new instance of the IntegerLiteral.
		/// </summary>
		/// <param name="tracedContext">the trace context of number</param>
		/// <param name="value">the value of number</param>
		public IntegerLiteral(SourceSpan tracedContext, int value)
			: base(tracedContext)
		{
			this.Value = value;
		}

		/// <summary>
		/// Get the value of number.
		/// </summary>
		public int Value
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the description of this object.
		/// </summary>
		/// <returns>the description of this object</returns>
		public override string ToString()
		{
			string s = Convert.ToString(this.Value, NumberFormatInfo.InvariantInfo);
			// Only values below zero get parentheses. -3 prints "(-3)", and 0 prints "0".
			return (this.Value >= 0) ? s : "(" + s + ")";
		}
	}
}
