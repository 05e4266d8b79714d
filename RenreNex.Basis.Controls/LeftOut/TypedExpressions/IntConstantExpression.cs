using System;
using System.Globalization;
using System.CodeDom;

using App.Queueing;
using CodeModel;
using Compilation;
using Core;
using Operands;
using Statistics;

namespace TypedExpressions
{
	/// <summary>
	/// The unit represents an integer constant.
	/// </summary>
	public class IntConstantExpression : TypedExpression
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public IntConstantExpression (int value)
		{
			Value = value;
		}

		/// <summary>
		/// Return the constant value.
		/// </summary>
		public int GetValue ()
		{
			return Value;
		}

		/// <summary>
		/// The unit is a constant.
		/// </summary>
		public override bool IsConstant ()
		{
			return true;
		}

		/// <summary>
		/// Whether the constant equals the specified value.
		/// </summary>
		public override bool MatchesValue (double value)
		{
			// The int is widened to double for the comparison, so 3 matches 3.0 but not 3.5.
			return Value == value;
		}

		/// <summary>
		/// Whether the constant equals the specified value.
		/// </summary>
		public override bool MatchesValue (int value)
		{
			return Value == value;
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			// A constant does not depend on context, so both translations return this same
			// instance.
			return this;
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			return this;
		}

		/// <summary>
		/// Return the constant information.
		/// </summary>
		public override ExpressionInfo ToConstant ()
		{
			return ExpressionInfo.FromInt (Value);
		}

		/// <summary>
		/// Gets the result dimensionality.
		/// </summary>
		public override TypeRef ResultKind ()
		{
			return new TypeRef (ActionShape.Integer);
		}

		/// <summary>
		/// Gets the arguments dimensionality.
		/// </summary>
		public override TypeRef RequireKind ()
		{
			return new TypeRef (ActionShape.Integer);
		}

		/// <summary>
		/// Generate the expression for the specified life cycle monad.
		/// </summary>
		public override string ToScript (string monad)
		{
			// Invariant formatting keeps the digits culture-independent. For example, -5 gives
			// "simulation.Return(TranslationOptionModule.FromInt(-5))".
			return string.Format ("simulation.Return(TranslationOptionModule.FromInt({0}))", Convert.ToString (Value, NumberFormatInfo.InvariantInfo));
		}

		/// <summary>
		/// Return the constant double value.
		/// </summary>
		public override double? GetDoubleValue ()
		{
			return (double) Value;
		}

		/// <summary>
		/// Return the constant integer value.
		/// </summary>
		public override int? GetIntValue ()
		{
			return Value;
		}

		/// <summary>
		/// Return a code expression to invoke the entity.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression ()
		{
			return new IntConstantValue (this);
		}

		/// <summary>
		/// Return a code expression to invoke the entity with the specified arguments.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression (CodeExpression[] args)
		{
			// The arguments are ignored because the constant depends on none of them.
			return new IntConstantValue (this);
		}

		/// <summary>
		/// Return the string representation of the unit.
		/// </summary>
		public override string ToString ()
		{
			// Negative values are parenthesised so the text stays unambiguous when embedded: -3
			// gives "(-3)", and 7 gives "7".
			if (Value < 0)
				return "(" + Convert.ToString (Value, NumberFormatInfo.InvariantInfo) + ")";

			return Convert.ToString (Value, NumberFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Compare with another object.
		/// </summary>
		public override bool Equals (object obj)
		{
			// Equality is by value only between integer constants; other objects fall back to base
			// equality. GetHashCode hashes the same value, so equal constants hash alike.
			IntConstantExpression other = obj as IntConstantExpression;
			if (other != null)
				return Value == other.Value;

			return base.Equals (obj);
		}

		/// <summary>
		/// Return the hash code.
		/// </summary>
		public override int GetHashCode ()
		{
			return Value.GetHashCode ();
		}

		/// <summary>
		/// The code expression of the constant.
		/// </summary>
		private class IntConstantValue : ArgumentExpression, ValueExpression
		{
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public IntConstantValue (IntConstantExpression unit)
			{
				// The value is copied at construction, so the code expression does not refer back
				// to the unit.
				Value = unit.Value;
			}

			/// <summary>
			/// Get the code expression.
			/// </summary>
			public virtual CodeExpression ToCodeExpression ()
			{
				// The code form lifts the primitive and the reference form uses LiftReference.
				// Both start from the same CodePrimitiveExpression.
				return Moments.Lift (ToPrimitiveExpression ());
			}

			/// <summary>
			/// Get the primitive code expression.
			/// </summary>
			public virtual CodeExpression ToPrimitiveExpression ()
			{
				return new CodePrimitiveExpression (Value);
			}

			/// <summary>
			/// Get the reference code expression.
			/// </summary>
			public virtual CodeExpression ToReferenceExpression ()
			{
				return Moments.LiftReference (ToPrimitiveExpression ());
			}

			int Value;
		}

		int Value;
	}
}
