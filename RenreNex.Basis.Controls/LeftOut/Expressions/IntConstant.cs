using System;
using System.CodeDom;
using CodeDomAdapters;

namespace Expressions
{
	/// <summary>
	/// Represents a simple integer expression.
	/// </summary>
	public class IntConstant : ExpressionNode
	{
		/// <summary>
		/// Create an instance of the simple integer expression by the specified number.
		/// </summary>
		/// <param name="intNumber">The integer number.</param>
		public IntConstant(int intNumber) : base()
		{
			intNumberField = intNumber;
		}
		
		/// <summary>
		/// Gets an integer number is bounded to the expression.
		/// </summary>
		public int Value
		{
			get
			{
				return intNumberField;
			}
		}
		
		/// <summary>
		/// Returns true, if the expression has a constant.
		/// </summary>
		public override bool IsConstant()
		{
			return true;
		}
		
		/// <summary>
		/// Returns true, if the expression has the constant with the specified value.
		/// </summary>
		public override bool MatchesValue(double value)
		{
			// The int widens to double, so 3 matches 3.0 but not 3.5.
			return intNumberField == value;
		}
		
		/// <summary>
		/// Returns true, if the expression has the constant with the specified value.
		/// </summary>
		public override bool MatchesValue(int value)
		{
			return intNumberField == value;
		}
		
		/// <summary>
		/// Translates the expression in the forward direction.
		/// </summary>
		public override Expression Forward(CodeContext curr)
		{
			return this;
		}
		
		/// <summary>
		/// Translates the expression in the backward direction.
		/// </summary>
		public override Expression Backward(CodeContext curr)
		{
			return this;
		}
		
		/// <summary>
		/// Return the numeric literal of the constant.
		/// </summary>
		public override CodeTypeInfo ToNumericLiteral()
		{
			return CodeTypeInfo.FromInt(intNumberField);
		}
		
		/// <summary>
		/// Infer the output type if presumes that the expression is not constrained to a specific type.
		/// </summary>
		public override CodeExpressionInfo InferType()
		{
			return new CodeExpressionInfo(ScalarKind.IntScalar);
		}
		
		/// <summary>
		/// Infer the output type and raise an error if the expression is not a scalar one.
		/// </summary>
		public override CodeExpressionInfo InferTypeChecked()
		{
			return new CodeExpressionInfo(ScalarKind.IntScalar);
		}
		
		/// <summary>
		/// Translate an expression to the simulation code.
		/// </summary>
		public override string ToSimulationCode(string scope)
		{
			// Invariant formatting keeps the literal free of culture-specific signs, e.g. -5
			// renders as "-5".
			return string.Format("simulation.Return(TranslationOptionModule.FromInt({0}))", System.Convert.ToString(intNumberField, System.Globalization.NumberFormatInfo.InvariantInfo));
		}
		
		/// <summary>
		/// Return the double value.
		/// </summary>
		public override Nullable<double> AsNullableDouble()
		{
			return intNumberField;
		}
		
		/// <summary>
		/// Return the int value.
		/// </summary>
		public override Nullable<int> AsNullableInt()
		{
			return intNumberField;
		}
		
		/// <summary>
		/// Get the code emitter.
		/// </summary>
		public override CodeExpressionResult CreateEmitter()
		{
			return new IntConstantEmitter(this);
		}
		
		/// <summary>
		/// Get the code emitter with arguments.
		/// </summary>
		public override CodeExpressionResult CreateEmitter(CodeExpression[] args)
		{
			// Arguments are ignored because a constant does not depend on them.
			return new IntConstantEmitter(this);
		}
		
		public override string ToString()
		{
			// Negative values are parenthesised, e.g. -5 prints as "(-5)", so they read correctly
			// after an operator.
			return (intNumberField < 0) ? ("(" + System.Convert.ToString(intNumberField, System.Globalization.NumberFormatInfo.InvariantInfo) + ")") : System.Convert.ToString(intNumberField, System.Globalization.NumberFormatInfo.InvariantInfo);
		}
		
		public override bool Equals(object obj)
		{
			if (obj is IntConstant) {
				return intNumberField == ((IntConstant)obj).intNumberField;
			} else {
				// Non-integer objects fall back to reference equality, so an equal-valued double
				// constant is not equal here.
				return base.Equals(obj);
			}
		}
		
		public override int GetHashCode()
		{
			return intNumberField.GetHashCode();
		}
		
		readonly int intNumberField;
		
		/// <summary>
		/// Emits the simple integer construction.
		/// </summary>
		private class IntConstantEmitter : CodeEmitterBase, CodeExpressionResult
		{
			/// <summary>
			/// Create an emitter by the specified expression.
			/// </summary>
			/// <param name="expr">Provides the base for the emitter.</param>
			public IntConstantEmitter(IntConstant expr) : base()
			{
				// The value is copied, so the emitter does not keep the expression alive.
				intNumberField = expr.intNumberField;
			}
			
			public virtual CodeExpression EmitExpression()
			{
				// Both expression and flat forms derive from the primitive value, so all three
				// forms stay consistent.
				return CodeFactory.Lift(EmitValue());
			}
			
			public virtual CodeExpression EmitValue()
			{
				return new CodePrimitiveExpression(intNumberField);
			}
			
			public virtual CodeExpression EmitFlat()
			{
				return CodeFactory.Flatten(EmitValue());
			}
			
			readonly int intNumberField;
		}
	}
}
