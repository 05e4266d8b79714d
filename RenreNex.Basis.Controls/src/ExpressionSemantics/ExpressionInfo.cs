/*
 * Holds a constant as either an int or a double; each factory sets exactly one of the two, and the
 * value is read back as the type that is asked for.
 */
using System;
using System.Globalization;

namespace ExpressionSemantics
{
	/// <summary>
	/// The value of a constant expression: an integer or a real number.
	/// </summary>
	public sealed class ExpressionInfo
	{
		private readonly int? intValue;
		private readonly double? doubleValue;

		private ExpressionInfo (int? intValue, double? doubleValue)
		{
			this.intValue = intValue;
			this.doubleValue = doubleValue;
		}

		public static ExpressionInfo FromInt (int value)
		{
			return new ExpressionInfo (value, null);
		}

		public static ExpressionInfo FromDouble (double value)
		{
			return new ExpressionInfo (null, value);
		}

		public static ExpressionInfo FromConstant (double value)
		{
			return FromDouble (value);
		}

		public bool IsInteger ()
		{
			return this.intValue != null;
		}

		public int GetInteger ()
		{
			// Throws InvalidOperationException when the value was made from a double.
			return this.intValue.Value;
		}

		public double GetDouble ()
		{
			// An int value is widened, so FromInt(3) gives 3.0.
			return this.intValue != null ? this.intValue.Value : this.doubleValue.Value;
		}

		public override string ToString ()
		{
			// Invariant formatting prints FromDouble(2.5) as "2.5" in any culture.
			return this.intValue != null
				? Convert.ToString (this.intValue.Value, NumberFormatInfo.InvariantInfo)
				: Convert.ToString (this.doubleValue.Value, NumberFormatInfo.InvariantInfo);
		}
	}
}
