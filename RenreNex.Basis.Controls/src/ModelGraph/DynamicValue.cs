using System;
using System.Linq;
using System.Globalization;

namespace ModelGraph
{
	/// <summary>
	/// Represents a value.
	/// </summary>
	public sealed class DynamicValue
	{
		private bool? boolValue;
		private int? intValue;
		private double? doubleValue;

		/// <summary>
		/// Each factory sets exactly one of the three fields, so one kind decides both formatting
		/// and conversion.
		/// </summary>
		private DynamicValue (bool? boolValue, int? intValue, double? doubleValue)
		{
			this.boolValue = boolValue;
			this.intValue = intValue;
			this.doubleValue = doubleValue;
		}

		/// <summary>
		/// Return True if the value stores a logic value.
		/// </summary>
		public bool HasBool()
		{
			return this.boolValue != null;
		}

		/// <summary>
		/// Return True if the value stores an integer value.
		/// </summary>
		public bool HasInt()
		{
			return this.intValue != null;
		}

		/// <summary>
		/// Return True if the value stores a real value.
		/// </summary>
		public bool HasDouble()
		{
			return this.doubleValue != null;
		}

		/// <summary>
		/// Return the stored logic value.
		/// </summary>
		public bool AsBool()
		{
			return this.boolValue.Value;
		}

		/// <summary>
		/// Return the stored integer.
		/// </summary>
		public int AsInt()
		{
			return this.intValue.Value;
		}

		/// <summary>
		/// Return the stored real value.
		/// </summary>
		public double AsDouble()
		{
			return this.doubleValue.Value;
		}

		/// <summary>
		/// Create a value from the specified logic value.
		/// </summary>
		/// <param name="value">The logic value</param>
		/// <returns>The created value</returns>
		public static DynamicValue FromBool(bool value)
		{
			return new DynamicValue (value, null, null);
		}

		/// <summary>
		/// Create a value from the specified integer.
		/// </summary>
		/// <param name="value">The integer</param>
		/// <returns>The created value</returns>
		public static DynamicValue FromInt(int value)
		{
			return new DynamicValue (null, value, null);
		}

		/// <summary>
		/// Create a value from the specified real value.
		/// </summary>
		/// <param name="value">The real value</param>
		/// <returns>The created value</returns>
		public static DynamicValue FromDouble(double value)
		{
			return new DynamicValue (null, null, value);
		}

		/// <summary>
		/// Return the string representation of the value.
		/// </summary>
		public override string ToString()
		{
			// A bool is checked first, then an int, and anything else is formatted as a real.
			if (this.boolValue != null)
				return this.FormatBool();
			else if (this.intValue != null)
				return this.FormatInt();
			else
				return this.FormatDouble();
		}

		private string FormatBool()
		{
			return this.boolValue.Value ? "true" : "false";
		}

		private string FormatInt()
		{
			return Convert.ToString(this.intValue.Value, NumberFormatInfo.InvariantInfo);
		}

		private string FormatDouble()
		{
			if (double.IsInfinity(this.doubleValue.Value))
			{
				// Negative infinity is written with a space after the minus sign.
				return double.IsPositiveInfinity(this.doubleValue.Value) ? "infinity" : "- infinity";
			}
			else if (double.IsNaN(this.doubleValue.Value))
			{
				return "nan";
			}
			else if (this.doubleValue == (int)this.doubleValue.Value)
			{
				return String.Format(NumberFormatInfo.InvariantInfo, "{0:F}", this.doubleValue);
			}
			else
			{
				return Convert.ToString(this.doubleValue.Value, NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		/// Return true if the value is equal to the specified context value.
		/// </summary>
		/// <param name="x">The context value to compare with</param>
		/// <returns>True if the values are equal, and false otherwise</returns>
		public bool IsEqualTo(DynamicValue x)
		{
			// Equality compares the kinds as well as the numbers, so FromInt(1) is not equal to
			// FromDouble(1.0). Nullable double Equals treats NaN as equal to NaN.
			return (this.boolValue.Equals(x.boolValue) && this.intValue.Equals(x.intValue) && this.doubleValue.Equals(x.doubleValue));
		}

		/// <summary>
		/// Return True if this value is equal to the specified object.
		/// </summary>
		/// <param name="x">The object to compare with</param>
		/// <returns>True if the objects are equal, False otherwise</returns>
		public override bool Equals(object x)
		{
			DynamicValue f = x as DynamicValue;
			return (f != null && this.IsEqualTo(f));
		}

		/// <summary>
		/// Return the hash code of this value.
		/// </summary>
		public override int GetHashCode()
		{
			// This is consistent with IsEqualTo, because equal values have the same fields set and
			// therefore equal hashes.
			return this.boolValue.GetHashCode() ^ this.intValue.GetHashCode() ^ this.doubleValue.GetHashCode();
		}

		/// <summary>
		/// Return True if the two parameter objects are equal.
		/// </summary>
		/// <param name="x">The left operand</param>
		/// <param name="y">The right operand</param>
		/// <returns>True if both objects are equal, False otherwise</returns>
		public static bool operator == (DynamicValue x, DynamicValue y)
		{
			// Two null references count as equal, and a null compared with a non-null value does
			// not.
			if (Object.ReferenceEquals(x, y))
			{
				return true;
			}
			else if (Object.ReferenceEquals(x, null))
			{
				return false;
			}
			else if (Object.ReferenceEquals(y, null))
			{
				return false;
			}
			else
			{
				return x.IsEqualTo(y);
			}
		}

		/// <summary>
		/// Return True if the two parameter objects are not equal.
		/// </summary>
		/// <param name="x">The left operand</param>
		/// <param name="y">The right operand</param>
		/// <returns>True if both objects are not equal, False otherwise</returns>
		public static bool operator != (DynamicValue x, DynamicValue y)
		{
			return !(x == y);
		}

		/// <summary>
		/// Convert the value to double.
		/// </summary>
		public double ToNumber()
		{
			// A logic value converts to 1.0 or 0.0, so FromBool(true).ToNumber() gives 1.0.
			if (this.boolValue != null)
			{
				return this.boolValue.Value ? 1.0 : 0.0;
			}
			else if (this.intValue != null)
			{
				return intValue.Value;
			}
			else if (this.doubleValue != null)
			{
				return (double)this.doubleValue.Value;
			}
			else
			{
				// This branch is reached only when all three fields are null, which the public
				// factories never produce.
				throw new InvalidOperationException ();
			}
		}
	}
}
